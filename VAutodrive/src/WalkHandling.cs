/*
 * Walks the player's character to the waypoint by giving it the game's navmesh follow task, at a
 * pace that can be stepped between walking, running and sprinting. ToggleWalking starts or clears
 * the task according to AutoWalkRequested and stores the waypoint in _target. SlowDown and SpeedUp
 * reissue the task at the new pace. A tick handler ends the walk once the character is within
 * ARRIVAL_DISTANCE of the target.
 */
using Evrilin.GtaV.Common;
using GTA;
using GTA.Math;
using GTA.Native;

namespace VAutodrive
{
    /// <summary>
    /// Walks the player's character to the waypoint. KeyHandling flips AutoWalkRequested before
    /// each toggle.
    /// </summary>
    internal class WalkHandling
    {
        /// <summary>
        /// Meters from the waypoint within which the walk has arrived.
        /// </summary>
        private const float ARRIVAL_DISTANCE = 2f;

        /// <summary>
        /// The paces by their speed for the game's walk task, 1 to 3.
        /// </summary>
        private static readonly string[] Paces = { "Walking", "Running", "Sprinting" };

        /// <summary>
        /// Index into Paces, kept within 0 to 2 and starting at 0 (Walking).
        /// </summary>
        private int _pace;
        private Vector3 _target;

        internal WalkHandling(Script script)
        {
            script.Tick += (sender, e) => OnTick();
        }

        internal bool AutoWalkRequested { get; set; }

        internal bool ToggleInProgress { get; private set; }

        internal void SlowDown()
        {
            if (_pace > 0) { _pace--; }
            Walk();
        }

        internal void SpeedUp()
        {
            // Clamps at the last index, so a third SpeedUp still sprints.
            if (_pace < Paces.Length - 1) { _pace++; }
            Walk();
        }

        internal void ToggleWalking()
        {
            ToggleInProgress = true;
            if (!AutoWalkRequested) { Game.Player.Character.Task.ClearAll(); }
            else
            {
                var waypoint = CommonFunctions.GetWaypoint();
                if (waypoint == null)
                {
                    UI.ShowSubtitle("~y~Please set a waypoint first.~w~");
                    // Clears the request so the tick handler does not chase an unset target.
                    AutoWalkRequested = false;
                }
                else
                {
                    _target = waypoint.Position;
                    Walk();
                }
            }
            ToggleInProgress = false;
        }

        private void OnTick()
        {
            // Only X and Y decide arrival, because the distance ignores height.
            if (!AutoWalkRequested || Game.Player.Character.Position.DistanceTo2D(_target) >= ARRIVAL_DISTANCE) { return; }

            AutoWalkRequested = false;
            Game.Player.Character.Task.ClearAll();
            UI.ShowSubtitle("Arrived at the waypoint.");
        }

        private void Walk()
        {
            // Speed is the index plus one, so index 2 (Sprinting) asks for speed 3.
            Function.Call(Hash.TASK_FOLLOW_NAV_MESH_TO_COORD, Game.Player.Character, _target.X, _target.Y, _target.Z,
                _pace + 1f, -1, ARRIVAL_DISTANCE, true, 0f);
            UI.ShowSubtitle(Paces[_pace] + " to the waypoint.");
        }
    }
}

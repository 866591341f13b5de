// Stand-in for the game's script host: the world, the player, the screen texts. The ground is flat
// at height 0; west of x = -3000 lies the sea, its surface at 0 over a floor at -20. Streets run
// east to west at every multiple of 100 of y, with a node every 10 m.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GTA.Math;

namespace GTA
{
    public static class World
    {
        internal const float SeaBorderX = -3000f;

        internal static readonly Dictionary<int, Entity> Entities = new Dictionary<int, Entity>();
        internal static readonly List<Blip> Blips = new List<Blip>();
        internal static readonly Dictionary<int, string> Checkpoints = new Dictionary<int, string>();
        internal static readonly List<Vector3> MarkersDrawn = new List<Vector3>();
        internal static int NextHandle = 1;
        internal static int NextBlipHandle = 1;

        public static Blip CreateBlip(Vector3 position)
        {
            var blip = new Blip(position);
            Host.Print("blip created: " + blip.Handle + " at " + position);
            return blip;
        }

        public static void DrawMarker(MarkerType type, Vector3 pos, Vector3 dir, Vector3 rot, Vector3 scale, Color color,
            bool bobUpAndDown, bool faceCamera, int unk2, bool rotate, string textueDict, string textureName, bool drawOnEnt)
        {
            // Nothing is drawn and every argument but the position is ignored, whereas the game
            // draws the marker for the current frame.
            MarkersDrawn.Add(pos);
        }

        public static Blip[] GetActiveBlips() => Blips.ToArray();

        public static float GetGroundHeight(Vector3 position) => position.X < SeaBorderX ? -20f : 0f;

        public static Ped[] GetNearbyPeds(Ped ped, float radius) =>
            Entities.Values.OfType<Ped>().Where(other => other != ped && other.Position.DistanceTo(ped.Position) <= radius).ToArray();

        public static Vehicle[] GetNearbyVehicles(Ped ped, float radius) => GetNearbyVehicles(ped.Position, radius);

        public static Vehicle[] GetNearbyVehicles(Vector3 position, float radius) =>
            Entities.Values.OfType<Vehicle>().Where(vehicle => vehicle.Position.DistanceTo(position) <= radius).ToArray();

        public static void SetRelationshipBetweenGroups(Relationship relationship, int group1, int group2)
        {
            // This only prints the call, whereas the game changes how the two groups treat each
            // other.
            Host.Print("relationship: groups " + group1 + " and " + group2 + " " + relationship);
        }

        internal static void Clear()
        {
            Entities.Clear();
            Blips.Clear();
            Checkpoints.Clear();
            MarkersDrawn.Clear();
            NextHandle = 1;
            NextBlipHandle = 1;
            Game.Player.Character = new Ped("player_zero", Vector3.Zero);
            Game.Player.LastVehicle = null;
        }

        internal static void LeaveVehicle(Ped ped)
        {
            if (ped.CurrentVehicle == null)
            {
                return;
            }
            var position = ped.CurrentVehicle.Position;
            ped.CurrentVehicle.Seats.Remove(ped.Seat);
            ped.CurrentVehicle = null;
            ped.Position = position;
        }

        /// <summary>
        /// Puts the ped on the seat; whoever sat there gets out.
        /// </summary>
        internal static void PutOnSeat(Ped ped, Vehicle vehicle, int seat)
        {
            LeaveVehicle(ped);
            if (vehicle.Seats.TryGetValue(seat, out var occupant))
            {
                LeaveVehicle(occupant);
            }
            vehicle.Seats[seat] = ped;
            ped.CurrentVehicle = vehicle;
            ped.Seat = seat;
            if (ped.IsPlayer)
            {
                Game.Player.LastVehicle = vehicle;
            }
            Host.Print("seat: " + ped + " in " + vehicle + " seat " + seat);
        }

        /// <summary>
        /// The street nodes near the position, nearest first.
        /// </summary>
        internal static List<Vector3> StreetNodesNear(Vector3 position)
        {
            var streetY = (float)System.Math.Round(position.Y / 100f) * 100f;
            var nodes = new List<Vector3>();
            foreach (var y in new[] { streetY - 100f, streetY, streetY + 100f })
            {
                for (var step = -20; step <= 20; step++)
                {
                    nodes.Add(new Vector3((float)System.Math.Round(position.X / 10f) * 10f + step * 10f, y, 0f));
                }
            }
            return nodes.OrderBy(node => node.DistanceTo(position)).ToList();
        }
    }

    public static class Game
    {
        public static Player Player { get; } = new Player();

        /// <summary>
        /// The next line of standard input stands in for the game's keyboard dialog.
        /// </summary>
        public static string GetUserInput(string defaultText, int maxLength)
        {
            // The default text is ignored here; the game's dialog starts out holding it.
            var input = Console.In.ReadLine() ?? string.Empty;
            input = input.Length > maxLength ? input.Substring(0, maxLength) : input;
            Host.Print("input: " + input);
            return input;
        }

        /// <summary>
        /// True only during the frame of a key command with this key, whereas the library reads the
        /// live keyboard.
        /// </summary>
        public static bool IsKeyPressed(Keys key) => (Host.HeldKeys & Keys.KeyCode) == key;
    }

    public static class UI
    {
        /// <summary>
        /// The blinking flag is ignored; the message is only printed, not shown on screen.
        /// </summary>
        public static Notification Notify(string message, bool blinking = false)
        {
            Host.Print("notification: " + message);
            return new Notification(message);
        }

        public static void ShowSubtitle(string message)
        {
            ShowSubtitle(message, 2500);
        }

        public static void ShowSubtitle(string message, int duration)
        {
            // The duration is ignored; the subtitle is only printed, not shown on screen for that
            // time.
            Host.Print("subtitle: " + message);
        }
    }

    public sealed class Notification
    {
        private readonly string _message;

        internal Notification(string message)
        {
            _message = message;
        }

        public void Hide()
        {
            // This only prints, whereas the game removes the notification from the screen.
            Host.Print("notification hidden: " + _message);
        }
    }
}

using System;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using GTA.Native;

namespace Evrilin.GtaV.Common
{
    /// <summary>
    /// This class provides methods, that should be called EACH frame and are useful to your mod. E.g. like if you want to draw markers in the world or
    /// to display a message on the bottom of the screen to the user.
    /// </summary>
    public sealed class PerFrameFunctions : Script
    {
        private static readonly object SyncLock = new object();

        public PerFrameFunctions()
        {
            Tick += (sender, e) =>
            {
                QueryMediator();
            };
        }

        /// <summary>
        /// Displays a message at the bottom left corner of the screen for exactly one frame, if it is called every frame.
        /// </summary>
        /// <param name="text">The message to display.</param>
        /// <param name="beep">Whether a beep should play.</param>
        private static void DisplayHelpTextThisFrame(string text, bool beep)
        {
            lock (SyncLock)
            {
                // These native calls display help text for one frame. The last call's beep
                // argument decides whether a sound plays.
                Function.Call(Hash._0x8509B634FBE7DA11, "STRING");
                Function.Call(Hash._0x6C188BE134E074AA, text);
                Function.Call(Hash._0x238FFE5C7B0498A6, 0, false, beep, -1);
            }
        }

        /// <summary>
        /// Draws the given marker at a specific position in the world.
        /// </summary>
        private static void DrawListOfMarkersThisFrame()
        {
            lock (SyncLock)
            {
                if (TaskMediator.Markers.Count == 0)
                {
                    // Throws when the list was emptied while drawing was still on.
                    throw new InvalidOperationException("TaskMediator.Markers has been cleared. Call TaskMediator.AbortDrawMarkers before you clear the list of markers!");
                }
                foreach (var marker in TaskMediator.Markers)
                {
                    DrawMarkerThisFrame(marker);
                }
            }
        }

        private static void DrawMarkerThisFrame(Marker marker)
        {
            World.DrawMarker(marker.Type, marker.Position, marker.Direction, marker.Rotation, new Vector3(marker.Diameter, marker.Diameter, marker.Height),
                marker.Color, marker.BopUpAndDown, marker.FaceCamera, 2, marker.Rotate, string.Empty, string.Empty, marker.DrawOnEntities);
        }

        private static void QueryMediator()
        {
            if (TaskMediator.DisplayHelpTextRunning)
            {
                DisplayHelpTextThisFrame(TaskMediator.DisplayMessage, TaskMediator.BeepMessage);
            }
            // The count check keeps an emptied list from throwing during the tick.
            if (TaskMediator.DrawMarkerRunning && TaskMediator.Markers.Count > 0)
            {
                DrawListOfMarkersThisFrame();
            }
        }
    }
}

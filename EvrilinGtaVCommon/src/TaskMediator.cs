using System;
using System.Collections.Generic;

namespace Evrilin.GtaV.Common
{
    /// <summary>
    /// Shared flags and the marker list that PerFrameFunctions reads on every tick.
    /// </summary>
    public static class TaskMediator
    {
        public static bool DisplayHelpTextRunning { get; private set; }

        public static bool DrawMarkerRunning { get; private set; }

        static TaskMediator()
        {
            Markers = new List<Marker>();
        }

        internal static bool BeepMessage { get; private set; }

        internal static string DisplayMessage { get; private set; }

        internal static List<Marker> Markers { get; }

        public static void AbortDisplayHelpText()
        {
            DisplayHelpTextRunning = false;
            DisplayMessage = string.Empty;
            BeepMessage = false;
        }

        public static void AbortDrawMarkers()
        {
            DrawMarkerRunning = false;
        }

        /// <summary>
        /// Adds a marker to your display list.
        /// </summary>
        /// <param name="marker">The marker to add.</param>
        /// <returns>True if the items got added, otherwise false. There is no exception thrown.</returns>
        public static bool AddMarker(Marker marker)
        {
            // Markers are compared by value, so adding an identical marker a second time is
            // refused.
            if (Markers.Contains(marker))
            {
                return false;
            }
            Markers.Add(marker);
            return true;
        }

        /// <summary>
        /// Adds multiple markers to your display list.
        /// </summary>
        /// <param name="markers">A list of markers to add.</param>
        /// <returns>True if the items got added, otherwise false. There is no exception thrown.</returns>
        public static bool AddRangeOfMarkers(IEnumerable<Marker> markers)
        {
            var anyFound = false;
            foreach (var marker in markers)
            {
                if (Markers.Contains(marker))
                {
                    anyFound = true;
                    continue;
                }
                AddMarker(marker);
            }
            // Returns false when any marker was already present. The other markers are still
            // added.
            return !anyFound;
        }

        /// <summary>
        /// Displays a message at the bottom left corner of the screen for exactly one frame, if it is called every frame.
        /// </summary>
        /// <param name="message">The message to display.</param>
        /// <param name="beep">Whether a sound should play, when the message is shown.</param>
        public static void DisplayHelpText(string message, bool beep)
        {
            if (DisplayHelpTextRunning)
            {
                // Only one help text can be active at a time.
                throw new InvalidOperationException("Some help-text is already being displayed. Call AbortDisplayHelpText() first.");
            }
            DisplayMessage = message;
            BeepMessage = beep;
            DisplayHelpTextRunning = true;
        }

        /// <summary>
        /// Draws all supplied markers in the world.
        /// </summary>
        public static void DrawMarkers()
        {
            if (DrawMarkerRunning)
            {
                throw new InvalidOperationException("List of markers is already being rendered. Call AbortDrawMarkers first.");
            }
            // With no markers, drawing is not switched on and the call does nothing.
            if (Markers.Count == 0)
            {
                return;
            }
            DrawMarkerRunning = true;
        }

        public static void RemoveMarker(Marker marker)
        {
            if (!Markers.Contains(marker))
            {
                return;
            }
            Markers.Remove(marker);
        }
    }
}

using System;
using GTA;

namespace Evrilin.GtaV.Common
{
    /// <summary>
    /// Static state shared with NotificationTask, which performs the actual display.
    /// </summary>
    public static class Notifier
    {
        internal static bool Blink;
        internal static bool CallNotificationNow;
        internal static int Duration;
        internal static Notification NotificationHandle;
        internal static string NotificationText;

        public static event Action<Notification> NotificationDisplaying;

        /// <summary>
        /// Displays a notification immediately to the user at the top right screen border at the next frame.
        /// You should always query its return for a valid notification handle.
        /// </summary>
        /// <param name="message">The message the user shall be presented with.</param>
        /// <param name="blinking">A parameter to decide whether the message's visual icon shall blink or not.</param>
        public static Notification Notify(string message, bool blinking = false)
        {
            NotificationText = message;
            Blink = blinking;
            CallNotificationNow = true;
            // Yields one frame to the game, in which NotificationTask shows the notification and
            // stores its handle.
            Script.Yield();
            return NotificationHandle;
        }

        /// <summary>
        /// Displays a notification immediately to the user at the top right screen border at the next frame.
        /// </summary>
        /// <param name="message">The message the user shall be presented with.</param>
        /// <param name="duration">The duration in milliseconds of this message.</param>
        /// <param name="blinking">A parameter to decide whether the message's visual icon shall blink or not.</param>
        public static void Notify(string message, int duration, bool blinking = false)
        {
            NotificationText = message;
            // A duration above 0 makes NotificationTask hide the message after that many
            // milliseconds.
            Duration = duration;
            Blink = blinking;
            CallNotificationNow = true;
        }

        internal static void FireNotificationDisplayingEvent()
        {
            var handler = NotificationDisplaying;
            // The handler is copied first so a listener unsubscribing between the null check and
            // the call is harmless.
            handler?.Invoke(NotificationHandle);
        }
    }
}

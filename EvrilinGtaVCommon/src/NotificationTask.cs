/*
 * Runs on every tick and shows the notification queued through Notifier's shared static fields.
 * When a request is pending with non-blank text, it calls UI.Notify, stores the handle, raises
 * Notifier's displaying event and resets the fields. With a positive Duration it keeps the
 * notification up that many milliseconds, then hides it.
 */
using GTA;

namespace Evrilin.GtaV.Common
{
    internal class NotificationTask : Script
    {
        public NotificationTask()
        {
            Tick += (sender, e) =>
                    {
                        OnTick();
                    };
        }

        private static void ClearNotifier()
        {
            Notifier.Duration = 0;
            Notifier.NotificationText = null;
            Notifier.Blink = false;
        }

        private static void NoDuration()
        {
            Notifier.CallNotificationNow = false;
            Notifier.NotificationHandle = UI.Notify(Notifier.NotificationText, Notifier.Blink);
            Notifier.FireNotificationDisplayingEvent();
            ClearNotifier();
        }

        private static void OnTick()
        {
            if (!Notifier.CallNotificationNow || string.IsNullOrWhiteSpace(Notifier.NotificationText))
            {
                return;
            }
            if (Notifier.Duration > 0)
            {
                WithDuration();
                return;
            }
            NoDuration();
        }

        private static void WithDuration()
        {
            if (!Notifier.CallNotificationNow)
            {
                return;
            }
            // The pending flag is cleared before showing, so the request is handled once.
            Notifier.CallNotificationNow = false;
            Notifier.NotificationHandle = UI.Notify(Notifier.NotificationText, Notifier.Blink);
            Notifier.FireNotificationDisplayingEvent();
            // Duration is in milliseconds; e.g. 3000 keeps the notification visible three seconds
            // before Hide.
            Wait(Notifier.Duration);
            Notifier.NotificationHandle.Hide();
            ClearNotifier();
        }
    }
}

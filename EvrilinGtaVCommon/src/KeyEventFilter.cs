/*
 * Throttles key events. FilterKeyEvent has a key-handler signature and forwards events to
 * FilteredKeyEvent. After one key from IncludedKeys passes, any further included key is dropped
 * until the timer clears the block: 1000 ms, unless BlockingTimeFrame changes it. Keys not in the
 * list pass straight through, as do all keys when the list is empty.
 */
using System.Collections.Generic;
using System.Timers;
using System.Windows.Forms;

namespace Evrilin.GtaV.Common
{
    public class KeyEventFilter
    {
        readonly System.Timers.Timer _timer;
        bool _blocking;

        public KeyEventFilter()
        {
            IncludedKeys = new List<KeyContainer>();

            _timer = new System.Timers.Timer(1000);
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so _blocking is cleared
            // from there. Stopping the timer makes each block last a single interval.
            _timer.Elapsed += delegate
            {
                _blocking = false;
                _timer.Stop();
            };
        }

        public event KeyEventHandler FilteredKeyEvent;

        public uint BlockingTimeFrame
        {
            get
            {
                return (uint)_timer.Interval;
            }
            set
            {
                _timer.Interval = value;
            }
        }

        public List<KeyContainer> IncludedKeys { get; set; }

        public void FilterKeyEvent(object sender, KeyEventArgs e)
        {
            bool isIncludedKey = false;

            if (FilteredKeyEvent == null) return;

            if (IncludedKeys.Count == 0)
            {
                FilteredKeyEvent(sender, e);
                return;
            }

            foreach (var keyContainer in IncludedKeys)
            {
                // Matching compares Alt, Ctrl, Shift and the key code only. There is one shared
                // _blocking flag, so any included key blocks all the others too.
                if (EqualsKeyContainerWithoutName(keyContainer, e))
                {
                    isIncludedKey = true;
                }
            }

            //For better code readability we invert the boolean here. 
            if (!isIncludedKey)
            {
                FilteredKeyEvent(sender, e);
                return;
            }

            if (_blocking)
            {
                return;
            }

            FilteredKeyEvent(sender, e);

            _blocking = true;
            _timer.Start();
        }

        static bool EqualsKeyContainerWithoutName(KeyContainer keyContainer, KeyEventArgs e)
        {
            return keyContainer.Alt == e.Alt &&
                    keyContainer.Ctrl == e.Control &&
                    keyContainer.Key == e.KeyCode &&
                    keyContainer.Shift == e.Shift;
        }
    }
}

// Stand-in for the game's script host: the base class of every script. The host (Host.cs) raises
// Tick once a frame and KeyUp for each key, for every instance, including those a script creates.
using System;
using System.Threading;
using System.Windows.Forms;

namespace GTA
{
    public abstract class Script
    {
        protected Script()
        {
            Host.Scripts.Add(this);
        }

        public event EventHandler Tick;

        public event KeyEventHandler KeyUp;

        /// <summary>
        /// Kept for the scripts; every frame of the stand-in ticks every script.
        /// </summary>
        public int Interval { get; set; }

        /// <summary>
        /// Real time passes; the other scripts are not ticked meanwhile.
        /// </summary>
        public static void Wait(int ms)
        {
            Thread.Sleep(ms);
        }

        public static void Yield()
        {
            Wait(0);
        }

        internal void RaiseTick()
        {
            Tick?.Invoke(this, EventArgs.Empty);
        }

        internal void RaiseKeyUp(KeyEventArgs e)
        {
            KeyUp?.Invoke(this, e);
        }
    }
}

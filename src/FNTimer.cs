using System;
using System.Collections.Generic;

namespace IxlaRel.OpenGL.UI
{
    /// <summary>
    /// Timer ticked by the canvas's frame update, on the canvas thread. The interval is in
    /// seconds; a periodic timer ticks again every interval, any other stops after one tick.
    /// </summary>
    public class FNTimer : FNTimerBase
    {
        private static readonly List<FNTimer> running = new List<FNTimer>();
        private double elapsed;

        public FNTimer(double interval, EventHandler tickHandler, bool periodic = true) : base(interval, tickHandler, periodic)
        {
        }

        public override void Start()
        {
            base.Start();
            elapsed = 0;
            lock (running) running.Add(this);
        }

        public override void Stop()
        {
            base.Stop();
            lock (running) running.Remove(this);
        }

        /// <summary>
        /// Advances every running timer by the given seconds and ticks the ones that are due.
        /// Called by the canvas once a frame.
        /// </summary>
        internal static void AdvanceAll(double seconds)
        {
            FNTimer[] timers;
            lock (running) timers = running.ToArray();
            foreach (var timer in timers)
            {
                // a tick handler may have stopped a timer that is still in the copy
                if (!timer.enabled) continue;
                timer.elapsed += seconds;
                // an interval given as a float, such as 0.1f, lies a little above its double value
                if (timer.elapsed + 1e-6 >= timer.interval)
                {
                    if (timer.periodic) timer.elapsed = 0; else timer.Stop();
                    timer.tickHandler?.Invoke(timer, EventArgs.Empty);
                }
            }
        }
    }
}

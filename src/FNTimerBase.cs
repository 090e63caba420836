/*
 * Holds a timer's interval, tick handler, periodic flag and enabled state, but this base class
 * only tracks whether the timer is enabled. Start and Stop are virtual so subclasses can extend
 * them.
 */
using System;

namespace IxlaRel.OpenGL.UI
{
    // FNTimerBase - base class for timers
    public class FNTimerBase
    {
        protected double interval;
        protected EventHandler tickHandler;
        protected bool periodic;
        protected bool enabled;

        public FNTimerBase(double interval, EventHandler tickHandler, bool periodic = true)
        {
            this.interval = interval;
            this.tickHandler = tickHandler;
            this.periodic = periodic;
        }

        public double Interval
        {
            get { return interval; }
            // Changing Interval, Tick or Periodic does not restart a running timer here.
            set { interval = value; }
        }

        public EventHandler Tick
        {
            get { return tickHandler; }
            set { tickHandler = value; }
        }

        public bool Periodic
        {
            get { return periodic; }
            set { periodic = value; }
        }

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                // Setting true on a running timer restarts it, because Start goes through Stop
                // first.
                if (value)
                    Start();
                else
                    Stop();
            }
        }

        public virtual void Start()
        {
            // Stopping first means an override of Stop runs before every start.
            Stop();
            enabled = true;
        }

        public virtual void Stop()
        {
            enabled = false;
        }
    }
}

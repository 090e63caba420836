using System;
using IxlaRel.OpenGL.UI.Controls;

namespace IxlaRel.OpenGL.UI
{
    public delegate void FNAnimationBeginEnd(FNAnimation animation);

    /// <summary>
    /// Something that changes a control over a duration, advanced by the canvas's frame update
    /// once FNCanvas.Animate has started it.
    /// </summary>
    public class FNAnimation
    {
        public FNControl control;
        protected float duration;
        protected double elapsed;
        protected FNAnimationBeginEnd end;
        private bool ended;

        public FNAnimation(float duration, FNControl control, FNAnimationBeginEnd end)
        {
            this.duration = duration;
            this.control = control;
            this.end = end;
        }

        /// <summary>
        /// Called by the canvas when the animation starts.
        /// </summary>
        public virtual void Begin()
        {
        }

        /// <summary>
        /// Advances the animation; returns true once it has run its duration.
        /// </summary>
        public bool Advance(double seconds)
        {
            elapsed += seconds;
            if (elapsed >= duration) return true;
            Step((float)(elapsed / duration));
            return false;
        }

        /// <summary>
        /// Applies the state at the given fraction (0 to 1) of the duration.
        /// </summary>
        protected virtual void Step(float fraction)
        {
        }

        /// <summary>
        /// Called by the canvas when the animation has run its duration. The end callback runs
        /// only once, however often End is called.
        /// </summary>
        public virtual void End()
        {
            if (!ended)
            {
                ended = true;
                end?.Invoke(this);
            }
        }
    }
}

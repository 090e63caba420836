using System.Drawing;
using IxlaRel.OpenGL.UI.Controls;

namespace IxlaRel.OpenGL.UI
{
    /// <summary>
    /// Moves a control's frame from one rectangle to another over the duration. Show makes the
    /// control visible at the start, Hide hides it at the end.
    /// </summary>
    public class FNControlAnimation : FNAnimation
    {
        protected FNAnimationFlags flags;
        protected Rectangle fromFrame;
        protected Rectangle toFrame;

        public FNControlAnimation(float duration, FNControl control, FNAnimationFlags flags, Rectangle fromFrame, Rectangle toFrame)
            : this(duration, control, flags, null, fromFrame, toFrame)
        {
        }

        public FNControlAnimation(float duration, FNControl control, FNAnimationFlags flags, FNAnimationBeginEnd end, Rectangle fromFrame, Rectangle toFrame)
            : base(duration, control, end)
        {
            this.flags = flags;
            this.fromFrame = fromFrame;
            this.toFrame = toFrame;
        }

        public override void Begin()
        {
            control.Frame = fromFrame;
            if ((flags & FNAnimationFlags.Show) != 0) control.Visible = true;
        }

        protected override void Step(float fraction)
        {
            // toFrame is read on every step, since it can be changed while the animation runs
            control.Frame = new Rectangle(
                fromFrame.X + (int)((toFrame.X - fromFrame.X) * fraction),
                fromFrame.Y + (int)((toFrame.Y - fromFrame.Y) * fraction),
                fromFrame.Width + (int)((toFrame.Width - fromFrame.Width) * fraction),
                fromFrame.Height + (int)((toFrame.Height - fromFrame.Height) * fraction));
        }

        public override void End()
        {
            if (control != null)
            {
                control.Frame = toFrame;
                if ((flags & FNAnimationFlags.Hide) != 0) control.Visible = false;
            }
            base.End();
        }
    }
}

/*
 * Steps an image control through a bitmap array. A timer calls HandleTimer, which advances
 * frameIndex, sets Image and marks the canvas dirty. The Visible setter turns the timer on and off
 * to match, and Dispose stops the timer and drops it.
 */
using IxlaRel.OpenGL.Res;

namespace IxlaRel.OpenGL.UI.Controls
{
    /// <summary>
    /// An image that shows its frames in turn, each for frameSeconds, in a loop while it is visible.
    /// </summary>
    public class FNAnimatedImage : FNImage
    {
        protected FNBitmap[] frames;
        protected int frameIndex;
        protected FNTimer timer;

        public FNAnimatedImage(FNCanvas canvas, string name, FNBitmap[] frames, float frameSeconds, bool useImageSizeInsets)
            : base(canvas, name, frames.Length > 0 ? frames[0] : null, useImageSizeInsets)
        {
            this.frames = frames;
            timer = new FNTimer(frameSeconds, HandleTimer, true);
            if (Visible) timer.Start();
        }

        protected override void Dispose(bool disposing)
        {
            timer?.Stop();
            timer = null;
            base.Dispose(disposing);
        }

        public override bool Visible
        {
            get { return base.Visible; }
            set
            {
                base.Visible = value;
                // Enabled is written only when it differs from the new visibility.
                if (timer != null && value != timer.Enabled) timer.Enabled = value;
            }
        }

        private void HandleTimer(object sender, System.EventArgs e)
        {
            // The index wraps at the array length: with three frames it goes 0, 1, 2, 0.
            frameIndex = (frameIndex + 1) % frames.Length;
            Image = frames[frameIndex];
            canvas.IsDirty = true;
        }
    }
}

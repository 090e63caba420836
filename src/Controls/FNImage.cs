using System;
using System.Drawing;
using OpenTK.Graphics.ES20;
using IxlaRel.OpenGL.Res;

namespace IxlaRel.OpenGL.UI.Controls
{
    /// <summary>
    /// Draws a bitmap. Setting Image sizes the control to it. The bitmap is drawn at its own size,
    /// centred and zoomed by the control's Zoom; Fill zooms it to cover the control; with Insets it
    /// is stretched to the control's size, leaving the inset edges and corners unstretched. It takes
    /// no touches unless TouchEnabled is set, so they reach the control it is in.
    /// </summary>
    public class FNImage : FNControl
    {
        protected FNBitmap image;
        protected FNRectangleInsets insets = FNRectangleInsets.Empty;
        protected FNArrays arrays = FNArrays.Create(FNShader.TextureShader, BeginMode.Triangles, 36);
        protected bool needsLayout = true;

        /// <param name="useImageSizeInsets">True to set insets from the image's size, so that only
        /// its middle stretches.</param>
        public FNImage(FNCanvas canvas, string name, FNBitmap image = null, bool useImageSizeInsets = false) : base(canvas, name)
        {
            touchEnabled = false;
            Image = image;
            if (useImageSizeInsets && image != null) Insets = new FNRectangleInsets(image.Size);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) arrays.Dispose();
            base.Dispose(disposing);
        }

        public FNBitmap Image
        {
            get { return image; }
            set
            {
                if (value != image)
                {
                    image = value;
                    if (image != null) Size = image.Size;
                    needsLayout = true;
                    SetNeedsRefresh();
                }
            }
        }

        public FNRectangleInsets Insets
        {
            get { return insets; }
            set
            {
                if (!value.Equals(insets))
                {
                    insets = value;
                    needsLayout = true;
                    SetNeedsRefresh();
                }
            }
        }

        /// <summary>
        /// Zooms the image so that it covers the whole control, keeping its aspect ratio.
        /// </summary>
        public void Fill()
        {
            if (image != null && image.Width > 0 && image.Height > 0)
            {
                var fill = Math.Max((float)Width / image.Width, (float)Height / image.Height);
                // a small image may need more than MaxZoom, a large one less than MinZoom
                MaxZoom = Math.Max(MaxZoom, fill);
                MinZoom = Math.Min(MinZoom, fill);
                Zoom = fill;
            }
        }

        public override void AfterResize()
        {
            needsLayout = true;
            base.AfterResize();
        }

        public override void DrawUnder(FNDrawState drawState)
        {
            base.DrawUnder(drawState);
            if (image == null) return;
            if (needsLayout) Layout();
            arrays.Draw(canvas.ModelViewMatrix);
        }

        /// <summary>
        /// Builds the quads: one for a plain image, nine for an inset one.
        /// </summary>
        protected void Layout()
        {
            needsLayout = false;
            arrays.Clear();
            arrays.Texture = image;
            if (insets.IsEmpty)
            {
                var x = Width / 2 - image.Width / 2f;
                var y = Height / 2 - image.Height / 2f;
                AddQuad(x, y, x + image.Width, y + image.Height, 0, 0, 1, 1);
                return;
            }
            // columns and rows of the control and of the image: edge, middle, edge
            float[] xs = { 0, insets.Left, Width - insets.Right, Width };
            float[] ys = { 0, insets.Top, Height - insets.Bottom, Height };
            float[] us = { 0, (float)insets.Left / image.Width, 1 - (float)insets.Right / image.Width, 1 };
            float[] vs = { 0, (float)insets.Top / image.Height, 1 - (float)insets.Bottom / image.Height, 1 };
            for (var row = 0; row < 3; row++)
                for (var column = 0; column < 3; column++)
                    AddQuad(xs[column], ys[row], xs[column + 1], ys[row + 1], us[column], vs[row], us[column + 1], vs[row + 1]);
        }

        private void AddQuad(float left, float top, float right, float bottom, float u1, float v1, float u2, float v2)
        {
            if (right <= left || bottom <= top) return;
            var first = arrays.AddVertex(left, top, u1, v1, Color.White);
            arrays.AddVertex(right, top, u2, v1, Color.White);
            arrays.AddVertex(right, bottom, u2, v2, Color.White);
            arrays.AddVertex(left, bottom, u1, v2, Color.White);
            arrays.AddRectIndices(first);
        }
    }
}

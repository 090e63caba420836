/*
 * Builds and draws a filled rectangle with its own radius at each corner and a top-to-bottom
 * colour gradient, as one triangle fan. The setters for frame, radii and colours only mark
 * needsRefresh. Draw calls Refresh, which rebuilds the vertex arrays when they are marked or
 * forced, and then draws them with the given model-view matrix. The fan starts at the centre,
 * walks the four corners and repeats the first rim vertex to close the shape.
 */
using System;
using System.Drawing;
using OpenTK;
using OpenTK.Graphics.ES20;

namespace IxlaRel.OpenGL.UI
{
    /// <summary>
    /// A filled rectangle with a radius for each corner and a gradient from TopColor to
    /// BottomColor, drawn as one triangle fan. The geometry is rebuilt only after a change.
    /// </summary>
    public class FNRectangle : IDisposable
    {
        /// <summary>
        /// Segments of each rounded corner's arc.
        /// </summary>
        public static int DefaultCornerSteps = 8;

        protected Rectangle frame;
        protected int topLeftCornerRadius, topRightCornerRadius, bottomRightCornerRadius, bottomLeftCornerRadius;
        protected Color topColor, bottomColor;
        /// <summary>
        /// One arrays object is reused for every rebuild; Refresh clears it before adding vertices.
        /// </summary>
        protected FNArrays arrays = FNArrays.Create(FNShader.ColorShader, BeginMode.TriangleFan, 64);
        /// <summary>
        /// Starts true so that the first Draw builds the geometry.
        /// </summary>
        protected bool needsRefresh = true;

        public FNRectangle(Rectangle frame, int cornerRadius, Color topColor, Color bottomColor)
        {
            this.frame = frame;
            topLeftCornerRadius = topRightCornerRadius = bottomRightCornerRadius = bottomLeftCornerRadius = cornerRadius;
            this.topColor = topColor;
            this.bottomColor = bottomColor;
        }

        public FNRectangle(int cornerRadius, Color color) : this(Rectangle.Empty, cornerRadius, color, color)
        {
        }

        public void Dispose()
        {
            arrays.Dispose();
        }

        public Rectangle Frame
        {
            get { return frame; }
            // A change is marked only when the frame differs, so assigning the same frame on every
            // draw does not rebuild anything.
            set { if (value != frame) { frame = value; needsRefresh = true; } }
        }

        /// <summary>
        /// The top-left radius; setting it sets all four.
        /// </summary>
        public int CornerRadius
        {
            get { return topLeftCornerRadius; }
            set { SetCornerRadii(value, value, value, value); }
        }

        public int TopLeftCornerRadius
        {
            get { return topLeftCornerRadius; }
            set { SetCornerRadii(value, topRightCornerRadius, bottomRightCornerRadius, bottomLeftCornerRadius); }
        }

        public int TopRightCornerRadius
        {
            get { return topRightCornerRadius; }
            set { SetCornerRadii(topLeftCornerRadius, value, bottomRightCornerRadius, bottomLeftCornerRadius); }
        }

        public int BottomRightCornerRadius
        {
            get { return bottomRightCornerRadius; }
            set { SetCornerRadii(topLeftCornerRadius, topRightCornerRadius, value, bottomLeftCornerRadius); }
        }

        public int BottomLeftCornerRadius
        {
            get { return bottomLeftCornerRadius; }
            set { SetCornerRadii(topLeftCornerRadius, topRightCornerRadius, bottomRightCornerRadius, value); }
        }

        public void SetCornerRadii(int topLeft, int topRight, int bottomRight, int bottomLeft)
        {
            topLeftCornerRadius = topLeft;
            topRightCornerRadius = topRight;
            bottomRightCornerRadius = bottomRight;
            bottomLeftCornerRadius = bottomLeft;
            // Marks a refresh even when all four radii are unchanged.
            needsRefresh = true;
        }

        public Color TopColor
        {
            get { return topColor; }
            set { if (value != topColor) { topColor = value; needsRefresh = true; } }
        }

        public Color BottomColor
        {
            get { return bottomColor; }
            set { if (value != bottomColor) { bottomColor = value; needsRefresh = true; } }
        }

        /// <summary>
        /// The top colour; setting it sets both ends of the gradient.
        /// </summary>
        public Color Color
        {
            get { return topColor; }
            // Goes through both colour setters, so a refresh is marked only if either end actually
            // changes.
            set { TopColor = value; BottomColor = value; }
        }

        public void SetNeedsRefresh()
        {
            needsRefresh = true;
        }

        public void Refresh(bool force = false)
        {
            if (!needsRefresh && !force) return;
            needsRefresh = false;
            arrays.Clear();
            // The arrays are already cleared here, so an empty or fully transparent rectangle
            // draws nothing rather than its old geometry.
            if (frame.Width <= 0 || frame.Height <= 0 || (topColor.A == 0 && bottomColor.A == 0)) return;

            // no radius may exceed half the shorter side
            var max = Math.Min(frame.Width, frame.Height) / 2;
            // For a 100 by 40 frame, max is 20, so a radius of 30 is drawn as 20. Integer division
            // also gives 20 for a height of 41.
            var center = new PointF(frame.X + frame.Width / 2f, frame.Y + frame.Height / 2f);
            // The centre is the hub that every triangle of the fan shares.
            AddVertex(center.X, center.Y);
            // corners clockwise from the top left, each arc from its start angle over 90 degrees
            AddCorner(frame.Left, frame.Top, Math.Min(topLeftCornerRadius, max), 1, 1, 180);
            AddCorner(frame.Right, frame.Top, Math.Min(topRightCornerRadius, max), -1, 1, 270);
            AddCorner(frame.Right, frame.Bottom, Math.Min(bottomRightCornerRadius, max), -1, -1, 0);
            AddCorner(frame.Left, frame.Bottom, Math.Min(bottomLeftCornerRadius, max), 1, -1, 90);
            // close the fan at the first rim vertex
            AddCorner(frame.Left, frame.Top, Math.Min(topLeftCornerRadius, max), 1, 1, 180, 1);
        }

        /// <summary>
        /// The arc's centre is inset by the radius toward the inside of the rectangle along dx and
        /// dy. By default the corner emits DefaultCornerSteps + 1 points, which includes both
        /// tangent points. For a top-left corner at (0,0) with radius 10, the centre is (10,10),
        /// the first point is (0,10) at 180 degrees and the last is (10,0) at 270. A vertexCount of
        /// 1 emits only the start point.
        /// </summary>
        private void AddCorner(int x, int y, int radius, int dx, int dy, int startAngle, int vertexCount = -1)
        {
            if (radius <= 0)
            {
                // With no radius, the sharp corner point alone stands in for the arc.
                AddVertex(x, y);
                return;
            }
            var cx = x + dx * radius;
            var cy = y + dy * radius;
            var count = vertexCount < 0 ? DefaultCornerSteps + 1 : vertexCount;
            for (var ii = 0; ii < count; ii++)
            {
                // The angle is converted from degrees to radians. Y grows downward, so 270 degrees
                // points up.
                var angle = (startAngle + 90.0 * ii / DefaultCornerSteps) * Math.PI / 180;
                AddVertex(cx + (float)Math.Cos(angle) * radius, cy + (float)Math.Sin(angle) * radius);
            }
        }

        private void AddVertex(float x, float y)
        {
            // the gradient runs from the top edge to the bottom edge
            var t = frame.Height > 0 ? (y - frame.Y) / frame.Height : 0;
            // For a frame at Y 0 with height 40, a vertex at y 10 gets t 0.25. An alpha going from
            // 255 to 0 then becomes 191.
            arrays.AddVertex(x, y, Color.FromArgb(
                Lerp(topColor.A, bottomColor.A, t), Lerp(topColor.R, bottomColor.R, t),
                Lerp(topColor.G, bottomColor.G, t), Lerp(topColor.B, bottomColor.B, t)));
        }

        private static int Lerp(int from, int to, float t)
        {
            // Clamping keeps each channel within the 0 to 255 range that Color.FromArgb accepts.
            return Math.Max(0, Math.Min(255, (int)Math.Round(from + (to - from) * t)));
        }

        public void Draw(Matrix4 modelViewMatrix)
        {
            // Refreshing first means any change made since the last draw is shown.
            Refresh();
            arrays.Draw(modelViewMatrix);
        }
    }
}

/*
 * Draws a straight line segment of a given width and colour as vertex arrays: a quad for the body
 * plus optional triangle-fan discs for round caps. Setters only mark the geometry stale, and Draw
 * rebuilds it lazily through Refresh before drawing, so a run of property changes costs one
 * rebuild. Square caps extend the quad by half the width at that end, and round caps allocate a
 * separate array per end, which is freed and recreated on each rebuild. Dispose releases all three
 * arrays.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using OpenTK;
using OpenTK.Graphics.ES20;

namespace IxlaRel.OpenGL.UI
{
    // FNLine
    public class FNLine : IDisposable
    {
        protected Point point1, point2;
        protected float width;
        protected Color color;
        protected FNLineCap startCap, endCap;
        protected FNArrays startArrays, endArrays, rectArrays = FNArrays.Create(FNShader.ColorShader, BeginMode.Triangles, 64);
        /// <summary>
        /// Starts true so the first Draw builds the geometry.
        /// </summary>
        protected bool needsRefresh = true;

        public FNLine(Point p1, Point p2, float width, Color color, FNLineCap startCap = FNLineCap.Butt, FNLineCap endCap = FNLineCap.Butt)
        {
            point1 = p1;
            point2 = p2;
            this.width = width;
            this.color = color;
            this.startCap = startCap;
            this.endCap = endCap;
        }

        /// <summary>
        /// The line runs from (0, 0) to (1, 1) until the points are assigned through Point1, Point2
        /// or SetPoints.
        /// </summary>
        public FNLine(float width, Color color, FNLineCap startCap = FNLineCap.Butt, FNLineCap endCap = FNLineCap.Butt) : this(Point.Empty, new Point(1, 1), width, color, startCap, endCap)
        {
        }

        // IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (rectArrays != null)
                    rectArrays.Dispose();
                FreeStartArrays();
                FreeEndArrays();
            }
            rectArrays = null;
        }

        // properties
        public static int DefaultEndSteps = 30;

        public float Width
        {
            get { return width; }
            // Unlike the other setters, this one marks a rebuild even when the width is unchanged.
            set
            {
                width = value;
                SetNeedsRefresh();
            }
        }

        public Point Point1
        {
            get { return point1; }
            set
            {
                if (!point1.Equals(value))
                {
                    point1 = value;
                    SetNeedsRefresh();
                }
            }
        }

        public Point Point2
        {
            get { return point2; }
            set
            {
                if (!point2.Equals(value))
                {
                    point2 = value;
                    SetNeedsRefresh();
                }
            }
        }

        public void SetPoints(Point p1, Point p2)
        {
            if (!point1.Equals(p1) || !point2.Equals(p2))
            {
                point1 = p1;
                point2 = p2;
                SetNeedsRefresh();
            }
        }

        public Color Color
        {
            get { return color; }
            set
            {
                if (color != value)
                {
                    color = value;
                    SetNeedsRefresh();
                }
            }
        }

        // refresh/needsRefresh methods

        private void Refresh(bool force = false)
        {
            // Draw calls this with force false, so a rebuild happens only after a setter or
            // SetNeedsRefresh has marked the line. Cap arrays are freed first because every
            // rebuild recreates them.
            if (needsRefresh || force)
            {
                // free existing arrays
                FreeStartArrays();
                FreeEndArrays();

                // nothing to draw
                if (point1 == point2 || color == Color.Transparent)
                {
                    // Returning here for coincident points also keeps the divisions by length and
                    // distance below from dividing by zero.
                    rectArrays.Clear();
                    needsRefresh = false;
                    return;
                }

                // need the line's rectangle
                rectArrays.AllocRects(1, false, true);

                // get points
                PointF p1 = point1, p2 = point2;

                // see if lengthened by caps
                float length = (float)Math.Sqrt(Math.Pow(p2.X - p1.X, 2) + Math.Pow(p2.Y - p1.Y, 2));
                float halfWidth = width / 2;
                // unit direction, taken before either cap moves a point
                PointF unit = new PointF((p2.X - p1.X) / length, (p2.Y - p1.Y) / length);
                // Example: from (0, 0) to (10, 0) with width 4, unit is (1, 0) and halfWidth is 2,
                // so square caps move the ends to (-2, 0) and (12, 0), making the quad 14 long.
                if (startCap == FNLineCap.Square)
                {
                    // Moves the start point back along the line direction by half the width.
                    p1.X -= unit.X * halfWidth;
                    p1.Y -= unit.Y * halfWidth;
                }
                if (endCap == FNLineCap.Square)
                {
                    // The end is pushed out by exactly half the width.
                    p2.X += unit.X * halfWidth;
                    p2.Y += unit.Y * halfWidth;
                }

                // get elements of normalized normal and multiply by halfWidth
                PointF nrm = new PointF(p2.Y - p1.Y, p1.X - p2.X);
                // The normal (dy, -dx) is perpendicular to the segment, and scaling its unit form
                // by halfWidth gives the offset to each long side. For (0, 0) to (10, 0) with
                // width 4, nrm is (0, -10), distance is 10 and delta is (0, -2).
                float distance = (float)Math.Sqrt(nrm.X * nrm.X + nrm.Y * nrm.Y);
                PointF delta = new PointF((nrm.X / distance) * halfWidth, (nrm.Y / distance) * halfWidth);

                // and lines to rectangle
                uint baseIndex = rectArrays.AddVertex(p1.X + delta.X, p1.Y + delta.Y, color);
                rectArrays.AddVertex(p1.X - delta.X, p1.Y - delta.Y, color);
                rectArrays.AddVertex(p2.X - delta.X, p2.Y - delta.Y, color);
                rectArrays.AddVertex(p2.X + delta.X, p2.Y + delta.Y, color);
                // The four corners go round the quad in order, from p1 at +delta to p2 at +delta,
                // giving (0, -2), (0, 2), (10, 2), (10, -2) in the example. AddRectIndices is
                // given baseIndex so its indices refer to these four vertices.
                rectArrays.AddRectIndices(baseIndex);

                // need the start round cap's circle
                if (startCap == FNLineCap.Round)
                {
                    // create array
                    startArrays = FNArrays.Create(FNShader.ColorShader, BeginMode.TriangleFan, 64);
                    // Sized for DefaultEndSteps + 2 vertices, which is the centre plus the
                    // DefaultEndSteps + 1 ring points that AddRoundCap appends; with the default
                    // 30 that is 32.
                    startArrays.Alloc(DefaultEndSteps + 2, 0, DefaultEndSteps + 2, 0);

                    // and add to start arrays
                    AddRoundCap(startArrays, p1, halfWidth);
                }

                // need the end round cap's circle
                if (endCap == FNLineCap.Round)
                {
                    // create array
                    endArrays = FNArrays.Create(FNShader.ColorShader, BeginMode.TriangleFan, 64);
                    // Sized the same way as the start cap but centred on p2. Round caps leave the
                    // end points unmoved, so each disc sits on an end of the quad with radius
                    // halfWidth.
                    endArrays.Alloc(DefaultEndSteps + 2, 0, DefaultEndSteps + 2, 0);

                    // and add to end arrays
                    AddRoundCap(endArrays, p2, halfWidth);
                }

                // now up-to-date
                needsRefresh = false;
            }
        }

        public void SetNeedsRefresh()
        {
            needsRefresh = true;
        }

        // draw call
        public virtual void Draw(Matrix4 modelViewMatrix)
        {
            // refresh if necessary
            Refresh();

            // draw arrays
            rectArrays.Draw(modelViewMatrix);
            // The cap arrays are null when that end has no round cap or when the line has nothing
            // to draw.
            if (startArrays != null)
                startArrays.Draw(modelViewMatrix);
            if (endArrays != null)
                endArrays.Draw(modelViewMatrix);
        }

        // free methods
        private void FreeStartArrays()
        {
            if (startArrays != null)
            {
                startArrays.Dispose();
                startArrays = null;
            }
        }

        private void FreeEndArrays()
        {
            if (endArrays != null)
            {
                endArrays.Dispose();
                endArrays = null;
            }
        }

        // appends a vertex for the center and a vertex for each point on the circle
        // about center with the specified radius
        private void AddRoundCap(FNArrays arrays, PointF center, float radius)
        {
            // With 30 steps the angle advances 12 degrees per point. The loop runs DefaultEndSteps
            // + 1 times, so the last point lands back at angle 2π, up to rounding, and closes the
            // fan.
            double da = 0, step = (2 * Math.PI) / DefaultEndSteps;

            // add center
            arrays.AddVertex(center.X, center.Y, color);

            // add vertex for each point on circle
            for (int i = 0; i <= DefaultEndSteps; i++)
            {
                arrays.AddVertex(center.X + (float)Math.Cos(da) * radius, center.Y + (float)Math.Sin(da) * radius, color);
                da += step;
            }
        }
    }

    // FNLineList - a list of FNLines
    public class FNLineList : List<FNLine>
    {
        public FNLineList() { }
    }
}

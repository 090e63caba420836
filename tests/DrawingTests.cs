/*
 * Renders small trees of controls on the shared test canvas and checks the pixels read back from
 * its framebuffer. Each test body goes through fixture.Run, so it runs on the canvas thread with
 * an empty root. fixture.Draw marks the canvas dirty, renders and reads one pixel, while
 * fixture.Pixel and Lit read the frame already drawn without rendering again. Expected coordinates
 * are canvas pixels with y growing downward, and frames nest, so a child at (30, 60) in a panel at
 * (10, 10) lands at (40, 70).
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using IxlaRel.OpenGL.Res;
using IxlaRel.OpenGL.UI.Controls;
using OpenTK;
using Xunit;

namespace IxlaRel.OpenGL.UI.Tests
{
    [Collection("Canvas")]
    public class DrawingTests
    {
        /// <summary>
        /// The one fixture that the Canvas collection shares with every test class in it, so its
        /// canvas keeps state across tests and only Run's clearing separates them.
        /// </summary>
        private readonly CanvasFixture fixture;

        public DrawingTests(CanvasFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Built with FromArgb rather than taken from named colours such as Color.Red, because
        /// Color equality also compares whether a colour is named, and Pixel returns unnamed
        /// colours.
        /// </summary>
        private static readonly Color Black = Color.FromArgb(255, 0, 0, 0), Red = Color.FromArgb(255, 255, 0, 0),
            Lime = Color.FromArgb(255, 0, 255, 0), Blue = Color.FromArgb(255, 0, 0, 255);

        /// <summary>
        /// Walks all pixels with one index, x = ii % width and y = ii / width; for width 12, ii =
        /// 13 sets (1, 1).
        /// </summary>
        private static FNBitmap Bitmap(int width, int height, Func<int, int, Color> pixel)
        {
            var bitmap = new Bitmap(width, height);
            for (var ii = 0; ii < width * height; ii++) bitmap.SetPixel(ii % width, ii / width, pixel(ii % width, ii / width));
            return new FNBitmap(bitmap);
        }

        /// <summary>
        /// Passes when the summed absolute red, green and blue differences stay under 24, ignoring
        /// alpha, and reports the actual colour on failure; used where stretching or blending makes
        /// exact values unreliable.
        /// </summary>
        private static void Near(Color expected, Color actual)
        {
            Assert.True(Math.Abs(expected.R - actual.R) + Math.Abs(expected.G - actual.G) + Math.Abs(expected.B - actual.B) < 24, actual.ToString());
        }

        /// <summary>
        /// The bounds of the pixels with green in the area.
        /// </summary>
        private Rectangle Lit(int left, int top, int right, int bottom)
        {
            // Adds a 1 by 1 rectangle for each pixel whose green exceeds 128; the IsEmpty check
            // keeps the first hit from being joined with the empty rectangle at the origin. Right
            // and bottom are exclusive, nothing lit returns Rectangle.Empty, and it reads the last
            // rendered frame, so a caller must draw first.
            var bounds = Rectangle.Empty;
            for (var x = left; x < right; x++)
                for (var y = top; y < bottom; y++)
                    if (fixture.Pixel(x, y).G > 128) bounds = bounds.IsEmpty ? new Rectangle(x, y, 1, 1) : Rectangle.Union(bounds, new Rectangle(x, y, 1, 1));
            return bounds;
        }

        /// <summary>
        /// Returns the control as its own type, so a caller can add an FNImage or FNLabel and keep
        /// setting its members in one expression.
        /// </summary>
        private static T Add<T>(FNControl parent, T control) where T : FNControl
        {
            parent.Add(control);
            return control;
        }

        [Fact]
        public void DrawsATreeOfControls()
        {
            fixture.Run(() =>
            {
                var canvas = fixture.Canvas;
                // The checks below expect red near the panel's top, blue near its bottom, and
                // black at (12, 12), outside its 20-pixel rounded corner.
                var panel = Add(canvas.RootControl, new FNControl(canvas, "panel", new Rectangle(10, 10, 200, 100), 20, Color.Red, Color.Blue));
                // a 10-pixel bitmap fills a 150 by 30 control: zoomed by 15
                Add(panel, new FNControl(canvas, "strip", new Rectangle(30, 60, 150, 30))).BackgroundImage = Bitmap(10, 10, (x, y) => Color.Lime);
                // 4-pixel red corners around a lime cross; insets of 4 keep the corners at 4
                // pixels when the 40 by 40 frame stretches the rest, so canvas (21, 21) stays red
                // while (30, 21) on the stretched top edge is lime.
                var image = Add(panel, new FNImage(canvas, "image", Bitmap(12, 12, (x, y) => (x < 4 || x > 7) && (y < 4 || y > 7) ? Color.Red : Color.Lime)));
                image.Insets = new FNRectangleInsets { Left = 4, Top = 4, Right = 4, Bottom = 4 };
                image.Frame = new Rectangle(10, 10, 40, 40);
                // a 3-pixel bitmap covers a 41 by 40 control to its edges
                Add(panel, new FNControl(canvas, "tile", new Rectangle(55, 10, 41, 40), Color.Blue)).BackgroundImage = Bitmap(3, 3, (x, y) => Color.Lime);
                var label = Add(panel, new FNLabel(canvas, "label", "To") { TextColor = Color.White, Alignment = FNTextAlignment.BottomRight });
                label.Frame = new Rectangle(100, 10, 90, 40);

                Assert.Equal(Black, fixture.Draw(12, 12)); // outside the rounded corner
                var top = fixture.Pixel(100, 12);
                var bottom = fixture.Pixel(100, 107);
                // Thresholds rather than exact values, since these rows need not hold the pure
                // colours.
                Assert.True(top.R > 240 && top.B < 15 && bottom.B > 240 && bottom.R < 15, top + " " + bottom);
                // Inside the strip, which starts at canvas (40, 70).
                Assert.Equal(Lime, fixture.Pixel(41, 71));
                Assert.Equal(Red, fixture.Pixel(21, 21)); // the stretched image's corners keep their size
                Assert.Equal(Lime, fixture.Pixel(30, 21));
                Assert.Equal(Lime, fixture.Pixel(67, 22));
                // Just inside the tile's bottom right, which ends at canvas (106, 60).
                Assert.Equal(Lime, fixture.Pixel(104, 59));
                var font = label.Font;
                Assert.True(font.StringSize("To").Width < font.StringSize("T").Width + font.StringSize("o").Width, "kerning");
                // Searches the label's canvas area, (110, 20) to (200, 60), for the white text,
                // whose green is above Lit's threshold.
                var text = Lit(110, 20, 200, 60);
                Assert.InRange(text.Right, 190, 200); // at the bottom right
                Assert.InRange(text.Bottom, 50, 60);
            });
        }

        [Fact]
        public void ClipsChildrenToTheirParentUnlessToldAndRedrawsOnlyAfterAVisibleChange()
        {
            fixture.Run(() =>
            {
                var canvas = fixture.Canvas;
                // In canvas terms parent covers (50, 50) to (150, 150), small (70, 70) to (100,
                // 100), inner (90, 90) to (110, 110) reaching past small, and large (130, 130) to
                // (190, 190) reaching past parent.
                var parent = Add(canvas.RootControl, new FNControl(canvas, "parent", new Rectangle(50, 50, 100, 100), Color.Red));
                var small = Add(parent, new FNControl(canvas, "small", new Rectangle(20, 20, 30, 30), Color.Blue));
                var inner = Add(small, new FNControl(canvas, "inner", new Rectangle(20, 20, 20, 20), Color.Lime));
                Add(parent, new FNControl(canvas, "large", new Rectangle(80, 80, 60, 60), Color.Blue));

                // With default clipping, inner shows at (95, 95) but not at (105, 105) past
                // small's edge, and large shows at (140, 140) but not at (160, 160) past parent's
                // edge.
                Assert.Equal(Lime, fixture.Draw(95, 95));
                Assert.Equal(Red, fixture.Pixel(105, 105));
                Assert.Equal(Blue, fixture.Pixel(140, 140));
                Assert.Equal(Black, fixture.Pixel(160, 160));
                // With the flag set on small and on parent, the checks expect their children to
                // draw past their edges: inner at (105, 105) and large at (160, 160).
                small.UseParentClipping = true;
                parent.UseParentClipping = true;
                Assert.Equal(Lime, fixture.Draw(105, 105));
                Assert.Equal(Blue, fixture.Pixel(160, 160));
                // Settles any pending frame so the next Render's result reflects only later
                // changes.
                canvas.Render();
                Assert.False(canvas.Render()); // nothing changed
                // Rounds the first corner, which the check at (51, 51) expects to be the top-left.
                parent.SetCornerRadii(20, 0, 0, 0);
                Assert.True(canvas.Render());
                Assert.Equal(Black, fixture.Pixel(51, 51));
                // Added straight to the root so the same instance can be removed.
                var late = new FNControl(canvas, "late", new Rectangle(0, 0, 10, 10), Color.Lime);
                canvas.RootControl.Add(late);
                Assert.True(canvas.Render()); // a control added shows at the next frame
                Assert.Equal(Lime, fixture.Pixel(5, 5));
                canvas.RootControl.Remove(late);
                Assert.True(canvas.Render()); // and one removed goes
                Assert.Equal(Black, fixture.Pixel(5, 5));
                parent.Visible = false;
                Assert.Equal(Black, fixture.Draw(95, 95));
                // Settles the frame again, so the next Render's result depends only on the colour
                // change below.
                canvas.Render();
                inner.BackgroundColor = Color.Red; // in a hidden subtree
                Assert.False(canvas.Render());
            });
        }

        [Fact]
        public void ZoomAndPanMoveChildrenAboutTheCentreAndRotationTurnsOnlyTheControl()
        {
            fixture.Run(() =>
            {
                var canvas = fixture.Canvas;
                // The 20 by 20 image placed at (90, 40) is centred on the parent's centre (100,
                // 50).
                var parent = Add(canvas.RootControl, new FNControl(canvas, "parent", new Rectangle(0, 0, 200, 100), Color.Red));
                var image = Add(parent, new FNImage(canvas, "image", Bitmap(20, 20, (x, y) => Color.Lime)));
                image.Location = new Point(90, 40);

                parent.Zoom = 2;
                Assert.Equal(Lime, fixture.Draw(81, 31)); // 20 by 20 about the centre (100, 50) gives 80..120
                Assert.Equal(Red, fixture.Pixel(78, 50));
                // At zoom 2 only 100 by 50 of the 200 by 100 content shows; the hidden 100 by 50
                // split over two sides gives 50 by 25.
                Assert.Equal(new Size(50, 25), parent.MaxPan); // half of what the zoom hides
                parent.Pan = new Size(10, -100);
                // Each component is clamped to MaxPan on its own: 10 fits, -100 becomes -25.
                Assert.Equal(new Size(10, -25), parent.Pan);
                Assert.Equal(Lime, fixture.Draw(101, 19)); // moved by the pan times the zoom: 100..140, -20..20
                parent.Zoom = 1.5f; // the pan shrinks with the zoom, within the new MaxPan (33, 17)
                // These match the old pan scaled by 1.5 / 2: 10 gives 7.5, kept as 7, and -25
                // gives -18.75, beyond the new limit of 17.
                Assert.Equal(new Size(7, -17), parent.Pan);
                parent.Zoom = 0.5f; // zoomed out, nothing can pan
                Assert.Equal(Size.Empty, parent.Pan);

                parent.Zoom = 1;
                image.Location = Point.Empty;
                parent.Rotation = 90; // now 100 wide and 200 high about (100, 50), clipped to its frame
                // Turned 90 degrees the control spans x 50 to 150, so (30, 50) lies left of it.
                Assert.Equal(Black, fixture.Draw(30, 50));
                parent.BackgroundImage = Bitmap(2, 1, (x, y) => x == 0 ? Color.Lime : Color.Blue); // left turns up
                // Near, because the 2-pixel texture is stretched and its two colours may blend at
                // the sample points.
                Near(Lime, fixture.Draw(100, 2));
                Near(Blue, fixture.Pixel(100, 97));
                Assert.Equal(Lime, fixture.Pixel(10, 10)); // the child is not turned
            });
        }

        [Fact]
        public void FrameEventsRunBeforeAndAfterTheChangeMovesFirst()
        {
            fixture.Run(() =>
            {
                // Not added to the canvas; only its events are used.
                var control = new FNControl(fixture.Canvas, "control", new Rectangle(1, 2, 3, 4));
                var events = new List<string>();
                // Makes a handler that logs the event name with the frame as it is when the event
                // fires.
                EventHandler log(string name) => (s, e) => events.Add(name + " " + control.Frame);
                control.Moving += log("Moving");
                control.Resizing += log("Resizing");
                control.Moved += log("Moved");
                control.Resized += log("Resized");
                // The expected list shows Moving and Resizing with the old frame, then Moved and
                // Resized with the new one, and the height of -8 stored as 0.
                control.Frame = new Rectangle(5, 6, 7, -8);
                // Only the width changes, so only the resize events fire.
                control.Width = 9;
                // Equal to the current location, so no events are expected.
                control.Location = new Point(5, 6);
                string before = "{X=1,Y=2,Width=3,Height=4}", after = "{X=5,Y=6,Width=7,Height=0}";
                Assert.Equal(new[] { "Moving " + before, "Resizing " + before, "Moved " + after, "Resized " + after,
                    "Resizing " + after, "Resized {X=5,Y=6,Width=9,Height=0}" }, events);
            });
        }

        [Fact]
        public void SizeToFitFitsTheChildrenWithItsMargin()
        {
            fixture.Run(() =>
            {
                var canvas = fixture.Canvas;
                var box = new FNControl(canvas, "box", new Rectangle(10, 10, 300, 300));
                var first = Add(box, new FNControl(canvas, "first", new Rectangle(-20, 10, 40, 30)));
                // first starts 20 pixels left of the origin, so fitting moves it right by 20 and
                // the box becomes 0 + 40 wide and 10 + 30 high, keeping its own location.
                box.SizeToFit();
                Assert.Equal(new Rectangle(0, 10, 40, 30), first.Frame); // the origin stays in the fitted area
                Assert.Equal(new Rectangle(10, 10, 40, 40), box.Frame);
                // With a margin of 5, first moves to (5, 15) and the box becomes 5 + 40 + 5 by 15
                // + 30 + 5.
                box.SizeToFit(5);
                Assert.Equal(new Point(5, 15), first.Location);
                Assert.Equal(new Size(50, 50), box.Size);
                // Added after fitting, second is moved by the margin to (35, 55) and the box grows
                // to 35 + 20 + 5 by 55 + 10 + 5.
                var second = Add(box, new FNControl(canvas, "second", new Rectangle(30, 50, 20, 10)));
                Assert.Equal(new Point(35, 55), second.Location);
                Assert.Equal(new Size(60, 70), box.Size);
                // Removing it shrinks the box back to first plus the margin.
                box.Remove(second);
                Assert.Equal(new Size(50, 50), box.Size);
            });
        }

        /// <summary>
        /// Draws the test's Line under its children; its frame covers the whole 400 by 300 canvas
        /// so nothing clips the line.
        /// </summary>
        private class LineControl : FNControl
        {
            /// <summary>
            /// Set by the test before each draw.
            /// </summary>
            public FNLine Line;

            public LineControl(FNCanvas canvas) : base(canvas, "line", new Rectangle(0, 0, 400, 300))
            {
            }

            /// <summary>
            /// OpenTK multiplies row vectors, so the scale applies first, then the move, then the
            /// canvas's model view matrix: line point (10, 0) becomes (100, 0) and then (200, 100).
            /// </summary>
            public override void DrawUnder(FNDrawState drawState)
            {
                // ten times as large, from (100, 100)
                Line.Draw(Matrix4.CreateScale(10, 10, 1) * Matrix4.CreateTranslation(100, 100, 0) * canvas.ModelViewMatrix);
            }
        }

        [Fact]
        public void LineCapsEndTheLineFlatExtendedByHalfTheWidthOrRound()
        {
            fixture.Run(() =>
            {
                var control = Add(fixture.Canvas.RootControl, new LineControl(fixture.Canvas));
                // (0,0)-(10,0) of width 4 is drawn as (100,100)-(200,100) of width 40: where its centre line
                // starts and ends, where its last row starts and ends, and the row below it
                var ends = new Dictionary<FNLineCap, int[]>
                {
                    { FNLineCap.Butt, new[] { 100, 200, 100, 200, 120 } },
                    { FNLineCap.Square, new[] { 80, 220, 80, 220, 120 } },
                    { FNLineCap.Round, new[] { 80, 220, 96, 204, 120 } }
                };
                // Width 4 becomes 40, so the line covers rows 80 to 119. A round cap's centre row
                // reaches the full radius of 20, but row 119, whose centre is 19.5 from the line,
                // reaches only about √(20² − 19.5²) ≈ 4.4 past each end, giving columns 96 to 203
                // and an exclusive right of 204.
                foreach (var cap in ends.Keys)
                {
                    // Both ends get the same cap.
                    control.Line = new FNLine(Point.Empty, new Point(10, 0), 4, Color.White, cap, cap);
                    // Renders the frame; the pixel it returns is not needed here.
                    fixture.Draw(0, 0);
                    // middle reads row 100, the line's centre; edge reads rows 119 and 120, and an
                    // edge bottom of 120 means row 120 is unlit.
                    Rectangle middle = Lit(60, 100, 260, 101), edge = Lit(60, 119, 260, 121);
                    Assert.Equal(ends[cap], new[] { middle.Left, middle.Right, edge.Left, edge.Right, edge.Bottom });
                }
            });
        }

        [Fact]
        public void SpinnerCyclesItsFramesWhileVisibleAlsoAfterTheContextIsMadeAgain()
        {
            fixture.Run(() =>
            {
                var canvas = fixture.Canvas;
                // parent covers canvas (100, 100) to (300, 200), so (200, 150) is its centre.
                var parent = Add(canvas.RootControl, new FNControl(canvas, "parent", new Rectangle(100, 100, 200, 100), Color.Red));
                var spinner = new FNSpinner(canvas, Size.Empty);
                parent.Add(spinner.Overlay);
                parent.Add(spinner.Spinner);
                // Sizing to the parent centres the 40 by 40 image: (200 − 40) / 2 = 80 and (100 −
                // 40) / 2 = 30.
                spinner.Size = parent.Size;
                Assert.Equal(new Rectangle(80, 30, 40, 40), spinner.Spinner.Frame);
                spinner.Visible = true;
                // The check expects the parent's red darkened to about 127 away from the image.
                Near(Color.FromArgb(127, 0, 0), fixture.Draw(110, 110)); // under the overlay
                var frames = new Color[12];
                // 36 steps of 1/30 s with a sample every third step give 12 samples 0.1 s apart.
                for (var ii = 0; ii < 36; ii++, canvas.AdvanceFrame(1.0 / 30)) // a frame every 0.1 s at 30 a second
                    if (ii % 3 == 0) frames[ii / 3] = fixture.Draw(200, 150);
                Assert.True(frames[0].G > 240 && frames[1] != frames[0], frames[1].ToString());
                // After 36 steps the image is expected to be the first one again.
                Assert.Same(FNSpinner.DefaultSpinner1, spinner.Spinner.Image);
                // A label is drawn and disposed while the old context is current, so it has made
                // textures in that context.
                var old = FNUtils.CreateLabel(canvas, "old", "Hello", 23);
                canvas.RootControl.Add(old);
                fixture.Draw(0, 0);
                canvas.RootControl.Remove(old);
                old.Dispose();

                canvas.RecreateContext(); // shares no textures with the old context
                var label = FNUtils.CreateLabel(canvas, "label", "Hello", 23);
                Add(canvas.RootControl, label).TextColor = Color.White;
                // Each DefaultDuration step is expected to show the frame sampled at the same
                // place earlier, now drawn with the new context.
                for (var ii = 0; ii < 12; ii++, canvas.AdvanceFrame(FNSpinner.DefaultDuration))
                    Near(frames[ii], fixture.Draw(200, 150));
                // The label is expected at the canvas origin; white text across more than half its
                // width shows its glyphs drew in the new context.
                Assert.True(Lit(0, 0, label.Width, label.Height).Width > label.Width / 2);
                // Once hidden and after time passes, the image is expected back at its first frame
                // and the centre to show the parent's plain red.
                spinner.Visible = false;
                canvas.AdvanceFrame(1);
                Assert.Same(FNSpinner.DefaultSpinner1, spinner.Spinner.Image);
                Assert.Equal(Red, fixture.Draw(200, 150));
            });
        }
    }
}

/*
 * Maps between a scroll position and a thumb on a track. FNScrollArea calls SetRange to store the
 * content length, the visible length and the position without raising events, and Refresh turns
 * them into the thumb's frame. Dragging turns pointer travel back into a position and raises the
 * events. The area handles both events by setting its ContentOffset from the bars' positions, and
 * a change of offset comes back here through SetRange.
 */
using System;
using System.Drawing;

namespace IxlaRel.OpenGL.UI.Controls
{
    /// <summary>
    /// A scroll area's bar: a track with a thumb whose size and place show the visible part of
    /// the content. Dragging it raises PositionChanging at each move and PositionChanged on release.
    /// </summary>
    public class FNScrollBar : FNControl
    {
        /// <summary>
        /// Thickness of a bar; ThumbLength never lets the thumb be shorter than twice this.
        /// </summary>
        public static int DefaultWidth = FNCanvas.Scale(10);
        public static Color DefaultColor = Color.FromArgb(40, Color.Black);
        public static Color DefaultThumbColor = Color.FromArgb(140, Color.Black);

        /// <summary>
        /// Picks Height or Width as the track length and the Y or X of a touch as the drag
        /// coordinate.
        /// </summary>
        protected bool vertical;
        /// <summary>
        /// position and the two lengths are in content units, while Length and ThumbLength are
        /// pixels; dragging keeps position from 0 to contentLength - visibleLength.
        /// </summary>
        protected int position, contentLength, visibleLength;
        protected FNRectangle thumb;
        /// <summary>
        /// Set on Down. Each Move is measured from these, not from the previous move, so integer
        /// rounding does not build up over a drag.
        /// </summary>
        protected int dragStart, dragStartPosition;

        public event EventHandler PositionChanged;
        public event EventHandler PositionChanging;

        public FNScrollBar(FNCanvas canvas, string name, bool vertical) : base(canvas, name, Rectangle.Empty, DefaultColor)
        {
            this.vertical = vertical;
            thumb = new FNRectangle(DefaultWidth / 2, DefaultThumbColor);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) thumb?.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Offset of the visible part from the start of the content.
        /// </summary>
        public int Position
        {
            get { return position; }
        }

        /// <summary>
        /// Sets the lengths of the content and of its visible part, and the position, raising nothing.
        /// </summary>
        internal void SetRange(int contentLength, int visibleLength, int position)
        {
            // Nothing is clamped here; the area passes an offset its ContentOffset setter has
            // already clamped.
            this.contentLength = contentLength;
            this.visibleLength = visibleLength;
            this.position = position;
            SetNeedsRefresh();
        }

        private int Length
        {
            get { return vertical ? Height : Width; }
        }

        private int ThumbLength
        {
            // Thumb pixels in proportion to the visible share of the content. Example: Length 200,
            // content 1000, visible 250 gives 200*250/1000 = 50. A content of 0 or less fills the
            // whole track.
            get { return contentLength <= 0 ? Length : Math.Max(DefaultWidth * 2, Math.Min(Length, Length * visibleLength / contentLength)); }
        }

        public override void Refresh(bool force = false)
        {
            if (needsRefresh || force)
            {
                // Example: range 1000-250 = 750 and position 375 give (200-50)*375/750 = 75 pixels
                // along the track; when the content fits, the thumb stays at 0.
                var range = contentLength - visibleLength;
                var offset = range <= 0 ? 0 : (Length - ThumbLength) * position / range;
                thumb.Frame = vertical ? new Rectangle(0, offset, Width, ThumbLength) : new Rectangle(offset, 0, ThumbLength, Height);
                base.Refresh(force);
            }
        }

        public override void DrawUnder(FNDrawState drawState)
        {
            base.DrawUnder(drawState);
            // Drawn after the base draws the track, so the thumb lies on top of it.
            thumb.Draw(canvas.ModelViewMatrix);
        }

        public override void HandleTouchInput(FNTouchInput input)
        {
            base.HandleTouchInput(input);
            var coordinate = vertical ? input.Location.Y : input.Location.X;
            switch (input.Action)
            {
                case FNInputAction.Down:
                    // Down only records where the drag starts; it does not jump to the touched
                    // point.
                    dragStart = coordinate;
                    dragStartPosition = position;
                    break;
                case FNInputAction.Move:
                    var track = Length - ThumbLength;
                    var range = contentLength - visibleLength;
                    // The check keeps the division from being by zero when the thumb fills the
                    // track, and does nothing when the content fits.
                    if (track > 0 && range > 0)
                    {
                        // Pixels scale to content by range/track. Example: track 150 and range 750
                        // make a 30-pixel drag move 150 units, clamped to 0..range.
                        var newPosition = Math.Max(0, Math.Min(range, dragStartPosition + (coordinate - dragStart) * range / track));
                        if (newPosition != position)
                        {
                            position = newPosition;
                            SetNeedsRefresh();
                            PositionChanging?.Invoke(this, EventArgs.Empty);
                        }
                    }
                    break;
                case FNInputAction.Up:
                    // Raised on every release, even when no move changed the position.
                    PositionChanged?.Invoke(this, EventArgs.Empty);
                    break;
            }
        }
    }
}

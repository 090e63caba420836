using System;
using System.Drawing;

namespace IxlaRel.OpenGL.UI.Controls
{
    /// <summary>
    /// Shows part of a content larger than itself: its children are placed in content coordinates
    /// and drawn, hit and located shifted by ContentOffset. Scroll bars appear when the content is
    /// larger than the area; the bars scroll it.
    /// </summary>
    public class FNScrollArea : FNControl
    {
        protected Size contentSize;
        protected Point contentOffset;
        protected FNScrollBar horizontalScrollBar, verticalScrollBar;

        public FNScrollArea(FNCanvas canvas, string name) : base(canvas, name)
        {
            horizontalScrollBar = new FNScrollBar(canvas, name + "HorizontalScrollBar", false) { Parent = this, Visible = false };
            verticalScrollBar = new FNScrollBar(canvas, name + "VerticalScrollBar", true) { Parent = this, Visible = false };
            horizontalScrollBar.PositionChanging += HandleScrollBarPosition;
            horizontalScrollBar.PositionChanged += HandleScrollBarPosition;
            verticalScrollBar.PositionChanging += HandleScrollBarPosition;
            verticalScrollBar.PositionChanged += HandleScrollBarPosition;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                horizontalScrollBar?.Dispose();
                verticalScrollBar?.Dispose();
            }
            horizontalScrollBar = verticalScrollBar = null;
            base.Dispose(disposing);
        }

        public FNScrollBar HorizontalScrollBar
        {
            get { return horizontalScrollBar; }
        }

        public FNScrollBar VerticalScrollBar
        {
            get { return verticalScrollBar; }
        }

        public int VerticalScrollBarWidth
        {
            get { return FNScrollBar.DefaultWidth; }
        }

        public Size ContentSize
        {
            get { return contentSize; }
            set
            {
                if (value != contentSize)
                {
                    contentSize = value;
                    // the offset may now be out of range
                    ContentOffset = contentOffset;
                    UpdateScrollBars();
                }
            }
        }

        /// <summary>
        /// The content point at the area's top-left corner, kept within the content.
        /// </summary>
        public Point ContentOffset
        {
            get { return contentOffset; }
            set
            {
                var visible = VisibleContentSize;
                var offset = new Point(Math.Max(0, Math.Min(value.X, contentSize.Width - visible.Width)),
                    Math.Max(0, Math.Min(value.Y, contentSize.Height - visible.Height)));
                if (offset != contentOffset)
                {
                    contentOffset = offset;
                    UpdateScrollBars();
                    SetNeedsRefresh();
                    if (canvas != null) canvas.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// The size of the part of the content that shows, which the scroll bars take from.
        /// </summary>
        public Size VisibleContentSize
        {
            get
            {
                var vertical = contentSize.Height > Height;
                var horizontal = contentSize.Width > Width - (vertical ? VerticalScrollBarWidth : 0);
                return new Size(Width - (vertical ? VerticalScrollBarWidth : 0), Height - (horizontal ? FNScrollBar.DefaultWidth : 0));
            }
        }

        /// <summary>
        /// The shift of a control that lies in a scroll area's content: the area's ContentOffset,
        /// or nothing for any other control.
        /// </summary>
        internal static Point ChildOffset(FNControl control)
        {
            var scrollArea = control.Parent as FNScrollArea;
            return scrollArea != null && !(control is FNScrollBar) ? scrollArea.contentOffset : Point.Empty;
        }

        /// <summary>
        /// Scrolls the least amount that shows the descendant control.
        /// </summary>
        public virtual void ScrollTo(FNControl control)
        {
            var location = ControlLocation(control);
            var visible = VisibleContentSize;
            var offset = contentOffset;
            if (location.X < offset.X) offset.X = location.X;
            else if (location.X + control.Width > offset.X + visible.Width) offset.X = location.X + control.Width - visible.Width;
            if (location.Y < offset.Y) offset.Y = location.Y;
            else if (location.Y + control.Height > offset.Y + visible.Height) offset.Y = location.Y + control.Height - visible.Height;
            ContentOffset = offset;
        }

        public override void AfterResize()
        {
            UpdateScrollBars();
            base.AfterResize();
        }

        private void UpdateScrollBars()
        {
            if (verticalScrollBar == null) return;
            var visible = VisibleContentSize;
            verticalScrollBar.Visible = visible.Width < Width;
            horizontalScrollBar.Visible = visible.Height < Height;
            verticalScrollBar.Frame = new Rectangle(Width - FNScrollBar.DefaultWidth, 0, FNScrollBar.DefaultWidth, visible.Height);
            horizontalScrollBar.Frame = new Rectangle(0, Height - FNScrollBar.DefaultWidth, visible.Width, FNScrollBar.DefaultWidth);
            verticalScrollBar.SetRange(contentSize.Height, visible.Height, contentOffset.Y);
            horizontalScrollBar.SetRange(contentSize.Width, visible.Width, contentOffset.X);
        }

        private void HandleScrollBarPosition(object sender, EventArgs e)
        {
            ContentOffset = new Point(horizontalScrollBar.Position, verticalScrollBar.Position);
        }

        public override void DrawOver(FNDrawState drawState)
        {
            base.DrawOver(drawState);
            // the bars are not children, so no RefreshAll reaches them
            foreach (var scrollBar in new[] { verticalScrollBar, horizontalScrollBar })
            {
                scrollBar.Refresh();
                DrawControl(scrollBar, drawState);
            }
        }

        public override FNControl HitTest(Point location, FNControl ignore = null)
        {
            if (!Visible || !TouchEnabled || !Frame.Contains(location) || controls == null) return null;
            var local = new Point(location.X - X, location.Y - Y);
            foreach (var scrollBar in new[] { verticalScrollBar, horizontalScrollBar })
            {
                var hit = scrollBar.HitTest(local);
                if (hit != null) return hit;
            }
            // the children lie in content coordinates
            var content = new Point(local.X + contentOffset.X, local.Y + contentOffset.Y);
            for (var ii = controls.Count - 1; ii >= 0; ii--)
            {
                if (controls[ii] == ignore) continue;
                var hit = controls[ii].HitTest(content);
                if (hit != null) return hit;
            }
            return this;
        }
    }
}

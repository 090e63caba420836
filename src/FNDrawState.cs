using System;
using System.Drawing;
using IxlaRel.OpenGL.UI.Controls;

namespace IxlaRel.OpenGL.UI
{
    /// <summary>
    /// Where and how one control is drawn in a frame: its location on the canvas, the scissor
    /// that clips it, the zoom it draws with, its rotation, and whether it is under a modal control.
    /// A control's children draw within its zoom, pan and scroll offset; a control drawn for
    /// another (a background image, a tooltip part) does not, but takes any rotation that was put
    /// on the state it is drawn with.
    /// </summary>
    public class FNDrawState
    {
        /// <summary>
        /// Canvas rectangle to which drawing is clipped.
        /// </summary>
        public Rectangle Scissor;

        protected readonly FNControl control;

        /// <summary>
        /// The state of the whole canvas, from which the root control and the tooltips are drawn.
        /// </summary>
        public FNDrawState(FNCanvas canvas)
        {
            Zoom = 1;
            Scissor = new Rectangle(Point.Empty, canvas.Size);
            UnderModal = canvas.ModalControl != null && canvas.ModalControl.Visible;
        }

        public FNDrawState(FNControl control, FNDrawState parentState, bool useParentClipping)
        {
            this.control = control;
            var parent = parentState.control;
            // rotation put on the parent state beyond its own control's rotation, as DrawTooltip does
            var extraRotation = parentState.Rotation - (parent != null ? parent.Rotation : 0);
            Rotation = control.Rotation + extraRotation;
            UnderModal = parentState.UnderModal;
            Rectangle visibleFrame;
            if (parent != null && control.Parent == parent)
            {
                // a child: placed in the parent's zoomed, panned and scrolled coordinates
                var parentZoom = parentState.Zoom;
                var offset = FNScrollArea.ChildOffset(control);
                var parentCenter = new Point(parent.Width / 2, parent.Height / 2);
                var x = parentState.Location.X + parentCenter.X + parentZoom * (control.X - offset.X + parent.Pan.Width - parentCenter.X);
                var y = parentState.Location.Y + parentCenter.Y + parentZoom * (control.Y - offset.Y + parent.Pan.Height - parentCenter.Y);
                visibleFrame = new Rectangle((int)Math.Round(x), (int)Math.Round(y),
                    (int)Math.Round(control.Width * parentZoom), (int)Math.Round(control.Height * parentZoom));
                // the control zooms about its own centre, so its location moves out by the zoom
                Location = new Point((int)Math.Round(x + (parentZoom - 1) * (control.Width / 2)),
                    (int)Math.Round(y + (parentZoom - 1) * (control.Height / 2)));
                Zoom = parentZoom * control.Zoom;
            }
            else
            {
                Location = new Point(parentState.Location.X + control.X, parentState.Location.Y + control.Y);
                visibleFrame = new Rectangle(Location, control.Size);
                Zoom = control.Zoom;
            }
            Scissor = useParentClipping ? parentState.Scissor : Rectangle.Intersect(parentState.Scissor, visibleFrame);
        }

        /// <summary>
        /// Location on the canvas.
        /// </summary>
        public Point Location { get; private set; }

        /// <summary>
        /// Clockwise rotation in degrees about the control's centre.
        /// </summary>
        public float Rotation { get; set; }

        /// <summary>
        /// Zoom about the control's centre, including its ancestors'.
        /// </summary>
        public float Zoom { get; private set; }

        /// <summary>
        /// False when nothing of the control can show, so drawing it stops.
        /// </summary>
        public bool IsValid
        {
            get { return Scissor.Width > 0 && Scissor.Height > 0; }
        }

        /// <summary>
        /// True while a visible modal control covers what is drawn.
        /// </summary>
        public bool UnderModal { get; set; }

        public override string ToString()
        {
            return string.Format("Location {0} Scissor {1} Zoom {2} Rotation {3}", Location, Scissor, Zoom, Rotation);
        }
    }
}

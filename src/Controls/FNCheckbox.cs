/*
 * Draws a checkbox with three nested rectangles of its own in DrawUnder, drawing the innermost one
 * only while Checked is true. An optional label sits to the right and widens the control. The
 * checkbox handles its own Tapped event to flip Checked and then raise ValueChanged. The
 * rectangles are freed in Dispose.
 */
using System;
using System.Drawing;

namespace IxlaRel.OpenGL.UI.Controls
{
    /// <summary>
    /// A box, ticked or not, with an optional title beside it. A tap toggles it and raises
    /// ValueChanged; setting Checked in code raises nothing.
    /// </summary>
    public class FNCheckbox : FNControl
    {
        public static int DefaultBoxSize = FNCanvas.Scale(20);
        public static Color DefaultBorderColor = Color.DimGray;
        public static Color DefaultBoxColor = Color.White;
        public static Color DefaultCheckColor = Color.Black;

        protected FNCheckboxType type;
        protected bool isChecked;
        protected FNRectangle border, box, check;
        protected FNLabel titleLabel;

        public event EventHandler ValueChanged;

        /// <param name="title">Text shown beside the box; null shows none.</param>
        public FNCheckbox(FNCanvas canvas, string name, string title, FNCheckboxType type) : base(canvas, name)
        {
            this.type = type;
            // If DefaultBoxSize were 20, the border would be 20 square at 0,0, the box 16 square
            // at 2,2 and the check 10 square at 5,5. The box thus leaves a 2-pixel border, and the
            // check leaves a 3-pixel margin inside the box.
            border = new FNRectangle(new Rectangle(0, 0, DefaultBoxSize, DefaultBoxSize), 0, DefaultBorderColor, DefaultBorderColor);
            box = new FNRectangle(new Rectangle(2, 2, DefaultBoxSize - 4, DefaultBoxSize - 4), 0, DefaultBoxColor, DefaultBoxColor);
            check = new FNRectangle(new Rectangle(5, 5, DefaultBoxSize - 10, DefaultBoxSize - 10), 0, DefaultCheckColor, DefaultCheckColor);
            var width = DefaultBoxSize;
            if (!string.IsNullOrEmpty(title))
            {
                titleLabel = FNUtils.CreateLabel(canvas, name + "TitleLabel", title);
                // The label starts a Scale(6) gap after the box and is centred on the box
                // vertically. A label taller than the box gets a negative top.
                titleLabel.Location = new Point(DefaultBoxSize + FNCanvas.Scale(6), (DefaultBoxSize - titleLabel.Height) / 2);
                Add(titleLabel);
                width = titleLabel.Right;
            }
            // The height is always the box size; only the width grows with a title.
            Size = new Size(width, DefaultBoxSize);
            Tapped += HandleTapped;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The rectangles are disposed only when disposing is true.
                border?.Dispose();
                box?.Dispose();
                check?.Dispose();
            }
            base.Dispose(disposing);
        }

        public bool Checked
        {
            get { return isChecked; }
            set { if (value != isChecked) { isChecked = value; SetNeedsRefresh(); } }
        }

        private void HandleTapped(object sender, EventArgs e)
        {
            // ValueChanged is raised after the new state is stored, so handlers read the toggled
            // value.
            Checked = !Checked;
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        public override void DrawUnder(FNDrawState drawState)
        {
            base.DrawUnder(drawState);
            border.Draw(canvas.ModelViewMatrix);
            box.Draw(canvas.ModelViewMatrix);
            if (isChecked) check.Draw(canvas.ModelViewMatrix);
        }
    }
}

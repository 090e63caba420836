using System.Drawing;

namespace IxlaRel.OpenGL.UI.Controls
{
    /// <summary>
    /// A short text on a rounded background, such as a count pinned to a tab; it sizes itself to
    /// the text when refreshed. It takes no touches unless TouchEnabled is set, so they reach the
    /// control it is in.
    /// </summary>
    public class FNBadge : FNControl
    {
        public static Color DefaultColor = Color.Red;
        public static Color DefaultTextColor = Color.White;
        public static int DefaultFontSize = FNCanvas.Scale(12);
        public static int DefaultPadding = FNCanvas.Scale(4);

        protected FNLabel label;

        public FNBadge(FNCanvas canvas, string name, string text) : base(canvas, name, Rectangle.Empty, DefaultColor)
        {
            touchEnabled = false;
            label = FNUtils.CreateLabel(canvas, name + "Label", text, DefaultFontSize, true);
            label.TextColor = DefaultTextColor;
            Add(label);
        }

        /// <summary>
        /// Setting it sizes the badge at once, so a parent that places the badge by its width sees
        /// the new width.
        /// </summary>
        public string Text
        {
            get { return label.Text; }
            set { if (value != label.Text) { label.Text = value; SetNeedsRefresh(); Refresh(); } }
        }

        public override void Refresh(bool force = false)
        {
            if ((needsRefresh || force) && label != null)
            {
                // at least as wide as high, so a single digit sits in a circle
                var height = label.Height + DefaultPadding;
                Size = new Size(System.Math.Max(height, label.Width + DefaultPadding * 2), height);
                CornerRadius = height / 2;
                label.Location = new Point((Width - label.Width) / 2, (Height - label.Height) / 2);
                base.Refresh(force);
            }
        }
    }
}

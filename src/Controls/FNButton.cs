/*
 * Draws a button whose background and title colours depend on its state. Each colour and Selected
 * is kept in a field, and a setter marks the button for refresh only when the value actually
 * changes. Refresh then picks the background and text colours by state and lays the title over the
 * whole button. The Touching override also marks a refresh on each change, so pressing and
 * releasing redraw the button. The constructor sizes the button to its title plus padding.
 */
using System.Drawing;

namespace IxlaRel.OpenGL.UI.Controls
{
    /// <summary>
    /// A control with a centred title that shows its pressed, disabled and selected states in its
    /// background and text colours, and raises Tapped when tapped.
    /// </summary>
    public class FNButton : FNControl
    {
        /// <summary>
        /// These defaults are read by the field initialisers when a button is built, so changing
        /// them affects only buttons made afterwards.
        /// </summary>
        public static int DefaultCornerRadius = FNCanvas.Scale(6);
        public static Color DefaultColor = Color.SteelBlue;
        public static Color DefaultPressedColor = Color.RoyalBlue;
        public static Color DefaultDisabledColor = Color.Gray;
        public static Color DefaultTextColor = Color.White;
        public static Color DefaultPressedTextColor = Color.White;
        public static Color DefaultDisabledTextColor = Color.LightGray;
        public static Color DefaultSelectedTextColor = Color.Yellow;

        protected FNLabel titleLabel;
        protected Color color = DefaultColor;
        protected Color pressedColor = DefaultPressedColor;
        protected Color disabledColor = DefaultDisabledColor;
        protected Color textColor = DefaultTextColor;
        protected Color pressedTextColor = DefaultPressedTextColor;
        protected Color disabledTextColor = DefaultDisabledTextColor;
        protected Color selectedTextColor = DefaultSelectedTextColor;
        protected bool selected;

        /// <param name="title">Text shown on the button; null shows none.</param>
        public FNButton(FNCanvas canvas, string name, string title) : base(canvas, name, Rectangle.Empty, DefaultCornerRadius, DefaultColor)
        {
            CanFocus = true;
            titleLabel = new FNLabel(canvas, name + "TitleLabel", title) { Alignment = FNTextAlignment.MiddleCenter };
            Add(titleLabel);
            // The size is the title's string size plus Scale(16) in width and Scale(12) in height.
            // If Scale returned its argument, a 40×14 title would give a 56×26 button.
            var size = titleLabel.Font.StringSize(title);
            Size = new Size(size.Width + FNCanvas.Scale(16), size.Height + FNCanvas.Scale(12));
        }

        public string Title
        {
            get { return titleLabel.Text; }
            set { titleLabel.Text = value; }
        }

        public FNLabel TitleLabel
        {
            get { return titleLabel; }
        }

        /// <summary>
        /// Colour of the background when neither pressed nor disabled.
        /// </summary>
        public override Color BackgroundColor
        {
            // This colour is kept in color rather than passed to the base. Refresh copies it to
            // background.Color only when the button is enabled and not pressed.
            get { return color; }
            set { if (value != color) { color = value; SetNeedsRefresh(); } }
        }

        public Color PressedColor
        {
            get { return pressedColor; }
            set { if (value != pressedColor) { pressedColor = value; SetNeedsRefresh(); } }
        }

        public Color DisabledColor
        {
            get { return disabledColor; }
            set { if (value != disabledColor) { disabledColor = value; SetNeedsRefresh(); } }
        }

        public Color TextColor
        {
            get { return textColor; }
            set { if (value != textColor) { textColor = value; SetNeedsRefresh(); } }
        }

        public Color PressedTextColor
        {
            get { return pressedTextColor; }
            set { if (value != pressedTextColor) { pressedTextColor = value; SetNeedsRefresh(); } }
        }

        public Color DisabledTextColor
        {
            get { return disabledTextColor; }
            set { if (value != disabledTextColor) { disabledTextColor = value; SetNeedsRefresh(); } }
        }

        public Color SelectedTextColor
        {
            get { return selectedTextColor; }
            set { if (value != selectedTextColor) { selectedTextColor = value; SetNeedsRefresh(); } }
        }

        public bool Selected
        {
            get { return selected; }
            set { if (value != selected) { selected = value; SetNeedsRefresh(); } }
        }

        /// <summary>
        /// True to be tapped by the Enter key in its focus group.
        /// </summary>
        public bool EnterHandler { get; set; }

        /// <summary>
        /// True to be tapped by the Escape key in its focus group.
        /// </summary>
        public bool EscapeHandler { get; set; }

        public override bool Touching
        {
            get { return base.Touching; }
            set
            {
                // The comparison is made before base.Touching stores the new value. Afterwards
                // touching would already equal value, and no change would ever be seen.
                var changed = value != touching;
                base.Touching = value;
                if (changed) SetNeedsRefresh();
            }
        }

        public override void Refresh(bool force = false)
        {
            if ((needsRefresh || force) && titleLabel != null)
            {
                // Disabled wins over pressed, and pressed wins over normal.
                background.Color = !Enabled ? disabledColor : touching ? pressedColor : color;
                // Selected affects only the text, and only when the button is enabled and not
                // pressed. An enabled, selected button being touched shows pressedTextColor.
                titleLabel.TextColor = !Enabled ? disabledTextColor : touching ? pressedTextColor : selected ? selectedTextColor : textColor;
                // The label is given the whole button on every refresh, so MiddleCenter centres
                // the title in the button's current Size.
                titleLabel.Frame = new Rectangle(Point.Empty, Size);
                base.Refresh(force);
            }
        }
    }
}

/*
 * Builds one tab header: a button, an optional badge and border rectangles drawn over it, tied to
 * a content control and to the FNTabContainer whose TabsOnTop setting picks which edges get
 * borders. Both constructors build the button and then call Initialize, which styles it, forwards
 * its taps as this control's Tap and creates the rectangles. Property setters such as Selected,
 * DrawLeftSeparator and BadgeText call SetNeedsRefresh only when the value changes. Refresh then
 * sets the rectangle frames from the tab size, and DrawOver draws a subset of them depending on
 * Selected and DrawLeftSeparator.
 */
using System;
using System.Drawing;
using IxlaRel.OpenGL.Res;

namespace IxlaRel.OpenGL.UI.Controls
{
    public class FNTab : FNControl
    {
        /// <summary>
        /// These defaults are read in Initialize, so changing them affects only tabs built
        /// afterwards.
        /// </summary>
        public static Color DefaultTextColor = Color.White;
        public static Color DefaultPressedTextColor = Color.Blue;
        public static Color DefaultDisabledTextColor = Color.LightGray;
        public static int DefaultFontSize = FNFont.DefaultFontSize;

        /// <summary>
        /// Read in Refresh for TabsOnTop, so it must not be null by the time the tab is laid out.
        /// </summary>
        protected FNTabContainer tabContainer;
        protected FNButton button;
        /// <summary>
        /// Content control for this tab; the tab disposes it in Dispose.
        /// </summary>
        protected FNControl control;
        protected FNBadge badge;

        /// <summary>
        /// Trimmed title as last set through Title; multiLineTitle is the same text with every
        /// space turned into a line break, or null when there is no space.
        /// </summary>
        protected string originalTitle;
        protected string multiLineTitle;
        /// <summary>
        /// Border strips whose frames are set in Refresh and drawn in DrawOver.
        /// </summary>
        protected FNRectangle leftRect;
        protected FNRectangle rightRect;
        protected FNRectangle topBottomRect;
        protected bool drawLeftSeparator;

        #region Constructor

        public FNTab(FNCanvas canvas, string name, FNTabContainer tabContainer, FNControl control,
            FNBitmap normalImage, FNBitmap pressedImage, FNBitmap disabledImage) : base(canvas, name)
        {
            this.tabContainer = tabContainer;
            var button = new FNImageButton(canvas, name, normalImage, pressedImage, disabledImage);
            button.UseImageSizeInsets = true;
            this.button = button;

            Initialize(control);
        }

        public FNTab(FNCanvas canvas, string name, FNTabContainer tabContainer, FNControl control,
            Color normalColor, Color pressedColor, Color disabledColor) : base(canvas, name)
        {
            this.tabContainer = tabContainer;
            // The color variant gets square corners and the default font size, and its button name
            // gets a "Button" suffix, unlike the image variant, which reuses the tab name.
            var button = new FNButton(canvas, name + "Button", null);
            button.CornerRadius = 0;
            button.TitleLabel.Font = canvas.GetFont(DefaultFontSize);
            button.BackgroundColor = normalColor;
            button.PressedColor = pressedColor;
            button.DisabledColor = disabledColor;
            this.button = button;

            Initialize(control);
        }

        /// <summary>
        /// Shared by both constructors and must run after this.button is assigned, because it
        /// styles the button, subscribes to its Tapped event and adds it as a child.
        /// </summary>
        private void Initialize(FNControl control)
        {
            this.control = control;

            InputTypes = FNInputType.Key | FNInputType.Tab;
            Tooltip.Show = false;

            button.TextColor = DefaultTextColor;
            button.PressedTextColor = DefaultPressedTextColor;
            button.DisabledTextColor = DefaultDisabledTextColor;
            // Selected text uses the pressed color, so a selected tab reads like a pressed one.
            button.SelectedTextColor = DefaultPressedTextColor;
            button.Tapped += HandleButtonTapped;
            Add(button);

            // Only the color is given here; Refresh sets each frame before DrawOver draws it.
            leftRect = new FNRectangle(0, FNTabContainer.DefaultButtonBorderColor);
            rightRect = new FNRectangle(0, FNTabContainer.DefaultButtonBorderColor);
            topBottomRect = new FNRectangle(0, FNTabContainer.DefaultButtonBorderColor);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The content control and badge are disposed here. Fields are nulled even when
                // disposing is false, so a second call finds nothing left to dispose.
                if (control != null)
                {
                    control.Dispose();
                }
                if (badge != null)
                {
                    badge.Dispose();
                }
            }
            control = null;
            badge = null;
            base.Dispose(disposing);
        }

        #endregion

        #region Overrides

        public override void Refresh(bool force = false)
        {
            // The topBottomRect check skips layout until Initialize has created the rectangles.
            if ((needsRefresh || force) && topBottomRect != null)
            {
                if (DrawLeftSeparator)
                {
                    // left color
                    if (tabContainer.TabsOnTop)
                    {
                        // With a left separator, the left strip is only DefaultSeparatorHeight
                        // tall and sits at the bottom edge when tabs are on top, otherwise at the
                        // top edge.
                        leftRect.Frame = new Rectangle(0, Height - FNTabContainer.DefaultSeparatorHeight, FNTabContainer.DefaultButtonBorderWidth,
                            FNTabContainer.DefaultSeparatorHeight);
                    }
                    else
                    {
                        leftRect.Frame = new Rectangle(0, 0, FNTabContainer.DefaultButtonBorderWidth, FNTabContainer.DefaultSeparatorHeight);
                    }
                }
                else
                {
                    // Without a separator the left strip spans the full height. DrawOver draws it
                    // only while the tab is selected.
                    leftRect.Frame = new Rectangle(0, 0, FNTabContainer.DefaultButtonBorderWidth, Height);
                }

                // right color
                rightRect.Frame = new Rectangle(Width - FNTabContainer.DefaultButtonBorderWidth, 0, FNTabContainer.DefaultButtonBorderWidth, Height);

                // top or bottom color
                if (tabContainer.TabsOnTop ^ Selected)
                {
                    // The XOR picks the edge. Tabs on top and unselected, or at the bottom and
                    // selected, get a strip along the bottom edge. The other two cases get one
                    // along the top.
                    topBottomRect.Frame = new Rectangle(0, Height - FNTabContainer.DefaultButtonBorderWidth, Width, FNTabContainer.DefaultButtonBorderWidth);
                }
                else
                {
                    topBottomRect.Frame = new Rectangle(0, 0, Width, FNTabContainer.DefaultButtonBorderWidth);
                }

                // button and badge
                button.Frame = new Rectangle(0, 0, Width, Height);
                if (badge != null)
                {
                    // Keeps the badge's top-right corner 10 pixels in from the tab's right and top
                    // edges.
                    badge.Location = new Point(Width - badge.Width - 10, 10);
                }

                // let base class refresh
                base.Refresh(force);
            }
        }

        public override void DrawOver(FNDrawState drawState)
        {
            // Called after base drawing so the borders appear on top of the button.
            base.DrawOver(drawState);
            if (Selected)
            {
                // A selected tab draws both side strips. An unselected one draws only the left
                // strip, and only when a separator is wanted. The top or bottom strip is always
                // drawn.
                leftRect.Draw(canvas.ModelViewMatrix);
                rightRect.Draw(canvas.ModelViewMatrix);
            }
            else if (drawLeftSeparator)
            {
                leftRect.Draw(canvas.ModelViewMatrix);
            }
            topBottomRect.Draw(canvas.ModelViewMatrix);
        }

        #endregion

        #region Properties

        public string Title
        {
            get { return button.Title; }
            set
            {
                // Trim needs a non-null value. For example, " Save As " gives "Save As" and a
                // multi-line form "Save\nAs", while "Tools" has no multi-line form.
                originalTitle = value.Trim();
                multiLineTitle = originalTitle.Replace(' ', '\n');
                // A title without inner spaces has no two-line variant.
                if (multiLineTitle == originalTitle)
                {
                    multiLineTitle = null;
                }
                button.Title = originalTitle;
            }
        }

        public string OriginalTitle
        {
            get { return originalTitle; }
        }

        public string MultiLineTitle
        {
            get { return multiLineTitle; }
        }

        public bool HasMultiLineTitle
        {
            get { return multiLineTitle != null; }
        }

        public bool UseMultiLineTitle
        {
            // True only while the button currently shows the multi-line variant.
            get { return multiLineTitle != null && Title == multiLineTitle; }
            set
            {
                if (HasMultiLineTitle)
                {
                    // Ignored for titles without an inner space, so the button keeps its
                    // single-line text.
                    button.Title = (value ? multiLineTitle : originalTitle);
                }
            }
        }

        public bool DrawLeftSeparator
        {
            get { return drawLeftSeparator; }
            set
            {
                if (value != drawLeftSeparator)
                {
                    drawLeftSeparator = value;
                    SetNeedsRefresh();
                }
            }
        }

        public bool Selected
        {
            get { return button.Selected; }
            set
            {
                if (value != button.Selected)
                {
                    button.Selected = value;
                    SetNeedsRefresh();
                }
            }
        }

        public FNButton Button
        {
            get { return button; }
        }

        public FNLabel TitleLabel
        {
            get { return button.TitleLabel; }
        }

        public FNControl Control
        {
            get { return control; }
            // Replacing the control does not dispose the previous one. Only the control held at
            // Dispose time is disposed.
            set { control = value; }
        }

        public string BadgeText
        {
            // A missing badge reads as "", so setting "" on a badge-less tab is a no-op. Setting
            // null still passes the inequality check, creates nothing and only requests a refresh.
            get { return (badge == null ? "" : badge.Text); }
            set
            {
                if (value != BadgeText)
                {
                    if (string.IsNullOrEmpty(value))
                    {
                        if (badge != null)
                        {
                            // An empty or null text removes and disposes the badge rather than
                            // showing it blank.
                            Remove(badge);
                            badge.Dispose();
                            badge = null;
                        }
                    }
                    else
                    {
                        if (badge == null)
                        {
                            badge = new FNBadge(canvas,"badge",value);
                            // The new badge is laid out before being added. Refresh later uses
                            // badge.Width to place it.
                            badge.Refresh(true);
                            Add(badge);
                        }
                        else
                        {
                            badge.Text = value;
                        }
                    }

                    SetNeedsRefresh();
                }
            }
        }

        private void HandleButtonTapped(object sender, EventArgs e)
        {
            // Re-raises the inner button's tap as a tap on the tab itself.
            Tap();
        }

        #endregion
    }
}

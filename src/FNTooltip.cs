using System;
using System.Drawing;
using IxlaRel.OpenGL.UI.Controls;
using IxlaRel.OpenGL.Res;

namespace IxlaRel.OpenGL.UI
{
    /// <summary>
    /// FNTooltip - tooltip attached to a control
    /// </summary>
    public class FNTooltip
    {
        // layout constants
        public static int DefaultFontSize = FNCanvas.Scale(10);
        public static int DefaultPadding = FNCanvas.Scale(20);
        /// <summary>
        /// Not scaled, unlike the padding and font size.
        /// </summary>
        public static Point DefaultOverlap = new Point(5, 5);

        // constants
        public static Color DefaultNumberTextColor = Color.Black;
        public static Color DefaultTitleTextColor = Color.Black;

        // members
        private FNControl control;
        private string title = "";
        private string displayTitle;
        private int number;
        
        // properties
        public bool Show { get; set; } = true;
        public FNTooltipPosition Position { get; set; } = FNTooltipPosition.TopLeft;
        public FNTooltipDirection Direction { get; set; } = FNTooltipDirection.Right;

        public FNImage Image { get; }
        public FNLabel NumberLabel { get; }
        public FNLabel TitleLabel { get; }

        public float Rotation { get; set; }

        public int Width
        {
            get
            {
                if (Image == null)
                    return 0;
                return Image.Width;
            }
        }

        public FNTooltip(FNControl control, string name)
        {
            this.control = control;

            // create tooltip image
            Image = new FNImage(control.Canvas, name + "Image", FNRes.Image.TooltipNumber);
            Image.UseParentClipping = true;

            // create number label
            NumberLabel = FNUtils.CreateLabel(control.Canvas, name + "NumberLabel", number.ToString(), DefaultFontSize, false);
            NumberLabel.UseParentClipping = true;
            NumberLabel.TextColor = DefaultNumberTextColor;

            // create title label
            TitleLabel = FNUtils.CreateLabel(control.Canvas, name + "TitleLabel", name.ToUpper(), DefaultFontSize, false);
            TitleLabel.UseParentClipping = true;
            TitleLabel.TextColor = DefaultTitleTextColor;
        }

        public void Refresh(bool force = false)
        {
            // update the child labels
            NumberLabel.Refresh(force);
            TitleLabel.Refresh(force);

            // normalize the rotation angle to the range 0 to 360 degrees
            double rotationAngle = control.Tooltip.Rotation % 360f;
            if (rotationAngle < 0)
                rotationAngle += 360;

            // reverse the layout if in the second or third quadrant
            FNTooltipDirection direction = Direction;
            // Between 91 and 270 degrees the layout is mirrored and the angle turned by 180, so
            // the text never ends up upside down; 200 becomes 20.
            if ((rotationAngle > 90) && (rotationAngle <= 270))
            {
                direction = (direction == FNTooltipDirection.Left ? FNTooltipDirection.Right : FNTooltipDirection.Left);
                rotationAngle = (rotationAngle + 180) % 360;
            }

            // get the view type
            FNTooltipView view = control.Canvas.TooltipView;

            // make sure there's a title in case the view is text or number text
            if ((view & FNTooltipView.Text) != 0 && String.IsNullOrEmpty(title))
                view = FNTooltipView.Number;

            // check the view
            if (view == FNTooltipView.Number)
            {
                // refresh the image
                Image.Image = FNRes.Image.TooltipNumber;
                Image.Size = Image.Image.Size;
                Image.Insets = FNRectangleInsets.Empty;
            }
            else if (view == FNTooltipView.Text)
            {
                // refresh the image for the current title
                Image.Image = FNRes.Image.TooltipText;
                // The text background stretches to the label width plus padding; the insets keep
                // its corners from stretching.
                Image.Size = new Size(TitleLabel.Width + DefaultPadding, Image.Image.Height);
                Image.Insets = new FNRectangleInsets(FNRes.Image.TooltipText.Size);
            }
            else
            {
                // refresh the image for the current number and title
                Image.Image = FNRes.Image.TooltipNumberText;
                Image.Size = new Size(FNRes.Image.TooltipNumber.Width + TitleLabel.Width + DefaultPadding, Image.Image.Height);
                Image.Insets = new FNRectangleInsets(FNRes.Image.TooltipNumberText.Size);
            }

            // refresh the image
            Image.Refresh(force);

            // set the label's visibility
            NumberLabel.Visible = (view & FNTooltipView.Number) != 0;
            TitleLabel.Visible = (view & FNTooltipView.Text) != 0;

            // get the control's location on the canvas
            Point location = control.Canvas.CanvasLocation(control);

            // determine the horizontal location of the tooltip
            if ((Position & FNTooltipPosition.Before) != 0)
            {
                // Horizontal placement uses the width of the number background, so the part with
                // the number stays anchored whatever the total width.
                Image.X = location.X - FNRes.Image.TooltipNumber.Width + DefaultOverlap.X;
            }
            else if ((Position & FNTooltipPosition.After) != 0)
            {
                Image.X = location.X + control.Width - DefaultOverlap.X;
            }
            else if ((Position & FNTooltipPosition.Right) != 0)
            {
                Image.X = location.X + control.Width - FNRes.Image.TooltipNumber.Width;
            }
            else if ((Position & FNTooltipPosition.Center) != 0)
            {
                Image.X = location.X  + (control.Width - Image.Width) / 2;
            }
            else
            {
                Image.X = location.X;
            }

            // determine the vertical location of the tooltip
            if ((Position & FNTooltipPosition.Above) != 0)
            {
                Image.Y = location.Y - FNRes.Image.TooltipNumber.Height + DefaultOverlap.Y;
            }
            else if ((Position & FNTooltipPosition.Below) != 0)
            {
                Image.Y = location.Y + control.Height - DefaultOverlap.Y;
            }
            else if ((Position & FNTooltipPosition.Bottom) != 0)
            {
                Image.Y = location.Y + control.Height - FNRes.Image.TooltipNumber.Height;
            }
            else if ((Position & FNTooltipPosition.Middle) != 0)
            {
                Image.Y = location.Y + (control.Height - Image.Height) / 2;
            }
            else
            {
                Image.Y = location.Y;
            }

            // adjust the image for the layout direction
            if (direction == FNTooltipDirection.Left)
                Image.X -= (Image.Width - FNRes.Image.TooltipNumber.Width);

            // calculate the horizontal location of the labels
            int numberLabelOffset = (FNRes.Image.TooltipNumber.Width - NumberLabel.Width) / 2;
            int titleLabelMargin = DefaultPadding / 2;
            if (view == FNTooltipView.Number)
            {
                NumberLabel.X = Image.Location.X + numberLabelOffset;
            }
            else if (view == FNTooltipView.Text)
            {
                TitleLabel.X = Image.Location.X + titleLabelMargin;
            }
            else if (direction == FNTooltipDirection.Left)
            {
                NumberLabel.X = Image.Location.X + Image.Width - FNRes.Image.TooltipNumber.Width + numberLabelOffset;
                TitleLabel.X = Image.Location.X + titleLabelMargin;
            }
            else
            {
                NumberLabel.X = Image.Location.X + numberLabelOffset;
                TitleLabel.X = Image.Location.X + FNRes.Image.TooltipNumber.Width + titleLabelMargin;
            }

            // calculate the vertical locations of the labels
            NumberLabel.Y = Image.Location.Y + ((Image.Height - NumberLabel.Height) / 2) + 1;
            TitleLabel.Y = Image.Location.Y + ((Image.Height - TitleLabel.Height) / 2) + 1;

            // adjust the image and labels if there's a rotation angle
            if (rotationAngle != 0 && view != FNTooltipView.Number)
            {
                // calculate offset vectors from the rotation center
                Point imageCenter = new Point(FNRes.Image.TooltipNumber.Width / 2, FNRes.Image.TooltipNumber.Height / 2);
                if (direction == FNTooltipDirection.Left)
                    imageCenter.X += Image.Width - FNRes.Image.TooltipNumber.Width;
                Point titleCenter = new Point(TitleLabel.Center.X - Image.Center.X, TitleLabel.Center.Y - Image.Center.Y);
                if (direction == FNTooltipDirection.Left)
                    titleCenter.X += FNRes.Image.TooltipNumber.Width;
                else
                    titleCenter.X -= FNRes.Image.TooltipNumber.Width;

                // calculate the non-rotated image location as an offset from the rotation center
                Point imageOffset = new Point(imageCenter.X - Image.Width / 2, imageCenter.Y - Image.Height / 2);

                // calculate the sine and cosine of the angle
                double radianAngle = rotationAngle * Math.PI / 180;
                double sin = Math.Sin(radianAngle);
                double cos = Math.Cos(radianAngle);

                // rotate the tooptip about its center
                Point newImageOffset = new Point((int)(imageOffset.Y * sin + imageOffset.X * cos), (int)(imageOffset.Y * cos - imageOffset.X * sin));
                Point imageDelta = new Point(newImageOffset.X - imageOffset.X, newImageOffset.Y - imageOffset.Y);
                Image.Location = new Point(Image.X - imageDelta.X, Image.Y + imageDelta.Y);

                // if rotating the title
                if (view == FNTooltipView.NumberText)
                {
                    Point newTitleOffset = new Point((int)(titleCenter.Y * sin + titleCenter.X * cos), (int)(titleCenter.Y * cos - titleCenter.X * sin));
                    // The title is placed from its own turned offset so it follows the rotation
                    // around the image.
                    TitleLabel.Center = new Point(Image.Center.X - newTitleOffset.X, Image.Center.Y + newTitleOffset.Y);
                }
                else
                {
                    TitleLabel.Location = new Point(TitleLabel.X - imageDelta.X, TitleLabel.Y + imageDelta.Y);
                }
            }
        }

        /// <summary>
        /// Gets or set the tooltip number.
        /// </summary>
        public int Number
        {
            get { return number; }
            set
            {
                if (value != number)
                {
                    number = value;
                    NumberLabel.Text = number.ToString();
                    control.SetNeedsRefresh();
                }
            }
        }

        /// <summary>
        /// Gets or sets the tooltip title.
        /// </summary>
        public string Title
        {
            get { return title; }
            set
            {
                if (value != title)
                {
                    title = value;
                    // A set display title takes priority, so a title change only updates the label
                    // when there is no display title.
                    if (String.IsNullOrEmpty(displayTitle))
                    {
                        TitleLabel.Text = title.ToUpper();
                        control.SetNeedsRefresh();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the tooltip display text, which overrides the title if set.
        /// </summary>
        public string DisplayTitle
        {
            get { return displayTitle ?? title; }
            set
            {
                // An empty string is stored as null so the getter falls back to the title, and
                // clearing it shows the title again in the label.
                displayTitle = String.IsNullOrEmpty(value) ? null : value;
                TitleLabel.Text = DisplayTitle.ToUpper();
                control.SetNeedsRefresh();
            }
        }

        /// <summary>
        /// A standalone label styled as a floating hint, hidden until shown; it is not tied to any
        /// tooltip.
        /// </summary>
        public static FNLabel CreateLabel(FNCanvas canvas, string name, string text)
        {
            return new FNLabel(canvas, name, text)
            {
                Size = new Size(FNCanvas.Scale(160), FNCanvas.Scale(27)),
                Alignment = FNTextAlignment.MiddleCenter,
                TextColor = Color.Black,
                BackgroundColor = Color.FromArgb(175, Color.White),
                CornerRadius = FNCanvas.Scale(13),
                Font = canvas.GetFont(FNCanvas.Scale(14), true, false, false, true),
                Visible = false
            };
        }
    }
}

using IxlaRel.OpenGL.Res;

namespace IxlaRel.OpenGL.UI.Controls
{
    /// <summary>
    /// A button drawn with an image for each state: normal, pressed and disabled. It is sized to
    /// the normal image.
    /// </summary>
    public class FNImageButton : FNButton
    {
        protected FNBitmap normalImage, pressedImage, disabledImage;
        protected bool useImageSizeInsets;

        public FNImageButton(FNCanvas canvas, string name, FNBitmap normalImage, FNBitmap pressedImage, FNBitmap disabledImage)
            : base(canvas, name, null)
        {
            BackgroundColor = System.Drawing.Color.Transparent;
            PressedColor = System.Drawing.Color.Transparent;
            DisabledColor = System.Drawing.Color.Transparent;
            SetImages(normalImage, pressedImage, disabledImage);
            if (normalImage != null) Size = normalImage.Size;
        }

        /// <summary>
        /// True to stretch only the middle of the images, leaving their edges and corners as they are.
        /// </summary>
        public bool UseImageSizeInsets
        {
            get { return useImageSizeInsets; }
            set { if (value != useImageSizeInsets) { useImageSizeInsets = value; SetNeedsRefresh(); } }
        }

        public void SetImages(FNBitmap normal, FNBitmap pressed, FNBitmap disabled)
        {
            normalImage = normal;
            pressedImage = pressed;
            disabledImage = disabled;
            SetNeedsRefresh();
        }

        public override void Refresh(bool force = false)
        {
            if (needsRefresh || force)
            {
                BackgroundImage = !Enabled ? disabledImage ?? normalImage : touching ? pressedImage ?? normalImage : normalImage;
                if (backgroundImage != null)
                    backgroundImage.Insets = useImageSizeInsets ? new FNRectangleInsets(backgroundImage.Image.Size) : FNRectangleInsets.Empty;
                base.Refresh(force);
            }
        }
    }
}

/*
 * Pairs a modal overlay with an animated spinner image built from twelve frames, and shows, hides
 * and sizes them as one unit. Both start hidden, and assigning Size resizes the overlay and
 * centres the spinner on it.
 */
using System.Drawing;
using IxlaRel.OpenGL.UI.Controls;
using IxlaRel.OpenGL.Res;

namespace IxlaRel.OpenGL.UI
{
    // FNSpinner - the spinner shown during asynchronous operations
    public class FNSpinner
    {
        public static FNBitmap DefaultSpinner1 = FNRes.Image.Spinner1;
        public static FNBitmap DefaultSpinner2 = FNRes.Image.Spinner2;
        public static FNBitmap DefaultSpinner3 = FNRes.Image.Spinner3;
        public static FNBitmap DefaultSpinner4 = FNRes.Image.Spinner4;
        public static FNBitmap DefaultSpinner5 = FNRes.Image.Spinner5;
        public static FNBitmap DefaultSpinner6 = FNRes.Image.Spinner6;
        public static FNBitmap DefaultSpinner7 = FNRes.Image.Spinner7;
        public static FNBitmap DefaultSpinner8 = FNRes.Image.Spinner8;
        public static FNBitmap DefaultSpinner9 = FNRes.Image.Spinner9;
        public static FNBitmap DefaultSpinner10 = FNRes.Image.Spinner10;
        public static FNBitmap DefaultSpinner11 = FNRes.Image.Spinner11;
        public static FNBitmap DefaultSpinner12 = FNRes.Image.Spinner12;
        public static float DefaultDuration = 0.1f;

        protected FNModalOverlay overlay;
        protected FNAnimatedImage spinner;

        public static FNBitmap[] DefaultImages
        {
            // Builds a new array on each read from the current static fields, so reassigning a
            // DefaultSpinner field affects spinners created afterwards but not existing ones.
            get { return new FNBitmap[] { DefaultSpinner1, DefaultSpinner2, DefaultSpinner3, DefaultSpinner4, DefaultSpinner5, DefaultSpinner6, DefaultSpinner7, DefaultSpinner8, DefaultSpinner9, DefaultSpinner10, DefaultSpinner11, DefaultSpinner12 }; }
        }

        public FNSpinner(FNCanvas canvas, Size size)
        {
            overlay = new FNModalOverlay(canvas, "spinnerOverlay", size, FNCanvas.DefaultModalOverlayColor);
            overlay.Visible = false;

            // The constructor never positions the spinner; it is centred only once Size is
            // assigned.
            spinner = new FNAnimatedImage(canvas, "spinner", DefaultImages, DefaultDuration, false);
            spinner.Visible = false;
        }

        public FNModalOverlay Overlay
        {
            get { return overlay; }
        }

        public FNAnimatedImage Spinner
        {
            get { return spinner; }
        }

        public Size Size
        {
            get { return overlay.Size; }
            set
            {
                overlay.Size = value;
                // Centring uses integer division and the spinner's current size: a 300 by 200
                // overlay and a 40 by 40 spinner put it at (130, 80).
                spinner.Location = new Point((overlay.Width - spinner.Width) / 2, (overlay.Height - spinner.Height) / 2);
            }
        }

        public bool Visible
        {
            // Reads only the spinner while the setter changes both, so the two agree unless one is
            // changed directly through Overlay or Spinner.
            get { return spinner.Visible; }
            set
            {
                overlay.Visible = value;
                spinner.Visible = value;
            }
        }
    }
}

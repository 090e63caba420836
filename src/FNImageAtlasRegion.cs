using System.Drawing;
using IxlaRel.OpenGL.Res;

namespace IxlaRel.OpenGL.UI
{
    /// <summary>
    /// A rectangle of an atlas bitmap, such as one glyph of a font.
    /// </summary>
    public class FNImageAtlasRegion
    {
        public FNBitmap Atlas;
        public Rectangle Bounds;

        public FNImageAtlasRegion(FNBitmap atlas, Rectangle bounds)
        {
            Atlas = atlas;
            Bounds = bounds;
        }
    }
}

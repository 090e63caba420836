using System.Drawing;

namespace IxlaRel.OpenGL.UI.Controls
{
    /// <summary>
    /// A tinted layer over the controls before it in its parent: it takes the touches aimed at
    /// them, and tabbing skips them.
    /// </summary>
    public class FNModalOverlay : FNControl
    {
        public FNModalOverlay(FNCanvas canvas, string name, Size size, Color color) : base(canvas, name, new Rectangle(Point.Empty, size), color)
        {
        }
    }
}

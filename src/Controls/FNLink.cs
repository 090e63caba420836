namespace IxlaRel.OpenGL.UI.Controls
{
    /// <summary>
    /// A label that acts on a tap, so tooltips number it unlike other labels.
    /// </summary>
    public class FNLink : FNLabel
    {
        public FNLink(FNCanvas canvas, string name, string text) : base(canvas, name, text)
        {
            touchEnabled = true;
        }
    }
}

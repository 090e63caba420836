namespace IxlaRel.OpenGL.UI.Controls
{
    /// <summary>
    /// A section of help text; tooltips number what is in it, not the section itself.
    /// </summary>
    public class FNXmlHelpSection : FNControl
    {
        public FNXmlHelpSection(FNCanvas canvas, string name) : base(canvas, name)
        {
        }
    }
}

namespace IxlaRel.OpenGL.UI.Controls
{
    /// <summary>
    /// A block of text; tooltips number what is in it, not the block itself.
    /// </summary>
    public class FNTextBlock : FNControl
    {
        public FNTextBlock(FNCanvas canvas, string name) : base(canvas, name)
        {
        }
    }
}

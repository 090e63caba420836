namespace IxlaRel.OpenGL.UI.Controls
{
    /// <summary>
    /// A list of items; tooltips number its items, not the list itself.
    /// </summary>
    public class FNList : FNControl
    {
        public FNList(FNCanvas canvas, string name) : base(canvas, name)
        {
        }
    }
}

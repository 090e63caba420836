using IxlaRel.OpenGL.UI.Controls;

namespace IxlaRel.OpenGL.UI.Settings
{
    /// <summary>
    /// A group of settings items; tooltips number its items, not the group itself.
    /// </summary>
    public class FNGroup : FNControl
    {
        public FNGroup(FNCanvas canvas, string name) : base(canvas, name)
        {
        }
    }
}

using IxlaRel.OpenGL.UI.Controls;

namespace IxlaRel.OpenGL.UI.Settings
{
    /// <summary>
    /// A row of a settings screen; its title names its tooltip.
    /// </summary>
    public class FNItem : FNControl
    {
        public FNItem(FNCanvas canvas, string name, string title) : base(canvas, name)
        {
            Title = title;
        }

        public string Title { get; set; }
    }
}

namespace IxlaRel.OpenGL.UI.Controls
{
    /// <summary>
    /// An entry of a menu; its title names its tooltip.
    /// </summary>
    public class FNMenuItem : FNControl
    {
        public FNMenuItem(FNCanvas canvas, string name, string title) : base(canvas, name)
        {
            Title = title;
        }

        public string Title { get; set; }
    }
}

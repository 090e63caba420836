namespace IxlaRel.OpenGL.UI.Settings
{
    /// <summary>
    /// A settings item that takes text; tabbing skips it while it is read-only.
    /// </summary>
    public class FNTextInputItem : FNItem
    {
        public FNTextInputItem(FNCanvas canvas, string name, string title) : base(canvas, name, title)
        {
            CanFocus = true;
        }

        public bool ReadOnly { get; set; }
    }
}

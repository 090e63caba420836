namespace IxlaRel.OpenGL.UI.Controls
{
    /// <summary>
    /// A text entry area. Focus goes to it instead of a tap when its voice command is heard, and
    /// tabbing skips it while it is read-only.
    /// </summary>
    public class FNTextInput : FNScrollArea
    {
        public FNTextInput(FNCanvas canvas, string name) : base(canvas, name)
        {
            CanFocus = true;
        }

        public bool ReadOnly { get; set; }
    }
}

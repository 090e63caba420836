namespace IxlaRel.OpenGL.UI
{
    /// <summary>
    /// The canvas's on-screen keyboard. The desktop has a real keyboard, so showing and hiding
    /// only keep the state, for whoever draws a keyboard.
    /// </summary>
    public class FNSoftInput
    {
        public bool Shown { get; private set; }

        public void ShowKeyboard()
        {
            Shown = true;
        }

        public void HideKeyboard()
        {
            Shown = false;
        }
    }
}

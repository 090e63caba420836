using System;

namespace IxlaRel.OpenGL.UI
{
    /// <summary>
    /// The canvas's on-screen keyboard. The desktop has a real keyboard, so showing and hiding
    /// only keep the state and tell whoever draws a keyboard through ShownChanged.
    /// </summary>
    public class FNSoftInput
    {
        public event EventHandler ShownChanged;

        public bool Shown { get; private set; }

        public void ShowKeyboard()
        {
            SetShown(true);
        }

        public void HideKeyboard()
        {
            SetShown(false);
        }

        private void SetShown(bool shown)
        {
            if (shown != Shown)
            {
                Shown = shown;
                ShownChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}

using System;
using System.Drawing;
using IxlaRel.OpenGL.Res;
using IxlaRel.OpenGL.UI.Controls;

namespace IxlaRel.OpenGL.UI
{
    /// <summary>
    /// Makers of the common controls.
    /// </summary>
    public static class FNUtils
    {
        public static int DefaultBackButtonFontSize = FNCanvas.Scale(14);
        public static int DefaultBackButtonHeight = FNCanvas.Scale(32);

        /// <summary>
        /// A label that sizes itself to its text.
        /// </summary>
        public static FNLabel CreateLabel(FNCanvas canvas, string name, string text = "", int fontSize = 0, bool bold = false)
        {
            var label = new FNLabel(canvas, name, text);
            label.autoSize = true;
            label.Font = canvas.GetFont(fontSize > 0 ? fontSize : FNFont.DefaultFontSize, bold);
            label.Size = label.Font.StringSize(label.Text);
            return label;
        }

        public static FNLabel CreateLabel(FNCanvas canvas, string name, int fontSize, bool bold)
        {
            return CreateLabel(canvas, name, "", fontSize, bold);
        }

        /// <summary>
        /// The small button that the stack container's title bar shows to go back; its title is set
        /// by the container.
        /// </summary>
        public static FNButton CreateSmallBackButton(FNCanvas canvas, EventHandler tapped)
        {
            var button = new FNButton(canvas, "backButton", "");
            button.TitleLabel.Font = canvas.GetFont(DefaultBackButtonFontSize, true);
            button.Height = DefaultBackButtonHeight;
            button.Tapped += tapped;
            return button;
        }

        /// <summary>
        /// The largest bold font from fontSize down to minFontSize (0: half of fontSize) in which
        /// the title fits the available width; when none does, the smallest, with the title
        /// shortened to fit and ended with an ellipsis.
        /// </summary>
        public static FNFont GetTitleFont(FNCanvas canvas, ref string title, int fontSize, Size available, int minFontSize)
        {
            if (minFontSize <= 0) minFontSize = fontSize / 2;
            FNFont font = null;
            for (var size = fontSize; size >= minFontSize; size--)
            {
                font = canvas.GetFont(size, true);
                if (font.StringSize(title).Width <= available.Width) return font;
            }
            for (var length = title.Length - 1; length > 0; length--)
            {
                var shortened = title.Substring(0, length).TrimEnd() + "...";
                if (font.StringSize(shortened).Width <= available.Width)
                {
                    title = shortened;
                    return font;
                }
            }
            title = "";
            return font;
        }
    }
}

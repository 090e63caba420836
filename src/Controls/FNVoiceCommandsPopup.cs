using System.Drawing;
using System.Text;

namespace IxlaRel.OpenGL.UI.Controls
{
    /// <summary>
    /// The help panel along the bottom of the root control that lists the phrases the voice
    /// receiver listens for.
    /// </summary>
    public class FNVoiceCommandsPopup : FNControl
    {
        public static Color DefaultBackgroundColor = Color.FromArgb(220, Color.White);
        public static int DefaultPadding = FNCanvas.Scale(10);

        protected FNLabel label;

        public FNVoiceCommandsPopup(FNCanvas canvas) : base(canvas, "voiceCommandsPopup", Rectangle.Empty, DefaultBackgroundColor)
        {
            label = FNUtils.CreateLabel(canvas, "voiceCommandsLabel");
            Add(label);
        }

        /// <summary>
        /// Lists the current phrases, wrapped to the root's width, and places the panel at the
        /// bottom of the root.
        /// </summary>
        public override void Refresh(bool force = false)
        {
            if ((needsRefresh || force) && label != null)
            {
                var root = canvas.RootControl;
                var width = root.Width - DefaultPadding * 2;
                var text = new StringBuilder();
                var line = "";
                foreach (var command in canvas.VoiceCommandReceiver.Commands)
                {
                    var next = line.Length == 0 ? command.Command : line + ",  " + command.Command;
                    if (line.Length > 0 && label.Font.StringSize(next).Width > width)
                    {
                        text.Append(line).Append('\n');
                        next = command.Command;
                    }
                    line = next;
                }
                label.Text = text.Append(line).ToString();
                label.Location = new Point(DefaultPadding, DefaultPadding);
                var height = label.Height + DefaultPadding * 2;
                Frame = new Rectangle(0, root.Height - height, root.Width, height);
            }
            base.Refresh(force);
        }
    }
}

using System.Drawing;

namespace IxlaRel.OpenGL.UI
{
    /// <summary>
    /// The edges of an image that are not stretched when the image is drawn larger; only the
    /// part between them stretches.
    /// </summary>
    public struct FNRectangleInsets
    {
        public static FNRectangleInsets Empty = new FNRectangleInsets();

        public int Left, Top, Right, Bottom;

        /// <summary>
        /// Insets for an image of the given size: everything but the middle row and column of
        /// pixels keeps its size, so the corners never stretch.
        /// </summary>
        public FNRectangleInsets(Size size)
        {
            Left = Right = (size.Width - 1) / 2;
            Top = Bottom = (size.Height - 1) / 2;
        }

        public bool IsEmpty
        {
            get { return Left == 0 && Top == 0 && Right == 0 && Bottom == 0; }
        }
    }
}

using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using OpenTK.Graphics.ES20;

namespace IxlaRel.OpenGL.Res
{
    /// <summary>
    /// A System.Drawing bitmap that is drawn as a GL texture. The texture is uploaded at the first
    /// draw, again after the bitmap changes, and again after the GL context is made again.
    /// </summary>
    public class FNBitmap
    {
        /// <summary>
        /// Counts the times the GL context was made again; a texture made in an earlier context is
        /// made and uploaded again at its next draw.
        /// </summary>
        protected static int contextVersion;

        protected Bitmap bitmap;
        protected int texture;
        protected int textureContextVersion;
        protected bool needsUpload = true;

        public FNBitmap(Bitmap bitmap)
        {
            this.bitmap = bitmap;
        }

        public Size Size
        {
            get { return bitmap.Size; }
        }

        public int Width
        {
            get { return bitmap.Width; }
        }

        public int Height
        {
            get { return bitmap.Height; }
        }

        internal Bitmap Bitmap
        {
            get { return bitmap; }
        }

        /// <summary>
        /// Replaces the pixels, for a bitmap that grows, such as a font atlas.
        /// </summary>
        internal void SetBitmap(Bitmap newBitmap)
        {
            bitmap = newBitmap;
            needsUpload = true;
        }

        /// <summary>
        /// Marks the pixels as changed, so the next draw uploads them.
        /// </summary>
        internal void SetNeedsUpload()
        {
            needsUpload = true;
        }

        /// <summary>
        /// Forgets the textures of every bitmap, whether or not a live control shows it, after the
        /// GL context is made again.
        /// </summary>
        internal static void RecontextAll()
        {
            contextVersion++;
        }

        /// <summary>
        /// Binds the texture, uploading the pixels first when needed.
        /// </summary>
        internal void Bind()
        {
            if (texture == 0 || textureContextVersion != contextVersion)
            {
                texture = GL.GenTexture();
                textureContextVersion = contextVersion;
                needsUpload = true;
            }
            GL.BindTexture(TextureTarget.Texture2D, texture);
            if (needsUpload)
            {
                needsUpload = false;
                var data = bitmap.LockBits(new Rectangle(Point.Empty, bitmap.Size), ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                var pixels = new byte[bitmap.Width * bitmap.Height * 4];
                for (var row = 0; row < bitmap.Height; row++)
                    Marshal.Copy(data.Scan0 + row * data.Stride, pixels, row * bitmap.Width * 4, bitmap.Width * 4);
                bitmap.UnlockBits(data);
                // GDI+ keeps BGRA in memory; GL takes RGBA
                for (var ii = 0; ii < pixels.Length; ii += 4)
                {
                    var b = pixels[ii];
                    pixels[ii] = pixels[ii + 2];
                    pixels[ii + 2] = b;
                }
                GL.TexImage2D(TextureTarget2d.Texture2D, 0, TextureComponentCount.Rgba, bitmap.Width, bitmap.Height, 0,
                    OpenTK.Graphics.ES20.PixelFormat.Rgba, PixelType.UnsignedByte, pixels);
                GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Linear);
                GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Linear);
                GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapS, (int)TextureWrapMode.ClampToEdge);
                GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapT, (int)TextureWrapMode.ClampToEdge);
            }
        }
    }
}

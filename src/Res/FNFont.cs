using System;
using System.Drawing;
using System.Drawing.Text;
using IxlaRel.OpenGL.UI;

namespace IxlaRel.OpenGL.Res
{
    /// <summary>
    /// A font whose glyphs are drawn with System.Drawing into an atlas bitmap, one glyph when it
    /// is first needed, with each glyph's advance and its kerning toward the characters that follow it.
    /// </summary>
    public class FNFont
    {
        public static int DefaultFontSize = FNCanvas.Scale(16);
        public static int DefaultTitleFontSize = FNCanvas.Scale(20);
        public static string DefaultFontFamily = "DejaVu Sans";

        private const int AtlasWidth = 512;
        private static readonly StringFormat typographic = CreateTypographic();

        protected Font font;
        protected bool shadow;
        protected int padding;
        protected FNFontGlyphDict glyphs = new FNFontGlyphDict();
        protected FNBitmap atlas;
        protected Point nextCell;
        protected int rowHeight;
        protected Graphics measure;

        /// <param name="size">Pixel size.</param>
        /// <param name="shadow">True to draw a one-pixel dark shadow under each glyph.</param>
        public FNFont(int size, bool bold, bool italic, bool underline, bool shadow)
        {
            var style = (bold ? FontStyle.Bold : 0) | (italic ? FontStyle.Italic : 0) | (underline ? FontStyle.Underline : 0);
            font = new Font(DefaultFontFamily, size, style, GraphicsUnit.Pixel);
            this.shadow = shadow;
            padding = shadow ? 2 : 1;
            LineHeight = (int)Math.Ceiling(font.GetHeight());
            atlas = new FNBitmap(new Bitmap(AtlasWidth, AtlasWidth));
            measure = Graphics.FromImage(new Bitmap(1, 1));
            measure.TextRenderingHint = TextRenderingHint.AntiAlias;
        }

        /// <summary>
        /// Height of one line of text in pixels.
        /// </summary>
        public int LineHeight { get; }

        internal FNBitmap Atlas
        {
            get { return atlas; }
        }

        /// <summary>
        /// Counts the times the atlas has grown; glyph texture coordinates change when it does.
        /// </summary>
        internal int AtlasVersion { get; private set; }

        /// <summary>
        /// Size of the text in pixels: the widest line by the glyphs' advances and kerning, and a
        /// line height for each line.
        /// </summary>
        public Size StringSize(string text)
        {
            var lines = (text ?? "").Split('\n');
            var width = 0f;
            foreach (var line in lines)
            {
                var lineWidth = 0f;
                for (var ii = 0; ii < line.Length; ii++) lineWidth += Advance(line, ii);
                width = Math.Max(width, lineWidth);
            }
            return new Size((int)Math.Ceiling(width), lines.Length * LineHeight);
        }

        /// <summary>
        /// How far the pen moves after the character at index, kerning toward the next included.
        /// </summary>
        internal float Advance(string line, int index)
        {
            var glyph = GetGlyph(line[index]);
            var advance = glyph.advance.Width;
            if (index + 1 < line.Length) advance += GetKerning(glyph, line[index + 1]);
            return advance;
        }

        /// <summary>
        /// The glyph of the character, drawn into the atlas the first time.
        /// </summary>
        internal FNFontGlyph GetGlyph(char unicode)
        {
            FNFontGlyph glyph;
            if (glyphs.TryGetValue(unicode, out glyph)) return glyph;

            var text = unicode.ToString();
            var advance = measure.MeasureString(text, font, PointF.Empty, typographic).Width;
            var cell = new Size((int)Math.Ceiling(advance) + padding * 2 + (font.Italic ? LineHeight / 4 : 0), LineHeight + padding * 2);
            if (nextCell.X + cell.Width > AtlasWidth)
            {
                nextCell = new Point(0, nextCell.Y + rowHeight);
                rowHeight = 0;
            }
            if (nextCell.Y + cell.Height > atlas.Height) GrowAtlas(nextCell.Y + cell.Height);
            using (var graphics = Graphics.FromImage(atlas.Bitmap))
            {
                graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
                if (shadow)
                {
                    using (var brush = new SolidBrush(Color.FromArgb(160, Color.Black)))
                        graphics.DrawString(text, font, brush, nextCell.X + padding + 1, nextCell.Y + padding + 1, typographic);
                }
                graphics.DrawString(text, font, Brushes.White, nextCell.X + padding, nextCell.Y + padding, typographic);
            }
            atlas.SetNeedsUpload();

            glyph = new FNFontGlyph(unicode, new FNImageAtlasRegion(atlas, new Rectangle(nextCell, cell)), new PointF(-padding, -padding));
            glyph.regionSet = true;
            glyph.advance = new SizeF(advance, LineHeight);
            glyphs[unicode] = glyph;
            nextCell.X += cell.Width;
            rowHeight = Math.Max(rowHeight, cell.Height);
            return glyph;
        }

        /// <summary>
        /// The kerning when the character follows the glyph: the width of the pair less the two
        /// advances, measured once and kept in the glyph's kernings.
        /// </summary>
        internal float GetKerning(FNFontGlyph glyph, char next)
        {
            if (!glyph.kernings.ContainsKey(next))
            {
                var pair = measure.MeasureString(new string(new[] { glyph.unicode, next }), font, PointF.Empty, typographic).Width;
                var kerning = pair - glyph.advance.Width - GetGlyph(next).advance.Width;
                glyph.kernings[next] = new FNFontKerning(next, Math.Abs(kerning) < 0.01f ? 0 : kerning);
            }
            return glyph.GetKerning(next);
        }

        private void GrowAtlas(int minimumHeight)
        {
            var height = atlas.Height;
            while (height < minimumHeight) height *= 2;
            var bitmap = new Bitmap(AtlasWidth, height);
            using (var graphics = Graphics.FromImage(bitmap)) graphics.DrawImageUnscaled(atlas.Bitmap, 0, 0);
            atlas.Bitmap.Dispose();
            atlas.SetBitmap(bitmap);
            AtlasVersion++;
        }

        private static StringFormat CreateTypographic()
        {
            var format = (StringFormat)StringFormat.GenericTypographic.Clone();
            format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
            return format;
        }
    }
}

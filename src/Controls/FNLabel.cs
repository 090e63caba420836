/*
 * Draws text as textured quads and rebuilds them only when needed. Text and Font changes go
 * through TextChanged, which flags a layout, resizes the label when autoSize is set and requests a
 * refresh. TextColor and Alignment only flag a layout. DrawUnder runs Layout when that flag is set
 * or the font's atlas version has changed since the last build, then draws the arrays.
 */
using System;
using System.Drawing;
using OpenTK.Graphics.ES20;
using IxlaRel.OpenGL.Res;

namespace IxlaRel.OpenGL.UI.Controls
{
    /// <summary>
    /// Text drawn as one textured quad a glyph from its font's atlas, placed in the frame by
    /// Alignment; lines break at '\n'. A label made by FNUtils.CreateLabel sizes itself to its text.
    /// It takes no touches unless TouchEnabled is set, so they reach the control it is in.
    /// </summary>
    public class FNLabel : FNControl
    {
        public static Color DefaultTextColor = Color.Black;

        protected string text;
        protected Color textColor = DefaultTextColor;
        protected FNFont font;
        protected FNTextAlignment alignment = FNTextAlignment.TopLeft;
        protected FNArrays arrays = FNArrays.Create(FNShader.TextureShader, BeginMode.Triangles, 64);
        protected bool needsLayout = true;
        /// <summary>
        /// This holds the font's atlas version when the quads were last built. A different current
        /// version means their texture coordinates may be stale.
        /// </summary>
        protected int atlasVersion;

        /// <summary>
        /// True to size the label to its text whenever the text or font changes.
        /// </summary>
        internal bool autoSize;

        public FNLabel(FNCanvas canvas, string name, string text) : base(canvas, name)
        {
            // A null text is stored as "", so Layout's Split and length checks never see null.
            this.text = text ?? "";
            font = canvas.GetFont(FNFont.DefaultFontSize);
            touchEnabled = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) arrays.Dispose();
            base.Dispose(disposing);
        }

        public string Text
        {
            get { return text; }
            set
            {
                if (value != text)
                {
                    text = value ?? "";
                    TextChanged();
                }
            }
        }

        public Color TextColor
        {
            get { return textColor; }
            set
            {
                if (value != textColor)
                {
                    textColor = value;
                    // The colour is stored in each vertex, so a new colour needs the quads
                    // rebuilt.
                    needsLayout = true;
                    SetNeedsRefresh();
                }
            }
        }

        public FNFont Font
        {
            get { return font; }
            set
            {
                // A null font is ignored, and the current font is kept.
                if (value != null && value != font)
                {
                    font = value;
                    TextChanged();
                }
            }
        }

        public FNTextAlignment Alignment
        {
            get { return alignment; }
            set
            {
                if (value != alignment)
                {
                    alignment = value;
                    needsLayout = true;
                    SetNeedsRefresh();
                }
            }
        }

        private void TextChanged()
        {
            needsLayout = true;
            // autoSize sizes the label to the whole text, with every line included.
            if (autoSize) Size = font.StringSize(text);
            SetNeedsRefresh();
        }

        public override void AfterResize()
        {
            needsLayout = true;
            base.AfterResize();
        }

        public override void DrawUnder(FNDrawState drawState)
        {
            base.DrawUnder(drawState);
            if (needsLayout || atlasVersion != font.AtlasVersion) Layout();
            arrays.Draw(canvas.ModelViewMatrix);
        }

        /// <summary>
        /// Builds the glyph quads for the text, aligned in the frame.
        /// </summary>
        protected void Layout()
        {
            needsLayout = false;
            arrays.Clear();
            arrays.Texture = font.Atlas;
            // A trailing '\n' gives an empty last line, which adds no quads but still moves y down
            // one line.
            var lines = text.Split('\n');
            // glyphs are made before the texture coordinates are taken, as making one can grow the atlas
            var size = font.StringSize(text);
            atlasVersion = font.AtlasVersion;
            // The alignment's number gives a row and a column: row is value / 3 and column is
            // value % 3. A value of 4 gives row 1 and column 1. Row 0 is the top, 1 the middle and
            // any other row the bottom, with columns taken the same way from left to right.
            var vertical = (int)alignment / 3;
            var horizontal = (int)alignment % 3;
            // For a middle row with Height 30 and text height 14, integer division gives y = 8.
            var y = vertical == 0 ? 0 : vertical == 1 ? (Height - size.Height) / 2 : Height - size.Height;
            float atlasWidth = font.Atlas.Width, atlasHeight = font.Atlas.Height;
            foreach (var line in lines)
            {
                var lineWidth = font.StringSize(line).Width;
                // For a centred column with Width 100 and a 37-wide line, x is (100 - 37) / 2 = 31
                // after integer division.
                float x = horizontal == 0 ? 0 : horizontal == 1 ? (Width - lineWidth) / 2 : Width - lineWidth;
                for (var ii = 0; ii < line.Length; ii++)
                {
                    var glyph = font.GetGlyph(line[ii]);
                    var bounds = glyph.region.Bounds;
                    // Only the left edge is rounded, so each glyph starts on a whole pixel
                    // whatever the fractional advances add up to.
                    var left = (float)Math.Round(x + glyph.offset.X);
                    var top = y + glyph.offset.Y;
                    // Texture coordinates are the glyph's atlas bounds divided by the atlas size,
                    // which puts them between 0 and 1.
                    var first = arrays.AddVertex(left, top, bounds.Left / atlasWidth, bounds.Top / atlasHeight, textColor);
                    arrays.AddVertex(left + bounds.Width, top, bounds.Right / atlasWidth, bounds.Top / atlasHeight, textColor);
                    arrays.AddVertex(left + bounds.Width, top + bounds.Height, bounds.Right / atlasWidth, bounds.Bottom / atlasHeight, textColor);
                    arrays.AddVertex(left, top + bounds.Height, bounds.Left / atlasWidth, bounds.Bottom / atlasHeight, textColor);
                    arrays.AddRectIndices(first);
                    // Advance takes the whole line and the index, not the glyph alone.
                    x += font.Advance(line, ii);
                }
                // Each line starts LineHeight below the one before it.
                y += font.LineHeight;
            }
        }
    }
}

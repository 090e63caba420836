/*
 * Holds per-character font metrics: each glyph keeps its atlas region, draw offset, advance and a
 * table of kerning values keyed by another character. The list and dictionary types group glyphs
 * and kernings so they can be looked up by character.
 */
using System.Collections.Generic;
using System.Drawing;

namespace IxlaRel.OpenGL.UI
{
    // FNFontGlyph
    public class FNFontGlyph
    {
        public char unicode;
        public FNImageAtlasRegion region;
        public bool regionSet;
        /// <summary>
        /// Point.Empty converts implicitly to a PointF at (0, 0), and the constructor overwrites it
        /// with its offset argument.
        /// </summary>
        public PointF offset = Point.Empty;
        public SizeF advance = SizeF.Empty;
        public FNFontKerningList kernings = new FNFontKerningList();

        public FNFontGlyph(char unicode, FNImageAtlasRegion region, PointF offset)
        {
            this.unicode = unicode;
            this.region = region;
            this.offset = offset;
        }

        /// <summary>
        /// Returns the stored kerning for the given character, or 0 when the glyph has no entry for
        /// it, so callers can add the result without checking first.
        /// </summary>
        public float GetKerning(char unicode)
        {
            if (kernings.ContainsKey(unicode))
                return kernings[unicode].kerning;
            return 0;
        }
    }
    
    // FNFontGlyphList - a list of FNFontGlyphs
    public class FNFontGlyphList : List<FNFontGlyph>
    {
        public FNFontGlyphList() { }
    }

    // FNFontGlyphDict - a dictionary of FNFontGlyphs indexed by their unicode
    public class FNFontGlyphDict : Dictionary<char, FNFontGlyph>
    {
        public FNFontGlyphDict() { }
    }

    // FNFontKerning
    public class FNFontKerning
    {
        public char unicode;
        public float kerning;

        public FNFontKerning(char unicode, float kerning)
        {
            this.unicode = unicode;
            this.kerning = kerning;
        }
    }

    // FNFontKerningList - a dictionary of FNFontKernings indexed by their unicode
    public class FNFontKerningList : Dictionary<char, FNFontKerning>
    {
        public FNFontKerningList() { }
    }
}

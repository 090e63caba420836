/*
 * Holds the library's built-in resources as static fields of nested classes. The image and icon
 * fields are solid-colour placeholder bitmaps made by Blank, and the string fields are lower-case
 * English phrases and number words. Each nested class fills its fields no later than their first
 * use. Making the bitmaps only draws with System.Drawing and wraps the result in FNBitmap, whose
 * constructor makes no GL call, so the fields can be read before any GL context exists; the
 * textures are made at each bitmap's first Bind.
 */
using System.Drawing;

namespace IxlaRel.OpenGL.Res
{
    /// <summary>
    /// The library's resources: blank placeholder art of fixed sizes made in code, and the voice
    /// phrases and number words as plain text.
    /// </summary>
    public static class FNRes
    {
        /// <summary>
        /// Drawable placeholders. Each field is a separate FNBitmap with its own texture, made at
        /// that bitmap's first draw.
        /// </summary>
        public static class Image
        {
            /// <summary>
            /// Twelve 40×40 white squares whose alpha falls by 15 per step: Spinner n has alpha 255
            /// − 15 × (n − 1). So Spinner1 is opaque at 255, Spinner6 is 180 and Spinner12 is 90.
            /// </summary>
            public static readonly FNBitmap Spinner1 = Blank(40, 40, Color.FromArgb(255, Color.White));
            public static readonly FNBitmap Spinner2 = Blank(40, 40, Color.FromArgb(240, Color.White));
            public static readonly FNBitmap Spinner3 = Blank(40, 40, Color.FromArgb(225, Color.White));
            public static readonly FNBitmap Spinner4 = Blank(40, 40, Color.FromArgb(210, Color.White));
            public static readonly FNBitmap Spinner5 = Blank(40, 40, Color.FromArgb(195, Color.White));
            public static readonly FNBitmap Spinner6 = Blank(40, 40, Color.FromArgb(180, Color.White));
            public static readonly FNBitmap Spinner7 = Blank(40, 40, Color.FromArgb(165, Color.White));
            public static readonly FNBitmap Spinner8 = Blank(40, 40, Color.FromArgb(150, Color.White));
            public static readonly FNBitmap Spinner9 = Blank(40, 40, Color.FromArgb(135, Color.White));
            public static readonly FNBitmap Spinner10 = Blank(40, 40, Color.FromArgb(120, Color.White));
            public static readonly FNBitmap Spinner11 = Blank(40, 40, Color.FromArgb(105, Color.White));
            /// <summary>
            /// The last step, at 255 − 15 × 11 = 90, is the most transparent of the twelve.
            /// </summary>
            public static readonly FNBitmap Spinner12 = Blank(40, 40, Color.FromArgb(90, Color.White));
            /// <summary>
            /// Plain 32×32 squares. Gold marks the number style and light yellow the text style.
            /// </summary>
            public static readonly FNBitmap TooltipNumber = Blank(32, 32, Color.Gold);
            public static readonly FNBitmap TooltipText = Blank(32, 32, Color.LightYellow);
            /// <summary>
            /// Twice as wide as the single-style tooltip images, 64 by 32, in the same light yellow
            /// as TooltipText.
            /// </summary>
            public static readonly FNBitmap TooltipNumberText = Blank(64, 32, Color.LightYellow);
            /// <summary>
            /// A 16 by 50 light steel blue strip, taller than it is wide.
            /// </summary>
            public static readonly FNBitmap Bar = Blank(16, 50, Color.LightSteelBlue);
        }

        /// <summary>
        /// Small 20×20 checkbox placeholders: plus and minus, each in an enabled and a disabled
        /// colour.
        /// </summary>
        public static class Icon
        {
            /// <summary>
            /// The minus icon's enabled colour is DarkGray, and its disabled one, on the next line,
            /// is the lighter Gainsboro.
            /// </summary>
            public static readonly FNBitmap CheckboxMinus = Blank(20, 20, Color.DarkGray);
            public static readonly FNBitmap CheckboxMinusDisabled = Blank(20, 20, Color.Gainsboro);
            /// <summary>
            /// The plus icon follows the same pattern: Gray when enabled and the lighter LightGray
            /// when disabled.
            /// </summary>
            public static readonly FNBitmap CheckboxPlus = Blank(20, 20, Color.Gray);
            public static readonly FNBitmap CheckboxPlusDisabled = Blank(20, 20, Color.LightGray);
        }

        /// <summary>
        /// Voice phrases. An FNVoiceCommand stores its phrase as given, and its Equals compares
        /// phrases with ordinary string equality, so a phrase must match these strings exactly,
        /// including case and single spaces.
        /// </summary>
        public static class Str
        {
            /// <summary>
            /// Most commands come in opposite pairs, such as show and hide or up and down, each
            /// pair written with the same verb.
            /// </summary>
            public static readonly string ShowTooltips = "show tooltips";
            public static readonly string HideTooltips = "hide tooltips";
            public static readonly string ShowHelp = "show help";
            public static readonly string HideHelp = "hide help";
            /// <summary>
            /// These only hold the phrases. FNSoftInput's ShowKeyboard and HideKeyboard set its
            /// Shown flag, and no code shown here calls them from these strings.
            /// </summary>
            public static readonly string ShowKeyboard = "show keyboard";
            public static readonly string HideKeyboard = "hide keyboard";
            /// <summary>
            /// Single-word phrases: next, previous and stop, and ok on the line below.
            /// </summary>
            public static readonly string Next = "next";
            public static readonly string Previous = "previous";
            public static readonly string ScrollDown = "scroll down";
            public static readonly string ScrollUp = "scroll up";
            public static readonly string Stop = "stop";
            /// <summary>
            /// Three sets of four directions share the nouns down, up, left and right: "go", "move"
            /// and, for up and down only, "page".
            /// </summary>
            public static readonly string GoDown = "go down";
            public static readonly string GoUp = "go up";
            public static readonly string GoLeft = "go left";
            public static readonly string GoRight = "go right";
            public static readonly string MoveDown = "move down";
            public static readonly string MoveUp = "move up";
            public static readonly string MoveLeft = "move left";
            public static readonly string MoveRight = "move right";
            public static readonly string PageDown = "page down";
            public static readonly string PageUp = "page up";
            public static readonly string OK = "ok";
            /// <summary>
            /// A composite format string, not a phrase to match as it stands. For example,
            /// string.Format(FNRes.Str.ItemNumber, FNRes.Numbers.Three) gives "item three", and
            /// string.Format(FNRes.Str.ItemNumber, 3) gives "item 3".
            /// </summary>
            public static readonly string ItemNumber = "item {0}";
        }

        /// <summary>
        /// The spoken words for 1 to 99.
        /// </summary>
        public static class Numbers
        {
            /// <summary>
            /// One field per number from 1 to 99, 99 fields in all, in counting order. The words
            /// are lower case.
            /// </summary>
            public static readonly string One = "one";
            public static readonly string Two = "two";
            public static readonly string Three = "three";
            public static readonly string Four = "four";
            public static readonly string Five = "five";
            public static readonly string Six = "six";
            public static readonly string Seven = "seven";
            public static readonly string Eight = "eight";
            public static readonly string Nine = "nine";
            public static readonly string Ten = "ten";
            public static readonly string Eleven = "eleven";
            public static readonly string Twelve = "twelve";
            public static readonly string Thirteen = "thirteen";
            public static readonly string Fourteen = "fourteen";
            public static readonly string Fifteen = "fifteen";
            public static readonly string Sixteen = "sixteen";
            public static readonly string Seventeen = "seventeen";
            public static readonly string Eighteen = "eighteen";
            public static readonly string Nineteen = "nineteen";
            public static readonly string Twenty = "twenty";
            /// <summary>
            /// Compound numbers are two words joined by one space, with no hyphen. For example, 21
            /// is "twenty one" and 47 is "forty seven".
            /// </summary>
            public static readonly string TwentyOne = "twenty one";
            public static readonly string TwentyTwo = "twenty two";
            public static readonly string TwentyThree = "twenty three";
            public static readonly string TwentyFour = "twenty four";
            public static readonly string TwentyFive = "twenty five";
            public static readonly string TwentySix = "twenty six";
            public static readonly string TwentySeven = "twenty seven";
            public static readonly string TwentyEight = "twenty eight";
            public static readonly string TwentyNine = "twenty nine";
            public static readonly string Thirty = "thirty";
            public static readonly string ThirtyOne = "thirty one";
            public static readonly string ThirtyTwo = "thirty two";
            public static readonly string ThirtyThree = "thirty three";
            public static readonly string ThirtyFour = "thirty four";
            public static readonly string ThirtyFive = "thirty five";
            public static readonly string ThirtySix = "thirty six";
            public static readonly string ThirtySeven = "thirty seven";
            public static readonly string ThirtyEight = "thirty eight";
            public static readonly string ThirtyNine = "thirty nine";
            /// <summary>
            /// The field names from 40 to 49 are spelled Fourty, but their values are spelled
            /// "forty". Code refers to these fields by their names as they stand.
            /// </summary>
            public static readonly string Fourty = "forty";
            public static readonly string FourtyOne = "forty one";
            public static readonly string FourtyTwo = "forty two";
            public static readonly string FourtyThree = "forty three";
            public static readonly string FourtyFour = "forty four";
            public static readonly string FourtyFive = "forty five";
            public static readonly string FourtySix = "forty six";
            public static readonly string FourtySeven = "forty seven";
            public static readonly string FourtyEight = "forty eight";
            public static readonly string FourtyNine = "forty nine";
            public static readonly string Fifty = "fifty";
            public static readonly string FiftyOne = "fifty one";
            public static readonly string FiftyTwo = "fifty two";
            public static readonly string FiftyThree = "fifty three";
            public static readonly string FiftyFour = "fifty four";
            public static readonly string FiftyFive = "fifty five";
            public static readonly string FiftySix = "fifty six";
            public static readonly string FiftySeven = "fifty seven";
            public static readonly string FiftyEight = "fifty eight";
            public static readonly string FiftyNine = "fifty nine";
            public static readonly string Sixty = "sixty";
            public static readonly string SixtyOne = "sixty one";
            public static readonly string SixtyTwo = "sixty two";
            public static readonly string SixtyThree = "sixty three";
            public static readonly string SixtyFour = "sixty four";
            public static readonly string SixtyFive = "sixty five";
            public static readonly string SixtySix = "sixty six";
            public static readonly string SixtySeven = "sixty seven";
            public static readonly string SixtyEight = "sixty eight";
            public static readonly string SixtyNine = "sixty nine";
            public static readonly string Seventy = "seventy";
            public static readonly string SeventyOne = "seventy one";
            public static readonly string SeventyTwo = "seventy two";
            public static readonly string SeventyThree = "seventy three";
            public static readonly string SeventyFour = "seventy four";
            public static readonly string SeventyFive = "seventy five";
            public static readonly string SeventySix = "seventy six";
            public static readonly string SeventySeven = "seventy seven";
            public static readonly string SeventyEight = "seventy eight";
            public static readonly string SeventyNine = "seventy nine";
            public static readonly string Eighty = "eighty";
            public static readonly string EightyOne = "eighty one";
            public static readonly string EightyTwo = "eighty two";
            public static readonly string EightyThree = "eighty three";
            public static readonly string EightyFour = "eighty four";
            public static readonly string EightyFive = "eighty five";
            public static readonly string EightySix = "eighty six";
            public static readonly string EightySeven = "eighty seven";
            public static readonly string EightyEight = "eighty eight";
            public static readonly string EightyNine = "eighty nine";
            public static readonly string Ninety = "ninety";
            public static readonly string NinetyOne = "ninety one";
            public static readonly string NinetyTwo = "ninety two";
            public static readonly string NinetyThree = "ninety three";
            public static readonly string NinetyFour = "ninety four";
            public static readonly string NinetyFive = "ninety five";
            public static readonly string NinetySix = "ninety six";
            public static readonly string NinetySeven = "ninety seven";
            public static readonly string NinetyEight = "ninety eight";
            /// <summary>
            /// The last number word. There is no field for zero or for one hundred.
            /// </summary>
            public static readonly string NinetyNine = "ninety nine";
        }

        /// <summary>
        /// A placeholder: a bitmap of the size in one plain colour.
        /// </summary>
        private static FNBitmap Blank(int width, int height, Color color)
        {
            // The Bitmap(width, height) constructor makes a 32-bit ARGB bitmap, so the alpha
            // passed in colour is kept in each pixel. FNBitmap.Bind reads the pixels in that
            // format and swaps them to RGBA.
            var bitmap = new Bitmap(width, height);
            // Clear fills every pixel, alpha included, with the colour. The Graphics is disposed
            // at once, but the bitmap itself stays alive.
            using (var graphics = Graphics.FromImage(bitmap)) graphics.Clear(color);
            // The bitmap is not disposed here. The FNBitmap keeps it and reads it again at every
            // upload, including after the GL context is made again.
            return new FNBitmap(bitmap);
        }
    }
}

/*
 * Models input events as small objects. The base carries the input type and a Handled flag, and
 * each subclass fixes that type in its constructor and adds its own data: a copied array of points
 * for touch, the button, location, clicks and delta for mouse, and the value with modifiers for
 * characters and keys. Each Empty property builds a fresh instance with a None action, type or
 * key.
 */
using System;
using System.Drawing;

namespace IxlaRel.OpenGL.UI
{
    // FNInput - base class for touch, mouse, character and key input
    public class FNInput
    {
        public FNInputType Type;
        public bool Handled;

        public FNInput(FNInputType type)
        {
            Type = type;
        }

        /// <summary>
        /// Built anew on every read, so setting Handled on one result never affects another.
        /// </summary>
        public static FNInput Empty
        {
            get { return new FNInput(FNInputType.None); }
        }
    }

    // FNTouchInput - touch input
    public class FNTouchInput : FNInput
    {
        public FNInputAction Action;
        public Point[] Locations = new Point[0];

        public FNTouchInput(FNInputAction action, Point[] locations) : base(FNInputType.Touch)
        {
            Action = action;
            // Copying the array keeps later changes to the caller's array out of this input; a
            // null array throws here.
            Locations = (Point[])locations.Clone();
        }

        public FNTouchInput(FNInputAction action, Point location) : base(FNInputType.Touch)
        {
            Action = action;
            // The Locations field starts as an empty array, so this setter allocates a one-element
            // array.
            Location = location;
        }

        /// <summary>
        /// Treats the first touch as the primary one. Reads give Point.Empty when there are no
        /// touches, and writes replace only the first entry, creating it if the array is empty.
        /// </summary>
        public Point Location
        {
            get
            {
                if (Locations.Length == 0)
                    return Point.Empty;
                return Locations[0];
            }
            set
            {
                if (Locations.Length == 0)
                    Locations = new Point[1];
                Locations[0] = value;
            }
        }

        public int NumTouches
        {
            get { return Locations.Length; }
        }

        public static FNTouchInput Empty
        {
            // Has one touch at Point.Empty, so NumTouches is 1, not 0.
            get { return new FNTouchInput(FNInputAction.None, Point.Empty); }
        }

        public override string ToString()
        {
            return "Action: " + Action.ToString() + " NumTouches " + Locations.Length.ToString() + " Location " + Location.ToString();
        }
    }

    // FNMouseInput - mouse input
    public class FNMouseInput : FNInput
    {
        public FNInputAction Action;
        public FNMouseButton Button;
        public FNKeyModifiers Modifiers;
        public Point Location;
        public int Clicks;
        public int Delta;

        public FNMouseInput(FNInputAction action, FNMouseButton button, Point location, int clicks, int delta, FNKeyModifiers modifiers) : base(FNInputType.Mouse)
        {
            Action = action;
            Button = button;
            Location = location;
            Clicks = clicks;
            Delta = delta;
            Modifiers = modifiers;
        }

        public static FNMouseInput Empty
        {
            get { return new FNMouseInput(FNInputAction.None, FNMouseButton.Left, Point.Empty, 0, 0, FNKeyModifiers.None); }
        }
    }

    // FNCharInput - character input
    public class FNCharInput : FNInput
    {
        public char Chr;
        public FNKeyModifiers Modifiers;

        public FNCharInput(char chr, FNKeyModifiers modifiers) : base(FNInputType.Char)
        {
            Chr = chr;
            Modifiers = modifiers;
        }

        public static FNCharInput Empty
        {
            get { return new FNCharInput('\0', FNKeyModifiers.None); }
        }
    }

    // FNKeyInput - key input
    public class FNKeyInput : FNInput
    {
        public FNKeyCode Key;
        public FNKeyModifiers Modifiers;

        public FNKeyInput(FNKeyCode key, FNKeyModifiers modifiers) : base(FNInputType.Key)
        {
            Key = key;
            Modifiers = modifiers;
        }

        public static FNKeyInput Empty
        {
            get { return new FNKeyInput(FNKeyCode.None, FNKeyModifiers.None); }
        }
    }
}

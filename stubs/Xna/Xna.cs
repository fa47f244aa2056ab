// Stand-in for the XNA Framework (Microsoft.Xna.Framework), which no served package gives for
// net48: only the types and members that BelroVio uses.
using System;

namespace Microsoft.Xna.Framework
{
    [Serializable]
    public struct Vector2
    {
        public float X;
        public float Y;

        public static Vector2 Zero
        {
            get { return new Vector2(); }
        }
    }

    [Serializable]
    public struct Color
    {
        public byte R;
        public byte G;
        public byte B;
        public byte A;

        /// <summary>
        /// Each component is clamped to 0..255.
        /// </summary>
        public Color(int r, int g, int b, int alpha)
        {
            R = Clamp(r);
            G = Clamp(g);
            B = Clamp(b);
            A = Clamp(alpha);
        }

        private static byte Clamp(int value)
        {
            return (byte)Math.Max(0, Math.Min(255, value));
        }
    }
}

namespace Microsoft.Xna.Framework.Graphics
{
    public enum Blend
    {
        SourceAlpha,
        DestinationAlpha,
    }
}

using System;
using System.Drawing;

namespace BelroVio.Controls
{
    /// <summary>
    /// Blends colours per channel on 0..255. Each mix lays its blend over the base colour at
    /// opacity percent (100: the full blend; 0: the base unchanged) and keeps the base's alpha.
    /// </summary>
    public static class ColorHelper
    {
        public static Color CreateColorFromRGB(int red, int green, int blue)
        {
            return Color.FromArgb(Clamp(red), Clamp(green), Clamp(blue));
        }

        public static Color SoftLightMix(Color baseColor, Color blendColor, int opacity)
        {
            return Mix(baseColor, blendColor, opacity, SoftLight);
        }

        public static Color OverlayMix(Color baseColor, Color blendColor, int opacity)
        {
            return Mix(baseColor, blendColor, opacity, Overlay);
        }

        /// <summary>
        /// Lays blendColor itself over baseColor. Note the order: the blend colour comes first.
        /// </summary>
        public static Color OpacityMix(Color blendColor, Color baseColor, int opacity)
        {
            return Mix(baseColor, blendColor, opacity, (b, s) => s);
        }

        private static Color Mix(Color baseColor, Color blendColor, int opacity, Func<double, double, double> blend)
        {
            return Color.FromArgb(baseColor.A,
                Channel(baseColor.R, blendColor.R, opacity, blend),
                Channel(baseColor.G, blendColor.G, opacity, blend),
                Channel(baseColor.B, blendColor.B, opacity, blend));
        }

        private static int Channel(int baseValue, int blendValue, int opacity, Func<double, double, double> blend)
        {
            double b = baseValue / 255.0;
            double s = blendValue / 255.0;
            double mixed = b + (blend(b, s) - b) * opacity / 100.0;
            return Clamp((int)Math.Round(mixed * 255));
        }

        private static double SoftLight(double b, double s)
        {
            return s < 0.5 ? 2 * b * s + b * b * (1 - 2 * s) : 2 * b * (1 - s) + Math.Sqrt(b) * (2 * s - 1);
        }

        private static double Overlay(double b, double s)
        {
            return b < 0.5 ? 2 * b * s : 1 - 2 * (1 - b) * (1 - s);
        }

        private static int Clamp(int value)
        {
            return Math.Max(0, Math.Min(255, value));
        }
    }
}

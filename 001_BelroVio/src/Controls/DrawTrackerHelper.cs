/*
 * Paints rounded "pill" (capsule) shapes filled with linear gradients, for a control to draw its
 * track or thumb. DrawAquaPill and DrawAquaPillSingleLayer each pick colours from drawColor, build
 * a LinearGradientBrush whose axis runs across the pill's short side, and pass it to FillPill.
 * FillPill builds the capsule from two end circles and a centre rectangle. Each brush is disposed
 * right after its fill, and every FillPill branch sets the Graphics smoothing mode to HighQuality
 * and then to Default.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace BelroVio.Controls
{
    public sealed class DrawTrackerHelper
    {
        /// <summary>
        /// A private constructor means instances can't be created, so callers use the static
        /// members only.
        /// </summary>
        private DrawTrackerHelper() { }

        public static void DrawAquaPill(Graphics g, RectangleF drawRectF, Color drawColor, Orientation orientation)
        {
            // Five colours from dark to light are mixed from drawColor by the ColorHelper blends.
            // They become the outer layer's gradient stops, from color1 at the start edge to
            // color5 at the end edge.
            Color color1 = ColorHelper.OpacityMix(Color.White, ColorHelper.SoftLightMix(drawColor, Color.Black, 100), 40);
            Color color2 = ColorHelper.OpacityMix(Color.White, ColorHelper.SoftLightMix(drawColor, ColorHelper.CreateColorFromRGB(64, 64, 64), 100), 20);
            Color color3 = ColorHelper.SoftLightMix(drawColor, ColorHelper.CreateColorFromRGB(128, 128, 128), 100);
            Color color4 = ColorHelper.SoftLightMix(drawColor, ColorHelper.CreateColorFromRGB(192, 192, 192), 100);
            Color color5 = ColorHelper.OverlayMix(ColorHelper.SoftLightMix(drawColor, Color.White, 100), Color.White, 75);

            ColorBlend colorblend = new ColorBlend();

            //outer drawing rectangle
            colorblend.Colors = new Color[] { color1, color2, color3, color4, color5 };
            // The five stops are evenly spaced, so each of the four colour transitions covers a
            // quarter of the gradient.
            colorblend.Positions = new float[] { 0.0F, 0.25F, 0.50F, 0.75F, 1.0F };
            // A horizontal pill gets a top-to-bottom gradient and a vertical pill a left-to-right
            // one. The brush reaches one pixel past both edges, and coordinates are truncated to
            // int, so a Top of 10.7 starts the gradient at y = 9.
            LinearGradientBrush myBrush = orientation == Orientation.Horizontal ? new LinearGradientBrush(new Point((int)drawRectF.Left, (int)drawRectF.Top - 1), new Point((int)drawRectF.Left, (int)drawRectF.Top + (int)drawRectF.Height + 1), color1, color5) : new LinearGradientBrush(new Point((int)drawRectF.Left - 1, (int)drawRectF.Top), new Point((int)drawRectF.Left + (int)drawRectF.Width + 1, (int)drawRectF.Top), color1, color5);
            // InterpolationColors replaces the plain two-colour gradient given in the constructor
            // with the five-stop blend.
            myBrush.InterpolationColors = colorblend;
            FillPill(myBrush, drawRectF, g);
            myBrush.Dispose();

            //inner drawing rectangle
            color2 = Color.White;
            colorblend.Colors = new Color[] { color2, color3, color4, color5 };
            colorblend.Positions = new float[] { 0.0F, 0.50F, 0.75F, 1.0F };
            // This gradient runs from one pixel inside the outer rectangle's start edge to one
            // pixel short of its far edge. It follows the outer rectangle, not the inset one.
            myBrush = orientation == Orientation.Horizontal ? new LinearGradientBrush(new Point((int)drawRectF.Left + 1, (int)drawRectF.Top), new Point((int)drawRectF.Left + 1, (int)drawRectF.Top + (int)drawRectF.Height - 1), color2, color5) : new LinearGradientBrush(new Point((int)drawRectF.Left, (int)drawRectF.Top + 1), new Point((int)drawRectF.Left + (int)drawRectF.Width - 1, (int)drawRectF.Top + 1), color2, color5);
            myBrush.InterpolationColors = colorblend;
            // Inflate by -3 shrinks every side by 3, so a 100x20 pill at (0,0) gets an inner layer
            // of 94x14 at (3,3), leaving a 3-pixel outer rim.
            FillPill(myBrush, RectangleF.Inflate(drawRectF, -3, -3), g);
            myBrush.Dispose();
        }

        /// <summary>
        /// A single fill whose gradient goes from drawColor to three successively lighter shades.
        /// </summary>
        public static void DrawAquaPillSingleLayer(Graphics g, RectangleF drawRectF, Color drawColor, Orientation orientation)
        {
            Color c1 = drawColor;
            // Each ControlPaint.Light call lightens the previous result, so c4 is drawColor
            // lightened three times.
            Color c2 = ControlPaint.Light(drawColor);
            Color c3 = ControlPaint.Light(c2);
            Color c4 = ControlPaint.Light(c3);
            ColorBlend colorblend = new ColorBlend();

            colorblend.Colors = new Color[] { c1, c2, c3, c4 };
            // The stops are uneven, so the middle transition from c2 to c3 spans 40% of the
            // gradient.
            colorblend.Positions = new float[] { 0.0F, 0.25F, 0.65F, 1.0F};
            LinearGradientBrush myBrush = orientation == Orientation.Horizontal ? new LinearGradientBrush(
                new Point((int)drawRectF.Left, (int)drawRectF.Top),
                new Point((int)drawRectF.Left, (int)drawRectF.Top + (int)drawRectF.Height),
                c1, c4)
            : new LinearGradientBrush(
                new Point((int)drawRectF.Left, (int)drawRectF.Top),
                new Point((int)drawRectF.Left + (int)drawRectF.Width, (int)drawRectF.Top),
                c1, c4);
            myBrush.InterpolationColors = colorblend;
            FillPill(myBrush, drawRectF, g);
            myBrush.Dispose();
        }

        /// <summary>
        /// Fills a capsule whose rounded ends lie on the shorter side. The caller keeps ownership
        /// of the brush, and the smoothing mode is left at Default, not restored to its earlier
        /// value.
        /// </summary>
        public static void FillPill(Brush b, RectangleF rect, Graphics g)
        {
            // Example: a 100x20 rect at (0,0) gets circles of diameter 20 at x = 0 and x = 80. The
            // centre rectangle starts at x = 10 and is 80 wide, joining the two circle centres.
            if (rect.Width > rect.Height)
            {
                g.SmoothingMode = SmoothingMode.HighQuality;
                // Draw left half circle
                g.FillEllipse(b, new RectangleF(rect.Left, rect.Top, rect.Height, rect.Height));
                // Draw right half circle
                g.FillEllipse(b, new RectangleF(rect.Left + rect.Width - rect.Height, rect.Top, rect.Height, rect.Height));
                // Draw rectangle in the middle
                float widthOfCenterRectangle = rect.Width - rect.Height;
                // The centre strip starts at the left circle's centre, not its right edge, so it
                // overlaps both circles and leaves no gap.
                float centerPointX = rect.Left + rect.Height / 2;
                g.FillRectangle(b, new RectangleF(centerPointX, rect.Top, widthOfCenterRectangle, rect.Height));
                g.SmoothingMode = SmoothingMode.Default;
            }
            else if (rect.Width < rect.Height)
            {
                g.SmoothingMode = SmoothingMode.HighQuality;
                // Draw top half of circle
                g.FillEllipse(b, new RectangleF(rect.Left, rect.Top, rect.Width, rect.Width));
                // Draw bottom half of circle
                g.FillEllipse(b, new RectangleF(rect.Left, rect.Top + rect.Height - rect.Width, rect.Width, rect.Width));
                // Draw rectangle in the middle
                float centerPointY = rect.Top + rect.Width / 2;
                // This mirrors the horizontal case along the Y axis, with the circle diameter set
                // by the width.
                float heightOfCenterRectangle = rect.Height - rect.Width;
                g.FillRectangle(b, new RectangleF(rect.Left, centerPointY, rect.Width, heightOfCenterRectangle));
                g.SmoothingMode = SmoothingMode.Default;
            }
            else if (rect.Width == rect.Height)
            {
                // A square rect becomes a single circle. If a dimension is NaN, all three
                // comparisons are false and nothing is drawn.
                g.SmoothingMode = SmoothingMode.HighQuality;
                g.FillEllipse(b, rect);
                g.SmoothingMode = SmoothingMode.Default;
            }
        }
    }
}

/*
 * Draws pills onto a magenta bitmap and probes single pixels. Each pill must leave its
 * bounding-box corners empty, keep its colour constant along its long side, and change colour
 * across its short side. Parallel test runs are turned off for the whole assembly.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BelroVio.Controls;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BelroVio.Tests
{
    public class PillTests
    {
        /// <summary>
        /// The background is kept as an ARGB integer so it compares directly with
        /// GetPixel(...).ToArgb().
        /// </summary>
        private static readonly int Background = Color.Magenta.ToArgb();

        /// <summary>
        /// Draws a 100x20 pill each way and reads it with "along" on the long side and "across"
        /// on the short one.
        /// </summary>
        private static void AssertPill(Action<Graphics, RectangleF, Color, Orientation> draw)
        {
            foreach (Orientation orientation in new[] { Orientation.Horizontal, Orientation.Vertical })
            {
                bool horizontal = orientation == Orientation.Horizontal;
                using (Bitmap bitmap = new Bitmap(120, 120))
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.Clear(Color.Magenta);
                    draw(g, horizontal ? new RectangleF(10, 10, 100, 20) : new RectangleF(10, 10, 20, 100), Color.SteelBlue, orientation);
                    // Horizontal pills read (along, across) as (x, y); vertical ones swap them.
                    // For example, pixel(60, 20) reads (60, 20) on the horizontal pill and (20,
                    // 60) on the vertical one, so the same numbers probe both orientations.
                    Func<int, int, int> pixel = (along, across) => (horizontal ? bitmap.GetPixel(along, across) : bitmap.GetPixel(across, along)).ToArgb();

                    // (11, 11) lies one pixel inside the box corner, where a rounded end leaves
                    // the background showing.
                    Assert.Equal(Background, pixel(11, 11));
                    // The band covers 10 to 30 across, so 20 is its centre line and at 60 along it
                    // must be painted.
                    Assert.NotEqual(Background, pixel(60, 20));
                    // Points 40 and 80 along the centre line must match, so the colour does not
                    // change along the long side.
                    Assert.Equal(pixel(40, 20), pixel(80, 20));
                    // 13 and 27 across lie three pixels inside each long edge, and they must
                    // differ, so the colour changes across the short side.
                    Assert.NotEqual(pixel(60, 13), pixel(60, 27));
                }
            }
        }

        [Fact]
        public void GlossyPillIsShadedAcrossItsShortSide()
        {
            // The method group converts to the Action because its parameters are Graphics,
            // RectangleF, Color and Orientation in that order.
            AssertPill(DrawTrackerHelper.DrawAquaPill);
        }

        [Fact]
        public void SingleLayerPillIsShadedAcrossItsShortSide()
        {
            AssertPill(DrawTrackerHelper.DrawAquaPillSingleLayer);
        }

        [Theory]
        [InlineData(100, 20)]
        [InlineData(20, 100)]
        [InlineData(40, 40)]
        public void FillPillCoversItsEdgesButNotItsCorners(int width, int height)
        {
            using (Bitmap bitmap = new Bitmap(120, 120))
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.Magenta);
                DrawTrackerHelper.FillPill(Brushes.Black, new RectangleF(10, 10, width, height), g);
                // right and bottom sit one pixel inside the far edges, whose last pixels are at 10
                // + size - 1. For example, a width of 100 gives right = 108, with the edge at 109,
                // and midX = 60.
                int right = 10 + width - 2, bottom = 10 + height - 2, midX = 10 + width / 2, midY = 10 + height / 2;

                foreach (Point inside in new[] { new Point(midX, midY), new Point(11, midY), new Point(right, midY), new Point(midX, 11), new Point(midX, bottom) })
                    Assert.Equal(Color.Black.ToArgb(), bitmap.GetPixel(inside.X, inside.Y).ToArgb());
                // The 40x40 case keeps these corners empty too, so even a square box is drawn with
                // rounded ends.
                foreach (Point corner in new[] { new Point(11, 11), new Point(right, 11), new Point(11, bottom), new Point(right, bottom) })
                    Assert.Equal(Background, bitmap.GetPixel(corner.X, corner.Y).ToArgb());
            }
        }
    }
}

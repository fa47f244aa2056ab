/*
 * Runs one window whose OnPaint draws four pills in fixed rectangles, so DrawTrackerHelper's two
 * looks can be compared side by side in both orientations.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BelroVio.Controls;

namespace BelroVio.Example
{
    /// <summary>
    /// A window painting a horizontal and a vertical pill in each of DrawTrackerHelper's two looks.
    /// </summary>
    public class PillsForm : Form
    {
        public PillsForm()
        {
            Text = "BelroVio pills";
            ClientSize = new Size(340, 200);
            BackColor = Color.White;
        }

        /// <summary>
        /// Paint runs on every invalidation, such as a resize or an uncovered area, and redraws all
        /// four pills over the white background each time.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Horizontal pills get wide, short rectangles and vertical ones tall, narrow ones,
            // matching the Orientation passed with them.
            DrawTrackerHelper.DrawAquaPill(e.Graphics, new RectangleF(20, 30, 200, 24), Color.SteelBlue, Orientation.Horizontal);
            DrawTrackerHelper.DrawAquaPillSingleLayer(e.Graphics, new RectangleF(20, 120, 200, 24), Color.SteelBlue, Orientation.Horizontal);
            DrawTrackerHelper.DrawAquaPill(e.Graphics, new RectangleF(250, 20, 24, 160), Color.SeaGreen, Orientation.Vertical);
            DrawTrackerHelper.DrawAquaPillSingleLayer(e.Graphics, new RectangleF(295, 20, 24, 160), Color.SeaGreen, Orientation.Vertical);
        }

        /// <summary>
        /// Windows Forms needs its UI thread to be a single-threaded apartment.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            Application.Run(new PillsForm());
        }
    }
}

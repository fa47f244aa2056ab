/*
 * Builds a fixed-size dialog in code: one message and an OK button, both placed by absolute bounds
 * inside the 320x100 client area.
 */
using System.Windows.Forms;

namespace BelroVio
{
    /// <summary>
    /// Shown by PerformanceGuage.ValidateGUID when this computer's licence fails its check.
    /// </summary>
    public class Warning : Form
    {
        public Warning()
        {
            Text = "Warning";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new System.Drawing.Size(320, 100);

            Label message = new Label();
            message.Text = "This computer's licence could not be validated.";
            message.SetBounds(12, 12, 296, 40);

            Button ok = new Button();
            ok.Text = "OK";
            // When the form runs as a modal dialog, clicking a button that has a DialogResult
            // closes the form and returns that result.
            ok.DialogResult = DialogResult.OK;
            ok.SetBounds(233, 64, 75, 24);

            Controls.Add(message);
            Controls.Add(ok);
            // Pressing Enter also presses OK.
            AcceptButton = ok;
        }
    }
}

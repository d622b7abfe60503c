/*
 * Fixed-size dialog, centred on screen, showing a fatal error text above a single OK button.
 */
using System.Drawing;
using System.Windows.Forms;

namespace GalmeNex
{
    /// <summary>
    /// Fatal error window (used by Master.MessageError when nobody handles NsFatalError)
    /// </summary>
    public class ErrorForm : Form
    {
        public ErrorForm(string ErrMess)
        {
            Text = "IsoNs Error";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = false;
            MaximizeBox = false;
            ClientSize = new Size(420, 150);
            Label MyLabel = new Label { Text = ErrMess, Location = new Point(12, 12), Size = new Size(396, 90) };
            // DialogResult.OK closes the form when it is shown with ShowDialog, and AcceptButton
            // lets Enter press it.
            Button MyOk = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(172, 112), Size = new Size(75, 26) };
            Controls.Add(MyLabel);
            Controls.Add(MyOk);
            AcceptButton = MyOk;
        }
    }
}

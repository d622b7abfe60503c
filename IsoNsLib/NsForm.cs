/*
 * Fixed-size dialog form, centred on screen, with no maximise or minimise box and no taskbar
 * entry, that hosts the LIB command controls.
 */
using System.Windows.Forms;

namespace IsoNsLib
{
    // Form operatore dei comandi LIB (label, bottoni, input)
    public class NsForm : Form
    {
        public NsForm()
        {
            Name = "NsForm";
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
        }
    }
}

/*
 * Non-modal message window for LIB.MESSAGE. The constructor lays out an optional icon, the text
 * wrapped at 400 pixels and the buttons of the chosen set. A click stores that button's
 * DialogResult as an integer in MyMaster.NsLibDialog and closes the window.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace IsoNsLib
{
    // Finestra messaggio di LIB.MESSAGE: non modale, il CN aspetta il bottone premuto (Master.NsLibDialog)
    public class MessageBoxWindow : Form
    {
        GestIsoNsLib MyGest;
        // Btn 0: OK, 1: Si/No. Il valore restituito e' il DialogResult del bottone (OK=1, Yes=6, No=7)
        static readonly DialogResult[][] MyButtons = { new[] { DialogResult.OK }, new[] { DialogResult.Yes, DialogResult.No } };
        // Icn 0: informazione, 1: domanda, 2: attenzione, 3: errore, 4: nessuna
        static readonly Icon[] MyIcons = { SystemIcons.Information, SystemIcons.Question, SystemIcons.Warning, SystemIcons.Error };

        public MessageBoxWindow(GestIsoNsLib MyG, string MText, string Caption, int Btn, int Icn)
        {
            MyGest = MyG;
            Name = "MessageBoxWindow";
            Text = Caption;
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            FlowLayoutPanel MyPanel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(12) };
            FlowLayoutPanel MyRow = new FlowLayoutPanel { AutoSize = true };
            // Icn 4 or more shows no icon; a negative Icn throws.
            if (Icn < MyIcons.Length) MyRow.Controls.Add(new PictureBox { Image = MyIcons[Icn].ToBitmap(), Size = new Size(32, 32) });
            MyRow.Controls.Add(new Label { Name = "LblText", Text = MText, AutoSize = true, MaximumSize = new Size(400, 0) });
            MyPanel.Controls.Add(MyRow);

            FlowLayoutPanel MyBtnRow = new FlowLayoutPanel { AutoSize = true };
            // Btn indexes MyButtons, so only 0 and 1 are accepted; any other value throws
            // IndexOutOfRangeException.
            foreach (DialogResult MyRes in MyButtons[Btn])
            {
                // Tag carries the DialogResult so the shared click handler knows which button was
                // pressed; the caption is the enum name: OK, Yes or No.
                Button MyBtn = new Button { Name = "Btn" + MyRes.ToString(), Text = MyRes.ToString(), Tag = MyRes };
                MyBtn.Click += new EventHandler(MyBtn_Click);
                MyBtnRow.Controls.Add(MyBtn);
            }
            MyPanel.Controls.Add(MyBtnRow);
            Controls.Add(MyPanel);
        }

        void MyBtn_Click(object sender, EventArgs e)
        {
            // E.g. Yes stores 6, No stores 7.
            MyGest.MyMaster.NsLibDialog = (int)(DialogResult)((Button)sender).Tag;
            Close();
        }
    }
}

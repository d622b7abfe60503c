/*
 * Shows and closes a custom message window through MyGest.mContext. Btn outside 0..1 becomes 0 and
 * Icn outside 0..4 becomes 4 before the window is built. MsBox keeps the latest window so
 * MessageBoxClose can close it.
 */
using System.Windows.Forms;

namespace IsoNsLib
{
    public class NsMessageBoxCs
    {
        GestIsoNsLib MyGest;
        internal MessageBoxWindow MsBox;
        public NsMessageBoxCs(GestIsoNsLib MyG)
        {
            MyGest=MyG;
        }
        internal void MessageBox(string MText, string Caption, int Btn, int Icn)
        {
            if (Btn <0 || Btn >1)
                Btn = 0;
            if (Icn < 0 || Icn > 4)
                Icn = 4;
            MsBox = new MessageBoxWindow(MyGest, MText, Caption, Btn, Icn);
            MyGest.mContext.Send((o) =>
            {
                MsBox.Show();
            }, null);
        }
        internal void MessageBoxClose()
        {
            if (MsBox != null)
            {
                MyGest.mContext.Send((o) =>
                {
                    MsBox.Close();
                }, null);
            }
        }
    }
}

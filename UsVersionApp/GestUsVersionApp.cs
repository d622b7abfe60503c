/*
 * Plugs the version window into a host manager: Load makes a tile button open the window, and
 * Close closes it. Only one window is opened at a time, and it is tracked in VersionAppWin. The
 * window clears that field when it closes, so a later click can open a fresh one.
 */
using System.Windows.Controls;
using System.Windows;

namespace UsVersionApp
{
    public class GestUsVersionApp : UsPlugIn.IUsPlugIn
    {
        internal UsVersionAppWindow VersionAppWin = null;
        internal UsPlugIn.UsPlugInManager MyManager;
        internal Button TileButton;
        //**********************
        // Inizializzazione
        //**********************
        public void Load(UsPlugIn.UsPlugInManager _MyManager, Button Tile, System.Windows.Controls.Label MyLabel)
        {
            MyManager = _MyManager;
            TileButton = Tile;
            // A tile click and Executes both lead to ShowWindow.
            Tile.Click += new System.Windows.RoutedEventHandler(Tile_Click);
            Tile.Background = System.Windows.Media.Brushes.White;
            MyLabel.Foreground = System.Windows.Media.Brushes.Red;
        }

        private bool DemoMode()
        {
            // True when the host's IsoUsModeRun flag is off.
            if (!MyManager.MyIsoUs.IsoUsModeRun) return true;
            else return false;
        }

        private bool NoErrors()
        {
            if (DemoMode()) return true;
            else return true;
        }
        
        private void ShowWindow()
        {

            // controllo apertura finestra di programma        
            if (VersionAppWin != null) return;

            // Controllo e gestione errori        
            if(!NoErrors()) return;

            // Apertura finestra
            VersionAppWin = new UsVersionAppWindow(this);
            // The owner is the window stored in the host's Tag; the cast throws if Tag holds
            // anything else.
            VersionAppWin.Owner = (Window)MyManager.MyIsoUs.Tag;
            VersionAppWin.Show();

        }


        private void Tile_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ShowWindow();
        }

        public void Close()
        {
            // Does nothing when no window is open.
            if (VersionAppWin != null)
            {
                VersionAppWin.Close();
            }
        }


        public void Executes()
        {
            ShowWindow();
        }

    }
}

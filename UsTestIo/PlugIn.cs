using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using UsPlugIn;

namespace UsTestIo
{
    /// <summary>
    /// Plug-in entry point. Load wires the tile, and both a tile click and Executes open the test
    /// window.
    /// </summary>
    public class GestUsTestIo:IUsPlugIn
    {
        internal UsPlugInManager MyManager; 
        internal Button TileButton;
        internal UsTestIoWindow TestIoWin = null;
        /// <summary>
        /// Costruttore della Classe
        /// </summary>
        public GestUsTestIo() { }
        /// <summary>
        /// Caricamento del plug-in e aggancio dell'evento
        /// </summary>
        /// <param name="_MyManager"></param>
        /// <param name="Tile"></param>
        /// <param name="MyLabel"></param>
        public void Load(UsPlugInManager _MyManager,Button Tile,Label MyLabel)
        {
            MyManager = _MyManager;
            TileButton = Tile;
            Tile.Click += new RoutedEventHandler(Tile_Click);
            Tile.Background = Brushes.White;
            MyLabel.Foreground = Brushes.Red;
        }
        /// <summary>
        /// Attivazione della Finestra
        /// </summary>
        private void ShowWindow()
        {
            // Only one window is opened, and while TestIoWin is set further requests do nothing.
            if (TestIoWin != null) return;
            TestIoWin = new UsTestIoWindow(this);
            // MyIsoUs.Tag must hold a Window, otherwise this cast throws.
            TestIoWin.Owner = (Window)MyManager.MyIsoUs.Tag;
            TestIoWin.Show();
        }
        /// <summary>
        /// Tile Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Tile_Click(object sender, RoutedEventArgs e)
        {
            ShowWindow();
        }
        /// <summary>
        /// Chiusura Forzata
        /// </summary>
        public void Close() { if (TestIoWin != null) TestIoWin.Close(); }
        /// <summary>
        /// Apertura Forzata
        /// </summary>
        public void Executes() { ShowWindow(); }
    }
}

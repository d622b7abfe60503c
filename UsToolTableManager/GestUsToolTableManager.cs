/*
 * Plug-in entry that turns the host's tile into a launcher for the tool table window. Load keeps
 * the manager, colours the tile and hooks its click. Both the click and Executes open at most one
 * window, owned by the window stored in the host's Tag.
 */
using UsWork;
using UsPlugIn;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using UsPassWord;
using System.Windows.Automation.Peers;
using StyleProp;

namespace UsToolTableManager
{
    public class GestUsToolTableManager : IUsPlugIn
    {
        internal UsPlugInManager MyManager;
        internal Button TileButton;
        internal UsToolTableWindow ToolWin = null;
        public void Load(UsPlugInManager _MyManager, Button Tile, Label MyLabel)  // Inizializzazione pulsante Tile
        {
            MyManager = _MyManager;
            TileButton = Tile;
            Tile.Click += new RoutedEventHandler(Tile_Click);
            Tile.Background = Brushes.Yellow;
            MyLabel.Foreground = Brushes.Black;
        }

        private void ShowWindow()
        {
            // The window sets ToolWin back to null in its Closing handler, so a new window opens
            // only after the previous one has closed.
            if (ToolWin != null) return;
            
            ToolWin = new UsToolTableWindow(this);
            ToolWin.Owner = (Window)MyManager.MyIsoUs.Tag;
            ToolWin.Show();
        }

        private void Tile_Click(object sender, RoutedEventArgs e)
        {
            ShowWindow();
        }

        public void Close()
        {
            if (ToolWin != null) ToolWin.Close();
        }

        public void Executes()
        {
            ShowWindow();
        }
    }
}

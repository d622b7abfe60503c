using System;
using System.Windows;
using StyleProp;
using UsPlugIn;
using UsWork;
using System.Media;
using System.Windows.Media;

namespace UsHoming
{
    public class GestUsHoming : IUsPlugIn
    {
        // Gestore di componenti plug-in.
        internal UsPlugInManager MyManager;
        // Finestra grafica di Homing.
        internal UsHomingWindow HomeWin = null;
        internal System.Windows.Controls.Button TileButton;

        // Metodo Load.
        public void Load( UsPlugInManager _MyManager, System.Windows.Controls.Button Tile, 
            System.Windows.Controls.Label MyLabel )
        {
            MyManager = _MyManager;
            TileButton = Tile;
            Tile.Click += new RoutedEventHandler(Tile_Click);

            Tile.Background = Brushes.Green;
            MyLabel.Foreground = Brushes.White;

            MyManager.MyIsoUs.RunStopChanged += new EventHandler<BoolArgs>(MyIsoUs_RunStopChanged);
        }

        void MyIsoUs_RunStopChanged(object sender, BoolArgs e)
        {
            TileButton.IsEnabled = !e.Value;
            if (HomeWin != null) HomeWin.Close();
        }

        private void ShowWindow()
        {
            if (HomeWin != null) return;

            string Msg1 = Locale.Instance["@_CNC IN RUN"];
            string Msg2 = Locale.Instance["@_WARNING"];
            if (MyManager.MyIsoUs.UsCnCStatusWord.IsStatusRun)
            {
                MessageBox.Show(Msg1, Msg2, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {
                HomeWin = new UsHomingWindow(this);
                HomeWin.Owner = (Window)MyManager.MyIsoUs.Tag;
                HomeWin.Show();
            }
        }
        // Apertura finestra singleclick.
        private void Tile_Click(object sender, RoutedEventArgs e)
        {
            ShowWindow();
        }

        // Metodo Close che deve chiudere eventuali finestre plugin aperte.
        public void Close()
        {
            if (HomeWin != null) HomeWin.Close();
        }

        // Metododo Executes che prevede l'esecuzione del plugin.
        public void Executes()
        {
            ShowWindow();
        }
    }
}

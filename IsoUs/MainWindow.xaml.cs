/*
 * Creates a single IsoUs for CNC 0 from IsoUs.cfg and shares it with toolbar 1 and every framework
 * control placed on the window. The constructor wires all controls before the window is shown.
 * Component registration and the style run later in Loaded, once every control already holds
 * MyIsoUs. Closing ends the IsoUs session.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using StyleProp;
using UsWork;

namespace UsMain
{
    /// <summary>
    /// Finestra principale: crea IsoUs per il CNC 0, ospita i componenti del framework e la barra strumenti 1.
    /// </summary>
    public partial class MainWindow : Window
    {
        private IsoUs MyIsoUs;

        public MainWindow()
        {
            InitializeComponent();

            MyIsoUs = new IsoUs();
            MyIsoUs.SetIsoUsCnC(0, "IsoUs.cfg");
            MyIsoUs.Tag = this;
            // Toolbar 1 places its elements through AddInToolBar1, so they land in this window's
            // AddInToolBar1 grid rather than in one the framework creates.
            MyIsoUs.UsUtility.UsToolBars[1].UsToolBar = new UsUtilityCs.AddInToolBar(AddInToolBar1);
            MyIsoUs.UsUtility.UsToolBars[1].UsToolBarGrid = GridToolBar1;

            // Componenti del framework: ognuno si registra in UsFrameworkComponents
            MyCommandsBar.IsoUsProcess = MyIsoUs;
            MySimulation3D.IsoUsProcess = MyIsoUs;
            MySimulation3D.GridZoom.Add(GridBody);
            MySimulation3D.GridZoom.Add(GridRight);
            MyEditor.IsoUsProcess = MyIsoUs;
            MyPlugInManager.IsoUsProcess = MyIsoUs;
            MyNotifyPanel.IsoUsProcess = MyIsoUs;
            MyPanelAxes.IsoUsProcess = MyIsoUs;
            MyMonitorPanel.IsoUsProcess = MyIsoUs;
            MyJog.IsoUsProcess = MyIsoUs;
            MyExtendedJog.IsoUsProcess = MyIsoUs;
            MyMdi.IsoUsProcess = MyIsoUs;
            MyFavorites.IsoUsProcess = MyIsoUs;
            MySpindleManager.IsoUsProcess = MyIsoUs;
            MyAxisPosManager.IsoUsProcess = MyIsoUs;
            MyExtendedState.IsoUsProcess = MyIsoUs;
            MyVirtualKey.IsoUsProcess = MyIsoUs;

            Loaded += MainWindow_Loaded;
            Closing += MainWindow_Closing;
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            MyIsoUs.GoUsRegisterComponents();
            // The style file name comes from the environment key "Style" for this CNC; with no key
            // stored it falls back to "UsGreen.xaml".
            MyIsoUs.GoUsSetStyle(UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", MyIsoUs.GetIndexCnC));
        }

        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            // The close is not cancelled, so the session ends and the window always closes.
            MyIsoUs.EndSession();
        }

        /// <summary>
        /// Barra strumenti 1 (posizioni 4..8 di UsUtilityCs.PutInToolBar)
        /// </summary>
        private bool AddInToolBar1(Grid ToolGrid, UIElement Element, Int32 Position)
        {
            // The element placed is the one SetElementParameters returns for toolbar 1, and
            // Position doubles as the grid column, so position 5 goes in column 5; the method
            // always reports success.
            Element = MyIsoUs.UsUtility.SetElementParameters(Element, 1, Position);
            Grid.SetColumn(Element, Position);
            ToolGrid.Children.Add(Element);
            return true;
        }
    }
}

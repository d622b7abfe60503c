/*
 * Turns a host tile into the launcher for one run-list window. Load wires the tile click, and both
 * the click and Executes go through ShowWindow. ShowWindow refuses while the CNC is running, then
 * finds the command bar, G-code editor and 3D simulation among the host's framework components,
 * stopping at the first one missing. It then creates the data folder, records the config path and
 * opens the window owned by the host window. A non-null RunListWin stops a second window from
 * being created, and Close closes the window if it exists.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.IO;
using UsPlugIn;
using UsWork;
using UsCommands;
using UsGcodeEditor;
using UsSimulation;
using StyleProp;

namespace UsRunList {
    public class GestUsRunList : IUsPlugIn {
        internal UsPlugInManager MyManager;
        internal Button TileButton = null;
        internal UsWindowsRunList RunListWin = null;
        internal UsCommandsBar MyCommandBar = null;
        internal UsEditor MyUsEditor = null;
        internal Simulation3D MySimulation = null;
        /// <summary>
        /// Full path of the run-list config file, set by CheckFolder just before the window is
        /// constructed with this instance.
        /// </summary>
        internal string _PathListCfg;
 
        public void Load(UsPlugInManager _MyManager, Button Tile, Label MyLabel) {
            MyManager = _MyManager;
            TileButton = Tile;
            Tile.Click += new RoutedEventHandler(Tile_Click);
            // The tile gets a yellow background and its label black text.
            Tile.Background = Brushes.Yellow;
            MyLabel.Foreground = Brushes.Black;
        }
        // --------------------------------
        // Trova la Simulation3D
        // --------------------------------
        private Boolean FindUsSimulation() {
            // Matching uses exact type equality, so a subclass of Simulation3D is not found, and
            // the first match wins.
            for (int Counter = 0; Counter < MyManager.MyIsoUs.UsFrameworkComponents.Count(); Counter++) {
                Type TypeFw = MyManager.MyIsoUs.UsFrameworkComponents[Counter].GetType();
                if (TypeFw == typeof(Simulation3D)) {
                    MySimulation = (Simulation3D)MyManager.MyIsoUs.UsFrameworkComponents[Counter];
                    return true;
                }
            }
            // Unlike the editor and command bar lookups, this one shows no message, so ShowWindow
            // just returns silently.
            return false;
        }
        private Boolean FindUsGcodeEditor() {
            for (int Counter = 0; Counter < MyManager.MyIsoUs.UsFrameworkComponents.Count(); Counter++) {
                Type TypeFw = MyManager.MyIsoUs.UsFrameworkComponents[Counter].GetType();
                if (TypeFw == typeof(UsEditor)) {
                    MyUsEditor = (UsEditor)MyManager.MyIsoUs.UsFrameworkComponents[Counter];
                    return true;
                }
            }
            string MsgUsEditorFind = Locale.Instance["@_NO USEDITOR FOUND"];
            string MsgError = Locale.Instance["@_ERROR"];
            MessageBox.Show(MsgUsEditorFind, MsgError, MessageBoxButton.OK, MessageBoxImage.Error);
            return false;
        }
        // --------------------------------
        // Trova il CommandBar
        // --------------------------------
        private Boolean FindUsCommand() {
            for (int Counter = 0; Counter < MyManager.MyIsoUs.UsFrameworkComponents.Count(); Counter++) {
                Type TypeFw = MyManager.MyIsoUs.UsFrameworkComponents[Counter].GetType();
                if (TypeFw == typeof(UsCommandsBar)) {
                    MyCommandBar = (UsCommandsBar)MyManager.MyIsoUs.UsFrameworkComponents[Counter];
                    return true;
                }
            }
            string MsgUsCmdFind = Locale.Instance["@_NO COMMAND BAR FOUND"];
            string MsgError = Locale.Instance["@_ERROR"];
            MessageBox.Show(MsgUsCmdFind, MsgError, MessageBoxButton.OK, MessageBoxImage.Error);
            return false;
        }

        private void CheckFolder() {
            String MyPath = MyManager.MyIsoUs.GetPathIsoUs + "\\_UsPlugInData\\_UsRunList";
            // CreateDirectory also creates any missing parent folders, so a fresh install gets the
            // whole _UsPlugInData tree.
            if (!Directory.Exists(MyPath)) Directory.CreateDirectory(MyPath);
            _PathListCfg = MyPath + "\\_RunList.cfg";
        }

        private void ShowWindow() {
            // The run check comes first, so no lookups or missing-component errors happen while
            // the CNC is running.
            if (MyManager.MyIsoUs.UsCnCStatusWord.IsStatusRun) {
                string Msg = Locale.Instance["@_CNC IN RUN"];
                string MsgWarning = Locale.Instance["@_WARNING"];
                MessageBox.Show(Msg, MsgWarning, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            // Each lookup stores its component in a field, and the first failure stops the chain.
            if (!FindUsCommand()) return;
            if (!FindUsGcodeEditor()) return;
            if (!FindUsSimulation()) return;
            // The lookups still run when the window is already open, which refreshes the component
            // references before returning.
            if (RunListWin != null) return;
            CheckFolder();
            RunListWin = new UsWindowsRunList(this);
            // The host's Tag is cast to Window, which makes the run list stay above the host and
            // close with it.
            RunListWin.Owner = (Window)MyManager.MyIsoUs.Tag;
            RunListWin.Show();       
        }

        private void Tile_Click(object sender, RoutedEventArgs e) {
            ShowWindow();
        }

        public void Close() {
            // Does nothing if the window was never opened.
            if (RunListWin != null) RunListWin.Close();
        }
        public void Executes() {
            ShowWindow();
        }
    }
}

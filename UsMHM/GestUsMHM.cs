using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;


using UsPlugIn;
using static UsWork.IsoUs;
using StyleProp;
using UsGcodeEditor;

namespace UsMHM
{
    /// <summary>
    /// Plugin che gestisce la generazione delle funzioni M e HM a partire dal codice dell'editor
    /// </summary>
    public class GestUsMHM : IUsPlugIn
    {

        #region "***  Parametri  ***"

            internal UsPlugInManager      MyManager;       // gestore di IUsPlugin
            internal Button               TileButton;      // usato per disattivare la tessera quando il plugin viene caricato   
            /// <summary>
            /// Non-null while the window is open. ShowWindow uses it to allow only one window, and
            /// the window's Closing resets it.
            /// </summary>
            internal UsMHMWindow          MhMWin=null;     // usato per trasferire dati al manager della Window
            internal UsEditor             MyUsGcodeEditor; // gestisce l'editor degli Isono
            #endregion


        public void Load(UsPlugInManager _MyManager, Button Tile, Label MyLabel)
        {
            MyManager = _MyManager;
            TileButton = Tile;
            Tile.Click += Tile_Click;
            Tile.Background = Brushes.Beige;
            MyLabel.Foreground = Brushes.Red;
        }

        /// <summary>
        /// Controlla se il codice è stato caricato e generato
        /// </summary>
        /// <returns></returns>
        private bool CodeLoaded()
        {
            // Zero or negative means nothing has been compiled yet.
            if (MyManager.MyIsoUs.UsCompiler.LastTotalCodeLoaded <= 0)
            {
                string Msg = Locale.Instance["@_NO GCODE LOADED"];
                string Cap = Locale.Instance["@_INFO"];
                MessageBox.Show(Msg, Cap, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Controlla se la CnC è in esecuzione
        /// </summary>
        /// <returns></returns>
        private bool CnNotInRun()
        {
            if (MyManager.MyIsoUs.UsCnCStatusWord.IsStatusRun)
            {
                string Msg = Locale.Instance["@_CNC IN RUN"];
                string Cap = Locale.Instance["@_WARNING"];
                MessageBox.Show(Msg, Cap, MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Controlla se il programma non è in modalità di esecuzione
        /// </summary>
        /// <returns></returns>
        private bool DemoMode()
        {
            // Any mode other than IsoUsModeRun == true counts as demo.
            if (MyManager.MyIsoUs.IsoUsModeRun != true) return true;
            return false;
        }
        /// <summary>
        /// Controlla se la Window può essere aperta
        /// </summary>
        /// <returns></returns>
        private bool NoErrors()
        {
            // The editor is always required. In demo mode the loaded-code and CNC-running checks
            // are skipped. Each failed check has already shown its own message.
            if (FindUsGcodeEditor() == false) return false;
            if (DemoMode() == true) return true;
            if (CodeLoaded() == false) return false;  
            if (CnNotInRun() == false) return false;

            return true;
        }
        /// <summary>
        /// Trova il Gestore dell'editor degli Isono
        /// </summary>
        /// <returns></returns>
        private bool FindUsGcodeEditor()
        {
            // Exact type match; the first UsEditor is kept for the window to read and save G-code.
            for (int i = 0; i < MyManager.MyIsoUs.UsFrameworkComponents.Count; i++)
            {
                System.Type MyType = MyManager.MyIsoUs.UsFrameworkComponents[i].GetType();
                if (MyType == typeof(UsEditor))
                {
                    MyUsGcodeEditor = (UsEditor)MyManager.MyIsoUs.UsFrameworkComponents[i];
                    return true;
                }
            }
            {
                // Reached only when no UsEditor is registered.
                string Msg = Locale.Instance["@_NO COMMAND BAR FOUND"];
                string Cap = Locale.Instance["@_ERROR"];
                MessageBox.Show(Msg, Cap, MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        /// <summary>
        /// Fa apparire la Window
        /// </summary>
        private void ShowWindow()
        {
            if (MhMWin != null) return;
            if (NoErrors() == false) return;

            MhMWin = new UsMHMWindow(this);
            MhMWin.Owner = (Window)MyManager.MyIsoUs.Tag;
            MhMWin.Show();
        }


    private void Tile_Click(object sender, RoutedEventArgs e)
        {
            ShowWindow();
        }


        # region "Members Interface"

        public void Close()
        {
            // Closing the window triggers its Closing handler, which resets MhMWin.
            if (MhMWin != null) MhMWin.Close();

        }


        public void Executes()
        {
            ShowWindow();
        }

        #endregion





    }
}

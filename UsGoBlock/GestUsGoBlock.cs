/*
 * Adds a plug-in tile that, when clicked or run through Executes, opens a single "go block" window
 * owned by the host's main window. Before the window opens, NoErrors runs a chain of checks in a
 * fixed order, and the first failing check shows a localized message box and stops the chain. The
 * fields set here are shared with the window, which gets this object in its constructor. The
 * command bar and G-code editor are found among the host's framework components on each attempt to
 * open the window.
 */
using System;

using UsPlugIn;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace UsGoBlock
{
    public class GestUsGoBlock : IUsPlugIn
    {
        /// <summary>
        /// Holds the open window, and ShowWindow creates a new one only while this is null.
        /// </summary>
        internal UsGoBlockWindow GoBlockWin = null;

        internal UsPlugInManager MyManager;
        internal System.Windows.Controls.Button TileButton;
        internal UsCommands.UsCommandsBar MyCommandBar;
        internal UsGcodeEditor.UsEditor MyUsEditor;

        /// <summary>
        /// Wires the tile's click to ShowWindow and colours the tile and its label, so the window
        /// can only open after Load has stored the manager.
        /// </summary>
        public void Load(UsPlugInManager _MyManager, Button Tile, Label MyLabel)
        {
            MyManager = _MyManager;
            TileButton = Tile;
            Tile.Click += Tile_Click;
            Tile.Background = Brushes.Aquamarine;
            MyLabel.Foreground = Brushes.Red;


        }

        private bool CodeLoaded()
        {
            // A total of zero or less is treated as no G-code loaded.
            if (MyManager.MyIsoUs.UsCompiler.LastTotalCodeLoaded <= 0)
            {
                // NO GCODE LOADED
                string message2 = StyleProp.Locale.Instance["@_NO GCODE LOADED"];
                string caption2 = StyleProp.Locale.Instance["@_INFO"];
                System.Windows.MessageBox.Show(message2, caption2, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return false;
            }
            else return true;
        }

        private bool CnNotInRun()
        {
            if (MyManager.MyIsoUs.UsCnCStatusWord.IsStatusRun) 
            {
                // CNC IN RUN

                //  - display this message box and return false
                string message2 = StyleProp.Locale.Instance["@_CNC IN RUN"];
                string caption2 = StyleProp.Locale.Instance["@_WARNING"];
                System.Windows.MessageBox.Show(message2, caption2, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            else return true;
        }

        private bool DemoMode()
        {
            // Returns true when the host is not in run mode, which lets NoErrors skip the macro
            // and run-state checks.
            if (!MyManager.MyIsoUs.IsoUsModeRun) return true;
            else return false;

        }

        private bool MacroGoBlockConfigured()
        {
            // A negative macro number means no go-block macro is set in the configuration.
            if (MyManager.MyIsoUs.UsConfig.GetNumberMacroGoBlock<0)
            {
                //  - macrodländring är inte konfigurerad
                string message2 = StyleProp.Locale.Instance["@_MACRO GO BLOCK NOT CONFIGURED"];
                string caption2 = StyleProp.Locale.Instance["@_ERROR"];
                System.Windows.MessageBox.Show(message2, caption2, MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
            else return true;

        }

        private bool MacroGoBlockExists()
        {
            // With macro number 12 the file name is "M_12.isx", looked up in the Data_M folder
            // under the host path.
            string filename = "M_" + MyManager.MyIsoUs.UsConfig.GetNumberMacroGoBlock.ToString() + ".isx";

            string mypath =MyManager.MyIsoUs.GetPathIsoUs  + "\\Data_M\\" + filename;

            


            if (!System.IO.File.Exists(mypath))
            {
                // - macrodländring inte hittad
                string message2 = StyleProp.Locale.Instance["@_MACRO FILE GO BLOCK NOT FOUND"];
                message2 = message2 + " : " + filename;
                string caption2 = StyleProp.Locale.Instance["@_ERROR"];
                System.Windows.MessageBox.Show(message2, caption2, MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
            else return true;


        }
        
        /// <summary>
        /// The component lookups come first so MyCommandBar and MyUsEditor are set before the
        /// window is built. In demo mode the check returns after the code-loaded check, so macro
        /// and run checks apply only in run mode.
        /// </summary>
        private bool NoErrors()
        {

            if (!FindUsCommand()) return false ;
            
            
            if (!FindUsGcodeEditor()) return false ;

            if (!CodeLoaded()) return false;

            if (DemoMode()) return true;

        // macrodländring vara konfigurerad i installningen (is)

        if (!MacroGoBlockConfigured()) return false;

        //  macrodländring finnas i data_m-mappen.

        if (!MacroGoBlockExists()) return false  ;



        // cncen in run

          if (!CnNotInRun()) return false ;

            return true;
        }
        private void ShowWindow()
        {

            // Clicking again while the window is open does nothing, so only one window exists per
            // plug-in.
            if (GoBlockWin != null) return;
            if (!NoErrors()) return;
            
            GoBlockWin = new UsGoBlockWindow(this);
            
            
            // Tag must hold a Window; any other non-null type makes this cast throw.
            GoBlockWin.Owner = (Window)(MyManager.MyIsoUs.Tag);

            GoBlockWin.Show();
        }

        private bool FindUsGcodeEditor()
        {

            for (int i = 0; i < MyManager.MyIsoUs.UsFrameworkComponents.Count; i++)
            {
                // Only an exact type match counts, so a subclass of UsEditor would not be found;
                // the first match wins.
                Type objType = MyManager.MyIsoUs.UsFrameworkComponents[i].GetType();
                if (objType == typeof(UsGcodeEditor.UsEditor))
                {

                    MyUsEditor = (UsGcodeEditor.UsEditor)(MyManager.MyIsoUs.UsFrameworkComponents[i]);

                    return true;

                }
            }
            // NO USEDITOR FOUND
            string message2 = StyleProp.Locale.Instance["@_NO USEDITOR FOUND"];
            string caption2 = StyleProp.Locale.Instance["@_ERROR"];
            System.Windows.MessageBox.Show(message2, caption2, MessageBoxButton.OK, MessageBoxImage.Hand);
            return false;

        }
        private bool FindUsCommand()
        {
            for (int i = 0; i < MyManager.MyIsoUs.UsFrameworkComponents.Count; i++)
            {
                // Same exact-type search as FindUsGcodeEditor, but for the command bar.
                Type objType = MyManager.MyIsoUs.UsFrameworkComponents[i].GetType();
                if (objType == typeof(UsCommands.UsCommandsBar))
                {
                    
                    MyCommandBar = (UsCommands.UsCommandsBar)(MyManager.MyIsoUs.UsFrameworkComponents[i]);

                    return true;

                }
            }
            // NO COMMAND BAR FOUND
            string message2 = StyleProp.Locale.Instance["@_NO COMMAND BAR FOUND"];
            string caption2 = StyleProp.Locale.Instance["@_ERROR"];
            System.Windows.MessageBox.Show(message2, caption2, MessageBoxButton.OK, MessageBoxImage.Hand);
            return false;

        }
        private void Tile_Click(object sender, RoutedEventArgs e)
        {
            ShowWindow();
        }



        public void Close()
        {
            // Closes the window only if one was ever opened.
            if (GoBlockWin != null) GoBlockWin.Close();
        }

        /// <summary>
        /// Follows the same checks and single-window rule as a tile click.
        /// </summary>
        public void Executes()
        {

            ShowWindow();

        }
    }
}

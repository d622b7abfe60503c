/*
 * Plug-in entry point that opens at most one show window and fixes where its variables file lives.
 * Load must run first: it keeps the manager, wires the tile click, and sets ShowVarPath and
 * ShowVarFile, whose setters read MyManager and record the values in the shared environment under
 * the CnC index. A tile click and Executes both open the window and differ only in the ByClick
 * flag left for the window.
 */
using System;
using UsPlugIn;
using System.Windows.Controls;
using System.Windows.Media;
using System.IO;
using System.Windows;
using StyleProp;

namespace UsShowVar
{
    public class GestUsShowVar : IUsPlugIn
    {
        #region IUsPlugIn Members

        public void Load(UsPlugInManager _MyManager, Button Tile, Label MyLabel)
        {
            MyManager                   = _MyManager;
            TileButton                  = Tile;
            Tile.Click                  += Tile_Click;
            Tile.Background             = Brushes.LawnGreen;
            MyLabel.Foreground          = Brushes.Black;

            ShowVarPath  = MyManager.MyIsoUs.GetPathIsoUs + "\\_UsPlugInData\\_UsShowVar";
            // The setter appends the CnC index plus one, so with index 0 the file becomes
            // "_UsShowVar.inf_1".
            ShowVarFile  = ShowVarPath + "\\_UsShowVar.inf";

            // Creates the data folder, including any missing parent folders, when it does not
            // exist yet.
            CheckShowVar();

        }

        private void CheckShowVar()
        {
            //Check Path
            if (!Directory.Exists(ShowVarPath))
                Directory.CreateDirectory(ShowVarPath);

        }

        private void ShowWindow()
        {
            // A window that is already open is not created a second time.
            if (ShowWin != null)
                return;

            ShowWin = new UsShowVarWindow(this);
            // The manager's Tag is cast to Window and becomes the owner.
            ShowWin.Owner = (Window)MyManager.MyIsoUs.Tag;
            ShowWin.Show();
        }

        void Tile_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            //Let the window close
            ByClick = true;
            ShowWindow();
        }

        public void Close()
        {
            if (ShowWin != null)
                ShowWin.Close();
        }

        public void Executes()
        {
            //The Windows can't close
            ByClick = false;
            ShowWindow();
        }
        #endregion

        #region internal fields
        internal UsShowVarWindow ShowWin = null;
        internal UsPlugInManager MyManager;
        internal Button TileButton;
        internal bool ByClick;

 
        #endregion

        #region Properties

        public string ShowVarFile
        {
            get
            {
                return _ShowVarFile;
            }

            set
            {
                // The suffix is one-based, while the environment entry is keyed by the zero-based
                // CnC index.
                string Index = (MyManager.MyIsoUs.GetIndexCnC + 1).ToString();

                value = value + "_" + Index;

                _ShowVarFile = value;
                
                UsStyles.Instance.MyUsEnvironment.SetValue("NameShowVarFileInfo_" + Index , value, MyManager.MyIsoUs.GetIndexCnC);
            }
        }

        public string ShowVarPath
        {
            get
            {
                return _ShowVarPath;
            }

            set
            {
                _ShowVarPath = value;
                UsStyles.Instance.MyUsEnvironment.SetValue("PathShowVarFiles", value, MyManager.MyIsoUs.GetIndexCnC);
            }
        }
        #endregion

        #region Internal Property
        private string _ShowVarFile;
        private string _ShowVarPath;
        #endregion




    }
}

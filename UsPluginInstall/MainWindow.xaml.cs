/*
 * Edits the plug-in list stored in UsPlugIn.cfg in the installation folder. The constructor loads
 * the file into MyPlugInList, shows the list in the grid and then runs the password test. The
 * resulting level event makes the grid editable and the save button active only at level 2 or
 * higher. Saving commits any pending grid edit and then rewrites the UserCnc_0 section from the
 * list. The store window shares the same list.
 */
using System;
using System.IO;
using System.Windows;
using System.Xml;

namespace UsPluginInstall
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Registry value read by PathIsoUs, under the current user's hive.
        /// </summary>
        private string KeyName = "HKEY_CURRENT_USER\\Software\\Velrazo\\ISONS\\InstallPathUs";
        internal UsPlugInList MyPlugInList = new UsPlugInList();
        UsPassWord MyPassWord;

        public MainWindow()
        {
            InitializeComponent();
            MyPassWord = new UsPassWord(this);
            // Subscribed before TestInitPassWord runs at the end of the constructor, so the
            // starting level already sets the grid and save button.
            MyPassWord.UsPassWordChanged += MyPassWord_UsPassWordChanged;
            LoadPlugIn();
            GridPlugIn.ItemsSource = MyPlugInList.PlugIn;
            MyPassWord.TestInitPassWord();
        }

        // Install folder written by IsoUs (SetIsoUsCnC), else the folder of this exe (the same bin)
        private string PathIsoUs
        {
            // Registry.GetValue yields null when the key or value is missing, and the folder of
            // this executable is then used instead. Its trailing backslash is trimmed so that
            // PathCfg adds exactly one separator.
            get { return (string)Microsoft.Win32.Registry.GetValue(KeyName, "ISONS", null) ?? AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\'); }
        }

        private string PathCfg
        {
            get { return PathIsoUs + "\\UsPlugIn.cfg"; }
        }

        // Level 2 (installer) may change and save the plug-in list
        void MyPassWord_UsPassWordChanged(object sender, UsPassWordArgs e)
        {
            // Level 1, for example, leaves the grid read-only and saving disabled; level 2 allows
            // both.
            GridPlugIn.IsReadOnly = e.PassWordLevelSet < 2;
            BtnSave.IsEnabled = e.PassWordLevelSet >= 2;
        }

        #region UsPlugIn.cfg
        // <UsPlugIn><UserCnc_0><Set Name Path NameSpace Autorun Button Enable Image Title ToolBar [Version Document]/>
        private void LoadPlugIn()
        {
            // If the file or the UserCnc_0 node is missing, the list stays empty.
            if (!File.Exists(PathCfg)) return;
            XmlDocument _Doc = new XmlDocument();
            _Doc.Load(PathCfg);
            XmlNode _Cnc = _Doc.SelectSingleNode("/UsPlugIn/UserCnc_0");
            if (_Cnc == null) return;
            foreach (XmlElement _Set in _Cnc.SelectNodes("Set"))
            {
                UsDefPlugIn _PlugIn = new UsDefPlugIn();
                // GetAttribute returns an empty string for a missing attribute, so absent text
                // fields become "".
                _PlugIn.Name = _Set.GetAttribute("Name");
                _PlugIn.Path = _Set.GetAttribute("Path");
                _PlugIn.NameSpace = _Set.GetAttribute("NameSpace");
                _PlugIn.Image = _Set.GetAttribute("Image");
                _PlugIn.Title = _Set.GetAttribute("Title");
                _PlugIn.Version = _Set.GetAttribute("Version");
                _PlugIn.Document = _Set.GetAttribute("Document");
                _PlugIn.Autorun = _GetBool(_Set, "Autorun");
                _PlugIn.Button = _GetBool(_Set, "Button");
                _PlugIn.Enable = _GetBool(_Set, "Enable");
                // ToolBar keeps its default when the attribute is absent; a present but
                // non-numeric value makes int.Parse throw.
                if (_Set.HasAttribute("ToolBar")) _PlugIn.ToolBar = int.Parse(_Set.GetAttribute("ToolBar"));
                MyPlugInList.PlugIn.Add(_PlugIn);
            }
        }

        private bool _GetBool(XmlElement _Set, string _Name)
        {
            bool _Value;
            // Returns true only when the attribute parses as a boolean and is true; missing or
            // unparsable text gives false. The True and False strings written by SavePlugIn read
            // back correctly.
            return bool.TryParse(_Set.GetAttribute(_Name), out _Value) && _Value;
        }

        private void SavePlugIn()
        {
            XmlDocument _Doc = new XmlDocument();
            // An existing file is loaded first, so nodes outside UserCnc_0 are kept and only that
            // node's content is rebuilt.
            if (File.Exists(PathCfg)) _Doc.Load(PathCfg);
            else _Doc.AppendChild(_Doc.CreateElement("UsPlugIn"));
            XmlNode _Root = _Doc.SelectSingleNode("/UsPlugIn");
            XmlNode _Cnc = _Root.SelectSingleNode("UserCnc_0") ?? _Root.AppendChild(_Doc.CreateElement("UserCnc_0"));
            // RemoveAll clears the old Set children and any attributes of UserCnc_0 before the
            // list is written again.
            _Cnc.RemoveAll();
            foreach (UsDefPlugIn _PlugIn in MyPlugInList.PlugIn)
            {
                XmlElement _Set = _Doc.CreateElement("Set");
                _Set.SetAttribute("Name", _PlugIn.Name);
                _Set.SetAttribute("Path", _PlugIn.Path);
                _Set.SetAttribute("NameSpace", _PlugIn.NameSpace);
                _Set.SetAttribute("Autorun", _PlugIn.Autorun.ToString());
                _Set.SetAttribute("Button", _PlugIn.Button.ToString());
                _Set.SetAttribute("Enable", _PlugIn.Enable.ToString());
                _Set.SetAttribute("Image", _PlugIn.Image ?? "");
                _Set.SetAttribute("Title", _PlugIn.Title ?? "");
                _Set.SetAttribute("ToolBar", _PlugIn.ToolBar.ToString());
                // Version and Document are written only when they are non-empty; LoadPlugIn reads
                // them as empty strings when they are absent.
                if (!string.IsNullOrEmpty(_PlugIn.Version)) _Set.SetAttribute("Version", _PlugIn.Version);
                if (!string.IsNullOrEmpty(_PlugIn.Document)) _Set.SetAttribute("Document", _PlugIn.Document);
                _Cnc.AppendChild(_Set);
            }
            _Doc.Save(PathCfg);
        }
        #endregion

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            // Commits the row being edited, so its values are in MyPlugInList before the file is
            // written.
            GridPlugIn.CommitEdit(System.Windows.Controls.DataGridEditingUnit.Row, true);
            SavePlugIn();
            MessageBox.Show("UsPlugIn.cfg Saved...", "IsoUs Info", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        private void BtnStore_Click(object sender, RoutedEventArgs e)
        {
            // Shown modally, so this window waits until the store window closes.
            new StoreDownLoad(this).ShowDialog();
        }
    }
}

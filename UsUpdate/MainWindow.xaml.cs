/*
 * Installs staged updates for the IsoUs program, then restarts it. Once the window has rendered,
 * it finds the install folder in the registry and waits for any running IsoUs to exit. It then
 * reads the update list from the staging folder and copies each file into place, merging extra
 * languages into the language file. Next it starts each listed setup and waits for those processes
 * to end. Finally it deletes the staging folder and relaunches IsoUs. All of this runs on the UI
 * thread, and the sleeps block it.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace UsUpdate {

    /// <summary>
    /// One entry of the update list: the staged file name, the path to copy it to, and a setup file
    /// to run, where an empty value means none.
    /// </summary>
    public class UpdFiles {

        public UpdFiles() { }

        public string Name { get; set; }
        public string Path { get; set; }
        public string Setup { get; set; }

    }

    public partial class MainWindow : Window {

        /// <summary>
        /// Set by the constructor when no install path is found; it makes the rendered handler skip
        /// all update work and just close.
        /// </summary>
        private bool _NotInstalled = false;
        private string KeyName = "HKEY_CURRENT_USER\\Software\\Velrazo\\ISONS\\InstallPathUs";
        private List<UpdFiles> _MyFiles = new List<UpdFiles>();
        /// <summary>
        /// Processes started by _GoProcess; _WaitAllProcess removes entries as they exit.
        /// </summary>
        private List<System.Diagnostics.Process> _SetupProcess = new List<System.Diagnostics.Process>();

        public MainWindow () {
            InitializeComponent();
            // Registry.GetValue returns null when the key itself is missing, so that case lands
            // here. When only the value is missing, the current directory is used instead.
            if (PathIsoUs == null || PathIsoUs == "") {
                MessageBox.Show("IsoNs Not Installed..","ERROR!!",MessageBoxButton.OK,MessageBoxImage.Asterisk); 
                _NotInstalled = true;
            }
        }

        private string PathIsoUs {
            get { return (string)Microsoft.Win32.Registry.GetValue(KeyName, "ISONS",Environment.CurrentDirectory); }
        }

        private string PathFile {
            get { return PathIsoUs + "\\_UsUpdateTemp"; }
        }

        private int Nfiles { get; set; }

        /// <summary>
        /// The update steps must run in this order. Setups are started from the staging folder, and
        /// it is deleted only after every started process has exited.
        /// </summary>
        private void MyWindow_ContentRendered (object sender, EventArgs e) {
            if (!_NotInstalled) {
                if (WaitIsoUs()) {
                    GetUpdates();
                    CopyUpdates();
                    RunSetups();
                    if (_SetupProcess.Count > 0) _WaitAllProcess();
                    RemoveTempFolder();
                    MessageBox.Show("Updates Installed...","IsoUs Info",MessageBoxButton.OK,MessageBoxImage.Asterisk);
                    _GoProcess(PathIsoUs + "\\IsoUs.exe");
                }
            }
            // The window closes on every path, including when nothing is installed or IsoUs did
            // not exit.
            Close();
        }

        private void RemoveTempFolder () {
            if (System.IO.Directory.Exists(PathFile)) System.IO.Directory.Delete(PathFile,true);
        }

        private bool CheckIsoUs () {
            System.Diagnostics.Process [] _List = System.Diagnostics.Process.GetProcesses();
            // Matches by process name only, so any process with that name counts as IsoUs.
            for (int _p = 0; _p < _List.Length; _p++) { if (_List[_p].ProcessName == "IsoUs") return true; }
            return false;
        }

        /// <summary>
        /// Checks at most 10 times, sleeping 500 ms after each miss, so it gives up after about 5
        /// seconds with a warning.
        /// </summary>
        private bool WaitIsoUs () {
            int _cnt = 0;
            while (true) {
                if (!CheckIsoUs()) return true;
                System.Threading.Thread.Sleep(500); _cnt += 1;
                if (_cnt == 10) {
                    MessageBox.Show("IsoUs Is not closed...","ISOUS",MessageBoxButton.OK,MessageBoxImage.Hand);
                    return false;
                }
            }
        }

        /// <summary>
        /// Cycles through the list one entry per 500 ms sleep, dropping entries that have exited
        /// and wrapping the index back to 0. It returns once the list is empty. The caller must
        /// make sure the list is not empty on entry, or indexing fails.
        /// </summary>
        private void _WaitAllProcess () {
            int _p = 0;
            while(true) {
                if (!CheckProcess(_SetupProcess[_p])) _SetupProcess.RemoveAt(_p);
                System.Threading.Thread.Sleep(500);
                if (_SetupProcess.Count == 0) return;
                _p += 1;
                if (_p >= _SetupProcess.Count) _p = 0;
            }
        }

        internal bool CheckProcess (System.Diagnostics.Process _Proc) {
            System.Diagnostics.Process [] _List = System.Diagnostics.Process.GetProcesses();
            // Both Id and name must match, so a reused Id now held by a different program is not
            // taken as the original process.
            for (int _p = 0; _p < _List.Length; _p++) { if (_List[_p].Id == _Proc.Id && _List[_p].ProcessName == _Proc.ProcessName) return true; }
            return false;
        }

        private void RunSetups () {
            for (int _P = 0; _P < _MyFiles.Count; _P++) {
                // Setups are started one after another without waiting, so they can run at the
                // same time.
                if (_MyFiles[_P].Setup != "") _GoProcess(PathFile + "\\" + _MyFiles[_P].Setup);
            }
        }

        private void _GoProcess (string _Path) {
            System.Diagnostics.Process _MyProcess;
            try {
                // Process.Start can return null as well as throw. Both cases lead to the error box
                // below, and the process is not tracked.
                _MyProcess = System.Diagnostics.Process.Start(_Path);
                System.Threading.Thread.Sleep(500);
            }
            catch { _MyProcess = null; }
            if (_MyProcess == null) {
                MessageBox.Show("The Process : " + _Path + "\nCan not be Executed..","ISOUS ERROR",MessageBoxButton.OK,MessageBoxImage.Hand);
            }
            else _SetupProcess.Add(_MyProcess);
        }

        private void CopyUpdates () {
            for (int _P = 0; _P < _MyFiles.Count; _P++) {
                if (_MyFiles[_P].Name == "UsUpdate.exe") continue;
                // The staged language file is merged before the copy below, so the merged version
                // is the one installed.
                if (_MyFiles[_P].Name == "UsLanguages.lang") BuildLanguage();
                try {
                    string _Dir = System.IO.Path.GetDirectoryName(_MyFiles[_P].Path);
                    // A bare file name gives an empty directory, and then the copy target is
                    // relative to the current directory.
                    if (_Dir != "") { if (!System.IO.Directory.Exists(_Dir)) System.IO.Directory.CreateDirectory(_Dir); }
                }
                catch { }
                string _PathFrom = PathFile + "\\" + _MyFiles[_P].Name;
                // Sits outside any try, so a failed copy throws out of the update run.
                System.IO.File.Copy(_PathFrom,_MyFiles[_P].Path,true);
            }
        }

        private void BuildLanguage () {
            try { 
                System.Xml.XmlDocument _Doc = new System.Xml.XmlDocument();
                _Doc.XmlResolver = null;
                _Doc.Load(PathIsoUs + "\\Languages\\UsLanguages.lang");
                System.Xml.XmlNode _Root = _Doc.SelectSingleNode("Definitions");
                System.Xml.XmlNode _Langs = _Root.SelectSingleNode("Languages");
                System.Xml.XmlNodeList _List = _Langs.SelectNodes("Language");
                for (int _i = 0; _i < _List.Count; _i++) {
                    // Languages with an IsDefault attribute are skipped, and so are ita and eng.
                    // Only the other languages are carried over.
                    if (_List [_i].Attributes ["IsDefault"] != null) continue;
                    string _Lang = _List [_i].Attributes.GetNamedItem("Id").Value.ToString();
                    if (_Lang != "ita" && _Lang != "eng") AddLang(_Lang,_Root);
                }
            }
            catch { }
        }

        /// <summary>
        /// Reloads and saves the staged file on each call, so several languages add up across
        /// calls. Any error drops the rest of that one language silently.
        /// </summary>
        private void AddLang (string _Lang,System.Xml.XmlNode _AllLocal) {
            try { 
                string _Path = PathFile + "\\UsLanguages.lang";
                System.Xml.XmlDocument _Doc = new System.Xml.XmlDocument();
                _Doc.XmlResolver = null;
                _Doc.Load(_Path);
                System.Xml.XmlNode _Root = _Doc.SelectSingleNode("Definitions");
                System.Xml.XmlNode _ALLang = _Root.SelectSingleNode("Languages");
                System.Xml.XmlElement _MyEl = _Doc.CreateElement("Language");
                _MyEl.SetAttribute("Id",_Lang);
                _MyEl.SetAttribute("Image","");
                _ALLang.AppendChild(_MyEl);

                System.Xml.XmlNode _RootLoc = _AllLocal.SelectSingleNode("Strings");
                System.Xml.XmlNodeList _ListLoc = _RootLoc.SelectNodes("String");
                System.Xml.XmlNode _RootAll = _Root.SelectSingleNode("Strings");
                System.Xml.XmlNodeList _ListAll = _RootAll.SelectNodes("String");
                for (int _i = 0; _i < _ListLoc.Count; _i++) {
                    System.Xml.XmlNode _lang = _ListLoc [_i].SelectSingleNode(_Lang);
                    if (_lang == null) continue;
                    string _Str = _ListLoc [_i].Attributes.GetNamedItem("Text").Value.ToString();
                    for (int _o = 0; _o < _ListAll.Count; _o++) {
                        string _Test = _ListAll [_o].Attributes.GetNamedItem("Text").Value.ToString();
                        // Strings are paired by their Text attribute. A translation is added only
                        // to the first staged string with the same Text, and strings with no match
                        // are dropped.
                        if (_Test == _Str) {
                            System.Xml.XmlElement _MyStr = _Doc.CreateElement(_Lang);
                            _MyStr.InnerText = _lang.InnerText;
                            _ListAll[_o].AppendChild(_MyStr);
                            break;
                        }
                    }
                }
                _Doc.Save(_Path);
            }
            catch { }
        }

        private void GetUpdates () {
            if (!System.IO.Directory.Exists(PathFile)) return;
            try {
                System.Xml.XmlDocument _Doc = new System.Xml.XmlDocument();
                _Doc.XmlResolver = null;
                _Doc.Load (PathFile + "\\UsNewRevison.cfg");
                System.Xml.XmlNode _Root = _Doc.SelectSingleNode("UsNewVersions");
                System.Xml.XmlNodeList _Files = _Root.SelectNodes("Set");
                // A Set missing any attribute throws, and the catch below keeps the entries read
                // so far.
                Nfiles = _Files.Count;
                for (int _F = 0; _F < _Files.Count; _F++) {
                    UpdFiles _File = new UpdFiles();
                    _File.Name = _Files [_F].Attributes.GetNamedItem ("Name").Value.ToString();
                    _File.Path = _Files [_F].Attributes.GetNamedItem ("Path").Value.ToString();
                    _File.Setup = _Files [_F].Attributes.GetNamedItem ("Setup").Value.ToString();
                    _MyFiles.Add(_File);
                }
            }
            catch { }
        }
    }
}

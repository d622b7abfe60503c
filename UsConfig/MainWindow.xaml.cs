/*
 * Loads, edits and writes the IsoUs.cfg configuration, whose folder comes from a registry value
 * with the current directory as fallback. One editor object per area keeps per-cnc data.
 * MainWindow drives all editors in a fixed sequence for new, open, import, add, remove and show,
 * always acting on the cnc chosen by CncSelect. Saving rebuilds the XML: each editor writes its
 * part into a fresh UserCnc_N element, some sections are copied from the file read before, and the
 * old document is restored if any editor refuses. An old isons.cfg can be imported as blocks of
 * text lines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Xml;
using Microsoft.Win32;
using StyleProp;

namespace UsConfig
{
    //Configuratore: legge, modifica e scrive <InstallPathUs>\IsoUs.cfg (UsConfiguration/UserCnc_N)
    public partial class MainWindow : Window
    {
        #region fields
        private const string KeyNameUs = @"HKEY_CURRENT_USER\Software\Velrazo\ISONS\InstallPathUs";
        private const string KeyNameIsoNs = @"HKEY_CURRENT_USER\Software\Velrazo\ISONS\InstallPath";
        private const string NomeConfig = "IsoUs.cfg";

        /// <summary>
        /// Kept equal to the count of _OrigCnc and of each editor's per-cnc lists by new, open,
        /// import, add and remove.
        /// </summary>
        internal int NumberOfCnc;
        /// <summary>
        /// Index of the cnc shown in the editors, from 0 to NumberOfCnc - 1.
        /// </summary>
        internal int CncSelect;
        /// <summary>
        /// Null after _NewCfg or _ImportCfg until a save builds it. _SaveCfg then writes Revision
        /// 1.0.0 and copies no sections.
        /// </summary>
        internal XmlDocument _XmlUsCfg;                 //Configurazione caricata (e poi scritta)
        /// <summary>
        /// Filled by _ImportCfg, one entry per [USER_CN n] header, before the editors' _ImportData
        /// calls read it.
        /// </summary>
        internal List<IsoNsCfg> _MyIsoNsCfg;            //Vecchia configurazione isons.cfg da importare

        /// <summary>
        /// Loads every theme file when the window is created, independently of the UsStyles cache.
        /// </summary>
        internal PanelStyle MyPanelStyle = new PanelStyle();
        internal CmdObj MyCmdObj = new CmdObj();
        internal Utility MyUtility = new Utility();
        internal List<CncType> MyCncTypes;              //Tipi cnc da UsDefault.xml (li carica UsParMac)
        /// <summary>
        /// Non-null while a ComboWin is open; ComboWin sets it back to null when it closes.
        /// </summary>
        internal ComboWin MyComboWin;
        /// <summary>
        /// Non-null while an EnumManager is open; EnumManager clears it when it closes.
        /// </summary>
        internal EnumManager MyEnumManager;

        internal UsParMac MyParMac;
        internal UsAxesDef MyAxesDef;
        private UsGeneral MyGeneral;
        private UsCpuComm MyCpuComm;
        private UsCompilerOpt MyCompilerOpt;
        private UsTabPar MyTabPar;
        private UsCfgDefine MyCfgDefine;
        private UsCnAlarms MyCnAlarms;
        private UsUserAlarms MyUserAlarms;
        private UsPauseCode MyPauseCode;
        private UsDigitalIO MyDigitalIO;
        private UsPassWord MyPassWord;

        private string _PathCfg;
        /// <summary>
        /// Maps each current cnc index to its old UserCnc number. For example, after removing cnc 1
        /// of 3 it is [0, 2], so saving writes UserCnc_1 with kept sections copied from the old
        /// UserCnc_2.
        /// </summary>
        private List<int> _OrigCnc = new List<int>();   //UserCnc_N del file letto per ogni cnc (-1 nuovo)
        /// <summary>
        /// True while the cnc combo is being refilled, so its SelectionChanged handler does
        /// nothing.
        /// </summary>
        private bool _InitCnc;
        private List<AutomaticSetBinding> MyObjBind = new List<AutomaticSetBinding>();

        //Sezioni di UserCnc_N; quelle che UsConfig non modifica si ricopiano dal file letto
        private static readonly string[] _GeneralSections = { "LinkData", "CncData", "AxesData", "GeneralData", "EventsData" };
        /// <summary>
        /// Every UserCnc_N element receives these sections in this order, empty unless kept or
        /// filled by an editor.
        /// </summary>
        private static readonly string[] _CncSections = { "AxesMachineParameters", "AxesTabParameters", "SystemDefine", "ToolTable", "HeadTable", "CodePause", "InternalAlarms", "DefineAlarms", "CnAlarms", "DefMacro", "DigitalInputs", "DigitalOutputs" };
        /// <summary>
        /// Copied whole from the old file when the cnc already existed there; otherwise written
        /// empty.
        /// </summary>
        private static readonly string[] _KeptSections = { "ToolTable", "HeadTable", "InternalAlarms", "DefMacro" };
        #endregion

        #region constructor
        /// <summary>
        /// Styles are bound before the editors are built. All editors must exist before _OpenCfg or
        /// _NewCfg, since both call every one of them.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            // Registry.GetValue returns the default when the value name is missing and null when
            // the key is missing, so both cases fall back to the current directory.
            _PathCfg = ((string)Registry.GetValue(KeyNameUs, "ISONS", Environment.CurrentDirectory) ?? Environment.CurrentDirectory) + "\\" + NomeConfig;
            SetBinding();
            SetAllStyleBinding(MyObjBind);
            InitStyle();
            //UsParMac per primo: carica da UsDefault.xml anche i tipi cnc usati da UsCpuComm
            MyParMac = new UsParMac(this);
            MyAxesDef = new UsAxesDef(this);
            MyGeneral = new UsGeneral(this);
            MyCpuComm = new UsCpuComm(this);
            MyCompilerOpt = new UsCompilerOpt(this);
            MyTabPar = new UsTabPar(this);
            MyCfgDefine = new UsCfgDefine(this);
            MyCnAlarms = new UsCnAlarms(this);
            MyUserAlarms = new UsUserAlarms(this);
            MyPauseCode = new UsPauseCode(this);
            MyDigitalIO = new UsDigitalIO(this);
            MyPassWord = new UsPassWord(this);
            // The handler is attached before TestInitPassWord, so the initial password level
            // already enables or disables the tabs.
            MyPassWord.UsPassWordChanged += MyPassWord_UsPassWordChanged;
            MyPassWord.TestInitPassWord();
            if (File.Exists(_PathCfg)) _OpenCfg(); else _NewCfg();
        }
        #endregion

        #region style
        private void SetBinding()
        {
            GetAllBinding ClassGetAllBinding = new GetAllBinding(MyGrid, MyObjBind);
        }
        /// <summary>
        /// Only Source is set here; elements get their Style from MyCmdObj without a DataContext.
        /// </summary>
        private void SetAllStyleBinding(List<AutomaticSetBinding> MyList)
        {
            Binding _Binding;
            for (int i = 0; i < MyList.Count; i++)
            {
                _Binding = new Binding(MyList[i].BindingName);
                _Binding.Source = MyCmdObj;
                var _Obj = MyList[i].GetObjType as FrameworkElement;
                _Obj.SetBinding(FrameworkElement.StyleProperty, _Binding);
            }
        }
        private void InitStyle()
        {
            // Uses the same default theme name as the axes panel. The PanelStyle indexer throws
            // when that name is not a loaded file.
            string NameStyle = UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", 0);
            MyCmdObj.UsGridStyle = (Style)MyPanelStyle[NameStyle]["MainGridStyle"];
            MyCmdObj.UsButtonCommandsStyle = (Style)MyPanelStyle[NameStyle]["ButtonCommandsStyle"];
        }
        #endregion

        #region methods used by the editors
        //Valore di UsConfiguration/UserCnc_n/GeneralParameters/Section@Key ("" se non c'e')
        internal string GetUsParGeneral(string _Section, string _Key, int _CncNumber)
        {
            // Builds the path from the cnc number, e.g.
            // "UsConfiguration/UserCnc_2/GeneralParameters/CncData", and returns "" when the
            // section or the attribute is missing.
            XmlNode _Node = _XmlUsCfg.SelectSingleNode("UsConfiguration/UserCnc_" + _CncNumber.ToString() + "/GeneralParameters/" + _Section);
            if (_Node == null) return "";
            XmlNode _Attribute = _Node.Attributes.GetNamedItem(_Key);
            if (_Attribute == null) return "";
            return _Attribute.Value;
        }

        internal void CreateAttribute(string _Name, string _Value, XmlNode _Parent)
        {
            // The attribute is created by _XmlUsCfg, so _Parent must belong to that same document
            // for Append to accept it.
            XmlAttribute _Attribute = _XmlUsCfg.CreateAttribute(_Name);
            _Attribute.Value = _Value;
            _Parent.Attributes.Append(_Attribute);
        }

        //Riga "KEY,val1,val2..." della vecchia configurazione divisa per virgole
        internal string[] _GetSplit(List<string> _Rows, string _Key)
        {
            // The first row whose first field equals the key wins. For example, key "AXES" on row
            // "AXES,3,X,Y" gives ["AXES","3","X","Y"]; a missing key gives a one-element array.
            for (int i = 0; i < _Rows.Count; i++)
            {
                string[] _Split = _Rows[i].Split(',');
                if (_Split[0] == _Key) return _Split;
            }
            return new string[] { _Key };
        }

        //Nodi figli nella lingua scelta (chiave d'ambiente "Language"), se mancano in inglese
        internal XmlNodeList GetLanguage(XmlNode _Node)
        {
            string Lang = UsStyles.Instance.MyUsEnvironment.GetValue("Language", "eng", 0);
            // The language code is lowercased to match element names, e.g. "ITA" selects "ita"
            // children. With none, it falls back to "eng".
            XmlNodeList MyNodes = _Node.SelectNodes(Lang.ToLower());
            if (MyNodes.Count == 0) MyNodes = _Node.SelectNodes("eng");
            return MyNodes;
        }

        //Senza i file di default il configuratore non puo' lavorare
        internal void _FileNotFound(string _Path)
        {
            MessageBox.Show(Locale.Instance["@_FILE NOT FOUND"] + "\n" + _Path, Locale.Instance["@_ERROR"], MessageBoxButton.OK, MessageBoxImage.Error);
            // Ends the process with exit code 1.
            Environment.Exit(1);
        }
        #endregion

        #region config file
        private void _NewCfg()
        {
            _XmlUsCfg = null;
            // A new configuration has one cnc marked -1, so a save copies nothing from any old
            // file.
            NumberOfCnc = 1;
            CncSelect = 0;
            _OrigCnc = new List<int>() { -1 };
            MyGeneral.NewConfig();
            MyCpuComm.NewConfig();
            MyCompilerOpt.NewConfig();
            MyAxesDef.NewConfig();
            MyParMac.NewConfig();
            MyTabPar.NewConfig();
            MyCfgDefine.NewConfig();
            MyCnAlarms.NewConfig();
            MyUserAlarms.NewConfig();
            MyPauseCode.NewConfig();
            MyDigitalIO.NewConfig();
            _RefreshComboCnc();
        }

        private void _OpenCfg()
        {
            _XmlUsCfg = new XmlDocument();
            // XmlDocument.Load throws on a malformed file; callers only check that the file
            // exists.
            _XmlUsCfg.Load(_PathCfg);
            XmlNode _Root = _XmlUsCfg.SelectSingleNode("UsConfiguration");
            NumberOfCnc = 0;
            while (_Root.SelectSingleNode("UserCnc_" + NumberOfCnc.ToString()) != null) NumberOfCnc++;
            _OrigCnc = new List<int>();
            for (int i = 0; i < NumberOfCnc; i++) _OrigCnc.Add(i);
            CncSelect = 0;
            MyGeneral.LoadData();
            MyCpuComm.LoadData();
            MyCompilerOpt.LoadData();
            MyAxesDef.LoadData();
            MyParMac.LoadData();        //usa il numero assi di MyAxesDef
            MyTabPar.LoadData();
            MyCfgDefine.LoadData();
            MyCnAlarms.LoadData();
            MyUserAlarms.LoadData();
            MyPauseCode.LoadData();
            MyDigitalIO.LoadData();
            _RefreshComboCnc();
        }

        //Vecchia configurazione: [USER_CN n], righe generali fino a #PARMAC, poi i blocchi #XXX ... #ENDXXX
        private void _ImportCfg(string _Path)
        {
            // Works on trimmed lines. A "[USER_CN " header starts a new cnc that collects general
            // lines, and lines before the first header are ignored. Each marker switches the
            // target block, and any other "#" line or END_SYSTEMDEFINE closes it. For example,
            // "#PARMAC", "P1,..." and "#ENDPARMAC" put P1 into _MachineParameters.
            _MyIsoNsCfg = new List<IsoNsCfg>();
            IsoNsCfg _Cnc = null;
            List<string> _Block = null;
            foreach (string _Row in File.ReadAllLines(_Path))
            {
                string _Line = _Row.Trim();
                if (_Line.StartsWith("[USER_CN "))
                {
                    _Cnc = new IsoNsCfg();
                    _MyIsoNsCfg.Add(_Cnc);
                    _Block = _Cnc._GeneralParameters;
                    continue;
                }
                if (_Cnc == null || _Line == "") continue;
                switch (_Line)
                {
                    case "#PARMAC": _Block = _Cnc._MachineParameters; continue;
                    case "SYSTEMDEFINE": _Block = _Cnc._SystemDefine; continue;
                    case "#CODEPAUSE": _Block = _Cnc._CodePause; continue;
                    case "#DEFINE_ALLARM": _Block = _Cnc._DefineAlarms; continue;
                    case "#CN_ALLARM": _Block = _Cnc._CnAlarms; continue;
                    case "#DEF_INPUT": _Block = _Cnc._DefInputs; continue;
                    case "#DEF_OUTPUT": _Block = _Cnc._DefOutputs; continue;
                }
                if (_Line.StartsWith("#") || _Line == "END_SYSTEMDEFINE") { _Block = null; continue; }
                if (_Block != null) _Block.Add(_Line);
            }
            // A file without any USER_CN header leaves the current configuration untouched.
            if (_MyIsoNsCfg.Count == 0) return;
            _XmlUsCfg = null;
            NumberOfCnc = _MyIsoNsCfg.Count;
            CncSelect = 0;
            _OrigCnc = new List<int>();
            // All imported cncs are marked -1, so the next save keeps no sections from the file
            // that was open before.
            for (int i = 0; i < NumberOfCnc; i++) _OrigCnc.Add(-1);
            MyGeneral._ImportData();
            MyCpuComm._ImportData();
            MyCompilerOpt._ImportData();
            MyAxesDef._ImportData();
            MyParMac._ImportData();     //usa il numero assi di MyAxesDef
            MyTabPar.ImportData();
            MyCfgDefine._ImportData();
            MyCnAlarms._ImportData();
            MyUserAlarms._ImportData();
            MyPauseCode._ImportData();
            MyDigitalIO._ImportData();
            _RefreshComboCnc();
        }

        private bool _SaveCfg()
        {
            //Parametri con lo stesso indirizzo cnc: si sceglie quali togliere, altrimenti non si salva
            for (int Cnc = 0; Cnc < NumberOfCnc; Cnc++)
            {
                // Each cnc is checked for duplicate cnc addresses before anything is written.
                List<DuplicatePar> _Duplicate = _GetDuplicate(Cnc);
                if (_Duplicate.Count == 0) continue;
                DuplicateWindow _MyDuplicate = new DuplicateWindow(this, _Duplicate, Cnc);
                _MyDuplicate.Owner = this;
                _MyDuplicate.ShowData();
                // Cancelling the dialog returns before _XmlUsCfg or the file is touched.
                if (_MyDuplicate.ShowDialog() != true) return false;
                // Stepping back repeats the check on the same cnc until no duplicates remain or
                // the user cancels.
                Cnc--;      //ricontrolla lo stesso cnc
            }

            // The old document is kept to copy its Revision and kept sections, and to be restored
            // if an editor fails.
            XmlDocument _OldCfg = _XmlUsCfg;
            _XmlUsCfg = new XmlDocument();
            _XmlUsCfg.AppendChild(_XmlUsCfg.CreateXmlDeclaration("1.0", "utf-8", null));
            XmlElement _Root = _XmlUsCfg.CreateElement("UsConfiguration");
            _XmlUsCfg.AppendChild(_Root);
            XmlNode _OldRevision = _OldCfg == null ? null : _OldCfg.SelectSingleNode("UsConfiguration/Revision");
            XmlElement _Revision = _XmlUsCfg.CreateElement("Revision");
            // Copies the old Revision value, or writes "1.0.0" when there was no old document or
            // no Revision node.
            CreateAttribute("Value", _OldRevision == null ? "1.0.0" : _OldRevision.Attributes.GetNamedItem("Value").Value, _Revision);
            _Root.AppendChild(_Revision);

            for (int Cnc = 0; Cnc < NumberOfCnc; Cnc++)
            {
                // Uses _OrigCnc to find this cnc's element in the old file; new cncs (-1) or a
                // missing old document give null.
                XmlNode _OldCnc = (_OldCfg == null || _OrigCnc[Cnc] < 0) ? null : _OldCfg.SelectSingleNode("UsConfiguration/UserCnc_" + _OrigCnc[Cnc].ToString());
                XmlElement _UserCnc = _XmlUsCfg.CreateElement("UserCnc_" + Cnc.ToString());
                _Root.AppendChild(_UserCnc);
                XmlElement _GeneralParameters = _XmlUsCfg.CreateElement("GeneralParameters");
                _UserCnc.AppendChild(_GeneralParameters);
                foreach (string _Section in _GeneralSections) _GeneralParameters.AppendChild(_XmlUsCfg.CreateElement(_Section));
                foreach (string _Section in _CncSections)
                {
                    XmlNode _OldSection = _OldCnc == null ? null : _OldCnc.SelectSingleNode(_Section);
                    // Kept sections are deep-copied with ImportNode, since a node from another
                    // document cannot be appended directly.
                    if (_OldSection != null && Array.IndexOf(_KeptSections, _Section) >= 0)
                        _UserCnc.AppendChild(_XmlUsCfg.ImportNode(_OldSection, true));
                    else
                        _UserCnc.AppendChild(_XmlUsCfg.CreateElement(_Section));
                }
                // The || chain stops at the first editor returning false, so later editors are not
                // called. The half-built document is dropped by restoring the old one.
                if (!MyGeneral.GetCfg(Cnc, _UserCnc) || !MyCpuComm.GetCfg(Cnc, _UserCnc) || !MyCompilerOpt.GetCfg(Cnc, _UserCnc) ||
                    !MyAxesDef.GetCfg(Cnc, _UserCnc) || !MyParMac.GetCfg(Cnc, _UserCnc) || !MyTabPar.GetCfg(Cnc, _UserCnc) ||
                    !MyCfgDefine.GetCfg(Cnc, _UserCnc) || !MyCnAlarms.GetCfg(Cnc, _UserCnc) || !MyUserAlarms.GetCfg(Cnc, _UserCnc) ||
                    !MyPauseCode.GetCfg(Cnc, _UserCnc) || !MyDigitalIO.GetCfg(Cnc, _UserCnc))
                {
                    _XmlUsCfg = _OldCfg;
                    MessageBox.Show(Locale.Instance["@_CFG NOT SAVED"] + "\nCNC --> [" + Cnc.ToString() + "]", Locale.Instance["@_ERROR"], MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
            }
            _XmlUsCfg.Save(_PathCfg);
            // After writing, cnc N is UserCnc_N in the saved document, so a later save copies kept
            // sections from the same index.
            for (int i = 0; i < NumberOfCnc; i++) _OrigCnc[i] = i;
            return true;
        }

        //Parametri con indirizzo cnc (>= 0) uguale a quello di un altro parametro
        private List<DuplicatePar> _GetDuplicate(int _CncNumber)
        {
            List<DuplicatePar> _Duplicate = new List<DuplicatePar>();
            // Each parameter with a cnc address of 0 or more is compared as a string with every
            // other one. For example, addresses "10", "-1", "10" and "7" list both "10" entries.
            // The break adds each parameter at most once.
            List<ParMac> _Par = MyParMac.MyData[_CncNumber].ParMac;
            for (int i = 0; i < _Par.Count; i++)
            {
                // int.Parse throws when the address is not an integer.
                if (int.Parse(_Par[i].ParAddrCnc) < 0) continue;
                for (int k = 0; k < _Par.Count; k++)
                {
                    if (k == i || _Par[k].ParAddrCnc != _Par[i].ParAddrCnc) continue;
                    DuplicatePar _Item = new DuplicatePar();
                    // Index is the item's position in the returned list.
                    _Item.Index = _Duplicate.Count;
                    _Item.ParName = _Par[i].ParName;
                    _Item.ParAddrCnc = _Par[i].ParAddrCnc;
                    _Duplicate.Add(_Item);
                    break;
                }
            }
            return _Duplicate;
        }

        private void _AddCnc()
        {
            MyGeneral.AddCnc();
            MyCpuComm.AddCnc();
            MyCompilerOpt.AddCnc();
            MyAxesDef.AddCnc();
            MyParMac.AddCnc();
            MyTabPar.AddCnc();
            MyCfgDefine.AddCnc();
            MyCnAlarms.AddCnc();
            MyUserAlarms.AddCnc();
            MyPauseCode.AddCnc();
            // The new cnc is marked -1 so a save writes it without old sections, and it becomes
            // the selected one.
            _OrigCnc.Add(-1);
            NumberOfCnc++;
            CncSelect = NumberOfCnc - 1;
            _RefreshComboCnc();
        }

        private void _RemoveCnc(int _CncNumber)
        {
            MyGeneral.RemoveCnc(_CncNumber);
            MyCpuComm.RemoveCnc(_CncNumber);
            MyCompilerOpt.RemoveCnc(_CncNumber);
            MyAxesDef.RemoveCnc(_CncNumber);
            // These editors drop the cnc from their MyData lists directly.
            MyParMac.MyData.RemoveAt(_CncNumber);
            MyTabPar.MyData.RemoveAt(_CncNumber);
            MyCfgDefine.MyData.RemoveAt(_CncNumber);
            MyCnAlarms.MyData.RemoveAt(_CncNumber);
            MyUserAlarms.MyData.RemoveAt(_CncNumber);
            MyPauseCode.MyData.RemoveAt(_CncNumber);
            // Digital I/O lists are removed only when they hold an entry for this cnc.
            if (_CncNumber < MyDigitalIO.MyDataInputs.Count) MyDigitalIO.MyDataInputs.RemoveAt(_CncNumber);
            if (_CncNumber < MyDigitalIO.MyDataOutputs.Count) MyDigitalIO.MyDataOutputs.RemoveAt(_CncNumber);
            _OrigCnc.RemoveAt(_CncNumber);
            NumberOfCnc--;
            // Keeps the selection in range. For example, removing cnc 2 of 3 leaves 2 cncs and
            // selects cnc 1.
            if (CncSelect >= NumberOfCnc) CncSelect = NumberOfCnc - 1;
            _RefreshComboCnc();
        }

        private void _RefreshComboCnc()
        {
            // Clearing, adding and selecting raise SelectionChanged; the flag mutes those events
            // so _ShowAll runs once, at the end.
            _InitCnc = true;
            ComboCncSelect.Items.Clear();
            for (int i = 0; i < NumberOfCnc; i++) ComboCncSelect.Items.Add(i.ToString());
            ComboCncSelect.SelectedIndex = CncSelect;
            _InitCnc = false;
            _ShowAll();
        }

        //Mostra il cnc selezionato (ogni editor salva prima i controlli del cnc mostrato prima)
        private void _ShowAll()
        {
            MyGeneral.ShowData();           //legge ancora il numero assi del cnc precedente
            MyCpuComm.ShowData();
            MyCompilerOpt.ShowData();
            MyParMac.ShowData();
            MyAxesDef.ShowData();
            MyTabPar.RefreshCombo();
            if (ComboTabNumber.Items.Count == 0) MyTabPar.ShowData(true);
            MyCfgDefine.ShowData();
            MyCnAlarms.ShowData();
            MyUserAlarms.ShowData();
            MyPauseCode.ShowData();
        }
        #endregion

        #region events
        private void MyPassWord_UsPassWordChanged(object sender, UsPassWordArgs e)
        {
            //Modifiche e salvataggio dal livello manutentore in su
            TabMain.IsEnabled = e.PassWordLevelSet >= 1;
            // Level 0 disables both the tabs and the edit panel.
            PanelEdit.IsEnabled = e.PassWordLevelSet >= 1;
        }

        private void ComboCncSelect_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Also ignores -1, which Items.Clear produces.
            if (_InitCnc || ComboCncSelect.SelectedIndex == -1) return;
            CncSelect = ComboCncSelect.SelectedIndex;
            _ShowAll();
        }

        private void BtnOpen_Click(object sender, RoutedEventArgs e)
        {
            // Reopening reloads the file and replaces unsaved edits in all editors.
            if (File.Exists(_PathCfg)) _OpenCfg();
            else MessageBox.Show(Locale.Instance["@_FILE NOT FOUND"] + "\n" + _PathCfg, Locale.Instance["@_ERROR"], MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private void BtnNew_Click(object sender, RoutedEventArgs e)
        {
            _NewCfg();
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            if (_SaveCfg())
                MessageBox.Show(Locale.Instance["@_CFG SAVED"] + "\n" + _PathCfg, Locale.Instance["@_INFO"], MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void BtnImport_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog _Dialog = new OpenFileDialog();
            _Dialog.Filter = "isons.cfg|*.cfg";
            // When the registry key is missing, GetValue returns null and the dialog opens in its
            // default folder.
            _Dialog.InitialDirectory = (string)Registry.GetValue(KeyNameIsoNs, "ISONS", Environment.CurrentDirectory);
            if (_Dialog.ShowDialog(this) != true) return;
            _ImportCfg(_Dialog.FileName);
        }

        private void BtnAddCnc_Click(object sender, RoutedEventArgs e)
        {
            _AddCnc();
        }

        private void BtnRemoveCnc_Click(object sender, RoutedEventArgs e)
        {
            // At least one cnc always remains.
            if (NumberOfCnc < 2) return;
            string _Text = Locale.Instance["@_CFG REMOVE THE CNC"] + " [" + CncSelect.ToString() + "] ?";
            if (MessageBox.Show(_Text, Locale.Instance["@_WARNING"], MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No) return;
            _RemoveCnc(CncSelect);
        }

        //Parametri macchina
        private void BtnParGen_Click(object sender, RoutedEventArgs e) { MyParMac.AddParGen(); }
        private void BtnParPid_Click(object sender, RoutedEventArgs e) { MyParMac.ParPidManager(); }
        private void BtnParPos_Click(object sender, RoutedEventArgs e) { MyParMac.ParPositionerManager(); }
        private void BtnParCustom_Click(object sender, RoutedEventArgs e) { MyParMac.AddCustomParameter(); }
        private void BtnParRemove_Click(object sender, RoutedEventArgs e) { MyParMac.RemoveParameter(); }
        private void BtnParRemoveAll_Click(object sender, RoutedEventArgs e) { MyParMac.RemoveAllPar(); }
        private void BtnParUp_Click(object sender, RoutedEventArgs e) { MyParMac.MovePar(true); }
        private void BtnParDown_Click(object sender, RoutedEventArgs e) { MyParMac.MovePar(false); }
        private void BtnEnum_Click(object sender, RoutedEventArgs e) { MyParMac.ModifyENum((Button)sender); }

        //Il parametro selezionato nella tab scelta in "Tab parameters"
        private void BtnParToTab_Click(object sender, RoutedEventArgs e)
        {
            // Both a parameter row and a target tab must be selected.
            if (DataGridParam.SelectedIndex == -1 || ComboTabNumber.SelectedIndex == -1) return;
            MyTabPar.CopyInTab(DataGridParam.SelectedIndex, ComboTabNumber.SelectedIndex);
        }

        private void BtnDefineAdd_Click(object sender, RoutedEventArgs e) { MyCfgDefine.AddDefine(); }
        private void BtnDefineRemove_Click(object sender, RoutedEventArgs e) { MyCfgDefine.RemoveDefine(); }
        private void BtnCnAlarmAdd_Click(object sender, RoutedEventArgs e) { MyCnAlarms.AddAlarm(); }
        private void BtnCnAlarmRemove_Click(object sender, RoutedEventArgs e) { MyCnAlarms.RemoveAlarm(); }
        private void BtnUserAlarmAdd_Click(object sender, RoutedEventArgs e) { MyUserAlarms.AddAlarm(); }
        private void BtnUserAlarmRemove_Click(object sender, RoutedEventArgs e) { MyUserAlarms.RemoveAlarm(); }
        private void BtnPauseAdd_Click(object sender, RoutedEventArgs e) { MyPauseCode.AddPause(); }
        private void BtnPauseRemove_Click(object sender, RoutedEventArgs e) { MyPauseCode.RemovePause(); }

        //La CheckBox si spunta anche quando la riga si crea: senza Tag non c'e' ancora l'allarme
        private void CheckWarning_Checked(object sender, RoutedEventArgs e)
        {
            if (((CheckBox)sender).Tag != null) MyCnAlarms.IsWarning((CheckBox)sender, true);
        }
        private void CheckWarning_Unchecked(object sender, RoutedEventArgs e)
        {
            if (((CheckBox)sender).Tag != null) MyCnAlarms.IsWarning((CheckBox)sender, false);
        }
        #endregion
    }

    //Una sezione [USER_CN n] della vecchia configurazione isons.cfg, riga per riga
    public class IsoNsCfg
    {
        /// <summary>
        /// Each list holds the trimmed lines of one block, in file order, for the editors'
        /// _ImportData to parse.
        /// </summary>
        public List<string> _GeneralParameters = new List<string>();
        public List<string> _MachineParameters = new List<string>();
        public List<string> _SystemDefine = new List<string>();
        public List<string> _CodePause = new List<string>();
        public List<string> _DefineAlarms = new List<string>();
        public List<string> _CnAlarms = new List<string>();
        public List<string> _DefInputs = new List<string>();
        public List<string> _DefOutputs = new List<string>();
    }
}

/*
 * Keeps the machine-parameter table for each CNC in a WPF configuration editor: MyData holds one
 * ParMaster per CNC, and each has a ParMac list that is shown in MyWindow.DataGridParam. The
 * constructor reads default parameter templates, enum sets and CNC types once from an XML defaults
 * file. LoadData or _ImportData then fill MyData from the saved configuration or from an imported
 * CNC parameter list, and both finish by offering to add any default parameters missing for each
 * CNC. Grid edit events filter typed text, open a combo window for the transform and password
 * columns, and clamp values between their limits. When the axis count changes, the address methods
 * remove per-axis parameters and shift positioner and custom CNC addresses; GetCfg writes one
 * CNC's list back to XML. Most methods index MyData by MyWindow.CncSelect, so MyData must be
 * filled and the selection valid first, and RefreshList rebinds the grid after each change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Resources;
using System.Text.RegularExpressions;
using System.IO;

using Microsoft.Win32;
using StyleProp;

namespace UsConfig
{
    /// <summary>
    /// Owns the parameter data and the grid event handlers. ParMac objects are built with a
    /// reference to this instance.
    /// </summary>
    public class UsParMac
    {
        /// <summary>
        /// Family codes are stored as strings in ParFamily and matched by plain string equality, so
        /// "0", "1", "2" and "3" must match the values in the XML files exactly.
        /// </summary>
        public const string PAR_GENERAL = "0";
        public const string PAR_PID = "1";
        public const string PAR_POSITIONER = "2";
        public const string PAR_CUSTOM = "3";
        /// <summary>
        /// Main window that owns the grid, the axis definitions, the current CNC selection
        /// (CncSelect) and the popup windows this class opens.
        /// </summary>
        private MainWindow MyWindow;

        /// <summary>
        /// One ParMaster per CNC, indexed by CNC number. It is replaced wholesale by NewConfig,
        /// LoadData and _ImportData.
        /// </summary>
        internal List<ParMaster> MyData;
        /// <summary>
        /// Labels for the transform column (DisplayIndex 5). A label's position in the array is the
        /// value stored in ParTransform.
        /// </summary>
        internal string[] _TypeEnum;
        /// <summary>
        /// Password-level choices offered by the combo for column 8. The values are used directly
        /// as text.
        /// </summary>
        internal string[] _PswEnum;
        
        /// <summary>
        /// Named enum sets read from the defaults file. GetDefEnums looks these up by name, so this
        /// list must be filled before the ParMac templates are parsed.
        /// </summary>
        private List<DefaultEnums> _DefaultEnums;
        /// <summary>
        /// Template parameters from the defaults file. Callers get copies made by CopyParameter, so
        /// edits in the grid never change the templates.
        /// </summary>
        private List<ParMac> _DefaultParMac;
        /// <summary>
        /// Non-null while the PID window is open; ParPidManager refuses to open a second one while
        /// it is set.
        /// </summary>
        internal ParPidWin MyParPidWin;
        internal ParPosWin MyParPositionerWin;

        /// <summary>
        /// Text box of the cell currently being edited. Its preview handlers are moved from the
        /// previous box to the new one each time a filtered column enters edit mode.
        /// </summary>
        private TextBox MyText = new TextBox();
        /// <summary>
        /// True while the name column (DisplayIndex 0) is being edited. It switches the input
        /// filter from numeric checking to variable-name checking and blocks spaces.
        /// </summary>
        private bool _GetVar;

        /// <summary>
        /// Makes sure ShowData attaches the grid event handlers only once, however many times it
        /// runs.
        /// </summary>
        private bool _FirstShow;


        /// <summary>
        /// The enum arrays are built before the defaults are loaded. If the defaults file is
        /// missing, _LoadDefaultPar returns early and the template lists stay null.
        /// </summary>
        public UsParMac(MainWindow _MyWindow)
        {
            _FirstShow = false;
            MyWindow = _MyWindow;
            _PrepareEnum();
            _LoadDefaultPar();
        }

        /// <summary>
        /// Copies the edited text back into the bound ParMac, with the column chosen by
        /// DisplayIndex. It assumes every editable column here uses a TextBox as its editing
        /// element.
        /// </summary>
        private void DataGridParam_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            ParMac Par_Cur = (ParMac)e.EditingElement.DataContext;
            TextBox MyT = (TextBox)(e.EditingElement);
            switch (e.Column.DisplayIndex)
            {
                // Value column: store the raw text first, then LimitVal parses it and clamps it
                // into [min, max].
                case 3:
                    Par_Cur.ParValue = MyT.Text;
                    LimitVal(Par_Cur);
                    break;
                // Transform column: the combo leaves a label such as "VEL" in the box, and
                // _GetType turns it into its index ("1"). An unknown label becomes "0".
                case 5:
                    MyT.Text = _GetType(MyT.Text);
                    Par_Cur.ParTransform = MyT.Text;
                    RefreshList();
                    break;
                // Minimum and maximum columns go through LimitVal too, so the current value is
                // clamped again against the new limit.
                case 6:
                    Par_Cur.ParMinValue = MyT.Text;
                    LimitVal(Par_Cur);
                    break;
                case 7:
                    Par_Cur.ParMaxValue = MyT.Text;
                    LimitVal(Par_Cur);
                    break;
            }


        }

        /// <summary>
        /// Name edits accept only variable-style characters. Every other filtered column accepts
        /// only numeric input, through the window's utility helpers.
        /// </summary>
        void MyText_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!_GetVar)
                MyWindow.MyUtility.CheckIsNumeric(e, MyText.Text,false,true);
            else
                MyWindow.MyUtility.CheckIsVar(e, MyText.Text, false);
        }
        /// <summary>
        /// Space arrives as a key rather than text input, so the name column has to block it here.
        /// </summary>
        void MyText_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (_GetVar)
            {
                if (e.Key == Key.Space)
                    e.Handled = true;

            }
        }
        /// <summary>
        /// Fires when a cell enters edit mode. Columns 0, 3, 4, 6, 7 and 8 get the input filters,
        /// and columns 5 and 8 also get the popup combo. Column 8 therefore has both a numeric
        /// filter and a combo.
        /// </summary>
        private void DataGridParam_PreparingCellForEdit(object sender, DataGridPreparingCellForEditEventArgs e)
        {
            if (e.Column.DisplayIndex == 3 || e.Column.DisplayIndex == 4 || e.Column.DisplayIndex == 6 || e.Column.DisplayIndex == 7 || e.Column.DisplayIndex == 8 || e.Column.DisplayIndex == 0)
            {
                // Handlers are detached from the previous text box before switching, so an earlier
                // box does not keep running the filters.
                if (MyText != null)
                {
                    MyText.PreviewTextInput -= new TextCompositionEventHandler(MyText_PreviewTextInput);
                    MyText.PreviewKeyDown -= new KeyEventHandler(MyText_PreviewKeyDown);
                    MyText = null;
                }
                _GetVar = false;
                MyText = (TextBox)e.EditingElement;
                MyText.PreviewTextInput += new TextCompositionEventHandler(MyText_PreviewTextInput);
                MyText.PreviewKeyDown += new KeyEventHandler(MyText_PreviewKeyDown);
                // The name column is upper-cased as the user types and switches the filter to
                // variable-name rules.
                if (e.Column.DisplayIndex == 0)
                {
                    _GetVar = true;
                    MyText.CharacterCasing = CharacterCasing.Upper;
                }
            }
            if (e.Column.DisplayIndex == 5)
                ShowCombo(e, _TypeEnum);
            if (e.Column.DisplayIndex == 8)
                ShowCombo(e, _PswEnum);
        }

        /// <summary>
        /// Column 10 is never editable in the grid, because BeginningEdit is cancelled for it every
        /// time.
        /// </summary>
        private void DataGridParam_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            if (e.Column.DisplayIndex == 10)
            {
                e.Cancel = true;

            }

        }
        #region Manage Button
        /// <summary>
        /// Discards all CNC data and starts over with a single empty CNC.
        /// </summary>
        internal void NewConfig()
        {
            MyData              = new List<ParMaster>();
            AddCnc();
        }
        /// <summary>
        /// Appends an empty CNC and shows the list of the CNC currently selected, which is not
        /// necessarily the new one.
        /// </summary>
        internal void AddCnc()
        {
            MyData.Add(new ParMaster());
            MyData[MyData.Count - 1].ParMac = new List<ParMac>();
            RefreshList();
        }
        /// <summary>
        /// Finds the default general parameters for the selected CNC's axis count whose names are
        /// not yet present. It appends copies of them in template order and reports how many were
        /// added. Matching is by ParName only.
        /// </summary>
        internal void AddParGen()
        {
            string _Value, _Caption;
            List<int> _PosAdd = new List<int>();
            List<ParMac> _AllGeneralPar = _GetAllDefaultFamily(PAR_GENERAL, int.Parse(MyWindow.MyAxesDef.MyData[MyWindow.CncSelect].AxesNumber));
            for (int Cnt = 0; Cnt < _AllGeneralPar.Count; Cnt++)
            {
                bool _Find = false;
                for (int Cnt1 = 0; Cnt1 < MyData[MyWindow.CncSelect].ParMac.Count; Cnt1++)
                {
                    if (_AllGeneralPar[Cnt].ParName == MyData[MyWindow.CncSelect].ParMac[Cnt1].ParName)
                    {
                        _Find = true;
                        break;
                    }
                }
                if (!_Find) _PosAdd.Add(Cnt);
            }
            // Nothing is missing: the user is told so and the list is left unchanged.
            if (_PosAdd.Count == 0)
            {
                _Value = Locale.Instance["@_CFG NO PARAMETERS ADD"];
                _Caption = Locale.Instance["@_INFO"];
                MessageBox.Show(_Value, _Caption, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            for (int Cnt = 0; Cnt < _PosAdd.Count; Cnt++)
            {
                ParMac _ParToAdd = CopyParameter(_AllGeneralPar[_PosAdd[Cnt]]);
                MyData[MyWindow.CncSelect].ParMac.Add(_ParToAdd);
            }
            RefreshList();
            _Value = Locale.Instance["@_CFG NEW PARAMETERS ADD"];
            _Value += '\n' + _PosAdd.Count.ToString();
            _Caption = Locale.Instance["@_INFO"];
            MessageBox.Show(_Value, _Caption, MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }
        /// <summary>
        /// The grid's selected row index is used directly as a list index. This holds because
        /// ItemsSource is this same list and ShowData turns off sorting and row adding.
        /// </summary>
        internal void RemoveParameter()
        {
            if (MyWindow.DataGridParam.SelectedIndex == -1) return;
            string _Message = Locale.Instance["@_CFG REMOVE THE PARAMETER"];
            _Message += '\n' + MyData[MyWindow.CncSelect].ParMac[MyWindow.DataGridParam.SelectedIndex].ParName;
            string _Caption = Locale.Instance["@_WARNING"];
            MessageBoxResult _Res = MessageBox.Show(_Message, _Caption, MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if (_Res == MessageBoxResult.No) return;
            MyData[MyWindow.CncSelect].ParMac.RemoveAt(MyWindow.DataGridParam.SelectedIndex);
            RefreshList();
        }
        /// <summary>
        /// Computes the next free custom CNC address. There are 50 addresses per axis, a block of
        /// 50, and 50 per positioner, followed by the custom parameters already present. Example: 3
        /// axes, positioners numbered up to 1 (count 2) and 4 customs give 150 + 50 + 100 + 4 =
        /// 304. The result is 0 when MyData is null.
        /// </summary>
        private int GetAddrFirstCustom(int _Axes)
        {
            if (MyData == null) return 0;
            int _NumAxes        = _Axes;
            int _PosNumber      = _GetPositionerNumber(MyData[MyWindow.CncSelect]);
            int _CustomNumber   = _GetCustomNumber(MyData[MyWindow.CncSelect]);
            int _CncAddr        = (_NumAxes*50) + 50 + (_PosNumber * 50) + _CustomNumber;
            return _CncAddr;
        }
        /// <summary>
        /// Clears every parameter of the selected CNC after a Yes/No confirmation.
        /// </summary>
        internal void RemoveAllPar()
        {
            string _Message = Locale.Instance["@_CFG REMOVE ALL PAR QUESTION"];
            string _Caption = Locale.Instance["@_WARNING"];
            MessageBoxResult _Res = MessageBox.Show(_Message, _Caption, MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (_Res == MessageBoxResult.No) return;
            MyData[MyWindow.CncSelect].ParMac.Clear();
            RefreshList();
        }
        /// <summary>
        /// Opens the positioner window only if none is already open. The reference is cleared
        /// outside this class.
        /// </summary>
        internal void ParPositionerManager()
        {
            if (MyParPositionerWin != null) return;
            MyParPositionerWin = new ParPosWin(MyWindow);
            MyParPositionerWin.Owner = MyWindow;
            MyParPositionerWin.Show();
        }
        internal void ParPidManager()
        {
            if (MyParPidWin != null) return;
            MyParPidWin = new ParPidWin(MyWindow);
            MyParPidWin.Owner = MyWindow;
            MyParPidWin.Show();
        }
        #endregion

        #region Manage Address
        /// <summary>
        /// Deletes parameters whose AxisIndex is a per-axis index (0 to 8) at or above the new axis
        /// count. Positioner indices (1000 and up) and -1 are left alone. After each removal Cnt is
        /// set to -1, so the scan starts again from the first row once the loop increments it.
        /// </summary>
        private void _RemoveAxes(int _ActualAxesNumber)
        {
            if (MyData == null) return;
            int _NumParogMac = MyData[MyWindow.CncSelect].ParMac.Count;
            for (int Cnt = 0; Cnt < MyData[MyWindow.CncSelect].ParMac.Count; Cnt++)
            {
                int _NAxis = int.Parse(MyData[MyWindow.CncSelect].ParMac[Cnt].ParAxisIndex);
                if (_NAxis >= 0 && _NAxis < 9)
                {
                    if (_NAxis >= _ActualAxesNumber)
                    {
                        MyData[MyWindow.CncSelect].ParMac.RemoveAt(Cnt);
                        _NumParogMac--;
                        Cnt = -1;
                    }
                }
            }
        }
        /// <summary>
        /// Positioner parameters encode their positioner number as 1000 + 50 × number, plus an
        /// offset within that block. Example: 1053 gives (1053 − 1000) / 50 = 1. Every positioner
        /// parameter with a matching number is removed, and the scan restarts after each removal.
        /// </summary>
        internal void RemoveParPos(int _AxisNumber)
        {
            int _NumParogMac    = MyData[MyWindow.CncSelect].ParMac.Count;
            for (int Cnt1 = 0; Cnt1 < MyData[MyWindow.CncSelect].ParMac.Count; Cnt1++)
            {
                if (MyData[MyWindow.CncSelect].ParMac[Cnt1].ParFamily == PAR_POSITIONER)
                {
                    int _NAxis = int.Parse(MyData[MyWindow.CncSelect].ParMac[Cnt1].ParAxisIndex);
                    _NAxis -= 1000;
                    _NAxis /= 50;
                    if (_NAxis == _AxisNumber)
                    {
                        MyData[MyWindow.CncSelect].ParMac.RemoveAt(Cnt1);
                        _NumParogMac--;
                        Cnt1 = -1; 
                    }
                }
            }
        }
        /// <summary>
        /// Removes every PID parameter whose AxisIndex text equals the axis number exactly. The
        /// scan restarts from the first row after each removal. The grid is not refreshed here.
        /// </summary>
        internal void RemoveParPID(int _AxisNumber)
        {
            int _NumParogMac    = MyData[MyWindow.CncSelect].ParMac.Count;
            for (int Cnt1 = 0; Cnt1 < MyData[MyWindow.CncSelect].ParMac.Count; Cnt1++)
            {
                if (_AxisNumber.ToString() == MyData[MyWindow.CncSelect].ParMac[Cnt1].ParAxisIndex && MyData[MyWindow.CncSelect].ParMac[Cnt1].ParFamily == PAR_PID)
                {
                    MyData[MyWindow.CncSelect].ParMac.RemoveAt(Cnt1);
                    _NumParogMac--;
                    Cnt1 = -1; 
                }
            }
        }
        /// <summary>
        /// Removes only the first parameter with that name in the given CNC, then rebinds the grid
        /// to the selected CNC.
        /// </summary>
        internal void RemovePar(string _ParName, int _CncIndex)
        {
            for (int Cnt = 0; Cnt < MyData[_CncIndex].ParMac.Count; Cnt++)
            {
                if (MyData[_CncIndex].ParMac[Cnt].ParName == _ParName)
                {
                    MyData[_CncIndex].ParMac.RemoveAt(Cnt);
                    break;
                }
            }
            RefreshList();
        }
        /// <summary>
        /// Call this after the axis count has changed, passing the old count; the new count is read
        /// from the axis definitions. Per-axis parameters beyond the new count are dropped first,
        /// and then the positioner and custom addresses are moved.
        /// </summary>
        internal void CalculateAddress(int _OldAxesNumber)
        {
            if (MyData == null) return;
            int _NumAxes = int.Parse(MyWindow.MyAxesDef.MyData[MyWindow.CncSelect].AxesNumber);
            _RemoveAxes(_NumAxes);
            // Both totals are computed on the same list, so the positioner and custom counts
            // cancel out. The offset is just 50 × (new − old) axes, for example +50 when going
            // from 3 to 4 axes.
            int _OldCncAddr = GetAddrFirstCustom(_OldAxesNumber); 
            int _NewCncAddr = GetAddrFirstCustom(_NumAxes);
            for (int Cnt = 0; Cnt < MyData[MyWindow.CncSelect].ParMac.Count; Cnt++)
            {
                if (MyData[MyWindow.CncSelect].ParMac[Cnt].ParFamily == PAR_POSITIONER)
                {
                    // A positioner address is rebuilt from its AxisIndex alone. Example: AxisIndex
                    // 1053 with 4 axes gives 53 + 200 + 50 = 303.
                    int _AxisIndex = int.Parse(MyData[MyWindow.CncSelect].ParMac[Cnt].ParAxisIndex) - 1000;
                    _AxisIndex += (_NumAxes * 50) + 50;
                    MyData[MyWindow.CncSelect].ParMac[Cnt].ParAddrCnc = _AxisIndex.ToString();
                }
                if (MyData[MyWindow.CncSelect].ParMac[Cnt].ParFamily == PAR_CUSTOM)
                {
                    int _Addr = int.Parse(MyData[MyWindow.CncSelect].ParMac[Cnt].ParAddrCnc);
                    // A negative custom address is left unchanged.
                    if (_Addr < 0) continue;
                    int _Offset = _NewCncAddr - _OldCncAddr;
                    _Addr += _Offset;
                    MyData[MyWindow.CncSelect].ParMac[Cnt].ParAddrCnc = _Addr.ToString();
                }
            }
            RefreshList();
        }
        /// <summary>
        /// Adds a blank custom parameter at the next free custom address. AxisIndex -1 keeps it out
        /// of every per-axis and per-positioner removal. It is then selected and scrolled into
        /// view.
        /// </summary>
        internal void AddCustomParameter()
        {
            ParMac _NewPar = new ParMac(this);
            _NewPar.IsEnum = "FALSE";
            _NewPar.ParAddrCnc = GetAddrFirstCustom(int.Parse(MyWindow.MyAxesDef.MyData[MyWindow.CncSelect].AxesNumber)).ToString();
            _NewPar.ParAxisIndex = "-1";
            _NewPar.ParDescription = ".......";
            _NewPar.ParEnums = new List<EnumCs>();
            _NewPar.ParFamily = PAR_CUSTOM;
            // The group is taken from the first row so the new parameter lands in an existing
            // group. An empty list falls back to "General".
            if (MyData[MyWindow.CncSelect].ParMac.Count == 0)
                _NewPar.ParGroup = "General";
            else
                _NewPar.ParGroup = MyData[MyWindow.CncSelect].ParMac[0].ParGroup;
            _NewPar.ParMaxValue = "999999999";
            _NewPar.ParMinValue = "-999999999";
            // The name comes from the current row count, so a list of 12 rows gives "PAR_12".
            _NewPar.ParName = "PAR_" + MyData[MyWindow.CncSelect].ParMac.Count.ToString();
            _NewPar.ParPasswordLevel = "-1";
            _NewPar.ParTransform = "0";
            _NewPar.ParValue = "0";
            MyData[MyWindow.CncSelect].ParMac.Add(_NewPar);
            RefreshList();
            int _Index = MyData[MyWindow.CncSelect].ParMac.Count - 1;
            MyWindow.DataGridParam.SelectedIndex = _Index;
            MyWindow.DataGridParam.ScrollIntoView(MyData[MyWindow.CncSelect].ParMac[_Index]);
        }
        /// <summary>
        /// true moves the selected row up and false moves it down. Nothing happens at either end of
        /// the list or when no row is selected.
        /// </summary>
        internal void MovePar(bool _Direction)
        {
            if (MyWindow.DataGridParam.SelectedIndex < 0) return;
            int _Dest;
            if(_Direction)
            {
                if (MyWindow.DataGridParam.SelectedIndex < 1) return;
                _Dest = MyWindow.DataGridParam.SelectedIndex - 1;
            }
            else
            {
                if (MyWindow.DataGridParam.SelectedIndex == MyData[MyWindow.CncSelect].ParMac.Count - 1) return;
                _Dest = MyWindow.DataGridParam.SelectedIndex + 1;
            }
            MoveUpDown(MyWindow.DataGridParam.SelectedIndex, _Dest);
        }
        /// <summary>
        /// Swaps two rows using fresh copies, then keeps the moved row selected and visible at its
        /// new position.
        /// </summary>
        private void MoveUpDown(int _Source, int _Dest)
        {
            ParMac _TempPar = CopyParameter(MyData[MyWindow.CncSelect].ParMac[_Dest]);

            MyData[MyWindow.CncSelect].ParMac[_Dest] = CopyParameter(MyData[MyWindow.CncSelect].ParMac[_Source]);
            MyData[MyWindow.CncSelect].ParMac[_Source] = CopyParameter(_TempPar);
            RefreshList();
            MyWindow.DataGridParam.SelectedIndex = _Dest;
            MyWindow.DataGridParam.ScrollIntoView(MyData[MyWindow.CncSelect].ParMac[_Dest]);
        }
        #endregion
        #region Manage Default Parameters
        /// <summary>
        /// Finds the install folder through a per-user registry value and falls back to the current
        /// directory when the value is absent. It then loads the defaults file from the Environment
        /// subfolder. A missing file is reported to the window and nothing is loaded.
        /// </summary>
        private void _LoadDefaultPar()
        {
            string _Path = (string)Registry.GetValue(@"HKEY_CURRENT_USER\Software\Velrazo\ISONS\InstallPathUs", "ISONS", Environment.CurrentDirectory) ?? Environment.CurrentDirectory;
            _Path += @"\Environment\UsDefault.xml";
            if (!File.Exists(_Path))
            {

                MyWindow._FileNotFound(_Path);
                return;
            }
            XmlDocument _MyDoc = new XmlDocument();
            // With XmlResolver set to null, external DTDs or entities referenced by the file are
            // not fetched while it loads.
            _MyDoc.XmlResolver = null;
            _MyDoc.Load(_Path);
            // Enums must be read before the parameters, because parameters flagged IsEnum look up
            // their enum set by name in _DefaultEnums.
            _GetCncTypes(_MyDoc);
            _GetDefaultEnums(_MyDoc);
            _GetDefaultParMac(_MyDoc);

        }
        /// <summary>
        /// Rebuilds the window's CNC type list from every CncType element. All four attributes are
        /// required, and the numeric and boolean fields must parse or an exception is thrown.
        /// </summary>
        private void _GetCncTypes(XmlDocument _Doc)
        {
            MyWindow.MyCncTypes = new List<CncType>();
            XmlNode _Root = _Doc.SelectSingleNode("/AxesMachineParameters");
            XmlNodeList _Node = _Root.SelectNodes("CncType");
            foreach (XmlNode _CurNode in _Node)
            {
                CncType _NewCncType      = new CncType();
                _NewCncType.Name = _CurNode.Attributes.GetNamedItem("Name").Value.ToString();
                _NewCncType.AddressFixed = int.Parse(_CurNode.Attributes.GetNamedItem("AddressFixed").Value.ToString());
                _NewCncType.UseEthernet = bool.Parse(_CurNode.Attributes.GetNamedItem("UseEthernet").Value.ToString());
                _NewCncType.UseMultiProcess = bool.Parse(_CurNode.Attributes.GetNamedItem("UseMultiProcess").Value.ToString());
                MyWindow.MyCncTypes.Add(_NewCncType);

            }

        }

        /// <summary>
        /// Builds one template ParMac for each ParMac element in the defaults file. Every listed
        /// attribute must be present.
        /// </summary>
        private void _GetDefaultParMac(XmlDocument _Doc)
        {
            XmlNode _Root = _Doc.SelectSingleNode("/AxesMachineParameters");
            XmlNodeList _Node = _Root.SelectNodes("ParMac");
            _DefaultParMac = new List<ParMac>();
            foreach (XmlNode _CurNode in _Node)
            {
                ParMac _NewDefPar = new ParMac(this);
                _NewDefPar.ParName = _CurNode.Attributes.GetNamedItem("Name").Value.ToString();
                _NewDefPar.ParValue = _CurNode.Attributes.GetNamedItem("DefaultValue").Value.ToString();
                _NewDefPar.ParAddrCnc = _CurNode.Attributes.GetNamedItem("CnCaddress").Value.ToString();
                _NewDefPar.ParTransform = _CurNode.Attributes.GetNamedItem("Transform").Value.ToString();
                _NewDefPar.ParMinValue = _CurNode.Attributes.GetNamedItem("MinValue").Value.ToString();
                _NewDefPar.ParMaxValue = _CurNode.Attributes.GetNamedItem("MaxValue").Value.ToString();
                _NewDefPar.ParPasswordLevel = (_CurNode.Attributes.GetNamedItem("PassWordLevel").Value.ToString());
                _NewDefPar.IsEnum = _CurNode.Attributes.GetNamedItem("IsEnum").Value.ToString();
                if (_NewDefPar.IsEnum == "TRUE")
                    _NewDefPar.ParEnums = GetDefEnums(_CurNode);
                _NewDefPar.ParFamily = _CurNode.Attributes.GetNamedItem("ParFamily").Value.ToString();
                _NewDefPar.ParAxisIndex = _CurNode.Attributes.GetNamedItem("AxisIndex").Value.ToString();

                // The language nodes returned for the current language must contain at least two
                // entries: the first supplies the description and the second the group.
                System.Xml.XmlNodeList _XmlLan = MyWindow.GetLanguage(_CurNode);
                string _Descr = _XmlLan[0].Attributes.GetNamedItem("Description").Value.ToString();
                string _Group = _XmlLan[1].Attributes.GetNamedItem("Group").Value.ToString();
                _NewDefPar.ParGroup = _Group;


                _NewDefPar.ParDescription = _Descr;
                _DefaultParMac.Add(_NewDefPar);
            }



        }
        /// <summary>
        /// Each Enum element becomes a named set. Every language node under it adds one
        /// description/value pair, in document order.
        /// </summary>
        private void _GetDefaultEnums(XmlDocument _Doc)
        {
            XmlNode _Root       = _Doc.SelectSingleNode("/AxesMachineParameters");
            XmlNodeList _Node   = _Root.SelectNodes("Enum");
            _DefaultEnums       = new List<DefaultEnums>();
            foreach (XmlNode _CurNode in _Node)
            {
                DefaultEnums _NewEnum = new DefaultEnums();
                _NewEnum.ParEnums = new List<EnumCs>();
                _NewEnum.Name = _CurNode.Attributes.GetNamedItem("Name").Value.ToString();

                System.Xml.XmlNodeList _MyLan = MyWindow.GetLanguage(_CurNode);
                for (int Cnt = 0; Cnt < _MyLan.Count; Cnt++)
                {
                    string _CurrentLang = _MyLan[Cnt].Attributes.GetNamedItem("EnumPar").Value.ToString();
                    string _Value = _MyLan[Cnt].Attributes.GetNamedItem("Value").Value.ToString();
                    EnumCs _NewEnumCs = new EnumCs(_CurrentLang, _Value);
                    _NewEnum.ParEnums.Add(_NewEnumCs);

                }
                _DefaultEnums.Add(_NewEnum);
            }

        }
        /// <summary>
        /// Resolves the enum set named by the first UseEnum child. It returns new EnumCs copies so
        /// templates do not share entries, or null when no set has that name.
        /// </summary>
        private List<EnumCs> GetDefEnums(XmlNode _Node)
        {
            XmlNodeList _MyLang = _Node.SelectNodes("UseEnum");
            string _EnumName = _MyLang[0].Attributes.GetNamedItem("Name").Value.ToString();
            for (int Cnt = 0; Cnt < _DefaultEnums.Count; Cnt++)
            {
                if (_DefaultEnums[Cnt].Name == _EnumName)
                {
                    List<EnumCs> _MyEnums = new List<EnumCs>();
                    for (int Cnt1 = 0; Cnt1 < _DefaultEnums[Cnt].ParEnums.Count; Cnt1++)
                    {
                        EnumCs _NewPar = new EnumCs(_DefaultEnums[Cnt].ParEnums[Cnt1].EnumDescr, _DefaultEnums[Cnt].ParEnums[Cnt1].EnumValue);
                        _MyEnums.Add(_NewPar);
                    }
                    return _MyEnums;
                }
            }
            return null;
        }

        #endregion
        #region Handle Common Events
        /// <summary>
        /// The button's Tag must hold the ParMac of its row. A second enum editor is not opened
        /// while one exists.
        /// </summary>
        internal void ModifyENum(Button _Sender)
        {
            ParMac _Curpar = (ParMac)_Sender.Tag;
            if (MyWindow.MyEnumManager == null)
            {
                MyWindow.MyEnumManager = new EnumManager(MyWindow, _Curpar);
                MyWindow.MyEnumManager.Owner = MyWindow;
                MyWindow.MyEnumManager.Show();
            }
        }
        /// <summary>
        /// Converts the cell's top-left corner from screen pixels to device-independent units using
        /// the window's device transform. This makes the combo window line up with the cell at any
        /// display scaling. Any combo already open is closed first.
        /// </summary>
        private void ShowCombo(DataGridPreparingCellForEditEventArgs e, string[] _Enums)
        {
            Point _Origin = e.EditingElement.PointToScreen(new Point(0, 0));
            PresentationSource _Source = PresentationSource.FromVisual(MyWindow);
            Point _My = _Source.CompositionTarget.TransformFromDevice.Transform(_Origin);

            if (MyWindow.MyComboWin != null) MyWindow.MyComboWin.Close();
            MyWindow.MyComboWin = new ComboWin(MyWindow, _My, e.EditingElement.ActualWidth, e.Row, (TextBox)e.EditingElement, _Enums);
            MyWindow.MyComboWin.Owner = MyWindow;
            MyWindow.MyComboWin.Show();
        }
        /// <summary>
        /// A label's array position is the value stored for it, for example "ACC" ↔ "2". Password
        /// levels run from "-1" to "2".
        /// </summary>
        private void _PrepareEnum()
        {
            _TypeEnum = new string[4];
            _TypeEnum[0] = "NUMERIC";
            _TypeEnum[1] = "VEL";
            _TypeEnum[2] = "ACC";
            _TypeEnum[3] = "ABSVEL";

            _PswEnum = new string[4];
            _PswEnum[0] = "-1";
            _PswEnum[1] = "0";
            _PswEnum[2] = "1";
            _PswEnum[3] = "2";
        }
        /// <summary>
        /// Returns the index of the label as text, or "0" when the label is not in _TypeEnum.
        /// </summary>
        private string _GetType(string _Type)
        {
            for (int Cnt = 0; Cnt < _TypeEnum.Length; Cnt++)
            {
                if (_Type == _TypeEnum[Cnt])
                    return Cnt.ToString();
            }
            return "0";

        }
        /// <summary>
        /// WPF throws if Items.Clear is called while ItemsSource is set, so the source is cleared
        /// first. Rebinding also makes the grid show list changes, because a plain List raises no
        /// change notifications.
        /// </summary>
        internal void RefreshList()
        {
            MyWindow.DataGridParam.ItemsSource = null;
            MyWindow.DataGridParam.Items.Clear();
            MyWindow.DataGridParam.ItemsSource = MyData[MyWindow.CncSelect].ParMac;

        }
        
        /// <summary>
        /// Normalizes one parameter's value and limits as integers. Unparsable text becomes 0 for
        /// the value, Int32.MinValue for the minimum and Int32.MaxValue for the maximum. If min
        /// &gt; max, max is moved to min + 1 before clamping. Example: min "100", max "50", value
        /// "20" gives max 101 and value 100.
        /// </summary>
        private void LimitVal(ParMac _Obj)
        {
            int _MaxInt, _MinInt, _ValInt;
            try
            {
                _ValInt = int.Parse(_Obj.ParValue);
            }
            catch
            {
                _Obj.ParValue = "0";
                _ValInt = 0;
            }
            try
            {
                _MinInt = int.Parse(_Obj.ParMinValue);
            }
            catch
            {
                _MinInt = Int32.MinValue;
                _Obj.ParMinValue = _MinInt.ToString();
            }
            try
            {
                _MaxInt = int.Parse(_Obj.ParMaxValue);
            }
            catch
            {
                _MaxInt = Int32.MaxValue;
                _Obj.ParMaxValue = _MaxInt.ToString();
            }
            if (_MinInt > _MaxInt)
            {
                _MaxInt = _MinInt + 1;
                _Obj.ParMaxValue = _MaxInt.ToString();
            }
            if (_ValInt < _MinInt) _ValInt = _MinInt;
            if (_ValInt > _MaxInt) _ValInt = _MaxInt;
            _Obj.ParValue = _ValInt.ToString();
            RefreshList();
        }

        /// <summary>
        /// Sets up the grid's look and behaviour, then binds it to the selected CNC. Column headers
        /// are treated as locale keys and replaced with their translations.
        /// </summary>
        internal void ShowData()
        {
            for (int Cnt = 0; Cnt < MyWindow.DataGridParam.Columns.Count; Cnt++)
                MyWindow.DataGridParam.Columns[Cnt].Header = Locale.Instance[MyWindow.DataGridParam.Columns[Cnt].Header.ToString()];
            // The style name comes from the environment settings, with "UsGreen.xaml" as the
            // default. It selects the resource dictionary for the cell and header styles.
            string _StyleSel = StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", 0);
            MyWindow.DataGridParam.AutoGenerateColumns = false;
            MyWindow.DataGridParam.Background  = Brushes.Transparent;
            MyWindow.DataGridParam.MinRowHeight = 35;
            // Turning off sorting, reordering and row adding keeps grid row indices equal to list
            // indices, which RemoveParameter and MovePar depend on.
            MyWindow.DataGridParam.CanUserReorderColumns = false;
            MyWindow.DataGridParam.CanUserResizeColumns = false;
            MyWindow.DataGridParam.CanUserSortColumns = false;
            MyWindow.DataGridParam.CanUserAddRows = false;
            MyWindow.DataGridParam.HeadersVisibility = DataGridHeadersVisibility.Column;
            if (!_FirstShow)
            {
                _FirstShow = true;
                MyWindow.DataGridParam.CellEditEnding += new EventHandler<DataGridCellEditEndingEventArgs>(DataGridParam_CellEditEnding);
                MyWindow.DataGridParam.PreparingCellForEdit += new EventHandler<DataGridPreparingCellForEditEventArgs>(DataGridParam_PreparingCellForEdit); 
                MyWindow.DataGridParam.BeginningEdit += new EventHandler<DataGridBeginningEditEventArgs>(DataGridParam_BeginningEdit); 
            }
            MyWindow.DataGridParam.ItemsSource = MyData[MyWindow.CncSelect].ParMac;
            object _CellStyle = MyWindow.MyPanelStyle[_StyleSel]["UsDataGridCellStyle"];
            object headerStyle = MyWindow.MyPanelStyle[_StyleSel]["UsGridViewHeaderStyle"];
            MyWindow.DataGridParam.CellStyle = (Style)_CellStyle;
            MyWindow.DataGridParam.FontSize = 12;

            // Every column except the last is cast to DataGridTextColumn.
            for (int Cnt1 = 0; Cnt1 < MyWindow.DataGridParam.Columns.Count - 1; Cnt1++)
            {
                DataGridTextColumn _Temp = (DataGridTextColumn)MyWindow.DataGridParam.Columns[Cnt1];
                _Temp.FontSize = 12;
            }

            MyWindow.DataGridParam.ColumnHeaderStyle = (Style)headerStyle;
        }
        #endregion
        #region Load Save
        /// <summary>
        /// Rebuilds MyData from the loaded configuration. CNC n is read from the UserCnc_n node,
        /// for n from 0 to NumberOfCnc − 1. Description and group are child elements, and every
        /// other field is an attribute.
        /// </summary>
        internal void LoadData()
        {
            MyData = new List<ParMaster>();
            XmlNode _RootPar = MyWindow._XmlUsCfg.SelectSingleNode("UsConfiguration");
            for (int CycleCnc = 0; CycleCnc < MyWindow.NumberOfCnc; CycleCnc++)
            {
                MyData.Add(new ParMaster());
                MyData[CycleCnc].ParMac = new List<ParMac>();
                XmlNode _ChildA = _RootPar.SelectSingleNode("UserCnc_" + CycleCnc.ToString());
                XmlNode _ChildPar = _ChildA.SelectSingleNode("AxesMachineParameters");
                XmlNodeList _MyParList = _ChildPar.SelectNodes("ParMac");
                for (int CycleCurPar = 0; CycleCurPar < _MyParList.Count; CycleCurPar++)
                {
                    ParMac _NewMac = new ParMac(this);
                    XmlNode _CurPar = _MyParList[CycleCurPar];
                    _NewMac.ParName = _CurPar.Attributes.GetNamedItem("Name").Value.ToString();
                    XmlNode _MyTemp = _CurPar.SelectSingleNode("Description");
                    _NewMac.ParDescription = _MyTemp.InnerText;
                    _MyTemp = _CurPar.SelectSingleNode("Group");
                    _NewMac.ParGroup = _MyTemp.InnerText;
                    
                    _NewMac.ParValue = _CurPar.Attributes.GetNamedItem("DefaultValue").Value.ToString();
                    _NewMac.ParAddrCnc = _CurPar.Attributes.GetNamedItem("CnCaddress").Value.ToString();
                    _NewMac.ParTransform = _CurPar.Attributes.GetNamedItem("Transform").Value.ToString();
                    _NewMac.ParMinValue = _CurPar.Attributes.GetNamedItem("MinValue").Value.ToString();
                    _NewMac.ParMaxValue = _CurPar.Attributes.GetNamedItem("MaxValue").Value.ToString();
                    _NewMac.ParPasswordLevel = (_CurPar.Attributes.GetNamedItem("PassWordLevel").Value.ToString());
                    _NewMac.ParFamily = (_CurPar.Attributes.GetNamedItem("ParFamily").Value.ToString());
                    _NewMac.ParAxisIndex = (_CurPar.Attributes.GetNamedItem("AxisIndex").Value.ToString());
                    // IsEnum is upper-cased so that "true" in the file still matches the "TRUE"
                    // checks used everywhere else.
                    _NewMac.IsEnum = _CurPar.Attributes.GetNamedItem("IsEnum").Value.ToString().ToUpper();
                    if (_NewMac.IsEnum == "TRUE")
                    {
                        XmlNode _EnumPar = _CurPar.SelectSingleNode("Enums");
                        XmlNodeList _Enum = _EnumPar.SelectNodes("Enum");
                        for (int Cnt = 0; Cnt < _Enum.Count; Cnt++)
                        {
                            String _Descr = _Enum[Cnt].Attributes.GetNamedItem("EnumPar").Value.ToString();
                            // An entry described as "CUSTOM" always gets value "0", whatever the
                            // file holds. Entries are appended to ParEnums, which is not assigned
                            // in this method.
                            if (_Descr == "CUSTOM")
                                _NewMac.ParEnums.Add(new EnumCs(_Descr, "0"));
                            else
                                _NewMac.ParEnums.Add(new EnumCs(_Descr,_Enum[Cnt].Attributes.GetNamedItem("Value").Value.ToString()));
                        }
                    }
                    MyData[CycleCnc].ParMac.Add(_NewMac);
                }
                // After each CNC is loaded, the user is offered any default parameters it lacks,
                // based on that CNC's own axis count.
                _CheckNewParameters(MyData[CycleCnc], int.Parse(MyWindow.MyAxesDef.MyData[CycleCnc].AxesNumber), CycleCnc);
            }
        }

        #region Import from IsoNs Cfg
        /// <summary>
        /// When a name ends in "_" plus one axis letter, the letter is replaced with "_&amp;_" and
        /// the letter's position in the axis names. Example: axes "XYZ", "SPEED_Y" becomes
        /// "SPEED__&amp;_1". Names shorter than two characters, and names with no match, are
        /// returned unchanged.
        /// </summary>
        private string _GetName(string _Original, string _AxesName)
        {
            if (_Original.Length < 2) return _Original;
            string _Last = _Original[_Original.Length - 2].ToString() + _Original[_Original.Length - 1].ToString();
            for (int Cnt = 0; Cnt < _AxesName.Length; Cnt++)
            {
                string _End = "_" + _AxesName[Cnt];
                if (_Last == _End)
                {
                    _Original = _Original.Remove(_Original.Length - 1);
                    _Original = _Original + "_&_" + Cnt.ToString();
                    break;

                }

            }
            return _Original;
        }
        /// <summary>
        /// Copies the limits of the template with the same name. Without a match the limits are
        /// ±999999999.
        /// </summary>
        private void _GetMinMax(string _ParName, out string _Min, out string _Max)
        {
            _Min = "-999999999";
            _Max = "999999999";
            for (int Cnt = 0; Cnt < _DefaultParMac.Count; Cnt++)
            {
                if (_ParName == _DefaultParMac[Cnt].ParName)
                {
                    _Min = _DefaultParMac[Cnt].ParMinValue;
                    _Max = _DefaultParMac[Cnt].ParMaxValue;
                    return;
                }

            }
        }
        /// <summary>
        /// Password level from the matching template, or "0" when no template has that name.
        /// </summary>
        private string _GetPassWordLevel(string _ParName)
        {
            for (int Cnt = 0; Cnt < _DefaultParMac.Count; Cnt++)
            {
                if (_ParName == _DefaultParMac[Cnt].ParName)
                    return _DefaultParMac[Cnt].ParPasswordLevel;

            }
            return "0";
        }
        /// <summary>
        /// Family from the matching template. Unknown names default to "0", the general family.
        /// </summary>
        private string _GetParFamily(string _ParName)
        {
            for (int Cnt = 0; Cnt < _DefaultParMac.Count; Cnt++)
            {
                if (_ParName == _DefaultParMac[Cnt].ParName)
                    return _DefaultParMac[Cnt].ParFamily;

            }
            return "0";
        }
        /// <summary>
        /// Axis index from the matching template, or "-1" when no template matches.
        /// </summary>
        private string _GetParAxisIndex(string _ParName)
        {
            for (int Cnt = 0; Cnt < _DefaultParMac.Count; Cnt++)
            {
                if (_ParName == _DefaultParMac[Cnt].ParName)
                    return _DefaultParMac[Cnt].ParAxisIndex;

            }
            return "-1";
        }
        /// <summary>
        /// Returns the template's IsEnum flag and hands back its enum list itself, not a copy, or
        /// "FALSE" and null when no template matches.
        /// </summary>
        private string _GetIsEnum(string _ParName, out List<EnumCs> _Enums)
        {
            _Enums = null;
            for (int Cnt = 0; Cnt < _DefaultParMac.Count; Cnt++)
            {
                if (_ParName == _DefaultParMac[Cnt].ParName)
                {
                    _Enums = _DefaultParMac[Cnt].ParEnums;
                    return _DefaultParMac[Cnt].IsEnum;
                }

            }
            return "FALSE";
        }

        /// <summary>
        /// Builds MyData from an imported parameter list. Each line is comma-separated as name,
        /// description, group, value, CNC address and transform. Limits, password level, family,
        /// axis index and enums come from the template with the converted name.
        /// </summary>
        internal void _ImportData()
        {
            MyData = new List<ParMaster>();
            for (int CycleCnc = 0; CycleCnc < MyWindow.NumberOfCnc; CycleCnc++)
            {
                MyData.Add(new ParMaster());
                MyData[CycleCnc].ParMac = new List<ParMac>();
                string _AxesNames = "";
                // Axis names are all the text after the first split piece of the general
                // parameters, joined together. This gives one character per axis in axis order, as
                // _GetName expects.
                string[] _Temp = MyWindow._GetSplit(MyWindow._MyIsoNsCfg[CycleCnc]._GeneralParameters, "NOMEASSI");
                for (int Cnt = 1; Cnt < _Temp.Length; Cnt++)
                    _AxesNames += _Temp[Cnt];
                for (int CycleCurPar = 0; CycleCurPar < MyWindow._MyIsoNsCfg[CycleCnc]._MachineParameters.Count; CycleCurPar++)
                {
                    ParMac _NewMac = new ParMac(this);
                    _Temp = MyWindow._MyIsoNsCfg[CycleCnc]._MachineParameters[CycleCurPar].Split(',');
                    // The name is rewritten before conversion so that the template lookups below
                    // match on the rewritten name.
                    if (_Temp[0].Contains("BACKSLASH"))
                        _Temp[0] = _Temp[0].Replace("BACKSLASH", "BACKLASH");
                    _NewMac.ParName = _GetName(_Temp[0], _AxesNames);
                    _NewMac.ParDescription = _Temp[1];
                    _NewMac.ParGroup = _Temp[2];
                    _NewMac.ParValue = _Temp[3];
                    string _Min, _Max;
                    _GetMinMax(_NewMac.ParName, out _Min, out _Max);
                    _NewMac.ParMinValue = _Min;
                    _NewMac.ParMaxValue = _Max;
                    _NewMac.ParAddrCnc = _Temp[4];
                    _NewMac.ParTransform = _Temp[5];
                    _NewMac.ParPasswordLevel = _GetPassWordLevel(_NewMac.ParName);
                    _NewMac.ParFamily = _GetParFamily(_NewMac.ParName);
                    _NewMac.ParAxisIndex = _GetParAxisIndex(_NewMac.ParName);
                    List<EnumCs> _Enums;
                    _NewMac.IsEnum = _GetIsEnum(_NewMac.ParName, out _Enums);
                    // Enum entries are copied one by one, so the template's list is never shared.
                    // "CUSTOM" entries get value "0", as in LoadData.
                    if (_NewMac.IsEnum == "TRUE")
                    {
                        for (int Cnt = 0; Cnt < _Enums.Count; Cnt++)
                        {
                            string _Descr = _Enums[Cnt].EnumDescr;
                            if (_Enums[Cnt].EnumDescr == "CUSTOM")
                                _NewMac.ParEnums.Add(new EnumCs(_Enums[Cnt].EnumDescr, "0"));
                            else

                                _NewMac.ParEnums.Add(new EnumCs(_Enums[Cnt].EnumDescr, _Enums[Cnt].EnumValue));

                        }
                    }
                    MyData[CycleCnc].ParMac.Add(_NewMac);
                }
                _CheckNewParameters(MyData[CycleCnc], int.Parse(MyWindow.MyAxesDef.MyData[CycleCnc].AxesNumber), CycleCnc);
            }
        }

        #endregion

        /// <summary>
        /// Appends one ParMac element for each parameter of the given CNC under that CNC's existing
        /// AxesMachineParameters node. The layout matches what LoadData reads back. The return
        /// value is always true.
        /// </summary>
        internal bool GetCfg(int _CnNumber, XmlNode _UserCnc)
        {
            XmlNode _MyPar      = _UserCnc.SelectSingleNode("AxesMachineParameters");
            for (int Cnt = 0; Cnt < MyData[_CnNumber].ParMac.Count; Cnt++)
            {
                XmlElement _MyParent = MyWindow._XmlUsCfg.CreateElement("ParMac");
                _MyParent.SetAttribute("Name", MyData[_CnNumber].ParMac[Cnt].ParName);
                XmlElement _MyChild = MyWindow._XmlUsCfg.CreateElement("Description");
                _MyChild.InnerText = MyData[_CnNumber].ParMac[Cnt].ParDescription;
                _MyParent.AppendChild(_MyChild);
                _MyChild = MyWindow._XmlUsCfg.CreateElement("Group");
                _MyChild.InnerText = MyData[_CnNumber].ParMac[Cnt].ParGroup;
                _MyParent.AppendChild(_MyChild);
                
                _MyParent.SetAttribute("DefaultValue", MyData[_CnNumber].ParMac[Cnt].ParValue);
                _MyParent.SetAttribute("CnCaddress", MyData[_CnNumber].ParMac[Cnt].ParAddrCnc);
                // Transform is written through GetValueTransoform rather than straight from
                // ParTransform.
                _MyParent.SetAttribute("Transform", MyData[_CnNumber].ParMac[Cnt].GetValueTransoform());
                _MyParent.SetAttribute("MinValue", MyData[_CnNumber].ParMac[Cnt].ParMinValue);
                _MyParent.SetAttribute("MaxValue", MyData[_CnNumber].ParMac[Cnt].ParMaxValue);
                _MyParent.SetAttribute("PassWordLevel", (MyData[_CnNumber].ParMac[Cnt].ParPasswordLevel));
                _MyParent.SetAttribute("IsEnum", MyData[_CnNumber].ParMac[Cnt].IsEnum);
                _MyParent.SetAttribute("ParFamily", MyData[_CnNumber].ParMac[Cnt].ParFamily);
                _MyParent.SetAttribute("AxisIndex", MyData[_CnNumber].ParMac[Cnt].ParAxisIndex);

                // An Enums child is written only for enum parameters, with one Enum element per
                // entry.
                if (MyData[_CnNumber].ParMac[Cnt].IsEnum == "TRUE")
                {
                    _MyChild = MyWindow._XmlUsCfg.CreateElement("Enums");
                    for (int Cnt1 = 0; Cnt1 < MyData[_CnNumber].ParMac[Cnt].ParEnums.Count; Cnt1++)
                    {
                        XmlElement _MyGrandSon = MyWindow._XmlUsCfg.CreateElement("Enum");
                        _MyGrandSon.SetAttribute("EnumPar", MyData[_CnNumber].ParMac[Cnt].ParEnums[Cnt1].EnumDescr);
                        _MyGrandSon.SetAttribute("Value", MyData[_CnNumber].ParMac[Cnt].ParEnums[Cnt1].EnumValue);
                        _MyChild.AppendChild(_MyGrandSon);
                    }
                    _MyParent.AppendChild(_MyChild);
                }
                _MyPar.AppendChild(_MyParent);
            }
            return true;
        }
        #endregion
        #region Check New Parameters
        /// <summary>
        /// Collects default parameters whose names the CNC lacks. The PID and positioner families
        /// are checked only if the CNC already has at least one parameter of that family; the
        /// general family is always checked. If anything is missing, the user is asked and, on Yes,
        /// copies are appended to the end of the list.
        /// </summary>
        private void _CheckNewParameters(ParMaster _MyData, int _AxesNumber, int _CncNumber)
        {
            List<ParMac> _Parameters = new List<ParMac>();
            bool _IsPid = _CheckFamily(PAR_PID, _MyData);//If is not empty in config
            if (_IsPid)
            {
                // The PID templates are limited by the axis count, while the positioner templates
                // below are limited by the number of positioners found in the data.
                List<ParMac> _PidPar = _GetAllDefaultFamily(PAR_PID, _AxesNumber);
                for (int Cnt = 0; Cnt < _PidPar.Count; Cnt++)
                {
                    bool _Find = false;
                    for (int Cnt1 = 0; Cnt1 < _MyData.ParMac.Count; Cnt1++)
                    {
                        if (_PidPar[Cnt].ParName == _MyData.ParMac[Cnt1].ParName)
                            _Find = true;
                        if (_Find) break;
                    }
                    if (!_Find)
                        _Parameters.Add(_PidPar[Cnt]);
                }
            }
            bool _IsPositioner = _CheckFamily(PAR_POSITIONER, _MyData);

            if (_IsPositioner)
            {
                int _PositionerNumber = _GetPositionerNumber(_MyData);
                List<ParMac> _PositionerPar = _GetAllDefaultFamily(PAR_POSITIONER, _PositionerNumber);
                for (int Cnt = 0; Cnt < _PositionerPar.Count; Cnt++)
                {
                    bool _Find = false;
                    for (int Cnt1 = 0; Cnt1 < _MyData.ParMac.Count; Cnt1++)
                    {
                        if (_PositionerPar[Cnt].ParName == _MyData.ParMac[Cnt1].ParName)
                            _Find = true;
                        if (_Find) break;
                    }
                    if (!_Find)
                        _Parameters.Add(_PositionerPar[Cnt]);
                }


            }

            //Controllo i parametri generali, sempre presenti
            List<ParMac> _GeneralPar    = _GetAllDefaultFamily(PAR_GENERAL, _AxesNumber);
            for (int Cnt = 0; Cnt < _GeneralPar.Count; Cnt++)
            {
                bool _Find = false;
                for (int Cnt1 = 0; Cnt1 < _MyData.ParMac.Count; Cnt1++)
                {
                    if (_GeneralPar[Cnt].ParName == _MyData.ParMac[Cnt1].ParName)
                    {
                        _Find = true;
                        break;
                    }
                }
                if (!_Find)
                    _Parameters.Add(_GeneralPar[Cnt]);
            }


            //Se ha trovato qualche parametro mancante chiedo se aggiungiarlo
            if (_Parameters.Count > 0)
            {
                // The message names at most 12 parameters, indices 0 to 11, then adds a row of
                // dots. The dots appear whenever the list reaches a 12th entry, even if there are
                // exactly 12.
                string _Message = Locale.Instance["@_CFG NEW PARAMETERS FOUND"];
                _Message += "\nCNC --> [" + _CncNumber.ToString() + "]";
                for (int Cnt = 0; Cnt < _Parameters.Count; Cnt++)
                {
                    _Message += '\n' + _Parameters[Cnt].ParName;
                    if (Cnt > 10)
                    {
                        _Message += "\n.......";
                        break;
                    }


                }
                string _Caption = Locale.Instance["@_INFO"];
                MessageBoxResult _Res = MessageBox.Show(_Message, _Caption, MessageBoxButton.YesNo, MessageBoxImage.Warning);
                // Answering No adds nothing, and this function is called again on the next load or
                // import.
                if (_Res == MessageBoxResult.No) return;

            }
            for (int Cnt = 0; Cnt < _Parameters.Count; Cnt++)
            {
                ParMac _ParToAdd = CopyParameter(_Parameters[Cnt]);
                _MyData.ParMac.Add(_ParToAdd);
            }
            
        }
        /// <summary>
        /// Builds an independent ParMac with its own enum list, so later edits to either object do
        /// not affect the other. The source must have a non-null ParEnums.
        /// </summary>
        internal ParMac CopyParameter(ParMac _Source)
        {
            ParMac _AddPar = new ParMac(this);
            _AddPar.IsEnum = _Source.IsEnum;
            _AddPar.ParAddrCnc = _Source.ParAddrCnc;
            _AddPar.ParAxisIndex = _Source.ParAxisIndex;
            _AddPar.ParDescription = _Source.ParDescription;
            _AddPar.ParEnums = new List<EnumCs>();
            for (int Cnt = 0; Cnt < _Source.ParEnums.Count; Cnt++)
                _AddPar.ParEnums.Add(new EnumCs(_Source.ParEnums[Cnt].EnumDescr,_Source.ParEnums[Cnt].EnumValue));
            _AddPar.ParFamily = _Source.ParFamily;
            _AddPar.ParGroup = _Source.ParGroup;
            _AddPar.ParMaxValue = _Source.ParMaxValue;
            _AddPar.ParMinValue = _Source.ParMinValue;
            _AddPar.ParName = _Source.ParName;
            _AddPar.ParPasswordLevel = _Source.ParPasswordLevel;
            _AddPar.ParTransform = _Source.ParTransform;
            _AddPar.ParValue = _Source.ParValue;
            return _AddPar;

        }
        /// <summary>
        /// Returns copies of the templates of one family for a single axis or positioner. An index
        /// of 1000 or more is turned into a positioner number on both sides. Example: 1100 becomes
        /// (1100 − 1000) / 50 = 2.
        /// </summary>
        internal List<ParMac> _GetSingleDefaultFamily(string _Family, int _AxisNumber)
        {
            List<ParMac> _Parameters = new List<ParMac>();
            if (_AxisNumber >= 1000)
            {
                _AxisNumber -= 1000;
                _AxisNumber /= 50;
            }
            for (int Cnt = 0; Cnt < _DefaultParMac.Count; Cnt++)
            {

                int _NAxis = int.Parse(_DefaultParMac[Cnt].ParAxisIndex);
                if (_NAxis >= 1000)
                {
                    _NAxis -= 1000;
                    _NAxis /= 50;
                }
                if (_DefaultParMac[Cnt].ParFamily == _Family && _NAxis == _AxisNumber)
                {
                    ParMac _AddPar = CopyParameter(_DefaultParMac[Cnt]);
                    _Parameters.Add(_AddPar);
                }
            }
            return _Parameters;
        }
        /// <summary>
        /// Returns copies of the templates of one family whose axis or positioner number is below
        /// the given count. Templates with AxisIndex -1 always pass, so parameters not tied to an
        /// axis are always included.
        /// </summary>
        internal List<ParMac> _GetAllDefaultFamily(string _Family, int _AxesNumber)
        {
            List<ParMac> _Parameters = new List<ParMac>();
            for (int Cnt = 0; Cnt < _DefaultParMac.Count; Cnt++)
            {
                int _NAxis = int.Parse(_DefaultParMac[Cnt].ParAxisIndex);
                if (_NAxis >= 1000)
                {
                    _NAxis -= 1000;
                    _NAxis /= 50;
                }
                if (_DefaultParMac[Cnt].ParFamily == _Family && _NAxis < _AxesNumber)
                {
                    ParMac _AddPar = CopyParameter(_DefaultParMac[Cnt]);
                    _Parameters.Add(_AddPar);
                }
            }
            return _Parameters;
        }
        /// <summary>
        /// True when at least one parameter of the given family exists.
        /// </summary>
        internal bool _CheckFamily(string _Family, ParMaster _MyData)
        {
            for (int Cnt = 0; Cnt < _MyData.ParMac.Count; Cnt++)
            {
                if (_MyData.ParMac[Cnt].ParFamily == _Family)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Same as above, but also requires AxisIndex to parse to the given number. The raw value
        /// is compared, with no positioner decoding.
        /// </summary>
        internal bool _CheckFamily(string _Family, ParMaster _MyData, int _Naxis)
        {
            for (int Cnt = 0; Cnt < _MyData.ParMac.Count; Cnt++)
            {
                if (_MyData.ParMac[Cnt].ParFamily == _Family && int.Parse(_MyData.ParMac[Cnt].ParAxisIndex) == _Naxis)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Counts custom-family parameters. GetAddrFirstCustom adds this count to the base address
        /// to get the next free custom slot.
        /// </summary>
        private int _GetCustomNumber(ParMaster _MyData)
        {
            int _Number = 0;
            for (int Cnt = 0; Cnt < _MyData.ParMac.Count; Cnt++)
            {
                if (_MyData.ParMac[Cnt].ParFamily == PAR_CUSTOM)
                    _Number++;
            }

            return _Number;
        }

        /// <summary>
        /// Returns the highest positioner number plus one, or 0 when there are none. Example:
        /// AxisIndex values 1000 and 1060 decode to 0 and 1, giving 2.
        /// </summary>
        private int _GetPositionerNumber(ParMaster _MyData)
        {
            int _Number = -1;
            for (int Cnt = 0; Cnt < _MyData.ParMac.Count; Cnt++)
            {
                if (_MyData.ParMac[Cnt].ParFamily == PAR_POSITIONER)
                {
                    int _NAxis = int.Parse(_MyData.ParMac[Cnt].ParAxisIndex) - 1000;
                    _NAxis /= 50;
                    if (_NAxis > _Number) _Number = _NAxis;

                }
            }

            return _Number + 1;
        }

        #endregion
    }
}

/*
 * Shows a dialog that lists duplicated machine parameters for one CNC and removes the rows the
 * user ticks. It also manages, for each CNC, a list of parameter tabs shown in the main window's
 * tab combo and grid. MyData is indexed first by CNC (usually MyWindow.CncSelect), then by the
 * combo's zero-based selected index, then by the row in that tab's ParTabP list. Tabs are read
 * from the XML configuration in LoadData and written back in GetCfg, where each name is looked up
 * again in MyWindow.MyParMac. Both classes take grid styles from MyWindow.MyPanelStyle, keyed by
 * the style name stored in UsStyles.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Collections.Generic;
using System.Xml;
using StyleProp;

namespace UsConfig
{
    //Class 
    public partial class DuplicateWindow : Window
    {
        //Proprietà
        MainWindow MyWindow = null;
        /// <summary>
        /// This is the caller's own list object, so the RemovePar flags set by the check box
        /// handlers are visible to the caller after the dialog closes.
        /// </summary>
        List<DuplicatePar> Duplicate = null;
        /// <summary>
        /// These brushes are kept as fields, and SetStyle replaces their ImageSource and assigns
        /// them as the button backgrounds.
        /// </summary>
        private ImageBrush _BtnExit = new ImageBrush();
        private ImageBrush _BtnRemove = new ImageBrush();
        /// <summary>
        /// Filled in SetBinding and read by SetAllStyleBinding, so the constructor must call those
        /// two in that order.
        /// </summary>
        List<AutomaticSetBinding> MyObjBind = new List<AutomaticSetBinding>();
        /// <summary>
        /// The CNC number passed to MyParMac.RemovePar for every flagged row.
        /// </summary>
        int CncIndex = -1;
        //Costruttore
        public DuplicateWindow(MainWindow _MyWindow, List<DuplicatePar> _Duplicate, int _CncIndex)
        {
            // Window initialize
            MyWindow = _MyWindow;
            CncIndex = _CncIndex;
            Duplicate = _Duplicate;
            // The controls (MyGrid, the buttons, the grid) exist only after InitializeComponent,
            // so the binding and style steps must follow it.
            InitializeComponent();
            SetBinding();
            SetAllStyleBinding(MyObjBind);
            InitStyle();
            SetToolTip();
        }
        //Evento
        private void BtnRemove_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult to true tells the ShowDialog caller that the removal step ran;
            // Exit reports false.
            _RemoveSelect();
            DialogResult = true;
            Close();
        }
        private void BtnExit_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
        private void CheckRemove_Checked(object sender, RoutedEventArgs e)
        {
            // The sender is assumed to be a CheckBox whose Tag holds the row index (see _Remove).
            _Remove((CheckBox)sender, true);
        }
        private void CheckRemove_Unchecked(object sender, RoutedEventArgs e)
        {
            _Remove((CheckBox)sender, false);
        }
        //Metodi
        private void _RemoveSelect()
        {
            // Walks every row and removes by name only those whose RemovePar is true; unticked
            // rows are left alone.
            for (int i = 0; i < Duplicate.Count; i++)
            {
                if (Duplicate[i].RemovePar == false) continue;
                //Remove Par
                MyWindow.MyParMac.RemovePar(Duplicate[i].ParName, CncIndex);
            }
        }
        private void SetToolTip()
        {
            BtnExit.ToolTip = Locale.Instance["@_EXIT"];
            BtnRemove.ToolTip = "Remove All Parameters Selected";
        }
        private void SetBinding()
        {
            // The GetAllBinding instance is not kept; what it leaves in MyObjBind is what
            // SetAllStyleBinding later binds.
            GetAllBinding ClassGetAllBinding = new GetAllBinding(MyGrid, MyObjBind);
        }
        private void SetAllStyleBinding(List<AutomaticSetBinding> MyList)
        {
            Binding _Binding;
            for (int i = 0; i < MyList.Count; i++)
            {
                // Each entry binds the element's Style to the MyCmdObj property named by
                // BindingName. For example, an entry named UsGridStyle follows
                // MyCmdObj.UsGridStyle, so SetStyle restyles it just by assigning that property.
                _Binding = new Binding(MyList[i].BindingName);
                _Binding.Source = MyWindow.MyCmdObj;
                // The "as" cast yields null for anything that is not a FrameworkElement, and the
                // next line would then throw, so every entry must be a FrameworkElement.
                var _Obj = MyList[i].GetObjType as FrameworkElement;
                _Obj.DataContext = MyWindow.MyCmdObj;
                _Obj.SetBinding(FrameworkElement.StyleProperty, _Binding);
            }
        }
        private void InitStyle()
        {
            // Uses the style name saved in the environment, falling back to UsGreen.XAML when none
            // is stored.
            SetStyle(UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.XAML", 0));
        }
        private void SetStyle(string NameStyle)
        {
            //Descrizione : Modifica gli stili e le immagini dell'interfaccia
            string _RegistryKey = @"HKEY_CURRENT_USER\Software\Velrazo\ISONS\InstallPathUs";
            // Registry.GetValue returns null when the key is missing and the default when only the
            // value is missing; the ?? operator makes both cases fall back to the current
            // directory.
            string _Path = (string)Microsoft.Win32.Registry.GetValue(_RegistryKey, "ISONS", Environment.CurrentDirectory) ?? Environment.CurrentDirectory;
            // Stores the chosen name back, so later lookups such as ShowData resolve the same
            // style.
            UsStyles.Instance.MyUsEnvironment.SetValue("Style", NameStyle, 0);
            //Style
            object UsDefaultStyle = MyWindow.MyPanelStyle[NameStyle]["MainGridStyle"];
            MyWindow.MyCmdObj.UsGridStyle = (Style)UsDefaultStyle;
            UsDefaultStyle = MyWindow.MyPanelStyle[NameStyle]["ButtonCommandsStyle"];
            MyWindow.MyCmdObj.UsButtonCommandsStyle = (Style)UsDefaultStyle;
            //End Style
            //Plugin Image
            try
            {
                // Image resources are stored as Labels whose Content is a file name. With _Path
                // "C:\App" and Content "Exit.png", the URI becomes
                // C:\App\UsStyles\Images\Exit.png.
                UsDefaultStyle = MyWindow.MyPanelStyle[NameStyle]["ButtonGenericExit"];
                Label TempLabel = (Label)UsDefaultStyle;
                _BtnExit.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(_Path + @"\UsStyles\Images\" + TempLabel.Content.ToString(), UriKind.Absolute));
                BtnExit.Background = _BtnExit;
                UsDefaultStyle = MyWindow.MyPanelStyle[NameStyle]["ButtonGenericRemove"];
                TempLabel = (Label)UsDefaultStyle;
                _BtnRemove.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(_Path + @"\UsStyles\Images\" + TempLabel.Content.ToString(), UriKind.Absolute));
                BtnRemove.Background = _BtnRemove;
            }
            catch (Exception e)
            {
                // Any failure while building the two images is rethrown as a new Exception
                // carrying only the original message, prefixed with the text below.
                throw new Exception("UsConfig Image Load Error: " + e.Message);
            }
        }
        private void _Remove(CheckBox _Check, bool _State)
        {
            // The Tag text is parsed as the row index, so a Tag of "3" flags Duplicate[3]. A
            // non-numeric Tag throws FormatException.
            int _Index = int.Parse(_Check.Tag.ToString());
            Duplicate[_Index].RemovePar = _State;
        }
        internal void ShowData()
        {
            // The headers must still hold locale keys when this runs, because each one is replaced
            // by its translation.
            for (int i = 0; i < DataGridDuplicate.Columns.Count; i++) DataGridDuplicate.Columns[i].Header = Locale.Instance[DataGridDuplicate.Columns[i].Header.ToString()];
            string NameStyle = UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", 0);
            //Set style
            DataGridDuplicate.AutoGenerateColumns = false;
            DataGridDuplicate.Background = System.Windows.Media.Brushes.Transparent;
            DataGridDuplicate.MinRowHeight = 35;
            DataGridDuplicate.CanUserReorderColumns = false;
            DataGridDuplicate.CanUserResizeColumns = false;
            DataGridDuplicate.CanUserSortColumns = false;
            DataGridDuplicate.CanUserAddRows = false;
            DataGridDuplicate.HeadersVisibility = DataGridHeadersVisibility.Column;
            // The grid binds to the same Duplicate list that the check boxes and _RemoveSelect
            // use.
            DataGridDuplicate.ItemsSource = Duplicate;
            object _CellSt = MyWindow.MyPanelStyle[NameStyle]["UsDataGridCellStyle"];
            object _ViewSt = MyWindow.MyPanelStyle[NameStyle]["UsGridViewHeaderStyle"];
            DataGridDuplicate.CellStyle = (Style)_CellSt;
            DataGridDuplicate.FontSize = 12;
            // Stops before the last column, so only the earlier columns get size 14; each of them
            // must be a DataGridTextColumn or the cast throws.
            for (int i = 0; i < DataGridDuplicate.Columns.Count - 1; i++)
            {
                DataGridTextColumn _Temp = (DataGridTextColumn)DataGridDuplicate.Columns[i];
                _Temp.FontSize = 14;
            }
            DataGridDuplicate.ColumnHeaderStyle = (Style)_ViewSt;
        }
    }
    //Class
    public class ParTabMaster
    {
        //Col1
        public List<ParTab> ParTab { get; set; }
    }
    public class ParTab
    {
        //Col1
        public List<ParTabP> ParTabP { get; set; }
    }
    public class ParTabP
    {
        private UsTabPar MyTabPar = null;
        public ParTabP(UsTabPar _MyTabPar)
        {
            MyTabPar = _MyTabPar;
        }
        //Col1
        public string ParDescription { get; set; }
        //Col2
        public string ParName { get; set; }
    }
    /// <summary>
    /// One row of the duplicate dialog; RemovePar is toggled by the row's check box and read by
    /// _RemoveSelect.
    /// </summary>
    public class DuplicatePar
    {
        //Col1
        public int Index { get; set; }
        public string ParName { get; set; }
        public string ParAddrCnc { get; set; }
        //Col2
        public bool RemovePar { get; set; }
    }
    //Class
    public class UsTabPar
    {
        //Proprietà
        MainWindow MyWindow = null;
        /// <summary>
        /// Indexed by CNC, then ParTab by tab, then ParTabP by parameter row.
        /// </summary>
        internal List<ParTabMaster> MyData = null;
        //Costruttore
        public UsTabPar(MainWindow _MyWindow)
        {
            MyWindow = _MyWindow;
            // Attaches handlers to main-window controls, so creating a second instance for the
            // same window would make every click act twice.
            _SetEvents();
        }
        //Evento
        private void BtnRemoveTab_Click(object sender, RoutedEventArgs e)
        {
            _RemoveTab();
        }
        private void ComboTabNumber_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ShowData();
        }
        private void BtnAddTab_Click(object sender, RoutedEventArgs e)
        {
            _AddEmptyTab();
        }
        private void BtnRemovePar_Click(object sender, RoutedEventArgs e)
        {
            _RemovePar();
        }
        //Metodi
        internal void CopyInTab(int ParIndex, int TabIndex)
        {
            // Only the name and description are copied; GetCfg looks the rest up again by name
            // when saving.
            ParMac _Par = MyWindow.MyParMac.MyData[MyWindow.CncSelect].ParMac[ParIndex];
            ParTabP Test = new ParTabP(this);
            Test.ParName = _Par.ParName;
            Test.ParDescription = _Par.ParDescription;
            // Tabs added by _AddEmptyTab start with a null list, which is created here on first
            // use.
            if (MyData[MyWindow.CncSelect].ParTab[TabIndex].ParTabP == null) MyData[MyWindow.CncSelect].ParTab[TabIndex].ParTabP = new List<ParTabP>();
            //Check if Already in List
            for (int i = 0; i < MyData[MyWindow.CncSelect].ParTab[TabIndex].ParTabP.Count; i++)
            {
                // A name already in the tab is ignored silently and no refresh happens.
                if (MyData[MyWindow.CncSelect].ParTab[TabIndex].ParTabP[i].ParName == Test.ParName) return;
            }
            MyData[MyWindow.CncSelect].ParTab[TabIndex].ParTabP.Add(Test);
            // The refresh shows the combo's selected tab, which may be a different tab from
            // TabIndex.
            _RefreshList();
        }
        private void _RemovePar()
        {
            // Both selections are needed; the grid index maps directly into ParTabP because the
            // grid is bound to that list and sorting is disabled.
            if (MyWindow.DataGridTabPar.SelectedIndex == -1) return;
            if (MyWindow.ComboTabNumber.SelectedIndex == -1) return;
            string _Text = Locale.Instance["@_CFG REMOVE THE PARAMETER"];
            _Text = _Text + "\n" + MyData[MyWindow.CncSelect].ParTab[MyWindow.ComboTabNumber.SelectedIndex].ParTabP[MyWindow.DataGridTabPar.SelectedIndex].ParName;
            string _Title = Locale.Instance["@_WARNING"];
            MessageBoxResult _Result = MessageBox.Show(_Text, _Title, MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if (_Result == MessageBoxResult.No) return;
            //Remove Par
            MyData[MyWindow.CncSelect].ParTab[MyWindow.ComboTabNumber.SelectedIndex].ParTabP.RemoveAt(MyWindow.DataGridTabPar.SelectedIndex);
            _RefreshList();
        }
        private void _RemoveTab()
        {
            if (MyWindow.ComboTabNumber.SelectedIndex == -1) return;
            // The message shows the zero-based index, while the combo shows one-based labels:
            // selecting "2" asks about tab [1].
            string _Text = Locale.Instance["@_CFG REMOVE THE TAB"] + "[" + (MyWindow.ComboTabNumber.SelectedIndex).ToString() + "] ?";
            string _Title = Locale.Instance["@_WARNING"];
            MessageBoxResult _Result = MessageBox.Show(_Text, _Title, MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if (_Result == MessageBoxResult.No) return;
            //Remove Tab
            MyData[MyWindow.CncSelect].ParTab.RemoveAt(MyWindow.ComboTabNumber.SelectedIndex);
            // RefreshCombo rebuilds the labels and selects the first tab, which triggers ShowData
            // through SelectionChanged; _RefreshList then rebinds the grid.
            RefreshCombo();
            _RefreshList();
        }
        private void _AddEmptyTab()
        {
            // The new tab has a null ParTabP list. After the refresh the first tab is selected,
            // not the new one.
            MyData[MyWindow.CncSelect].ParTab.Add(new ParTab());
            RefreshCombo();
        }
        private void _SetEvents()
        {
            MyWindow.ComboTabNumber.SelectionChanged += ComboTabNumber_SelectionChanged;
            MyWindow.BtnRemoveTab.Click += BtnRemoveTab_Click;
            MyWindow.BtnAddTab.Click += BtnAddTab_Click;
            MyWindow.BtnRemovePar.Click += BtnRemovePar_Click;
        }
        internal void ShowData(bool Force = false)
        {
            // With Force false, a missing selection (-1) makes this a no-op. With Force true, the
            // check is skipped and the grid is bound to the ParTab list of the selected CNC
            // instead of a tab's parameters.
            int _Index = MyWindow.ComboTabNumber.SelectedIndex;
            if (Force == false)
            {
                if (_Index == -1) return;
            }
                
            // The column headers are translated in place, as in the dialog's ShowData.
            for (int i = 0; i < MyWindow.DataGridTabPar.Columns.Count; i++) MyWindow.DataGridTabPar.Columns[i].Header = Locale.Instance[MyWindow.DataGridTabPar.Columns[i].Header.ToString()];
            //Graphic
            string NameStyle = UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", 0);
            //Set style
            MyWindow.DataGridTabPar.AutoGenerateColumns = false;
            MyWindow.DataGridTabPar.Background = System.Windows.Media.Brushes.Transparent;
            MyWindow.DataGridTabPar.MinRowHeight = 35;
            MyWindow.DataGridTabPar.CanUserReorderColumns = false;
            MyWindow.DataGridTabPar.CanUserResizeColumns = false;
            MyWindow.DataGridTabPar.CanUserSortColumns = false;
            MyWindow.DataGridTabPar.CanUserAddRows = false;
            MyWindow.DataGridTabPar.HeadersVisibility = DataGridHeadersVisibility.Column;
            if (!Force) MyWindow.DataGridTabPar.ItemsSource = MyData[MyWindow.CncSelect].ParTab[_Index].ParTabP;
            else MyWindow.DataGridTabPar.ItemsSource = MyData[MyWindow.CncSelect].ParTab;
            object _CellSt = MyWindow.MyPanelStyle[NameStyle]["UsDataGridCellStyle"];
            object _ViewSt = MyWindow.MyPanelStyle[NameStyle]["UsGridViewHeaderStyle"];
            MyWindow.DataGridTabPar.CellStyle = (Style)_CellSt;
            MyWindow.DataGridTabPar.FontSize = 12;
            MyWindow.DataGridTabPar.ColumnHeaderStyle = (Style)_ViewSt;
        }
        internal void NewConfig()
        {
            // Replaces all data with a single empty CNC entry.
            MyData = new List<ParTabMaster>();
            AddCnc();
            ShowData(true);
        }
        internal void AddCnc()
        {
            // Appends an empty tab list for the new CNC, which becomes the last index in MyData.
            MyData.Add(new ParTabMaster());
            MyData[MyData.Count - 1].ParTab = new List<ParTab>();
            // The handler is detached while the items are cleared, so the resulting selection
            // change does not run ShowData; the combo stays disabled until RefreshCombo fills it.
            MyWindow.ComboTabNumber.SelectionChanged -= ComboTabNumber_SelectionChanged;
            MyWindow.ComboTabNumber.Items.Clear();
            MyWindow.ComboTabNumber.IsEnabled = false;
            MyWindow.ComboTabNumber.SelectionChanged += ComboTabNumber_SelectionChanged;
            _RefreshList();
        }
        private void _RefreshList()
        {
            // ItemsSource is cleared first because WPF throws on Items.Clear while an ItemsSource
            // is in use.
            MyWindow.DataGridTabPar.ItemsSource = null;
            MyWindow.DataGridTabPar.Items.Clear();
            if (MyWindow.ComboTabNumber.SelectedIndex == -1) return;
            MyWindow.DataGridTabPar.ItemsSource = MyData[MyWindow.CncSelect].ParTab[MyWindow.ComboTabNumber.SelectedIndex].ParTabP;
        }
        internal void RefreshCombo(bool SelectIndex = false)
        {
            // Clearing the items drops the selection to -1; the resulting ShowData call returns
            // early.
            MyWindow.ComboTabNumber.Items.Clear();
            MyWindow.ComboTabNumber.IsEnabled = false;
            // A CNC with no tab list gets an empty one, and the grid is bound to it through
            // ShowData(true).
            if (MyData[MyWindow.CncSelect].ParTab == null)
            {
                MyData[MyWindow.CncSelect].ParTab = new List<ParTab>();
                ShowData(true);
            }
            // Labels are one-based, so three tabs give "1", "2", "3". Selecting index 0 raises
            // SelectionChanged and shows the first tab.
            for (int i = 0; i < MyData[MyWindow.CncSelect].ParTab.Count; i++) MyWindow.ComboTabNumber.Items.Add((i + 1).ToString());
            if (MyWindow.ComboTabNumber.Items.Count > 0)
            {
                MyWindow.ComboTabNumber.IsEnabled = true;
                MyWindow.ComboTabNumber.SelectedIndex = 0;
            }
        }
        /// <summary>
        /// A linear search that returns the first ParMac whose name matches exactly, or null when
        /// none matches.
        /// </summary>
        private ParMac _GetPar(string _ParName, int _CnNumber)
        {
            for (int i = 0; i < MyWindow.MyParMac.MyData[_CnNumber].ParMac.Count; i++)
            {
                if (MyWindow.MyParMac.MyData[_CnNumber].ParMac[i].ParName == _ParName)
                {
                    return MyWindow.MyParMac.MyData[_CnNumber].ParMac[i];
                }
            }
            return null;
        }
        /// <summary>
        /// The AxesTabParameters node must already exist under _UserCnc, and elements are created
        /// from MyWindow._XmlUsCfg, so _UserCnc must belong to that document.
        /// </summary>
        internal bool GetCfg(int _CnNumber, XmlNode _UserCnc)
        {
            XmlNode _AxesTabParameters = _UserCnc.SelectSingleNode("AxesTabParameters");
            XmlElement _ParElement = null;

            for (int i = 0; i < MyData[_CnNumber].ParTab.Count; i++)
            {
                _ParElement = MyWindow._XmlUsCfg.CreateElement("Tab");
                XmlElement _ParEnabled = null;
                // Null lists are replaced with empty ones, so a tab without parameters is still
                // written as an empty Tab element.
                if (MyData[_CnNumber].ParTab[i].ParTabP == null) MyData[_CnNumber].ParTab[i].ParTabP = new List<ParTabP>();
                for (int q = 0; q < MyData[_CnNumber].ParTab[i].ParTabP.Count; q++)
                {
                    //Search par
                    string _Name = MyData[_CnNumber].ParTab[i].ParTabP[q].ParName;
                    ParMac _Temp = _GetPar(_Name, _CnNumber);
                    // Returns false at the first name no longer found in MyParMac; Tab elements
                    // already appended for earlier tabs stay in the document.
                    if (_Temp == null) return false;
                    //Add Param
                    _ParEnabled = MyWindow._XmlUsCfg.CreateElement("ParMac");
                    _ParEnabled.SetAttribute("Name", _Temp.ParName);
                    XmlElement _ParEnabledDescr = MyWindow._XmlUsCfg.CreateElement("Description");
                    _ParEnabledDescr.InnerText = _Temp.ParDescription;
                    _ParEnabled.AppendChild(_ParEnabledDescr);
                    //Group
                    _ParEnabledDescr = MyWindow._XmlUsCfg.CreateElement("Group");
                    _ParEnabledDescr.InnerText = _Temp.ParGroup;
                    _ParEnabled.AppendChild(_ParEnabledDescr);
                    //End Group
                    _ParEnabled.SetAttribute("DefaultValue", _Temp.ParValue);
                    _ParEnabled.SetAttribute("CnCaddress", _Temp.ParAddrCnc);
                    _ParEnabled.SetAttribute("Transform", _Temp.GetValueTransoform());
                    _ParEnabled.SetAttribute("MinValue", _Temp.ParMinValue);
                    _ParEnabled.SetAttribute("MaxValue", _Temp.ParMaxValue);
                    _ParEnabled.SetAttribute("PassWordLevel", _Temp.ParPasswordLevel);
                    _ParEnabled.SetAttribute("IsEnum", _Temp.IsEnum);
                    _ParEnabled.SetAttribute("ParFamily", _Temp.ParFamily);
                    _ParEnabled.SetAttribute("AxisIndex", _Temp.ParAxisIndex);
                    // Only the exact text "TRUE" adds the Enums block, with one Enum child per
                    // entry in ParEnums.
                    if (_Temp.IsEnum == "TRUE")
                    {
                        _ParEnabledDescr = MyWindow._XmlUsCfg.CreateElement("Enums");
                        for (int m = 0; m < _Temp.ParEnums.Count; m++)
                        {
                            XmlElement _EnumElem = MyWindow._XmlUsCfg.CreateElement("Enum");
                            _EnumElem.SetAttribute("EnumPar", _Temp.ParEnums[m].EnumDescr);
                            _EnumElem.SetAttribute("Value", _Temp.ParEnums[m].EnumValue);
                            _ParEnabledDescr.AppendChild(_EnumElem);
                        }
                        _ParEnabled.AppendChild(_ParEnabledDescr);
                    }
                    _ParElement.AppendChild(_ParEnabled);
                   
                }
                //Add List
                _AxesTabParameters.AppendChild(_ParElement);
            }
            return true;
        }
        //Metodi Importazione
        internal void ImportData()
        {
            // Creates one empty entry per CNC without touching the combo or the grid.
            MyData = new List<ParTabMaster>();
            for (int i = 0; i < MyWindow.NumberOfCnc; i++) MyData.Add(new ParTabMaster() { ParTab = new List<ParTab>() });
        }
        //Metodi Lettura file
        internal void LoadData()
        {
            MyData = new List<ParTabMaster>();
            XmlNode RootXML = MyWindow._XmlUsCfg.SelectSingleNode("UsConfiguration");
            // Expects nodes UserCnc_0 up to NumberOfCnc - 1; if one is missing, CncNode is null
            // and the next lookup throws.
            for (int i = 0; i < MyWindow.NumberOfCnc; i++)
            {
                //Creo Una classe per Cnc
                MyData.Add(new ParTabMaster() { ParTab = new List<ParTab>() });
                //--------------------
                XmlNode CncNode = RootXML.SelectSingleNode("UserCnc_" + i.ToString());
                XmlNode AxesTabNode = CncNode.SelectSingleNode("AxesTabParameters");
                // A CNC without AxesTabParameters, or without Tab children, keeps the empty tab
                // list created above.
                if (AxesTabNode == null) continue;
                XmlNodeList TabList = AxesTabNode.SelectNodes("Tab");
                if (TabList.Count == 0) continue;
                MyData[i].ParTab = new List<ParTab>();
                for (int k = 0; k < TabList.Count; k++)
                {
                    MyData[i].ParTab.Add(new ParTab());
                    XmlNodeList TabType = TabList[k].SelectNodes("ParMac");
                    MyData[i].ParTab[k].ParTabP = new List<ParTabP>();
                    for (int q = 0; q < TabType.Count; q++)
                    {
                        ParTabP Test = new ParTabP(this);
                        XmlNode BooleanNode = TabType[q];
                        // Each ParMac node must have a Name attribute and a Description child;
                        // only these two are loaded into the tab.
                        Test.ParName = BooleanNode.Attributes.GetNamedItem("Name").Value.ToString();
                        XmlNode ChildNode = BooleanNode.SelectSingleNode("Description");
                        Test.ParDescription = ChildNode.InnerText;
                        MyData[i].ParTab[k].ParTabP.Add(Test);
                    }
                }
            }
            // Fills the combo for MyWindow.CncSelect only, selecting its first tab when it has
            // any.
            RefreshCombo();
        }
    }
}

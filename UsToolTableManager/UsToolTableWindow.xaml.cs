/*
 * Loads the current CNC's tool table from the ToolTable section of IsoUs.cfg, shows it in an
 * editable DataGrid and writes edits back as XML. Each Table node becomes a UsToolPar. The first
 * node is held apart as _PosZero, and the rest fill ToolList, which is the grid's ItemsSource.
 * PreparingCellForEdit and BeginningEdit limit cell input to numbers, CellEditEnding stores the
 * edits, and Up and Down swap row contents. Save puts _PosZero back in front so that rows line up
 * with the Table nodes again. Editing is enabled only while the CNC is not running and the
 * password level is at least 1.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using UsWork;
using StyleProp;
using UsToolTableManager;
using System.Xml;
using System.ComponentModel;
using UsPassWord;
using System.Windows.Input;

namespace UsToolTableManager
{
    #region CLASSES - UsToolPar

    /// <summary>
    /// One table row: ToolIndex is the position shown in the first column, Name is the tool name,
    /// and _AllData holds the comma-separated values of its Table node, of which the grid binds the
    /// first five through AllData[0] to AllData[4].
    /// </summary>
    public class UsToolPar
    {
        public int ToolIndex { get; set; }
        public string Name { get; set; }
        public string[] AllData { get { return _AllData; } }

        /// <summary>
        /// Twenty slots; AddTool fills every one and SaveTab writes every one back, so this length
        /// fixes the number of fields per Table node.
        /// </summary>
        public string[] _AllData = new string[20];
    }
    #endregion

    /// <summary>
    /// Logica di interazione per UsToolTableWindow.xaml
    /// </summary>
    public partial class UsToolTableWindow : Window
    {
        private GestUsToolTableManager MyTableManager;
        /// <summary>
        /// Filled by SetBinding with elements found under MyGrid; SetAllStyleBinding then binds
        /// each element's Style to a MyCmdObj property.
        /// </summary>
        private List<AutomaticSetBinding> MyObjBind = new List<AutomaticSetBinding>();
        internal CmdObj MyCmdObj;
        internal PanelStyle MyPanelStyle;
        /// <summary>
        /// These brushes are reused on every SetStyle call; only their ImageSource is replaced.
        /// </summary>
        private ImageBrush _BtnExit = new ImageBrush();
        private ImageBrush _BtnSave = new ImageBrush();
        private ImageBrush _BtnDown = new ImageBrush();
        private ImageBrush _BtnUp = new ImageBrush();

        /// <summary>
        /// Tools shown in the grid, without the first Table node, which is kept in _PosZero.
        /// </summary>
        private List<UsToolPar> ToolList = new List<UsToolPar>();
        private UsToolPar _PosZero = null;
        /// <summary>
        /// The editing TextBox that currently has the numeric input handlers attached; it is
        /// replaced each time a cell is prepared for editing.
        /// </summary>
        private TextBox MyText = new TextBox();
        /// <summary>
        /// Set per column in PreparingCellForEdit and passed to CheckIsNumeric: true for decimal
        /// columns, false for integer-only ones.
        /// </summary>
        private bool _IsDouble = false;
        private bool _IsString = false;
        private bool _FirstTime = false;

        #region INITIALIZE
        /// <summary>
        /// Order matters. InitializeComponent creates the named controls that every later step
        /// uses. SetBinding must fill MyObjBind before SetAllStyleBinding reads it.
        /// DynamicLoadStyles replaces MyPanelStyle with the shared set before InitStyle and
        /// ShowTool look styles up in it.
        /// </summary>
        public UsToolTableWindow(GestUsToolTableManager _MyTableManager)
        {
            MyTableManager = _MyTableManager;
            // Styles
            InitializeComponent();
            MyCmdObj = new CmdObj();
            MyPanelStyle = new PanelStyle();
            // Localization
            SetToolTip();
            Translate();
            // Bindings
            SetBinding();
            SetAllStyleBinding(MyObjBind);
            // DynamicLoadstyle
            DynamicLoadStyles();
            // Init Style
            InitStyle();
            // Load Tools
            LoadTools();
            // Data Context
            DataContext = MyCmdObj;
            // Inizializzazioni
            PassWord.MyIso = MyTableManager.MyManager.MyIsoUs;
            PassWord.UsPassWordChanged += new EventHandler<UsPassWordArgs>(PassWord_UsPassWordChanged);
            MyTableManager.MyManager.MyIsoUs.RunStopChanged += new EventHandler<BoolArgs>(MyIsoUs_RunStopChanged);
            // Initial enable state: false while the CNC is running or the password level is below
            // 1, otherwise true; the two handlers subscribed just above keep it current
            // afterwards.
            if (MyTableManager.MyManager.MyIsoUs.UsCnCStatusWord.IsStatusRun)
                MyCmdObj.UsToolEnable = false;
            else if (PassWord.PassWordLevelOk < 1) MyCmdObj.UsToolEnable = false;
            else MyCmdObj.UsToolEnable = true;
        }
        #endregion

        #region BUTTONS CLICK
        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            Save();
        }

        private void BtnUp_Click(object sender, RoutedEventArgs e)
        {
            MoveTool(true);
        }

        private void BtnDown_Click(object sender, RoutedEventArgs e)
        {
            MoveTool(false);
        }

		/// <summary>
		/// Blank input is stored as "0". Column 1 writes Name, and columns 2 to 6 write
		/// _AllData[DisplayIndex - 2]. For example, the speed column (DisplayIndex 4) sets
		/// _AllData[2], which matches its AllData[2] binding. Column 0 never arrives here because
		/// BeginningEdit cancels it.
		/// </summary>
		private void _DataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            UsToolPar Tool = (UsToolPar)e.EditingElement.DataContext;
            // Every column is a DataGridTextColumn, so the editing element is a TextBox.
            TextBox Text = ((TextBox)e.EditingElement);
            if (Text.Text.Trim() == "") Text.Text = "0";
            if (e.Column.DisplayIndex == 1)
                Tool.Name = Text.Text;
            else
                Tool._AllData[(e.Column.DisplayIndex - 2)] = Text.Text;
        }

        #endregion

        #region PRIVATE
        private void BtnExit_Click(object sender, RoutedEventArgs e)
        {
               this.Close();
        }

        /// <summary>
        /// After a Yes answer, _PosZero is put back at index 0 only for the duration of SaveTab, so
        /// that ToolList[i] pairs with the i-th Table node. It is then removed again so the grid
        /// keeps showing only the other tools.
        /// </summary>
        private void Save()
        {
            string Messaggio = Locale.Instance["@_SAVE TOOLS DATA"];
            string Titolo = Locale.Instance["@_WARNING"];
            MessageBoxResult mbr = MessageBox.Show(Messaggio, Titolo, MessageBoxButton.YesNo, MessageBoxImage.Warning);

            if (mbr == MessageBoxResult.No) return;
            if (!_FirstTime)
            {
                _FirstTime = true;
            }
            ToolList.Insert(0, _PosZero);
            SaveTab();
            ToolList.RemoveAt(0);
        }

        /// <summary>
        /// Reloads IsoUs.cfg and walks UserCnc_&lt;index&gt;/ToolTable/Table in document order. For
        /// each list entry it overwrites that node's Name attribute and its text. Any exception
        /// raised while loading, looking up or saving ends in a SAVE ERROR message box.
        /// </summary>
        public void SaveTab()
        {
            try
            {
                XmlDocument ConfigXML = new XmlDocument();
                ConfigXML.XmlResolver = null;
                string _FileUserCnC = MyTableManager.MyManager.MyIsoUs.GetPathIsoUs + "\\IsoUs.cfg";
                ConfigXML.Load(_FileUserCnC);
                XmlNode UsConfiguration = ConfigXML.SelectSingleNode("UsConfiguration");
                XmlNode UserCnc = UsConfiguration.SelectSingleNode("UserCnc_" + MyTableManager.MyManager.MyIsoUs.GetIndexCnC.ToString());
                XmlNode ToolTable = UserCnc.SelectSingleNode("ToolTable");

                XmlNodeList Fil = ToolTable.SelectNodes("Table");
                for (int i = 0; i < ToolList.Count; i++)
                {
                    XmlNode Table = Fil[i];
                    XmlAttribute Attr = ConfigXML.CreateAttribute("Name");
                    Attr.Value = ToolList[i].Name;
                    Fil[i].Attributes.SetNamedItem(Attr);
                    string Dato = "";
                    for (int k = 0; k < ToolList[i]._AllData.Length; k++)
                        Dato = Dato + "," + ToolList[i]._AllData[k];
                    // Each field is prefixed with a comma, and the leading comma is removed here.
                    // For example, fields 5, 30 and 1200 build ",5,30,1200", which becomes
                    // "5,30,1200".
                    Dato = Dato.Remove(0, 1);
                    Fil[i].InnerText = Dato;
                }
                // The result goes to IsoUs.cfg_tmp beside the source; IsoUs.cfg itself, which
                // LoadTools reads, is not changed by this method.
                ConfigXML.Save(_FileUserCnC + "_tmp");
            }
            catch
			{
                MessageBox.Show("SAVE ERROR", "ERROR", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
        /// <summary>
        /// Does nothing when no row is selected, when moving up from the first row, or when moving
        /// down from the last row; otherwise the neighbouring row becomes the destination.
        /// </summary>
        private void MoveTool(bool _Direction)
        {
            if (MyDataGrid.SelectedIndex < 0) return;

            int Dest;
            if (_Direction)
            {
                if (MyDataGrid.SelectedIndex < 1) return;
                Dest = MyDataGrid.SelectedIndex - 1;
            }
            else
            {
                if (MyDataGrid.SelectedIndex == ToolList.Count - 1) return;
                Dest = MyDataGrid.SelectedIndex + 1;
            }
            MoveUpDown(MyDataGrid.SelectedIndex, Dest);
        }
        /// <summary>
        /// Swaps Name and all _AllData values between the two rows but leaves each ToolIndex in
        /// place. Position numbers therefore stay 1..n while the tool data moves between them.
        /// </summary>
        private void MoveUpDown(int _Source,int _Dest)
        {
            string[] _VetSave = new string[ToolList[_Dest]._AllData.Length];
            string _NameSave = ToolList[_Dest].Name;

            ToolList[_Dest]._AllData.CopyTo(_VetSave, 0);
            ToolList[_Source]._AllData.CopyTo(ToolList[_Dest]._AllData, 0);
            ToolList[_Dest].Name = ToolList[_Source].Name;
            _VetSave.CopyTo(ToolList[_Source]._AllData, 0);
            ToolList[_Source].Name = _NameSave;
            
            // List<UsToolPar> raises no change notifications, so the source is detached and
            // reattached to make the grid show the swapped rows. Reselecting _Dest lets repeated
            // clicks keep moving the same tool.
            MyDataGrid.ItemsSource = null;
            MyDataGrid.Items.Clear();
            MyDataGrid.ItemsSource = ToolList;
            MyDataGrid.SelectedIndex = _Dest;
        }

        /// <summary>
        /// Reads the same XML path that SaveTab walks. Each Table node's text, split on commas, and
        /// its Name attribute go to AddTool, and then the grid is built. Every Table node needs a
        /// Name attribute. There is no try/catch here, so a missing file or section raises an
        /// exception from the window constructor.
        /// </summary>
        private void LoadTools()
        {
            string _FileUserCnC = MyTableManager.MyManager.MyIsoUs.GetPathIsoUs + "\\IsoUs.cfg";
            XmlDocument ConfigXML = new XmlDocument();
            ConfigXML.XmlResolver = null;
            ConfigXML.Load(_FileUserCnC);
            XmlNode UsConfiguration = ConfigXML.SelectSingleNode("UsConfiguration");
            XmlNode UserCnc = UsConfiguration.SelectSingleNode("UserCnc_" + MyTableManager.MyManager.MyIsoUs.GetIndexCnC.ToString());
            XmlNode ToolTable = UserCnc.SelectSingleNode("ToolTable");
            XmlNodeList Fil = ToolTable.SelectNodes("Table");
            for (int i = 0; i < Fil.Count; i++)
                AddTool(Fil[i].InnerText.Split(new char[] { ',' }), Fil[i].Attributes.GetNamedItem("Name").Value.ToString());
            ShowTool();
            
        }
        /// <summary>
        /// Builds seven columns in a fixed order: position, name, then AllData[0] to AllData[4].
        /// The edit handlers identify cells by DisplayIndex, so the column order must stay as
        /// added, and user reordering is switched off.
        /// </summary>
        private void ShowTool()
        {
            // Locale
            string _ToolPos = Locale.Instance["@_TOOL POS"];
            string _ToolName = Locale.Instance["@_TOOL NAME"];
            string _ToolDiameter = Locale.Instance["@_TOOL DIAMETER"];
            string _ToolLen = Locale.Instance["@_TOOL LEN"];
            string _ToolSpeed = Locale.Instance["@_TOOL SPEED"];
            string _ToolCloneTool = Locale.Instance["@_TOOL CLONE"];
            string _ToolUser = Locale.Instance["@_TOOL USER"];

            string MyDefStyle = UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", 0);

            MyDataGrid.Margin = new Thickness(1, 1, 1, 1);
            MyDataGrid.AutoGenerateColumns = false;

            DataGridTextColumn _Pos = new DataGridTextColumn
            {
                Header = _ToolPos,
                Binding = new Binding("ToolIndex")
            };
            DataGridTextColumn _Name = new DataGridTextColumn
            {
                Header = _ToolName,
                Binding = new Binding("Name")
            };
            DataGridTextColumn _Diameter = new DataGridTextColumn
            {
                Header = _ToolDiameter,
                Binding = new Binding("AllData[0]")
            };
            DataGridTextColumn _Len = new DataGridTextColumn
            {
                Header = _ToolLen,
                Binding = new Binding("AllData[1]")
            };
            DataGridTextColumn _Speed = new DataGridTextColumn
            {
                Header = _ToolSpeed,
                Binding = new Binding("AllData[2]")
            };
            DataGridTextColumn _Clone = new DataGridTextColumn
            {
                Header = _ToolCloneTool,
                Binding = new Binding("AllData[3]")
            };
            DataGridTextColumn _User = new DataGridTextColumn
            {
                Header = _ToolUser,
                Binding = new Binding("AllData[4]")
            };

            MyDataGrid.Background = Brushes.Transparent;
            MyDataGrid.MinRowHeight = 35;

            MyDataGrid.CanUserReorderColumns = false;
            MyDataGrid.CanUserResizeColumns = false;
            MyDataGrid.CanUserSortColumns = false;
            MyDataGrid.CanUserAddRows = false;

            MyDataGrid.Columns.Add(_Pos);
            MyDataGrid.Columns.Add(_Name);
            MyDataGrid.Columns.Add(_Diameter);
            MyDataGrid.Columns.Add(_Len);
            MyDataGrid.Columns.Add(_Speed);
            MyDataGrid.Columns.Add(_Clone);
            MyDataGrid.Columns.Add(_User);
            MyDataGrid.CellEditEnding += new EventHandler<DataGridCellEditEndingEventArgs>(_DataGrid_CellEditEnding);

            // Star widths split the grid width in proportion to these values, out of 6.6 parts in
            // total: the position column gets 0.4 parts, the name column 1.2 and each value column
            // 1.
            MyDataGrid.Columns[0].Width = new DataGridLength(0.4, DataGridLengthUnitType.Star);
            MyDataGrid.Columns[1].Width = new DataGridLength(1.2, DataGridLengthUnitType.Star);
            MyDataGrid.Columns[2].Width = new DataGridLength(1, DataGridLengthUnitType.Star);
            MyDataGrid.Columns[3].Width = new DataGridLength(1, DataGridLengthUnitType.Star);
            MyDataGrid.Columns[4].Width = new DataGridLength(1, DataGridLengthUnitType.Star);
            MyDataGrid.Columns[5].Width = new DataGridLength(1, DataGridLengthUnitType.Star);
            MyDataGrid.Columns[6].Width = new DataGridLength(1, DataGridLengthUnitType.Star);

            MyDataGrid.HeadersVisibility = DataGridHeadersVisibility.Column;
            MyDataGrid.BeginningEdit += new EventHandler<DataGridBeginningEditEventArgs>(_DataGrid_BeginningEdit);
            MyDataGrid.PreparingCellForEdit += new EventHandler<DataGridPreparingCellForEditEventArgs>(_DataGrid_PreparingCellForEdit);
            MyDataGrid.ItemsSource = ToolList;

            // Cell and header styles come from the style set named by the Style environment value
            // read for index 0.
            object _PanelStyle = MyPanelStyle[MyDefStyle]["UsDataGridCellStyle"];
            object _DataGridColumnHeaderStyle = MyPanelStyle[MyDefStyle]["UsGridViewHeaderStyle"];

            MyDataGrid.CellStyle = (Style)_PanelStyle;
            MyDataGrid.ColumnHeaderStyle = (Style)_DataGridColumnHeaderStyle;
        }
        /// <summary>
        /// Expects at least 20 values in _Par and copies the first 20. The first call becomes
        /// _PosZero with ToolIndex 0 and is not added to the list. Later calls get ToolList.Count +
        /// 1, so the second node gets 1 and the third gets 2.
        /// </summary>
        private void AddTool(string[] _Par, string _Name)
        {
            UsToolPar _PtrTool = new UsToolPar();
            _PtrTool.ToolIndex = (ToolList.Count + 1);
            _PtrTool.Name = _Name;
            for (int i = 0; i < 20; i++)
                _PtrTool._AllData[i] = _Par[i];
            if (_PosZero == null)
            {
                _PtrTool.ToolIndex--;
                _PosZero = _PtrTool;
            }
            else    ToolList.Add(_PtrTool);
        }

        /// <summary>
        /// Stores the style name for the current CNC index and sets the grid and button styles on
        /// MyCmdObj, which the style bindings apply to the controls. It then loads the four button
        /// images from UsStyles\Images under the current directory, taking each file name from the
        /// Label content stored under its key. An image failure is rethrown as a new Exception with
        /// a prefixed message.
        /// </summary>
        private void SetStyle(string NameStyle)
        {
            UsStyles.Instance.MyUsEnvironment.SetValue("Style", NameStyle, MyTableManager.MyManager.MyIsoUs.GetIndexCnC);
            object PanelStyle;
            Label _Path;
           
            PanelStyle = MyPanelStyle[NameStyle]["MainGridStyle"];
            MyCmdObj.UsGridStyle = (Style)PanelStyle;
            PanelStyle = MyPanelStyle[NameStyle]["ButtonCommandsStyle"];
            MyCmdObj.UsButtonCommandsStyle = (Style)PanelStyle;
            try
            {
                PanelStyle = MyPanelStyle[NameStyle]["ButtonGenericExit"];
                _Path = (Label)PanelStyle;
                _BtnExit.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + @"\UsStyles\Images\" + _Path.Content,
                       UriKind.Absolute));
                BtnExit.Background = _BtnExit;

                PanelStyle = MyPanelStyle[NameStyle]["ButtonSaveGcode"];
                _Path = (Label)PanelStyle;
                _BtnSave.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + @"\UsStyles\Images\" + _Path.Content,
                       UriKind.Absolute));
                BtnSave.Background = _BtnSave;

                PanelStyle = MyPanelStyle[NameStyle]["ButtonGenericMoveUp"];
                _Path = (Label)PanelStyle;
                _BtnUp.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + @"\UsStyles\Images\" + _Path.Content,
                   UriKind.Absolute));
                BtnUp.Background = _BtnUp;

                PanelStyle = MyPanelStyle[NameStyle]["ButtonGenericMoveDown"];
                _Path = (Label)PanelStyle;
                _BtnDown.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + @"\UsStyles\Images\" + _Path.Content,
                   UriKind.Absolute));
                BtnDown.Background = _BtnDown;
            }
            catch (Exception e)
            {
                throw new Exception("UsToolTableManager Image Load Error: " + e.Message);
            }
        }
        /// <summary>
        /// Applies the style name stored for the current CNC index; SetStyle writes that same name
        /// back.
        /// </summary>
        private void InitStyle()
        {
            SetStyle(UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml",
                MyTableManager.MyManager.MyIsoUs.GetIndexCnC));
        }
        private void DynamicLoadStyles()
        {
            //Recupero gli stili dal files di riferimento
            UsStyles UsStylesLoader;
            UsStylesLoader = UsStyles.Instance;
            
            MyPanelStyle = UsStylesLoader.MyPanelStyle;
        }
        /// <summary>
        /// Binds each collected element's Style to the MyCmdObj property named by its BindingName,
        /// so assignments such as MyCmdObj.UsGridStyle in SetStyle restyle those controls.
        /// </summary>
        private void SetAllStyleBinding(List<AutomaticSetBinding> MyList)
        {
            for (int i = 0; i < MyList.Count; i++)
            {
                Binding MyBinding = new Binding(MyList[i].BindingName);
                MyBinding.Source = MyCmdObj;
                FrameworkElement MyRif = MyList[i].GetObjType as FrameworkElement;
                MyRif.SetBinding(FrameworkElement.StyleProperty, MyBinding);
            }
        }
        private void SetBinding()
        {
            GetAllBinding MyGet = new GetAllBinding(MyGrid, MyObjBind);
        }
        private void SetToolTip()
        {
            // Exit
            BtnExit.ToolTip = Locale.Instance["@_EXIT"];
            BtnUp.ToolTip = Locale.Instance["@_TOOL UP"];
            BtnDown.ToolTip = Locale.Instance["@_TOOL DOWN"];
            BtnSave.ToolTip = Locale.Instance["@_TOOL SAVE"];
        }
        private void Translate()
        {
            // Titolo
            Title = Locale.Instance["@_TOOLS TABLE MANAGER"];
        }
        /// <summary>
        /// Sets UsToolEnable from the run flag alone; the password level is checked in
        /// PassWord_UsPassWordChanged and, for each edit, in _DataGrid_BeginningEdit.
        /// </summary>
        private void MyIsoUs_RunStopChanged(object sender, BoolArgs e)
        {
            MyCmdObj.UsToolEnable = !MyTableManager.MyManager.MyIsoUs.UsCnCStatusWord.IsStatusRun;
        }
        /// <summary>
        /// Same rule as the constructor: a running CNC or a password level below 1 disables
        /// editing.
        /// </summary>
        private void PassWord_UsPassWordChanged(object sender, UsPassWordArgs e)
        {
            if (MyTableManager.MyManager.MyIsoUs.UsCnCStatusWord.IsStatusRun)
            {
                MyCmdObj.UsToolEnable = false;
                return;
            }
            if (PassWord.PassWordLevelOk < 1) MyCmdObj.UsToolEnable = false;
            else MyCmdObj.UsToolEnable = true;
        }
        #endregion

		#region KEYBOARD AND MOUSE

        private void MyText_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            MyTableManager.MyManager.MyIsoUs.UsUtility.CheckIsNumeric(e, MyText.Text, _IsDouble, false);
        }

        /// <summary>
        /// Columns 4 and 5 (speed and clone, AllData[2] and AllData[3]) take integers only; the
        /// other value columns take decimals. The handlers are removed from the previous TextBox
        /// before the new one is hooked, so only the cell being edited is filtered. The name column
        /// gets no handlers and accepts any text.
        /// </summary>
        private void _DataGrid_PreparingCellForEdit(object sender, DataGridPreparingCellForEditEventArgs e)
        {
            _IsString = false;
            if (e.Column.DisplayIndex == 4 || e.Column.DisplayIndex == 5)
                _IsDouble = false;
            else
                _IsDouble = true;

            if (MyText != null)
            {
                MyText.PreviewTextInput -= MyText_PreviewTextInput;
                MyText.PreviewKeyDown -= MyText_PreviewKeyDown;
                MyText = null;
            }
            if (e.Column.DisplayIndex == 1)
            {
                _IsString = true;// Colonna nome "solo per muoverci fra i campi"
            }
            else
            {
                MyText = ((TextBox)e.EditingElement);
                MyText.PreviewTextInput += new TextCompositionEventHandler(MyText_PreviewTextInput);
                MyText.PreviewKeyDown += new KeyEventHandler(MyText_PreviewKeyDown);
            }
        }

        /// <summary>
        /// Blocks spaces in the value cells; the name column has no such handler.
        /// </summary>
        private void MyText_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
                e.Handled = true;
        }

        /// <summary>
        /// Cancels every edit below password level 1 and any edit of the position column, and the
        /// name column is let through unchecked. For value columns started by typing, the first
        /// character goes through CheckIsNumeric, and the edit is cancelled if that marks it
        /// handled. For edits started another way, the cast or the Text read throws, and the empty
        /// catch lets the edit go ahead.
        /// </summary>
        private void _DataGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            if (PassWord.PassWordLevelOk < 1 || e.Column.DisplayIndex == 0)  // Colonna numero
            {
                e.Cancel = true;
                return;
            }
            if (e.Column.DisplayIndex == 1)
                return;

            try
            {
                TextCompositionEventArgs te = (TextCompositionEventArgs)e.EditingEventArgs;
                MyTableManager.MyManager.MyIsoUs.UsUtility.CheckIsNumeric((TextCompositionEventArgs)e.EditingEventArgs,
                    te.Text, _IsDouble, false);
                e.Cancel = e.EditingEventArgs.Handled;
            }
            catch
            {

            }
        }
        #endregion

        /// <summary>
        /// Clearing ToolWin lets GestUsToolTableManager.ShowWindow create a new window on the next
        /// tile click.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            PassWord.UsPassWordChanged -= PassWord_UsPassWordChanged;
            MyTableManager.ToolWin = null;
        }

    }
}

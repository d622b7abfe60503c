/*
 * Shows one tab per mask from the editor's G-code management, each holding a two-column grid of
 * descriptions and values built from that mask's numeric variables and enumerations. Numeric cells
 * are filtered while typing and clamped to their limits when the edit ends. Enumeration cells open
 * a ComboWin placed over the cell instead. OK rewrites the source line of every entry in the
 * editor document as "name=value //description". Exit only closes the window. Both buttons, the
 * main grid and each tab get their Style through bindings to the editor's command object, which
 * SetStyle fills from the chosen style set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Collections.ObjectModel;
using ICSharpCode.AvalonEdit.Document;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using StyleProp;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Globalization;

namespace UsGcodeEditor
{
    public partial class InputMaskWindow : System.Windows.Window  {
       
        /// <summary>
        /// Elements whose Style is bound to a command-object property, collected by SetBinding and
        /// InitMask before SetAllStyleBinding runs over the list.
        /// </summary>
        private List<AutomaticSetBinding> MyObjBind = new List<AutomaticSetBinding>();
        private UsEditor MyUsEditor;        
        private ImageBrush BtExit;
        private ImageBrush BtOk;
        private string _DescrHeader;
        private string _ValHeader;
        /// <summary>
        /// Set by _DataGrid_PreparingCellForEdit for the numeric cell being edited and read by
        /// MyText_PreviewTextInput on each keystroke.
        /// </summary>
        private int NDecimalPoint = 0;
        private bool AcceptNegativeValue = true;
        private ObservableCollection<UsDataInputMask> _DataInputMask = new ObservableCollection<UsDataInputMask>();
        /// <summary>
        /// The TextBox of the numeric cell being edited, tracked so its keystroke handler can be
        /// detached when another cell starts editing.
        /// </summary>
        private TextBox MyText = new TextBox();
        /// <summary>
        /// The open enumeration chooser, if any; it is closed before a new one opens and whenever
        /// the cell selection changes.
        /// </summary>
        internal ComboWin MyComboWin = null;
        /// <summary>
        /// Order matters: the tabs from InitMask must be in MyObjBind before SetAllStyleBinding
        /// runs, and the grids must exist before InitStyle assigns their cell and header styles.
        /// </summary>
        public InputMaskWindow(UsEditor _MyUsEditor)
        {

            InitializeComponent();
            MyUsEditor = _MyUsEditor;
            SetBinding();
            InitMask(true);
            SetAllStyleBinding(MyObjBind);
            DynamicLoadStyles();
            InitStyle();
                       
            
        }
        /// <summary>
        /// Commits a numeric cell: an unparsable entry reverts to the stored default, and a parsed
        /// one is clamped to the mask's range and saved into the mask object at once. The document
        /// itself changes only on OK. Enumeration cells are left to ComboWin.
        /// </summary>
        void _DataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            UsDataInputMask Mask = (UsDataInputMask)e.EditingElement.DataContext;
            if (e.EditAction == DataGridEditAction.Cancel) return;

            if (Mask.Tag.GetType() == typeof(MaskVar)) 
            {
                MaskVar MyMask = (MaskVar)Mask.Tag;
                double VMin = double.Parse(MyMask.ValMin, MyUsEditor.MyIsoUs.NewProvider);
                double Vmax = double.Parse(MyMask.ValMax, MyUsEditor.MyIsoUs.NewProvider);
                TextBox EditingTextBox = (TextBox)e.EditingElement;
                double EditingValue;
                // Parsing uses the editor's own number format provider, so the decimal separator
                // follows that provider and not the system culture.
                if (!double.TryParse(EditingTextBox.Text, NumberStyles.Float | NumberStyles.AllowThousands, MyUsEditor.MyIsoUs.NewProvider, out EditingValue))
                {
                    EditingTextBox.Text = MyMask.ValDef;
                    return;
                }
                // Example: with ValMin "0" and ValMax "100", typing 150 stores "100", and typing
                // -5 stores "0".
                if (EditingValue < VMin) EditingValue = VMin;
                if (EditingValue > Vmax) EditingValue = Vmax;
                EditingTextBox.Text = EditingValue.ToString(MyUsEditor.MyIsoUs.NewProvider);
                MyMask.ValDef = EditingTextBox.Text;
            }

        }


        /// <summary>
        /// Leaving the cell, for example by clicking another row, closes any enumeration chooser so
        /// it does not stay floating over the wrong row.
        /// </summary>
        void _DataGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            if (MyComboWin != null) MyComboWin.Close();
        }

        /// <summary>
        /// Passes the cell's current text, the allowed decimal count and the sign rule to the
        /// numeric check, which decides whether the typed character is accepted.
        /// </summary>
        void MyText_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            MyUsEditor.MyIsoUs.UsUtility.CheckIsNumeric(e, MyText.Text, NDecimalPoint, AcceptNegativeValue); 
        }

        private void _DataGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            // Column 0 is the description column, which cannot be edited. Because reordering is
            // disabled, display index 0 always refers to it.
            if (e.Column.DisplayIndex == 0) e.Cancel = true;
        }

        /// <summary>
        /// Runs as a cell enters edit mode. A numeric cell sets up keystroke filtering from its
        /// mask limits. An enumeration cell gets a ComboWin positioned over the editing element.
        /// </summary>
        private void _DataGrid_PreparingCellForEdit(object sender, DataGridPreparingCellForEditEventArgs e)
        {

            UsDataInputMask Mask = (UsDataInputMask)e.EditingElement.DataContext;
            if (Mask.Tag.GetType() == typeof(MaskVar))
            {
                MaskVar MyMask = (MaskVar)Mask.Tag;
                // Ndecimal is parsed as a plain integer and limits how many digits may follow the
                // decimal point.
                NDecimalPoint = int.Parse(MyMask.Ndecimal);
                double VMin = double.Parse(MyMask.ValMin, MyUsEditor.MyIsoUs.NewProvider);
                // A minus sign is accepted only when the lower limit is below zero; for example,
                // ValMin "-10" allows it and ValMin "0" does not.
                if (VMin < 0) AcceptNegativeValue = true; else AcceptNegativeValue = false;
                // Unhooking the previous TextBox keeps handlers from piling up, so each keystroke
                // is checked once, against the current cell's limits.
                if (MyText != null) { MyText.PreviewTextInput -= MyText_PreviewTextInput; MyText = null;}                
                MyText = (TextBox)e.EditingElement;
                MyText.PreviewTextInput += MyText_PreviewTextInput;
                
            }
            else
            {
                MaskEnum MyMask = (MaskEnum)Mask.Tag;
                Point point = e.EditingElement.PointToScreen(new Point(0, 0));
                PresentationSource source = PresentationSource.FromVisual(this);
                // PointToScreen returns device pixels. Converting through TransformFromDevice
                // gives device-independent units, so the chooser lines up with the cell on scaled
                // displays.
                Point p = source.CompositionTarget.TransformFromDevice.Transform(point);
                if (MyComboWin != null) MyComboWin.Close();
                
                // The chooser gets the cell width, the row, the enumeration names and the editing
                // TextBox, so it can write the chosen name back into the cell.
                MyComboWin = new ComboWin(this, p, e.EditingElement.ActualWidth, e.Row, MyMask.EnumNames,(TextBox)e.EditingElement);
                MyComboWin.Owner = this;
                MyComboWin.Show();

            }

        }

        /// <summary>
        /// Clears the editor's reference to this window so a new one can be created, then returns
        /// focus to the window stored in the IsoUs Tag.
        /// </summary>
        void InputWin_Closed(object sender, EventArgs e)
        {
            MyUsEditor.MyMaskWindow = null;
            Window MyWin = (Window)MyUsEditor.MyIsoUs.Tag;
            MyWin.Focus();
        }

        private void BtnExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Values are written into the document before closing; Exit skips this step.
        /// </summary>
        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            UpdateValues();
            this.Close();
        }

        private ObservableCollection<UsDataInputMask> DataInputMask
        {
            get { return _DataInputMask; }
        }


               
        /// <summary>
        /// Walks every tab. Each grid's ItemsSource is the List built in InitMask, which is why the
        /// cast to List is valid.
        /// </summary>
        private void UpdateValues()
        {
            for (int i = 0; i < MyTab.Items.Count; i++)
            {
                TabItem MyItem = (TabItem)MyTab.Items[i];
                DataGrid MyDataGrid = (DataGrid)MyItem.Content;
                List<UsDataInputMask> MyMask = (List<UsDataInputMask>)MyDataGrid.ItemsSource;
                WriteListVal(MyMask);
            }
        }

        /// <summary>
        /// Numeric entries write their clamped ValDef. Enumeration entries write the value that
        /// matches the name shown in the cell.
        /// </summary>
        private void WriteListVal(List<UsDataInputMask> _List)
        {
            for (int i = 0; i < _List.Count; i++)
            {
                if (_List[i].Tag.GetType() == typeof(MaskVar)) WriteMaskVar((MaskVar)_List[i].Tag);
                else WriteEnum((MaskEnum)_List[i].Tag, _List[i].DataValue);
            }
        }

        /// <summary>
        /// An enumeration name with no match writes an empty value after the equals sign.
        /// </summary>
        private void WriteEnum(MaskEnum _Mask, string _DataValue)
        {
            _Mask.ValDef = GetEnumValue(_Mask, _DataValue);
            string NewText = _Mask.VarName + "=" + _Mask.ValDef + " //" + _Mask.Descr;
            ChangeLine(NewText , _Mask.Nline);
        }

        private void WriteMaskVar(MaskVar _Mask)
        {
            string NewText = _Mask.VarName + "=" + _Mask.ValDef + " //" + _Mask.Descr;
            ChangeLine(NewText, _Mask.Nline);
        }

        /// <summary>
        /// AvalonEdit line numbers start at 1, so Nline is 1-based. The replaced length excludes
        /// the line delimiter, so the line break is kept.
        /// </summary>
        private void ChangeLine(string _NewText, int _Nline)
        {
            DocumentLine CurrentLine = MyUsEditor.MyTextGcode.Document.GetLineByNumber(_Nline);
            MyUsEditor.MyTextGcode.Document.Replace(CurrentLine.Offset, CurrentLine.Length, _NewText);
        }


        /// <summary>
        /// Builds one grid per mask. Rows are placed by each entry's Index, so numeric and
        /// enumeration entries can be interleaved in any order the mask defines. With _AddTab set,
        /// a tab is also created for each mask and registered for style binding.
        /// </summary>
        private void InitMask(bool _AddTab)
        {
            _DescrHeader = Locale.Instance["@_DESCRIPTION"];
            _ValHeader = Locale.Instance["@_VALUE"];
            DataInputMask.Clear();
            TabItem nTabItem = null;
            for (int j = 0; j < MyUsEditor.MyUsGcodeManagement.MyMask.Count; j++)
            {
                if (_AddTab)
                {
                    nTabItem = new TabItem();
                    nTabItem.Header = MyUsEditor.MyUsGcodeManagement.MyMask[j].MaskName;
                    nTabItem.Name = "Mask_" + j.ToString();

                    MyObjBind.Add(new AutomaticSetBinding(nTabItem, "UsTabItemStyle"));
                    MyTab.Items.Add(nTabItem);                    
                }

                DataGrid _MyNewDataGrid = new DataGrid();
                _MyNewDataGrid.Margin = new Thickness(1);

                // Each Index must be unique and below Size, so that every pre-created row receives
                // a Tag; the edit handlers read Tag.GetType() on every row.
                int Size = MyUsEditor.MyUsGcodeManagement.MyMask[j].MyMaskVar.Count + MyUsEditor.MyUsGcodeManagement.MyMask[j].MyMaskEnum.Count;

                List<UsDataInputMask> MyDataInputMask = new List<UsDataInputMask>();
                for (int i = 0; i < Size; i++)
				{
                    UsDataInputMask MyDate = new UsDataInputMask();
                    MyDataInputMask.Add(MyDate);
				}

                for ( int i=0; i<MyUsEditor.MyUsGcodeManagement.MyMask[j].MyMaskVar.Count; i++)
			    {
                    // Example: with two variables at Index 0 and 2 and one enumeration at Index 1,
                    // the rows appear as variable, enumeration, variable.
                    int Index = MyUsEditor.MyUsGcodeManagement.MyMask[j].MyMaskVar[i].Index;
                    MyDataInputMask[Index].Description =  MyUsEditor.MyUsGcodeManagement.MyMask[j].MyMaskVar[i].Descr;
                    MyDataInputMask[Index].DataValue =  MyUsEditor.MyUsGcodeManagement.MyMask[j].MyMaskVar[i].ValDef;
                    MyDataInputMask[Index].Tag = MyUsEditor.MyUsGcodeManagement.MyMask[j].MyMaskVar[i];
			    }
                for (int i = 0; i < MyUsEditor.MyUsGcodeManagement.MyMask[j].MyMaskEnum.Count; i++)
                {
                    int Index = MyUsEditor.MyUsGcodeManagement.MyMask[j].MyMaskEnum[i].Index;
                    MyDataInputMask[Index].Description = MyUsEditor.MyUsGcodeManagement.MyMask[j].MyMaskEnum[i].Descr;
                    string _EnumVal = GetEnumDef(MyUsEditor.MyUsGcodeManagement.MyMask[j].MyMaskEnum[i]);
                    MyDataInputMask[Index].DataValue = _EnumVal;
                    MyDataInputMask[Index].Tag = MyUsEditor.MyUsGcodeManagement.MyMask[j].MyMaskEnum[i];
                }

                _MyNewDataGrid.AutoGenerateColumns = false;                
                DataGridTextColumn DescCol = new DataGridTextColumn { Header = _DescrHeader, Binding = new Binding("Description") };
                DataGridTextColumn ValueCol = new DataGridTextColumn { Header = _ValHeader, Binding = new Binding("DataValue") };                

                _MyNewDataGrid.Background = Brushes.Transparent;
                _MyNewDataGrid.MinRowHeight = 35;
                _MyNewDataGrid.CanUserReorderColumns = false;
                _MyNewDataGrid.CanUserResizeColumns = false;
                _MyNewDataGrid.CanUserSortColumns = false;
                _MyNewDataGrid.CanUserAddRows = false;

                _MyNewDataGrid.Columns.Add(DescCol);
                _MyNewDataGrid.Columns.Add(ValueCol);               
                _MyNewDataGrid.CellEditEnding += new EventHandler<DataGridCellEditEndingEventArgs>(_DataGrid_CellEditEnding);
                
                // Star widths split the space 70/30 between description and value; the values are
                // used as proportions.
                _MyNewDataGrid.Columns[0].Width = new DataGridLength(0.7, DataGridLengthUnitType.Star);
                _MyNewDataGrid.Columns[1].Width = new DataGridLength(0.3, DataGridLengthUnitType.Star);
                _MyNewDataGrid.HeadersVisibility = DataGridHeadersVisibility.Column;

                _MyNewDataGrid.BeginningEdit += new EventHandler<DataGridBeginningEditEventArgs>(_DataGrid_BeginningEdit);              
                _MyNewDataGrid.PreparingCellForEdit += _DataGrid_PreparingCellForEdit;
              
               
                _MyNewDataGrid.ItemsSource = MyDataInputMask;
                _MyNewDataGrid.SelectedCellsChanged += _DataGrid_SelectedCellsChanged;

                nTabItem.Content = _MyNewDataGrid;                
                
            }
        }             
       

  
        /// <summary>
        /// Maps a displayed name back to its stored value by position, so EnumNames and EnumValues
        /// must be parallel arrays with at least as many names as values.
        /// </summary>
        private string GetEnumValue(MaskEnum _Mask, string _Enum)
        {
            for (int i = 0; i < _Mask.EnumValues.Length; i++)
            {
                if (_Mask.EnumNames[i] == _Enum) return _Mask.EnumValues[i];     
            }
            return "";
        }

        /// <summary>
        /// Maps the stored default to its displayed name. A default that is not an integer, such as
        /// "1.5", shows an empty cell. With values {"0","1"} and names {"Off","On"}, a default of
        /// "1" shows "On".
        /// </summary>
        private string GetEnumDef(MaskEnum _Mask)
        {
            try
            {
                int number = int.Parse (_Mask.ValDef);
            }
            catch
            {
                return "";
            }
            for (int i = 0; i < _Mask.EnumValues.Length; i++)
            {
                if (_Mask.EnumValues[i] ==  _Mask.ValDef) return   _Mask.EnumNames[i] ;
            }
            return "";
        }

        #region Styles

        /// <summary>
        /// The brushes are created before the design-mode check so they exist even in the designer,
        /// where the style lookup is skipped.
        /// </summary>
        private void InitStyle()
        {
            BtExit = new ImageBrush();
            BtOk = new ImageBrush();
            if (DesignerProperties.GetIsInDesignMode(this)) return;
            
            SetStyle(UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", MyUsEditor.MyIsoUs.GetIndexCnC));

        }

        /// <summary>
        /// Saves the chosen style name for the current CNC index, then fills the command-object
        /// properties that the bound elements read. Button images and grid styles are assigned
        /// directly.
        /// </summary>
        internal void SetStyle(string NameStyle)
        {
            if (DesignerProperties.GetIsInDesignMode(this)) return;

            UsStyles.Instance.MyUsEnvironment.SetValue("Style", NameStyle, MyUsEditor.MyIsoUs.GetIndexCnC);
            
            object obj = MyUsEditor.MyPanelStyle[NameStyle]["MainGridStyle"];
            MyUsEditor.MyCmdObj.UsGridStyle = (Style)obj;

            obj = MyUsEditor.MyPanelStyle[NameStyle]["TabItemStyle"];
            MyUsEditor.MyCmdObj.UsTabItemStyle = (Style)obj;

            obj = MyUsEditor.MyPanelStyle[NameStyle]["ButtonCommandsStyle"];
            MyUsEditor.MyCmdObj.UsButtonCommandsStyle = (Style)obj;

            try
            {
                // Each image file name comes from the Content of a Label stored in the style set
                // and is loaded from the UsStyles\Images folder under the current directory.
                obj = MyUsEditor.MyPanelStyle[NameStyle]["ButtonGenericExit"];
                Label Name1 = (Label)obj;
                BtExit.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" + Name1.Content.ToString(), UriKind.Absolute));
                BtnExit.Background = BtExit;

                obj = MyUsEditor.MyPanelStyle[NameStyle]["ButtonGenericOk"];
                Label Name2 = (Label)obj;
                BtOk.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" + Name2.Content.ToString(), UriKind.Absolute));
                BtnOk.Background = BtOk;
            }
            catch (Exception ex)
            {

                // Any load or cast failure is rethrown with only the original message kept under
                // an editor prefix.
                throw new Exception("UsEditor Image Load Error: " + ex.Message);
            }
          

          
            // Grid cell and header styles are set on each existing grid rather than through
            // bindings, so only tabs already present receive them.
            obj = MyUsEditor.MyPanelStyle[NameStyle]["UsDataGridCellStyle"];
            object obj1 = MyUsEditor.MyPanelStyle[NameStyle]["UsGridViewHeaderStyle"];
            for (int i = 0; i < MyTab.Items.Count; i++)
            {
                TabItem MyItem = (TabItem)MyTab.Items[i];                
                DataGrid MyDataGrid = (DataGrid)MyItem.Content;
                MyDataGrid.CellStyle = (Style)obj;
                MyDataGrid.ColumnHeaderStyle = (Style)obj1;
            }
            
        }


        /// <summary>
        /// Only in the designer is the grid style taken from the window's local MainGrid resource,
        /// because the runtime style sets are not loaded there.
        /// </summary>
        private void DynamicLoadStyles()
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                MyUsEditor.MyCmdObj.UsGridStyle = (Style)this.FindResource("MainGrid");
            }
        }

        /// <summary>
        /// Registers the main grid and both command buttons; the tabs are added to the same list
        /// later, by InitMask.
        /// </summary>
        private void SetBinding()
        {
            MyObjBind.Add(new AutomaticSetBinding(MyGrid, "UsGridStyle"));

            MyObjBind.Add(new AutomaticSetBinding(BtnExit, "UsButtonCommandsStyle"));
            MyObjBind.Add(new AutomaticSetBinding(BtnOk, "UsButtonCommandsStyle"));
        }

        /// <summary>
        /// Each element gets the command object as its DataContext and a Style binding to the named
        /// property. The list must contain only FrameworkElements, since each entry is cast without
        /// a null check.
        /// </summary>
        private void SetAllStyleBinding(List<AutomaticSetBinding> MyList)
        {
            Binding newBinding;

            for (int i = 0; i < MyList.Count; i++)
            {
                newBinding = new Binding(MyList[i].BindingName);
                newBinding.Source = MyUsEditor.MyCmdObj;

                FrameworkElement NameButton = MyList[i].GetObjType as FrameworkElement;
                NameButton.DataContext = MyUsEditor.MyCmdObj;
                NameButton.SetBinding(FrameworkElement.StyleProperty, newBinding );
            }
        }
        #endregion                        
    }

    /// <summary>
    /// Row model for the grids. Tag holds the MaskVar or MaskEnum the row came from, and the code
    /// treats any Tag that is not a MaskVar as a MaskEnum.
    /// </summary>
    public class UsDataInputMask
    {
        public string Description { get; set; }
        public string DataValue { get; set; }
        public object Tag { get; set; }

        public UsDataInputMask() {}
    }
}

/*
 * Edits the mask header at the top of a text file and writes it back ahead of the rest of the
 * file, which is left unchanged. The constructor parses the header (TestMaskPresent, GetMask,
 * _GetDataVar, _GetDataEnum) into MyEditMask. LoadTab and AddTab then build one tab per mask, each
 * holding a grid of that mask's variables. MyEditMask and the tab collection stay index-aligned,
 * and each grid's Tag holds its mask, so the button handlers reach the data from the selected tab
 * or row. Saving writes the header through WriteActualMask to a temporary file; AppendFile then
 * copies the old file's body after it, and the temporary file replaces the original.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Shapes;
using System.Windows.Documents;
using System.IO;
using System.ComponentModel;

namespace UsGcodeEditor
{
    public partial class EditMask : Window
    {

        /// <summary>
        /// Owning editor; it supplies the panel styles, the shared style object MyCmdObj, the
        /// number format provider and the window that is refocused on close.
        /// </summary>
        internal UsEditor MyUsEditor;
        /// <summary>
        /// Path of the file whose header is read at construction and rewritten by SaveMask;
        /// FileName + ".tmp" is used as scratch space while saving.
        /// </summary>
        internal string FileName;

        /// <summary>
        /// These brushes become the buttons' backgrounds; SetStyle replaces only their ImageSource,
        /// so a style change reuses the same brush objects.
        /// </summary>
        private ImageBrush _BtnExit = new ImageBrush();
        private ImageBrush _BtnAddMask = new ImageBrush();
        private ImageBrush _BtnRemoveMask = new ImageBrush();
        private ImageBrush _BtnSaveMask = new ImageBrush();
        private ImageBrush _BtnModifyVar = new ImageBrush();
        private ImageBrush _BtnRemoveVar = new ImageBrush();
        private ImageBrush _BtnAddVar = new ImageBrush();

        /// <summary>
        /// Filled by SetBinding and read by SetAllStyleBinding; each entry pairs an element with
        /// the MyCmdObj property its Style is bound to.
        /// </summary>
        private List<StyleProp.AutomaticSetBinding> MyObjBind = new List<StyleProp.AutomaticSetBinding>();

        /// <summary>
        /// One entry per tab, in tab order: index i of this list and MyTab.Items[i] describe the
        /// same mask, which RemoveMaskTab and UpdateGrid rely on.
        /// </summary>
        private List<EditNameMaskCs> MyEditMask = new List<EditNameMaskCs>();

        /// <summary>
        /// The variable editor window currently open, or null; while it is set, ModifyVarSelect and
        /// the add button open nothing new.
        /// </summary>
        internal ModifyMask MyModifyMask = null;

        /// <summary>
        /// Localized message and caption, set by Translate; the header parser shows them on errors,
        /// so Translate must run before TestMaskPresent.
        /// </summary>
        private string VarMaskError;
        private string CaptionError;

        /// <summary>
        /// The call order matters: Translate fills the error texts the parser shows, and
        /// TestMaskPresent must fill MyEditMask before LoadTab builds tabs from it. AddTab applies
        /// the grid styles itself to each tab it creates.
        /// </summary>
        public EditMask(UsEditor _MyUsEditor, string _FileName)
        {
            MyUsEditor = _MyUsEditor;
            FileName = _FileName;
            InitializeComponent();
            SetBinding();
            SetAllStyleBinding(MyObjBind);
            DynamicLoadStyles();
            InitStyle();
            SetToolTip();
            Translate();
            TestMaskPresent();
            LoadTab();
        }

        private void BtnSaveMask_Click(object sender, RoutedEventArgs e)
        {
            SaveMask();
        }

        private void BtnRemoveMask_Click(object sender, RoutedEventArgs e)
        {
            RemoveMaskTab();
        }

        private void BtnAddMask_Click(object sender, RoutedEventArgs e)
        {
            AddNewMaskTab();
        }

        private void BtnAddVar_Click(object sender, RoutedEventArgs e)
        {
            // Adding is refused while a variable editor is open, because ModifyVarSelect would
            // then not open one for the new row.
            if (MyModifyMask == null) AddNewVar();
        }

        private void BtnModifyVar_Click(object sender, RoutedEventArgs e)
        {
            ModifyVarSelect();
        }

        private void BtnRemoveVar_Click(object sender, RoutedEventArgs e)
        {
            RemoveSelectVar();
        }

        private void InputMaskWin_Closing(object sender, CancelEventArgs e)
        {
            // Drops the editor's reference to this window, then returns focus to the window stored
            // in MyIsoUs.Tag.
            MyUsEditor.MyEditMask = null;

            Window MyWin = (Window)MyUsEditor.MyIsoUs.Tag;
            MyWin.Focus();

        }

        private void BtnExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        //SAVE ALL TAB
        private void SaveMask()
        {
            // After confirmation the new header goes to FileName.tmp. AppendFile then copies the
            // old content minus its old header and closes both streams, and only after that can
            // the temporary file overwrite the original. A failed copy deletes the temporary file
            // and reports the error.
            string MsgConfirm = StyleProp.Locale.Instance["@_SAVE MASK"];
            string MsgCaption = StyleProp.Locale.Instance["@_INFO"];
            MessageBoxResult result = MessageBox.Show(MsgConfirm, MsgCaption, MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
            if (result == MessageBoxResult.No) return;
            else
            {
                // The original stays open for reading until AppendFile closes it, which must
                // happen before File.Copy overwrites it.
                TextWriter _Output = File.CreateText(FileName + ".tmp");
                TextReader _Input = File.OpenText(FileName);
                WriteActualMask(_Output);
                AppendFile(_Input, _Output);
                try
                {
                    File.Copy(FileName + ".tmp", FileName, true);
                    File.Delete(FileName + ".tmp");
                }
                catch (Exception ex)
                {
                    try { File.Delete(FileName + ".tmp"); } catch { }
                    MessageBox.Show(ex.Message, CaptionError, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

        /// <summary>
        /// Writes one #MASK= ... #END_MASK block for each mask that has at least one variable; a
        /// mask with no variables is left out and is gone after saving. Within a block all plain
        /// variables come before all enum variables, so the saved order can differ from the grid
        /// order. Example: description Width, name W, min 0, max 100, default 1 and 0 decimals give
        /// #DEFVAR=Width,W,0,100,1,0.
        /// </summary>
        private void WriteActualMask(TextWriter _Output)
        {
            for (int i = 0; i < MyEditMask.Count; i++)
            {
                if (MyEditMask[i].MaskVar.Count == 0) continue;
                //WriteTitle
                _Output.WriteLine("#MASK=" + MyEditMask[i].MaskName);
                //TEST VAR MASK
                for (int j = 0; j < MyEditMask[i].MaskVar.Count; j++)
                {
                    if (MyEditMask[i].MaskVar[j].Enums.Count == 0)
                    {
                        // Numbers are formatted with the same NewProvider that _GetDataVar parses
                        // with, so decimal separators survive a save and reload; fields are
                        // separated by commas.
                        _Output.WriteLine("#DEFVAR=" + MyEditMask[i].MaskVar[j].VarDescr + "," + MyEditMask[i].MaskVar[j].VarName+","+MyEditMask[i].MaskVar[j].ValMin.ToString(MyUsEditor.MyIsoUs.NewProvider)+","+MyEditMask[i].MaskVar[j].ValMax.ToString(MyUsEditor.MyIsoUs.NewProvider) + "," + MyEditMask[i].MaskVar[j].ValDef.ToString(MyUsEditor.MyIsoUs.NewProvider) + "," + MyEditMask[i].MaskVar[j].NrDecimal.ToString());                           
                    }
                }
                //TEST ENUM MASK
                for (int j = 0; j < MyEditMask[i].MaskVar.Count; j++)
                {
                    if (MyEditMask[i].MaskVar[j].Enums.Count > 0)
                    {
                        // An enum variable saves only its description, name and default; each
                        // choice follows as an #ENUM=description,value line, up to #END_DEFENUM.
                        _Output.WriteLine("#DEFENUM=" + MyEditMask[i].MaskVar[j].VarDescr + "," + MyEditMask[i].MaskVar[j].VarName +","+MyEditMask[i].MaskVar[j].ValDef.ToString(MyUsEditor.MyIsoUs.NewProvider));
                        for (int k = 0; k < MyEditMask[i].MaskVar[j].Enums.Count; k++)
                        {
                            _Output.WriteLine("#ENUM=" + MyEditMask[i].MaskVar[j].Enums[k].EnumDescr + "," + MyEditMask[i].MaskVar[j].Enums[k].EnumValue.ToString(MyUsEditor.MyIsoUs.NewProvider));   
                        }
                        _Output.WriteLine("#END_DEFENUM");
                    }
                }
                _Output.WriteLine("#END_MASK");
            }
           
        }

        /// <summary>
        /// Copies the input to the output while skipping a leading mask header. If the first line
        /// contains #MASK=, lines are dropped up to #END_MASK; when the line after that opens
        /// another mask the skipping continues, otherwise PutAll copies that line and everything
        /// after it. Each return path closes both streams.
        /// </summary>
        private void AppendFile(TextReader _Input, TextWriter _Output)
        {
            //Test First Line
            string _Temp = _Input.ReadLine();
            if (_Temp == null)
            {
                _Output.Close();
                _Input.Close();
                return;
            }
            // A first line without #MASK= means there is no header, so that line is written back
            // and the rest is copied unchanged.
            if (!_Temp.Contains("#MASK="))
            {
                //Non Ci sono maschere
                _Output.WriteLine(_Temp);
                PutAll(_Input, _Output);
                return;
            }
            while (true)
            {
                _Temp = _Input.ReadLine();
                if (_Temp == null)
                {
                    _Output.Close();
                    _Input.Close();
                    return;
                }
                // Only an exact #END_MASK line ends a block; every other header line, including
                // #DEFVAR and #ENUM lines, is discarded.
                if (_Temp == "#END_MASK")
                {
                    // The line after #END_MASK is consumed here, so it must either be written out
                    // or be treated as the next mask's opening line.
                    _Temp = _Input.ReadLine();

                    if (_Temp != null)
                    {
                        if (_Temp.Contains("#MASK="))
                        {
                            continue;
                        }
                        else
                        {

                            _Output.WriteLine(_Temp);
                            PutAll(_Input, _Output);
                            return;
                        }
                    }
                    else
                    {
                        _Output.Close();
                        _Input.Close();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Copies the remaining lines unchanged, then closes both streams at the end of input.
        /// </summary>
        private void PutAll(TextReader _Input, TextWriter _Output)
        {
            while (true)
            {
                string _Temp = _Input.ReadLine();
                if (_Temp == null)
                {
                    _Output.Close();
                    _Input.Close();
                    return;
                }
                _Output.WriteLine(_Temp);
            }
        }

        private void Translate()
        {
            // Only the file name part of FileName is shown; for a path ending in part.nc, the
            // title ends with -> part.nc.
            this.Title = StyleProp.Locale.Instance["@_EDIT MASK WINDOW"] +" -> " + System.IO.Path.GetFileName(FileName);
            VarMaskError = StyleProp.Locale.Instance["@_MASK VAR DEFINE ERROR"];
            CaptionError = StyleProp.Locale.Instance["@_ERROR"];

 
        }

        private void RemoveMaskTab()
        {
            // Nothing happens when no tab is selected.
            if (MyTab.SelectedIndex == -1) return;
            string MsgConfirm = StyleProp.Locale.Instance["@_DELETE TAB MASK"];
            string MsgCaption = StyleProp.Locale.Instance["@_INFO"];
            MsgConfirm = MsgConfirm + " : " + MyEditMask[MyTab.SelectedIndex].MaskName +" ?";
            MessageBoxResult result = MessageBox.Show(MsgConfirm, MsgCaption, MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
            if (result == MessageBoxResult.No) return;
            // The list entry is removed before the tab: removing the tab first would change
            // MyTab.SelectedIndex, and the list removal would then hit a different mask.
            MyEditMask.RemoveAt(MyTab.SelectedIndex);
            MyTab.Items.RemoveAt(MyTab.SelectedIndex);
        }

        private void AddNewMaskTab()
        {
            EditNameMaskCs _NameMask = new EditNameMaskCs();
            // The number is the count before adding, so with two masks the new one is New Mask 2;
            // names can repeat after a removal.
            _NameMask.MaskName = "New Mask "+ MyEditMask.Count;
            MyEditMask.Add(_NameMask);
            // The mask is appended to both the list and the tab control so their indexes stay
            // aligned.
            AddTab(MyEditMask[MyEditMask.Count - 1]);
        }

        private void ModifyVarSelect()
        {

            // Opens a non-modal ModifyMask on the selected row's mask and row index, owned by this
            // window. At most one is open at a time, because a non-null MyModifyMask makes this do
            // nothing.
            if (MyModifyMask == null)
            {
                EditNameMaskCs _MyName;
                int _Index;
                int _TabItem;

                if (GetVarSelect(out _MyName, out _Index, out _TabItem))
                {
                    MyModifyMask = new ModifyMask(this, _MyName, _Index);
                    MyModifyMask.Owner = this;
                    MyModifyMask.Show();
                }
            }
        }

        /// <summary>
        /// Refreshes the selected tab after its mask has changed. The header is taken again from
        /// MaskName. ItemsSource is reset to null and then back to the list, because a List raises
        /// no change notices and assigning the same reference again would not refresh the grid. The
        /// last row is selected afterwards, so AddNewVar can open the editor on the row it just
        /// added. A tab must be selected.
        /// </summary>
        internal void UpdateGrid()
        {
            TabItem tab = (TabItem)MyTab.Items[MyTab.SelectedIndex];
            tab.Header = MyEditMask[MyTab.SelectedIndex].MaskName;
            DataGrid MyGrid = (DataGrid)tab.Content;
            MyGrid.ItemsSource = null;
            MyGrid.ItemsSource = MyEditMask[MyTab.SelectedIndex].MaskVar;
            MyGrid.Tag = MyEditMask[MyTab.SelectedIndex];
            tab.Content = MyGrid;
            MyGrid.SelectedIndex = MyGrid.Items.Count - 1;
        }

        /// <summary>
        /// Adds a variable with range 0 to 100, default 1, no decimals and an empty name, labelled
        /// VAR n, where n is the prior count (the third variable gets VAR 2). UpdateGrid selects it
        /// and ModifyVarSelect opens the editor on it.
        /// </summary>
        private void AddNewVar()
        {
            if (MyTab.SelectedIndex < 0) return;
            EditVarMaskCs _Var = new EditVarMaskCs();
            _Var.NrDecimal = 0;
            _Var.ValDef = 1;
            _Var.ValMax = 100;
            _Var.ValMin = 0;
            _Var.VarDescr = "VAR " + MyEditMask[MyTab.SelectedIndex].MaskVar.Count;
            _Var.VarName = "";
            MyEditMask[MyTab.SelectedIndex].MaskVar.Add(_Var);
            UpdateGrid();
            ModifyVarSelect();
        }

        private void RemoveSelectVar()
        {
            EditNameMaskCs _MyName;
            int _Index;
            int _TabItem;
            // Asks for confirmation using the variable's name, then removes it by row index and
            // rebinds the grid. Row index equals list index because the grid is bound straight to
            // MaskVar and sorting is disabled.
            if (GetVarSelect(out _MyName, out _Index, out _TabItem))
            {
                EditVarMaskCs _Var = _MyName.MaskVar[_Index];
                string MsgConfirm = StyleProp.Locale.Instance["@_DELETE MASK VAR"];
                string MsgCaption = StyleProp.Locale.Instance["@_INFO"];
                MsgConfirm = MsgConfirm + " : " + _Var.VarName +" ?";
                MessageBoxResult result = MessageBox.Show(MsgConfirm, MsgCaption, MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                if (result == MessageBoxResult.No) return;
                _MyName.MaskVar.RemoveAt(_Index);
                TabItem tab = (TabItem)MyTab.Items[_TabItem];
                DataGrid MyGrid = (DataGrid)tab.Content;
                MyGrid.ItemsSource = null;
                MyGrid.ItemsSource = _MyName.MaskVar;
                MyGrid.Tag = _MyName;
                tab.Content = MyGrid;
            }
        }

        /// <summary>
        /// Finds the selected row of the selected tab's grid, taking the mask from the grid's Tag
        /// set in AddTab rather than from MyEditMask. Returns false, with null and -1 outputs, when
        /// no tab or no row is selected.
        /// </summary>
        private bool GetVarSelect(out EditNameMaskCs _MyName, out int _Index, out int _TabItem)
        {
            _MyName = null;
            _Index = -1;
            _TabItem = -1;
            if (MyTab.SelectedIndex < 0) return false;
            TabItem tab = (TabItem)MyTab.Items[MyTab.SelectedIndex];
            DataGrid MyGrid = (DataGrid)tab.Content;
            if (MyGrid.SelectedIndex != -1)
            {
                _MyName = (EditNameMaskCs)MyGrid.Tag;
                _Index = MyGrid.SelectedIndex;
                _TabItem = MyTab.SelectedIndex;
                return true;
            }
            return false;
        }

        private void LoadTab()
        {
            // Rebuilds the tabs from MyEditMask in list order, keeping tab index and list index
            // equal.
            MyTab.Items.Clear();

            //Si aggiorna tutto il controllo DataGrid
            string MyStyle = null;
            MyStyle = StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", 0);
            string _VariableName = StyleProp.Locale.Instance["@_VARIABLE NAME"];
            string _Description = StyleProp.Locale.Instance["@_DESCRIPTION"];
            for (int i = 0; i < MyEditMask.Count; i++) AddTab(MyEditMask[i]);
        }

        /// <summary>
        /// Builds one tab whose DataGrid shows the mask's VarName and VarDescr columns, bound
        /// directly to its MaskVar list and tagged with the mask object. Sorting stays off so that
        /// row indexes match list indexes for GetVarSelect and RemoveSelectVar.
        /// </summary>
        private void AddTab(EditNameMaskCs _NameMask)
        {
            //Variables
            string _VariableName = StyleProp.Locale.Instance["@_VARIABLE NAME"];
            string _Description = StyleProp.Locale.Instance["@_DESCRIPTION"];
            string MyStyle = StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", 0);
            object _UsDataGridCellStyle = MyUsEditor.MyPanelStyle[MyStyle]["UsDataGridCellStyle"];
            object _UsGridViewHeaderStyle = MyUsEditor.MyPanelStyle[MyStyle]["UsGridViewHeaderStyle"];
            //Tab Page Item
            TabItem _Page = new TabItem();
            _Page.Header = _NameMask.MaskName;
            object item = MyUsEditor.MyPanelStyle[MyStyle]["TabItemStyle"];
            _Page.Style = (Style)item;
            MyTab.Items.Add(_Page);
            //Grid
            DataGrid _Grid = new DataGrid();
            //Apply Style
            _Grid.CellStyle = (Style)_UsDataGridCellStyle;
            _Grid.ColumnHeaderStyle = (Style)_UsGridViewHeaderStyle;
            _Grid.Margin = new Thickness(1, 1, 1, 1);
            _Grid.AutoGenerateColumns = false;
            //Insert Column 
            DataGridTextColumn _Column1 = new DataGridTextColumn();
            _Column1.Header = _VariableName;
            _Column1.Binding = new Binding("VarName");
            DataGridTextColumn _Column2 = new DataGridTextColumn();
            _Column2.Header = _Description;
            _Column2.Binding = new Binding("VarDescr");
            _Grid.Background = Brushes.Transparent;
            _Grid.MinRowHeight = 35;
            _Grid.CanUserReorderColumns = false;
            _Grid.CanUserResizeColumns = false;
            _Grid.CanUserSortColumns = false;
            _Grid.CanUserAddRows = false;
            _Grid.Columns.Add(_Column1);
            _Grid.Columns.Add(_Column2);
            int _TotColumn = 0;
            // _TotColumn follows i, giving the name column 1* and the description column 2*, that
            // is, one third and two thirds of the width.
            for (int i = 0; i < _Grid.Columns.Count; i++)
            {
                switch (_TotColumn)
                {
                    case 0: _Grid.Columns[i].Width = new DataGridLength(1, DataGridLengthUnitType.Star);
                        break;
                    case 1: _Grid.Columns[i].Width = new DataGridLength(2, DataGridLengthUnitType.Star);
                        break;
                }
                _TotColumn += 1;
            }
            _Grid.HeadersVisibility = DataGridHeadersVisibility.Column;
            _Grid.ItemsSource = _NameMask.MaskVar;
            _Grid.Tag = _NameMask;
            _Page.Content = _Grid;
    
        }


        private void TestMaskPresent()
        {
            // Parses the header only when the first line contains #MASK=; otherwise MyEditMask
            // stays empty and the window opens with no tabs. A parse error shows a message and
            // stops, keeping the masks and variables read so far.
            TextReader _Input = File.OpenText(FileName);
            string _Temp = _Input.ReadLine();
            if (_Temp != null)
            {
                if (_Temp.Contains("#MASK="))
                {
                    AddMask(_Temp);
                    GetMask(_Input);
                    _Input.Close();
                }
            }
            _Input.Close();
        }

        /// <summary>
        /// Expects the text after #DEFVAR=: description, name, min, max, default and decimals. The
        /// three limits parse with NewProvider, while the decimals count parses with the current
        /// culture. A missing field or a bad number is caught, reported and returns false; extra
        /// fields are ignored. The variable goes into the last mask added, so AddMask must have run
        /// first.
        /// </summary>
        private bool _GetDataVar(string _Temp)
        {
            //#DEFVAR=Variable Descr,Variable Name,MinVal,MaxVal,DefVal,Decimal
            string[] Names = _Temp.Split(',');

            try
            {
                EditVarMaskCs _Var = new EditVarMaskCs();
                _Var.VarDescr = Names[0];
                _Var.VarName = Names[1];
                _Var.ValMin = double.Parse(Names[2], MyUsEditor.MyIsoUs.NewProvider);
                _Var.ValMax = double.Parse(Names[3], MyUsEditor.MyIsoUs.NewProvider);
                _Var.ValDef = double.Parse(Names[4], MyUsEditor.MyIsoUs.NewProvider);
                _Var.NrDecimal = int.Parse(Names[5]);
                MyEditMask[MyEditMask.Count - 1].MaskVar.Add(_Var); 
            }
            catch
            {

                MessageBox.Show(VarMaskError, CaptionError, MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads a whole enum definition: the #DEFENUM= text must have exactly three fields, then
        /// #ENUM=description,value lines are read from the same reader until #END_DEFENUM. For
        /// example, #ENUM=Steel,2 becomes Steel,2 and yields the choice Steel with value 2.
        /// Reaching the end of input inside the block throws on the null line, and the catch
        /// reports it. The variable is added to the last mask only once the whole block has been
        /// read.
        /// </summary>
        private bool _GetDataEnum(string _Temp, TextReader _Input)
        {
            try 
            {
                //#DEFENUM=Variable Descr,Variable Name,ValDef)
                string[] Names = _Temp.Split(',');
                if (Names.Length != 3)
                {
                    MessageBox.Show(VarMaskError, CaptionError, MessageBoxButton.OK, MessageBoxImage.Hand);
                    return false;
                }
                EditVarMaskCs _Var = new EditVarMaskCs();
                _Var.VarDescr = Names[0];
                _Var.VarName = Names[1];
                _Var.ValDef = double.Parse(Names[2], MyUsEditor.MyIsoUs.NewProvider);
                while (true)
                {
                    _Temp = _Input.ReadLine();

                    if (_Temp == "#END_DEFENUM") break;
                    //#ENUM=Variable Descr,Value
                    if (_Temp.IndexOf("#ENUM=") < 0)
                    {
                        MessageBox.Show(VarMaskError, CaptionError, MessageBoxButton.OK, MessageBoxImage.Hand);
                        return false;
                    }
                    _Temp = _Temp.Replace("#ENUM=", " ").Trim();
                    string[] VarEnum = _Temp.Split(',');
                    if (VarEnum.Length != 2)
                    {
                        MessageBox.Show(VarMaskError, CaptionError, MessageBoxButton.OK, MessageBoxImage.Hand);
                        return false;
                    }
                    EditMaskEnumCs _Enum = new EditMaskEnumCs();
                    _Enum.EnumDescr = VarEnum[0];
                    _Enum.EnumValue = double.Parse(VarEnum[1], MyUsEditor.MyIsoUs.NewProvider);
                    _Var.Enums.Add(_Enum);
                }
                MyEditMask[MyEditMask.Count - 1].MaskVar.Add(_Var);
            }
            catch
            {
                MessageBox.Show(VarMaskError, CaptionError, MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
        
            return true;
        }
       
        /// <summary>
        /// Reads lines after an opening #MASK= line until the header ends. Each exact #END_MASK
        /// either starts the next mask, if the following line contains #MASK=, or ends the header.
        /// Reaching the end of input before that is an error, and lines with neither #DEFVAR= nor
        /// #DEFENUM= are ignored.
        /// </summary>
        private bool GetMask(TextReader _Input)
        {
            string _Temp;

            while (true)
            {
                _Temp = _Input.ReadLine();
                if (_Temp == null)
                {
                    MessageBox.Show(VarMaskError, CaptionError, MessageBoxButton.OK, MessageBoxImage.Hand);
                    return false;
                }
                if (_Temp == "#END_MASK")
                {
                    _Temp = _Input.ReadLine();
                    if (_Temp != null)
                    {
                        if (_Temp.Contains("#MASK="))
                        {
                            AddMask(_Temp);
                            continue;
                        }
                    }
                    break;
                }
                if (_Temp.IndexOf("#DEFVAR=") >= 0)
                {
                    // The tag is replaced by a space and the result trimmed, so
                    // #DEFVAR=Width,W,... becomes Width,W,...; because _Temp then lacks the tag,
                    // the #DEFENUM= test below does not fire for a plain variable line.
                    _Temp = _Temp.Replace("#DEFVAR=", " ").Trim();
                    if (!_GetDataVar (_Temp)) return false;
                }
                if (_Temp.IndexOf("#DEFENUM=") >= 0)
                {
                    _Temp = _Temp.Replace("#DEFENUM=", " ").Trim();
                    if (!_GetDataEnum (_Temp, _Input)) return false;
                }
            } 
            return true;
        }

        /// <summary>
        /// Strips the #MASK= tag and surrounding spaces, so #MASK=Pocket gives Pocket, and appends
        /// a new empty mask for the following variable lines to fill.
        /// </summary>
        private void AddMask(string _Name)
        {
            EditNameMaskCs _Mask = new EditNameMaskCs();
            _Mask.MaskName = _Name.Replace("#MASK=", " ").Trim();
            MyEditMask.Add(_Mask);
        }

        #region Interface

        private void SetToolTip()
        {
            BtnExit.ToolTip = StyleProp.Locale.Instance["@_EXIT"];
            BtnAddMask.ToolTip = StyleProp.Locale.Instance["@_ADD MASK"];
            BtnAddVar.ToolTip = StyleProp.Locale.Instance["@_ADD NEW MASK VAR"];
            BtnModifyVar.ToolTip = StyleProp.Locale.Instance["@_MODIFY MASK VAR"];
            BtnRemoveMask.ToolTip = StyleProp.Locale.Instance["@_REMOVE MASK"];
            BtnSaveMask.ToolTip = StyleProp.Locale.Instance["@_SAVE MASK"];
            BtnRemoveVar.ToolTip = StyleProp.Locale.Instance["@_REMOVE MASK VAR"];
        }

        #region GestioneStyle

        //Gestione Stili
        private void InitStyle()
        {
            // Skipped in the designer; otherwise it reads the stored Style entry for index
            // MyIsoUs.GetIndexCnC and applies it.
            if (DesignerProperties.GetIsInDesignMode(this)) return;

            this.SetStyle(StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", MyUsEditor.MyIsoUs.GetIndexCnC));
        }

        /// <summary>
        /// Stores the style name, then sets MyCmdObj's grid, tab item and button styles, the
        /// properties that SetAllStyleBinding tied the window's elements to. Each button image
        /// comes from a Label in the style whose Content is a file name under UsStyles\Images in
        /// the current directory; any failure there is rethrown with a prefix. Finally every
        /// existing grid gets the style's cell and header styles.
        /// </summary>
        internal void SetStyle(string NameStyle)
        {

            if (DesignerProperties.GetIsInDesignMode(this)) return;

            StyleProp.UsStyles.Instance.MyUsEnvironment.SetValue("Style", NameStyle, MyUsEditor.MyIsoUs.GetIndexCnC);

            //Update Windows Irame
            object item = MyUsEditor.MyPanelStyle[NameStyle]["MainGridStyle"];
            MyUsEditor.MyCmdObj.UsGridStyle = (Style)item;
            item = MyUsEditor.MyPanelStyle[NameStyle]["TabItemStyle"];
            MyUsEditor.MyCmdObj.UsTabItemStyle = (Style)item;
            item = MyUsEditor.MyPanelStyle[NameStyle]["ButtonCommandsStyle"];
            MyUsEditor.MyCmdObj.UsButtonCommandsStyle = (Style)item;
            Label _Content;
            // Add Simbol Image
            try
            {
                item = MyUsEditor.MyPanelStyle[NameStyle]["ButtonGenericExit"];
                _Content = (Label)item;
                _BtnExit.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + @"\UsStyles\Images\" + _Content.Content.ToString(), UriKind.Absolute));
                BtnExit.Background = _BtnExit;

                item = MyUsEditor.MyPanelStyle[NameStyle]["ButtonAddMask"];
                _Content = (Label)item;
                _BtnAddMask.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + @"\UsStyles\Images\" + _Content.Content.ToString(), UriKind.Absolute));
                BtnAddMask.Background = _BtnAddMask;

                item = MyUsEditor.MyPanelStyle[NameStyle]["ButtonRemoveMask"];
                _Content = (Label)item;
                _BtnRemoveMask.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + @"\UsStyles\Images\" + _Content.Content.ToString(), UriKind.Absolute));
                BtnRemoveMask.Background = _BtnRemoveMask;

                item = MyUsEditor.MyPanelStyle[NameStyle]["ButtonSaveGcode"];
                _Content = (Label)item;
                _BtnSaveMask.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + @"\UsStyles\Images\" + _Content.Content.ToString(), UriKind.Absolute));
                BtnSaveMask.Background = _BtnSaveMask;

                item = MyUsEditor.MyPanelStyle[NameStyle]["ButtonAddVarMask"];
                _Content = (Label)item;
                _BtnAddVar.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + @"\UsStyles\Images\" + _Content.Content.ToString(), UriKind.Absolute));
                BtnAddVar.Background = _BtnAddVar;

                item = MyUsEditor.MyPanelStyle[NameStyle]["ButtonRemoveVarMask"];
                _Content = (Label)item;
                _BtnRemoveVar.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + @"\UsStyles\Images\" + _Content.Content.ToString(), UriKind.Absolute));
                BtnRemoveVar.Background = _BtnRemoveVar;

                item = MyUsEditor.MyPanelStyle[NameStyle]["ButtonModifyVarMask"];
                _Content = (Label)item;
                _BtnModifyVar.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + @"\UsStyles\Images\" + _Content.Content.ToString(), UriKind.Absolute));
                BtnModifyVar.Background = _BtnModifyVar;

            }
            catch (Exception ex)
            {
                throw new Exception("UsEditor Image Load Error: " + ex.Message);
            }

            //Set Color Grid Datagrid

           
            item = MyUsEditor.MyPanelStyle[NameStyle]["UsDataGridCellStyle"];
            object UsGridViewHeaderStyle = MyUsEditor.MyPanelStyle[NameStyle]["UsGridViewHeaderStyle"];
            for (int i = 0; i < MyTab.Items.Count; i++)
            {
                TabItem tab = (TabItem)MyTab.Items[i];
                DataGrid MyGrid = (DataGrid)tab.Content;
                //Apply Style
                MyGrid.CellStyle = (Style)item;
                MyGrid.ColumnHeaderStyle = (Style)UsGridViewHeaderStyle;
            }


        }


        private void DynamicLoadStyles()
        {
            // Only in the designer: gives MyCmdObj the window's MainGrid resource as its grid
            // style.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                MyUsEditor.MyCmdObj.UsGridStyle = (Style)FindResource("MainGrid");
            }
        }

        #endregion

        #region Binding

        //Func Binding
        private void SetBinding()
        {
            // The created object is not kept; only MyObjBind, passed in, is used afterwards.
            StyleProp.GetAllBinding _Temp = new StyleProp.GetAllBinding(MyGrid, MyObjBind);
        }

        //Set All Binding
        private void SetAllStyleBinding(List<StyleProp.AutomaticSetBinding> MyList)
        {
            // Ties each collected element's Style to the MyCmdObj property named by BindingName,
            // the properties that SetStyle assigns. GetObjType must be a FrameworkElement.
            int i;
            Binding _Temp;
            for (i = 0; i < MyList.Count; i++)
            {
                _Temp = new Binding(MyList[i].BindingName);
                _Temp.Source = MyUsEditor.MyCmdObj;
                FrameworkElement obj = MyList[i].GetObjType as FrameworkElement;
                obj.DataContext = MyUsEditor.MyCmdObj;
                obj.SetBinding(FrameworkElement.StyleProperty, _Temp);
            }
        }

        #endregion
	
	
	#endregion
	}
}

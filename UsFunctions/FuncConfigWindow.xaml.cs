/*
 * Edits the functions window's own list of function settings in a data grid. Rows can be added,
 * removed, moved, or given a G-code path or an image. Saving asks for confirmation, writes the
 * list to the functions configuration file as XML and rebuilds the functions window's buttons.
 * Button images, grid styles and element styles all come from the style named in the environment
 * for the current CNC.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;
using StyleProp;

namespace UsFunctions
{
    //**************************************************************************
    /// <summary>
    /// Configurazione delle funzioni: modifica la lista FunctionSet della finestra delle funzioni
    /// e la scrive in _Functions.cfg (FunctionCfg.GetCfg)
    /// </summary>
    public partial class FuncConfigWindow : Window
    //**************************************************************************
    {
        private GestUsFunctions MyFunctions = null;
        /// <summary>
        /// This is the same list instance as FunctionsWin._SettedFunctions, so every edit here
        /// changes the functions window's list at once, even before saving.
        /// </summary>
        private List<FunctionCfg> _SettedFunctions = null;
        /// <summary>
        /// GetAllBinding fills this list in the constructor, and SetAllStyleBinding then reads it.
        /// </summary>
        private List<AutomaticSetBinding> MyObjBind = new List<AutomaticSetBinding>();

        /// <summary>
        /// These brushes become the button backgrounds once SetImage loads their image sources.
        /// </summary>
        private ImageBrush _BtnExit = new ImageBrush();
        private ImageBrush _BtnSave = new ImageBrush();
        private ImageBrush _BtnAdd = new ImageBrush();
        private ImageBrush _BtnRemove = new ImageBrush();
        private ImageBrush _BtnUp = new ImageBrush();
        private ImageBrush _BtnDown = new ImageBrush();

        //**************************************************************************
        public FuncConfigWindow(GestUsFunctions _MyFunctions)
        //**************************************************************************
        {
            MyFunctions = _MyFunctions;
            _SettedFunctions = MyFunctions.FunctionsWin._SettedFunctions;

            // Every step below works on named controls, so it must come after InitializeComponent.
            // GetAllBinding must also fill MyObjBind before SetAllStyleBinding reads it.
            InitializeComponent();

            SetToolTip();
            Translate();
            new GetAllBinding(MyGrid, MyObjBind);
            SetAllStyleBinding(MyObjBind);
            InitStyle();
            InitDataGrid();
        }

        //**************************************************************************
        private void BtnExit_Click(object sender, RoutedEventArgs e) { Close(); }
        private void BtnUp_Click(object sender, RoutedEventArgs e) { MoveFunction(-1); }
        private void BtnDown_Click(object sender, RoutedEventArgs e) { MoveFunction(1); }
        private void BtnSave_Click(object sender, RoutedEventArgs e) { SaveCfg(); }
        //**************************************************************************
        private void BtnAdd_Click(object sender, RoutedEventArgs e)
        //**************************************************************************
        {
            // The new entry is appended and then selected, so the grid must be rebound first for
            // the new last index to exist.
            _SettedFunctions.Add(new FunctionCfg(MyFunctions));
            RefreshList();
            MyDataGrid.SelectedIndex = _SettedFunctions.Count - 1;
        }
        //**************************************************************************
        private void BtnRemove_Click(object sender, RoutedEventArgs e)
        //**************************************************************************
        {
            // Does nothing when no row is selected.
            if (MyDataGrid.SelectedIndex < 0) return;
            string _Msg = Locale.Instance["@_REMOVE FUNCTION FROM LIST"] + "\n" + _SettedFunctions[MyDataGrid.SelectedIndex].Title;
            // Only a Yes answer goes on to remove the row.
            if (MessageBox.Show(_Msg, Locale.Instance["@_WARNING"], MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No) return;
            _SettedFunctions.RemoveAt(MyDataGrid.SelectedIndex);
            RefreshList();
        }
        //**************************************************************************
        private void BtnPath_Click(object sender, RoutedEventArgs e)
        //**************************************************************************
        {
            // Each row's button has that row's FunctionCfg as its DataContext.
            FunctionCfg _Func = (FunctionCfg)((FrameworkElement)sender).DataContext;
            // The extension defaults to "iso", which gives the filter "Gcode (*.iso)|*.iso|All
            // (*.*)|*.*".
            string _Ext = UsStyles.Instance.MyUsEnvironment.GetValue("FileExtension", "iso", MyFunctions.MyManager.MyIsoUs.GetIndexCnC);

            Microsoft.Win32.OpenFileDialog OFD = new Microsoft.Win32.OpenFileDialog();
            OFD.InitialDirectory = MyFunctions.MyManager.MyIsoUs.GetPathIsoUs;
            OFD.Filter = "Gcode (*." + _Ext + ")|*." + _Ext + "|All (*.*)|*.*";
            OFD.Title = Title;
            // If the dialog is cancelled, PathGcode keeps its old value.
            if (OFD.ShowDialog() != true) return;
            _Func.PathGcode = OFD.FileName;
            RefreshList();
        }
        //**************************************************************************
        private void BtnImage_Click(object sender, RoutedEventArgs e)
        //**************************************************************************
        {
            FunctionCfg _Func = (FunctionCfg)((FrameworkElement)sender).DataContext;

            Microsoft.Win32.OpenFileDialog OFD = new Microsoft.Win32.OpenFileDialog();
            OFD.Filter = "Image (*.png)|*.png";
            OFD.Title = Title;
            if (OFD.ShowDialog() == true)
            {
                // le immagini delle funzioni stanno in _UsPlugInData\_UsFunctions\_Images
                if (!Directory.Exists(MyFunctions._ImagesLocalFolder)) Directory.CreateDirectory(MyFunctions._ImagesLocalFolder);
                // The image is copied into the local images folder. If a file of the same name is
                // already there it is not overwritten, and the existing copy is used.
                string _Dest = MyFunctions._ImagesLocalFolder + "\\" + Path.GetFileName(OFD.FileName);
                if (!File.Exists(_Dest)) File.Copy(OFD.FileName, _Dest);
                _Func.ImagePath = _Dest;
            }
            else _Func.ImagePath = "";
            RefreshList();
        }
        //**************************************************************************
        private void CfgWin_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        //**************************************************************************
        {
            MyFunctions.FunctionsWin.MyConfig = null;
        }

        //**************************************************************************
        private void MoveFunction(int _Step)
        //**************************************************************************
        {
            // Example: with 3 rows, the last row selected and _Step +1, _Dest is 3. That equals
            // Count, so nothing moves.
            int _Source = MyDataGrid.SelectedIndex;
            int _Dest = _Source + _Step;
            if (_Source < 0 || _Dest < 0 || _Dest >= _SettedFunctions.Count) return;
            FunctionCfg _Func = _SettedFunctions[_Source];
            _SettedFunctions.RemoveAt(_Source);
            _SettedFunctions.Insert(_Dest, _Func);
            RefreshList();
            MyDataGrid.SelectedIndex = _Dest;
        }
        //**************************************************************************
        /// <summary>
        /// Scrive _Functions.cfg: &lt;UsFunctions&gt;&lt;Revision Value/&gt;&lt;FunctionSet .../&gt;...
        /// e ricarica i pulsanti della finestra delle funzioni
        /// </summary>
        private void SaveCfg()
        //**************************************************************************
        {
            // Commits any row still being edited so its values are in the list before GetCfg reads
            // them.
            MyDataGrid.CommitEdit(DataGridEditingUnit.Row, true);
            if (MessageBox.Show(Locale.Instance["@_US FUNCTIONS OVERWRITE CONFIGURATION"], Locale.Instance["@_WARNING"],
                                MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No) return;

            XmlDocument _MyDoc = new XmlDocument();
            _MyDoc.AppendChild(_MyDoc.CreateXmlDeclaration("1.0", "utf-8", null));
            XmlElement _MainFunction = _MyDoc.CreateElement("UsFunctions");
            _MyDoc.AppendChild(_MainFunction);
            XmlElement _MainHeader = _MyDoc.CreateElement("Revision");
            // A null revision is written as an empty Value attribute.
            _MainHeader.SetAttribute("Value", MyFunctions.FunctionsWin.MyRevision ?? "");
            _MainFunction.AppendChild(_MainHeader);

            for (int i = 0; i < _SettedFunctions.Count; i++)
                _MainFunction.AppendChild(_SettedFunctions[i].GetCfg(_MyDoc));
            // Each FunctionSet element is written in list order, so the grid order becomes the
            // file order.
            _MyDoc.Save(MyFunctions._PathFunctionsCfg);

            // The existing buttons are cleared first so that AddButtons rebuilds them from the
            // saved list.
            MyFunctions.FunctionsWin.MyGrid1.Children.Clear();
            MyFunctions.FunctionsWin.AddButtons();
        }
        //**************************************************************************
        private void RefreshList()
        //**************************************************************************
        {
            // List<T> raises no change notifications, so the grid only shows changes after
            // ItemsSource is set to null and then assigned again.
            MyDataGrid.ItemsSource = null;
            MyDataGrid.ItemsSource = _SettedFunctions;
        }
        //**************************************************************************
        private void InitDataGrid()
        //**************************************************************************
        {
            // There are 33 choices: index 0 is an empty string for no input, and indices 1 to 32
            // are "INPUT 1" to "INPUT 32".
            string[] _Inputs = new string[33];
            _Inputs[0] = "";
            for (int i = 1; i < 33; i++) _Inputs[i] = "INPUT " + i.ToString();
            int[] _ToolBars = new int[16];
            // The toolbar choices are -1 to 14.
            for (int i = 0; i < 16; i++) _ToolBars[i] = i - 1;

            ColModeRun.ItemsSource = new string[] { "NORMAL", "SCRIPT" };
            ColExtInput.ItemsSource = _Inputs;
            ColToolBar.ItemsSource = _ToolBars;

            // Each column header text is used as a locale key and replaced by its translation.
            for (int i = 0; i < MyDataGrid.Columns.Count; i++)
                if (MyDataGrid.Columns[i].Header != null)
                    MyDataGrid.Columns[i].Header = Locale.Instance[MyDataGrid.Columns[i].Header.ToString()];

            // Uses the same style name, with "UsGreen.xaml" as the default, that InitStyle uses
            // for the button images.
            string _Style = UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", MyFunctions.MyManager.MyIsoUs.GetIndexCnC);
            MyDataGrid.AutoGenerateColumns = false;
            MyDataGrid.Background = Brushes.Transparent;
            MyDataGrid.MinRowHeight = 40;
            MyDataGrid.CanUserAddRows = false;
            MyDataGrid.CanUserSortColumns = false;
            MyDataGrid.CanUserReorderColumns = false;
            MyDataGrid.HeadersVisibility = DataGridHeadersVisibility.Column;
            MyDataGrid.CellStyle = (Style)MyFunctions.FunctionsWin.MyPanelStyle[_Style]["UsDataGridCellStyle"];
            MyDataGrid.ColumnHeaderStyle = (Style)MyFunctions.FunctionsWin.MyPanelStyle[_Style]["UsGridViewHeaderStyle"];
            MyDataGrid.ItemsSource = _SettedFunctions;
        }

        //**************************************************************************
        private void InitStyle()
        //**************************************************************************
        {
            string NameStyle = UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", MyFunctions.MyManager.MyIsoUs.GetIndexCnC);
            PanelStyle MyPanelStyle = MyFunctions.FunctionsWin.MyPanelStyle;
            // Any failure loading an image is rethrown as a new Exception with a prefixed message.
            // Only the original message is kept.
            try
            {
                SetImage(BtnExit, _BtnExit, (Label)MyPanelStyle[NameStyle]["ButtonGenericExit"]);
                SetImage(BtnSave, _BtnSave, (Label)MyPanelStyle[NameStyle]["ButtonSaveGcode"]);
                SetImage(BtnUp, _BtnUp, (Label)MyPanelStyle[NameStyle]["ButtonGenericMoveUp"]);
                SetImage(BtnDown, _BtnDown, (Label)MyPanelStyle[NameStyle]["ButtonGenericMoveDown"]);
                SetImage(BtnAdd, _BtnAdd, (Label)MyPanelStyle[NameStyle]["ButtonGenericAdd"]);
                SetImage(BtnRemove, _BtnRemove, (Label)MyPanelStyle[NameStyle]["ButtonGenericRemove"]);
            }
            catch (Exception myEx)
            {
                throw new Exception("UsFunctions Image Load Error: " + myEx.Message);
            }
        }
        //**************************************************************************
        private void SetImage(Button _Btn, ImageBrush _Brush, Label _Image)
        //**************************************************************************
        {
            // The style resource is a Label whose Content is the image file name. That name is
            // resolved under UsStyles\Images in the current working directory.
            _Brush.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + @"\UsStyles\Images\" + _Image.Content.ToString(), UriKind.Absolute));
            _Btn.Background = _Brush;
        }
        //**************************************************************************
        private void SetAllStyleBinding(List<AutomaticSetBinding> MyList)
        //**************************************************************************
        {
            for (int i = 0; i < MyList.Count; i++)
            {
                // Each collected element gets its Style bound to the MyCmdObj property named by
                // BindingName, so assigning that property restyles the element.
                Binding _Style = new Binding(MyList[i].BindingName);
                _Style.Source = MyFunctions.FunctionsWin.MyCmdObj;
                FrameworkElement MyObj = MyList[i].GetObjType as FrameworkElement;
                MyObj.SetBinding(FrameworkElement.StyleProperty, _Style);
            }
        }
        //**************************************************************************
        private void Translate()
        //**************************************************************************
        {
            // The window title is also used as the title of both file dialogs.
            Title = Locale.Instance["@_US FUNCTIONS CONFIG"];
        }
        //**************************************************************************
        private void SetToolTip()
        //**************************************************************************
        {
            // Tooltips are taken from locale keys, so they follow the current language.
            BtnExit.ToolTip = Locale.Instance["@_EXIT"];
            BtnSave.ToolTip = Locale.Instance["@_SAVE FUNCTIONS CONFIGURATION"];
            BtnUp.ToolTip = Locale.Instance["@_FUNCTION MOVE UP"];
            BtnDown.ToolTip = Locale.Instance["@_FUNCTION MOVE DOWN"];
            BtnAdd.ToolTip = Locale.Instance["@_FUNCTION ADD"];
            BtnRemove.ToolTip = Locale.Instance["@_FUNCTION REMOVE"];
        }
    }
}

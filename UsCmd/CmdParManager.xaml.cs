/*
 * Lets the user edit the names and numeric values of the parameters stored on one entry of
 * MyCmd._SettedCmd, chosen by Index. The constructor localises the title and tooltips, binds
 * element styles, applies the active style and button images, and then copies the stored arrays
 * into MyPars. MyPars is a list of CsParManager string pairs shown in MyDataGrid. Adding, removing
 * and editing rows change only MyPars. Only the OK path writes them back as parallel name and
 * double arrays parsed with the entry's NewProvider, and Exit discards them.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace UsCmd
{
    /// <summary>
    /// Interaction logic for CmdParManager.xaml
    /// </summary>
    public partial class CmdParManager : Window
    {
        /// <summary>
        /// Objects To Bind to translate all strings in all language
        /// </summary>
        List<StyleProp.AutomaticSetBinding> MyObjBind = new List<StyleProp.AutomaticSetBinding>();

        /// <summary>
        /// Image Buttons
        /// </summary>
        private ImageBrush _BtnExit = new ImageBrush();
        private ImageBrush _BtnOk = new ImageBrush();
        private ImageBrush _BtnAdd = new ImageBrush();
        private ImageBrush _BtnRemove = new ImageBrush();

        private GestUsCmd MyCmd = null;
        /// <summary>
        /// Selects the entry in MyCmd._SettedCmd that is read when the window opens and overwritten
        /// on OK.
        /// </summary>
        private int Index;

        /// <summary>
        /// Working copy of the parameters, null until AddPars runs; it is also the grid's
        /// ItemsSource, so grid row i is element i here.
        /// </summary>
        private List<CsParManager> MyPars = null;

        public CmdParManager(GestUsCmd _MyCmd, int _Index)
        {
            // Sources
            MyCmd = _MyCmd;
            Index = _Index;

            // Align to All Component
            this.InitializeComponent();

            // Tool Tip
            SetToolTip();

            //Translate Command 
            Translate();

            // Set All Bindings
            SetBinding();
            // Set All Style Bindings
            SetAllStyleBinding(MyObjBind);

            // Init Style Command
            InitStyle();

            // Runs after InitializeComponent because it configures MyDataGrid and sets the state
            // of the Add and Remove buttons created there.
            AddPars();
        }
        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            _OkPars();
        }

        private void BtnRemove_Click(object sender, RoutedEventArgs e)
        {
            _RemovePar();
        }
        private void _DataGrid_PreparingCellForEdit(object sender, DataGridPreparingCellForEditEventArgs e)
        {
            // Only the value column (display index 1) gets the numeric keystroke filter, so the
            // name column accepts any text. The handler is attached to the editing element WPF
            // passes in e.EditingElement each time a cell enters edit mode.
            switch (e.Column.DisplayIndex)
            {
                case 1:
                    e.EditingElement.PreviewTextInput += new TextCompositionEventHandler(EditingElement_PreviewTextInput);
                    break;
            }
        }
        private void EditingElement_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox sd = (TextBox)sender;
            // Character filtering is delegated to CheckIsNumeric, which receives the event
            // together with the text already in the box.
            MyCmd.MyManager.MyIsoUs.UsUtility.CheckIsNumeric(e, sd.Text, true ,true);
        }

        private void _DataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // With no selected row nothing is stored, since the row is identified by
            // SelectedIndex.
            if (MyDataGrid.SelectedIndex < 0) return;

            TextBox TB = (TextBox)e.EditingElement;

            switch(e.Column.DisplayIndex)
            {
                case 0:
                    MyPars[MyDataGrid.SelectedIndex].ParName = TB.Text;
                    break;
                case 1:
                    // A blank value becomes "0", and any text double.Parse rejects under the
                    // entry's NewProvider is replaced with "0", so "abc" is stored as "0".
                    if (TB.Text.Trim() == "") TB.Text = "0";
                    try
                    {
                        // The parsed number is discarded; the parse only tests the text.
                        double mtest = double.Parse(TB.Text, MyCmd._SettedCmd[Index].NewProvider);
                    }
                    catch
                    {
                        TB.Text = "0";
                    }
                    MyPars[MyDataGrid.SelectedIndex].ParValue = TB.Text;
                    break;
            }
        }

        private void BtnAdd_Click(object sender, RoutedEventArgs e)
        {
            _AddNewPar();
        }

        private void BtnExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void WinPar_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Clears the owner's reference to this window; it runs for OK, Exit and the title-bar
            // close alike.
            MyCmd.CmdWin.MyConfig.MyParManager = null;
        }

        /// <summary>
        /// Store all Pars for Check and Restore
        /// </summary>
        private void _OkPars()
        {
            // An empty list is stored as null arrays, which _CopyPars reads back as "no
            // parameters".
            if (MyPars.Count == 0)
            {
                MyCmd._SettedCmd[Index].CmdParamatersValue = null;
                MyCmd._SettedCmd[Index].CmdParametersName = null;
            }
            else
            {
                // The value and name arrays are built with the same length, and index i in both
                // comes from MyPars[i].
                MyCmd._SettedCmd[Index].CmdParamatersValue = new double[MyPars.Count];
                MyCmd._SettedCmd[Index].CmdParametersName = new String[MyPars.Count];
                for(int i = 0 ; i < MyPars.Count ; i ++)
                {
                    try
                    {
                        MyCmd._SettedCmd[Index].CmdParamatersValue[i] = double.Parse(MyPars[i].ParValue, MyCmd._SettedCmd[Index].NewProvider);
                    }
                    catch
                    {
                        // Text that does not parse under NewProvider is saved as 0 rather than
                        // aborting the save.
                        MyCmd._SettedCmd[Index].CmdParamatersValue[i] = 0;
                    }
                    MyCmd._SettedCmd[Index].CmdParametersName[i] = MyPars[i].ParName;
                }
            }
            // Closing raises WinPar_Closing, which releases the owner's reference.
            this.Close();
        }

        private void AddPars()
        {
            _CopyPars();
            AddParList();
        }

        /// <summary>
        /// Copy of All parameters for change or restore
        /// </summary>
        private void _CopyPars()
        {
            MyPars = new List<CsParManager>();
            // A null value array means no parameters. The names array is read with the same index,
            // so it must be at least as long as the values.
            if (MyCmd._SettedCmd[Index].CmdParamatersValue == null) return;
            for (int i = 0; i < MyCmd._SettedCmd[Index].CmdParamatersValue.Length; i++)
            {
                CsParManager MyPar = new CsParManager();
                MyPar.ParName = MyCmd._SettedCmd[Index].CmdParametersName[i];
                MyPar.ParValue = MyCmd._SettedCmd[Index].CmdParamatersValue[i].ToString(MyCmd._SettedCmd[Index].NewProvider);
                MyPars.Add(MyPar);
                // Copying stops at ten rows: stored arrays of 12 entries open as 10 rows, and OK
                // then writes back only those 10.
                if (MyPars.Count == 10)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// add all parameter in the man managed list
        /// </summary>
        private void AddParList()
        {
            // Testata delle colonne
            for (int i = 0; i < MyDataGrid.Columns.Count; i++)
                MyDataGrid.Columns[i].Header = StyleProp.Locale.Instance[MyDataGrid.Columns[i].Header.ToString()];

            // Recupero dello stile attivo
            String CurStyle = StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", 0);

            // Setting DataGridView
            MyDataGrid.AutoGenerateColumns = false;
            MyDataGrid.Background = Brushes.Transparent;
            MyDataGrid.MinRowHeight = 35;
            MyDataGrid.CanUserReorderColumns = false;
            MyDataGrid.CanUserResizeColumns = false;
            MyDataGrid.CanUserSortColumns = false;
            MyDataGrid.CanUserAddRows = false;
            MyDataGrid.HeadersVisibility = DataGridHeadersVisibility.Column;
            // AddParList runs once per window, so each edit handler is attached once.
            MyDataGrid.PreparingCellForEdit += new EventHandler<DataGridPreparingCellForEditEventArgs>(_DataGrid_PreparingCellForEdit);
            MyDataGrid.CellEditEnding += new EventHandler<DataGridCellEditEndingEventArgs>(_DataGrid_CellEditEnding);

            // Sou inpor nella pagina
            MyDataGrid.ItemsSource = MyPars;

            // Recupero degli stili dallo stile attivo
            Object _MyCellStyle = MyCmd.MyPanelStyle[CurStyle]["UsDataGridCellStyle"];
            // Both styles come from MyCmd.MyPanelStyle for the style name read just above; the
            // casts below fail if these entries are not Style objects.
            Object _MyTextStyle = MyCmd.MyPanelStyle[CurStyle]["UsGridViewHeaderStyle"];

            // impostazione degli stili sulle colonne
            MyDataGrid.CellStyle = (System.Windows.Style)_MyCellStyle;
            MyDataGrid.ColumnHeaderStyle = (System.Windows.Style)_MyTextStyle;

            // Sets the initial Add and Remove state for the number of rows just copied.
            _CheckButtons();
        }

        /// <summary>
        /// Inizializzazione dello stile attivo + caricamento delle immagini
        /// </summary>
        /// <param name="NameStyle">Nome dello stile</param>
        private void SetStyle(String NameStyle)
        {
            // Stores the chosen style name under "Style" for the current GetIndexCnC before
            // applying it.
            StyleProp.UsStyles.Instance.MyUsEnvironment.SetValue("Style", NameStyle , MyCmd.MyManager.MyIsoUs.GetIndexCnC);
            Object temp;
            Label L1;

            // SetStyles
            temp = MyCmd.MyPanelStyle[NameStyle]["MainGridStyle"];
            // These are assigned to MyCmdObj properties; elements bound in SetAllStyleBinding pick
            // up the new Style through those bindings.
            MyCmd.MyCmdObj.UsGridStyle = (Style)temp;
            temp = MyCmd.MyPanelStyle[NameStyle]["ButtonCommandsStyle"];
            MyCmd.MyCmdObj.UsButtonCommandsStyle = (Style)temp;

            // Set Image Button
            try
            {
                temp = MyCmd.MyPanelStyle[NameStyle]["ButtonGenericExit"];
                L1 = (Label)temp;
                // Each image entry is a Label whose Content is a file name under the current
                // directory's UsStyles\Images folder. Any exception in this block is rethrown as a
                // single Exception carrying the original message, which makes the constructor
                // throw.
                _BtnExit.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" + L1.Content.ToString(), UriKind.Absolute));
                BtnExit.Background = _BtnExit;

                temp = MyCmd.MyPanelStyle[NameStyle]["ButtonGenericOk"];
                L1 = (Label)temp;
                _BtnOk.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" + L1.Content.ToString(), UriKind.Absolute));
                BtnOk.Background = _BtnOk;

                temp = MyCmd.MyPanelStyle[NameStyle]["ButtonGenericAdd"];
                L1 = (Label)temp;
                _BtnAdd.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" + L1.Content.ToString(), UriKind.Absolute));
                BtnAdd.Background = _BtnAdd;

                temp = MyCmd.MyPanelStyle[NameStyle]["ButtonGenericRemove"];
                L1 = (Label)temp;
                _BtnRemove.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" + L1.Content.ToString(), UriKind.Absolute));
                BtnRemove.Background = _BtnRemove;
            }
            catch (Exception MyEx) { throw new Exception("UsCmd Image Load Error: " + MyEx.Message); }
        }

        /// <summary>
        /// Inizializzazione dello stile + caricamento delle immagini
        /// </summary>
        private void InitStyle()
        {
            // Uses "UsGreen.xaml" when no style value is stored for this GetIndexCnC.
            SetStyle(StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", MyCmd.MyManager.MyIsoUs.GetIndexCnC));
        }

        /// <summary>
        /// Set all style Binding objects
        /// </summary>
        /// <param name="MyList"></param>
        private void SetAllStyleBinding(List<StyleProp.AutomaticSetBinding> MyList)
        {
            // Apply Binding
            for (int i = 0; i < MyList.Count; i++)
            {
                // Now Set the Button Style for the changing of the language
                Binding binding = new Binding(MyList[i].BindingName);
                // Each collected element's Style is bound to the MyCmdObj property named by its
                // BindingName.
                binding.Source = MyCmd.MyCmdObj;
                var button = MyList[i].GetObjType as FrameworkElement;
                // The "as" cast yields null for an object that is not a FrameworkElement, and
                // SetBinding would then throw.
                button.SetBinding(FrameworkElement.StyleProperty, binding);
            }
        }

        private void SetBinding()
        {
            // Get all Objects with Bindings
            StyleProp.GetAllBinding temp = new StyleProp.GetAllBinding(MyGrid , MyObjBind);
            // Both grids are scanned into the same MyObjBind list; the GetAllBinding objects
            // themselves are not used afterwards.
            temp = new StyleProp.GetAllBinding(MyGrid1 , MyObjBind);
        }

        private void Translate()
        {
            // The window title is looked up in StyleProp.Locale by key.
            this.Title = StyleProp.Locale.Instance["@_US PAR MANAGER"];
        }

        private void SetToolTip()
        {
            BtnExit.ToolTip = StyleProp.Locale.Instance["@_EXIT"];
            BtnOk.ToolTip = StyleProp.Locale.Instance["@_OK"];
            BtnAdd.ToolTip = StyleProp.Locale.Instance["@_CMD PAR ADD"];
            BtnRemove.ToolTip = StyleProp.Locale.Instance["@_CMD PAR REMOVE"];
        }

        private void _RemovePar()
        {
            // Nothing happens when no row is selected.
            if (MyDataGrid.SelectedIndex < 0) return;
            String Mystr = StyleProp.Locale.Instance["@_REMOVE PAR FROM LIST"];
            Mystr = Mystr + "\n" + MyPars[MyDataGrid.SelectedIndex].ParName;
            String StrTitle = StyleProp.Locale.Instance["@_WARNING"];
            MessageBoxResult result = MessageBox.Show(Mystr, StrTitle, MessageBoxButton.YesNo, MessageBoxImage.Question);
            // The row is removed only after the user confirms with Yes.
            if (result == MessageBoxResult.No) return;

            MyPars.RemoveAt(MyDataGrid.SelectedIndex);
            // List<T> raises no change notifications, so the grid must be rebound to show the
            // removal.
            RefreshList();
        }

        private void _AddNewPar()
        {
            CsParManager MyPar = new CsParManager();
            // The default name comes from the row count, not from existing names. For example,
            // with three rows the new one is "PAR 4", but after removing one of three rows the
            // next is "PAR 3" again.
            MyPar.ParName = "PAR " + (MyPars.Count + 1).ToString();
            MyPar.ParValue = "0";
            MyPars.Add(MyPar);
            RefreshList();
            // Selects and scrolls to the appended row, which is always last.
            MyDataGrid.SelectedIndex = MyPars.Count - 1;
            MyDataGrid.ScrollIntoView(MyPars[MyDataGrid.SelectedIndex]);
        }

        private void RefreshList()
        {
            // ItemsSource is cleared first because WPF does not allow Items.Clear while
            // ItemsSource is set. Reassigning it then forces the grid to re-read MyPars.
            MyDataGrid.ItemsSource = null;
            MyDataGrid.Items.Clear();
            MyDataGrid.ItemsSource = MyPars;
            _CheckButtons();
        }

        private void _CheckButtons()
        {
            // Add is disabled at exactly ten rows, the same cap _CopyPars applies. Remove is
            // disabled when the list is empty.
            if (MyPars.Count == 10) BtnAdd.IsEnabled = false; else BtnAdd.IsEnabled = true;
            if (MyPars.Count == 0) BtnRemove.IsEnabled = false; else BtnRemove.IsEnabled = true;
        }
    }
    /// <summary>
    /// Classe di comodo per la gestione di parametri per i comandi custom
    /// </summary>
    public class CsParManager
    {
        /// <summary>
        /// Nome del parametro
        /// </summary>
        public String ParName
        { get; set; }

        /// <summary>
        /// Valore del parametro
        /// </summary>
        public String ParValue
        { get; set; }

        public CsParManager() { }
    }
}

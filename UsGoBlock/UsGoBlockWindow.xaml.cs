/*
 * Lets the user pick a restart line, values for the program's markers, or both, then starts the
 * loaded program from there through the command bar. The marker list is copied from the compiler
 * when the window opens and shown in a grid built in code, where only the value column is
 * editable. Start reads the list back. Styles and button images come from the shared UsStyles
 * panel style named in the environment, and closing clears GoBlockWin in the owning GestUsGoBlock.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using StyleProp;

namespace UsGoBlock
{
    /// <summary>
    /// Go Block: sceglie la linea e/o i valori dei marker del programma caricato da cui ripartire, poi lo esegue
    /// dal command bar (RunProgram -> UsGcodeRun.ExecuteGcode / ExecuteGcodeFromMarker / ExecuteGcodeFromMarkerAndLine).
    /// </summary>
    public partial class UsGoBlockWindow : Window
    {
        private GestUsGoBlock MyGoBlock;
        private PanelStyle MyPanelStyle;
        private ImageBrush _BtnExit = new ImageBrush();
        private ImageBrush _BtnStart = new ImageBrush();
        /// <summary>
        /// One entry per compiler marker, in the compiler's order. It is the grid's ItemsSource, so
        /// values typed in the grid end up here.
        /// </summary>
        private List<GoBlockMarker> MyMarker = new List<GoBlockMarker>();

        /// <summary>
        /// Marker del programma compilato (MARKER $var descrizione) con il valore da cercare
        /// </summary>
        public class GoBlockMarker
        {
            /// <summary>
            /// Address passed to RunProgram together with the parsed MarkerValue.
            /// </summary>
            public int AddrVar { get; set; }
            public string NomeVar { get; set; }
            public string DescrizioneVar { get; set; }
            /// <summary>
            /// Text typed by the user; blank or whitespace means the marker is not used as a
            /// restart condition.
            /// </summary>
            public string MarkerValue { get; set; }
        }

        public UsGoBlockWindow(GestUsGoBlock _MyGoBlock)
        {
            MyGoBlock = _MyGoBlock;
            InitializeComponent();
            MyPanelStyle = UsStyles.Instance.MyPanelStyle;
            SetStyle(UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", MyGoBlock.MyManager.MyIsoUs.GetIndexCnC));
            Translate();
            AddMarker();
        }

        private void BtnExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void BtnStart_Click(object sender, RoutedEventArgs e)
        {
            StartFromBlock();
        }

        private void TxtLine_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Typed characters pass through UsUtility.CheckIsNumeric, which receives the event and
            // the current text.
            MyGoBlock.MyManager.MyIsoUs.UsUtility.CheckIsNumeric(e, TxtLine.Text, false, false);
        }

        private void GoBlockW_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            MyGoBlock.GoBlockWin = null;
        }

        /// <summary>
        /// Parte dalla linea (0 = nessuna) e dai marker con un valore
        /// </summary>
        private void StartFromBlock()
        {
            // Commits the cell still being edited; otherwise a value typed but not confirmed would
            // not be in MyMarker yet.
            MyDataGrid.CommitEdit(DataGridEditingUnit.Row, true);
            int _Line = 0;
            List<int> _Addr = new List<int>();
            List<double> _Val = new List<double>();
            // Any parse failure, for the line or for one marker, aborts with an error message and
            // runs nothing. Example: line "120" with marker values "" and "3.5" gives _Line = 120,
            // one address and the value 3.5.
            try
            {
                if (TxtLine.Text.Trim() != "") _Line = int.Parse(TxtLine.Text.Trim());
                for (int i = 0; i < MyMarker.Count; i++)
                {
                    if (string.IsNullOrWhiteSpace(MyMarker[i].MarkerValue)) continue;
                    _Addr.Add(MyMarker[i].AddrVar);
                    _Val.Add(double.Parse(MyMarker[i].MarkerValue.Trim(), MyGoBlock.MyManager.MyIsoUs.NewProvider));
                }
            }
            catch
            {
                MessageBox.Show(Locale.Instance["@_GO BLOCK WRONG VALUE"], Locale.Instance["@_ERROR"], MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            // Needs a positive line or at least one marker value. An empty line with all markers
            // blank only shows a warning.
            if (_Line <= 0 && _Addr.Count == 0)
            {
                MessageBox.Show(Locale.Instance["@_GO BLOCK NO LINE OR MARKER"], Locale.Instance["@_WARNING"], MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            // Moves the editor to the chosen line before the run starts.
            if (_Line > 0) MyGoBlock.MyUsEditor.ShowGcodeLine(_Line, "");

            bool _Run;
            // Without marker values, null is passed instead of empty arrays. The window closes
            // only if RunProgram returns true; otherwise it stays open with the entered values.
            if (_Addr.Count == 0) _Run = MyGoBlock.MyCommandBar.RunProgram(_Line, null, null);
            else _Run = MyGoBlock.MyCommandBar.RunProgram(_Line, _Addr.ToArray(), _Val.ToArray());
            if (_Run) Close();
        }

        private void AddMarker()
        {
            // Each marker starts with an empty value, so by default none is used.
            List<Compiler.MarkerCs> _Markers = MyGoBlock.MyManager.MyIsoUs.UsCompiler.GetMarker;
            for (int i = 0; i < _Markers.Count; i++)
            {
                GoBlockMarker _M = new GoBlockMarker();
                _M.AddrVar = _Markers[i].AddrVar;
                _M.NomeVar = _Markers[i].NomeVar;
                _M.DescrizioneVar = _Markers[i].DescrizioneVar;
                _M.MarkerValue = "";
                MyMarker.Add(_M);
            }
            // With no markers the grid is hidden and gets no columns, leaving only the line field.
            if (MyMarker.Count == 0)
            {
                MyDataGrid.Visibility = Visibility.Hidden;
                return;
            }

            MyDataGrid.AutoGenerateColumns = false;
            MyDataGrid.Columns.Add(new DataGridTextColumn { Header = Locale.Instance["@_MARKER NAME"], Binding = new Binding("NomeVar"), IsReadOnly = true });
            MyDataGrid.Columns.Add(new DataGridTextColumn { Header = Locale.Instance["@_DESCRIPTION"], Binding = new Binding("DescrizioneVar"), IsReadOnly = true });
            MyDataGrid.Columns.Add(new DataGridTextColumn { Header = Locale.Instance["@_MARKER VALUE"], Binding = new Binding("MarkerValue") });
            MyDataGrid.Columns[1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);
            MyDataGrid.Background = Brushes.Transparent;
            MyDataGrid.MinRowHeight = 25;
            MyDataGrid.CanUserAddRows = false;
            MyDataGrid.CanUserSortColumns = false;
            MyDataGrid.HeadersVisibility = DataGridHeadersVisibility.Column;
            MyDataGrid.ItemsSource = MyMarker;
        }

        /// <summary>
        /// Takes every style by key from the named panel style. Button images are loaded from
        /// UsStyles\Images under the current directory, using the file names in the
        /// ButtonGenericExit and ButtonStart labels. A load failure is rethrown with the "UsGoBlock
        /// Image Load Error" prefix.
        /// </summary>
        private void SetStyle(string NameStyle)
        {
            MyGrid.Style = (Style)MyPanelStyle[NameStyle]["MainGridStyle"];
            LblProgram.Style = (Style)MyPanelStyle[NameStyle]["LabelCommandsStyle"];
            LblLine.Style = (Style)MyPanelStyle[NameStyle]["LabelCommandsStyle"];
            TxtLine.Style = (Style)MyPanelStyle[NameStyle]["TextBoxStyle"];
            BtnExit.Style = (Style)MyPanelStyle[NameStyle]["ButtonCommandsStyle"];
            BtnStart.Style = (Style)MyPanelStyle[NameStyle]["ButtonCommandsStyle"];
            MyDataGrid.CellStyle = (Style)MyPanelStyle[NameStyle]["UsDataGridCellStyle"];
            MyDataGrid.ColumnHeaderStyle = (Style)MyPanelStyle[NameStyle]["UsGridViewHeaderStyle"];
            try
            {
                Label _Lb = (Label)MyPanelStyle[NameStyle]["ButtonGenericExit"];
                _BtnExit.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + @"\UsStyles\Images\" + _Lb.Content.ToString(), UriKind.Absolute));
                BtnExit.Background = _BtnExit;
                _Lb = (Label)MyPanelStyle[NameStyle]["ButtonStart"];
                _BtnStart.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + @"\UsStyles\Images\" + _Lb.Content.ToString(), UriKind.Absolute));
                BtnStart.Background = _BtnStart;
            }
            catch (Exception _E)
            {
                throw new Exception("UsGoBlock Image Load Error: " + _E.Message);
            }
        }

        private void Translate()
        {
            Title = Locale.Instance["@_GO BLOCK"];
            // The program label shows the file to run, followed by the compiler's total count of
            // loaded lines.
            LblProgram.Content = MyGoBlock.MyCommandBar.SetFileNameToRun + "  " + Locale.Instance["@_TOTAL LINES"] + " " + MyGoBlock.MyManager.MyIsoUs.UsCompiler.LastTotalCodeLoaded.ToString();
            LblLine.Content = Locale.Instance["@_LINE"];
            BtnExit.ToolTip = Locale.Instance["@_EXIT"];
            BtnStart.ToolTip = Locale.Instance["@_START"];
        }
    }
}

/*
 * Shows the $ variables of the compiled program with their live values, re-reading them every 500
 * ms on the UI thread through a DispatcherTimer. Each tick asks the compiler for the variable
 * names and rebuilds the row list only when those names changed. It then reads every value by name
 * from UsGcodeVariables. Closing stops the timer and clears the editor's MyWatchWindow reference.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace UsGcodeEditor
{
    /// <summary>
    /// Finestra delle variabili di Debug: le variabili $ del programma compilato con il loro valore attuale.
    /// </summary>
    public partial class WatchWindow : Window
    {
        UsEditor MyUsEditor;
        List<StyleProp.AutomaticSetBinding> MyObjBind = new List<StyleProp.AutomaticSetBinding>();
        ImageBrush _BtnExit = new ImageBrush();
        /// <summary>
        /// Rows shown in MyDataGrid. This list is replaced by a new one when the compiler's names
        /// change; otherwise it is updated in place.
        /// </summary>
        List<WatchVar> _Vars = new List<WatchVar>();
        DispatcherTimer TimerReadVar = new DispatcherTimer();

        public WatchWindow(UsEditor _MyUsEditor)
        {
            MyUsEditor = _MyUsEditor;
            InitializeComponent();
            SetBinding();
            SetAllStyleBinding(MyObjBind);
            SetStyle(StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", MyUsEditor.MyIsoUs.GetIndexCnC));
            Translate();
            MyDataGrid.ItemsSource = _Vars;
            ReadVars();
            TimerReadVar.Interval = new TimeSpan(0, 0, 0, 0, 500);
            TimerReadVar.Tick += (s, e) => ReadVars();
            TimerReadVar.Start();
        }

        private void BtnExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void WatchWin_Closed(object sender, EventArgs e)
        {
            TimerReadVar.Stop();
            MyUsEditor.MyWatchWindow = null;
        }

        #region Variables
        /// <summary>
        /// Rebuilds when the count differs or any name differs at the same position. Cached [A, B]
        /// against names [A, C] makes a new list, while [A, B] against [A, B] keeps the rows. A
        /// null name list counts as empty, so the grid is emptied.
        /// </summary>
        private void ReadVars()
        {
            var _Names = MyUsEditor.MyIsoUs.UsCompiler.GetUsVariables;
            int _Count = _Names == null ? 0 : _Names.Count;
            bool _NewList = _Count != _Vars.Count;
            for (int i = 0; !_NewList && i < _Count; i++) _NewList = _Vars[i].VarName != _Names[i];
            if (_NewList)
            {
                _Vars = new List<WatchVar>();
                for (int i = 0; i < _Count; i++) _Vars.Add(new WatchVar { VarName = _Names[i], Name = "$" + _Names[i] });
            }
            for (int i = 0; i < _Vars.Count; i++)
            {
                // A value that cannot be read, or whose read throws, shows as "?", and the tick
                // goes on with the next variable.
                bool _Ok = false;
                double _Val = 0;
                try { _Val = MyUsEditor.MyIsoUs.UsGcodeVariables.ReadVariableByName(_Vars[i].VarName, out _Ok); }
                catch { }
                _Vars[i].Value = _Ok ? _Val.ToString(MyUsEditor.MyIsoUs.NewProvider) : "?";
            }
            // A new list must be set as ItemsSource. For the same list Refresh is needed, because
            // WatchVar raises no change notification.
            if (_NewList) MyDataGrid.ItemsSource = _Vars;
            else MyDataGrid.Items.Refresh();
        }
        #endregion

        private void Translate()
        {
            Title = StyleProp.Locale.Instance["@_WATCH VARIABLES"];
            ColumnName.Header = StyleProp.Locale.Instance["@_VARIABLE NAME"];
            ColumnValue.Header = StyleProp.Locale.Instance["@_VALUE"];
            BtnExit.ToolTip = StyleProp.Locale.Instance["@_EXIT"];
        }

        #region Style
        /// <summary>
        /// Unlike the other windows' style steps, this also stores NameStyle in the environment
        /// under "Style" for the current CNC index. The exit image comes from UsStyles\Images under
        /// the current directory, and a load failure is rethrown with the "UsEditor Image Load
        /// Error" prefix.
        /// </summary>
        internal void SetStyle(string NameStyle)
        {
            if (DesignerProperties.GetIsInDesignMode(this)) return;
            StyleProp.UsStyles.Instance.MyUsEnvironment.SetValue("Style", NameStyle, MyUsEditor.MyIsoUs.GetIndexCnC);
            try
            {
                Label MyTmpSrc = (Label)(MyUsEditor.MyPanelStyle[NameStyle])["ButtonGenericExit"];
                _BtnExit.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + @"\UsStyles\Images\" + MyTmpSrc.Content.ToString(), UriKind.Absolute));
                BtnExit.Background = _BtnExit;
            }
            catch (Exception ex)
            {
                throw new Exception("UsEditor Image Load Error: " + ex.Message);
            }
            MyDataGrid.CellStyle = (Style)MyUsEditor.MyPanelStyle[NameStyle]["UsDataGridCellStyle"];
            MyDataGrid.ColumnHeaderStyle = (Style)MyUsEditor.MyPanelStyle[NameStyle]["UsGridViewHeaderStyle"];
        }

        private void SetBinding()
        {
            MyObjBind.Add(new StyleProp.AutomaticSetBinding(MyGrid, "UsGridStyle"));
            MyObjBind.Add(new StyleProp.AutomaticSetBinding(BtnExit, "UsButtonCommandsStyle"));
        }

        private void SetAllStyleBinding(List<StyleProp.AutomaticSetBinding> MyList)
        {
            for (int i = 0; i < MyList.Count; i++)
            {
                Binding MyBind = new Binding(MyList[i].BindingName);
                MyBind.Source = MyUsEditor.MyCmdObj;
                FrameworkElement MyElm = MyList[i].GetObjType as FrameworkElement;
                MyElm.DataContext = MyUsEditor.MyCmdObj;
                MyElm.SetBinding(FrameworkElement.StyleProperty, MyBind);
            }
        }
        #endregion
    }

    /// <summary>
    /// One grid row. VarName is the bare name used for matching and reading, Name is the displayed
    /// "$" form, and Value holds the formatted value or "?".
    /// </summary>
    public class WatchVar
    {
        internal string VarName;
        public string Name { get; set; }
        public string Value { get; set; }
    }
}

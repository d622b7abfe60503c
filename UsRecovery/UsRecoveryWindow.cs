/*
 * Shows the data collected by GestUsRecovery: the last program name from the log, the last worked
 * line and, when present, the marker values in a read-only grid. The constructor binds styled
 * elements to a CmdObj, fills that object from the shared style chosen for this CNC, translates
 * the texts and then calls Init. Init prefers a line found in the buffer files, which it treats as
 * an abnormal exit and flags with a flashing label. Otherwise it shows the line stored at the last
 * stop or reset.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using StyleProp;
using UsWork;
using System.IO;
using Compiler;

namespace UsRecovery
{
    public partial class UsRecoveryWindow : Window
    {
        public GestUsRecovery MyRecovery;

        readonly List<AutomaticSetBinding> MyObjBind = new List<AutomaticSetBinding>();
        CmdObj MyCmdObj;
        PanelStyle MyPanelStyle;        
        readonly ImageBrush _BtnExit = new ImageBrush();
        readonly List<MarkerCs> MyMarker = new List<MarkerCs>();
        /// <summary>
        /// Marker text from GetDoubleBuffer, e.g. "A=1 B=0.5"; empty when none was recorded.
        /// </summary>
        string _Marker;
        /// <summary>
        /// Per-window copy of the style's LabelFlash storyboard, which SetStyle replaces and
        /// targets at LblExitAnomaly.
        /// </summary>
        Storyboard LabelAnimation = new Storyboard();
        Storyboard LabelAnimationClone = new Storyboard();

        /// <summary>
        /// Order matters: DynamicLoadStyles must replace MyPanelStyle before InitStyle indexes it,
        /// and Init starts the storyboard that SetStyle prepares.
        /// </summary>
        public UsRecoveryWindow(GestUsRecovery _MyRecovery)
        {
            MyRecovery = _MyRecovery;
            InitializeComponent();
            MyCmdObj = new CmdObj();
            MyPanelStyle = new PanelStyle();
            SetBinding();
            SetAllStyleBinding(MyObjBind);
            DynamicLoadStyles();
            InitStyle();
            SetToolTip();
            Translate();
            LblExitAnomaly.Visibility = Visibility.Hidden;
            Init();
        }

        /// <summary>
        /// Cancelling every edit keeps the marker grid read-only.
        /// </summary>
        void _DataGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            e.Cancel = true;
        }

        private void BtnExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void RecoveryW_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Lets the plug-in's ShowWindow create a new window on the next tile click.
            MyRecovery.RecoveryWin = null;
        }

        void Init()
        {
            int RielLn = MyRecovery.GetDoubleBuffer(out _Marker);
            SetMarker();
            if (RielLn !=-1)
            {
                // A line read from the buffer files means the run ended without a stop or reset,
                // so the warning label is shown and flashed.
                LblLastLine.Content = RielLn;
                LblExitAnomaly.Visibility = Visibility.Visible;
                LabelAnimation.Begin();
            }
            else
            {
                // -1 means no line has been stored since the plug-in loaded.
                if (MyRecovery._LastRealLine ==-1) LblLastLine.Content = "******";
                else LblLastLine.Content = MyRecovery._LastRealLine;
            }

            LblLastPgm.Content = MyRecovery.GetNameFile;
        }

        void SetMarker()
        {
            MyMarker.Clear();
            // With no marker text the grid is hidden and no columns are built.
            if (_Marker == "")
            {
                MyDataGrid.Visibility = Visibility.Hidden; ;
                return;
            }

            string[] s = _Marker.Split(' ');
            try 
            {
                // Each space-separated entry must be name=value; an entry without '=' throws here,
                // so the rows added before it are kept and the rest are dropped.
                for (int i = 0; i < s.Length; i++)
                {
                    string[] ss = s[i].Split('=');
                    MarkerCs _M = new MarkerCs();
                    _M.MarkerName = ss[0];
                    _M.MarkerValue = ss[1];
                    MyMarker.Add(_M);
                }
            }
            catch { }

           AddMarker();
        }


        void AddMarker()
        {
            string MarkerName = Locale.Instance["@_MARKER NAME"];
            string MarkerValue = Locale.Instance["@_MARKER VALUE"];

            // Columns are bound by property name to MarkerCs, with localized headers.
            MyDataGrid.AutoGenerateColumns = false;
            DataGridTextColumn column1 = new DataGridTextColumn { Header = MarkerName, Binding = new Binding("MarkerName") };
            DataGridTextColumn column2 = new DataGridTextColumn { Header = MarkerValue, Binding = new Binding("MarkerValue") };
            MyDataGrid.Background = Brushes.Transparent;
            MyDataGrid.MinRowHeight = 25;
            MyDataGrid.CanUserReorderColumns = false;
            MyDataGrid.CanUserResizeColumns = false;        //avoid column resize
            MyDataGrid.CanUserSortColumns = false;          //avoid oreder data byclumn click
            MyDataGrid.CanUserAddRows = false;              //avoid add row from user
            MyDataGrid.Columns.Add(column1);
            MyDataGrid.Columns.Add(column2);
            MyDataGrid.ColumnHeaderHeight = 25;
            MyDataGrid.Columns[0].Width = new DataGridLength(1, DataGridLengthUnitType.Star);
            // The value column gets twice the width of the name column.
            MyDataGrid.Columns[1].Width = new DataGridLength(2, DataGridLengthUnitType.Star);
            MyDataGrid.HeadersVisibility = DataGridHeadersVisibility.Column;
            MyDataGrid.BeginningEdit += new EventHandler<DataGridBeginningEditEventArgs>(_DataGrid_BeginningEdit);
            // MyMarker is filled before this point, so the plain list needs no change
            // notification.
            MyDataGrid.ItemsSource = MyMarker;

            string strName = null;
            // Cell and header styles come from the style name stored under index 0, not this CNC's
            // index, with UsGreen.xaml as default.
            strName = UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", 0);
            Object rb = MyPanelStyle[strName]["UsDataGridCellStyle"];
            Object rc = MyPanelStyle[strName]["UsGridViewHeaderStyle"];
            MyDataGrid.CellStyle = (Style)rb;
            MyDataGrid.ColumnHeaderStyle = (Style)rc;
        }
        private void DynamicLoadStyles()
        {
            UsStyles stl = UsStyles.Instance;
            // Replaces the PanelStyle made in the constructor with the shared one that SetStyle
            // indexes.
            MyPanelStyle = stl.MyPanelStyle;
        }

        void Translate()
        {
            Title = Locale.Instance["@_RECOVERY MANAGER"];
            LblDescrLastPgm.Content = Locale.Instance["@_LAST PROGRAM"];
            LblDescrLastLine.Content = Locale.Instance["@_LAST LINE WORKED"];
            LblExitAnomaly.Content = Locale.Instance["@_ANOMALY PROGRAM EXIT"];
        }

        void SetToolTip()
        {
            BtnExit.ToolTip = Locale.Instance["@_EXIT"];
        }

        void InitStyle()
        {
            // Reads the style name saved for this CNC index, with UsGreen.xaml as default.
            SetStyle(UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", MyRecovery.MyManager.MyIsoUs.GetIndexCnC));
        }

        internal void SetStyle(string NameStyle)
        {
            // Stores the name first, so the style applied here becomes the saved one for this CNC.
            UsStyles.Instance.MyUsEnvironment.SetValue("Style", NameStyle, MyRecovery.MyManager.MyIsoUs.GetIndexCnC);

            Object rb = MyPanelStyle[NameStyle]["MainGridStyle"];
            MyCmdObj.UsGridStyle = (Style)rb;
            rb = MyPanelStyle[NameStyle]["BorderStyle"];
            MyCmdObj.UsBorderStyle = (Style)rb;
            rb = MyPanelStyle[NameStyle]["LabelStyle"];
            MyCmdObj.UsLabelStyle = (Style)rb;
            rb = MyPanelStyle[NameStyle]["ButtonCommandsStyle"];
            MyCmdObj.UsButtonCommandsStyle = (Style)rb;
            rb = MyPanelStyle[NameStyle]["LabelCommandsStyle"];
            MyCmdObj.UsLabelCommandsStyle = (Style)rb;

            #region Load to ImageSource

            //load base storyboard resource
            rb = MyPanelStyle[NameStyle]["LabelFlash"];
            // Clone lets SetTarget change only this window's copy, not the storyboard held in
            // MyPanelStyle.
            LabelAnimationClone = (Storyboard)rb;
            LabelAnimation = LabelAnimationClone.Clone();
            Storyboard.SetTarget(LabelAnimation, LblExitAnomaly);

            try
            {

                rb = MyPanelStyle[NameStyle]["ButtonGenericExit"];
                
                // The resource is a Label whose Content names an image under UsStyles\Images in
                // the current directory; any failure is rethrown with a prefixed message, which
                // aborts the constructor.
                Label l = (Label)rb;
                _BtnExit.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + @"\UsStyles\Images\" + l.Content.ToString(), UriKind.Absolute));
                
                BtnExit.Background = _BtnExit;                
            }
            catch (Exception _E)
            {
                throw new Exception("UsRecovery Image Load Error: " + _E.Message);
            }
            #endregion
        }
        private void SetBinding()
        {
            GetAllBinding MyBinding = new GetAllBinding(MyGrid, MyObjBind);
        }
        /// <summary>
        /// Binds the Style of each listed element to the CmdObj property named by its BindingName;
        /// SetStyle later assigns those properties from the chosen style.
        /// </summary>
        private void SetAllStyleBinding(List<AutomaticSetBinding> MyList)
        {
            for (int i = 0; i < MyList.Count; i++)
            {
                Binding MyBind = new Binding();
                MyBind.Source = MyCmdObj;
                MyBind.Path = new PropertyPath(MyList[i].BindingName);
                FrameworkElement MyType = (MyList[i].GetObjType) as FrameworkElement;
                MyType.DataContext = MyCmdObj;
                MyType.SetBinding(StyleProperty, MyBind);
            }
        }
    }
}

/*
 * Shows the counted run time for one CNC index as hours and minutes and lets an operator reset it.
 * The constructor builds the UI and binds the Style of each element collected from MyGrid to a
 * matching property of a CmdObj. It then fills that CmdObj from the stored style name, so the
 * bound elements pick up their styles through PropertyChanged. A one-second timer enables the
 * reset button only while the CNC is stopped and the password level is at least 1. The total is
 * read through GestUsWorkHours when the window opens and after each reset, and the window clears
 * its GestUsWorkHours reference on closing.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using StyleProp;
using System.ComponentModel;
using UsPassWord;
using System.Windows.Controls;
using System.Windows.Threading;
using UsWork;


namespace UsWorkHours
{
    public partial class UsWorkHoursWindow : Window
    {
        /// <summary>
        /// Owning object, giving access to the manager, the CNC index and the log file methods.
        /// </summary>
        GestUsWorkHours MyGest;
        /// <summary>
        /// Brushes whose images are loaded in SetStyle and then used as the button backgrounds.
        /// </summary>
        ImageBrush _BtnExit = new ImageBrush();
        ImageBrush _BtnResetCncAlarm = new ImageBrush();

        private PanelStyle MyPanelStyle;
        /// <summary>
        /// Elements and binding names handed to GetAllBinding and then read by SetAllStyleBinding.
        /// </summary>
        List<AutomaticSetBinding> MyObjBind = new List<AutomaticSetBinding>();
        CmdObj MyCmdObj;
        NumberFormatInfo ni = new NumberFormatInfo();
        DispatcherTimer _timer = new DispatcherTimer();
        DispatcherTimer _timer2 = new DispatcherTimer();
        public UsWorkHoursWindow(GestUsWorkHours _MyGest)
        {
            MyGest = _MyGest;
            // Order matters. MyGrid must exist before SetBinding, and the style bindings are in
            // place before InitStyle sets the CmdObj properties. DynamicLoadStyles replaces the
            // PanelStyle from the next line with the shared UsStyles one before SetStyle indexes
            // it.
            InitializeComponent();
            MyPanelStyle = new PanelStyle();
            MyCmdObj = new CmdObj();
            SetBinding();
            SetAllStyleBinding(MyObjBind);
            DynamicLoadStyles();
            InitStyle();
            SetToolTip();
            Translate();
            this.PassWord.MyIso = MyGest.MyManager.MyIsoUs;
            ni.NumberDecimalSeparator = ".";

            // Polls once a second. The button starts disabled, so it cannot be pressed before the
            // first check.
            _timer.Interval = new TimeSpan(0, 0, 0, 0, 1000);
            _timer.Tick += _timer_Tick;
            BtnReset.IsEnabled = false;
            _timer.IsEnabled = true;
            aggiornaora();
            // Subscribed here and removed in MyWindow_Closing.
            MyGest.MyManager.MyIsoUs.UsInterfaceViewChanged += new EventHandler<int>(MyIsoUs_UsInterfaceViewChanged);
        }

        void MyIsoUs_UsInterfaceViewChanged(object sender, int e)
        {
            // Shows the window only when the selected interface index equals this window's CNC
            // index and hides it otherwise.
            if (MyGest.MyManager.MyIsoUs.GetIndexCnC == e)
                this.Visibility = Visibility.Visible;
            else
                this.Visibility = Visibility.Hidden;
        }
        void _timer_Tick(object sender, EventArgs e)
        {
            _timer.IsEnabled = false;
            // Reset is allowed only while the CNC is not running and the password level is 1 or
            // higher.
            if (!MyGest.MyManager.MyIsoUs.UsCnCStatusWord.IsStatusRun && PassWord.PassWordLevelOk >= 1)
            {
                BtnReset.IsEnabled = true;
            }
            else BtnReset.IsEnabled = false;

            _timer.IsEnabled = true;
        }


        private void BtnExit_Click(object sender, RoutedEventArgs e)
        {
            // Closing raises the Closing event, so MyWindow_Closing does the cleanup.
            Close();
        }

        private void MyWindow_Closing(object sender, CancelEventArgs e)
        {
            _timer.IsEnabled = false;
            // Clearing this lets GestUsWorkHours.ShowWindow open a new window later. The timer is
            // stopped first, so no tick runs after the window closes.
            MyGest.WorkHoursWin = null;
            MyGest.MyManager.MyIsoUs.UsInterfaceViewChanged -= new EventHandler<int>(MyIsoUs_UsInterfaceViewChanged);
        }

        private void DynamicLoadStyles()
        {
            UsStyles pStyles = UsStyles.Instance;
            MyPanelStyle = pStyles.MyPanelStyle;
        }
        private void SetToolTip()
        {
            this.BtnExit.ToolTip = Locale.Instance["@_EXIT"];
            this.BtnReset.ToolTip = Locale.Instance["RESET HOURS"];

        }

        private void Translate()
        {
            // Shows the index one-based; for example, index 0 gives UsWorkHours[1].
            this.Title = "UsWorkHours[" + (MyGest.MyManager.MyIsoUs.GetIndexCnC + 1).ToString() + "]";
        }

        private void InitStyle()
        {
            // Reads the saved style name for this CNC index, with UsGreen.xaml as the default.
            SetStyle(UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", MyGest.MyManager.MyIsoUs.GetIndexCnC));
        }
        internal void SetStyle(string NameStyle)
        {
            // Saves the chosen name back for this index, then copies each named Style from the
            // panel style set into MyCmdObj. Each assignment raises PropertyChanged, so the bound
            // elements restyle.
            UsStyles.Instance.MyUsEnvironment.SetValue("Style", NameStyle, MyGest.MyManager.MyIsoUs.GetIndexCnC);

            object pObj = MyPanelStyle[NameStyle]["MainGridStyle"];
            MyCmdObj.UsGridStyle = (Style)pObj;
            pObj = MyPanelStyle[NameStyle]["ButtonCommandsStyle"];
            MyCmdObj.UsButtonCommandsStyle = (Style)pObj;
            pObj = MyPanelStyle[NameStyle]["PlugInButton"];
            MyCmdObj.UsPlugInButtonStyle = (Style)pObj;

            pObj = MyPanelStyle[NameStyle]["TextBoxStyle"];
            MyCmdObj.UsTextBox = (Style)pObj;
            pObj = MyPanelStyle[NameStyle]["BorderNameAxesStyle"];
            MyCmdObj.UsBorderNameAxesStyle = (Style)pObj;
            pObj = MyPanelStyle[NameStyle]["LabelNameAxesStyle"];
            MyCmdObj.UsLabelNameAxesStyle = (Style)pObj;
            pObj = MyPanelStyle[NameStyle]["LabelStyle"];
            MyCmdObj.UsLabelStyle = (Style)pObj;

            pObj = MyPanelStyle[NameStyle]["LabelCommandsStyle"];
            MyCmdObj.UsLabelCommandsStyle = (Style)pObj;

            try
            {
                pObj = MyPanelStyle[NameStyle]["ButtonGenericExit"];
                Label MyExitBtn = (Label)pObj;
                // The image file name is the Content of a Label stored in the style set, resolved
                // under UsStyles\Images in the current working directory.
                this._BtnExit.ImageSource = new BitmapImage(new System.Uri(System.Environment.CurrentDirectory + "\\UsStyles\\Images\\" + MyExitBtn.Content.ToString(), UriKind.Absolute));
                this.BtnExit.Background = this._BtnExit;

                pObj = MyPanelStyle[NameStyle]["ButtonResetCncAlarm"];
                Label MyRstAlrmBtn = (Label)pObj;
                this._BtnResetCncAlarm.ImageSource = new BitmapImage(new System.Uri(System.Environment.CurrentDirectory + "\\UsStyles\\Images\\" + MyRstAlrmBtn.Content.ToString(), UriKind.Absolute));
                this.BtnReset.Background = this._BtnResetCncAlarm;

            }
            catch (Exception lMyEx)
            {
                // A failure while loading either image is rethrown as a plain Exception that
                // carries the original message.
                throw new Exception("UsLaserRect Image Load Error: " + lMyEx.Message);
            }
        }
        private void SetBinding()
        {
            // Only the constructor call is needed; the instance is not kept.
            GetAllBinding MyBind = new GetAllBinding(MyGrid, MyObjBind);
        }

        /// <summary>
        /// Runs once during construction, before any style value is set, so the bindings read null
        /// until SetStyle assigns them.
        /// </summary>
        private void SetAllStyleBinding(List<AutomaticSetBinding> MyList)
        {
            Binding MyBind;
            for (int i = 0; i < MyList.Count; i++)
            {
                // BindingName names the CmdObj property to bind, so it must match one of CmdObj's
                // property names.
                MyBind = new Binding(MyList[i].BindingName);
                MyBind.Source = MyCmdObj;
                // GetObjType is cast with as, and both DataContext and the binding Source point at
                // MyCmdObj.
                var MyObjType = MyList[i].GetObjType as FrameworkElement;
                MyObjType.DataContext = MyCmdObj;
                MyObjType.SetBinding(FrameworkElement.StyleProperty, MyBind);

            }
        }

        private void BtnReset_Click(object sender, RoutedEventArgs e)
        {
            // Writes 0 to the file, then rereads it for the label. If the write fails, the reread
            // shows the old total.
            this.MyGest.resetHours(0);
            aggiornaora();
        }

        private void aggiornaora()
        {
            // The stored value is in minutes. Example: 125 gives ore 2 and minuti 5, shown as "2 :
            // 5" with no zero padding.
            int conta = this.MyGest.readHours();
            int ore;
            int minuti;

            ore = conta / 60;
            minuti = conta - (ore * 60);

            LblContaOre.Content = ore.ToString() + " : " + minuti.ToString();
        }

    }


    /// <summary>
    /// Holds the current Style for each bound role. The window's elements bind their Style to these
    /// properties by name.
    /// </summary>
    public class CmdObj : INotifyPropertyChanged
    {
        private Style _UsGridStyle;

        private Style _UsBorderNameAxesStyle;
        private Style _UsLabelNameAxesStyle;
        private Style _UsLabelCommandsStyle;
        private Style _UsButtonCommandsStyle;

        private Style _UsLabelAbsStyle;
        private Style _UsLabelStyle;
        private Style _UsTextBox;
        private Style _UsPlugInButtonStyle;
        public CmdObj()
        {

        }

        public Style UsPlugInButtonStyle
        {
            get { return _UsPlugInButtonStyle; }
            set
            {
                _UsPlugInButtonStyle = value;
                // The string must equal the property name, or bound elements will not update.
                // Every setter below follows this pattern.
                OnPropertyChanged("UsPlugInButtonStyle");
            }
        }
        public Style UsTextBox
        {
            get { return _UsTextBox; }
            set
            {
                _UsTextBox = value;
                OnPropertyChanged("UsTextBox");
            }
        }
        public Style UsLabelStyle
        {
            get { return _UsLabelStyle; }
            set
            {
                _UsLabelStyle = value;
                OnPropertyChanged("UsLabelStyle");
            }
        }

        public Style UsBorderNameAxesStyle
        {
            get { return _UsBorderNameAxesStyle; }
            set
            {
                _UsBorderNameAxesStyle = value;
                OnPropertyChanged("UsBorderNameAxesStyle");
            }
        }
        public Style UsLabelNameAxesStyle
        {
            get { return _UsLabelNameAxesStyle; }
            set
            {
                _UsLabelNameAxesStyle = value;
                OnPropertyChanged("UsLabelNameAxesStyle");
            }
        }
        public Style UsLabelAbsStyle
        {
            get { return _UsLabelAbsStyle; }
            set
            {
                _UsLabelAbsStyle = value;
                OnPropertyChanged("UsLabelAbsStyle");
            }
        }
        public Style UsGridStyle
        {
            get { return _UsGridStyle; }
            set
            {
                _UsGridStyle = value;
                OnPropertyChanged("UsGridStyle");
            }
        }

        public Style UsLabelCommandsStyle
        {
            get { return _UsLabelCommandsStyle; }
            set
            {
                _UsLabelCommandsStyle = value;
                OnPropertyChanged("UsLabelCommandsStyle");
            }
        }
        public Style UsButtonCommandsStyle
        {
            get { return _UsButtonCommandsStyle; }
            set
            {
                _UsButtonCommandsStyle = value;
                OnPropertyChanged("UsButtonCommandsStyle");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The null check skips raising the event when nothing has subscribed.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

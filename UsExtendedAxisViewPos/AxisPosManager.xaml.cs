/*
 * Shows the live position and the enable and homing LEDs of up to six positioners in a WPF panel.
 * Assigning IsoUsProcess drives setup: it reads the positioner count and the RESQUOTE scale, then
 * calls SetAxes. SetAxes allocates the flag arrays, creates the CmdObj binding source, shows the
 * axis grids, binds control styles and applies the saved style. SetFirstTime then seeds the LED
 * states and a 200 ms timer starts. Each tick polls one axis through the MyIsoUs link chain,
 * stores its position text and flags in the shared arrays, and pushes all arrays to CmdObj and the
 * labels.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using StyleProp;
using UsWork;

namespace UsExtendedAxisViewPos
{
    /// <summary>
    /// Logica di interazione per AxisManager.xaml
    /// </summary>
    public partial class AxisPosManager : UserControl
    {
        internal CmdObj MyCmdObj;
        internal PanelStyle MyPanelStyle;
        List<AutomaticSetBinding> MyObjBind = new List<AutomaticSetBinding>();

        internal Image LedOn;
        internal Image LedOff;
        /// <summary>
        /// Per-axis enable and homing flags, allocated by SetAxes with one slot per shown axis and
        /// refreshed one axis at a time by Timer_Tick.
        /// </summary>
        bool[] _Enable;
        bool[] _Home;
        /// <summary>
        /// Formatted position text per axis, allocated in IsoUsProcess; an entry stays null, and
        /// its label empty, until the timer first reads that axis.
        /// </summary>
        public string[] _quota;
        ImageBrush _BtnExit = new ImageBrush();
        ImageBrush _BtnStop = new ImageBrush();
        ImageBrush _BtnStartCw = new ImageBrush();
        ImageBrush _BtnStartCCw = new ImageBrush();
        ImageBrush _BtnSet = new ImageBrush();
        /// <summary>
        /// NPOS is the shown axis count capped at 6, and RESQ is the divisor that turns raw
        /// positions into displayed units.
        /// </summary>
        int NPOS;
        int RESQ ;
        /// <summary>
        /// Index of the axis the next tick will poll; it wraps back to 0 after NPOS-1.
        /// </summary>
        int _letP = 0;
        DispatcherTimer Timer = new DispatcherTimer();
        /// <summary>
        /// A fixed dot separator, so positions read like 12.345 whatever the current culture.
        /// </summary>
        System.Globalization.NumberFormatInfo ni = new System.Globalization.NumberFormatInfo();

        public AxisPosManager()
        {
            InitializeComponent();
            ni.NumberDecimalSeparator = ".";
            MyPanelStyle = new PanelStyle();
            SetToolTip();
            Translate();

            // Handling the Timer Tick
            Timer.Interval = new TimeSpan(0, 0, 0, 0, 200);
            // The timer is not started here; IsoUsProcess enables it only once there is at least
            // one axis.
            Timer.Tick += new EventHandler(Timer_Tick);
        }

        void Timer_Tick(object sender, EventArgs e)
        {
            // Stopping the timer while the tick runs and restarting it at the end makes the next
            // tick come 200 ms after this one finishes.
            Timer.IsEnabled = false;
            try
            {
                // Example: a raw position of 12345 with RESQ 1000 gives 12.345 and the text
                // "12.345". Any exception from these reads is swallowed, so this axis keeps its
                // previous values for this round.
                _quota[_letP] = Convert.ToDouble((double)MyIsoUs.MyMaster.GetLink.MyCpu.MyFuncPosiz.PosReadPosT(_letP) / (double)RESQ).ToString("F3",ni);
                _Enable[_letP] = MyIsoUs.MyMaster.GetLink.MyCpu.MyFuncPosiz.PosIsEnable(_letP);
                _Home[_letP] = MyIsoUs.MyMaster.GetLink.MyCpu.MyFuncPosiz.PosIsHoming(_letP);
            }
            catch
            {

            }
            
            // Only one axis is read per tick, so with three axes each one is refreshed about every
            // 600 ms, while all labels and LEDs are pushed again on every tick.
            _letP++;
            if (_letP == NPOS) _letP = 0;

                EnableAxis(_Enable);
                HomeAxis(_Home);
                QuoteAxis(_quota);
     

            Timer.IsEnabled = true;
        }

        void MyIsoUs_UsSetStyle(object sender, StyleArgs e)
        {
            SetStyle(e.NameStyle);
        }
        internal IsoUs MyIsoUs;
        public IsoUs IsoUsProcess
        {
            get { return MyIsoUs; }
            set
            {
                MyIsoUs = value;
                MyIsoUs.UsFrameworkComponents.Add(this);
                MyIsoUs.UsSetStyle += new EventHandler<StyleArgs>(MyIsoUs_UsSetStyle);
                NPOS = MyIsoUs.UsPositioners.NumberOfPositioners;
                // Capped at 6 because the layout has exactly six axis grids and six position
                // labels.
                if (NPOS > 6) NPOS = 6;
                _quota = new string[NPOS];
                MyIsoUs.UsMachineParameters.GetParameterValueByName("RESQUOTE", out RESQ);
                // A zero RESQ becomes 1, so the position division in Timer_Tick always gets a
                // nonzero divisor.
                if (RESQ == 0) RESQ = 1;
                // SetAxes must come first: it allocates _Enable and _Home and creates MyCmdObj,
                // and its SetStyle call loads the LED images that the LED updates read.
                SetAxes(NPOS);
                SetFirstTime();
                // With no axes the timer stays off, so Timer_Tick never runs against empty arrays.
                if (NPOS  > 0) Timer.IsEnabled = true;
                           }
        }

        /// <summary>
        /// Seeds the flags through UsPositioners before the first poll, so the LEDs show the real
        /// state at once; positions are only filled in by the timer.
        /// </summary>
        private void SetFirstTime()
        {
           bool En;
           bool Ho;
            for (int x = 0; x < NPOS; x++)
            {
                MyIsoUs.UsPositioners.IsEnabled(x, out En);
                _Enable[x] = En;
                MyIsoUs.UsPositioners.IsHoming(x, out Ho);
                _Home[x] = Ho;
            }
            EnableAxis(_Enable);
            HomeAxis(_Home);
        }

        void DynamicLoadStyles()
        {
            // Replaces the PanelStyle built in the constructor with the shared UsStyles one, so
            // SetStyle looks style names up in that shared table.
            var Styles = UsStyles.Instance;
            //Load Dynamic Style
            MyPanelStyle = Styles.MyPanelStyle;
            
        }

        void Translate()
        {

        }

        void SetToolTip()
        {

        }

        /// <summary>
        /// Saves the chosen style name, then copies each named entry of MyPanelStyle[NameStyle]
        /// into the matching CmdObj Style property; the bindings made in SetAllStyleBinding then
        /// restyle the controls.
        /// </summary>
        internal void SetStyle(string NameStyle)
        {
            var Styles = UsStyles.Instance;
            // Save ActualStyle
            Styles.MyUsEnvironment.SetValue("Style", NameStyle);

            // Styles Group
            Object NewStyle = MyPanelStyle[NameStyle]["MainGridStyle"];
            MyCmdObj.UsGridStyle = (Style)NewStyle;
            NewStyle = MyPanelStyle[NameStyle]["BorderStyle"];
            MyCmdObj.UsBorderStyle = (Style)NewStyle;
            NewStyle = MyPanelStyle[NameStyle]["LabelStyle"];
            MyCmdObj.UsLabelStyle = (Style)NewStyle;
            NewStyle = MyPanelStyle[NameStyle]["LabelHomeStyle"];
            MyCmdObj.UsLabelHomeStyle = (Style)NewStyle;
            NewStyle = MyPanelStyle[NameStyle]["ButtonCommandsStyle"];
            MyCmdObj.UsButtonCommandsStyle = (Style)NewStyle;
            NewStyle = MyPanelStyle[NameStyle]["TextBoxStyle"];
            MyCmdObj.UsTextBox = (Style)NewStyle;
            NewStyle = MyPanelStyle[NameStyle]["BorderNameAxesStyle"];
            MyCmdObj.UsBorderNameAxesStyle = (Style)NewStyle;
            NewStyle = MyPanelStyle[NameStyle]["LabelNameAxesStyle"];
            MyCmdObj.UsLabelNameAxesStyle = (Style)NewStyle;
            NewStyle = MyPanelStyle[NameStyle]["LabelCommandsStyle"];
            MyCmdObj.UsLabelCommandsStyle = (Style)NewStyle;
            NewStyle = MyPanelStyle[NameStyle]["SliderStyle"];
            MyCmdObj.UsSliderStyle = (Style)NewStyle;
            NewStyle = MyPanelStyle[NameStyle]["LedOn"];
            // The LedOn and LedOff entries are Labels whose Content is an image file name under
            // UsStyles\Images in the current directory.
            Label LedOnLabel = (Label)NewStyle;
            //Images Management
            string MyImagePath1 = Environment.CurrentDirectory + "\\UsStyles\\Images\\" + LedOnLabel.Content.ToString();
            NewStyle = MyPanelStyle[NameStyle]["LedOff"];
            Label LedOffLabel = (Label)NewStyle;
            //Images Management
            string MyImagePath = Environment.CurrentDirectory + "\\UsStyles\\Images\\" + LedOffLabel.Content.ToString();
            LedOn = new Image();
            LedOff = new Image();
            try
            {
                LedOn.Source = new BitmapImage(new Uri(MyImagePath1, UriKind.Absolute));
                LedOff.Source = new BitmapImage(new Uri(MyImagePath, UriKind.Absolute));
            }
            catch (Exception ee)
            {
                // A load error is rethrown as a plain Exception whose message carries the panel
                // name and the original message.
                throw new Exception("UsAxesView Image Load Error: " + ee.Message);
            }
            // Set Value to reload Image
            MyCmdObj.SetHome = MyCmdObj.SetHome;
            MyCmdObj.SetEnable = MyCmdObj.SetEnable;
        }

        // Method that change state of buttons, position and label
        internal void EnableAxis(bool[] Status)
        {

            // CmdObj copies the array, so later writes to _Enable appear only after the next call.
            MyCmdObj.SetEnable = Status;
        }

        internal void HomeAxis(bool[] Status)
        {
            MyCmdObj.SetHome = Status;
        }

        /// <summary>
        /// Writes the first NPOS labels, so Status must hold at least NPOS entries; any NPOS
        /// outside 1 to 6 leaves every label untouched.
        /// </summary>
        internal void QuoteAxis(string[] Status)
        {

            switch (NPOS)
            {       
                case 1:
                    LabelLbl_0.Content = Status[0];
                    break;
                case 2:
                    LabelLbl_0.Content = Status[0];
                    LabelLbl_1.Content = Status[1];
                    break;
                case 3:
                    LabelLbl_0.Content = Status[0];
                    LabelLbl_1.Content = Status[1];
                    LabelLbl_2.Content = Status[2];
                    break;
                case 4:
                    LabelLbl_0.Content = Status[0];
                    LabelLbl_1.Content = Status[1];
                    LabelLbl_2.Content = Status[2];
                    LabelLbl_3.Content = Status[3];
                    break;
                case 5:
                    LabelLbl_0.Content = Status[0];
                    LabelLbl_1.Content = Status[1];
                    LabelLbl_2.Content = Status[2];
                    LabelLbl_3.Content = Status[3];
                    LabelLbl_4.Content = Status[4];
                    break;
                case 6:
                    LabelLbl_0.Content = Status[0];
                    LabelLbl_1.Content = Status[1];
                    LabelLbl_2.Content = Status[2];
                    LabelLbl_3.Content = Status[3];
                    LabelLbl_4.Content = Status[4];
                    LabelLbl_5.Content = Status[5];
                    break;

            }
            
        }

        // Local methos visible from Host Program

        public void SetAxes(int NrAxes)
        {
            // Initialize Bool Vector
            _Enable = new bool[NrAxes];
            // Every call allocates fresh flag arrays and a new CmdObj sized NrAxes, and the
            // bindings below are made against that new instance.
            _Home = new bool[NrAxes];
            MyCmdObj = new CmdObj(NrAxes, this);


            // Case n makes GridP0 through GridP(n-1) visible; zero, or any count above 6, changes
            // no grid.
            switch (NrAxes)
            {
                case 0:
                    break;
                case 1:
                    GridP0.Visibility = Visibility.Visible;
                    break;
                case 2:
                    GridP0.Visibility = Visibility.Visible;
                    GridP1.Visibility = Visibility.Visible;
                    break;
                case 3:
                    GridP0.Visibility = Visibility.Visible;
                    GridP1.Visibility = Visibility.Visible;
                    GridP2.Visibility = Visibility.Visible;
                    break;
                case 4:
                    GridP0.Visibility = Visibility.Visible;
                    GridP1.Visibility = Visibility.Visible;
                    GridP2.Visibility = Visibility.Visible;
                    GridP3.Visibility = Visibility.Visible;
                    break;
                case 5:
                    GridP0.Visibility = Visibility.Visible;
                    GridP1.Visibility = Visibility.Visible;
                    GridP2.Visibility = Visibility.Visible;
                    GridP3.Visibility = Visibility.Visible;
                    GridP4.Visibility = Visibility.Visible;
                    break;
                case 6:
                    GridP0.Visibility = Visibility.Visible;
                    GridP1.Visibility = Visibility.Visible;
                    GridP2.Visibility = Visibility.Visible;
                    GridP3.Visibility = Visibility.Visible;
                    GridP4.Visibility = Visibility.Visible;
                    GridP5.Visibility = Visibility.Visible;
                    break;
            }
            // This has to follow the CmdObj creation above, since each control's Style is bound to
            // that instance.
            SetBinding();
            SetAllStyleBinding(MyObjBind);
            // Apply Style when is all ready
            DynamicLoadStyles();
            var Styles = UsStyles.Instance;
            // Applies the style saved under "Style", falling back to UsGreen.xaml; this also loads
            // the LED images, which must exist before SetFirstTime pushes any flags.
            SetStyle(Styles.MyUsEnvironment.GetValue("Style", "UsGreen.xaml"));

        }

        /// <summary>
        /// GetAllBinding is given MyGrid and MyObjBind, and SetAllStyleBinding then reads the
        /// entries of MyObjBind.
        /// </summary>
        void SetBinding()
        {
            // All Mapped Controls
            GetAllBinding MyBindingsWork = new GetAllBinding(MyGrid, MyObjBind);
            MyBindingsWork = new GetAllBinding(MyGrid, MyObjBind);


        }


        /// <summary>
        /// For each entry, binds the control's Style to the CmdObj property named by BindingName,
        /// so setting that property in SetStyle restyles the control through PropertyChanged.
        /// </summary>
        void SetAllStyleBinding(List<AutomaticSetBinding> MyList)
        {
            for (int i = 0; i < MyList.Count; i++)
            {
                Binding MyBinding = new Binding(MyList[i].BindingName);
                //Control
                FrameworkElement MyControl = MyList[i].GetObjType as FrameworkElement;
                MyBinding.Source = MyCmdObj;
                // Setting DataContext as well lets other bindings on the control and its children
                // resolve against MyCmdObj.
                MyControl.DataContext = MyCmdObj;
                MyControl.SetBinding(FrameworkElement.StyleProperty, MyBinding);
            }
        }
    }
}

/*
 * A WPF control that starts the spindle clockwise or counter-clockwise, stops it, sets a target
 * speed and scales it with an override slider. Assigning IsoUsProcess after construction connects
 * it to the controller: it loads the speed limits from machine parameters, initialises the slider
 * and subscribes to run/stop, speed-change and parameter-refresh events. Start and stop first
 * check that the matching M macro file exists, then run M3, M4 or M5 as a G-code script. Speed and
 * slider changes go through SetSpindle, which caps the override against the maximum speed and
 * writes a scaled value. Styles come from a named resource dictionary pushed into CmdObj, whose
 * properties the collected controls are bound to.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

using UsWork;
using StyleProp;
using GalmeNex;
using System.Windows.Media.Imaging;


namespace UsExtendedSpindleManager  {
/// <summary>
/// Logica di interazione per SpindleManager.xaml
/// </summary>
        public partial class SpindleManager : UserControl  {
#region Var
        internal CmdObj MyCmdObj;

        internal PanelStyle MyPanelStyle;
        internal IsoUs MyIsoUs;        
        /// <summary>
        /// Filled by SetBinding and read by SetAllStyleBinding, so SetBinding must run first or no
        /// control gets a style binding.
        /// </summary>
        List<AutomaticSetBinding> MyObjBind = new List<AutomaticSetBinding>();
        /// <summary>
        /// Read only through SpeedMaxSpindle; it stays 0 until TestSpindleParameter succeeds.
        /// </summary>
        int _SpeedMaxSpindle;

        /// <summary>
        /// These brushes are reused on every SetStyle call; only their ImageSource is replaced.
        /// </summary>
        ImageBrush _BtnExit = new ImageBrush();
        ImageBrush _BtnStop = new ImageBrush();
        ImageBrush _BtnStartCw = new ImageBrush();
        ImageBrush _BtnStartCCw = new ImageBrush();
        ImageBrush _BtnSet = new ImageBrush();
        #endregion
#region Init
        internal int SpeedMaxSpindle {
            get {
                return _SpeedMaxSpindle;
            }

            // Any value that is not positive becomes 100, e.g. a parameter of 0 or -5 gives 100.
            set {
                _SpeedMaxSpindle = value;
                if(!(_SpeedMaxSpindle > 0))
                    _SpeedMaxSpindle=100;
            }
        }

        /// <summary>
        /// DynamicLoadStyles must run before InitStyle because SetStyle indexes MyPanelStyle.
        /// Nothing here touches the machine; that waits for IsoUsProcess.
        /// </summary>
        public SpindleManager() {
          InitializeComponent();

          MyCmdObj = new CmdObj();
          MyPanelStyle = new PanelStyle();

          // innesco il binding
          SetBinding();

          // assegno il binding di default
          SetAllStyleBinding(MyObjBind);

          // carico lo styleManager
          DynamicLoadStyles();

          // imposto gli stili iniziali
          InitStyle();

          // imposto i tooltip
          SetToolTip();

          // traduco
          Translate();

          // controllo risoluzione 
          _CheckDimension();
        }

        public IsoUs IsoUsProcess {
            get {
                return MyIsoUs;
            }

            // The value is dereferenced at once, so it must not be null. TestSpindleParameter runs
            // before GetCurrentSpeed so the speed cap is loaded, and the override limits are read
            // before SetSlider copies them into the slider's Minimum and Maximum.
            set {
                MyIsoUs = value;

                MyIsoUs.UsFrameworkComponents.Add(this);

                // si aggancia al evento di richiesta di modifica stili
                MyIsoUs.UsSetStyle += MyIsoUs_UsSetStyle;

                // Full scale of the integer written by WriteSpindleOw; SetSpindle maps the slider
                // range onto 0 to this value.
                RES_SPEED_BIT = 1024;


                // controlla che i parametri di macchina esistano
                TestSpindleParameter();
                // prendo i limiti di override dello stesso
                MyIsoUs.UsMachineParameters.GetParameterValueByName("SPEED_OW_MIN", out _Percmin);
                MyIsoUs.UsMachineParameters.GetParameterValueByName("SPEED_OW_MAX", out _Percmax);
                // prendo il valore corrente
                GetCurrentSpeed();

                // controllo che il comando override sia abilitato
                CheckOverrideEnable();

                // monitoro l'inizio di una run del programma
                MyIsoUs.RunStopChanged += new EventHandler<BoolArgs>(MyIsoUs_RunStopChanged);


                // monitoro la variazione di giri
                MyIsoUs.SpeedSpindleChanged += new EventHandler<FeedArgs>(MyIsoUs_SpeedSpindleChanged);

                // monitoro il refresh delle variabili macchina
                MyIsoUs.MachineParamatersUpdates += new EventHandler<BoolArgs>(MyIsoUs_MachineParamatersUpdates);
            }
        }

        /// <summary>
        /// _DontWrite drops the first slider ValueChanged and _FirstEvent drops the first
        /// speed-change event, so neither causes a write during start-up.
        /// </summary>
        bool _DontWrite = true;
        bool _FirstEvent = true;
        void MyIsoUs_UsSetStyle(object sender, StyleArgs e) {
            SetStyle(e.NameStyle);
        }

        /// <summary>
        /// After the first event, the new target speed is stored and SetSpindle recomputes the
        /// override and the shown speed.
        /// </summary>
        void MyIsoUs_SpeedSpindleChanged(object sender, FeedArgs e) {
            // sequenza carica macchina
            if(_FirstEvent)
                _FirstEvent = false;
            else {
                _SpeedSet = e.Value;
                SetSpindle();
            }
        }
        void MyIsoUs_RunStopChanged(object sender, BoolArgs e) {
            // controlla se il CN è in run
            CnInRun();
        }
        #region comandi

        private void BtnStartCCw_Click(object sender, RoutedEventArgs e) {
            StartCCw();
        }

        private void BtnStop_Click(object sender, RoutedEventArgs e) {
            Stop();
        }

        private void BtnStartCw_Click(object sender, RoutedEventArgs e) {
            StartCw();
        }

        /// <summary>
        /// Every change after the first writes the override, including changes made by SetSpindle
        /// itself when it caps the value, which re-enters SetSpindle once.
        /// </summary>
        private void SpindleOverride_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
            if(_DontWrite) {
                _DontWrite = false;
            } else
                SetSpindle();
        }

        int _Percmin;
        int _Percmax;



        int _SpeedSet;
        int RES_SPEED_BIT;
        #endregion

        /// <summary>
        /// Landscape with height above 768 gives 48 px buttons, 22 pt labels and a 32 px set
        /// button. A lower landscape screen gives 46 px and 20 pt, shrinks the speed box and sets
        /// the title to 20 pt, or to 12 pt with shifted RPM controls when width is 1024 or less.
        /// Example: 1366x768 gets 46 px buttons and a 20 pt title. Portrait screens below 1920 high
        /// get 42 px and 16 pt; otherwise the XAML sizes stay.
        /// </summary>
        private void _CheckDimension() {
            if(SystemParameters.PrimaryScreenWidth > SystemParameters.PrimaryScreenHeight) {
                Double _minHmargin;




                Double _minLarge;

                double _minFonts;
                if(SystemParameters.PrimaryScreenHeight > 768) {
                    BtnStartCCw.Margin = new Thickness(0,0,0,15);
                    BtnStartCw.Margin = new Thickness(0,0,0,15);
                    BtnStop.Margin = new Thickness(0,0,0,15);
                    _minHmargin = 48;
                    _minFonts = 22;
                    BtnSetSpeed.Height = 32;
                    BtnSetSpeed.Width = 32;
                } else {
                    BtnStartCCw.Margin = new Thickness(0,0,0,5);
                    BtnStartCw.Margin = new Thickness(0,0,0,5);
                    BtnStop.Margin = new Thickness(0,0,0,5);

                    _minHmargin = 46;
                    _minFonts = 20;

                    BorderSpeed.Width = 100;
                    BorderSpeed.Height = 30;
                    tbSpeed.Width = 100;
                    tbSpeed.Height = 30;

                    BtnSetSpeed.Height = 26;
                    BtnSetSpeed.Width = 26;



                    if(SystemParameters.PrimaryScreenWidth > 1024) {
                        LblTitle.FontSize = 20;
                    } else {
                        LblTitle.FontSize = 12;

                        LblRpm.Margin = new Thickness(180, 7, 0, 5);
                        BtnSetSpeed.Margin = new Thickness(280, 7, 0, 5);
                    }
                }

                BtnStartCCw.Height = _minHmargin;
                BtnStartCCw.Width = _minHmargin;
                BtnStartCw.Height = _minHmargin;
                BtnStartCw.Width = _minHmargin;
                BtnStop.Height = _minHmargin;
                BtnStop.Width = _minHmargin;

                LblStartCCw.FontSize = _minFonts;

                LblStartCw.FontSize = _minFonts;
                LblStop.FontSize = _minFonts;
            } else {
                if(SystemParameters.PrimaryScreenHeight < 1920) {
                    BtnStartCCw.Height = 42;
                    BtnStartCCw.Width = 42;
                    BtnStartCw.Height = 42;
                    BtnStartCw.Width = 42;
                    BtnStop.Height = 42;
                    BtnStop.Width = 42;

                    LblStartCCw.FontSize = 16;
                    LblStartCw.FontSize = 16;
                    LblStop.FontSize = 16;
                }
            }
        }


        void Stop() {
            if(!MacroM3M4M5Exists("5"))
                return;

            Mrun("M5\n");
        }

        void StartCCw() {
            if(!MacroM3M4M5Exists("4"))
                return;

            Mrun("M4\n");
        }

        void StartCw() {
            if(!MacroM3M4M5Exists("3"))
                return;

            Mrun("M3\n");
        }
        /// <summary>
        /// Compiler errors returned in errcomp are not shown; any failure shows the same localized
        /// message.
        /// </summary>
        void Mrun(string _Text)
        {
            IsoUs.UsErrorCompiler[] errcomp = null;

            if (!MyIsoUs.UsGcodeRun.ExecuteGcodeScript(_Text, ref errcomp))
            {
                string MsgText = Locale.Instance["@_COMMAND SPINDLE ERROR"];
                string MsgTitle = Locale.Instance["@_ERROR"];
                MessageBox.Show(MsgText, MsgTitle, MessageBoxButton.OK, MessageBoxImage.Hand); ;
            }

        }


        /// <summary>
        /// Only disables the slider; when the state is 2 the current IsEnabled is left as it is.
        /// </summary>
        void CheckOverrideEnable() {
            if(MyIsoUs.SpindleManager.SpindleOwState != 2)
                SpindleOverride.IsEnabled = false;

        }
        void CnInRun() {
            MyCmdObj.UsSpindleEnable = !MyIsoUs.UsCnCStatusWord.IsStatusRun;
        }

        void GetCurrentSpeed() {
            SetSlider();
        }

        /// <summary>
        /// An actual speed of 0 or above the cap is replaced by the cap, written back and
        /// announced. Example: cap 24000, actual 30000 gives 24000. The slider is then reset to 100
        /// percent.
        /// </summary>
        void SetSlider() {
            SpindleOverride.Minimum = _Percmin;
            SpindleOverride.Maximum = _Percmax;

            _SpeedSet = MyIsoUs.MyMaster.GetLink.MyCpu.ActSpeed;
            if(_SpeedSet==0 || _SpeedSet>SpeedMaxSpindle)
            {
                _SpeedSet = SpeedMaxSpindle;
                MyIsoUs.MyMaster.GetLink.MyCpu.ActSpeed = _SpeedSet;
                MyIsoUs.GoSpeedSpindleChanged(_SpeedSet);
            }
            LblSpeed.Content=_SpeedSet;

            SpindleOverride.Value = 100;
        }

        /// <summary>
        /// Returns the negation of IsoUsModeRun.
        /// </summary>
        bool DemoMode() {
            if(!MyIsoUs.IsoUsModeRun)
                return true;
            else
                return false;
        }

        /// <summary>
        /// The expected file is GetPathIsoUs plus \Data_M\M_&lt;n&gt;.isx, e.g. M_3.isx for
        /// clockwise start; when it is missing a message is shown and false stops the command.
        /// </summary>
        bool MacroM3M4M5Exists(string _Mnumber) {
            //Read Macromodule M3 - M4 - M5
            string _MsgText, _MsgTitle;

            String _module = "M_" + _Mnumber + ".isx";
            String Target_M =
                MyIsoUs.GetPathIsoUs + "\\Data_M\\" + _module;
            if(!System.IO.File.Exists(Target_M)) {
                _MsgText = Locale.Instance["@_MACRO SPINDLE FOUND"];
                _MsgText = _MsgText + " : " + _module;
                _MsgTitle = Locale.Instance["@_ERROR"];
                MessageBox.Show(_MsgText, _MsgTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            } else
                return true;
        }

        /// <summary>
        /// On success the value goes through SpeedMaxSpindle, so a non-positive parameter becomes
        /// 100; on failure the previous cap is kept.
        /// </summary>
        bool TestSpindleParameter() {
            int _value = 0;
            bool _res = MyIsoUs.UsMachineParameters.GetParameterValueByName("SPEEDMAXSPINDLE", out _value);
            if(!_res) {
                string _MsgText = Locale.Instance["@_SPEEDMAXSPINDLE NOT FOUND"];
                string _MsgTitle = Locale.Instance["@_ERROR"];
                MessageBox.Show(_MsgText, _MsgTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            } else {
                SpeedMaxSpindle = _value;
                return true;
            }

        }
        /// <summary>
        /// Example: actual 20000, slider 150, cap 24000 gives 30000, above the cap, so the slider
        /// becomes 24000*100/20000 = 120 (integer division truncates). With limits 50 and 150 the
        /// written value is (120-50)/100*1024 = 716.8, rounded to 717. The label shows 120 percent
        /// of _SpeedSet. If the limits are equal, conversion throws and the catch leaves the write
        /// and label undone.
        /// </summary>
        void SetSpindle() {
            double speed =  MyIsoUs.MyMaster.GetLink.MyCpu.ActSpeed*SpindleOverride.Value  / 100.0;
            if( speed > SpeedMaxSpindle)
                SpindleOverride.Value =  SpeedMaxSpindle*100/ MyIsoUs.MyMaster.GetLink.MyCpu.ActSpeed;
          
            try {
                double _rounding =(SpindleOverride.Value - _Percmin) / (_Percmax - _Percmin) * RES_SPEED_BIT;
                int _SpeedOverride = Convert.ToInt32(_rounding);
                MyIsoUs.SpindleManager.WriteSpindleOw(_SpeedOverride);

                double _disp = (SpindleOverride.Value * _SpeedSet / 100);
                LblSpeed.Content = Convert.ToInt32(_disp);
            } catch {
            }
        }
        #endregion

        /// <summary>
        /// The speed editor opens only while no program is running.
        /// </summary>
        private void BorderSpeed_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            if(MyIsoUs.UsCnCStatusWord.IsStatusRun)
                return;


            tbSpeed.Visibility = System.Windows.Visibility.Visible;
            BtnSetSpeed.Visibility = System.Windows.Visibility.Visible;
        }

        

        /// <summary>
        /// Numeric checking of each typed character is delegated to CheckIsNumeric on the current
        /// text.
        /// </summary>
        private void TbSpeed_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e) {
            TextBox tb = (TextBox)sender;
            if(tb == null)
                return;

            MyIsoUs.UsUtility.CheckIsNumeric(e, tb.Text, false, false);
        }

        /// <summary>
        /// The editor hides first. Empty text means the cap, and larger values are clamped, e.g.
        /// 30000 with cap 24000 gives 24000. If a program started meanwhile, nothing is written.
        /// </summary>
        private void BtnSetSpeed_Click(object sender, RoutedEventArgs e) {
            tbSpeed.Visibility = System.Windows.Visibility.Collapsed;
            BtnSetSpeed.Visibility = System.Windows.Visibility.Collapsed;
            if (String.IsNullOrEmpty(tbSpeed.Text))
                tbSpeed.Text = SpeedMaxSpindle.ToString();

            int val = Convert.ToInt32(tbSpeed.Text);
            if(val > SpeedMaxSpindle)
                val = SpeedMaxSpindle;

            tbSpeed.Text = "";

            if(MyIsoUs.UsCnCStatusWord.IsStatusRun)
                return;


            MyIsoUs.MyMaster.GetLink.MyCpu.ActSpeed = val;
            MyIsoUs.GoSpeedSpindleChanged(val);
        }

        /// <summary>
        /// Only a true refresh reloads the cap and limits, rechecks the override state, resets the
        /// slider and writes the override again.
        /// </summary>
        void MyIsoUs_MachineParamatersUpdates(object sender, BoolArgs e)
        {
            if (e.Value)
            {
                TestSpindleParameter();
                //// prendo i limiti di override dello stesso
                MyIsoUs.UsMachineParameters.GetParameterValueByName("SPEED_OW_MIN", out _Percmin);
                MyIsoUs.UsMachineParameters.GetParameterValueByName("SPEED_OW_MAX", out _Percmax);
                CheckOverrideEnable();
                GetCurrentSpeed();
                SetSpindle();

            }
        }

#region Style
        void DynamicLoadStyles() {
            UsStyles _styles = UsStyles.Instance;
            MyPanelStyle = _styles.MyPanelStyle;
        }

        void Translate() {
            LblTitle.Content = Locale.Instance["@_SPINDLE MANAGER"];
            LblRpm.Content = Locale.Instance["@_SPINDLE RPM"];
            LblStartCw.Content = Locale.Instance["@_START CW"];
            LblStartCCw.Content = Locale.Instance["@_START CCW"];
            LblStop.Content = Locale.Instance["@_STOP SPINDLE"];
        }

        void SetToolTip() {
            BtnStartCw.ToolTip = Locale.Instance["@_START CW_1"];
            BtnStartCCw.ToolTip = Locale.Instance["@_START CCW_1"];
            BtnStop.ToolTip = Locale.Instance["@_STOP SPINDLE_1"];
        }

        /// <summary>
        /// Uses the stored style name, or UsGreen.xaml when none is stored.
        /// </summary>
        void InitStyle() {
            SetStyle(UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", 0));
        }

        /// <summary>
        /// The chosen name is saved before use, and every listed key must exist in the dictionary.
        /// UsLabelAbsStyle is not set here. Image errors are rethrown with a prefixed message.
        /// </summary>
        internal void SetStyle(string NameStyle) {
            UsStyles.Instance.MyUsEnvironment.SetValue("Style", NameStyle, 0);
            ResourceDictionary _dict = MyPanelStyle[NameStyle];

            MyCmdObj.UsGridStyle = (Style)_dict["MainGridStyle"];
            MyGrid1.Background = Brushes.Transparent;
            MyCmdObj.UsBorderStyle = (Style)_dict["BorderStyle"];
            MyCmdObj.UsLabelStyle = (Style)_dict["LabelStyle"];
            MyCmdObj.UsButtonCommandsStyle = (Style)_dict["ButtonCommandsStyle"];
            MyCmdObj.UsTextBox = (Style)_dict["TextBoxStyle"];
            MyCmdObj.UsLabelCommandsStyle = (Style)_dict["LabelCommandsStyle"];
            MyCmdObj.UsSliderStyle = (Style)_dict["SliderStyle"];

            try {
                // carico le immagini dei pulsanti
                SetButtonImage(_dict, "ButtonStop", _BtnStop, BtnStop);
                SetButtonImage(_dict, "ButtonGenericCwRotate", _BtnStartCw, BtnStartCw);
                SetButtonImage(_dict, "ButtonGenericCCwRotate", _BtnStartCCw, BtnStartCCw);
                SetButtonImage(_dict, "ButtonGenericOk", _BtnSet, BtnSetSpeed);
            } catch(Exception ex) {
                throw new Exception("UsSpinldeManager Image Load Error: " + ex.Message);
            }
        }

        /// <summary>
        /// The dictionary entry is a Label whose Content is a file name under UsStyles\Images in
        /// the current directory.
        /// </summary>
        void SetButtonImage(ResourceDictionary _dict, string _key, ImageBrush _brush, Control _target) {
            Label _imageName = (Label)_dict[_key];
            _brush.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" + _imageName.Content.ToString(), UriKind.Absolute));
            _target.Background = _brush;
        }

        void SetBinding() {
            new GetAllBinding(MyGrid, MyObjBind);
            new GetAllBinding(MyGrid1, MyObjBind);
        }

        /// <summary>
        /// Each collected element gets CmdObj as DataContext and its Style bound to the CmdObj
        /// property named by BindingName.
        /// </summary>
        void SetAllStyleBinding(List<AutomaticSetBinding> MyList) {
            foreach(AutomaticSetBinding _item in MyList) {
                Binding _bind = new Binding(_item.BindingName);
                _bind.Source = MyCmdObj;

                FrameworkElement _element = _item.GetObjType as FrameworkElement;
                _element.DataContext = MyCmdObj;
                _element.SetBinding(FrameworkElement.StyleProperty, _bind);
            }
        }
        #endregion

    }
}

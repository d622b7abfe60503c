/*
 * A WPF user control that lets the operator jog up to nine machine axes by hand, set the axis feed
 * override and send one selected axis to a typed value. The constructor builds the style bindings,
 * loads the button images and collects the jog buttons into two arrays indexed by axis number.
 * Assigning IsoUsProcess then wires the IsoUs events, restores stored settings, enables each
 * axis's buttons from its enable and homing state and reads the travel limits. Pressing a jog
 * button moves that axis either by one increment or toward a configured limit, and releasing it
 * stops all moves. The override slider and the IsoUs override value update each other, and the
 * IsEvents flag stops each update from being sent back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.ComponentModel;

using UsWork;
using StyleProp;

namespace UsExtendedPanelJog {
    /// <summary>
    /// Interaction logic for UsExtendedJog.xaml
    /// </summary>
    public partial class UsExtendedJog : System.Windows.Controls.UserControl {
        /// <summary>
        /// Binding source for the styles: each element collected in MyObjBind binds its Style to a
        /// property of this object, so assigning a property restyles every element bound to it.
        /// </summary>
        internal CmdObj MyCmdObj;
        internal PanelStyle MyPanelStyle;
        /// <summary>
        /// Last hand wheel multiplier text, such as "x10", kept so it can be shown again when
        /// UsRegisterComponents fires; it stays empty until the first multiplier event.
        /// </summary>
        private string _TmpVal="";
        internal IsoUs MyIsoUs;
        /// <summary>
        /// Filled from MyGrid by GetAllBinding in SetBinding, then read by SetAllStyleBinding.
        /// </summary>
        private List<AutomaticSetBinding> MyObjBind=new List<AutomaticSetBinding>();

        /// <summary>
        /// Each brush is created once and reused; SetStyle only replaces its ImageSource, so all
        /// buttons sharing a brush change image together.
        /// </summary>
        private ImageBrush _BtnOWm = new ImageBrush();
        private ImageBrush _BtnOWp = new ImageBrush();
        internal ImageBrush _BtnSelP = new ImageBrush();
        private ImageBrush _BtnJogP = new ImageBrush();
        private ImageBrush _BtnJogM = new ImageBrush();
        internal ImageBrush _BtnGoMan = new ImageBrush();

        /// <summary>
        /// Travel limits in axis units, one entry per axis index 0..8, filled by _GetLimits; an
        /// entry is 0.0 when its parameter is missing or fails to read.
        /// </summary>
        private double[] _Axes_N_Limit = new double[9];
        private double[] _Axes_P_Limit = new double[9];

        /// <summary>
        /// Jog buttons indexed by the digit at the end of their names, filled by _FindObj in the
        /// constructor before any other method reads them.
        /// </summary>
        private Button[] _ButtonJogP = new Button[9];
        private Button[] _ButtonJogM = new Button[9];

        /// <summary>
        /// Set to true when the slider itself changed the override, so the echo arriving in
        /// MyIsoUs_OverrideValueChanged is not written back to the slider.
        /// </summary>
        private Boolean IsEvents=false;
        /// <summary>
        /// Axis index used by the go-to button and its label; BtnSelAxisMan_Click cycles it through
        /// the configured axes.
        /// </summary>
        private int _SelAxisMan=0;

        /// <summary>
        /// The setter does the runtime setup, so it must be assigned after construction; each
        /// assignment adds this control to UsFrameworkComponents and subscribes the handlers again.
        /// </summary>
        public UsWork.IsoUs IsoUsProcess {
            get {
                return MyIsoUs;
            }

            set {
                MyIsoUs=value;
                MyIsoUs.UsFrameworkComponents.Add(this);
                // Connecting events
                MyIsoUs.UsSetStyle+=new EventHandler<StyleArgs>(MyIsoUs_UsSetStyle);
                MyIsoUs.RunStopChanged += new EventHandler<BoolArgs>(MyIsoUs_RunStopChanged);
                MyIsoUs.AxisEnabledChanged += new EventHandler<HomingEnableArgs>(MyIsoUs_AxisEnabledChanged);
                MyIsoUs.AxisHomeChanged += new EventHandler<HomingEnableArgs>(MyIsoUs_AxisHomeChanged);
                MyIsoUs.PauseChanged += new EventHandler<PauseArgs>(MyIsoUs_PauseChanged);
                MyIsoUs.MultHandWeelChanged += new EventHandler<GenArgs>(MyIsoUs_MultHandWeelChanged);
                MyIsoUs.OverrideValueChanged += new EventHandler<OverrideArgs>(MyIsoUs_OverrideValueChanged);
                MyIsoUs.UsRegisterComponents += new EventHandler<GenArgs>(MyIsoUs_UsRegisterComponents);
                MyIsoUs.MachineParamatersUpdates += new EventHandler<BoolArgs>(MyIsoUs_MachineParamatersUpdates);

                _SetButtonDimensions();
                // Uses UsConfig.NumberOfAxes, so it can only run once MyIsoUs is set.
                _SetButtonVisibility();

                // Aggiorna la percentuale Feed e l'enable del jog estarno
                try {
                    String _Str = UsStyles.Instance.MyUsEnvironment.GetValue("Vper", "100", MyIsoUs.GetIndexCnC);
                    AxesOverride.Value = double.Parse(_Str);

                    _Str = UsStyles.Instance.MyUsEnvironment.GetValue("LastAxisJog", "0", MyIsoUs.GetIndexCnC);

                    _Str = UsStyles.Instance.MyUsEnvironment.GetValue("EnableExternalJog", "False", MyIsoUs.GetIndexCnC);
                    bool _lEnableExternal = bool.Parse(_Str);
                    MyIsoUs.UsAxesManualJog.ExternalJogActivated = _lEnableExternal;

                    _Str = UsStyles.Instance.MyUsEnvironment.GetValue("MultHandweel", "1", MyIsoUs.GetIndexCnC);
                    int _lMultiplier = int.Parse(_Str);
                    // Only 1, 10, 100 and 1000 are accepted; a stored 50, for example, falls back
                    // to 1.
                    if ((_lMultiplier != 1) && (_lMultiplier != 10) && (_lMultiplier != 100) && (_lMultiplier != 1000)) _lMultiplier = 1;
                    MyIsoUs.UsAxesManualJog.HandWheelMultiplier = _lMultiplier;

                } catch {
                    AxesOverride.Value = 100;
                    MyIsoUs.UsAxesManualJog.ExternalJogActivated = true;
                }

                // Sets the enabled state of both jog buttons for each configured axis; this reads
                // the arrays that _FindObj filled in the constructor.
                for (int i=0; i<MyIsoUs.UsConfig.NumberOfAxes; i++)
                    _DEJogButtons(i);

                _SetAxisMan();
                // Costruzione Limiti
                _GetLimits();

                MyIsoUs.AbsRelChanged += new EventHandler<BoolArgs>(MyIsoUs_AbsRelChanged);
                // The checkbox starts from the current jog mode; from then on it changes only
                // through MyIsoUs_AbsRelChanged.
                AbsIncJog.IsChecked = MyIsoUs.UsAxesManualJog.AbsoluteRelativeJog;
                SetCkBox();
            }
        }

        /// <summary>
        /// Size of one incremental jog step: the hand wheel multiplier divided by the axis
        /// resolution. For example, multiplier 10 and resolution 1000 give a step of 0.01.
        /// </summary>
        private double GetValDoubleInc {
            get {
                double _lValue = MyIsoUs.UsAxesManualJog.HandWheelMultiplier;
                _lValue /= MyIsoUs.UsAxesValue.AxesResolution;

                return _lValue;
            }
        }

        private void MyIsoUs_MachineParamatersUpdates(object sender, BoolArgs e) {
            _GetLimits();
        }


        public UsExtendedJog() {
            InitializeComponent();
            MyCmdObj = new CmdObj();
            MyPanelStyle=new PanelStyle();

            SetBinding();
            SetAllStyleBinding(MyObjBind);

            DynamicLoadStyles();
            InitStyle();
            SetToolTip();
            _FindObj();
        }

        /// <summary>
        /// Shows the stored multiplier text again, but only after a multiplier event has set it.
        /// </summary>
        void MyIsoUs_UsRegisterComponents(object sender, GenArgs e) {
            if (_TmpVal != "")
                LabelInc.Content = _TmpVal;
        }

        /// <summary>
        /// If the slider caused the change, the flag is cleared and focus moves to a jog button.
        /// Otherwise the value came from elsewhere, so the handler is detached while the slider is
        /// set; this keeps that value from being pushed back as a new override.
        /// </summary>
        void MyIsoUs_OverrideValueChanged(object sender, OverrideArgs e) {
            if (IsEvents) {
                IsEvents = false;
                // Sposta il fuoco per correttezza dell'evento
                BtnJogXP_0.Focus();

            } else {
                // Stacca l'evento per non fare il refresh degli Override
                AxesOverride.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(AxesOverride_ValueChanged);
                AxesOverride.Value = e.PercValue;
                AxesOverride.ValueChanged += new RoutedPropertyChangedEventHandler<double>(AxesOverride_ValueChanged);
            }
        }

        /// <summary>
        /// Collects the jog buttons from both axis grids into _ButtonJogP and _ButtonJogM.
        /// </summary>
        void _FindObj() {
            _FindInGrid(GridXYZ);
            _FindInGrid(GridABCUVW);
        }

        /// <summary>
        /// Checks only direct children whose type is exactly Button. A name containing "P_" or "M_"
        /// is stored at the index given by its last character, so "BtnJogYP_1" becomes
        /// _ButtonJogP[1]. If that last character is not a digit, the empty catch skips the button.
        /// </summary>
        void _FindInGrid(Grid _Grid) {

            for(int i=0; i < _Grid.Children.Count; i++) {
                Type _MyType = _Grid.Children[i].GetType();

                if(_MyType == typeof(Button)) {
                    Button _Btn = (Button)_Grid.Children[i];
                    string tmp = _Btn.Name;

                    if(tmp.Contains("P_")) {
                        string tmp1 = tmp.Substring(tmp.Length - 1, 1);
                        try {
                            int _AxisNum = int.Parse(tmp1);
                            _ButtonJogP[_AxisNum] = (Button)_Grid.Children[i];
                        } catch {
                        }
                    }
                    if(tmp.Contains("M_")) {
                        string tmp1 = tmp.Substring(tmp.Length - 1, 1);
                        try {
                            int _AxisNum = int.Parse(tmp1);
                            _ButtonJogM[_AxisNum] = (Button)_Grid.Children[i];
                        } catch {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checked shows the incremental caption; unchecked or null shows the absolute one.
        /// </summary>
        private void SetCkBox() {
            if (AbsIncJog.IsChecked == true)
                AbsIncJog.Content = StyleProp.Locale.Instance["@_INC"];
            else
                AbsIncJog.Content = StyleProp.Locale.Instance["@_ABS"];
        }

        /// <summary>
        /// For each axis it reads the integer machine parameters LIMITE_N_ and LIMITE_P_ followed
        /// by the axis name, then divides each by the resolution; for example 250000 with
        /// resolution 1000 gives 250.0. A missing parameter or an exception stores 0.0. It runs
        /// when IsoUsProcess is set and again on every MachineParamatersUpdates event.
        /// </summary>
        private void _GetLimits() {
            string _Var_N = "LIMITE_N_";
            string _Var_P = "LIMITE_P_";
            string _Var;

            Double _RisRes = MyIsoUs.UsAxesValue.AxesResolution;

            for(int i = 0; i < MyIsoUs.UsConfig.NumberOfAxes; i++) {
                _Var = _Var_N + MyIsoUs.UsConfig.AxesName[i];
                int _Value = 0;
                try {
                    bool _Check = MyIsoUs.UsMachineParameters.GetParameterValueByName(_Var, out _Value);
                    if(_Check == false) {
                        _Axes_N_Limit[i] = 0.0;
                    } else {
                        _Axes_N_Limit[i] = _Value;
                        _Axes_N_Limit[i] /= _RisRes;
                    }
                } catch {
                    _Axes_N_Limit[i] = 0.0;
                }

                _Var = _Var_P + MyIsoUs.UsConfig.AxesName[i];
                _Value = 0;
                try {
                    bool _Check = MyIsoUs.UsMachineParameters.GetParameterValueByName(_Var, out _Value);
                    if(_Check == false) {
                        _Axes_P_Limit[i] = 0.0;
                    } else {
                        _Axes_P_Limit[i] = _Value;
                        _Axes_P_Limit[i] /= _RisRes;
                    }
                } catch {
                    _Axes_P_Limit[i] = 0.0;
                }
            }
        }

        /// <summary>
        /// When AbsoluteRelativeJog is true (shown as the incremental caption), each press moves
        /// one step. Otherwise the target is the positive limit, so the axis keeps moving until the
        /// mouse up calls StopAllMove.
        /// </summary>
        private void BtnJogP_PreviewMouseDown(object sender, MouseButtonEventArgs e) {
            int _Index = _GetJogIndex(sender);

            if(MyIsoUs.UsAxesManualJog.AbsoluteRelativeJog)
                MyIsoUs.UsAxesManualJog.MoveAxisToTarget(GetValDoubleInc, _Index);
            else
                MyIsoUs.UsAxesManualJog.MoveAxisToTarget(_Axes_P_Limit[_Index], _Index);
        }

        /// <summary>
        /// Releasing either jog button stops every move, not only the axis that was pressed.
        /// </summary>
        private void BtnJogP_PreviewMouseUp(object sender, MouseButtonEventArgs e) {
            MyIsoUs.UsAxesManualJog.StopAllMove();
        }

        /// <summary>
        /// Mirror of the plus button: the step is negated, while the negative limit is passed as it
        /// is stored.
        /// </summary>
        private void BtnJogM_PreviewMouseDown(object sender, MouseButtonEventArgs e) {
            int _Index = _GetJogIndex(sender);

            if(MyIsoUs.UsAxesManualJog.AbsoluteRelativeJog)
                MyIsoUs.UsAxesManualJog.MoveAxisToTarget(-GetValDoubleInc, _Index);
            else
                MyIsoUs.UsAxesManualJog.MoveAxisToTarget(_Axes_N_Limit[_Index], _Index);
        }

        private void BtnJogM_PreviewMouseUp(object sender, MouseButtonEventArgs e) {
            MyIsoUs.UsAxesManualJog.StopAllMove();
        }

        /// <summary>
        /// Takes the text between the first and second underscore, so "BtnJogZM_2" gives 2; any
        /// parse failure returns -1.
        /// </summary>
        private int _GetJogIndex(object _Sender) {
            Button _TmpBtn=(Button)_Sender;
            string[] _TmpName = _TmpBtn.Name.Split('_');

            try {
                int _AxisIndex = int.Parse(_TmpName[1]);

                return _AxisIndex;

            } catch {
                return -1;
            }
        }

        /// <summary>
        /// Raises the override by the slider's LargeChange, capped at 100.
        /// </summary>
        private void BtnOWp_Click(object sender, RoutedEventArgs e) {
            Double _V=AxesOverride.Value + AxesOverride.LargeChange;
            if (_V>100) _V=100;
            AxesOverride.Value = _V;
        }

        /// <summary>
        /// Lowers the override by LargeChange, with a floor of 0.
        /// </summary>
        private void BtnOWm_Click(object sender, RoutedEventArgs e) {
            Double _V = AxesOverride.Value - AxesOverride.LargeChange;
            if (_V<0) _V = 0;
            AxesOverride.Value = _V;
        }

        /// <summary>
        /// A star width of 0 hides a column, so expanding shows columns 3 to 5 and hides columns 0
        /// to 2; collapsing reverses this.
        /// </summary>
        private void MyExp_Expanded(object sender, RoutedEventArgs e) {
            GridABCUVW.ColumnDefinitions[0].Width = new GridLength(0, System.Windows.GridUnitType.Star);
            GridABCUVW.ColumnDefinitions[1].Width = new GridLength(0, System.Windows.GridUnitType.Star);
            GridABCUVW.ColumnDefinitions[2].Width = new GridLength(0, System.Windows.GridUnitType.Star);
            GridABCUVW.ColumnDefinitions[3].Width = new GridLength(1, System.Windows.GridUnitType.Star);
            GridABCUVW.ColumnDefinitions[4].Width = new GridLength(1, System.Windows.GridUnitType.Star);
            GridABCUVW.ColumnDefinitions[5].Width = new GridLength(1, System.Windows.GridUnitType.Star);
        }

        private void MyExp_Collapsed(object sender, RoutedEventArgs e) {
            GridABCUVW.ColumnDefinitions[0].Width = new GridLength(1, System.Windows.GridUnitType.Star);
            GridABCUVW.ColumnDefinitions[1].Width = new GridLength(1, System.Windows.GridUnitType.Star);
            GridABCUVW.ColumnDefinitions[2].Width = new GridLength(1, System.Windows.GridUnitType.Star);
            GridABCUVW.ColumnDefinitions[3].Width = new GridLength(0, System.Windows.GridUnitType.Star);
            GridABCUVW.ColumnDefinitions[4].Width = new GridLength(0, System.Windows.GridUnitType.Star);
            GridABCUVW.ColumnDefinitions[5].Width = new GridLength(0, System.Windows.GridUnitType.Star);
        }

        /////////////////////////////////////
        // Style Builder
        private void SetToolTip() {
            BtnOWm.ToolTip = StyleProp.Locale.Instance["@_TOOL TIP OW M"];
            BtnOWp.ToolTip = StyleProp.Locale.Instance["@_TOOL TIP OW P"];
        }

        /// <summary>
        /// Only the constructor's side effect is used: GetAllBinding fills MyObjBind from MyGrid,
        /// and the object itself is discarded.
        /// </summary>
        private void SetBinding() {
            GetAllBinding _tmp = new GetAllBinding(MyGrid, MyObjBind);
        }

        /// <summary>
        /// For each collected entry, binds the element's Style to the MyCmdObj property named by
        /// BindingName, so SetStyle only has to assign MyCmdObj properties.
        /// </summary>
        private void SetAllStyleBinding(List<AutomaticSetBinding> MyList) {
            int _Count=0;
            Binding _lBind;
            for (; _Count < MyList.Count; _Count++) {
                _lBind = new Binding(MyList[_Count].BindingName);
                _lBind.Source = MyCmdObj;
                FrameworkElement _Obj = MyList[_Count].GetObjType as FrameworkElement;
                // Setta lo stile
                _Obj.DataContext = MyCmdObj;
                _Obj.SetBinding(FrameworkElement.StyleProperty, _lBind);
            }
        }

        /// <summary>
        /// Saves the style name under "Style" at index 0, while the other settings use GetIndexCnC.
        /// It then copies each named resource into MyCmdObj, and the bound elements update. The
        /// expander template is assigned directly because it is not bound.
        /// </summary>
        private void SetStyle(string NameStyle) {
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this)) {
                return;
            }

            UsStyles.Instance.MyUsEnvironment.SetValue("Style", NameStyle, 0);

            Object _tmp;
            _tmp = MyPanelStyle[NameStyle]["MainGridStyle"];
            MyCmdObj.UsGridStyle = (Style)_tmp;

            _tmp = MyPanelStyle[NameStyle]["LabelCommandsStyle"];
            MyCmdObj.UsLabelCommandsStyle = (Style)_tmp;

            _tmp = MyPanelStyle[NameStyle]["StretchyExpanderTemp"];
            MyExp.Template = (ControlTemplate)_tmp;

            _tmp = MyPanelStyle[NameStyle]["LabelMonitorStyle"];
            MyCmdObj.UsLabelStyle = (Style)_tmp;

            _tmp = MyPanelStyle[NameStyle]["BorderMonitorStyle"];
            MyCmdObj.UsBorderStyle = (Style)_tmp;

            _tmp = MyPanelStyle[NameStyle]["ButtonCommandsStyle"];
            MyCmdObj.UsButtonCommandsStyle = (Style)_tmp;

            _tmp = MyPanelStyle[NameStyle]["BorderStyle"];
            MyCmdObj.UsBorderStyle1 = (Style)_tmp;

            _tmp = MyPanelStyle[NameStyle]["LabelStyle"];
            MyCmdObj.UsLabelStyle1 = (Style)_tmp;

            _tmp = MyPanelStyle[NameStyle]["SliderStyle"];
            MyCmdObj.UsSliderStyle = (Style)_tmp;

            _tmp = MyPanelStyle[NameStyle]["BorderSelector"];
            MyCmdObj.UsBorderSelector = (Style)_tmp;

            _tmp = MyPanelStyle[NameStyle]["BorderInc"];
            MyCmdObj.UsBorderInc = (Style)_tmp;

            _tmp = MyPanelStyle[NameStyle]["LabelInc"];
            MyCmdObj.UsLabelInc = (Style)_tmp;

            _tmp = MyPanelStyle[NameStyle]["CheckBoxStyle"];
            MyCmdObj.UsCheckBox = (Style)_tmp;

            _tmp = MyPanelStyle[NameStyle]["TextBoxStyle"];
            MyCmdObj.UsTextBox = (Style)_tmp;

            // The image folder depends on the process's current working directory at runtime.
            string _Dir = Environment.CurrentDirectory + "\\UsStyles\\Images\\";

            //Files occorrenti
            try {
                _tmp = MyPanelStyle[NameStyle]["ButtonJogP"];
                Label _Lbl = (Label)_tmp;
                _BtnJogP.ImageSource = new BitmapImage(new Uri(_Dir + _Lbl.Content.ToString(), UriKind.Absolute));
                BtnJogXP_0.Background = _BtnJogP;
                BtnJogYP_1.Background = _BtnJogP;
                BtnJogZP_2.Background = _BtnJogP;
                BtnJogAP_3.Background = _BtnJogP;
                BtnJogBP_4.Background = _BtnJogP;
                BtnJogCP_5.Background = _BtnJogP;
                BtnJogUP_6.Background = _BtnJogP;
                BtnJogVP_7.Background = _BtnJogP;
                BtnJogWP_8.Background = _BtnJogP;

                _tmp = MyPanelStyle[NameStyle]["ButtonJogM"];
                _Lbl = (Label)_tmp;
                _BtnJogM.ImageSource = new BitmapImage(new Uri(_Dir + _Lbl.Content.ToString(), UriKind.Absolute));
                BtnJogXM_0.Background = _BtnJogM;
                BtnJogYM_1.Background = _BtnJogM;
                BtnJogZM_2.Background = _BtnJogM;
                BtnJogAM_3.Background = _BtnJogM;
                BtnJogBM_4.Background = _BtnJogM;
                BtnJogCM_5.Background = _BtnJogM;
                BtnJogUM_6.Background = _BtnJogM;
                BtnJogVM_7.Background = _BtnJogM;
                BtnJogWM_8.Background = _BtnJogM;

                _tmp = MyPanelStyle[NameStyle]["ButtonGoMan"];
                _Lbl = (Label)_tmp;
                _BtnGoMan.ImageSource = new BitmapImage(new Uri(_Dir + _Lbl.Content.ToString(), UriKind.Absolute));

                _tmp = MyPanelStyle[NameStyle]["ButtonFeedInc"];
                _Lbl = (Label)_tmp;
                _BtnOWp.ImageSource = new BitmapImage(new Uri(_Dir + _Lbl.Content.ToString(), UriKind.Absolute));
                BtnOWp.Background = _BtnOWp;

                _tmp = MyPanelStyle[NameStyle]["ButtonFeedDec"];
                _Lbl = (Label)_tmp;
                _BtnOWm.ImageSource = new BitmapImage(new Uri(_Dir + _Lbl.Content.ToString(), UriKind.Absolute));
                BtnOWm.Background = _BtnOWm;

                // The go-to brush was loaded above; it is assigned here to the button.
                BtnGoMan.Background = _BtnGoMan;

                _tmp = MyPanelStyle[NameStyle]["ButtonSelP"];
                _Lbl = (Label)_tmp;
                _BtnSelP.ImageSource = new BitmapImage(new Uri(_Dir + _Lbl.Content.ToString(), UriKind.Absolute));
                BtnSelInc.Background = _BtnSelP;
                BtnSelAxisMan.Background = _BtnSelP;
            } catch(Exception e) {
                throw new Exception("UsExtendPanelJog Image Load Error: " + e.Message);
            }
        }

        /// <summary>
        /// In the designer it does nothing; at runtime it localizes the feed label and applies the
        /// saved style, with UsGreen.xaml as the default.
        /// </summary>
        private void InitStyle() {
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this)) {
                return;
            }
            
            LabelFeed.Content = StyleProp.Locale.Instance["@_FEED OVERRIDE"];
            SetStyle(UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", 0));
        }


        /////////////////////
        // PRIVATE
        private void DynamicLoadStyles() {
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this) == false) {
                UsStyles _tmp = UsStyles.Instance;
                MyPanelStyle = _tmp.MyPanelStyle;
            } else {
                //Applica la Griglia
                MyCmdObj.UsGridStyle = (Style)FindResource("MainGrid");
                MyCmdObj.UsSliderStyle = (Style)FindResource("UsSliderStyle");

                MyCmdObj.UsBorderSelector = (Style)FindResource("BorderSel");
                MyCmdObj.UsBorderSelector1 = (Style)FindResource("BorderSel1");
                MyCmdObj.UsLabelCommandsStyle = (Style)FindResource("LabelCommands");
            }
        }

        /// <summary>
        /// Buttons stay enabled unless the pause has just been cleared while the status word
        /// reports running. So true enables them, false while running disables them, and false
        /// while not running enables them.
        /// </summary>
        void MyIsoUs_PauseChanged(object sender, PauseArgs e) {
            bool _lValue = true;
            if (e.Value == false) {
                if (MyIsoUs.UsCnCStatusWord.IsStatusRun == true) {
                    _lValue = false;
                }
            }
            _EnableDisable(_lValue);
        }

        void MyIsoUs_AbsRelChanged(object sender, BoolArgs e) {
            AbsIncJog.IsChecked = e.Value;
            SetCkBox();
        }

        /// <summary>
        /// A homing change only affects that axis's jog buttons.
        /// </summary>
        void MyIsoUs_AxisHomeChanged(object sender, HomingEnableArgs e) {
            _DEJogButtons(e.AxisIndex);
        }

        /// <summary>
        /// An enable change can also affect the go-to button, so the selected axis is refreshed
        /// too.
        /// </summary>
        void MyIsoUs_AxisEnabledChanged(object sender, HomingEnableArgs e) {
            _DEJogButtons(e.AxisIndex);
            _SetAxisMan();
        }

        /// <summary>
        /// Running disables jogging and stopping enables it, but only for axes that are ready.
        /// </summary>
        void MyIsoUs_RunStopChanged(object sender, BoolArgs e) {
            _EnableDisable(!e.Value);
        }

        void MyIsoUs_UsSetStyle(object sender, StyleArgs e) {
            SetStyle(e.NameStyle);
        }

        /// <summary>
        /// A value of 0 is shown as "x1"; any other value is shown with an "x" in front, so 100
        /// gives "x100".
        /// </summary>
        void MyIsoUs_MultHandWeelChanged(object sender, GenArgs e) {
            string _stmp;
            if (e.Value == 0)
                _stmp = "x1"; 
            else
                _stmp = "x" + e.Value.ToString();

            _TmpVal = _stmp;
            LabelInc.Content = _stmp;
        }

        /// <summary>
        /// An axis is ready only if its index is below the axis count and it is both enabled and
        /// homed. The count is checked first, so the status arrays are never read for an axis
        /// outside the configuration.
        /// </summary>
        private bool _AxisReady(int _Index) {
            if (_Index >= MyIsoUs.UsConfig.NumberOfAxes) return false;
            if (MyIsoUs.UsCnCStatusWord.IsStatusEnableAxes[_Index] == false) return false;
            if (MyIsoUs.UsCnCStatusWord.IsStatusHomingAxes[_Index] == false) return false;

            return true;
        }

        /// <summary>
        /// Sets both jog buttons of one axis from its readiness alone, without using the run state.
        /// </summary>
        private void _DEJogButtons(int _Index) {
            bool _Value = _AxisReady(_Index);
            _ButtonJogM[_Index].IsEnabled = _Value;
            _ButtonJogP[_Index].IsEnabled = _Value;
        }

        /// <summary>
        /// _Value applies only to axes that are ready; axes that are not ready are disabled in any
        /// case. The multiplier and go-to buttons follow the readiness of the selected axis.
        /// </summary>
        private void _EnableDisable(bool _Value) {
            for (int i = 0; i < MyIsoUs.UsConfig.NumberOfAxes; i++) {
                if (_AxisReady(i) == true) {
                    _ButtonJogM[i].IsEnabled = _Value;
                    _ButtonJogP[i].IsEnabled = _Value;
                } else {
                    _ButtonJogM[i].IsEnabled = false;
                    _ButtonJogP[i].IsEnabled = false;
                }
            }

            if (_AxisReady(_SelAxisMan) == true) {
                BtnSelInc.IsEnabled = _Value;
                BtnGoMan.IsEnabled = _Value;
            } else {
                BtnSelInc.IsEnabled = false;
                BtnGoMan.IsEnabled = false;
            }
        }

        // Detects PC Screen Dimension
        private void _SetButtonDimensions() {
            // Screens narrower than 1080 pixels get 54-unit buttons; wider ones get 64-unit
            // buttons and a larger font in the go-to box.
            if(System.Windows.SystemParameters.PrimaryScreenWidth < 1080)
                MyCmdObj.ButtonDimension = 54;
            else {
                MyCmdObj.ButtonDimension = 64;
                GoManValue.FontSize = 28;
            }
        }

        /// <summary>
        /// The expander is always hidden. Seven entries are available for the axes after the first
        /// two: with 5 axes, _Num is 3, so entries 0 to 2 are visible and 3 to 6 stay hidden. With
        /// exactly 2 axes it returns early, and ButtonVisibility keeps its earlier value.
        /// </summary>
        private void _SetButtonVisibility() {
            MyExp.Visibility = System.Windows.Visibility.Hidden;

            int _Num;
            System.Windows.Visibility[] _visibility = new System.Windows.Visibility[7];

            for(int i = 0; i < _visibility.Length; i++)
                _visibility[i] = System.Windows.Visibility.Hidden;

            if(MyIsoUs.UsConfig.NumberOfAxes == 2)
                return;

            _Num = MyIsoUs.UsConfig.NumberOfAxes - 2;
            for(int i = 0; i < _Num; i++)
                _visibility[i] = System.Windows.Visibility.Visible;

            MyCmdObj.ButtonVisibility = _visibility;
        }

        /// <summary>
        /// The null check covers slider changes made before IsoUsProcess is assigned.
        /// Convert.ToInt32 rounds halves to the even number, so 50.5 gives 50 and 51.5 gives 52.
        /// </summary>
        private void SetAxesOverride() {
            if (MyIsoUs!=null) {
                int _lperc = Convert.ToInt32(AxesOverride.Value);
                MyIsoUs.UsOverrideFeed.OverrideFeedAxes = _lperc;
            }
        }

        private void AxesOverride_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
            // The flag is set before the push so the echoed override event is recognized as coming
            // from here.
            IsEvents = true;
            SetAxesOverride();
        }

        private void AbsIncJog_PreviewMouseDown(object sender, MouseButtonEventArgs e) {
            // Marking the event handled keeps the checkbox from toggling itself; only the mode in
            // IsoUs is flipped here.
            e.Handled = true;
            MyIsoUs.UsAxesManualJog.AbsoluteRelativeJog = !MyIsoUs.UsAxesManualJog.AbsoluteRelativeJog;
        }

        /// <summary>
        /// Cycles the multiplier 1 → 10 → 100 → 1000 → 1, and a current value of 0 is treated as 1,
        /// giving 10. The label changes only through MyIsoUs_MultHandWeelChanged.
        /// </summary>
        private void BtnSelInc_Click(object sender, RoutedEventArgs e) {
            int _Value =  MyIsoUs.UsAxesManualJog.HandWheelMultiplier;
            if (_Value == 0) _Value = 1;
            _Value = _Value * 10;

            if (_Value > 1000) _Value = 1;

            MyIsoUs.UsAxesManualJog.HandWheelMultiplier = _Value;
        }

        private void _SetAxisMan() {
            // Shows the selected axis name and enables the go-to button only when that axis is
            // ready.
            LabelAxisMan.Content = MyIsoUs.UsConfig.AxesName[_SelAxisMan];
            BtnGoMan.IsEnabled = _AxisReady(_SelAxisMan);
        }

        private void BtnSelAxisMan_Click(object sender, RoutedEventArgs e) {
            // Steps to the next axis and wraps to 0 after the last configured one.
            _SelAxisMan++;
            if (_SelAxisMan >= MyIsoUs.UsConfig.NumberOfAxes) _SelAxisMan = 0;

            _SetAxisMan();
        }

        private void BtnGoMan_Click(object sender, RoutedEventArgs e) {
            // Empty or unparseable text is ignored. Parsing uses IsoUs's NewProvider and accepts
            // thousands separators and exponents, and the value is passed as the target for the
            // selected axis.
            if (GoManValue.Text == "") return;

            double _v;
            if (!double.TryParse(GoManValue.Text, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, MyIsoUs.NewProvider, out _v)) return;

            MyIsoUs.UsAxesManualJog.MoveAxisToTarget(_v, _SelAxisMan);
        }

        private void GoManValue_PreviewTextInput(object sender, TextCompositionEventArgs e) {
            // Input filtering is handed to CheckIsNumeric together with the text already in the
            // box.
            MyIsoUs.UsUtility.CheckIsNumeric(e, GoManValue.Text, true, true);
        }
    }
}

/*
 * Drives a WPF command bar that starts, pauses, stops and steps a G-code program and launches
 * preview, real-time simulation and time calculation through an IsoUs object. Setting IsoUsProcess
 * registers the bar, subscribes its handlers to run, pause, step, external-request and axes-ready
 * events, and disables the buttons until those events enable them. Start clicks and external run
 * requests both go through RunProgram, which checks its conditions, may recompile, reloads a block
 * file and then picks one of four execute calls. _RequestStart and _RequestPause drop repeated
 * clicks until a run or pause event arrives or TimerReset clears them after three seconds.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.IO;
using System.Threading;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using UsWork;
using StyleProp;
using UsGcodeEditor;
using CmdObj = UsExtendedPanelJog.CmdObj;

namespace UsCommands
{
    /// <summary>
    /// Interaction logic for UsCommandsBar.xaml
    /// </summary>
    /// 

	public partial class UsCommandsBar : UserControl
	{
		
        #region "Var"  
        /// <summary>
        /// Binding source for the panel's styles: SetAllStyleBinding binds each collected element's
        /// Style to it, so SetStyle restyles the bar just by setting its properties.
        /// </summary>
        CmdObj MyCmdObj;
        PanelStyle MyPanelStyle;
        /// <summary>
        /// Filled by SetBinding from MyGrid and GridExp; the constructor fills it before
        /// SetAllStyleBinding reads it.
        /// </summary>
        List<AutomaticSetBinding> MyObjBind = new List<AutomaticSetBinding>();
        /// <summary>
        /// Stays null until IsoUsProcess is assigned; most handlers and RefreshButtons dereference
        /// it without a check.
        /// </summary>
        IsoUs MyIsoUs;
        UsEditor MyUsEditor;
        /// <summary>
        /// When true, each start from stop, preview, real simulation and time calculation asks the
        /// editor to compile first.
        /// </summary>
        public bool CompileBeforStartForEver { get; set; }
        /// <summary>
        /// Like CompileBeforStartForEver but consumed: the first method that checks it resets it to
        /// false, even when no compile follows.
        /// </summary>
        public bool CompileBeforStartOneTime { get; set; }

        /// <summary>
        /// SetStyle replaces these brushes' ImageSource; the two mode brushes are swapped onto
        /// BtnStep by RefreshButtons.
        /// </summary>
        ImageBrush _BtnStart = new ImageBrush();
        ImageBrush _BtnPause = new ImageBrush();
        ImageBrush _BtnStop = new ImageBrush();
        ImageBrush _BtnPreview = new ImageBrush();
        ImageBrush _BtnRealSimulation = new ImageBrush();
        ImageBrush _BtnModeStep = new ImageBrush();
        ImageBrush _BtnModeRun = new ImageBrush();
        ImageBrush _BtnModeCalcTime = new ImageBrush();
        /// <summary>
        /// Mirrors the last StepModeChanged value and picks BtnStep's image and animation.
        /// </summary>
        bool m_StatusStep = false;
        /// <summary>
        /// Empty placeholders until SetStyle replaces them with the style's "ButtonActivated"
        /// storyboard and its clones.
        /// </summary>
        Storyboard ButtonStartActivated = new Storyboard();
        Storyboard ButtonPauseActivated = new Storyboard();
        Storyboard ButtonStepActivated = new Storyboard();
        /// <summary>
        /// When true, RunProgram skips the editor compile and ReloadBlock compiles
        /// SetFileNameToRunTotalPath.
        /// </summary>
        bool m_ModeBlock = false;
        /// <summary>
        /// Set when ForceButtonStartState asks to enable Start while axes are not ready;
        /// MyIsoUs_AllAxesReadyChanged then enables Start.
        /// </summary>
        bool _RequestForEnable = false;

        #endregion

        #region "Events"

        /// <summary>
        /// Calling GetType on a null value throws. A Thread value is also kept as CompileThread so
        /// RunProgram can wait for it; other types are only stored.
        /// </summary>
        public object UsTag { //set compile thread
            get { return _UsTag; }
            set
            {
                _UsTag = value;
                Type obj = _UsTag.GetType();
                if (obj == typeof(Thread)) CompileThread = (Thread)_UsTag;
            }
        }
        public int TotalLines { get; set; }
        /// <summary>
        /// The setter order matters: InitButtonsState calls RefreshButtons, which reads MyIsoUs, so
        /// the field is set first.
        /// </summary>
        public IsoUs IsoUsProcess {
            get { return MyIsoUs; }
            set
            {
                MyIsoUs = value;
                MyIsoUs.UsFrameworkComponents.Add(this);
                //events
                InitIsoUs();
                InitButtonsState();
                MyIsoUs.UsSetStyle += new EventHandler<StyleArgs>(MyIsoUs_UsSetStyle);
                MyIsoUs.UsRegisterComponents += new EventHandler<GenArgs>(MyIsoUs_UsRegisterComponents);

            }
        }
        /// <summary>
        /// Applies a style chosen elsewhere; SetStyle also saves its name as the current style.
        /// </summary>
        void MyIsoUs_UsSetStyle(object sender, StyleArgs e)
        {
            SetStyle(e.NameStyle);
        }
        /// <summary>
        /// The getter reports Start only. The setter does nothing while running; enabling Start is
        /// deferred until all axes are ready, while Preview, CalcTime and RealSimulation follow the
        /// value at once.
        /// </summary>
        public bool ForceButtonStartState {
            get {
                return BtnStart.IsEnabled;
            }
            set
            {
                // Cleared first so a later false, or a call made during a run, drops any deferred
                // enable.
                _RequestForEnable = false;
                if (MyIsoUs.UsCnCStatusWord.IsStatusRun) return;
                if (value) 
                {
                    if (MyIsoUs.UsAxesHomingEnable.AllAxesReady) BtnStart.IsEnabled = value; else _RequestForEnable = true;
                }
                else BtnStart.IsEnabled = value;
                BtnPreview.IsEnabled = value;
                BtnCalcTime.IsEnabled = value;
                BtnRealSimulation.IsEnabled = value;
                RefreshButtons();
            }
        }
        #endregion
        /// <summary>
        /// Order matters: elements are collected, bound to MyCmdObj, the PanelStyle source is
        /// chosen, then the saved style is applied; TimerReset is configured but not started.
        /// </summary>
        public UsCommandsBar()
        {
            InitializeComponent();
            MyCmdObj = new CmdObj();
            MyPanelStyle = new PanelStyle();
            SetBinding();
            SetAllStyleBinding(MyObjBind);
            DynamicLoadStyles();
            InitStyle();
            CompileBeforStartForEver = false;
            CompileBeforStartOneTime = false;
            // 3000 ms, the window after a Start or Pause click in which repeats are dropped.
            TimerReset.Interval = new TimeSpan(0, 0, 0, 0, 3000);
            TimerReset.Tick += new EventHandler(TimerReset_Tick);
        }
        /// <summary>
        /// The slider value is truncated to int, so 2.7 sets speed 2.
        /// </summary>
        private void SpeedSimulation_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (MyIsoUs != null)
                MyIsoUs.MyMaster.GetLink.MyCpu.MyUsTimeCalc.SpeedRealSimulation = (int)(SpeedSimulation.Value);
        }
        /// <summary>
        /// In real-simulation mode row 0 collapses and row 1 takes all space; otherwise the
        /// reverse.
        /// </summary>
        private void MyExp_Expanded(object sender, RoutedEventArgs e)
        {
            if (MyIsoUs.MyMaster.GetLink.MyCpu.MyCpuCore.ModeRealSimulation)
            {
                GridExp.RowDefinitions[0].Height = new GridLength(0);
                GridExp.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star);
            }
            else
            {
                GridExp.RowDefinitions[1].Height = new GridLength(0);
                GridExp.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);
            }
        }
        /// <summary>
        /// One-shot: it disables itself and clears both request flags so a click whose run or pause
        /// event never came does not block later clicks.
        /// </summary>
        private void TimerReset_Tick(object sender, EventArgs e)
        {
            _RequestStart = false;
            _RequestPause = false;
            TimerReset.IsEnabled = false;
        }
        /// <summary>
        /// Sizes are set once at load from the grid width: at width 340 the main labels get 16
        /// (over 320) and the small ones 10 (not over 350).
        /// </summary>
        private void MyCommands_Loaded(object sender, RoutedEventArgs e)
        {
            double Size = 14;
            if (MyGrid.ActualWidth > 320) Size = 16;
            LabelStop.FontSize = Size;
            LabelPause.FontSize = Size;
            LabelStart.FontSize = Size;
            Size = 10;
            if (MyGrid.ActualWidth > 350) Size = 12;
            LabelPreview.FontSize = Size;
            LabelStep.FontSize = Size;
            LabelCalcTime.FontSize = Size;
            LabelRealSimulation.FontSize = Size;

        }
        /// <summary>
        /// Acts only on a true value with a pending deferred enable from ForceButtonStartState.
        /// </summary>
        private void MyIsoUs_AllAxesReadyChanged(object sender, BoolArgs e)
        {
            if (e.Value)
            {
                if (_RequestForEnable)
                {
                    BtnStart.IsEnabled = true;
                    _RequestForEnable = false;
                    RefreshButtons();
                }
            }
        }
        /// <summary>
        /// Any true value stops the program, whatever the button states.
        /// </summary>
        private void MyIsoUs_ExtStopRequestChanged(object sender, BoolArgs e)
        {
            if (e.Value)
            {
                MyIsoUs.GoNotifyChanged(IsoUs.UsNotifyType.Warning, "@_EXTERNAL STOP REQUEST", null);
                MyIsoUs.UsGcodeRun.StopGcode();
            }
        }
        /// <summary>
        /// Ignored when Start is disabled or a Start click is pending. Start is disabled before
        /// running and re-enabled only if RunProgram refuses; after success RunStopChanged decides.
        /// </summary>
        private void MyIsoUs_ExtRunRequestChanged(object sender, BoolArgs e) {
            if (!BtnStart.IsEnabled) return;
            if (e.Value && !_RequestStart)
            {
                BtnStart.IsEnabled = false;
                MyIsoUs.GoNotifyChanged(IsoUs.UsNotifyType.Warning, "@_EXTERNAL RUN REQUEST", null);
                if (!RunProgram()) BtnStart.IsEnabled = true;
            }
        }
        /// <summary>
        /// Logs the change, records the flag and refreshes BtnStep's image and animation.
        /// </summary>
        private void MyIsoUs_StepModeChanged(object sender, BoolArgs e) {
            if (e.Value) MyIsoUs.GoNotifyChanged(IsoUs.UsNotifyType.Warning, "@_STEP MODE ACTIVATED", null);
            else MyIsoUs.GoNotifyChanged(IsoUs.UsNotifyType.Warning, "@_STEP MODE DISACTIVATED", null);
            m_StatusStep = e.Value;
            RefreshButtons();
        }
        /// <summary>
        /// Ignored when Pause is disabled or a Pause click is pending; Pause stays disabled until
        /// PauseChanged or RunStopChanged sets it again.
        /// </summary>
        private void MyIsoUs_ExtPauseRequestChanged(object sender, BoolArgs e) {
            if (!BtnPause.IsEnabled) return;
            if (e.Value && !_RequestPause)
            {
                BtnPause.IsEnabled = false;
                MyIsoUs.GoNotifyChanged(IsoUs.UsNotifyType.Warning, "@_EXTERNAL PAUSE REQUEST", null);
                MyIsoUs.UsGcodeRun.PauseGcode();
            }
        }
        /// <summary>
        /// Clears _RequestPause in every case but changes buttons only while running: pause on
        /// enables Start to resume and disables Pause, pause off does the opposite; the pause code
        /// is mapped to a description for the log.
        /// </summary>
        private void MyIsoUs_PauseChanged(object sender, PauseArgs e)
        {
            _RequestPause = false;
            if (!MyIsoUs.UsCnCStatusWord.IsStatusRun) return;
            if (e.Value)
            {
                string MyPauseDescr = MyIsoUs.UsConfig.GetDescrPauseByCode(e.CodePause);
                MyIsoUs.GoNotifyChanged(IsoUs.UsNotifyType.Warning, "@_PAUSE ACTIVATED", MyPauseDescr);
                BtnPause.IsEnabled = false;
                BtnStart.IsEnabled = true;
            }
            else 
            {
                BtnPause.IsEnabled = true;
                BtnStart.IsEnabled = false;
                MyIsoUs.GoNotifyChanged(IsoUs.UsNotifyType.Warning, "@_START FROM PAUSE", null);
            }
            RefreshButtons();
        }
        /// <summary>
        /// True means a run began: only Pause stays usable. False means stop: Start and the three
        /// preview buttons return, the stop is logged and the expander goes back to row 0.
        /// </summary>
        private void MyIsoUs_RunStopChanged(object sender, BoolArgs e)
        {
            _RequestStart = false;
            if (e.Value)
            {
                BtnPause.IsEnabled = true;
                BtnStart.IsEnabled = false;
                BtnPreview.IsEnabled = false;
                BtnCalcTime.IsEnabled = false;
                BtnRealSimulation.IsEnabled = false;
            }
            else 
            {
                BtnPause.IsEnabled = false;
                BtnStart.IsEnabled = true;
                BtnPreview.IsEnabled = true;
                BtnCalcTime.IsEnabled = true;
                BtnRealSimulation.IsEnabled = true;
                string MyText = SetFileNameToRun;
                MyIsoUs.GoNotifyChanged(IsoUs.UsNotifyType.Warning, "@_STOP GCODE", MyText);
                GridExp.RowDefinitions[1].Height = new GridLength(0);
                GridExp.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);
            }
            RefreshButtons();
        }
        /// <summary>
        /// A second click inside the TimerReset window, before PauseChanged arrives, is dropped.
        /// </summary>
        private void BtnPause_Click(object sender, RoutedEventArgs e)
        {
            if (_RequestPause) return;
            _RequestPause = true;
            TimerReset.IsEnabled = true;
            MyIsoUs.GoNotifyChanged(IsoUs.UsNotifyType.Warning, "@_BUTTON PAUSE PRESSED", null);
            MyIsoUs.UsGcodeRun.PauseGcode();
        }
        /// <summary>
        /// The flag is cleared at once when RunProgram refuses so the next click is accepted; after
        /// success RunStopChanged or TimerReset clears it.
        /// </summary>
        private void BtnStart_Click(object sender, RoutedEventArgs e)
        {
            if (_RequestStart) return;
            _RequestStart = true;
            TimerReset.IsEnabled = true;
            MyIsoUs.GoNotifyChanged(IsoUs.UsNotifyType.Warning, "@_BUTTON START PRESSED", null);
            if (!RunProgram()) _RequestStart = false;
        }
        /// <summary>
        /// Stop is not gated by any flag or button state.
        /// </summary>
        private void BtnStop_Click(object sender, RoutedEventArgs e)
        {
            MyIsoUs.GoNotifyChanged(IsoUs.UsNotifyType.Warning, "@_BUTTON STOP PRESSED", null);
            MyIsoUs.UsGcodeRun.StopGcode();
        }
        /// <summary>
        /// Toggles from the controller's status word, not from m_StatusStep; the visuals follow
        /// when StepModeChanged fires.
        /// </summary>
        private void BtnStep_Click(object sender, RoutedEventArgs e)
        {
            if (!MyIsoUs.UsCnCStatusWord.IsStatusStepMode) MyIsoUs.UsGcodeRun.SelectStepMode = true;
            else MyIsoUs.UsGcodeRun.SelectStepMode = false;
        }
        private void BtnPreview_Click(object sender, RoutedEventArgs e)
        {
            string MyText = SetFileNameToRun;
            MyIsoUs.GoNotifyChanged(IsoUs.UsNotifyType.Warning, "@_BUTTON PREVIEW PRESSED", MyText);
            Preview();
            MyExp.IsExpanded = false;
        }
        /// <summary>
        /// Speed is reset to 1 before the simulation starts; writing the slider raises
        /// ValueChanged, which writes the same value back.
        /// </summary>
        private void BtnRealSimulation_Click(object sender, RoutedEventArgs e)
        {
            string MyText = SetFileNameToRun;
            MyIsoUs.GoNotifyChanged(IsoUs.UsNotifyType.Warning, "@_BUTTON REAL SIMULATION PRESSED", MyText);
            MyIsoUs.MyMaster.GetLink.MyCpu.MyUsTimeCalc.SpeedRealSimulation = 1;
            RealTimeSimulation();
            SpeedSimulation.Value = MyIsoUs.MyMaster.GetLink.MyCpu.MyUsTimeCalc.SpeedRealSimulation;
            GridExp.RowDefinitions[0].Height = new GridLength(0);
            GridExp.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star);
        }
        /// <summary>
        /// Collapses the expander after starting the calculation, like Preview.
        /// </summary>
        private void BtnCalcTime_Click(object sender, RoutedEventArgs e)
        {
            CalcTime();
            MyExp.IsExpanded = false;
        }
        /// <summary>
        /// Looks for the registered UsEditor; the last match wins and MyUsEditor stays null if none
        /// is registered, which the compile-before-start paths need.
        /// </summary>
        private void MyIsoUs_UsRegisterComponents(object sender, GenArgs e)
        {
            for (int i = 0; i < MyIsoUs.UsFrameworkComponents.Count; i++)
            {
                Type obj = MyIsoUs.UsFrameworkComponents[i].GetType();
                if (obj == typeof(UsEditor))
                    MyUsEditor = (UsEditor)MyIsoUs.UsFrameworkComponents[i];
            }
        }
        /// <summary>
        /// Short name used in log messages; SetFileNameToRunTotalPath is the file ReloadBlock
        /// compiles in block mode.
        /// </summary>
        public string SetFileNameToRun { get; set; }
        public string SetFileNameToRunTotalPath { get;set;}
        public bool SetModeRunBlock
        {
            get { return m_ModeBlock; }
            set { m_ModeBlock = value; }
        }
        /// <summary>
        /// Rejects a null or empty name by throwing, and setting a name also switches block mode
        /// on.
        /// </summary>
        private string SetRunModeBlock
        {
            get { return SetFileNameToRun; }
            set 
            {   if (value == null || value == "") throw new Exception("No File Name");
                SetFileNameToRun = value; 
                m_ModeBlock = true; 
            }
        }
        /// <summary>
        /// Run Program
        /// </summary>
        public bool RunProgram()
        {
            return RunProgram(0, null, null);
        }
        /// <summary>
        /// True when any entry, once trimmed, starts with "(E": "  (E12) x" gives true, "(W3)"
        /// gives false; a null array gives false.
        /// </summary>
        private bool _IsError(string[] _Err) 
        {
            if (_Err == null) return false;
            for (int i = 0; i < _Err.Length; i++)
            {
                string MyLine = _Err[i].Trim();
                if (MyLine[0] == '(' && MyLine[1] == 'E') return true;
            }
            return false;
        }
        /// <summary>
        /// Run Program From Line Or Marker
        /// </summary>
        public bool RunProgram(int FromLineNumber, int[] MarkerAddr, double[] MarkerValues)
        {
            string MyFileNameWithoutPath = SetFileNameToRun;

            // Values below -1 become -1, which the mode table below treats like 0.
            if (FromLineNumber < -1) FromLineNumber = -1;
            // Only a live compile thread blocks the start; the user is told to wait.
            if (CompileThread != null)
            {
                if (CompileThread.IsAlive)
                {
                    MessageBox.Show(Locale.Instance["@_WAITING FOR GCODE COMPILATION"], Locale.Instance["@_INFO"], MessageBoxButton.OK,MessageBoxImage.Information);
                    return false;
                }
            }
            // An error status alone does not block; only an ID starting with "(E" does.
            if( MyIsoUs.UsCnCStatusWord.IsStatusError)
            {
                string[] ID, Descr;
                MyIsoUs.UsCnCErrors.GetErrors(out ID, out Descr);
                if (_IsError(ID))
                {
                    MyIsoUs.GoNotifyChanged(IsoUs.UsNotifyType.Error, "@_START GCODE ABORT CNC IS IN ERROR", MyFileNameWithoutPath);
                    return false;
                }
            }
            if (MyIsoUs.MyMaster.GetLink.MyCpu.ActiveProcess == 1)
            {
                MyIsoUs.GoNotifyChanged(IsoUs.UsNotifyType.Error, "@_START GCODE ABORT SECOND PROCESS ACTIVATED", MyFileNameWithoutPath);
                return false;
            }
            if (!MyIsoUs.UsAxesHomingEnable.AllAxesReady)
            {
                MyIsoUs.GoNotifyChanged(IsoUs.UsNotifyType.Error, "@_START GCODE ABORT ALL AXES ARE NOT READY", MyFileNameWithoutPath);
                return false;    
            }
            // Resuming from pause never recompiles; in block mode the one-time flag is consumed
            // with no editor compile, since ReloadBlock compiles instead.
            if (!MyIsoUs.UsCnCStatusWord.IsStatusPause)
            {
                if (CompileBeforStartForEver || CompileBeforStartOneTime)
                {
                    CompileBeforStartOneTime = false;
                    if (!SetModeRunBlock)
                        if (!MyUsEditor.StartCompileManually()) return false;
                }
            }
            // 0 (nothing to reload) and 1 (reloaded) both continue; only -1 aborts.
            if (ReloadBlock() == -1) return false;

            int _DefRunMode = 0;
            if (FromLineNumber <= 0 && MarkerAddr == null) _DefRunMode = 0;
            if (FromLineNumber > 0 && MarkerAddr == null) _DefRunMode = 1;
            if (FromLineNumber <= 0 && MarkerAddr != null) _DefRunMode = 2;
            if (FromLineNumber > 0 && MarkerAddr != null) _DefRunMode = 3;
            // The prefix is added to the name only for the start notification.
            MyFileNameWithoutPath = "[P@]"+MyFileNameWithoutPath;
            switch (_DefRunMode)
            {
                case 0:
                    MyIsoUs.GoNotifyChanged(IsoUs.UsNotifyType.Warning, "@_START GCODE OK", MyFileNameWithoutPath);
                    MyIsoUs.UsGcodeRun.ExecuteGcode(0);
                    break;
                case 1:
                    MyIsoUs.GoNotifyChanged(IsoUs.UsNotifyType.Warning, "@_START FROM LINE OK", MyFileNameWithoutPath);
                    MyIsoUs.UsGcodeRun.ExecuteGcode(FromLineNumber);
                    break;
                case 2:
                    MyIsoUs.GoNotifyChanged(IsoUs.UsNotifyType.Warning, "@_START FROM MARKER OK", MyFileNameWithoutPath);
                    MyIsoUs.UsGcodeRun.ExecuteGcodeFromMarker(MarkerAddr, MarkerValues);
                    break;
                case 3:
                    MyIsoUs.GoNotifyChanged(IsoUs.UsNotifyType.Warning, "@_START FROM MARKER,LINE OK", MyFileNameWithoutPath);
                    MyIsoUs.UsGcodeRun.ExecuteGcodeFromMarkerAndLine(MarkerAddr, MarkerValues, FromLineNumber);
                    break;
            }
            return true;
        }
        /// <summary>
        /// Returns 0 when not in block mode or while paused, 1 after compiling the block file and
        /// loading its code, and -1 when the compiler returns errors; a null error array means
        /// success.
        /// </summary>
        private int ReloadBlock()
        {
            if (!SetModeRunBlock || MyIsoUs.UsCnCStatusWord.IsStatusPause) return 0;
            string MyFileNameWithoutPath = SetFileNameToRun;
            int LinesOfCode;
            //set mode block
            IsoUs.UsErrorCompiler[] Err = MyIsoUs.UsCompiler.CompileGcodeFromBlock(SetFileNameToRunTotalPath, false, out LinesOfCode);
            if (Err == null)
                MyIsoUs.UsCompiler.LoadCode();
            else
            {
                MyIsoUs.GoNotifyChanged(IsoUs.UsNotifyType.Warning, "@_COMPILE BLOCK GCODE ERROR", MyFileNameWithoutPath);
                return -1;
            }
            return 1;
        }
        /// <summary>
        /// Real Simulation
        /// </summary>
        public void RealTimeSimulation()
        {
            if (!BtnRealSimulation.IsEnabled) return;
            if (CompileBeforStartForEver || CompileBeforStartOneTime)
            {
                CompileBeforStartOneTime = false;
                if (!MyUsEditor.StartCompileManually()) return;
            }
            ReloadBlock();
            MyIsoUs.UsRealSimulation.ExecuteRealSimulation();
        }
        /// <summary>
        /// Calc Time
        /// </summary>
        public void CalcTime()
        {
            if (!BtnCalcTime.IsEnabled) return;
            if (CompileBeforStartForEver || CompileBeforStartOneTime)
            {
                CompileBeforStartOneTime = false;
                if (!MyUsEditor.StartCompileManually()) return;
            }
            ReloadBlock();
            MyIsoUs.UsCalcTime.ExecuteCalcTime();
        }
        /// <summary>
        /// Preview
        /// </summary>
        public void Preview()
        {
            if (!BtnPreview.IsEnabled) return;
            if (CompileBeforStartForEver || CompileBeforStartOneTime)
            {
                CompileBeforStartOneTime = false;
                if (!MyUsEditor.StartCompileManually()) return;
            }
            ReloadBlock();
            MyIsoUs.UsSimulation.ExecuteSimulation();
        }




        #region "Private Functions"

        /// <summary>
        /// Only Stop and Step stay enabled; RunStopChanged or ForceButtonStartState enables the
        /// rest later.
        /// </summary>
        void InitButtonsState()
        {
            BtnPause.IsEnabled = false;
            BtnStart.IsEnabled = false;
            BtnPreview.IsEnabled = false;
            BtnCalcTime.IsEnabled = false;
            BtnRealSimulation.IsEnabled = false;
            RefreshButtons();

        }
        /// <summary>
        /// Subscribes each handler once per call; the handlers drive all button enabling after
        /// setup.
        /// </summary>
        void InitIsoUs()
        {
            MyIsoUs.RunStopChanged += new EventHandler<BoolArgs>(MyIsoUs_RunStopChanged);
            MyIsoUs.PauseChanged += new EventHandler<PauseArgs>(MyIsoUs_PauseChanged);
            MyIsoUs.ExtPauseRequestChanged += new EventHandler<BoolArgs>(MyIsoUs_ExtPauseRequestChanged);
            MyIsoUs.ExtRunRequestChanged += new EventHandler<BoolArgs>(MyIsoUs_ExtRunRequestChanged);
            MyIsoUs.ExtStopRequestChanged += new EventHandler<BoolArgs>(MyIsoUs_ExtStopRequestChanged);
            MyIsoUs.StepModeChanged += new EventHandler<BoolArgs>(MyIsoUs_StepModeChanged);
            MyIsoUs.AllAxesReadyChanged += new EventHandler<BoolArgs>(MyIsoUs_AllAxesReadyChanged);

        }

        #endregion


        #region "Styles"


        /// <summary>
        /// Skipped in the designer. Applies the saved style name, with "UsGreen.xaml" as default,
        /// then sets localized label texts.
        /// </summary>
        void InitStyle()
        {
            if (DesignerProperties.GetIsInDesignMode(this)) return;
            SetStyle(UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml",0));
            LabelStart.Content = Locale.Instance["@_START"];
            LabelStop.Content = Locale.Instance["@_STOP"];
            LabelPause.Content = Locale.Instance["@_PAUSE"];
            LabelPreview.Content = Locale.Instance["@_PREVIEW"];
            LabelRealSimulation.Content = Locale.Instance["@_RSIMULATION"];
            LabelStep.Content = Locale.Instance["@_STEP"];
            LabelCalcTime.Content = Locale.Instance["@_TIME"];
        }
        /// <summary>
        /// At run time the shared PanelStyle from UsStyles replaces the instance made in the
        /// constructor; in the designer only the grid style is taken from local resources.
        /// </summary>
        void DynamicLoadStyles()
        {
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                UsStyles MyUsStyles = UsStyles.Instance;
                MyPanelStyle = MyUsStyles.MyPanelStyle;

            }
            else 
            {//for design
                MyCmdObj.UsGridStyle = (Style)this.FindResource("MainGrid");
            }
        }
        /// <summary>
        /// Each collected element gets MyCmdObj as DataContext and its Style bound to the MyCmdObj
        /// property named by BindingName.
        /// </summary>
        void SetAllStyleBinding(List<AutomaticSetBinding> MyList)
        {
            Binding MyBind;
            for (int i = 0; i < MyList.Count; i++)
            {
                MyBind = new Binding(MyList[i].BindingName);
                MyBind.Source = MyCmdObj;
                FrameworkElement ObjType = MyList[i].GetObjType as FrameworkElement;
                ObjType.DataContext = MyCmdObj;
                ObjType.SetBinding(Control.StyleProperty, MyBind);
            }
        }

        /// <summary>
        /// Both GetAllBinding calls append to the same shared list, first from MyGrid and then from
        /// GridExp.
        /// </summary>
        void SetBinding()
        {
            GetAllBinding b = new GetAllBinding(MyGrid, MyObjBind);
            b = new GetAllBinding(GridExp, MyObjBind);
        }
        /// <summary>
        /// Saves the style name, copies the named Style entries onto MyCmdObj so bindings restyle
        /// the panel, sets the expander template, then loads button images and the activation
        /// storyboard.
        /// </summary>
        void SetStyle(string NameStyle)
        {
            if (DesignerProperties.GetIsInDesignMode(this)) return;
            UsStyles.Instance.MyUsEnvironment.SetValue("Style", NameStyle,0);
            object MyValue;
            MyValue = MyPanelStyle[NameStyle]["MainGridStyle"];
            MyCmdObj.UsGridStyle = (Style)MyValue;
            MyValue = MyPanelStyle[NameStyle]["SliderStyle"];
            MyCmdObj.UsSliderStyle = (Style)MyValue;
            MyValue = MyPanelStyle[NameStyle]["LabelCommandsStyle"];
            MyCmdObj.UsLabelCommandsStyle = (Style)MyValue;
            MyValue = MyPanelStyle[NameStyle]["ButtonCommandsStyle"];
            MyCmdObj.UsButtonCommandsStyle = (Style)MyValue;
            MyValue = MyPanelStyle[NameStyle]["StretchyExpanderTemp"];
            MyExp.Template = (ControlTemplate)MyValue;

            try
            {
                MyValue = MyPanelStyle[NameStyle]["ButtonStart"];
                Label tlabel = (Label)MyValue;
                // Each image entry is a Label whose content is a file name: content "start.png"
                // loads CurrentDirectory + \UsStyles\Images\start.png.
                _BtnStart.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + @"\UsStyles\Images\" + tlabel.Content.ToString(), UriKind.Absolute));
                BtnStart.Background = _BtnStart;

                MyValue = MyPanelStyle[NameStyle]["ButtonStop"];
                tlabel = (Label)MyValue;
                _BtnStop.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + @"\UsStyles\Images\" + tlabel.Content.ToString(), UriKind.Absolute));
                BtnStop.Background = _BtnStop;

                MyValue = MyPanelStyle[NameStyle]["ButtonPreview"];
                tlabel = (Label)MyValue;
                _BtnPreview.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + @"\UsStyles\Images\" + tlabel.Content.ToString(), UriKind.Absolute));
                BtnPreview.Background = _BtnPreview;

                MyValue = MyPanelStyle[NameStyle]["ButtonRealSimulation"];
                tlabel = (Label)MyValue;
                _BtnRealSimulation.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + @"\UsStyles\Images\" + tlabel.Content.ToString(), UriKind.Absolute));
                BtnRealSimulation.Background = _BtnRealSimulation;

                // The run and step mode images are only loaded here; RefreshButtons puts one of
                // them on BtnStep.
                MyValue = MyPanelStyle[NameStyle]["ButtonModeRun"];
                tlabel = (Label)MyValue;
                _BtnModeRun.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + @"\UsStyles\Images\" + tlabel.Content.ToString(), UriKind.Absolute));

                MyValue = MyPanelStyle[NameStyle]["ButtonModeStep"];
                tlabel = (Label)MyValue;
                _BtnModeStep.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + @"\UsStyles\Images\" + tlabel.Content.ToString(), UriKind.Absolute));

                MyValue = MyPanelStyle[NameStyle]["ButtonCalcTime"];
                tlabel = (Label)MyValue;
                _BtnModeCalcTime.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + @"\UsStyles\Images\" + tlabel.Content.ToString(), UriKind.Absolute));
                BtnCalcTime.Background = _BtnModeCalcTime;

                MyValue = MyPanelStyle[NameStyle]["ButtonPause"];
                tlabel = (Label)MyValue;
                _BtnPause.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + @"\UsStyles\Images\" + tlabel.Content.ToString(), UriKind.Absolute));
                BtnPause.Background = _BtnPause;

                MyValue = MyPanelStyle[NameStyle]["ButtonActivated"];
                ButtonPauseActivated = (Storyboard)MyValue;
                Storyboard.SetTarget(ButtonPauseActivated, BtnPause);
                // Cloning gives each button its own storyboard, so setting one target does not
                // move the others.
                ButtonStartActivated = ButtonPauseActivated.Clone();
                Storyboard.SetTarget(ButtonStartActivated, BtnStart);
                ButtonStepActivated = ButtonPauseActivated.Clone();
                Storyboard.SetTarget(ButtonStepActivated, BtnStep);

            }
            catch (Exception ex)
            {
                throw new Exception("UsCommand Image Load Error: " + ex.Message);
            }
            // Checked because SetStyle runs from the constructor before MyIsoUs is set, and
            // RefreshButtons reads its status word.
            if (MyIsoUs != null) RefreshButtons();
        }
        /// <summary>
        /// Start pulses while running, Pause pulses only while both running and paused, and BtnStep
        /// shows the step or run image with its pulse following m_StatusStep.
        /// </summary>
        void RefreshButtons()
        {
            //Button Start
            if (MyIsoUs.UsCnCStatusWord.IsStatusRun) ButtonStartActivated.Begin();
            else ButtonStartActivated.Stop();
            //Button Pause START+PAUSE
            if (MyIsoUs.UsCnCStatusWord.IsStatusPause && MyIsoUs.UsCnCStatusWord.IsStatusRun) ButtonPauseActivated.Begin();
            else ButtonPauseActivated.Stop();
            //Button Step Mode and Button Step
            if (m_StatusStep) {
                BtnStep.Background = _BtnModeStep;
                ButtonStepActivated.Begin();
            }
            else {
                BtnStep.Background = _BtnModeRun;
                ButtonStepActivated.Stop();
            }
        }
        #endregion

        Thread CompileThread = null;
        object _UsTag;
        DispatcherTimer TimerReset = new DispatcherTimer();
        bool _RequestStart = false;
        bool _RequestPause = false;

    }
}

/*
 * Drives the manual jog panel of one CNC process: it picks the axis to jog, sends jog-plus and
 * jog-minus moves, and sets the axes feed override. Assigning IsoUsProcess wires the panel to the
 * process events, reads the saved settings and makes the first axis selection. Axis changes go out
 * through SelectJogAXis, and a 2.5 s timer puts the old selection back if the process has not
 * confirmed the new one through SelectAxisJogChanged by then. Styles and button images come from
 * the shared PanelStyle by style name and reach the controls through bindings on MyCmdObj. The
 * ManualCommands window is created when the process raises UsRegisterComponents, and several
 * handlers also set its buttons.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;
// aggiunti
using System.Windows.Data;
using System.Windows.Media;
using StyleProp;
using CmdObj = UsExtendedPanelJog.CmdObj;

namespace UsPanelJog
{
    public partial class UsJog : UserControl
    {
        /// <summary>
        /// Time in milliseconds, given to TimeSpan(0,0,0,0,ms), so 2500 means 2.5 s. The countdown
        /// restarts on each new selection request.
        /// </summary>
        private const int TIMER_SPAN = 2500;

        /// <summary>
        /// Proprietà per recupero dati di Binding x style
        /// </summary>
        internal CmdObj MyCmdObj;
        /// <summary>
        /// Proprietà oggetto style, associabile al Binding
        /// </summary>
        internal StyleProp.PanelStyle MyPanelStyle;
        /// <summary>
        /// Finestra di visualizzazione informazioni addizionaali
        /// </summary>
        internal ManualCommands MyManualWindow = null;

        /// <summary>
        /// Assigned only through IsoUsProcess. SetAxesOverride is the only member here that checks
        /// it for null before use.
        /// </summary>
        internal UsWork.IsoUs MyIsoUs;


        /// <summary>
        /// Holds the last handwheel multiplier text, such as "x10", so a ManualCommands window
        /// created after the change can still show it.
        /// </summary>
        private string _TmpVal = ""; // globale tra tutti gli ISO

        /// <summary>
        /// Pairs of element and binding name, filled during SetBinding and then walked by
        /// SetAllStyleBinding.
        /// </summary>
        private List<AutomaticSetBinding> MyObjBind = new List<AutomaticSetBinding>();

        #region Immagini
        // -------------------------------------------------------------------------
        private ImageBrush _BtnOWm = new ImageBrush();
        /// <summary>
        /// Each brush is loaded by SetStyle from the image file named in the current style and then
        /// used as a button background.
        /// </summary>
        private ImageBrush _BtnOWp = new ImageBrush();
        private ImageBrush _BtnMyCmd = new ImageBrush();
        internal ImageBrush _BtnSelP = new ImageBrush();
        private ImageBrush _BtnJogP = new ImageBrush();
        private ImageBrush _BtnJogM = new ImageBrush();
        /// <summary>
        /// Loaded by SetStyle like the others but set on no button in this class. It is internal,
        /// so other classes can read it.
        /// </summary>
        internal ImageBrush _BtnGoMan = new ImageBrush();
        // -------------------------------------------------------------------------

        #endregion
        // =========================================================================

        #region Select Axis
        /// <summary>
        /// Ultima selezione prima del blocco cambio asse
        /// </summary>
        private int _SaveLastSelect = 0;
        // -------------------------------------------------------------------------
        /// <summary>
        /// Ultimo indice cui viene inviata la richiesta di cambio
        /// </summary>
        private int _LastSelect = 0;
        // -------------------------------------------------------------------------
        private bool IsEvents = false;
        // -------------------------------------------------------------------------
        private DispatcherTimer TimerSelect = new DispatcherTimer();
        // -------------------------------------------------------------------------
        /// <summary>
        /// Indice dell'asse attualmente selezionato (UltimaSelezione + Freccette)
        /// </summary>
        internal int _AxisIndexSelected = 0;
        // -------------------------------------------------------------------------
        #endregion
        // =========================================================================

        public UsJog()
        {
            // The named controls must exist before SetBinding walks MyGrid. DynamicLoadStyles must
            // run before InitStyle, because InitStyle calls SetStyle, and SetStyle reads
            // MyPanelStyle, which DynamicLoadStyles replaces with the shared instance.
            InitializeComponent();

            this.MyCmdObj = new CmdObj();
            this.MyPanelStyle = new PanelStyle();

            this.SetBinding();
            this.SetAllStyleBinding(MyObjBind);
            this.DynamicLoadStyles();
            this.InitStyle();
            this.SetToolTip();
        }

        /// <summary>
        /// Gives the step for one relative jog press in axis units. Example: multiplier 100 and
        /// resolution 1000 give 0.1.
        /// </summary>
        private double GetValDoubleInc
        {
            get
            {
                double NewVal = MyIsoUs.UsAxesManualJog.HandWheelMultiplier;   //  massimo 1000
                NewVal /= MyIsoUs.UsAxesValue.AxesResolution; //  minimo 0,001

                return NewVal;
            }
        }

        /// <summary>
        /// Imposta il valore di override dall'esterno
        /// </summary>
        public int OverrideValue
        {
            set
            {
                // Clamps the value to the slider range. For example, 150 becomes 100 and -5
                // becomes 0.
                if (value < 0) value = 0;
                if (value > 100) value = 100;
                AxesOverride.Value = value;
            }
            get
            {
                // Convert.ToInt32 rounds half to even, so a value of 50.5 reads as 50.
                return Convert.ToInt32(AxesOverride.Value);
            }
        }
        // =========================================================================
        public UsWork.IsoUs IsoUsProcess
        {
            set
            {
                // Registers the panel and subscribes to the process events before any setting is
                // read. SelectJogAXis at the end then runs with the handlers already in place.
                MyIsoUs = value;
                MyIsoUs.UsFrameworkComponents.Add(this);
                MyIsoUs.UsSetStyle += new EventHandler<UsWork.StyleArgs>(MyIsoUs_UsSetStyle);
                MyIsoUs.SelectAxisJogChanged += new EventHandler<UsWork.GenArgs>(MyIsoUs_SelectAxisJogChanged);
                MyIsoUs.RunStopChanged += new EventHandler<UsWork.BoolArgs>(MyIsoUs_RunStopChanged);
                MyIsoUs.AxisEnabledChanged += new EventHandler<UsWork.HomingEnableArgs>(MyIsoUs_AxisEnabledChanged);

                MyIsoUs.PauseChanged += new EventHandler<UsWork.PauseArgs>(MyIsoUs_PauseChanged);
                MyIsoUs.MultHandWeelChanged += new EventHandler<UsWork.GenArgs>(MyIsoUs_MultHandWeelChanged);
                MyIsoUs.OverrideValueChanged += new EventHandler<UsWork.OverrideArgs>(MyIsoUs_OverrideValueChanged);
                MyIsoUs.UsRegisterComponents += new EventHandler<UsWork.GenArgs>(MyIsoUs_UsRegisterComponents);

                // Hides the selector labels that have no axis to show. This depends on
                // NumberOfAxes.
                SetLabelVisibility();

                try
                {
                    // override velocità assi
                    string StrVal;
                    // Each setting is read with the CNC index of this process, so every process
                    // keeps its own saved override, axis, external jog flag and multiplier.
                    StrVal = StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("Vper", "100", MyIsoUs.GetIndexCnC);
                    AxesOverride.Value = Double.Parse(StrVal);

                    // indice ultimo asse selezionato inizialmente
                    StrVal = StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("LastAxisJog", "0", MyIsoUs.GetIndexCnC);
                    _AxisIndexSelected = int.Parse(StrVal);
                    // A stored index equal to NumberOfAxes passes this check. SelectJogAXis then
                    // wraps it to 0.
                    if ((_AxisIndexSelected < 0) || (_AxisIndexSelected > MyIsoUs.UsConfig.NumberOfAxes)) _AxisIndexSelected = 0;

                    // abilita Jog esterni
                    StrVal = StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("EnableExternalJog", "False", MyIsoUs.GetIndexCnC);
                    Boolean BoolVal = Boolean.Parse(StrVal);
                    MyIsoUs.UsAxesManualJog.ExternalJogActivated = BoolVal;

                    // moltiplicatore volantino
                    StrVal = StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("MultHandweel", "1", MyIsoUs.GetIndexCnC);
                    int IntVal = int.Parse(StrVal);

                    // Only 1, 10, 100 and 1000 are accepted as multipliers. Any other number, such
                    // as 5, falls back to 1.
                    if ((IntVal != 1) && (IntVal != 10) && (IntVal != 100) && (IntVal != 1000)) IntVal = 1;
                    MyIsoUs.UsAxesManualJog.HandWheelMultiplier = IntVal;
                }
                catch
                {
                    // Any parse failure lands here and resets the override and axis even if they
                    // were read first. It turns external jog on, while the missing-key default is
                    // "False", and it leaves the multiplier as it was.
                    AxesOverride.Value = 100;
                    _AxisIndexSelected = 0;
                    MyIsoUs.UsAxesManualJog.ExternalJogActivated = true;
                }

                // Sends the restored axis to the process and starts the confirmation timer.
                SelectJogAXis();
            }
            get { return MyIsoUs; }
        }

        private void MyIsoUs_OverrideValueChanged(object sender, UsWork.OverrideArgs e)
        {
            // IsEvents is set only by a local slider change. In that case the update is not
            // written back to the slider, and focus moves to the jog-plus button.
            if (IsEvents)
            {
                IsEvents = false;
                this.BtnJogP.Focus();
            }
            else
            {
                // The handler is detached while the slider takes the value from the process, so
                // the value is not sent back through SetAxesOverride.
                this.AxesOverride.ValueChanged -= AxesOverride_ValueChanged;
                this.AxesOverride.Value = e.PercValue;
                this.AxesOverride.ValueChanged += AxesOverride_ValueChanged;
            }
        }

        private void MyIsoUs_PauseChanged(object sender, UsWork.PauseArgs e)
        {
            // The buttons stay enabled when paused (e.Value true) or when the CNC is not running.
            // They are disabled only when it runs without pause.
            bool Enable = true;

            if (!e.Value)
            {
                if (MyIsoUs.UsCnCStatusWord.IsStatusRun) Enable = false;
            }

            this.BtnJogP.IsEnabled = Enable;
            this.BtnJogM.IsEnabled = Enable;
            this.BtnSelP.IsEnabled = Enable;
            // These lines reach into the ManualCommands window, which exists only after
            // UsRegisterComponents.
            MyManualWindow.BtnSelInc.IsEnabled = Enable;
            MyManualWindow.BtnGoMan.IsEnabled = Enable;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            double Size = 16;

            // Picks the label font size from the grid width at load time: 22 above 350 pixels, 16
            // otherwise. The size is not recomputed on later resizes.
            if (MyGrid.ActualWidth > 350) Size = 22;

            LabelFeed.FontSize = Size;
            LabelSel.FontSize = Size;
            LabelJog.FontSize = Size;
        }

        private void MyIsoUs_UsRegisterComponents(object sender, UsWork.GenArgs e)
        {
            // A new window is built and shown on each registration event, owned by the Window that
            // the process keeps in Tag.
            this.MyManualWindow = new ManualCommands(this); // mappo una finestra x nuova iso
            this.MyManualWindow.Owner = (System.Windows.Window)MyIsoUs.Tag;
            this.MyManualWindow.Show();
            // Restores the multiplier text cached before the window existed.
            if (_TmpVal != "") MyManualWindow.LabelInc.Content = _TmpVal;
        }

        private void MyIsoUs_MultHandWeelChanged(object sender, UsWork.GenArgs e)
        {
            string Val;

            // A value of 0 is shown as "x1". Any other value n is shown as "xn", for example 100
            // gives "x100".
            if (e.Value == 0)
                Val = "x1";
            else
                Val = "x" + e.Value.ToString();

            _TmpVal = Val;
            if (MyManualWindow != null) this.MyManualWindow.LabelInc.Content = Val;
        }
        // =========================================================================

        #region Selezione Asse
        private void LabelSel_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Clicking an axis name is ignored while the CNC runs and is not paused.
            if ((MyIsoUs.UsCnCStatusWord.IsStatusRun) && (!MyIsoUs.UsCnCStatusWord.IsStatusPause)) return;

            Label tmp = (Label)sender;
            // The clicked label shows an axis name, and GetIdx maps it back to its index. Text
            // that matches no name gives -1 and is ignored.
            int idx = GetIdx((string)tmp.Content);
            if (idx != -1)
            {
                _AxisIndexSelected = idx;
                SelectJogAXis();
            }
        }
        private void MyIsoUs_AxisEnabledChanged(object sender, UsWork.HomingEnableArgs e)
        {
            // DisableJogButtons acts only when the event is for the axis currently selected.
            DisableJogButtons(e.AxisIndex);
        }
        // =========================================================================
        private void MyIsoUs_RunStopChanged(object sender, UsWork.BoolArgs e)
        {
            // A true value (running) disables jogging and selection. False enables them again.
            this.BtnJogP.IsEnabled = ! e.Value;
            this.BtnJogM.IsEnabled = !e.Value;
            this.BtnSelP.IsEnabled = !e.Value;
            MyManualWindow.BtnSelInc.IsEnabled = !e.Value;
            MyManualWindow.BtnGoMan.IsEnabled = !e.Value;
        }
        // -------------------------------------------------------------------------

        private void BtnJogM_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // In relative mode the selected axis moves by one increment of size GetValDoubleInc
            // toward the minus side. Otherwise a continuous jog starts in the negative direction,
            // which the mouse-up handler stops.
            if (MyIsoUs.UsAxesManualJog.AbsoluteRelativeJog)
                MyIsoUs.UsAxesManualJog.MoveAxisToTarget(-GetValDoubleInc, MyIsoUs.UsAxesManualJog.SelectAxisForJog); // muovo di un incremento verso target -
            else
                MyIsoUs.UsAxesManualJog.MoveSelectAxisJog(false); // muovo di un incremento 
        }
        // -------------------------------------------------------------------------
        private void BtnJogP_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Same as the minus button but with a positive increment or direction.
            if (MyIsoUs.UsAxesManualJog.AbsoluteRelativeJog)
                MyIsoUs.UsAxesManualJog.MoveAxisToTarget(GetValDoubleInc, MyIsoUs.UsAxesManualJog.SelectAxisForJog);  // muovo di un incremento verso target +
            else 
                MyIsoUs.UsAxesManualJog.MoveSelectAxisJog(true); // muovo di un incremento
        }
        // -------------------------------------------------------------------------
        private void BtnJog_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // alzando il pulsante interrompo il movimento

            MyIsoUs.UsAxesManualJog.StopAllMove();
        }
        #endregion Selezione Asse
        // =========================================================================
        
        #region Jog e Selettore asse
        private void TimerSelect_Tick(object sender, EventArgs e)
        {
            // The timer fires once per selection burst: it disables itself and is started again by
            // the next SelectJogAXis.
            TimerSelect.IsEnabled = false;

            // _LastSelect is the index last confirmed by the process. If it still differs from the
            // request after 2.5 s, the selection goes back to the value saved when the burst
            // began.
            if (_LastSelect != _AxisIndexSelected)
            {
                _AxisIndexSelected = _SaveLastSelect;
                ShowAxisSelected(_AxisIndexSelected);
                DisableJogButtons(_AxisIndexSelected);
            }
        }
        // -------------------------------------------------------------------------
        private void MyIsoUs_SelectAxisJogChanged(object sender, UsWork.GenArgs e)
        {
            // Records the confirmed axis and redraws the selector. This is the only place
            // _LastSelect changes.
            _LastSelect = e.Value;
            ShowAxisSelected(e.Value);
            DisableJogButtons(e.Value);
        }
        // -------------------------------------------------------------------------

        private void BtnSelP_Click(object sender, RoutedEventArgs e)
        {
            // Steps forward only. SelectJogAXis wraps the index past the last axis back to 0.
            _AxisIndexSelected++;
            SelectJogAXis();
        }
        // -------------------------------------------------------------------------
        private void BtnOWm_Click(object sender, RoutedEventArgs e)
        {
            // Steps down by the slider LargeChange and floors at 0. Setting Value raises
            // ValueChanged, which sends the new override to the process.
            double Val = AxesOverride.Value - AxesOverride.LargeChange;
            if (Val < 0) Val = 0;
            AxesOverride.Value = Val;
        }
        // -------------------------------------------------------------------------
        private void BtnOWp_Click(object sender, RoutedEventArgs e)
        {
            // Steps up by LargeChange and caps at 100.
            double Val = AxesOverride.Value + AxesOverride.LargeChange;
            if (Val > 100) Val = 100;
            AxesOverride.Value = Val;
        }
        // -------------------------------------------------------------------------

        private void MyIsoUs_UsSetStyle(object sender, UsWork.StyleArgs e)
        {
            SetStyle(e.NameStyle);
        }
        // -------------------------------------------------------------------------
 
        private void AxesOverride_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Marks the change as local so the echo in MyIsoUs_OverrideValueChanged does not
            // rewrite the slider.
            IsEvents = true;
            SetAxesOverride();
        }
    #endregion Jog e Selettore asse
    // =========================================================================
        private void SetToolTip()
        {
            //TOOL TIP OW M   TOOL TIP OW P   TOOL TIP SELECT AXIS   TOOL TIP JOG M   TOOL TIP JOG P   TOOL TIP MDI 
            this.BtnOWm.ToolTip = Locale.Instance["@_TOOL TIP OW M"];
            // Each tooltip text is looked up in Locale by its key.
            this.BtnOWp.ToolTip = Locale.Instance["@_TOOL TIP OW P"];
            this.BtnSelP.ToolTip = Locale.Instance["@_TOOL TIP SELECT AXIS"];
            this.BtnJogM.ToolTip = Locale.Instance["@_TOOL TIP JOG M"];
            this.BtnJogP.ToolTip = Locale.Instance["@_TOOL TIP JOG P"];
            this.BtnMyCmd.ToolTip = Locale.Instance["@_TOOL TIP MDI"];
        }
        // -------------------------------------------------------------------------

        private int GetIdx(string _AxName)
        {
            // Linear scan over the configured axes. The first axis whose name matches wins.
            for (int i = 0; i < MyIsoUs.UsConfig.NumberOfAxes; i++)
            {
                if (_AxName == MyIsoUs.UsConfig.AxesName[i])
                    return i;
            }
            return -1;
        }
        // -------------------------------------------------------------------------

        private void SetLabelVisibility()
        {
            // The selector shows up to six names. Fewer than 5 axes hide BorderSel6, and fewer
            // than 4 also hide BorderSel4 and BorderSel5.
            if (MyIsoUs.UsConfig.NumberOfAxes < 5) this.BorderSel6.Visibility = Visibility.Hidden;
            if (MyIsoUs.UsConfig.NumberOfAxes < 4) 
            {
                this.BorderSel4.Visibility = Visibility.Hidden;
                this.BorderSel5.Visibility = Visibility.Hidden;
            }
        }
        // -------------------------------------------------------------------------

        private void SelectJogAXis()
        {
            // Wraps both ways: -1 becomes the last axis, and NumberOfAxes becomes 0. With 3 axes,
            // -1 gives 2.
            if (_AxisIndexSelected < 0) _AxisIndexSelected = MyIsoUs.UsConfig.NumberOfAxes - 1;
            if (_AxisIndexSelected == MyIsoUs.UsConfig.NumberOfAxes) _AxisIndexSelected = 0;

            // Only the first request of a burst saves the confirmed index to revert to. Later
            // requests just restart the 2.5 s countdown by setting Interval again.
            if (TimerSelect.IsEnabled == false)
            {
                _SaveLastSelect = _LastSelect;
                TimerSelect.Interval = new TimeSpan(0, 0, 0, 0, TIMER_SPAN); // imposta la durata del tempo
                TimerSelect.IsEnabled = true;
                TimerSelect.Start();
            }
            else
                TimerSelect.Interval = new TimeSpan(0, 0, 0, 0, TIMER_SPAN); // resetta il timer

            // The request is sent at once, and the display is updated before the process confirms
            // it.
            MyIsoUs.UsAxesManualJog.SelectAxisForJog = _AxisIndexSelected;

            ShowAxisSelected(_AxisIndexSelected);
            DisableJogButtons(_AxisIndexSelected);
        }
        // -------------------------------------------------------------------------
        /// <summary>
        /// Sblocca i Jog di un asse se è stato eseguito il doppio home
        /// </summary>
        /// <param name="_Index">indice dell'asse corrispondente al doppio home effettuato</param>
        private bool _AxisReady(int _Index)
        {
            // An axis can jog only when both its enable bit and its homing bit are set. The index
            // must lie within both status arrays.
            if ((MyIsoUs.UsCnCStatusWord.IsStatusEnableAxes[_Index]) && (MyIsoUs.UsCnCStatusWord.IsStatusHomingAxes[_Index])) return true;
            return false;
        }
        // -------------------------------------------------------------------------
        private void DisableJogButtons(int Index)
        {
            // Events for axes other than the selected one are ignored, so the buttons always
            // reflect the selected axis.
            if (Index == _AxisIndexSelected)
            {
                this.BtnJogP.IsEnabled = _AxisReady(Index);
                this.BtnJogM.IsEnabled = _AxisReady(Index);
                if (MyManualWindow != null) this.MyManualWindow.BtnGoMan.IsEnabled = _AxisReady(Index);
            }
        }
        // -------------------------------------------------------------------------

        private void ShowAxisSelected(int _Axis)
        {
            int A1;

            // Picks the neighbours shown around the selected axis, wrapping at both ends. With 6
            // axes and axis 0 selected, labels 1 to 6 show axes 5, 0, 1, 2, 4 and 3.
            int A3 = _Axis + 1;
            if (A3 >= MyIsoUs.UsConfig.NumberOfAxes) A3 = 0;

            int A4 = _Axis + 2;
            if (A4 >= MyIsoUs.UsConfig.NumberOfAxes) A4 -= MyIsoUs.UsConfig.NumberOfAxes;

            A1 = _Axis - 1;
            if (A1 < 0) A1 = MyIsoUs.UsConfig.NumberOfAxes + A1;

            int A1A = _Axis - 2;
            if (A1A < 0) A1A = MyIsoUs.UsConfig.NumberOfAxes + A1A;
            // With only 2 axes, the index two back is already 0. The index three back would be -1,
            // so these clamps force it to 0.
            if (A1A < 0) A1A = 0;

            int A1A2 = _Axis - 3;
            if (A1A2 < 0) A1A2 = MyIsoUs.UsConfig.NumberOfAxes + A1A2;
            if (A1A2 < 0) A1A2 = 0;

            this.LabelSel1.Content = MyIsoUs.UsConfig.AxesName[A1];
            this.LabelSel2.Content = MyIsoUs.UsConfig.AxesName[_Axis];
            this.LabelSel3.Content = MyIsoUs.UsConfig.AxesName[A3];
            this.LabelSel4.Content = MyIsoUs.UsConfig.AxesName[A4];
            this.LabelSel5.Content = MyIsoUs.UsConfig.AxesName[A1A];
            this.LabelSel6.Content = MyIsoUs.UsConfig.AxesName[A1A2];
        }
        // -------------------------------------------------------------------------

        private void SetAxesOverride()
        {
            if (MyIsoUs != null)
            {
                // The slider value is rounded to an integer before it is sent to the process.
                int value = Convert.ToInt32(AxesOverride.Value);
                MyIsoUs.UsOverrideFeed.OverrideFeedAxes = value;// NO multi-iso
            }
        }
        // -------------------------------------------------------------------------

        /// <summary>
        /// Imposta gli style locali delle componenti grafiche
        /// </summary>
        private void SetBinding()
        {
            // The constructor is given the grid and the shared list, which SetAllStyleBinding
            // reads next.
            GetAllBinding GB = new GetAllBinding(MyGrid, MyObjBind);
        }
        // -------------------------------------------------------------------------

        /// <summary>
        /// Per settare in automatico tutti gli style, usare un Automatic Property di tipo List(AutomaticSetBinding)
        /// </summary>
        /// <param name="MyList"></param>
        private void SetAllStyleBinding(List<AutomaticSetBinding> MyList)
        {
            Binding MyBind;
            for (int i = 0; i < MyList.Count; i++)
            {
                // Each element gets its Style bound to the MyCmdObj property named by BindingName.
                // The Us... properties that SetStyle assigns are then the source of every element
                // style.
                MyBind = new Binding(MyList[i].BindingName);
                MyBind.Source = MyCmdObj;

                FrameworkElement MyFw = MyList[i].GetObjType as FrameworkElement;
                MyFw.DataContext = MyCmdObj;
                MyFw.SetBinding(FrameworkElement.StyleProperty, MyBind);
            }
        }

        /// <summary>
        /// Attraverso il nome dello style imposto le immagini dei bottoni e recupero gli style corrispondentialle component grafiche
        /// </summary>
        /// <param name="NameStyle"></param>
        private void SetStyle(string NameStyle)
        {
            // In design mode the style is neither stored nor applied, and the resources set by
            // DynamicLoadStyles are used.
            if (DesignerProperties.GetIsInDesignMode(this)) return;

            // The chosen style name is saved under key "Style" with index 0, not the process
            // index, so it is shared across processes.
            StyleProp.UsStyles.Instance.MyUsEnvironment.SetValue("Style", NameStyle, 0); // gestione con indice CnC

            Label TmpLabel;
            object TmpObj;

            #region Main Objects ************************************************************************
            // Each entry is looked up by style name and then key in the shared PanelStyle and cast
            // to Style.
            TmpObj = MyPanelStyle[NameStyle]["MainGridStyle"];
            MyCmdObj.UsGridStyle = (Style)TmpObj;

            TmpObj = MyPanelStyle[NameStyle]["LabelCommandsStyle"];
            MyCmdObj.UsLabelCommandsStyle = (Style)TmpObj;

            TmpObj = MyPanelStyle[NameStyle]["LabelMonitorStyle"];
            MyCmdObj.UsLabelStyle = (Style)TmpObj;

            TmpObj = MyPanelStyle[NameStyle]["BorderMonitorStyle"];
            MyCmdObj.UsBorderStyle = (Style)TmpObj;

            TmpObj = MyPanelStyle[NameStyle]["ButtonCommandsStyle"];
            MyCmdObj.UsButtonCommandsStyle = (Style)TmpObj;

            TmpObj = MyPanelStyle[NameStyle]["BorderStyle"];
            MyCmdObj.UsBorderStyle1 = (Style)TmpObj;

            TmpObj = MyPanelStyle[NameStyle]["LabelStyle"];
            MyCmdObj.UsLabelStyle1 = (Style)TmpObj;

            TmpObj = MyPanelStyle[NameStyle]["SliderStyle"];
            MyCmdObj.UsSliderStyle = (Style)TmpObj;

            TmpObj = MyPanelStyle[NameStyle]["BorderSelector"];
            MyCmdObj.UsBorderSelector = (Style)TmpObj;

            TmpObj = MyPanelStyle[NameStyle]["BorderInc"];
            MyCmdObj.UsBorderInc = (Style)TmpObj;

            TmpObj = MyPanelStyle[NameStyle]["LabelInc"];
            MyCmdObj.UsLabelInc = (Style)TmpObj;

            TmpObj = MyPanelStyle[NameStyle]["BorderSelector1"];
            MyCmdObj.UsBorderSelector1 = (Style)TmpObj;

            TmpObj = MyPanelStyle[NameStyle]["LabelSelector"];
            MyCmdObj.UsLabelSelector = (Style)TmpObj;

            TmpObj = MyPanelStyle[NameStyle]["LabelSelector1"];
            MyCmdObj.UsLabelSelector1 = (Style)TmpObj;

            TmpObj = MyPanelStyle[NameStyle]["CheckBoxStyle"];
            MyCmdObj.UsCheckBox = (Style)TmpObj;

            TmpObj = MyPanelStyle[NameStyle]["TextBoxStyle"];
            MyCmdObj.UsTextBox = (Style)TmpObj;    
            #endregion  Main Objects *****************************************************************

            #region Images
            try
            {
                // Image entries are Labels whose Content is a file name, which is resolved under
                // the UsStyles\Images folder of the current directory.
                TmpObj = MyPanelStyle[NameStyle]["ButtonJogP"];
                TmpLabel = (Label)TmpObj;
                _BtnJogP.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(System.Environment.CurrentDirectory + "\\UsStyles\\Images\\" + TmpLabel.Content.ToString(), UriKind.Absolute));
                this.BtnJogP.Background = _BtnJogP;

                TmpObj = MyPanelStyle[NameStyle]["ButtonMdi"];
                TmpLabel = (Label)TmpObj;
                _BtnMyCmd.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(System.Environment.CurrentDirectory + "\\UsStyles\\Images\\" + TmpLabel.Content.ToString(), UriKind.Absolute));
                this.BtnMyCmd.Background = _BtnMyCmd;

                TmpObj = MyPanelStyle[NameStyle]["ButtonJogM"];
                TmpLabel = (Label)TmpObj;
                _BtnJogM.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(System.Environment.CurrentDirectory + "\\UsStyles\\Images\\" + TmpLabel.Content.ToString(), UriKind.Absolute));
                this.BtnJogM.Background = _BtnJogM;

                TmpObj = MyPanelStyle[NameStyle]["ButtonGoMan"];
                TmpLabel = (Label)TmpObj;
                _BtnGoMan.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(System.Environment.CurrentDirectory + "\\UsStyles\\Images\\" + TmpLabel.Content.ToString(), UriKind.Absolute));

                TmpObj = MyPanelStyle[NameStyle]["ButtonFeedInc"];
                TmpLabel = (Label)TmpObj;
                _BtnOWp.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(System.Environment.CurrentDirectory + "\\UsStyles\\Images\\" + TmpLabel.Content.ToString(), UriKind.Absolute));
                this.BtnOWp.Background = _BtnOWp;

                TmpObj = MyPanelStyle[NameStyle]["ButtonFeedDec"];
                TmpLabel = (Label)TmpObj;
                _BtnOWm.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(System.Environment.CurrentDirectory + "\\UsStyles\\Images\\" + TmpLabel.Content.ToString(), UriKind.Absolute));
                this.BtnOWm.Background = _BtnOWm;

                TmpObj = MyPanelStyle[NameStyle]["ButtonSelP"];
                TmpLabel = (Label)TmpObj;
                _BtnSelP.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(System.Environment.CurrentDirectory + "\\UsStyles\\Images\\" + TmpLabel.Content.ToString(), UriKind.Absolute));
                this.BtnSelP.Background = _BtnSelP;

            }
            catch (Exception exc)
            {
                // Any failure while loading an image is thrown again with the panel name added to
                // the message.
                throw new Exception("UsPanelJog Image Load Error: " + exc.Message);
            }
            #endregion
        }
        // -------------------------------------------------------------------------

        /// <summary>
        /// Funzione per inzializzare le proprietà ed associare le funzoni
        /// </summary>
        private void InitStyle()
        {
            // Design mode skips the timer hook, the localised labels and the style load.
            if (DesignerProperties.GetIsInDesignMode(this)) return;
            // -------------------------------------------------------------------------

            // TimerSelect Inizzializzaione per timer
            this.TimerSelect.Tick += new EventHandler(TimerSelect_Tick);
            // -------------------------------------------------------------------------
            
            LabelFeed.Content = Locale.Instance["@_FEED OVERRIDE"];
            LabelSel.Content = Locale.Instance["@_AXIS SELECTED"];
            LabelJog.Content = Locale.Instance["@_JOG AXIS"];

            // Applies the saved style, or UsGreen.xaml when none is stored.
            SetStyle(StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", 0));
        }
        // -------------------------------------------------------------------------

        /// <summary>
        /// Carica gli Style gr associati all'oggetto per la modifica dall'esterno
        /// </summary>
        private void DynamicLoadStyles()
        {
            // At run time the shared PanelStyle replaces the one made in the constructor. In
            // design mode the styles come from the control resources instead.
            if (DesignerProperties.GetIsInDesignMode(this) == false)
            {
                StyleProp.UsStyles MyApps = StyleProp.UsStyles.Instance;
                this.MyPanelStyle = MyApps.MyPanelStyle;
            }
            else // in design mode
            {
                MyCmdObj.UsGridStyle = (Style)this.FindResource("MainGrid");
                MyCmdObj.UsSliderStyle = (Style)this.FindResource("UsSliderStyle");
                MyCmdObj.UsBorderSelector = (Style)this.FindResource("BorderSel");
                MyCmdObj.UsBorderSelector1 = (Style)this.FindResource("BorderSel1");
                MyCmdObj.UsLabelCommandsStyle = (Style)this.FindResource("LabelCommands");
            }

        }
        // -------------------------------------------------------------------------

        private void ShowManualCommands()
        {
            // setta la visibilità della finestra di comandi aggiuntivi
            if (MyManualWindow.Visibility == Visibility.Hidden)
                MyManualWindow.Visibility = System.Windows.Visibility.Visible;
            else
                MyManualWindow.Visibility = System.Windows.Visibility.Hidden;
        }
        // -------------------------------------------------------------------------

        private void BtnMyCmd_Click(object sender, RoutedEventArgs e)
        {
            // MyManualWindow must already exist, which happens only after UsRegisterComponents has
            // been raised.
            ShowManualCommands();
        }
        // -------------------------------------------------------------------------
    }
}

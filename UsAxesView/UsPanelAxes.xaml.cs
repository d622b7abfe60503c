/*
 * Shows axis positions and homing and enable LEDs for a CNC process, choosing the page layout from
 * the configured number of axes. The constructor collects the style-bound elements of its own
 * grid, binds them to a CmdObj and applies the theme named by the environment "Style" key.
 * Assigning IsoUsProcess subscribes to the process events, builds the page and seeds axis names
 * and LED states. Position events are filtered by the current display mode, and the visualization
 * button cycles that mode. Page elements are found by a name prefix plus the axis letter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using StyleProp;
using UsWork;

namespace UsAxesView
{
    /// <summary>
    /// Visualizzazione assi: mostra la pagina PanelNAxes del numero di assi configurato
    /// (quote assolute/relative, home, enable, tipo di visualizzazione)
    /// </summary>
    public partial class UsPanelAxes : UserControl
    {
        /// <summary>
        /// Stays null until IsoUsProcess is assigned, which is why RefreshBtnVisType checks it.
        /// </summary>
        internal IsoUs MyIsoUs;
        internal CmdObj MyCmdObj;
        internal PanelStyle MyPanelStyle;
        /// <summary>
        /// Holds only the elements of this control's own grid; each page's elements come from that
        /// page's SetStyleBinding list.
        /// </summary>
        List<AutomaticSetBinding> MyObjBind = new List<AutomaticSetBinding>();
        /// <summary>
        /// Stays null until IsoUsProcess runs SetPage. RefreshLeds returns early while it is null,
        /// and SetContent looks labels up on it.
        /// </summary>
        Page MyPage;
        Button _BtnVisType;
        ImageSource LedOn;
        ImageSource LedOff;
        /// <summary>
        /// Indexed by axis number, with 8 slots matching _AxisLetter. Home and enable events for
        /// higher indexes are ignored.
        /// </summary>
        bool[] _Home = new bool[8];
        bool[] _Enable = new bool[8];
        // suffisso dei nomi nelle pagine (LabelLblX, LabelRelLblX, ImgHomeX, ...) per indice asse
        static readonly string[] _AxisLetter = { "X", "Y", "Z", "A", "B", "C", "U", "V" };

        /// <summary>
        /// The order matters. Elements are collected and bound first, then DynamicLoadStyles fills
        /// MyPanelStyle, which InitStyle reads. Swapping the last two calls would look up the theme
        /// in a null dictionary.
        /// </summary>
        public UsPanelAxes()
        {
            InitializeComponent();
            MyCmdObj = new CmdObj();
            SetBinding();
            SetAllStyleBinding(MyObjBind);
            DynamicLoadStyles();
            InitStyle();
        }

        public IsoUs IsoUsProcess
        {
            get { return MyIsoUs; }
            set
            {
                MyIsoUs = value;
                // Registers this panel with the process before subscribing, so later style and
                // value events reach it.
                MyIsoUs.UsFrameworkComponents.Add(this);
                MyIsoUs.UsSetStyle += new EventHandler<StyleArgs>(MyIsoUs_UsSetStyle);
                MyIsoUs.AxesDemandValueChanged += new EventHandler<AxesValueArg>(MyIsoUs_AxesDemandValueChanged);
                MyIsoUs.AxesRealValueChanged += new EventHandler<AxesValueArg>(MyIsoUs_AxesRealValueChanged);
                MyIsoUs.AxisHomeChanged += new EventHandler<HomingEnableArgs>(MyIsoUs_AxisHomeChanged);
                MyIsoUs.AxisEnabledChanged += new EventHandler<HomingEnableArgs>(MyIsoUs_AxisEnabledChanged);
                // The page must exist before the loop, because SetContent and RefreshLeds search
                // labels and images on MyPage.
                SetPage(MyIsoUs.UsConfig.NumberOfAxes);
                // The loop is bounded by both the configured count and the 8 letters. With 10
                // configured axes, only X through V are filled and Panel8Axes is shown.
                for (int i = 0; i < MyIsoUs.UsConfig.NumberOfAxes && i < _AxisLetter.Length; i++)
                {
                    SetContent("LabelNameAxis", i, MyIsoUs.UsConfig.AxesName[i]);
                    _Home[i] = MyIsoUs.UsCnCStatusWord.IsStatusHomingAxes[i];
                    _Enable[i] = MyIsoUs.UsCnCStatusWord.IsStatusEnableAxes[i];
                }
                RefreshLeds();
                // Runs after the page, names and LEDs are in place, so any value events it
                // triggers land on the new labels.
                MyIsoUs.ForceEventAxesValue();
            }
        }

        /// <summary>
        /// Chiamata dalle pagine: il bottone cambia il tipo di visualizzazione (teorica, reale, deviazione)
        /// </summary>
        public void SetBtnVisType(Button BtnVisType)
        {
            // Pages call this while SetPage builds them, so MyIsoUs is normally set already;
            // RefreshBtnVisType still checks for null.
            _BtnVisType = BtnVisType;
            _BtnVisType.Click += new RoutedEventHandler(BtnVisType_Click);
            RefreshBtnVisType();
        }

        #region Events
        void MyIsoUs_UsSetStyle(object sender, StyleArgs e)
        {
            SetStyle(e.NameStyle);
        }

        void MyIsoUs_AxesDemandValueChanged(object sender, AxesValueArg e)
        {
            // Demand values are shown in DEMAND_POSITION and DISABLE modes.
            UsMachineParametersCs.AxesVisType _Mode = MyIsoUs.UsMachineParameters.AxesValueMode;
            if (_Mode == UsMachineParametersCs.AxesVisType.DEMAND_POSITION || _Mode == UsMachineParametersCs.AxesVisType.DISABLE)
                ShowValues(e);
        }

        void MyIsoUs_AxesRealValueChanged(object sender, AxesValueArg e)
        {
            // Real values are shown in REAL__POSITION and DEVIATION__POSITION modes, so each mode
            // listens to exactly one of the two sources.
            UsMachineParametersCs.AxesVisType _Mode = MyIsoUs.UsMachineParameters.AxesValueMode;
            if (_Mode == UsMachineParametersCs.AxesVisType.REAL__POSITION || _Mode == UsMachineParametersCs.AxesVisType.DEVIATION__POSITION)
                ShowValues(e);
        }

        void MyIsoUs_AxisHomeChanged(object sender, HomingEnableArgs e)
        {
            if (e.AxisIndex >= _Home.Length) return;
            _Home[e.AxisIndex] = e.Value;
            RefreshLeds();
        }

        void MyIsoUs_AxisEnabledChanged(object sender, HomingEnableArgs e)
        {
            if (e.AxisIndex >= _Enable.Length) return;
            _Enable[e.AxisIndex] = e.Value;
            RefreshLeds();
        }

        void BtnVisType_Click(object sender, RoutedEventArgs e)
        {
            UsMachineParametersCs.AxesVisType _Mode = MyIsoUs.UsMachineParameters.AxesValueMode;
            // Cycles DEMAND to REAL to DEVIATION and back to DEMAND; any other mode, DISABLE
            // included, jumps to DEMAND.
            if (_Mode == UsMachineParametersCs.AxesVisType.DEMAND_POSITION) _Mode = UsMachineParametersCs.AxesVisType.REAL__POSITION;
            else if (_Mode == UsMachineParametersCs.AxesVisType.REAL__POSITION) _Mode = UsMachineParametersCs.AxesVisType.DEVIATION__POSITION;
            else _Mode = UsMachineParametersCs.AxesVisType.DEMAND_POSITION;
            MyIsoUs.UsMachineParameters.AxesValueMode = _Mode;
            RefreshBtnVisType();
            // Called after the mode change, so the labels are refilled from the newly selected
            // source.
            MyIsoUs.ForceEventAxesValue();
        }
        #endregion

        #region Methods
        void SetPage(int NrAxes)
        {
            List<AutomaticSetBinding> _PageBind;
            // Picks the page by axis count: 0 to 2 axes use Panel2Axes, 3 to 7 use their own page,
            // and 8 or more use Panel8Axes. The page bindings use the same CmdObj, so a theme
            // change also restyles page elements.
            if (NrAxes <= 2) { Panel2Axes _P = new Panel2Axes(this); MyPage = _P; _PageBind = _P.SetStyleBinding; }
            else if (NrAxes == 3) { Panel3Axes _P = new Panel3Axes(this); MyPage = _P; _PageBind = _P.SetStyleBinding; }
            else if (NrAxes == 4) { Panel4Axes _P = new Panel4Axes(this); MyPage = _P; _PageBind = _P.SetStyleBinding; }
            else if (NrAxes == 5) { Panel5Axes _P = new Panel5Axes(this); MyPage = _P; _PageBind = _P.SetStyleBinding; }
            else if (NrAxes == 6) { Panel6Axes _P = new Panel6Axes(this); MyPage = _P; _PageBind = _P.SetStyleBinding; }
            else if (NrAxes == 7) { Panel7Axes _P = new Panel7Axes(this); MyPage = _P; _PageBind = _P.SetStyleBinding; }
            else { Panel8Axes _P = new Panel8Axes(this); MyPage = _P; _PageBind = _P.SetStyleBinding; }
            SetAllStyleBinding(_PageBind);
            FramePanel.Content = MyPage;
        }

        void ShowValues(AxesValueArg e)
        {
            // in deviazione la quota mostrata è l'errore di inseguimento
            string[] _Abs = MyIsoUs.UsMachineParameters.AxesValueMode == UsMachineParametersCs.AxesVisType.DEVIATION__POSITION ? e.FormatSpaceErr : e.FormatRealValue;
            // Relative values always come from Format, whatever the display mode.
            string[] _Rel = e.Format;
            for (int i = 0; i < _Abs.Length && i < _AxisLetter.Length; i++)
            {
                // Bit i of Mask selects axis i. For example, Mask 5 (binary 101) updates only X
                // and Z.
                if ((e.Mask & (1 << i)) == 0) continue;
                SetContent("LabelLbl", i, _Abs[i]);
                SetContent("LabelRelLbl", i, _Rel[i]);
            }
        }

        void SetContent(string _Name, int _Axis, object _Value)
        {
            // Builds the element name from the prefix and the axis letter, e.g. "LabelLbl" plus
            // "Y" for index 1. A name absent from the page is skipped.
            Label _Label = MyPage.FindName(_Name + _AxisLetter[_Axis]) as Label;
            if (_Label != null) _Label.Content = _Value;
        }

        void RefreshLeds()
        {
            if (MyPage == null) return;
            // Walks all 8 letters; on pages with fewer axes, FindName returns null for the missing
            // ones and they are skipped.
            for (int i = 0; i < _AxisLetter.Length; i++)
            {
                Image _Img = MyPage.FindName("ImgHome" + _AxisLetter[i]) as Image;
                if (_Img != null) _Img.Source = _Home[i] ? LedOn : LedOff;
                _Img = MyPage.FindName("ImgEnable" + _AxisLetter[i]) as Image;
                if (_Img != null) _Img.Source = _Enable[i] ? LedOn : LedOff;
            }
        }

        void RefreshBtnVisType()
        {
            if (_BtnVisType == null || MyIsoUs == null) return;
            UsMachineParametersCs.AxesVisType _Mode = MyIsoUs.UsMachineParameters.AxesValueMode;
            // The button is disabled in DISABLE mode. Its text is the Locale entry "@_" plus the
            // enum name, e.g. "@_DEMAND_POSITION".
            _BtnVisType.IsEnabled = _Mode != UsMachineParametersCs.AxesVisType.DISABLE;
            _BtnVisType.Content = Locale.Instance["@_" + _Mode.ToString()];
        }
        #endregion

        #region Style
        void InitStyle()
        {
            if (DesignerProperties.GetIsInDesignMode(this)) return;
            // Falls back to "UsGreen.xaml" when the environment has no Style value. That name is
            // the file-name key used by PanelStyle, matched ignoring case.
            SetStyle(UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", 0));
        }

        void SetStyle(string NameStyle)
        {
            if (DesignerProperties.GetIsInDesignMode(this)) return;
            // The Dictionary indexer throws KeyNotFoundException when no loaded theme file has
            // this name.
            ResourceDictionary _Dict = MyPanelStyle[NameStyle];
            MyCmdObj.UsGridStyle = (Style)_Dict["MainGridStyle"];
            MyCmdObj.UsBorderStyle = (Style)_Dict["BorderStyle"];
            MyCmdObj.UsLabelStyle = (Style)_Dict["LabelStyle"];
            MyCmdObj.UsBorderNameAxesStyle = (Style)_Dict["BorderNameAxesStyle"];
            MyCmdObj.UsLabelNameAxesStyle = (Style)_Dict["LabelNameAxesStyle"];
            MyCmdObj.UsLabelHomeStyle = (Style)_Dict["LabelHomeStyle"];
            MyCmdObj.UsButtonCommandsStyle = (Style)_Dict["ButtonCommandsStyle"];
            try
            {
                // LED file names are stored as the Content of the "LedOn" and "LedOff" Labels in
                // the theme. They are resolved under the process's current directory in
                // UsStyles\Images, and any failure is rethrown as a plain Exception carrying the
                // original message.
                LedOn = new BitmapImage(new Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" + ((Label)_Dict["LedOn"]).Content.ToString(), UriKind.Absolute));
                LedOff = new BitmapImage(new Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" + ((Label)_Dict["LedOff"]).Content.ToString(), UriKind.Absolute));
            }
            catch (Exception ee)
            {
                throw new Exception("UsAxesView Image Load Error: " + ee.Message);
            }
            // Re-sets the LED images so that images already shown switch to the new theme's files.
            RefreshLeds();
        }

        void DynamicLoadStyles()
        {
            MyPanelStyle = UsStyles.Instance.MyPanelStyle;
        }

        void SetBinding()
        {
            GetAllBinding MyGetAllBinding = new GetAllBinding(MyGrid, MyObjBind);
        }

        void SetAllStyleBinding(List<AutomaticSetBinding> MyList)
        {
            for (int i = 0; i < MyList.Count; i++)
            {
                // Each element gets its Style from the CmdObj property named by BindingName. The
                // Source is set explicitly, and the DataContext is also pointed at MyCmdObj.
                Binding MyBinding = new Binding(MyList[i].BindingName);
                MyBinding.Source = MyCmdObj;
                FrameworkElement MyControl = MyList[i].GetObjType as FrameworkElement;
                MyControl.DataContext = MyCmdObj;
                MyControl.SetBinding(FrameworkElement.StyleProperty, MyBinding);
            }
        }
        #endregion
    }
}

/*
 * Shows machine status as a panel of labels: flags such as movement, origin, offset, external
 * override, G90/G91, M code and second limits are painted with "on" or "off" brushes, and feed,
 * speed, override, tool, head and G43 length are shown as text. The constructor collects the
 * styled elements from MyGrid and binds their Style to properties of MyCmdObj, then applies the
 * saved style. Assigning IsoUsProcess subscribes handlers to the IsoUs events. Each handler caches
 * its flag in a field and repaints one label. SetStyle swaps the brushes and the G43 storyboard,
 * then repaints every label from those cached fields.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;
using StyleProp;
using UsWork;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using CmdObj = UsExtendedPanelJog.CmdObj;

namespace UsMonitor
{
    /// <summary>
    /// Interaction logic for UsMonitorPanel.xaml
    /// </summary>
    public partial class UsMonitorPanel : UserControl
    {
        /// <summary>
        /// Flash storyboard for LabelG43, started and stopped by the G43 and tool-length handlers;
        /// SetStyle replaces it with a clone targeted at LabelG43.
        /// </summary>
        internal Storyboard LabelG43Animation = new Storyboard();
        /// <summary>
        /// Keeps the storyboard taken from the style dictionary; only its clone gets a target, so
        /// the dictionary entry itself is left untargeted.
        /// </summary>
        internal Storyboard LabelG43AnimationClone = new Storyboard();

        /// <summary>
        /// Order matters: MyCmdObj must exist before the bindings use it as source, SetBinding must
        /// fill MyObjBind before SetAllStyleBinding reads it, and DynamicLoadStyles must install
        /// the shared PanelStyle before InitStyle calls SetStyle.
        /// </summary>
        public UsMonitorPanel()
        {
            InitializeComponent();

            MyCmdObj = new CmdObj();
            MyPanelStyle = new PanelStyle();

            SetBinding();

            SetAllStyleBinding(MyObjBind);

            DynamicLoadStyles();

            InitStyle();
        }

        /// <summary>
        /// The setter does all the wiring to the process: it registers this control, subscribes
        /// every handler and initialises the override and tool labels. The click handlers use
        /// MyIsoUs.Tag as the popup owner window, so this must be set before they run.
        /// </summary>
        public IsoUs IsoUsProcess
        {
            get { return MyIsoUs; }
            set
            {
                MyIsoUs = value;
                MyIsoUs.UsFrameworkComponents.Add(this);
                MyIsoUs.UsSetStyle += new EventHandler<StyleArgs>(MyIsoUs_UsSetStyle);
                MyIsoUs.AxesMoveChanged += new EventHandler<BoolArgs>(MyIsoUs_AxesMoveChanged);
                MyIsoUs.AxesOriginsValueChanged += new EventHandler<OffsetArgs>(MyIsoUs_AxesOriginsValueChanged);
                MyIsoUs.AxesOffsetValueChanged += new EventHandler<OffsetArgs>(MyIsoUs_AxesOffsetValueChanged);
                MyIsoUs.EnableExtOverrideChanged += new EventHandler<BoolArgs>(MyIsoUs_EnableExtOverrideChanged);
                MyIsoUs.AbsRelChanged += new EventHandler<BoolArgs>(MyIsoUs_AbsRelChanged);
                MyIsoUs.M_CnC_ExecuteChanged += new EventHandler<Mcnc>(MyIsoUs_M_CnC_ExecuteChanged);
                MyIsoUs.FeedAxesChanged += new EventHandler<FeedArgs>(MyIsoUs_FeedAxesChanged);
                MyIsoUs.OverrideValueChanged += new EventHandler<OverrideArgs>(MyIsoUs_OverrideValueChanged);
                MyIsoUs.SpeedSpindleChanged += new EventHandler<FeedArgs>(MyIsoUs_SpeedSpindleChanged);
                MyIsoUs.TabToolChanged += new EventHandler<GenArgs>(MyIsoUs_TabToolChanged);
                MyIsoUs.ToolLengthChanged += new System.EventHandler<GenArgs>(MyIsoUs_ToolLengthChanged);
                MyIsoUs.G43Changed += new System.EventHandler<bool>(MyIsoUs_G43Changed);
                MyIsoUs.Us2ndLimitsChanged += new EventHandler<bool>(MyIsoUs_Us2ndLimitsChanged);
                MyIsoUs.HeadOffsetValueChanged += new EventHandler<OffsetArgs>(MyIsoUs_HeadOffsetValueChanged);
                // Reads the current external override state so the label is correct before any
                // change event arrives.
                InitOverride();

                LabelLblT.Content = MyIsoUs.UsToolsHeadsTable.SelectToolTable.ToString();

                MyIsoUs.RealFeedAxesChanged += new EventHandler<FeedArgs>(MyIsoUs_RealFeedAxesChanged);

                // The timer is only started and stopped by the second-limits handler; a 500 ms
                // tick gives a one-second on/off blink cycle.
                TimerFlash.Tick += new EventHandler(TimerFlash_Tick);
                TimerFlash.Interval = new TimeSpan(0, 0, 0, 0, 500);
            }
        }

        private DispatcherTimer TimerFlash = new DispatcherTimer();
        /// <summary>
        /// Blinks Label2ndLimits by comparing its Background by reference to LedOn and swapping to
        /// the other brush pair; if the label holds any other brush, it is switched to the on
        /// state.
        /// </summary>
        private void TimerFlash_Tick(object sender, EventArgs e)
        {
            if (Label2ndLimits.Background == LedOn)
            {
                Label2ndLimits.Background = LedOff;
                Label2ndLimits.Foreground = LedOff_F;
            }
            else
            {
                Label2ndLimits.Background = LedOn;
                Label2ndLimits.Foreground = LedOn_F;
            }
        }

        /// <summary>
        /// A head value of -1 is shown as is. Otherwise a suspended head offset adds the "D*"
        /// prefix, e.g. head 3 shows "D*3".
        /// </summary>
        private void MyIsoUs_HeadOffsetValueChanged(object sender, OffsetArgs e)
        {
            if (MyIsoUs.UsToolsHeadsTable.SelectHead == -1)
            {
                LabelLblH.Content = MyIsoUs.UsToolsHeadsTable.SelectHead;
                return;
            }

            if (MyIsoUs.UsOffsetAndOrigins.HeadOffsetSuspend)
                LabelLblH.Content = "D*" + MyIsoUs.UsToolsHeadsTable.SelectHead;
            else
                LabelLblH.Content = MyIsoUs.UsToolsHeadsTable.SelectHead;
        }

        /// <summary>
        /// When G43 becomes active, LabelG43 flashes and shows the length read from VarCpu[0],
        /// formatted with NewProvider. When it becomes inactive, only the flash stops and the last
        /// text stays.
        /// </summary>
        private void MyIsoUs_G43Changed(object sender, bool e)
        {
            if (e)
            {
                LabelG43Animation.Begin();
                double value = MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].CorrettoreLungh.Lunghezza;
                LabelLblG43.Content = value.ToString(MyIsoUs.NewProvider);
            }
            else
                LabelG43Animation.Stop();
        }

        /// <summary>
        /// The flag is cached for RefreshLabel. The label is painted before the timer changes, so
        /// when the flag is off the blinking stops on the off brushes.
        /// </summary>
        private void MyIsoUs_Us2ndLimitsChanged(object sender, bool e)
        {
            _Us2ndLimits = e;

            RefreshSingleLabel(Label2ndLimits, e);

            if (e)
                TimerFlash.Start();
            else
                TimerFlash.Stop();
        }

        /// <summary>
        /// Converts the raw length to units by dividing by AxesResolution, e.g. 12500 with
        /// resolution 1000 shows 12.5. The text is written only while tool length is not activated,
        /// with a "D*" prefix and the flash stopped; when activated, the G43 handler owns the
        /// label.
        /// </summary>
        private void MyIsoUs_ToolLengthChanged(object sender, GenArgs e)
        {
            double value = e.Value;
            value /= MyIsoUs.UsAxesValue.AxesResolution;
            if (!MyIsoUs.UsToolInfo.IsToolLengthActivated)
            {
                LabelLblG43.Content = "D*" + value.ToString(MyIsoUs.NewProvider);
                LabelG43Animation.Stop();
            }
        }

        private void MyIsoUs_TabToolChanged(object sender, GenArgs e)
        {
            LabelLblT.Content = e.Value;
        }

        private void MyIsoUs_SpeedSpindleChanged(object sender, FeedArgs e)
        {
            LabelLblSpeed.Content = e.Value;
        }

        private void MyIsoUs_OverrideValueChanged(object sender, OverrideArgs e)
        {
            // The percentage is converted to an int and shown with a suffix, e.g. 100 becomes "100
            // %".
            int value = Convert.ToInt32(e.PercValue);
            LabelLblOw.Content = value.ToString() + " %";
        }

        /// <summary>
        /// One flag lights both M-code labels; the number is cached so RefreshMNumber can show it
        /// only while the flag is on.
        /// </summary>
        private void MyIsoUs_M_CnC_ExecuteChanged(object sender, Mcnc e)
        {
            _Mcn = e.Value;
            _MNumber = e.Mnumber;
            RefreshSingleLabel(LabelMcn, _Mcn);
            RefreshSingleLabel(LabelNrMcnc, _Mcn);
            RefreshMNumber();
        }

        private void MyIsoUs_FeedAxesChanged(object sender, FeedArgs e)
        {
            LabelLblFeed.Content = e.Format;
        }

        private void MyIsoUs_RealFeedAxesChanged(object sender, FeedArgs e)
        {
            LabelLblRealFeed.Content = e.Format;
        }

        /// <summary>
        /// G90 and G91 are painted from the same flag with opposite values, so exactly one of them
        /// is lit.
        /// </summary>
        private void MyIsoUs_AbsRelChanged(object sender, BoolArgs e)
        {
            _AbsRel = e.Value;
            RefreshSingleLabel(LabelG90, !_AbsRel);
            RefreshSingleLabel(LabelG91, _AbsRel);
        }

        private void MyIsoUs_EnableExtOverrideChanged(object sender, BoolArgs e)
        {
            _ExtOw = e.Value;
            RefreshSingleLabel(LabelExtOw, _ExtOw);
        }

        private void MyIsoUs_AxesMoveChanged(object sender, BoolArgs e)
        {
            _Move = e.Value;
            RefreshSingleLabel(LabelMove, _Move);
        }

        /// <summary>
        /// The origin state is copied into _SaveOrigin, which gates clicks on LabelOrigin. While
        /// active, an open popup is refreshed. When inactive, the popup is closed and cleared so a
        /// later click opens a new one.
        /// </summary>
        private void MyIsoUs_AxesOriginsValueChanged(object sender, OffsetArgs e)
        {
            _Origin = MyIsoUs.UsOffsetAndOrigins.IsOrigins;
            _SaveOrigin = _Origin;
            if (_Origin)
            {
                LabelOrigin.Cursor = Cursors.Hand;
                LabelOrigin.ToolTip = Locale.Instance["@_SHOW VALUES"];
                if (MyShowOrigins != null)
                    MyShowOrigins.SetOrigins();
            }
            else
            {
                LabelOrigin.Cursor = Cursors.Arrow;
                LabelOrigin.ToolTip = "";
                if (MyShowOrigins != null)
                {
                    MyShowOrigins.Close();
                    MyShowOrigins = null;
                }
            }

            RefreshSingleLabel(LabelOrigin, _Origin);
        }

        /// <summary>
        /// Same pattern as the origin handler, but for the offset state, LabelOffset and
        /// MyShowOffset.
        /// </summary>
        private void MyIsoUs_AxesOffsetValueChanged(object sender, OffsetArgs e)
        {
            _Offset = MyIsoUs.UsOffsetAndOrigins.IsOffset;
            _SaveOffset = _Offset;
            if (_Offset)
            {
                LabelOffset.Cursor = Cursors.Hand;
                LabelOffset.ToolTip = Locale.Instance["@_SHOW VALUES"];

                if (MyShowOffset != null)
                    MyShowOffset.SetOffset();
            }
            else
            {
                LabelOffset.Cursor = Cursors.Arrow;
                LabelOffset.ToolTip = "";
                if (MyShowOffset != null)
                {
                    MyShowOffset.Close();
                    MyShowOffset = null;
                }
            }

            RefreshSingleLabel(LabelOffset, _Offset);
        }

        private void MyIsoUs_UsSetStyle(object sender, StyleArgs e)
        {
            SetStyle(e.NameStyle);
        }

        /// <summary>
        /// Non-null while the offset popup is open; the click handler below toggles it.
        /// </summary>
        ShowOrigins MyShowOffset = null;
        /// <summary>
        /// Ignores clicks unless offsets are active; otherwise it closes the open popup or opens
        /// one at the panel's screen position.
        /// </summary>
        private void LabelOffset_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!_SaveOffset)
                return;
            if (MyShowOffset != null)
            {
                MyShowOffset.Close();
                MyShowOffset = null;
            }
            else
            {
                Point position = GetPosition();

                // The second argument distinguishes this popup (0) from the origin (1) and head
                // (2) ones.
                MyShowOffset = new ShowOrigins(this, 0, position);
                MyShowOffset.Owner = (Window)MyIsoUs.Tag;
                MyShowOffset.Show();
            }
        }

        ShowOrigins MyShowOrigins = null;
        /// <summary>
        /// Same toggle as the offset click, gated by _SaveOrigin and using mode 1.
        /// </summary>
        private void LabelOrigin_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!_SaveOrigin)
                return;
            if (MyShowOrigins != null)
            {
                MyShowOrigins.Close();
                MyShowOrigins = null;
            }
            else
            {
                Point position = GetPosition();

                MyShowOrigins = new ShowOrigins(this, 1, position);
                MyShowOrigins.Owner = (Window)MyIsoUs.Tag;
                MyShowOrigins.Show();
            }
        }

        private void LabelExtOw_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only flips the process setting; the label is not repainted here, only in the
            // EnableExtOverrideChanged handler.
            MyIsoUs.UsOverrideFeed.ExternalOverrideFeed = !MyIsoUs.UsOverrideFeed.ExternalOverrideFeed;
        }

        /// <summary>
        /// Shares MyShowOrigins with the origin click and has no gate, so a click on either label
        /// closes whichever of the two popups is open.
        /// </summary>
        private void LabelH_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (MyShowOrigins != null)
            {
                MyShowOrigins.Close();
                MyShowOrigins = null;
            }
            else
            {
                Point position = GetPosition();

                MyShowOrigins = new ShowOrigins(this, 2, position);
                MyShowOrigins.Owner = (Window)MyIsoUs.Tag;
                MyShowOrigins.Show();
            }
        }

        private void InitOverride()
        {
            LabelExtOw.ToolTip = Locale.Instance["@_SET RES EXTERNAL OVERRIDE"];

            _ExtOw = MyIsoUs.UsOverrideFeed.ExternalOverrideFeed;

            RefreshSingleLabel(LabelExtOw, _ExtOw);
        }

        /// <summary>
        /// Returns the screen position of the TestMis element's top-left corner in
        /// device-independent units, e.g. pixel point (300,150) at 150% scaling becomes (200,100).
        /// The control must be shown, because FromVisual returns null otherwise.
        /// </summary>
        private Point GetPosition()
        {
            Point p = this.TestMis.PointToScreen(new Point(0, 0));
            PresentationSource source = PresentationSource.FromVisual(this);
            Point p2 = source.CompositionTarget.TransformFromDevice.Transform(p);
            return p2;
        }

        #region Refresh Label

        /// <summary>
        /// Repaints every indicator from the cached flags; SetStyle calls it so the labels pick up
        /// the new brushes.
        /// </summary>
        private void RefreshLabel()
        {
            RefreshSingleLabel(LabelMove, _Move);
            RefreshSingleLabel(LabelOrigin, _Origin);
            RefreshSingleLabel(LabelOffset, _Offset);
            RefreshSingleLabel(LabelExtOw, _ExtOw);
            RefreshSingleLabel(LabelG90, !_AbsRel);
            RefreshSingleLabel(LabelG91, _AbsRel);
            RefreshSingleLabel(LabelMcn, _Mcn);
            RefreshSingleLabel(LabelNrMcnc, _Mcn);
            RefreshSingleLabel(Label2ndLimits, _Us2ndLimits);
            RefreshMNumber();
        }

        /// <summary>
        /// When no M code is executing, the number label shows "..." instead of the last number.
        /// </summary>
        private void RefreshMNumber()
        {
            if (!_Mcn)
                LabelNrMcnc.Content = "...";
            else
                LabelNrMcnc.Content = _MNumber;
        }

        /// <summary>
        /// Paints a label with the current style's on or off brush pair; the brushes must already
        /// be set by SetStyle.
        /// </summary>
        private void RefreshSingleLabel(Label _Label, bool _State)
        {
            if (_State)
            {
                _Label.Background = LedOn;
                _Label.Foreground = LedOn_F;
            }
            else
            {
                _Label.Background = LedOff;
                _Label.Foreground = LedOff_F;
            }
        }

        /// <summary>
        /// Last known states, kept so labels can be repainted after a style change without querying
        /// the process.
        /// </summary>
        private bool _Move = false;
        private bool _ExtOw = false;
        private bool _Mcn = false;
        private bool _Origin = false;
        private bool _Offset = false;
        private bool _AbsRel = false;
        private bool _Us2ndLimits;
        private int _MNumber;
        /// <summary>
        /// Copies of the origin and offset flags that gate the popup clicks.
        /// </summary>
        private bool _SaveOrigin = false;
        private bool _SaveOffset = false;
        #endregion

        /// <summary>
        /// Skipped in the designer. Sets the localized captions and applies the style name stored
        /// in the environment, defaulting to "UsGreen.xaml".
        /// </summary>
        private void InitStyle()
        {
            if (DesignerProperties.GetIsInDesignMode(this))
                return;
            //Init Label Monitor

            LabelMove.Content = Locale.Instance["@_MOVE"];
            LabelOrigin.Content = Locale.Instance["@_ORIGIN"];
            LabelOffset.Content = Locale.Instance["@_OFFSET"];
            LabelExtOw.Content = Locale.Instance["@_EXT OW"];

            SetStyle(UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", 0));
        }

        /// <summary>
        /// Saves the chosen name first, then reads the named resources. Assigning the MyCmdObj
        /// style properties restyles the bound elements through the bindings made in
        /// SetAllStyleBinding. The brush pairs come from the Background and Foreground of the LedOn
        /// and LedOff sample labels. RefreshLabel runs last so it sees both pairs.
        /// </summary>
        private void SetStyle(string NameStyle)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
                return;
            UsStyles.Instance.MyUsEnvironment.SetValue("Style", NameStyle, 0);

            MyCmdObj.UsGridStyle = (Style)(MyPanelStyle[NameStyle])["MainGridStyle"];
            MyCmdObj.UsLabelStyle = (Style)(MyPanelStyle[NameStyle])["LabelMonitorStyle"];
            MyCmdObj.UsBorderStyle = (Style)(MyPanelStyle[NameStyle])["BorderMonitorStyle"];
            Label label = (Label)(MyPanelStyle[NameStyle])["UsMonitorLedOff"];
            LedOff = label.Background;
            LedOff_F = label.Foreground;
            MyCmdObj.UsBorderStyle1 = (Style)(MyPanelStyle[NameStyle])["BorderStyle"];
            MyCmdObj.UsLabelStyle1 = (Style)(MyPanelStyle[NameStyle])["LabelStyle"];
            LabelG43AnimationClone = (Storyboard)(MyPanelStyle[NameStyle])["LabelFlash"];
            // A fresh clone is made on each style change and targeted at LabelG43, replacing the
            // previous storyboard.
            LabelG43Animation = LabelG43AnimationClone.Clone();
            Storyboard.SetTarget(LabelG43Animation, LabelG43);
            label = (Label)(MyPanelStyle[NameStyle])["UsMonitorLedOn"];
            LedOn = label.Background;
            LedOn_F = label.Foreground;
            RefreshLabel();
        }

        internal IsoUs MyIsoUs;
        internal CmdObj MyCmdObj;
        internal PanelStyle MyPanelStyle;
        private Brush LedOn;
        private Brush LedOff;
        private Brush LedOn_F;
        private Brush LedOff_F;
        /// <summary>
        /// At run time it replaces the PanelStyle created in the constructor with the one shared by
        /// the UsStyles singleton. In the designer it takes styles from this control's own
        /// resources instead.
        /// </summary>
        private void DynamicLoadStyles()
        {
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                UsStyles MyUsStyles = UsStyles.Instance;
                MyPanelStyle = MyUsStyles.MyPanelStyle;
            }
            else
            {
                //Design Mode
                MyCmdObj.UsGridStyle = (Style)this.FindResource("MainGrid");
                MyCmdObj.UsBorderStyle = (Style)this.FindResource("BorderStyle");
                MyCmdObj.UsBorderStyle1 = (Style)this.FindResource("BorderLabelStyle1");
                MyCmdObj.UsLabelStyle = (Style)this.FindResource("LabelStyle");
                MyCmdObj.UsLabelStyle1 = (Style)this.FindResource("LabelAxesStyle1");
            }
        }

        /// <summary>
        /// Filled by GetAllBinding with the elements whose Style follows MyCmdObj.
        /// </summary>
        private List<AutomaticSetBinding> MyObjBind = new List<AutomaticSetBinding>();
        private void SetBinding()
        {
            // The constructor call fills MyObjBind from MyGrid; the object itself is not kept.
            GetAllBinding MyGetAllBinding = new GetAllBinding(MyGrid, MyObjBind);
        }

        /// <summary>
        /// For each collected entry, binds the element's Style to the MyCmdObj property named by
        /// BindingName. For example, an entry named UsLabelStyle would follow the LabelMonitorStyle
        /// that SetStyle assigns.
        /// </summary>
        private void SetAllStyleBinding(List<AutomaticSetBinding> MyList)
        {
            for (int Ctn = 0; Ctn < MyList.Count; Ctn++)
            {
                Binding binding = new Binding(MyList[Ctn].BindingName);
                binding.Source = MyCmdObj;
                FrameworkElement MyObj = MyList[Ctn].GetObjType as FrameworkElement;
                MyObj.DataContext = MyCmdObj;
                MyObj.SetBinding(FrameworkElement.StyleProperty, binding);
            }
        }
    }
}

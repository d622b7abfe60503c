/*
 * Hosts a HelixToolkit 3D viewport that draws the toolpath produced by the interpreter's
 * simulation and lets the user inspect it. Setting IsoUsProcess starts everything: SetDelegate
 * wires the simulation's drawing delegates to a DrawCs instance, and InitIsoUs loads per-CNC
 * settings, builds the cursor and applies the stored style. After that, axis and head-offset
 * events move the cursor live, and mouse hits on the viewport show coordinates, highlight segments
 * and jump the G-code editor to the matching line. Most properties write their value back to
 * UsStyles.Instance.MyUsEnvironment under the CNC index, so later loads get it back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using HelixToolkit.Wpf;
using System.Windows.Media.Media3D;
using StyleProp;
using System.Windows.Data;
using UsWork;
using System.Windows.Media.Animation;
using UsGcodeEditor;
using static GalmeNex.VcpuCore;
using System.Windows.Input;
using System.Threading;


namespace UsSimulation {
    public partial class Simulation3D : UserControl {

        /// <summary>
        /// Cursor kinds the user can pick; the UsCursorType setter turns each value into a concrete
        /// cursor object and stores its name as text in the environment.
        /// </summary>
        public enum UsCursorTypeDef {
            RealTool,
            Pointer,
            Blade,
            RTCP
        }

        /// <summary>
        /// Backing fields for the segment colours; each setter stores the colour and writes it out
        /// as "R,G,B" text.
        /// </summary>
        private Color _DrawG0Color;
        private Color _DrawG1Color;
        private Color _DrawG2Color;
        private Color _DrawG3Color;
        private Color _DrawOffsetColor;
        /// <summary>
        /// A stored value of 0,1,2 is a marker meaning "use the style's background brush" rather
        /// than a real colour; see the CanvasBackGroundColor setter and SetStyle.
        /// </summary>
        private Color _CanvasBackGroundColor;

        /// <summary>
        /// Holds the bindable styles, checkbox colours, visibility and check states that the XAML
        /// elements bind to; it is MyGrid's DataContext.
        /// </summary>
        internal CmdObj MyCmdObj;
        internal PanelStyle MyPanelStyle;
        /// <summary>
        /// Default "R,G,B" strings for the 16 tool layers, filled by GetEnvironement and used when
        /// no value is stored.
        /// </summary>
        internal String[] _DefColorT;
        internal IsoUs MyIsoUs;
        public DrawCs UsDraw;
        internal Simulation.SimulIso MySimula;
        /// <summary>
        /// Segment buffers whose AxisPoints arrays InitIsoUs sizes to the configured number of
        /// axes.
        /// </summary>
        internal PointsG0G1 SegmentPointG0G1;
        internal PointsG2G3 SegmentPointG2G3;
        /// <summary>
        /// UI synchronization context captured on the constructing thread.
        /// </summary>
        internal SynchronizationContext mContext;

        /// <summary>
        /// Style background brush kept so the 0,1,2 marker colour can be mapped back to it; null
        /// until SetStyle has run once.
        /// </summary>
        internal Brush _CanvasDefaultColor = null;
        private bool _ButtonExtendVisibility;
        internal UsEditor MyGcodeEditor;
        internal UsGetElement MyGetElement;
        internal UsHighLights MyHighLights;
        private bool _ButtonZoomVisibility;
        /// <summary>
        /// Current cursor kind; MyCursor is the live object built from it and is replaced whenever
        /// the kind is set.
        /// </summary>
        private UsCursorTypeDef _UsCursorType;
        internal IUsCursor MyCursor;

        internal GeneralSettingsWin MySettings;
        internal UsRealTimeMarker MyRealTimeMarker;
        internal UsMarker MyMarker;

        /// <summary>
        /// Stored arc resolution, limited by its setter to 1, 4, 8, 16 or 32.
        /// </summary>
        private int _ArcResolution;
        private String _MeshMaterial;
        /// <summary>
        /// Stored lathe resolution, limited by its setter to one of five fixed steps.
        /// </summary>
        private Double _LatheResolution;

        public UsRotateSimulation MyRotateSimulation;
        public UsPreviewParams MyUsPreviewParams;
        public UsSimulationUtility MyUsUtility;

        /// <summary>
        /// One entry per tool layer (16 once GetEnvironement has run), holding colour and
        /// visibility; checkbox Tags index into it.
        /// </summary>
        internal LayerTcs[] LayerParameters;
        /// <summary>
        /// Staged visibility and check state for the 16 layer checkboxes; changes reach the UI only
        /// after CkVisibilityUpdate or CkIsCheckedUpdate.
        /// </summary>
        private Visibility[] _CkVis;
        private Boolean[] _CkIsChecked;

        /// <summary>
        /// Image brushes reused by SetStyle, which only swaps their ImageSource when the style
        /// changes.
        /// </summary>
        private ImageBrush _BtnZoomSimulation = new ImageBrush();
        private ImageBrush _BtnZoomIn = new ImageBrush();
        private ImageBrush _BtnZoomOut = new ImageBrush();
        private ImageBrush _BtnZoomToFit = new ImageBrush();
        private ImageBrush _BtnCursorSx = new ImageBrush();
        private ImageBrush _BtnCursorDx = new ImageBrush();
        private ImageBrush _BtnPipe = new ImageBrush();
        private ImageBrush _ImgPan = new ImageBrush();
        private ImageBrush _ImgShowOrigins = new ImageBrush();
        private ImageBrush _ImgRotate = new ImageBrush();
        private ImageBrush _ImgShowLine = new ImageBrush();
        private ImageBrush _ImgShowLineCursor = new ImageBrush();
        private ImageBrush _BtnConfig = new ImageBrush();

        internal GridLinesVisual3D MyGridLines = new GridLinesVisual3D();
        internal SunLight MySun = new SunLight();
        internal ThreePointLights My3P = new ThreePointLights();

        /// <summary>
        /// Elements whose Style is bound to a named MyCmdObj property; filled by SetBinding and
        /// then bound by SetAllStyleBinding.
        /// </summary>
        private List<AutomaticSetBinding> MyObjBind = new List<AutomaticSetBinding>();

        /// <summary>
        /// Flashing animations for the six limit labels; SetStyle replaces them with a style
        /// storyboard and clones of it.
        /// </summary>
        internal Storyboard LblXminAnimation = new Storyboard();
        internal Storyboard LblXmaxAnimation = new Storyboard();
        internal Storyboard LblYminAnimation = new Storyboard();
        internal Storyboard LblYmaxAnimation = new Storyboard();
        internal Storyboard LblZminAnimation = new Storyboard();
        internal Storyboard LblZmaxAnimation = new Storyboard();

        /// <summary>
        /// Checkboxes that act as one exclusive mouse mode (pan, rotate, show origins);
        /// ResetCheckBox unchecks the others.
        /// </summary>
        private List<CheckBox> _ListCheckBox = new List<CheckBox>();

        /// <summary>
        /// True while the configuration context menu was opened by BtnConfig, so the next click on
        /// it closes it instead.
        /// </summary>
        private Boolean _ContextMenu = false;
        /// <summary>
        /// Head offset in drawing units, subtracted from every incoming axis value before the
        /// cursor and drawing are moved.
        /// </summary>
        private Point3D _HeadOffsetRun = new Point3D(0, 0, 0);

        /// <summary>
        /// The open pipe-diameter dialog, if any; while it is non-null a second dialog is not
        /// opened.
        /// </summary>
        internal SetPipeDiameter MySetPipeDiameter = null;
        internal Boolean LayerShowFirstTime = true;
        /// <summary>
        /// Number of add-in elements placed on the simulation toolbar; SimulationAddInToolBar stops
        /// at 6.
        /// </summary>
        private Int32 _ToolBarPos = 0;
        private Boolean _AllowsExtendVisibility = false;

        public List<Grid> GridZoom = new List<Grid>();
        /// <summary>
        /// Saved column and row sizes while the simulation area is expanded; null means the normal
        /// layout is showing.
        /// </summary>
        private GridLength[] _ZoomGrid = null;

        /// <summary>
        /// Only UI-level setup happens here; nothing that needs MyIsoUs can run until IsoUsProcess
        /// is assigned.
        /// </summary>
        public Simulation3D() {
            InitializeComponent();
            mContext = SynchronizationContext.Current;

            MyCmdObj = new CmdObj();
            MyGrid.DataContext = MyCmdObj;
            MyPanelStyle = new PanelStyle();

            // Bindings must be collected before SetAllStyleBinding binds them, and
            // DynamicLoadStyles then swaps MyPanelStyle for the shared style set outside the
            // designer.
            SetBinding();
            SetAllStyleBinding(MyObjBind);
            DynamicLoadStyles();
            SetToolTip();
            Translate();

            SetCheckBoxList();
            
            IsSimulation = false;
            MyRotateSimulation = new UsRotateSimulation(this);

            // The pan gesture is set here as well because CheckPan_Checked skips its work when it
            // runs before the viewport is available.
            if (CheckPan.IsChecked == true) MyViewport3D.PanGesture = new MouseGesture(MouseAction.LeftClick);

            // Sized to 16 to match the 16 tool layers; HideAllCk then hides every layer checkbox
            // and publishes that state.
            _CkVis = new Visibility[16];
            _CkIsChecked = new Boolean[16];
            HideAllCk();
        }

        private void BtnZoomSimulation_Click(object sender, RoutedEventArgs e) {
            ZoomSimulation();
        }

        private void MyExp_Collapsed(object sender, RoutedEventArgs e) {
            GridExp.Visibility = Visibility.Collapsed;
        }

        private void MyExp_Expanded(object sender, RoutedEventArgs e) {
            GridExp.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Each layer checkbox carries its layer number in Tag, which TlayerManagement reads.
        /// </summary>
        private void CkT_Click(object sender, RoutedEventArgs e) {
            TlayerManagement((CheckBox)sender);
        }

        private void BtnShowRealTimeMarker_Click(object sender, RoutedEventArgs e) {
            // The menu item's check mark is flipped here by hand and the new value is pushed to
            // the marker only when one exists.
            BtnShowRealTimeMarker.IsChecked = !BtnShowRealTimeMarker.IsChecked;
            if (MyRealTimeMarker != null) {
                MyRealTimeMarker.EnableMarkerRealTime = BtnShowRealTimeMarker.IsChecked;
                _ContextMenu = false;
            }
        }

        /// <summary>
        /// Opens at most one diameter dialog, and none while PipeIndex is -1, owned by the window
        /// kept in MyIsoUs.Tag.
        /// </summary>
        private void BtnPipe_MouseRightButtonDown(object sender, MouseButtonEventArgs e) {
            if (MyRotateSimulation.PipeIndex == -1) return;
            if (MySetPipeDiameter != null) return;
            MySetPipeDiameter = new SetPipeDiameter(this);
            MySetPipeDiameter.Owner = (Window)MyIsoUs.Tag;
            MySetPipeDiameter.Show();
        }

        private void BtnPipe_Click(object sender, RoutedEventArgs e) {
            MyRotateSimulation.PipeVisibility = !MyRotateSimulation.PipeVisibility;
        }

        /// <summary>
        /// Head offsets are only tracked outside simulation and when the drawing does not apply
        /// head offsets itself. Index 0, 1 and 2 map to X, Y and Z; any other index is ignored. The
        /// value is divided by ResQuote to reach drawing units, for example 2500 with ResQuote 1000
        /// gives 2.5.
        /// </summary>
        private void MyIsoUs_HeadOffsetValueChanged(object sender, OffsetArgs e) {
            if (IsSimulation || UsDraw.UseHeadsOffset) return;
            Double _Val = e.Value;
            _Val /= UsDraw.ResQuote;
            if (e.Index == 0) _HeadOffsetRun.X = _Val;
            if (e.Index == 1) _HeadOffsetRun.Y = _Val;
            if (e.Index == 2) _HeadOffsetRun.Z = _Val;
        }

        /// <summary>
        /// The marker is resized on every camera change so it keeps its on-screen size while
        /// zooming.
        /// </summary>
        private void MyViewport3D_CameraChanged(object sender, RoutedEventArgs e) {
            MyMarker.NewMarkerDimension();
            MyMarker.SetDimensions();
        }

        /// <summary>
        /// Line info and line cursor exclude each other, and checking the gauge clears both.
        /// </summary>
        private void CheckShowLine_Checked(object sender, RoutedEventArgs e) {
            if (CheckShowLineCursor.IsChecked == true) CheckShowLineCursor.IsChecked = false;
        }        

        private void CheckShowLineCursor_Checked(object sender, RoutedEventArgs e) {
            if (CheckShowLine.IsChecked == true) CheckShowLine.IsChecked = false;
        }

        private void CheckShowGauge_Checked(object sender, RoutedEventArgs e) {
            if (CheckShowLine.IsChecked == true) CheckShowLine.IsChecked = false;
            if (CheckShowLineCursor.IsChecked == true) CheckShowLineCursor.IsChecked = false;
        }

        /// <summary>
        /// Only one settings window is created; later clicks while it exists just close the config
        /// menu state.
        /// </summary>
        private void BtnGeneralSettings_Click(object sender, RoutedEventArgs e) {
            if (MySettings == null) {
                MySettings = new GeneralSettingsWin(this);
                MySettings.Owner = (Window)MyIsoUs.Tag;
                MySettings.Show();
            }
            _ContextMenu = false;
        }

        /// <summary>
        /// Each of these menu handlers flips its own check mark, passes the result to the matching
        /// property and marks the config menu as closed so the next BtnConfig click opens it again.
        /// </summary>
        private void BtnZoomVisibility_Click(object sender, RoutedEventArgs e) {
            BtnZoomVisibility.IsChecked = !BtnZoomVisibility.IsChecked;
            ButtonZoomVisibility = BtnZoomVisibility.IsChecked;
            _ContextMenu = false;
        }

        private void BtnExtendVisibility_Click(object sender, RoutedEventArgs e) {
            BtnExtendVisibility.IsChecked = !BtnExtendVisibility.IsChecked;
            ButtonExtendVisibility = BtnExtendVisibility.IsChecked;
            _ContextMenu = false;
        }

        private void BtnShowEdges_Click(object sender, RoutedEventArgs e) {
            BtnShowEdges.IsChecked = !BtnShowEdges.IsChecked;
            UsDraw.ShowEdges = BtnShowEdges.IsChecked;
            _ContextMenu = false;
        }

        private void BtnShowG0_Click(object sender, RoutedEventArgs e) {
            BtnShowG0.IsChecked = !BtnShowG0.IsChecked;
            UsDraw.ShowG0 = BtnShowG0.IsChecked;
            _ContextMenu = false;
        }

        /// <summary>
        /// Opens the marker submenu; unlike the other items it does not change any setting.
        /// </summary>
        private void BtnShowMarker_Click(object sender, RoutedEventArgs e) {
            BtnShowMarker.ContextMenu.IsOpen = true;
            _ContextMenu = false;
        }

        /// <summary>
        /// Toggles the config menu using _ContextMenu as the open flag rather than the menu's own
        /// state.
        /// </summary>
        private void BtnConfig_Click(object sender, RoutedEventArgs e) {
            if (!_ContextMenu) { 
                BtnConfig.ContextMenu.IsOpen = true;
                _ContextMenu = true;
            }
            else {
                BtnConfig.ContextMenu.IsOpen = false;
                _ContextMenu = false;
            }
        }

        /// <summary>
        /// The origin and plan switches below only reach UsDraw once it exists; before that only
        /// the check mark flips and _ContextMenu is left as it was.
        /// </summary>
        private void BtnShowZeroOrigins_Click(object sender, RoutedEventArgs e) {
            BtnShowZeroOrigins.IsChecked = !BtnShowZeroOrigins.IsChecked;
            if (UsDraw != null) {
                UsDraw.ShowZeroOrigins = BtnShowZeroOrigins.IsChecked;
                _ContextMenu = false;
            }
        }

        private void BtnShowAbsoluteOrigins_Click(object sender, RoutedEventArgs e) {
            BtnShowAbsoluteOrigins.IsChecked = !BtnShowAbsoluteOrigins.IsChecked;
            if (UsDraw != null) {
                UsDraw.ShowAbsoluteOrigins = BtnShowAbsoluteOrigins.IsChecked;
                _ContextMenu = false;
            }
        }

        private void BtnShowWorkOrigins_Click(object sender, RoutedEventArgs e) {
            BtnShowWorkOrigins.IsChecked = !BtnShowWorkOrigins.IsChecked;
            if (UsDraw != null) {
                UsDraw.ShowWorkOrigins = BtnShowWorkOrigins.IsChecked;
                _ContextMenu = false;
            }
        }

        private void BtnShowHeadOrigins_Click(object sender, RoutedEventArgs e) {
            BtnShowHeadOrigins.IsChecked = !BtnShowHeadOrigins.IsChecked;
            if (UsDraw != null) {
                UsDraw.ShowHeadOrigins = BtnShowHeadOrigins.IsChecked;
                _ContextMenu = false;
            }
        }

        private void BtnShowWorkOffset_Click(object sender, RoutedEventArgs e) {
            BtnShowWorkOffset.IsChecked = !BtnShowWorkOffset.IsChecked;
            if (UsDraw != null) {
                UsDraw.ShowWorkOffset = BtnShowWorkOffset.IsChecked;
                _ContextMenu = false;
            }
        }

        private void BtnShowFileOrigins_Click(object sender, RoutedEventArgs e) {
            BtnShowFileOrigins.IsChecked = !BtnShowFileOrigins.IsChecked;
            if (UsDraw != null) {
                UsDraw.ShowOriginsByFile = BtnShowFileOrigins.IsChecked;
                _ContextMenu = false;
            }
        }

        private void BtnShowWorkPlan_Click(object sender, RoutedEventArgs e) {
            BtnShowWorkPlan.IsChecked = !BtnShowWorkPlan.IsChecked;
            if (UsDraw != null) {
                UsDraw.ShowWorkPlan = BtnShowWorkPlan.IsChecked;
                _ContextMenu = false;
            }
        }

        /// <summary>
        /// Converts raw axis demands to drawing units and moves both the cursor and the drawing.
        /// Each value is divided by ResQuote, then the head offset is removed: raw X 12500 with
        /// ResQuote 1000 and head offset X 2.5 gives 12.5 - 2.5 = 10. At least two values are
        /// required, and Z is corrected only when there are three or more.
        /// </summary>
        private void MyIsoUs_AxesDemandValueChanged(object sender, AxesValueArg e) {
            double[] _RealValue = new double[e.RealValue.Length];
            for (int i = 0; i < e.RealValue.Length; i++) {
                _RealValue[i] = e.RealValue[i];
                _RealValue[i] /= UsDraw.ResQuote;
            }
            _RealValue[0] -= _HeadOffsetRun.X;
            _RealValue[1] -= _HeadOffsetRun.Y;
            if (_RealValue.Length > 2) _RealValue[2] -= _HeadOffsetRun.Z;
            // In rotary mode one axis is treated as an angle: the drawing is rotated by it and
            // that axis is pinned to the rotation centre, so the cursor moves only along the other
            // axes.
            if (MyRotateSimulation.IsEnabled) {
                // With LinearAxisIndex 0 the Y axis value drives the rotation as 90 - Y; a Y value
                // of 30 rotates by 60. Otherwise the X value drives it as X - 90.
                if (MyRotateSimulation.LinearAxisIndex == 0) {
                    UsDraw.MyTypeDraw.Rotate(90 - _RealValue[UsDraw.GetAxisY]);
                    _RealValue[UsDraw.GetAxisY] = MyRotateSimulation.RotateCenterY;
                }
                else {
                    UsDraw.MyTypeDraw.Rotate(_RealValue[UsDraw.GetAxisX] - 90);
                    _RealValue[UsDraw.GetAxisX] = MyRotateSimulation.RotateCenterX;
                }
                MyCursor.SetAxesValues(_RealValue);
                UsDraw.SetAxesValues(_RealValue);
            }
            else { 
                MyCursor.SetAxesValues(_RealValue);
                UsDraw.SetAxesValues(_RealValue);
            }
        }

        /// <summary>
        /// Leaving origin mode hides any highlight and falls back to pan, so the exclusive group is
        /// never left with no mouse mode.
        /// </summary>
        private void CheckShowOrigins_Unchecked(object sender, RoutedEventArgs e) {
            MyHighLights.ShowHidden();
            CheckPan.IsChecked = true;
        }

        /// <summary>
        /// Steps the selection one element back or forward through UsDraw.MyList, staying within 0
        /// and Count - 1, and shows the newly selected element.
        /// </summary>
        private void BtnCursorSx_Click(object sender, RoutedEventArgs e) {
            if (ElementSelected > 0) {
                ElementSelected--;
                ApplyShowlineInfo(ElementSelected);
            }
        }

        private void BtnCursorDx_Click(object sender, RoutedEventArgs e) {
            if (ElementSelected < UsDraw.MyList.Count - 1) {
                ElementSelected++;
                ApplyShowlineInfo(ElementSelected);
            }
        }

        /// <summary>
        /// Turning line info off removes the line marker, the lathe information, the highlight and
        /// the stepping arrows together.
        /// </summary>
        private void CheckShowLine_Unchecked(object sender, RoutedEventArgs e) {
            MyMarker.RemoveLineMarker();
            UsDraw.MyTypeDraw.RemoveInformations();
            MyHighLights.ShowHidden();
            BtnCursorDx.Visibility = Visibility.Hidden;
            BtnCursorSx.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Double-click resets the zoom only when the zoom buttons are hidden, since otherwise
        /// BtnZoomToFit does the same.
        /// </summary>
        private void MyViewport3D_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
            if (!ButtonZoomVisibility) UsDraw.ZoomDeafault();
        }

        private void MyViewport3D_MouseMove(object sender, MouseEventArgs e) {
            PerformMouseMoveAction(e.GetPosition(sender as HelixViewport3D));
        }

        private void LblInfo_MouseDown(object sender, MouseButtonEventArgs e) {
            LblInfo.Visibility = Visibility.Hidden;
        }

        private void BtnZoomIn_Click(object sender, RoutedEventArgs e) {
            UsDraw.UsZoom(true);
        }

        private void BtnZoomOut_Click(object sender, RoutedEventArgs e) {
            UsDraw.UsZoom(false);
        }

        private void BtnZoomToFit_Click(object sender, RoutedEventArgs e) {
            UsDraw.ZoomDeafault();
        }

        private void MyViewport3D_MouseDown(object sender, MouseButtonEventArgs e) {
            HelixViewport3D _ViewPort = (HelixViewport3D)sender;
            PerformMouseDownAction(e.GetPosition(_ViewPort));
        }

        /// <summary>
        /// Unchecking pan disables the pan gesture, while unchecking rotate moves rotation back to
        /// the right button instead of disabling it.
        /// </summary>
        private void CheckPan_Unchecked(object sender, RoutedEventArgs e) {
            MyViewport3D.PanGesture = new MouseGesture(MouseAction.None);
        }

        /// <summary>
        /// The null check covers the call made while the viewport is not yet set; the constructor
        /// applies the gesture afterwards in that case.
        /// </summary>
        private void CheckPan_Checked(object sender, RoutedEventArgs e) {
            if (MyViewport3D != null) {
                ResetCheckBox(CheckPan);
                MyViewport3D.PanGesture = new MouseGesture(MouseAction.LeftClick);
            }
        }

        private void CheckRotate_Checked(object sender, RoutedEventArgs e) {
            ResetCheckBox((CheckBox)sender);
            MyViewport3D.RotateGesture = new MouseGesture(MouseAction.LeftClick);
        }

        private void CheckRotate_Unchecked(object sender, RoutedEventArgs e) {
            MyViewport3D.RotateGesture = new MouseGesture(MouseAction.RightClick);
        }

        private void CheckFunctions_Checked(object sender, RoutedEventArgs e) {
            ResetCheckBox((CheckBox)sender);
        }

        /// <summary>
        /// A flashing limit label holds the zero-based G-code line of the error in Tag; null means
        /// nothing is pending. Clicking shows that line in the editor as Tag + 1, clears Tag so a
        /// second click does nothing, and stops the animation whose label name matches.
        /// </summary>
        private void LblErrors_MouseDown(object sender, MouseButtonEventArgs e) {
            Label _LblError = (Label)sender;
            if (_LblError.Tag == null) return;
            _LblError.Cursor = Cursors.Arrow;
            MyGcodeEditor.ShowGcodeLine((int)_LblError.Tag + 1, "");
            _LblError.Tag = null;
            switch (_LblError.Name) {
                case "LblXmin":
                    LblXminAnimation.Stop();
                    break;
                case "LblYmin":
                    LblYminAnimation.Stop();
                    break;
                case "LblZmin":
                    LblZminAnimation.Stop();
                    break;
                case "LblXmax":
                    LblXmaxAnimation.Stop();
                    break;
                case "LblYmax":
                    LblYmaxAnimation.Stop();
                    break;
                case "LblZmax":
                    LblZmaxAnimation.Stop();
                    break;
            }
        }

        private void MyIsoUs_UsSetStyle(object sender, StyleArgs e) {
            SetStyle(e.NameStyle);
        }

        /// <summary>
        /// Finds the G-code editor among the registered components by exact type; if several match,
        /// the last one found is kept.
        /// </summary>
        private void MyIsoUs_UsRegisterComponents(object sender, GenArgs e) {
            for (int g = 0; g < MyIsoUs.UsFrameworkComponents.Count; g++) {
                Type _Type = MyIsoUs.UsFrameworkComponents[g].GetType();
                if (_Type == typeof(UsEditor)) MyGcodeEditor = (UsEditor)MyIsoUs.UsFrameworkComponents[g];
            }
        }

        /// <summary>
        /// Material name for the mesh; the setter only stores and persists it, and GetMaterial
        /// turns the name into a Material.
        /// </summary>
        public String MeshMaterial {
            get { return _MeshMaterial; }
            set {
                _MeshMaterial = value;
                UsStyles.Instance.MyUsEnvironment.SetValue("MeshMaterial", value, MyIsoUs.GetIndexCnC);
            }
        }

        internal Boolean IsSimulation { get; set; }

        /// <summary>
        /// Any value other than 1, 4, 8, 16 or 32 is replaced by 8 before it is stored and
        /// persisted; for example 10 becomes 8.
        /// </summary>
        public Int32 ArcResolution {
            get { return _ArcResolution; }
            set {
                switch (value) {
                    case 1:
                    case 4:
                    case 8:
                    case 16:
                    case 32: break;
                    default: value = 8;
                        break;
                }
                UsStyles.Instance.MyUsEnvironment.SetValue("UsArcResolution", value.ToString(), MyIsoUs.GetIndexCnC);
                _ArcResolution = value;
            }
        }

        /// <summary>
        /// Values are compared exactly against 0.005, 0.01, 0.05, 0.1 and 0.5; anything else,
        /// including a near value such as 0.049, is stored as 0.05.
        /// </summary>
        public Double LatheResolution {
            get { return _LatheResolution; }
            set {
                if (value != 0.005 && value != 0.01 &&
                    value != 0.05 && value != 0.1 && value != 0.5)
                    value = 0.05;
                UsStyles.Instance.MyUsEnvironment.SetValue("UsLatheResolution", value.ToString(), MyIsoUs.GetIndexCnC);
                _LatheResolution = value;
            }
        }

        /// <summary>
        /// Closes and drops the current cursor before building the new one, so only one cursor
        /// object is live at a time. The new cursor is not added to the viewport here; InitIsoUs
        /// calls AddInViewPort after the first assignment.
        /// </summary>
        public UsCursorTypeDef UsCursorType {
            get { return _UsCursorType; }
            set {
                _UsCursorType = value;
                UsStyles.Instance.MyUsEnvironment.SetValue("UsCursorType", value.ToString(), MyIsoUs.GetIndexCnC);
                if (MyCursor != null) {
                    MyCursor.Close();
                    MyCursor = null;
                }
                switch (value) {
                    case UsCursorTypeDef.RealTool:
                        MyCursor = new UsToolCursor(this);
                        break;
                    case UsCursorTypeDef.Blade:
                        MyCursor = new UsBladeCursor(this);
                        break;
                    case UsCursorTypeDef.Pointer:
                        MyCursor = new UsPointerCursor(this);
                        break;
                    // An RTCP cursor that reports ToolType "ERROR" is closed and replaced by a
                    // RealTool cursor, while _UsCursorType and the stored setting stay RTCP.
                    case UsCursorTypeDef.RTCP:
                        MyCursor = new UsRtcpCursor(this);
                        if (MyCursor.ToolType == "ERROR") {
                            MyCursor.Close();
                            MyCursor = new UsToolCursor(this);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Index into UsDraw.MyList of the selected element; ShowLineInfo sets it to -1 when
        /// nothing is found.
        /// </summary>
        public Int32 ElementSelected { get; set; }

        public Boolean AllowsExtendVisibility {
            get { return _AllowsExtendVisibility; }
            set {
                _AllowsExtendVisibility = value;
                UsStyles.Instance.MyUsEnvironment.SetValue("AllowsButtonExtendVisibility", value.ToString(), MyIsoUs.GetIndexCnC);
            }
        }

        /// <summary>
        /// The stored flag is forced to false when AllowsExtendVisibility is off, and the expand
        /// button's visibility follows it; InitIsoUs sets AllowsExtendVisibility first so the limit
        /// applies on load.
        /// </summary>
        public Boolean ButtonExtendVisibility {
            get { return _ButtonExtendVisibility; }
            set {
                if (!AllowsExtendVisibility) value = false;
                _ButtonExtendVisibility = value;
                BtnExtendVisibility.IsChecked = value;
                if (value) BtnZoomSimulation.Visibility = Visibility.Visible;
                else BtnZoomSimulation.Visibility = Visibility.Hidden;
                UsStyles.Instance.MyUsEnvironment.SetValue("ButtonExtendVisibility", value.ToString(), MyIsoUs.GetIndexCnC);
            }
        }

        /// <summary>
        /// Shows or hides the three zoom buttons together and persists the flag.
        /// </summary>
        public Boolean ButtonZoomVisibility {
            get { return _ButtonZoomVisibility; }
            set {
                _ButtonZoomVisibility = value;
                BtnZoomVisibility.IsChecked = value;
                if (value) {
                    BtnZoomIn.Visibility = Visibility.Visible;
                    BtnZoomOut.Visibility = Visibility.Visible;
                    BtnZoomToFit.Visibility = Visibility.Visible;
                }
                else {
                    BtnZoomIn.Visibility = Visibility.Hidden;
                    BtnZoomOut.Visibility = Visibility.Hidden;
                    BtnZoomToFit.Visibility = Visibility.Hidden;
                }
                UsStyles.Instance.MyUsEnvironment.SetValue("ButtonZoomVisibility", value.ToString(), MyIsoUs.GetIndexCnC);
            }
        }

        /// <summary>
        /// Marker colours and materials read from the current style in SetStyle.
        /// </summary>
        public Brush MarkerAbsoluteOriginsColor { get; set; }
        public Brush MarkerWorkOriginsColor { get; set; }
        public Brush MarkerWorkOffsetColor { get; set; }
        public Material MarkerZeroOriginsColor { get; set; }
        public Material MarkerFileOriginsColor { get; set; }
        public Material MarkerShowLineColor { get; set; }
        public Material DrawPlaneMaterial { get; set; }

        /// <summary>
        /// The segment and offset colour setters below store the colour and persist it as "R,G,B"
        /// text through _ConvertToRgb; alpha is not kept.
        /// </summary>
        public Color DrawG3Color {
            get { return _DrawG3Color; }
            set {
                _DrawG3Color = value;
                _ConvertToRgb("DrawG3Color",value);
            }
        }

        public Color DrawG2Color {
            get { return _DrawG2Color; }
            set {
                _DrawG2Color = value;
                _ConvertToRgb("DrawG2Color", value);
            }
        }

        public Color DrawG1Color {
            get { return _DrawG1Color; }
            set { 
                _DrawG1Color = value;
                _ConvertToRgb("DrawG1Color", value);
            }
        }

        public Color DrawG0Color {
            get { return _DrawG0Color; }
            set { 
                _DrawG0Color = value;
                _ConvertToRgb("DrawG0Color", value);
            }
        }

        /// <summary>
        /// A colour of exactly 0,1,2 selects the style's background brush once SetStyle has stored
        /// it; before that, or for any other colour, a solid brush of the colour is used. On first
        /// load GetEnvironement runs before InitStyle, so the solid brush shows until SetStyle
        /// replaces it.
        /// </summary>
        public Color CanvasBackGroundColor {
            get { return _CanvasBackGroundColor; }
            set {
                _CanvasBackGroundColor = value;
                if (value.R == 0 && value.G == 1 && value.B == 2 && _CanvasDefaultColor != null)
                    MyViewport3D.Background = _CanvasDefaultColor;
                else
                    MyViewport3D.Background = new SolidColorBrush(value);
                _ConvertToRgb("CanvasBackGroundColor", value);
            }
        }

        public Color DrawOffsetColor {
            get { return _DrawOffsetColor; }
            set { 
                _DrawOffsetColor = value;
                _ConvertToRgb("DrawOffsetColor", value);
            }
        }

        /// <summary>
        /// Attaching the interpreter starts the whole control: toolbar slot 2 is claimed, the
        /// control registers itself, InitIsoUs builds the drawing objects and loads settings, and
        /// only then are the style, component and head-offset events hooked. The rotary helper and
        /// the preview helpers are created after InitIsoUs, and PreviewG103 is installed as the CPU
        /// core's G103 preview callback.
        /// </summary>
        public IsoUs IsoUsProcess {
            get { return MyIsoUs; }
            set {
                MyIsoUs = value;
                MyIsoUs.UsUtility.UsToolBars[2].UsToolBar = SimulationAddInToolBar;
                MyIsoUs.UsUtility.UsToolBars[2].UsToolBarGrid = MyGrid2;
                MyIsoUs.UsFrameworkComponents.Add(this);
                InitIsoUs();
                MyIsoUs.UsSetStyle += new EventHandler<StyleArgs>(MyIsoUs_UsSetStyle);
                MyIsoUs.UsRegisterComponents += new EventHandler<GenArgs>(MyIsoUs_UsRegisterComponents);
                MyIsoUs.HeadOffsetValueChanged += new EventHandler<OffsetArgs>(MyIsoUs_HeadOffsetValueChanged);
                MyRotateSimulation.Init();
                MyUsPreviewParams = new UsPreviewParams(this);
                MyUsUtility = new UsSimulationUtility(this);
                MyIsoUs.MyMaster.GetLink.MyCpu.MyCpuCore.PreviewG103 = new IstrG103(PreviewG103);
            }
        }

        /// <summary>
        /// Toggles an expanded view: the first call saves three layout sizes and collapses them to
        /// zero, the next call restores them and clears _ZoomGrid. GridZoom must hold at least two
        /// grids before the first call.
        /// </summary>
        private void ZoomSimulation() {
            if (_ZoomGrid == null) {
                _ZoomGrid = new GridLength[3];
                _ZoomGrid[0] = GridZoom[0].ColumnDefinitions[0].Width;
                _ZoomGrid[1] = GridZoom[1].RowDefinitions[0].Height;
                _ZoomGrid[2] = MyGrid1.ColumnDefinitions[1].Width;
                GridZoom[0].ColumnDefinitions[0].Width = new GridLength(0);
                GridZoom[1].RowDefinitions[0].Height = new GridLength(0);
                MyGrid1.ColumnDefinitions[1].Width = new GridLength(0);
            }
            else {
                GridZoom[0].ColumnDefinitions[0].Width = _ZoomGrid[0];
                GridZoom[1].RowDefinitions[0].Height = _ZoomGrid[1];
                MyGrid1.ColumnDefinitions[1].Width = _ZoomGrid[2];
                _ZoomGrid = null;
            }
        }

        /// <summary>
        /// Places one add-in element on the simulation toolbar, in column 0 at row _Position. The
        /// first placement widens column 1 of MyGrid1 to 0.1 star so the toolbar becomes visible;
        /// after six elements further requests return false and nothing is added.
        /// </summary>
        private Boolean SimulationAddInToolBar(Grid _ToolGrid, UIElement _Element, Int32 _Position) {
            if (_ToolBarPos == 6) return false;
            _Element = MyIsoUs.UsUtility.SetElementParameters(_Element, 2, _Position);
            if (_ToolBarPos == 0) MyGrid1.ColumnDefinitions[1].Width = new GridLength(0.1, GridUnitType.Star);
            Grid.SetColumn(_Element, 0);
            Grid.SetRow(_Element, _Position);
            _ToolGrid.Children.Add(_Element);
            _ToolBarPos++;
            _ToolGrid.UpdateLayout();
            return true;
        }

        /// <summary>
        /// Parses the checkbox Tag as a layer number and flips that layer's visibility in both
        /// LayerParameters and the drawing. A missing or non-numeric Tag, or a number outside the
        /// array, ends the call with no change.
        /// </summary>
        private void TlayerManagement(CheckBox _Ck) {
            try {
                int _t = Int32.Parse(_Ck.Tag.ToString());
                LayerParameters[_t].Visible = !LayerParameters[_t].Visible;
                UsDraw.MyTypeDraw.ShowLayerT(_t, LayerParameters[_t].Visible);
            }
            catch {}
        }

        /// <summary>
        /// Loads colours from the environment with hard-coded defaults; the canvas default 0,1,2 is
        /// the marker for the style background. Each setter writes the value straight back, so
        /// defaults become stored values.
        /// </summary>
        private void GetEnvironement() {
            CanvasBackGroundColor = _GetColor("CanvasBackGroundColor", "0,1,2");
            DrawG0Color = _GetColor("DrawG0Color", "190,190,190");
            DrawG1Color = _GetColor("DrawG1Color", "255,0,0");
            DrawG2Color = _GetColor("DrawG2Color", "0,0,255");
            DrawG3Color = _GetColor("DrawG3Color", "255,255,0");
            DrawOffsetColor = _GetColor("DrawOffsetColor", "0,255,0");
            MeshMaterial = UsStyles.Instance.MyUsEnvironment.GetValue("MeshMaterial", "Green", MyIsoUs.GetIndexCnC);  
            // Creates the 16 tool layers, all visible, each with a stored colour or the default
            // from _DefColorT.
            LayerParameters = new LayerTcs[16];
            _DefColorT = new String[16];
            for (int _i = 0; _i < 16; _i++) _DefColorT[_i] = "190,190,190";
            _DefColorT[0] = "0,0,0";
            _DefColorT[1] = "192,192,192";
            _DefColorT[2] = "128,128,128";
            _DefColorT[3] = "255,255,255";
            _DefColorT[4] = "128,0,0";
            _DefColorT[5] = "255,0,0";
            _DefColorT[6] = "128,0,128";
            _DefColorT[7] = "255,0,255";
            _DefColorT[8] = "0,128,0";
            _DefColorT[9] = "0,255,0";
            _DefColorT[10] = "128,128,0";
            _DefColorT[11] = "255,255,0";
            _DefColorT[12] = "0,0,128";
            _DefColorT[13] = "0,0,255";
            _DefColorT[14] = "0,128,128";
            _DefColorT[15] = "0,255,255";
            for (int _i = 0; _i < LayerParameters.Length; _i++)
                LayerParameters[_i] = new LayerTcs(_GetColor("DrawColorT" + _i.ToString(), _DefColorT[_i]), true);
            // Persists every layer colour and rebuilds the checkbox brushes so the UI matches
            // LayerParameters.
            SaveTnColor();
        }

        /// <summary>
        /// Out-of-range layer numbers are ignored here and in SetTnColor.
        /// </summary>
        internal void SetTnVisibility(Boolean _Visibility, Int32 _T) {
            try {
                LayerParameters[_T].Visible = _Visibility;
            }
            catch {}
        }

        /// <summary>
        /// Changes one layer colour and refreshes the checkbox brushes; the colour is persisted
        /// only when SaveTnColor is called.
        /// </summary>
        internal void SetTnColor(Color _Color, Int32 _T) {
            try {
                LayerParameters[_T].LayerColor = _Color;
                _UpdateColor();
            }
            catch {}
        }

        /// <summary>
        /// Builds a fresh brush array, one SolidColorBrush per layer, and assigns it to MyCmdObj so
        /// the checkbox backgrounds bind to the new array.
        /// </summary>
        private void _UpdateColor() {
            Brush[] _BrushList = new Brush[LayerParameters.Length];
            for (int _i = 0; _i < LayerParameters.Length; _i++) _BrushList[_i] = new SolidColorBrush(LayerParameters[_i].LayerColor);
            MyCmdObj.CkBackground = _BrushList;
        }

        /// <summary>
        /// Collects the entries of ParzVar, among the first Nassi slots, that differ from
        /// Double.MinValue into a compact array and passes it to the cursor. For ParzVar [MinValue,
        /// -3, 7] with Nassi 3 the result is [-3, 7]; the first value is then clamped to 0, giving
        /// [0, 7]. With no set entries the cursor is not called.
        /// </summary>
        private void PreviewG103() {
            Double[] _Ret;
            int _i, _NewCount = 0;

            for (_i = 0; _i < MyIsoUs.MyMaster.GetLoadConfig.Nassi; _i++) {
                if (MyIsoUs.MyMaster.GetLink.MyCpu.ParzVar[_i] != Double.MinValue) _NewCount++;
            }
            if (_NewCount == 0) return;
            _Ret = new Double[_NewCount];
            _Ret[0] = 45;
            _NewCount = 0;
            for (_i = 0; _i < MyIsoUs.MyMaster.GetLoadConfig.Nassi; _i++) {
                if (MyIsoUs.MyMaster.GetLink.MyCpu.ParzVar[_i] != Double.MinValue)
                    _Ret[_NewCount++] = MyIsoUs.MyMaster.GetLink.MyCpu.ParzVar[_i];
            }
            if (_Ret[0] < 0) _Ret[0] = 0;
            MyCursor.G103GetPar(_Ret);
        }

        /// <summary>
        /// Hides all 16 layer checkboxes and publishes the change at once.
        /// </summary>
        internal void HideAllCk() {
            for (int i = 0; i < _CkVis.Length; i++) _CkVis[i] = Visibility.Hidden;
            CkVisibilityUpdate();
        }

        /// <summary>
        /// Stages a check state and sets the layer's visibility to match; the checkbox itself
        /// changes only after CkIsCheckedUpdate.
        /// </summary>
        internal void SetCkCheked(Boolean _Check, Int32 _Index) {
            _CkIsChecked[_Index] = _Check;
            LayerParameters[_Index].Visible = _Check;
        }

        /// <summary>
        /// Publishes the staged arrays to MyCmdObj; SetCkCheked and SetCkVisibility change only the
        /// arrays and rely on these calls.
        /// </summary>
        internal void CkIsCheckedUpdate() {
            MyCmdObj.CkIsChecked = _CkIsChecked;
        }

        internal void SetCkVisibility(Visibility _Vis, Int32 _Index) {
            _CkVis[_Index] = _Vis;
        }

        internal void CkVisibilityUpdate() {
            MyCmdObj.CkVisibility = _CkVis;
        }

        /// <summary>
        /// Writes each layer colour to "DrawColorT0" to "DrawColorT15" and then refreshes the
        /// brushes.
        /// </summary>
        internal void SaveTnColor() {
            for (int _i = 0; _i < LayerParameters.Length; _i++) _ConvertToRgb("DrawColorT" + _i.ToString(), LayerParameters[_i].LayerColor);
            _UpdateColor();
        }

        /// <summary>
        /// Formats the colour as "R,G,B" decimal bytes, for example green 0,128,0 becomes
        /// "0,128,0", which is the form _GetColor parses back.
        /// </summary>
        internal void _ConvertToRgb(String _Env, Color _Color) {
            String _CanvasColor = _Color.R.ToString() + "," + _Color.G.ToString() + "," + _Color.B.ToString();
            UsStyles.Instance.MyUsEnvironment.SetValue(_Env, _CanvasColor, MyIsoUs.GetIndexCnC);
        }

        /// <summary>
        /// Adds the three-point light rig at a distance of 5e6 so the lights sit far outside
        /// typical part sizes.
        /// </summary>
        internal void AddLights() {
            My3P.Distance = 5e+06;
            MyViewport3D.Children.Add(My3P);
        }

        /// <summary>
        /// Keeps the user's view across a redraw by saving the camera position and directions,
        /// redrawing the current list and putting them back; any exception skips the rest.
        /// </summary>
        internal void RefreshCamera() {
            try {
                Point3D _LastPoint3D = MyViewport3D.Camera.Position;
                Vector3D _LastUpDirectionVector = MyViewport3D.Camera.UpDirection;
                Vector3D _LastLookDirectionVector = MyViewport3D.Camera.LookDirection;
                UsDraw.RedrawActualList();
                MyViewport3D.Camera.Position = _LastPoint3D;
                MyViewport3D.Camera.UpDirection = _LastUpDirectionVector;
                MyViewport3D.Camera.LookDirection = _LastLookDirectionVector;
            }
            catch {}
        }

        /// <summary>
        /// Hooks mouse and camera events and labels the coordinate system with the configured axis
        /// names; Z gets a label only when three or more names exist.
        /// </summary>
        private void SetViewPort3D() {
            MyViewport3D.MouseDown += new MouseButtonEventHandler(MyViewport3D_MouseDown);
            MyViewport3D.MouseMove += new MouseEventHandler(MyViewport3D_MouseMove);
            
            MyViewport3D.CoordinateSystemLabelX = MyIsoUs.UsConfig.AxesName[0];
            MyViewport3D.CoordinateSystemLabelY = MyIsoUs.UsConfig.AxesName[1];
            if (MyIsoUs.UsConfig.AxesName.Length > 2) MyViewport3D.CoordinateSystemLabelZ = MyIsoUs.UsConfig.AxesName[2];
            MyViewport3D.MouseDoubleClick += this.MyViewport3D_MouseDoubleClick;
            MyViewport3D.CameraChanged += new RoutedEventHandler(MyViewport3D_CameraChanged);
        }
        
        /// <summary>
        /// Rounds and formats with the interpreter's number provider, so the decimal separator
        /// follows that provider; 1.23456 with 3 decimals gives 1.235.
        /// </summary>
        public String MyRound(Double _Value, int _Ndecimal)
        {
            return Math.Round(_Value, _Ndecimal).ToString(MyIsoUs.NewProvider);
        }
        
        /// <summary>
        /// Does nothing while an element is already shown, so moving the mouse does not replace a
        /// selection made in cursor mode; the step arrows appear once an element is shown.
        /// </summary>
        private void ShowLineInfoCursor(Point3D _Pd) {
            if (MyMarker.CheckShowedElement()) return;
            ShowLineInfo(_Pd);
            if (MyMarker.CheckShowedElement()) {
                BtnCursorDx.Visibility = Visibility.Visible;
                BtnCursorSx.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Drawing lines are zero-based and marker lines one-based, hence the + 1.
        /// </summary>
        private void RaiseEventLineMarker(Int32 _Nline) {
            MyIsoUs.GoRequestMarkerLineChanged(_Nline + 1);
        }

        /// <summary>
        /// Dispatches on the exact runtime type of the element, so subclasses of UsG0, UsG1 or
        /// UsG2G3 and any other type are not shown. For each match the editor jumps to line NLine +
        /// 1, the marker event is raised and the segment is highlighted.
        /// </summary>
        private void ApplyShowlineInfo(Int32 _Element) {
               Type _ElementType = UsDraw.MyList[_Element].GetType();
            
                if (_ElementType == typeof(UsG0)) {
                    UsG0 Pippo = UsDraw.MyList[_Element] as UsG0;
                    MyGcodeEditor.ShowGcodeLine(Pippo.NLine + 1, "");
                    RaiseEventLineMarker(Pippo.NLine);
                    MyHighLights.GetG0(Pippo, _Element);
                }
                else
                if (_ElementType == typeof(UsG1)) {
                    UsG1 Pippo = UsDraw.MyList[_Element] as UsG1;
                    MyGcodeEditor.ShowGcodeLine(Pippo.NLine + 1, "");
                    RaiseEventLineMarker(Pippo.NLine);
                    MyHighLights.GetG1(Pippo, _Element);
                }
                else
                if (_ElementType == typeof(UsG2G3)) {
                    UsG2G3 Pippo = UsDraw.MyList[_Element] as UsG2G3;
                    MyGcodeEditor.ShowGcodeLine(Pippo.NLine + 1, "");
                    RaiseEventLineMarker(Pippo.NLine);
                    MyHighLights.GetG2G3(Pippo, _Element);
                }
        }

        /// <summary>
        /// Finds the element nearest the point; -1 means none and leaves the display unchanged.
        /// </summary>
        private void ShowLineInfo(Point3D _Pd) {
            ElementSelected = MyGetElement.GetElement(_Pd.X, _Pd.Y, _Pd.Z);
            if (ElementSelected == -1) return;
            ApplyShowlineInfo(ElementSelected);
        }

        /// <summary>
        /// Only the first, nearest hit is used. In lathe mode with line info on, a truncated cone
        /// shows its information and anything else removes it. Otherwise a hit on a line shows its
        /// coordinates with three decimals and drives the line-info modes, and other hits reset the
        /// readout to "...".
        /// </summary>
        private void PerformMouseMoveAction(Point _Position) {
            IList<HelixToolkit.Wpf.Viewport3DHelper.HitResult> _HitTest = HelixToolkit.Wpf.Viewport3DHelper.FindHits(MyViewport3D.Viewport, _Position);
            if (_HitTest.Count > 0) {
                Type _Visual = _HitTest[0].Visual.GetType();
                if (UsDraw.SimualationType == DrawCs.UsSimulationType.Lathe && CheckShowLine.IsChecked == true) {
                    if (_Visual == typeof(TruncatedConeVisual3D)) {
                        MyMarker.RemoveLineMarker();
                        TruncatedConeVisual3D _Tc3D = _HitTest[0].Visual as TruncatedConeVisual3D;
                        UsDraw.MyTypeDraw.ShowInformations(_Tc3D);
                    }
                    else {
                        UsDraw.MyTypeDraw.RemoveInformations();
                    }
                }
                else 
                if (_Visual == typeof(LinesVisual3D)) {
                    Point3D _Point3dprinter = _HitTest[0].Position;
                    LblXValue.Content = MyRound(_Point3dprinter.X, 3);
                    LblYValue.Content = MyRound(_Point3dprinter.Y, 3);
                    LblZValue.Content = MyRound(_Point3dprinter.Z, 3);
                    if (CheckShowLine.IsChecked == true) ShowLineInfo(_Point3dprinter);
                    if (CheckShowLineCursor.IsChecked == true) ShowLineInfoCursor(_Point3dprinter);
                }
                else {
                    if (_Visual == typeof(PipeVisual3D)) {
                        PipeVisual3D _Pv3d = (PipeVisual3D)_HitTest[0].Visual;
                        // The pipe named "_MARKER_" is skipped so that hovering over the marker
                        // itself keeps the current highlight and coordinates.
                        if (AttachedProperties.GetName(_Pv3d) == "_MARKER_") return;
                    }
                    LblXValue.Content = "...";
                    LblYValue.Content = "...";
                    LblZValue.Content = "...";
                    if (CheckShowLine.IsChecked == true) {
                        MyHighLights.ShowHidden();
                        MyMarker.RemoveLineMarker();
                    }
                }
            }
        }

        /// <summary>
        /// Origin markers carry their data in the attached Name, split on '_' and handed to
        /// GetDataMarker; spheres, cubes and rectangles are handled alike, and errors while reading
        /// the parts are swallowed.
        /// </summary>
        private void ShowOriginMarker(Point _MousePosition) {
            IList<HelixToolkit.Wpf.Viewport3DHelper.HitResult> _HitTest = HelixToolkit.Wpf.Viewport3DHelper.FindHits(MyViewport3D.Viewport, _MousePosition);
            if (_HitTest.Count > 0) {
                Type _Visual = _HitTest[0].Visual.GetType();
                if (_Visual == typeof(SphereVisual3D)) {
                    SphereVisual3D _Sphere = _HitTest[0].Visual as SphereVisual3D;
                    String[] _Split = AttachedProperties.GetName(_Sphere).Split('_');
                    if (_Split == null) return;
                    try {
                        MyHighLights.GetDataMarker(_Split);
                    }
                    catch {}
                }
                else
                if (_Visual == typeof(CubeVisual3D)) {
                    CubeVisual3D _Cube = _HitTest[0].Visual as CubeVisual3D;
                    String[] _Split = AttachedProperties.GetName(_Cube).Split('_');
                    if (_Split == null) return;
                    try {
                        MyHighLights.GetDataMarker(_Split);
                    }
                    catch {}
                }
                else
                if (_Visual == typeof(RectangleVisual3D)) {
                    RectangleVisual3D _Rv3D = _HitTest[0].Visual as RectangleVisual3D;
                    String[] _Split = AttachedProperties.GetName(_Rv3D).Split('_');
                    try {
                        MyHighLights.GetDataMarker(_Split);
                    }
                    catch {}
                }
            }
        }

        /// <summary>
        /// Pan mode takes precedence: while it is checked a click never inspects origin markers.
        /// </summary>
        private void PerformMouseDownAction(Point _MousePosition) {
            if (CheckPan.IsChecked == true) return;
            if (CheckShowOrigins.IsChecked == true) {
                ShowOriginMarker(_MousePosition);
            }
        }

        /// <summary>
        /// Order here does not matter; the list only defines the group that ResetCheckBox keeps
        /// exclusive.
        /// </summary>
        private void SetCheckBoxList() {
            _ListCheckBox.Add(CheckPan);
            _ListCheckBox.Add(CheckRotate);
            _ListCheckBox.Add(CheckShowOrigins);
        }

        /// <summary>
        /// Unchecks every other checkbox of the group, which runs their Unchecked handlers and
        /// resets their gestures.
        /// </summary>
        private void ResetCheckBox(CheckBox _Activated) {
            for (int i = 0; i < _ListCheckBox.Count; i++) {
                if (_ListCheckBox[i] != _Activated)
                    _ListCheckBox[i].IsChecked = false;
            }
        }

        /// <summary>
        /// Restores the limit labels' captions from the locale table.
        /// </summary>
        internal void _ResetLabelLimits() {
            LblXmax.Content = Locale.Instance["@_XMAX"];
            LblXmin.Content = Locale.Instance["@_XMIN"];
            LblYmax.Content = Locale.Instance["@_YMAX"];
            LblYmin.Content = Locale.Instance["@_YMIN"];
            LblZmax.Content = Locale.Instance["@_ZMAX"];
            LblZmin.Content = Locale.Instance["@_ZMIN"];
        }

        private void Translate() {
            LblDimensions.Content = Locale.Instance["@_TOTAL DIMENSIONS"];
            LblG0Segments.Content = Locale.Instance["@_G0 SEGMENTS"];
            LblG1Segments.Content = Locale.Instance["@_G1 SEGMENTS"];
            LblG2Segments.Content = Locale.Instance["@_G2 SEGMENTS"];
            LblG3Segments.Content = Locale.Instance["@_G3 SEGMENTS"];
            LblTotalLen.Content = Locale.Instance["@_TOTAL LENGTH"];
            _ResetLabelLimits();

            // The second dimension block uses the same captions with a "[1]" suffix.
            LblDimensions1.Content = Locale.Instance["@_TOTAL DIMENSIONS"] + "[1]";
            LblXmax1.Content = Locale.Instance["@_XMAX"] + "[1]";
            LblXmin1.Content = Locale.Instance["@_XMIN"] + "[1]";
            LblYmax1.Content = Locale.Instance["@_YMAX"] + "[1]";
            LblYmin1.Content = Locale.Instance["@_YMIN"] + "[1]";
            LblZmax1.Content = Locale.Instance["@_ZMAX"] + "[1]";
            LblZmin1.Content = Locale.Instance["@_ZMIN"] + "[1]";

            BtnShowMarker.Header = Locale.Instance["@_SHOW MARKER ORIGINS"];
            BtnShowZeroOrigins.Header = Locale.Instance["@_SHOW ZERO ORIGINS"];
            BtnShowFileOrigins.Header = Locale.Instance["@_SHOW FILE ORIGINS"];
            BtnShowWorkPlan.Header = Locale.Instance["@_SHOW WORK PLAN"];
            BtnShowAbsoluteOrigins.Header = Locale.Instance["@_SHOW ABSOLUTE ORIGINS"];
            BtnShowWorkOrigins.Header = Locale.Instance["@_SHOW WORK ORIGINS"];
            BtnShowHeadOrigins.Header = Locale.Instance["@_SHOW HEAD ORIGINS"];
            BtnShowWorkOffset.Header = Locale.Instance["@_SHOW WORK OFFSET"];
            BtnShowG0.Header = Locale.Instance["@_SHOW G0"];
            BtnShowEdges.Header = Locale.Instance["@_SHOW EDGE"];
            BtnGeneralSettings.Header = Locale.Instance["@_PREVIEW SETTINGS"];
            BtnZoomVisibility.Header = Locale.Instance["@_BUTTON ZOOM VISIBILITY"];
            BtnExtendVisibility.Header = Locale.Instance["@_BUTTON EXTEND VISIBILITY"];
            BtnShowRealTimeMarker.Header = Locale.Instance["@_SHOW REAL TIME MARKER"];
        }

        /// <summary>
        /// Creates the simulation engine, drawing, marker, element finder and highlighter, then
        /// points every drawing delegate of the simulation at the matching DrawCs method. Must run
        /// before anything uses UsDraw; InitIsoUs calls it first. The offset and origin delegates
        /// of the CPU's simulation are wired to DrawCs as well.
        /// </summary>
        private void SetDelegate() {
            MySimula = new Simulation.SimulIso();
            MyIsoUs.MyMaster.SetClassSimula(MySimula);
            MyMarker = new UsMarker(this);
            UsDraw = new DrawCs(this);
            MyGetElement = new UsGetElement(this);
            MyHighLights = new UsHighLights(this, LblInfo);

            MySimula.MyPiano.MyClearListAll = new Simulation.Piano.DClearListAll(UsDraw.ClearListAll);
            MySimula.MyPiano.MySetWorkPlane = new Simulation.Piano.DSettaPianoLav(UsDraw.WorkPlaneSet);
            MySimula.MyPiano.MyBeginScene = new Simulation.Piano.DBeginScene(UsDraw.BeginScene);
            MySimula.MyPiano.MyEndScene = new Simulation.Piano.DEndScene(UsDraw.EndScene);
            MySimula.MyPiano.MyAddToolOffsetError = new Simulation.Piano.DAddScarto(UsDraw.AddOffsetError);
            MySimula.MyPiano.MyDrawCompensa = new Simulation.Piano.DDrawCompensa(UsDraw.DrawToolOffset);
            MySimula.MyPiano.MyMoveTo = new Simulation.Piano.DMoveTo(UsDraw.MoveTo);
            MySimula.MyPiano.MyLineTo = new Simulation.Piano.DLineTo(UsDraw.LineTo);
            MySimula.MyPiano.MyArcTo = new Simulation.Piano.DArcTo(UsDraw.ArcTo);
            MySimula.MyPiano.MyLineTo_1 = new Simulation.Piano.DLineTo_1(UsDraw.LineTo_1);
            MySimula.MyPiano.MyShowList = new Simulation.Piano.DCentraInCanvas(UsDraw.ShowList);
            MySimula.MyPiano.MySetAxisZ = new Simulation.Piano.DSetAsseZ(UsDraw.SetAxisZ);
            MySimula.MyPiano.MySelectH = new Simulation.Piano.DSelectH(UsDraw.SelectHead);
            MySimula.MyPiano.MyToolDiameter = new Simulation.Piano.SetToolDiameter(UsDraw.ToolDiameter);
            MyIsoUs.MyMaster.GetLink.MyCpu.Gsimula.MySimulationSetOffset = new GalmeNex.MoveSimula.DSetOffset(UsDraw.SetOffset);
            MyIsoUs.MyMaster.GetLink.MyCpu.Gsimula.MySimulationSetOrigin = new GalmeNex.MoveSimula.DSetOrigin(UsDraw.SetOrigin);
        }

        private void SetToolTip() {
            CheckPan.ToolTip = Locale.Instance["@_PAN AREA"];
            CheckRotate.ToolTip = Locale.Instance["@_ROTATE AREA"];
            CheckShowOrigins.ToolTip = Locale.Instance["@_SHOW ORIGINS INFO"];
            CheckShowLine.ToolTip = Locale.Instance["@_SHOW LINES INFO"];
            BtnZoomToFit.ToolTip = Locale.Instance["@_DEFAULT ZOOM"];
            BtnConfig.ToolTip = Locale.Instance["@_PREVIEW CONFIG"];
            BtnZoomIn.ToolTip = Locale.Instance["@_ZOOM IN"];
            BtnZoomOut.ToolTip = Locale.Instance["@_ZOOM OUT"];
            BtnZoomSimulation.ToolTip = Locale.Instance["@_EXPAND SIMULATION WINDOW"];
            BtnCursorSx.ToolTip = Locale.Instance["@_SHOW MOVE LEFT"];
            BtnCursorDx.ToolTip = Locale.Instance["@_SHOW MOVE RIGHT"];
            CheckShowLineCursor.ToolTip = Locale.Instance["@_SHOW LINES CURSOR"];
            BtnPipe.ToolTip = Locale.Instance["@_SHOW PIPE ON OFF"];
        }

        /// <summary>
        /// Applies settings in an order that matters: drawing objects first, then stored flags,
        /// cursor and resolutions, then viewport hooks, the real-time marker, the cursor's viewport
        /// entry, colours and finally the style.
        /// </summary>
        private void InitIsoUs() {
            SetDelegate();
            // One slot per configured axis in both segment buffers.
            SegmentPointG0G1.AxisPoints = new Int32[MyIsoUs.UsConfig.NumberOfAxes];
            SegmentPointG2G3.AxisPoints = new Int32[MyIsoUs.UsConfig.NumberOfAxes];
            UsDraw.WorkPlaneX = 0;
            UsDraw.WorkPlaneY = 1;
            // These parses are outside a try block, so the stored text must be a valid integer or
            // boolean.
            UsDraw.MaxSegmentsPreview = int.Parse(UsStyles.Instance.MyUsEnvironment.GetValue("MaxSegmentsPreview", "100000", MyIsoUs.GetIndexCnC));
            ButtonZoomVisibility = Boolean.Parse(UsStyles.Instance.MyUsEnvironment.GetValue("ButtonZoomVisibility", "true", MyIsoUs.GetIndexCnC));
            AllowsExtendVisibility = Boolean.Parse(UsStyles.Instance.MyUsEnvironment.GetValue("AllowsButtonExtendVisibility", "true", MyIsoUs.GetIndexCnC));
            ButtonExtendVisibility = Boolean.Parse(UsStyles.Instance.MyUsEnvironment.GetValue("ButtonExtendVisibility", "true", MyIsoUs.GetIndexCnC));
            // A stored cursor name that is not an enum member falls back to RealTool; the
            // resolutions below fall back to their defaults the same way.
            try {
                UsCursorType = (UsCursorTypeDef) Enum.Parse(typeof(UsCursorTypeDef), UsStyles.Instance.MyUsEnvironment.GetValue("UsCursorType", "RealTool", MyIsoUs.GetIndexCnC));
            }
            catch {
                UsCursorType = UsCursorTypeDef.RealTool;
            }
            try {
                ArcResolution = int.Parse(UsStyles.Instance.MyUsEnvironment.GetValue("UsArcResolution", "8", MyIsoUs.GetIndexCnC));
            }
            catch {
                ArcResolution = 8;
            }
            try {
                LatheResolution = Double.Parse(UsStyles.Instance.MyUsEnvironment.GetValue("UsLatheResolution", "0.05", MyIsoUs.GetIndexCnC));
            }
            catch {
                LatheResolution = 0.05;
            }
            SetViewPort3D();
            MyIsoUs.AxesDemandValueChanged += new EventHandler<AxesValueArg>(MyIsoUs_AxesDemandValueChanged);
            MyRealTimeMarker = new UsRealTimeMarker(this);
            // MyCursor exists at this point because the UsCursorType assignment above created it.
            MyCursor.AddInViewPort();
            GetEnvironement();
            InitStyle();
        }

        private void InitStyle() {
            // Skipped in the designer, where the shared style set is not loaded.
            if (DesignerProperties.GetIsInDesignMode(this)) return;
            SetStyle(UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", 0));              // 0 ===> MyCnc Index
        }

        /// <summary>
        /// Loads a bitmap from the Materials folder under the install path and tiles it; a missing
        /// file yields Materials.Red. Each tile spans twice the image size in absolute units, so a
        /// 64 by 64 image tiles every 128 units.
        /// </summary>
        private Material GetMaterialFromFile(String _Mat) {
            String _Mats = MyIsoUs.GetPathIsoUs + "\\UsSimulationParts\\Materials\\BitMap\\" + _Mat;
            if (!System.IO.File.Exists(_Mats)) return Materials.Red;
            ImageBrush _Ib = new ImageBrush();
            _Ib.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(_Mats));
            _Ib.TileMode = TileMode.Tile;
            _Ib.ViewportUnits = BrushMappingMode.Absolute;
            _Ib.ViewboxUnits = BrushMappingMode.Absolute;
            _Ib.Stretch = Stretch.Fill;
            _Ib.AlignmentX = AlignmentX.Center;
            _Ib.AlignmentY = AlignmentY.Center;
            _Ib.Viewport = new Rect(0, 0, _Ib.ImageSource.Width * 2, _Ib.ImageSource.Height * 2);
            DiffuseMaterial _M1 = new DiffuseMaterial(_Ib);
            _M1.AmbientColor = Colors.White;
            return _M1;
        }

        /// <summary>
        /// Builds a diffuse layer with full white ambient colour plus a specular layer of grey 127
        /// (255 * 0.5 cast to byte) and power 30.
        /// </summary>
        private Material CreateMaterial(Brush brush, bool freeze = true) {

            // Create a Material
            double diffuse = 0.5;
            double specpow = 30;
            byte ambient = 255;

            MaterialGroup mg = new MaterialGroup();
            mg.Children.Add(new DiffuseMaterial(brush) { AmbientColor = Color.FromRgb(ambient, ambient, ambient) });
            if (specpow > 0) {
                byte spec = (byte)(255 * diffuse);
                mg.Children.Add(new SpecularMaterial(new SolidColorBrush(Color.FromRgb(spec, spec, spec)), specpow));
            }
            return mg;
        }

        /// <summary>
        /// Names containing '.' are treated as bitmap files; known colour names get a material, Hue
        /// and Rainbow use the library presets, and any other name or exception, such as a null
        /// name, yields Materials.Red.
        /// </summary>
        internal Material GetMaterial(String _Mat) {
            try {
                if (_Mat.Contains(".")) return GetMaterialFromFile(_Mat);
                switch (_Mat) {
                    case "Black":
                        return CreateMaterial(Brushes.Black);
                    case "Blue":
                        return CreateMaterial(Brushes.Blue);
                    case "Brown":
                        return CreateMaterial(Brushes.Brown);
                    case "DarkGray":
                        return CreateMaterial(Brushes.DarkGray);
                    case "Gold":
                        return CreateMaterial(Brushes.Gold);
                    case "Gray":
                        return CreateMaterial(Brushes.Gray);
                    case "Green":
                        return CreateMaterial(Brushes.Green);
                    case "Hue":
                        return Materials.Hue;
                    case "LightGray":
                        return CreateMaterial(Brushes.LightGray);
                    case "Rainbow":
                        return Materials.Rainbow;
                    case "Red":
                        return CreateMaterial(Brushes.Red);
                    case "White":
                        return CreateMaterial(Brushes.White);
                    case "Yellow":
                        return CreateMaterial(Brushes.Yellow);
                    default:
                        return Materials.Red;
                }
            }
            catch {
                return Materials.Red;
            }
        }

        /// <summary>
        /// Reads "R,G,B" from the environment, or splits _DefColor directly when _Env is null.
        /// Fewer than three parts or a part outside 0 to 255 gives Gray; for example "300,0,0"
        /// returns Gray and "255,0,0" returns red.
        /// </summary>
        internal Color _GetColor(String _Env, String _DefColor) {
            byte R, G, B;
            String[] RGB = _Env==null? _DefColor.Split(',') : UsStyles.Instance.MyUsEnvironment.GetValue(_Env, _DefColor, MyIsoUs.GetIndexCnC).Split(',');
            try {
                R = Byte.Parse(RGB[0]);
                G = Byte.Parse(RGB[1]);
                B = Byte.Parse(RGB[2]);
                return Color.FromRgb(R, G, B);
            }
            catch {
                return Colors.Gray;
            }
        }

        /// <summary>
        /// Persists the chosen style, then pulls every style-dependent resource out of the style
        /// dictionary by key and applies it. A key missing from the chosen style, or a resource of
        /// another type, makes the cast or lookup fail.
        /// </summary>
        private void SetStyle(String NameStyle) {
            if (DesignerProperties.GetIsInDesignMode(this)) return;

            UsStyles.Instance.MyUsEnvironment.SetValue("Style", NameStyle, 0);                          // 0 ===> MyCnc Index

            if (MySettings != null) MySettings.SetStyle();

            Object _Obj = MyPanelStyle[NameStyle]["MainGridStyle"];
            MyCmdObj.UsGridStyle = (Style)_Obj;

            _Obj = MyPanelStyle[NameStyle]["TextBoxStyle"];
            MyCmdObj.UsTextBox = (Style)_Obj;

            _Obj = MyPanelStyle[NameStyle]["LabelCommandsStyle"];
            MyCmdObj.UsLabelCommandsStyle = (Style)_Obj;

            _Obj = MyPanelStyle[NameStyle]["UsPreviewCheckBox"];
            MyCmdObj.UsPreviewCheckBox = (Style)_Obj;

            _Obj = MyPanelStyle[NameStyle]["LabelFlashStyle"];
            MyCmdObj.UsLabelFlashStyle = (Style)_Obj;

            // One flashing storyboard comes from the style and each limit label gets its own
            // clone, because a storyboard has a single target.
            _Obj = MyPanelStyle[NameStyle]["LabelFlash"];
            LblXminAnimation = (Storyboard)_Obj;
            Storyboard.SetTarget(LblXminAnimation, LblXmin);

            LblXmaxAnimation = LblXminAnimation.Clone();
            Storyboard.SetTarget(LblXmaxAnimation, LblXmax);

            LblYminAnimation = LblXminAnimation.Clone();
            Storyboard.SetTarget(LblYminAnimation, LblYmin);

            LblYmaxAnimation = LblXminAnimation.Clone();
            Storyboard.SetTarget(LblYmaxAnimation, LblYmax);

            LblZminAnimation = LblXminAnimation.Clone();
            Storyboard.SetTarget(LblZminAnimation, LblZmin);

            LblZmaxAnimation = LblXminAnimation.Clone();
            Storyboard.SetTarget(LblZmaxAnimation, LblZmax);

            // Material names in the style are stored as Label content and resolved through
            // GetMaterial.
            _Obj = MyPanelStyle[NameStyle]["PreviewPlanColor"];
            Label _LblBackGround = (Label)_Obj;
            DrawPlaneMaterial = GetMaterial(_LblBackGround.Content.ToString());

            _Obj = MyPanelStyle[NameStyle]["StretchyExpanderTemp"];
            MyExp.Template = (ControlTemplate)_Obj;

            _Obj = MyPanelStyle[NameStyle]["PreviewMarkerAbsoluteOrigins"];
            _LblBackGround = (Label)_Obj;
            MarkerAbsoluteOriginsColor = _LblBackGround.Foreground;

            _Obj = MyPanelStyle[NameStyle]["PreviewMarkerWorkOrigins"];
            _LblBackGround = (Label)_Obj;
            MarkerWorkOriginsColor = _LblBackGround.Foreground;

            _Obj = MyPanelStyle[NameStyle]["PreviewMarkerWorkOffset"];
            _LblBackGround = (Label)_Obj;
            MarkerWorkOffsetColor = _LblBackGround.Foreground;

            _Obj = MyPanelStyle[NameStyle]["PreviewZeroOrigins"];
            _LblBackGround = (Label)_Obj;
            MarkerZeroOriginsColor = GetMaterial(_LblBackGround.Content.ToString());

            _Obj = MyPanelStyle[NameStyle]["PreviewFileOrigins"];
            _LblBackGround = (Label)_Obj;
            MarkerFileOriginsColor = GetMaterial(_LblBackGround.Content.ToString());

            _Obj = MyPanelStyle[NameStyle]["PreviewMarkShowLineColor"];
            _LblBackGround = (Label)_Obj;
            MarkerShowLineColor = GetMaterial(_LblBackGround.Content.ToString());

            // The style background is applied now only when the canvas colour is the 0,1,2 marker,
            // and it is remembered for later canvas colour changes.
            _Obj = MyPanelStyle[NameStyle]["PreviewCanvasBackGroundColor"];
            _LblBackGround = (Label)_Obj;
            if (CanvasBackGroundColor.R == 0 && CanvasBackGroundColor.G == 1 && CanvasBackGroundColor.B == 2)
                MyViewport3D.Background = _LblBackGround.Background;
            _CanvasDefaultColor = _LblBackGround.Background;

            _Obj = MyPanelStyle[NameStyle]["ButtonCommandsStyle"];
            MyCmdObj.UsButtonCommandsStyle = (Style)_Obj;

            _Obj = MyPanelStyle[NameStyle]["UsContextMenuStyle"];
            MyCmdObj.UsContextMenuStyle = (Style)_Obj;

            // Button images are read from UsStyles\Images under the current directory; any failure
            // is rethrown as one exception carrying only the original message text.
            try {
                _Obj = MyPanelStyle[NameStyle]["ButtonZoomSim"];
                _LblBackGround = (Label)_Obj;
                _BtnZoomSimulation.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" + _LblBackGround.Content, UriKind.Absolute));
                BtnZoomSimulation.Background = _BtnZoomSimulation;

                _Obj = MyPanelStyle[NameStyle]["ButtonZoomIn"];
                _LblBackGround = (Label)_Obj;
                _BtnZoomIn.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" + _LblBackGround.Content, UriKind.Absolute));
                BtnZoomIn.Background = _BtnZoomIn;

                _Obj = MyPanelStyle[NameStyle]["ButtonPreviewConfig"];
                _LblBackGround = (Label)_Obj;
                _BtnConfig.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" + _LblBackGround.Content, UriKind.Absolute));
                BtnConfig.Background = _BtnConfig;

                _Obj = MyPanelStyle[NameStyle]["ButtonZoomOut"];
                _LblBackGround = (Label)_Obj;
                _BtnZoomOut.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" + _LblBackGround.Content, UriKind.Absolute));
                BtnZoomOut.Background = _BtnZoomOut;

                _Obj = MyPanelStyle[NameStyle]["ButtonZoomToFit"];
                _LblBackGround = (Label)_Obj;
                _BtnZoomToFit.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" + _LblBackGround.Content, UriKind.Absolute));
                BtnZoomToFit.Background = _BtnZoomToFit;

                _Obj = MyPanelStyle[NameStyle]["ButtonSxPreview"];
                _LblBackGround = (Label)_Obj;
                _BtnCursorSx.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" + _LblBackGround.Content, UriKind.Absolute));
                BtnCursorSx.Background = _BtnCursorSx;

                _Obj = MyPanelStyle[NameStyle]["ButtonDxPreview"];
                _LblBackGround = (Label)_Obj;
                _BtnCursorDx.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" + _LblBackGround.Content, UriKind.Absolute));
                BtnCursorDx.Background = _BtnCursorDx;

                _Obj = MyPanelStyle[NameStyle]["ButtonUsPipe"];
                _LblBackGround = (Label)_Obj;
                _BtnPipe.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" + _LblBackGround.Content, UriKind.Absolute));
                BtnPipe.Background = _BtnPipe;

                _Obj = MyPanelStyle[NameStyle]["CheckBoxPanArea"];
                _LblBackGround = (Label)_Obj;
                _ImgPan.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" + _LblBackGround.Content, UriKind.Absolute));
                ImgPan.Source = _ImgPan.ImageSource;

                _Obj = MyPanelStyle[NameStyle]["CheckBoxShowOrigins"];
                _LblBackGround = (Label)_Obj;
                _ImgShowOrigins.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" + _LblBackGround.Content, UriKind.Absolute));
                ImgShowOrigins.Source = _ImgShowOrigins.ImageSource;

                _Obj = MyPanelStyle[NameStyle]["CheckBoxRotate"];
                _LblBackGround = (Label)_Obj;
                _ImgRotate.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" + _LblBackGround.Content, UriKind.Absolute));
                ImgRotate.Source = _ImgRotate.ImageSource;

                _Obj = MyPanelStyle[NameStyle]["CheckBoxShowLineInfo"];
                _LblBackGround = (Label)_Obj;
                _ImgShowLine.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" + _LblBackGround.Content, UriKind.Absolute));
                ImgShowLine.Source = _ImgShowLine.ImageSource;

                _Obj = MyPanelStyle[NameStyle]["CheckBoxShowLineCursor"];
                _LblBackGround = (Label)_Obj;
                _ImgShowLineCursor.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" + _LblBackGround.Content, UriKind.Absolute));
                ImgShowLineCursor.Source = _ImgShowLineCursor.ImageSource;
            }
            catch (Exception _E) {
                throw new Exception("Simulation Image Load Error: " + _E.Message);
            }


            // The info and coordinate labels take the grid background and the dimension label's
            // foreground so they follow the active style.
            LblInfo.Background = MyGrid.Background;
            LblInfo.Opacity = 1;
            LblInfo.Foreground = LblDimensions.Foreground;

            LblX.Background = MyGrid.Background;
            LblX.Foreground = LblDimensions.Foreground;

            LblY.Background = MyGrid.Background;
            LblY.Foreground = LblDimensions.Foreground;

            LblZ.Background = MyGrid.Background;
            LblZ.Foreground = LblDimensions.Foreground;

            LblXValue.Background = MyGrid.Background;
            LblXValue.Foreground = LblDimensions.Foreground;

            LblYValue.Background = MyGrid.Background;
            LblYValue.Foreground = LblDimensions.Foreground;

            LblZValue.Background = MyGrid.Background;
            LblZValue.Foreground = LblDimensions.Foreground;
        }

        /// <summary>
        /// Resets every statistic and limit value to the "..." placeholder.
        /// </summary>
        public void ResetData() {
            ValLblDimensions.Content = "...";
            ValLblG0Segments.Content = "...";
            ValLblG1Segments.Content = "...";
            ValLblG2Segments.Content = "...";
            ValLblG3Segments.Content = "...";
            ValLblTotalLen.Content = "...";
            ValLblXmax.Content = "...";
            ValLblXmin.Content = "...";
            ValLblYmax.Content = "...";
            ValLblYmin.Content = "...";
            ValLblZmax.Content = "...";
            ValLblZmin.Content = "...";
            ValLblDimensions1.Content = "...";
            ValLblXmax1.Content = "...";
            ValLblXmin1.Content = "...";
            ValLblYmax1.Content = "...";
            ValLblYmin1.Content = "...";
            ValLblZmax1.Content = "...";
            ValLblZmin1.Content = "...";
        }

        /// <summary>
        /// At run time the shared style set from UsStyles replaces the one built in the
        /// constructor; in the designer only the local MainGrid resource is applied.
        /// </summary>
        private void DynamicLoadStyles() {
            if (!DesignerProperties.GetIsInDesignMode(this)) {
                UsStyles _MyUsStyles = UsStyles.Instance;
                MyPanelStyle = _MyUsStyles.MyPanelStyle;
            }
            else {
                MyCmdObj.UsGridStyle = (Style)FindResource("MainGrid");
            }
        }

        /// <summary>
        /// Collects bindable elements from MyGrid and GridExp and adds the two context menus
        /// explicitly, all into MyObjBind.
        /// </summary>
        private void SetBinding() {
            GetAllBinding _T = new GetAllBinding(MyGrid, MyObjBind);
            MyObjBind.Add(new AutomaticSetBinding(BtnShowMarker.ContextMenu, "UsContextMenuStyle"));
            MyObjBind.Add(new AutomaticSetBinding(BtnConfig.ContextMenu, "UsContextMenuStyle"));
            _T = new GetAllBinding(GridExp, MyObjBind);

        }

        /// <summary>
        /// Binds each element's Style to the MyCmdObj property named by BindingName, so assigning
        /// for example UsGridStyle in SetStyle restyles every bound element. Each entry's
        /// GetObjType must be a FrameworkElement.
        /// </summary>
        private void SetAllStyleBinding(List<AutomaticSetBinding> MyList) {
            for (int i = 0; i < MyList.Count; i++) {
                Binding _TempBind = new Binding(MyList[i].BindingName);
                _TempBind.Source = MyCmdObj;
                FrameworkElement _Elem = MyList[i].GetObjType as FrameworkElement;
                _Elem.DataContext = MyCmdObj;
                _Elem.SetBinding(FrameworkElement.StyleProperty, _TempBind);
            }
        }

        /// <summary>
        /// Value-type buffers for a straight segment; AxisPoints is sized to the number of axes by
        /// InitIsoUs.
        /// </summary>
        public struct PointsG0G1 {
            public Int32[] AxisPoints;
            public Int32 Line;
            public Double StartX;
            public Double StartY;
            public Double StartZ;
            public Int32 Vel;
            public DrawCs MyDraw;	
            public Int32 TypeMove;
        }

        /// <summary>
        /// Same as PointsG0G1 for arcs, adding direction, centre and radius.
        /// </summary>
        public struct PointsG2G3 {
            public Int32[] AxisPoints;
            public Int32 Line;
            public Double StartX;
            public Double StartY;
            public Double StartZ;
            public Int32 Vel;
            public DrawCs MyDraw;	
            public Int32 Sense;
            public Double CenterX;
            public Double CenterY;
            public Double Radius;
        }
    }
}

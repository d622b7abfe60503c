/*
 * Provides a settings window for a 3D toolpath simulation: it loads the current values from a
 * Simulation3D object into combos, text boxes and colour buttons, and writes them back when Ok is
 * pressed. The constructor must run its steps in order. The binding list is filled before styles
 * are bound to it, and the layer colour arrays and button tags are created before the colour
 * window or DataInit reads them. Combo items are also added before DataInit sets their text.
 * SetData turns text back into clamped numbers, enum values and colours, then redraws and saves
 * colours. Closing the window by any route clears the simulation's MySettings reference.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using System;
using System.Windows.Input;
using System.ComponentModel;
using System.IO;

using UsWork;
using StyleProp;

namespace UsSimulation
{
    /// <summary>
    /// Interaction logic for GeneralSettingsWin.xaml
    /// </summary>
    public partial class GeneralSettingsWin : Window
    {
        /// <summary>
        /// Shared simulation object: every value shown here is read from it in DataInit and written
        /// back to it in SetData.
        /// </summary>
        private Simulation3D MySimulation3D;
        /// <summary>
        /// Sixteen layer labels; index i matches layer i and the XAML control whose name ends in i,
        /// once Translate has run.
        /// </summary>
        private System.Windows.Controls.Label[] _LblColorLayer;
        /// <summary>
        /// Sixteen layer colour buttons, index-aligned with _LblColorLayer and with
        /// MySimulation3D.LayerParameters in DataInit and SetData.
        /// </summary>
        private Button[] _BtnColorLayer;
        /// <summary>
        /// The one colour picker window currently open. While it is non-null, BtnSetColor_Click
        /// ignores clicks, and this class never sets it back to null.
        /// </summary>
        internal ColorsWindow _MyColor;
        /// <summary>
        /// Shared list handed to each GetAllBinding in SetBinding and then read by
        /// SetAllStyleBinding to bind element styles.
        /// </summary>
        private List<AutomaticSetBinding> MyObjBind = new List<AutomaticSetBinding>();

        /// <summary>
        /// Brushes kept as fields so SetStyle can replace their ImageSource and reassign them as
        /// the Ok and Exit button backgrounds.
        /// </summary>
        private ImageBrush _BtnOk = new ImageBrush();
        private ImageBrush _BtnExit = new ImageBrush();

        /// <summary>
        /// The call order matters. SetBinding fills MyObjBind before SetAllStyleBinding reads it.
        /// Translate builds the layer arrays and colour tags that DataInit and BtnSetColor_Click
        /// rely on. InitDataCombo adds the combo items before DataInit selects them by text.
        /// </summary>
        public GeneralSettingsWin(Simulation3D _MySimulation3D)
        {
            MySimulation3D = _MySimulation3D;
            InitializeComponent();
            SetBinding();
            SetAllStyleBinding(MyObjBind);
            SetStyle();
            Translate();
            InitDataCombo();
            DataInit();
        }

        /// <summary>
        /// Opens a colour picker for the clicked button, whose Tag was set to a ColorM in
        /// Translate. The caption and default colour come from that tag. Setting Owner keeps the
        /// picker tied to this window, so WPF closes it together with this one.
        /// </summary>
        private void BtnSetColor_Click(object sender, RoutedEventArgs e)
        {
            if (_MyColor != null) return;
            System.Windows.Controls.Button ThisObject = (System.Windows.Controls.Button)sender;
            ColorM ThisColorObject = ThisObject.Tag as ColorM;
            this._MyColor = new ColorsWindow(MySimulation3D, this, ThisObject, ThisColorObject.Caption, ThisColorObject.DefColor);
            this._MyColor.Owner = this;
            this._MyColor.Show();
        }

        /// <summary>
        /// Validates typed characters through CheckIsNumeric with both flags false. The sibling
        /// handlers differ only in the two flags passed, and all three pass MaxSegments.Text as the
        /// current text.
        /// </summary>
        private void GetIntNoSign_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            MySimulation3D.MyIsoUs.UsUtility.CheckIsNumeric(e, MaxSegments.Text, false, false);
        }

        private void GetDoubleNoSign_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            MySimulation3D.MyIsoUs.UsUtility.CheckIsNumeric(e, MaxSegments.Text, true, false);
        }

        private void GetDoubleSign_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            MySimulation3D.MyIsoUs.UsUtility.CheckIsNumeric(e, MaxSegments.Text, true, true);
        }


        /// <summary>
        /// Closes without applying anything; edits are lost and GeneralSettings_Closing still runs.
        /// </summary>
        private void BtnExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// SetData runs before Close so values are applied while the controls still hold them.
        /// </summary>
        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            SetData();
            this.Close();
        }

        /// <summary>
        /// Runs for Ok, Exit and the title-bar close alike, so the simulation's MySettings
        /// reference is cleared on every close.
        /// </summary>
        private void GeneralSettings_Closing(object sender, CancelEventArgs e)
        {
            MySimulation3D.MySettings = null;
        }

        /// <summary>
        /// Parses with the application's NewProvider format and clamps the result into [_Min,
        /// _Max]. Any parse failure (empty or non-numeric text) returns _Min. Example with
        /// 0.1..100: "150" gives 100, "0.05" gives 0.1, "abc" gives 0.1.
        /// </summary>
        private double GetDataDouble(string _Text, double _Min, double _Max)
        {
            try
            {
                double _V = Convert.ToDouble(_Text, MySimulation3D.MyIsoUs.NewProvider);
                if (_V > _Max) return _Max;
                if (_V < _Min) return _Min;
                return _V;
            }
            catch
            {
                return _Min;
            }
        }

        /// <summary>
        /// Parses with Convert.ToInt32 under the current culture and clamps into [_Min, _Max]. Bad
        /// or overflowing text returns _Min. Example with 10000..100000000: "5000" gives 10000,
        /// "2147483648" overflows and gives 10000.
        /// </summary>
        private int GetDataInt(string _Text, int _Min, int _Max)
        {
            try
            {
                int _V = Convert.ToInt32(_Text);
                if (_V > _Max) return _Max;
                if (_V < _Min) return _Min;
                return _V;
            }
            catch
            {
                return _Min;
            }
        }

        /// <summary>
        /// Fills every combo list. The ON/OFF, X/Y and +/- strings must match the literals SetData
        /// and DataInit compare against. The SimulationType and CursorType entries must match enum
        /// member names for Enum.Parse in SetData.
        /// </summary>
        private void InitDataCombo()
        {
            ComboUseHeadsOffset.Items.Add("OFF");
            ComboUseHeadsOffset.Items.Add("ON");

            ComboEnableRotative.Items.Add("OFF");
            ComboEnableRotative.Items.Add("ON");

            ComboRotativeAxis.Items.Add("X");
            ComboRotativeAxis.Items.Add("Y");

            ComboZDirection.Items.Add("+");
            ComboZDirection.Items.Add("-");

            ComboArcResolution.Items.Add("ULTRAHIGH");
            ComboArcResolution.Items.Add("HIGH");
            ComboArcResolution.Items.Add("MEDIUM");
            ComboArcResolution.Items.Add("LOW");
            ComboArcResolution.Items.Add("ULTRALOW");

            ComboLatheResolution.Items.Add("ULTRAHIGH");
            ComboLatheResolution.Items.Add("HIGH");
            ComboLatheResolution.Items.Add("MEDIUM");
            ComboLatheResolution.Items.Add("LOW");
            ComboLatheResolution.Items.Add("ULTRALOW");

            SimulationType.Items.Add("Lines");
            SimulationType.Items.Add("Mesh");
            SimulationType.Items.Add("Lathe");
            SimulationType.Items.Add("CloseMesh");
            SimulationType.Items.Add("LayerT");

            CursorType.Items.Add("RealTool");
            CursorType.Items.Add("Pointer");
            CursorType.Items.Add("Blade");
            CursorType.Items.Add("RTCP");
            // Offers axis indices 0 to NumberOfAxes-1; with 5 axes the items are "0" to "4".
            for (int i = 0; i < MySimulation3D.MyIsoUs.UsConfig.NumberOfAxes; i++)
                IndexBladeAxis.Items.Add(i.ToString());
            // Lists each .Obj file name from the Tools folder under the program path.
            // Directory.GetFiles throws if the folder does not exist, which would abort the
            // constructor.
            string _StrDir = MySimulation3D.MyIsoUs.GetPathIsoUs + "\\UsSimulationParts\\Tools";
            string[] _toolPaths = Directory.GetFiles(_StrDir, "*.Obj");
            for (int i = 0; i < _toolPaths.Length; i++)
                ToolType.Items.Add(System.IO.Path.GetFileName(_toolPaths[i]));

            // Each line of Default.mat becomes a material entry, followed by every file name found
            // in the BitMap folder, so both kinds share one list.
            _StrDir = MySimulation3D.MyIsoUs.GetPathIsoUs + "\\UsSimulationParts\\Materials\\Default.mat";
            if (File.Exists(_StrDir))
            {
                string[] _mats = File.ReadAllLines(_StrDir);
                for (int i = 0; i < _mats.Length; i++)
                    MeshMaterial.Items.Add(_mats[i]);
            }
            _StrDir = MySimulation3D.MyIsoUs.GetPathIsoUs + "\\UsSimulationParts\\Materials\\BitMap";
            _toolPaths = Directory.GetFiles(_StrDir, "*.*");
            for (int i = 0; i < _toolPaths.Length; i++)
                MeshMaterial.Items.Add(System.IO.Path.GetFileName(_toolPaths[i]));
        }

        /// <summary>
        /// Applies every control value to the simulation, then redraws the current list, copies the
        /// button colours and saves them with SaveTnColor. Text comparisons are exact and
        /// case-sensitive, so any text other than "OFF", "X" or "+" selects the other branch.
        /// </summary>
        private void SetData()
        {
            if (ComboUseHeadsOffset.Text == "OFF") MySimulation3D.UsDraw.UseHeadsOffset = false;
            else MySimulation3D.UsDraw.UseHeadsOffset = true;

            if (ComboEnableRotative.Text == "OFF") MySimulation3D.MyRotateSimulation.IsEnabled = false;
            else MySimulation3D.MyRotateSimulation.IsEnabled = true;

            if (ComboRotativeAxis.Text == "X") MySimulation3D.MyRotateSimulation.LinearAxisIndex = 0;
            else MySimulation3D.MyRotateSimulation.LinearAxisIndex = 1;

            // An empty centre box is first set to "0". Otherwise GetDataDouble would fail to parse
            // it and return the minimum, -99999999, as the rotation centre.
            if (TextCenterX.Text == "") TextCenterX.Text = "0";
            MySimulation3D.MyRotateSimulation.RotateCenterX = GetDataDouble(TextCenterX.Text, -99999999.0, 99999999.0);
            if (TextCenterY.Text == "") TextCenterY.Text = "0";
            MySimulation3D.MyRotateSimulation.RotateCenterY = GetDataDouble(TextCenterY.Text, -99999999.0, 99999999.0);
            if (TextCenterZ.Text == "") TextCenterZ.Text = "0";
            MySimulation3D.MyRotateSimulation.RotateCenterZ = GetDataDouble(TextCenterZ.Text, -99999999.0, 99999999.0);


            if (ComboZDirection.Text == "+") MySimulation3D.MyRotateSimulation.AxisZdirection = false;
            else MySimulation3D.MyRotateSimulation.AxisZdirection = true;

            // Values are clamped rather than rejected. For example, a thickness of 0 becomes 0.1
            // and a zoom factor of 1 becomes 2.0.
            MySimulation3D.UsDraw.MaxSegmentsPreview = GetDataInt(MaxSegments.Text, 10000, 100000000);
            MySimulation3D.UsDraw.DrawPlaneThickness = GetDataDouble(DrawPlaneThickness.Text, 0.1, 100.0);
            MySimulation3D.UsDraw.DrawG0Thickness = GetDataDouble(DrawG0Thickness.Text, 0.1, 100.0);
            MySimulation3D.UsDraw.DrawG1G2G3Thickness = GetDataDouble(DrawG1G2G3Thickness.Text, 0.1, 100.0);
            MySimulation3D.UsDraw.DrawOffsetThickness = GetDataDouble(DrawOffsetThickness.Text, 0.1, 100.0);
            MySimulation3D.MyRealTimeMarker.MarkerThickness = GetDataDouble(DrawMarkerThickness.Text, 0.1, 100.0);

            MySimulation3D.UsDraw.ButtonZoomFactor = GetDataDouble(ZoomFactor.Text, 2.0, 100.0);

            MySimulation3D.MyCursor.ToolType = ToolType.Text;
            // The clamped diameter goes to both the draw settings and the cursor, and is persisted
            // per CNC index with NewProvider formatting so DataInit can read it back next time.
            MySimulation3D.UsDraw.MyTypeDraw.PreviewToolDiameter = GetDataDouble(ToolDiameter.Text, 0.01, 100.0);
            MySimulation3D.MyCursor.PreviewToolDiameter = MySimulation3D.UsDraw.MyTypeDraw.PreviewToolDiameter;
            MySimulation3D.MeshMaterial = MeshMaterial.Text;

            MySimulation3D.MyCursor.OffsetBlade = GetDataDouble(OffsetBlade.Text, 0.0, 360.0);
            UsStyles.Instance.MyUsEnvironment.SetValue("PreviewToolDiameter", MySimulation3D.MyCursor.PreviewToolDiameter.ToString(MySimulation3D.MyIsoUs.NewProvider), MySimulation3D.MyIsoUs.GetIndexCnC);

            try
            {
                // Enum.Parse throws on empty or unknown text, so the catch falls back to Lines.
                MySimulation3D.UsDraw.SimualationType = (DrawCs.UsSimulationType)Enum.Parse(typeof(DrawCs.UsSimulationType), SimulationType.Text);
            }
            catch
            {
                MySimulation3D.UsDraw.SimualationType = DrawCs.UsSimulationType.Lines;
            }

            try
            {
                // If the text matches none of the five names, ArcResolution keeps its previous
                // value. The mapping is the reverse of the one in DataInit: ULTRAHIGH=1, HIGH=4,
                // MEDIUM=8, LOW=16, ULTRALOW=32.
                if (ComboArcResolution.Text == "ULTRAHIGH") MySimulation3D.ArcResolution = 1;
                if (ComboArcResolution.Text == "HIGH") MySimulation3D.ArcResolution = 4;
                if (ComboArcResolution.Text == "MEDIUM") MySimulation3D.ArcResolution = 8;
                if (ComboArcResolution.Text == "LOW") MySimulation3D.ArcResolution = 16;
                if (ComboArcResolution.Text == "ULTRALOW") MySimulation3D.ArcResolution = 32;
            }
            catch
            {
                MySimulation3D.ArcResolution = 8;
            }

            try
            {
                // Same pattern as arc resolution: unmatched text leaves LatheResolution unchanged.
                // DataInit reads these exact double literals back with ==, so only these five
                // values map to a named entry.
                if (ComboLatheResolution.Text == "ULTRAHIGH") MySimulation3D.LatheResolution = 0.005;
                if (ComboLatheResolution.Text == "HIGH") MySimulation3D.LatheResolution = 0.01;
                if (ComboLatheResolution.Text == "MEDIUM") MySimulation3D.LatheResolution = 0.05;
                if (ComboLatheResolution.Text == "LOW") MySimulation3D.LatheResolution = 0.1;
                if (ComboLatheResolution.Text == "ULTRALOW") MySimulation3D.LatheResolution = 0.5;
            }
            catch
            {
                MySimulation3D.LatheResolution = 0.05;
            }

            try
            {
                // An unknown or empty cursor name falls back to RealTool.
                MySimulation3D.UsCursorType = (Simulation3D.UsCursorTypeDef)Enum.Parse(typeof(Simulation3D.UsCursorTypeDef), CursorType.Text);
            }
            catch
            {
                MySimulation3D.UsCursorType = Simulation3D.UsCursorTypeDef.RealTool;
            }
            // int.Parse has no fallback here, so non-integer combo text throws out of SetData
            // before the close in BtnOk_Click.
            MySimulation3D.MyCursor.IndexBladeAxis = int.Parse(IndexBladeAxis.Text);

            // Runs after the ON/OFF combo has been applied, so with fewer than 3 axes rotation
            // ends up disabled whatever the user chose.
            if (MySimulation3D.MyIsoUs.UsConfig.NumberOfAxes < 3) MySimulation3D.MyRotateSimulation.IsEnabled = false;

            MySimulation3D.UsDraw.RedrawActualList();
            // The casts assume each button background is a SolidColorBrush, as set by DataInit.
            MySimulation3D.DrawG0Color = ((SolidColorBrush)BtnG0Color.Background).Color;
            MySimulation3D.DrawG1Color = ((SolidColorBrush)BtnG1Color.Background).Color;
            MySimulation3D.DrawG2Color = ((SolidColorBrush)BtnG2Color.Background).Color;
            MySimulation3D.DrawG3Color = ((SolidColorBrush)BtnG3Color.Background).Color;
            MySimulation3D.DrawOffsetColor = ((SolidColorBrush)BtnOffsetColor.Background).Color;
            MySimulation3D.MyRealTimeMarker.MarkerColor = ((SolidColorBrush)BtnMarkerColor.Background).Color;
            // The comparison uses the brush reference, so it matches only while the button still
            // holds the _CanvasDefaultColor object. In that case the colour (0,1,2) is stored, and
            // DataInit maps it back to that default brush.
            if (BtnCanvasColor.Background == MySimulation3D._CanvasDefaultColor)
                MySimulation3D.CanvasBackGroundColor = Color.FromRgb(0, 1, 2);
            else
                MySimulation3D.CanvasBackGroundColor = ((SolidColorBrush)BtnCanvasColor.Background).Color;
            // Writes one colour per button into LayerParameters[i], so LayerParameters must have
            // at least 16 entries.
            for (int i = 0; i < _BtnColorLayer.Length; i++)
                MySimulation3D.LayerParameters[i].LayerColor = ((SolidColorBrush)_BtnColorLayer[i].Background).Color;

            // Runs last so the layer and line colours above are already assigned when saved.
            MySimulation3D.SaveTnColor();
        }

        /// <summary>
        /// Mirrors SetData, turning stored values into control text. A stored value with no
        /// matching choice shows MEDIUM for the arc and lathe resolutions.
        /// </summary>
        private void DataInit()
        {
            if (MySimulation3D.UsDraw.UseHeadsOffset) ComboUseHeadsOffset.Text = "ON";
            else ComboUseHeadsOffset.Text = "OFF";

            if (MySimulation3D.MyRotateSimulation.IsEnabled) ComboEnableRotative.Text = "ON";
            else ComboEnableRotative.Text = "OFF";

            if (MySimulation3D.MyRotateSimulation.LinearAxisIndex == 0) ComboRotativeAxis.Text = "X";
            else ComboRotativeAxis.Text = "Y";

            // AxisZdirection true shows "-", matching SetData, where "+" stores false.
            if (MySimulation3D.MyRotateSimulation.AxisZdirection) ComboZDirection.Text = "-";
            else ComboZDirection.Text = "+";

            TextCenterX.Text = MySimulation3D.MyRotateSimulation.RotateCenterX.ToString(MySimulation3D.MyIsoUs.NewProvider);
            TextCenterY.Text = MySimulation3D.MyRotateSimulation.RotateCenterY.ToString(MySimulation3D.MyIsoUs.NewProvider);
            TextCenterZ.Text = MySimulation3D.MyRotateSimulation.RotateCenterZ.ToString(MySimulation3D.MyIsoUs.NewProvider);

            MaxSegments.Text = MySimulation3D.UsDraw.MaxSegmentsPreview.ToString();
            DrawPlaneThickness.Text = MySimulation3D.UsDraw.DrawPlaneThickness.ToString(MySimulation3D.MyIsoUs.NewProvider);
            DrawG0Thickness.Text = MySimulation3D.UsDraw.DrawG0Thickness.ToString(MySimulation3D.MyIsoUs.NewProvider);
            DrawG1G2G3Thickness.Text = MySimulation3D.UsDraw.DrawG1G2G3Thickness.ToString(MySimulation3D.MyIsoUs.NewProvider);
            DrawOffsetThickness.Text = MySimulation3D.UsDraw.DrawOffsetThickness.ToString(MySimulation3D.MyIsoUs.NewProvider);
            DrawMarkerThickness.Text = MySimulation3D.MyRealTimeMarker.MarkerThickness.ToString(MySimulation3D.MyIsoUs.NewProvider);
            SimulationType.Text = MySimulation3D.UsDraw.SimualationType.ToString();
            ZoomFactor.Text = MySimulation3D.UsDraw.ButtonZoomFactor.ToString(MySimulation3D.MyIsoUs.NewProvider);
            CursorType.Text = MySimulation3D.UsCursorType.ToString();

            if (MySimulation3D.ArcResolution == 1) ComboArcResolution.Text = "ULTRAHIGH";
            else if (MySimulation3D.ArcResolution == 4) ComboArcResolution.Text = "HIGH";
            else if (MySimulation3D.ArcResolution == 8) ComboArcResolution.Text = "MEDIUM";
            else if (MySimulation3D.ArcResolution == 16) ComboArcResolution.Text = "LOW";
            else if (MySimulation3D.ArcResolution == 32) ComboArcResolution.Text = "ULTRALOW";
            else ComboArcResolution.Text = "MEDIUM";

            if (MySimulation3D.LatheResolution == 0.005) ComboLatheResolution.Text = "ULTRAHIGH";
            else if (MySimulation3D.LatheResolution == 0.01) ComboLatheResolution.Text = "HIGH";
            else if (MySimulation3D.LatheResolution == 0.05) ComboLatheResolution.Text = "MEDIUM";
            else if (MySimulation3D.LatheResolution == 0.1) ComboLatheResolution.Text = "LOW";
            else if (MySimulation3D.LatheResolution == 0.5) ComboLatheResolution.Text = "ULTRALOW";
            else ComboLatheResolution.Text = "MEDIUM";

            ToolType.Text = MySimulation3D.MyCursor.ToolType;
            // The tool diameter, blade offset and blade axis come from the per-CNC environment
            // store, with defaults "5", "180" and "-1" when no value is saved.
            ToolDiameter.Text = UsStyles.Instance.MyUsEnvironment.GetValue("PreviewToolDiameter", "5", MySimulation3D.MyIsoUs.GetIndexCnC);
            MeshMaterial.Text = MySimulation3D.MeshMaterial;
            OffsetBlade.Text = UsStyles.Instance.MyUsEnvironment.GetValue("OffsetBlade", "180", MySimulation3D.MyIsoUs.GetIndexCnC);
            IndexBladeAxis.Text = UsStyles.Instance.MyUsEnvironment.GetValue("IndexBladeAxis", "-1", MySimulation3D.MyIsoUs.GetIndexCnC);

            BtnOffsetColor.Background = new SolidColorBrush(MySimulation3D.DrawOffsetColor);
            BtnG0Color.Background = new SolidColorBrush(MySimulation3D.DrawG0Color);
            BtnG1Color.Background = new SolidColorBrush(MySimulation3D.DrawG1Color);
            BtnG2Color.Background = new SolidColorBrush(MySimulation3D.DrawG2Color);
            BtnG3Color.Background = new SolidColorBrush(MySimulation3D.DrawG3Color);
            BtnMarkerColor.Background = new SolidColorBrush(MySimulation3D.MyRealTimeMarker.MarkerColor);
            // The stored colour (0,1,2) is shown as the _CanvasDefaultColor brush object itself,
            // which lets SetData's reference comparison recognise it again.
            if ((MySimulation3D.CanvasBackGroundColor.R == 0) && (MySimulation3D.CanvasBackGroundColor.G == 1) && (MySimulation3D.CanvasBackGroundColor.B == 2))
                BtnCanvasColor.Background = MySimulation3D._CanvasDefaultColor;
            else
                BtnCanvasColor.Background = new SolidColorBrush(MySimulation3D.CanvasBackGroundColor);

            // Loops over LayerParameters.Length but indexes the 16-slot _BtnColorLayer, so more
            // than 16 layers would go out of range.
            for (int i = 0; i < MySimulation3D.LayerParameters.Length; i++)
                _BtnColorLayer[i].Background = new SolidColorBrush(MySimulation3D.LayerParameters[i].LayerColor);
        }

        /// <summary>
        /// Besides localising captions, this method builds the 16-entry layer arrays and gives
        /// every colour button a ColorM tag. Each label's Content is set before the tag that copies
        /// it, because the tag's caption is read from that Content.
        /// </summary>
        private void Translate()
        {
            _LblColorLayer = new System.Windows.Controls.Label[16];
            _BtnColorLayer = new Button[16];
            for (int i = 0; i < _LblColorLayer.Length; i++)
            {
                _LblColorLayer[i] = new System.Windows.Controls.Label();
                _BtnColorLayer[i] = new Button();
            }
            // Replaces each placeholder created above with the XAML control of the same index, so
            // later loops reach the real controls.
            _LblColorLayer[0] = LblColorT0;
            _LblColorLayer[1] = LblColorT1;
            _LblColorLayer[2] = LblColorT2;
            _LblColorLayer[3] = LblColorT3;
            _LblColorLayer[4] = LblColorT4;
            _LblColorLayer[5] = LblColorT5;
            _LblColorLayer[6] = LblColorT6;
            _LblColorLayer[7] = LblColorT7;
            _LblColorLayer[8] = LblColorT8;
            _LblColorLayer[9] = LblColorT9;
            _LblColorLayer[10] = LblColorT10;
            _LblColorLayer[11] = LblColorT11;
            _LblColorLayer[12] = LblColorT12;
            _LblColorLayer[13] = LblColorT13;
            _LblColorLayer[14] = LblColorT14;
            _LblColorLayer[15] = LblColorT15;

            _BtnColorLayer[0] = BtnColorT0;
            _BtnColorLayer[1] = BtnColorT1;
            _BtnColorLayer[2] = BtnColorT2;
            _BtnColorLayer[3] = BtnColorT3;
            _BtnColorLayer[4] = BtnColorT4;
            _BtnColorLayer[5] = BtnColorT5;
            _BtnColorLayer[6] = BtnColorT6;
            _BtnColorLayer[7] = BtnColorT7;
            _BtnColorLayer[8] = BtnColorT8;
            _BtnColorLayer[9] = BtnColorT9;
            _BtnColorLayer[10] = BtnColorT10;
            _BtnColorLayer[11] = BtnColorT11;
            _BtnColorLayer[12] = BtnColorT12;
            _BtnColorLayer[13] = BtnColorT13;
            _BtnColorLayer[14] = BtnColorT14;
            _BtnColorLayer[15] = BtnColorT15;

            this.Title = Locale.Instance["@_PREVIEW SETTINGS"];
            LblMaxSegments.Content = Locale.Instance["@_MAX SEGMENTS PREVIEW"];
            LblDrawPlaneThickness.Content = Locale.Instance["@_PLAN THICKNESS"];
            LblDrawG0Thickness.Content = Locale.Instance["@_G0 THICKNESS"];
            LblDrawG1G2G3Thickness.Content = Locale.Instance["@_G1G2G3 THICKNESS"];
            LblDrawOffsetThickness.Content = Locale.Instance["@_OFFSET THICKNESS"];
            LblDrawMarkerThickness.Content = Locale.Instance["@_MARKER REALTIME THICKNESS"];
            LblSimulationType.Content = Locale.Instance["@_SIMULATION TYPE"];
            LblZoomFactor.Content = Locale.Instance["@_ZOOM FACTOR"];
            LblCursorType.Content = Locale.Instance["@_CURSOR TYPE"];
            LblToolType.Content = Locale.Instance["@_TOOL TYPE"];
            LblToolDiameter.Content = Locale.Instance["@_DEFAULT TOOL DIAMETER"];
            LblMeshMaterial.Content = Locale.Instance["@_MESH MATERIAL"];
            LblArcResolution.Content = Locale.Instance["@_ARC RESOLUTION"];
            LblLatheResolution.Content = Locale.Instance["@_LATHE RESOLUTION"];
            LblOffsetBlade.Content = Locale.Instance["@_OFFSET BLADE"];
            GroupBlade.Header = Locale.Instance["@_BLADE PARAMETERS"];
            GroupLayerTcolors.Header = Locale.Instance["@_COLOR LAYER T"];
            LblBladeAxis.Content = Locale.Instance["@_BLADE AXIS"];

            LblUseHeadsOffset.Content = Locale.Instance["@_USE HEADS OFFSET"];
            LblEnableRotative.Content = Locale.Instance["@_ENABLED ROTATIVE"];
            LblRotativeAxis.Content = Locale.Instance["@_ROTATIVE AXIS"];
            LblZDirection.Content = Locale.Instance["@_Z DIRECTION"];
            LblCenterX.Content = Locale.Instance["@_ROTATE CENTER X"];
            LblCenterY.Content = Locale.Instance["@_ROTATE CENTER Y"];
            LblCenterZ.Content = Locale.Instance["@_ROTATE CENTER Z"];

            LblOffsetColor.Content = Locale.Instance["@_LINE OFFSET COLOR"];
            // Each ColorM pairs the localised caption with a default colour string.
            // BtnSetColor_Click passes both to the ColorsWindow.
            BtnOffsetColor.Tag = new ColorM(LblOffsetColor.Content.ToString(), "0,255,0");
            LblG0Color.Content = Locale.Instance["@_LINE G0 COLOR"];
            BtnG0Color.Tag = new ColorM(LblG0Color.Content.ToString(), "190,190,190");
            LblG1Color.Content = Locale.Instance["@_LINE G1 COLOR"];
            BtnG1Color.Tag = new ColorM(LblG1Color.Content.ToString(), "255,0,0");
            LblG2Color.Content = Locale.Instance["@_LINE G2 COLOR"];
            BtnG2Color.Tag = new ColorM(LblG2Color.Content.ToString(), "0,0,255");
            LblG3Color.Content = Locale.Instance["@_LINE G3 COLOR"];
            BtnG3Color.Tag = new ColorM(LblG3Color.Content.ToString(), "255,255,0");
            LblMarkerColor.Content = Locale.Instance["@_LINE MARKER COLOR"];
            BtnMarkerColor.Tag = new ColorM(LblMarkerColor.Content.ToString(), "0,0,0");
            LblCanvasColor.Content = Locale.Instance["@_CANVAS BACKGROUND COLOR"];
            BtnCanvasColor.Tag = new ColorM(LblCanvasColor.Content.ToString(), "0,1,2");
            for (int i = 0; i < _LblColorLayer.Length; i++)
            {
                // Layer captions are the localised prefix plus the index; layer 3 gets the prefix
                // followed by "3". Defaults come from _DefColorT[i], which needs at least 16
                // entries.
                _LblColorLayer[i].Content = Locale.Instance["@_COLOR LAYER T"] + i.ToString();
                _BtnColorLayer[i].Tag = new ColorM(_LblColorLayer[i].Content.ToString(), MySimulation3D._DefColorT[i]);
            }
        }

        /// <summary>
        /// Each GetAllBinding receives one grid and the shared MyObjBind list; the instances
        /// themselves are discarded, and only the list is used afterwards.
        /// </summary>
        private void SetBinding()
        {
            GetAllBinding _MyBind;
            _MyBind = new GetAllBinding(MyGrid, MyObjBind);
            _MyBind = new GetAllBinding(MyGrid2, MyObjBind);
            _MyBind = new GetAllBinding(MyGrid3, MyObjBind);
            _MyBind = new GetAllBinding(MyGrid4, MyObjBind);
        }

        /// <summary>
        /// Looks up the active style file name (default "UsGreen.xaml"). For each button, it reads
        /// a Label from MyPanelStyle whose Content is an image file name, loaded from
        /// UsStyles\Images under the current directory. Any failure, such as a missing key, a wrong
        /// type or a bad file, is rethrown as a new Exception carrying only the original message.
        /// </summary>
        internal void SetStyle()
        {
            string _ApplStyle = UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", MySimulation3D.MyIsoUs.GetIndexCnC);

            try
            {
                Label _Lbl;
                _Lbl = (Label)MySimulation3D.MyPanelStyle[_ApplStyle]["ButtonGenericExit"];
                _BtnExit.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" + _Lbl.Content.ToString(), UriKind.Absolute));
                BtnExit.Background = _BtnExit;

                _Lbl = (Label)MySimulation3D.MyPanelStyle[_ApplStyle]["ButtonGenericOk"];
                _BtnOk.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" + _Lbl.Content.ToString(), UriKind.Absolute));
                BtnOk.Background = _BtnOk;
            }
            catch (Exception ex)
            {
                throw new Exception("UsEditor Image Load Error: " + ex.Message);

            }
        }

        /// <summary>
        /// For each collected entry, binds the element's Style property to the property named by
        /// BindingName on MyCmdObj. The element's DataContext is also set to MyCmdObj, and the
        /// Binding's explicit Source points to the same object.
        /// </summary>
        private void SetAllStyleBinding(List<AutomaticSetBinding> MyList)
        {
            for (int i = 0; i < MyList.Count; i++)
            {
                Binding _MyBind = new Binding(MyList[i].BindingName);
                _MyBind.Source = MySimulation3D.MyCmdObj;
                FrameworkElement _Elem = MyList[i].GetObjType as FrameworkElement;
                _Elem.DataContext = MySimulation3D.MyCmdObj;
                _Elem.SetBinding(FrameworkElement.StyleProperty, _MyBind);
            }
        }
    }
}

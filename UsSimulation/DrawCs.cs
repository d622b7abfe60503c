/*
 * Collects the motion reported during a simulation and turns it into a 3D preview. MoveTo, LineTo,
 * LineTo_1 and ArcTo convert axis counts to units with ResQuote and build UsG0, UsG1 and UsG2G3
 * elements. These go into MyList or, after DrawToolOffset, into MyListComp, and the start of each
 * segment is chained through _LastX/_LastY/_LastZ. The expected order is ClearListAll, BeginScene,
 * the segment calls, then EndScene, which posts ShowList to the UI context. ShowList redraws
 * through the selected IUsTypeDraw, updates limits and labels, and fits the camera. Display
 * settings are read from and saved to the per-CNC environment store, and progress events go
 * through _Post so they reach the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using StyleProp;

namespace UsSimulation
{
    /// <summary>
    /// Motore di disegno della simulazione: riceve i movimenti dai delegati di Simulation.Piano, li raccoglie in MyList
    /// (MyListComp per il percorso compensato G41/G42), tiene totali, ingombri e limiti e li fa disegnare dal modo scelto (MyTypeDraw)
    /// </summary>
    public class DrawCs
    {
        /// <summary>
        /// Drawing modes; the SimualationType setter maps each value to an IUsTypeDraw. The names
        /// are saved as text under "UsSimulationType", so renaming a member makes GetEnvironement
        /// fall back to Lines for old settings.
        /// </summary>
        public enum UsSimulationType
        {
            Lines,
            Mesh,
            Lathe,
            CloseMesh,
            LayerT
        }

        #region Variabili
        public Simulation3D MySimulation3D;
        /// <summary>
        /// Uncompensated path elements (UsG0, UsG1, UsG2G3) in arrival order; only this list feeds
        /// the G0..G3 counters.
        /// </summary>
        public List<object> MyList = new List<object>();
        /// <summary>
        /// Compensated path received after DrawToolOffset; it has its own segment counter and is
        /// not counted in the G0..G3 totals.
        /// </summary>
        public List<object> MyListComp = new List<object>();
        /// <summary>
        /// Replaced on every SimualationType assignment, after the previous mode has been closed.
        /// </summary>
        public IUsTypeDraw MyTypeDraw;
        /// <summary>
        /// Axis positions in units, sized once to NumberOfAxes; BeginScene reads the starting point
        /// from it.
        /// </summary>
        public double[] MyAxesValues;
        /// <summary>
        /// Replaced by ResetDimension; the code treats Xmin == double.MaxValue as "no point
        /// recorded yet" (ZoomDeafault, AddParts, _MarkerSize, _Size3).
        /// </summary>
        internal UsGcodeDimensions MyDimensions = new UsGcodeDimensions();
        /// <summary>
        /// End of the previous segment in units, used as the start of the next one; BeginScene and
        /// DrawToolOffset reset it to Start*.
        /// </summary>
        internal double _LastX, _LastY, _LastZ;

        private UsSimulationType _SimualationType;
        private bool _DrawComp = false;                     // dopo DrawToolOffset i movimenti vanno in MyListComp
        /// <summary>
        /// One segment counter per list, both compared with MaxSegmentsPreview; they are passed by
        /// ref to the segment constructors, which may advance them.
        /// </summary>
        private int _TotalSegments, _TotalSegmentsComp;
        private int _NumG0, _NumG1, _NumG2, _NumG3;
        private double _TotalLength;
        /// <summary>
        /// Last percentage posted; -1 makes the first computed value always be reported.
        /// </summary>
        private int _LastPerc = -1;
        /// <summary>
        /// Stays null until the first SelectHead, and while null _HeadMm returns 0 and _CopyPoints
        /// adds nothing.
        /// </summary>
        private int[] _HeadCounts = null;                   // offset testa corrente in conteggi (SelectHead)
        /// <summary>
        /// One entry per SelectHead call, repeated heads included; drawn by AddParts when
        /// ShowHeadOrigins is on.
        /// </summary>
        private List<UsHead> _Heads = new List<UsHead>();
        /// <summary>
        /// Parallel with _OffsetErrorLines: the same index holds the position and the program line
        /// of one compensation error.
        /// </summary>
        private List<Point3D> _OffsetErrors = new List<Point3D>();
        private List<int> _OffsetErrorLines = new List<int>();
        /// <summary>
        /// Points gathered by ShowLineEdge/ShowArcEdge during a redraw and cleared by
        /// ResetDimension.
        /// </summary>
        private List<Point3D> _Edges = new List<Point3D>();
        /// <summary>
        /// Work origin and work offset as X, Y, Z in GetAxisX/GetAxisY/GetAxisZ order.
        /// </summary>
        private double[] _WorkOrigin = new double[3];
        private double[] _WorkOffset = new double[3];
        /// <summary>
        /// Software limits per X/Y/Z; when _LimitOk is false for an axis, neither CheckIsError nor
        /// the absolute-origin markers use that axis.
        /// </summary>
        private double[] _LimitN = new double[3];
        private double[] _LimitP = new double[3];
        private bool[] _LimitOk = new bool[3];
        /// <summary>
        /// Pipe diameter kept across redraws so _AddRotatePipe can reuse it instead of RotateRadius
        /// * 2.
        /// </summary>
        private double _PipeDiameter = 0;

        private bool _ShowG0, _ShowEdges, _ShowZeroOrigins, _ShowAbsoluteOrigins, _ShowWorkOrigins, _ShowHeadOrigins,
                     _ShowWorkOffset, _ShowOriginsByFile, _ShowWorkPlan, _UseHeadsOffset;
        private double _DrawPlaneThickness, _DrawG0Thickness, _DrawG1G2G3Thickness, _DrawOffsetThickness, _ButtonZoomFactor;
        private int _MaxSegmentsPreview;
        #endregion

        /// <summary>
        /// UsStartSimulation and UsSimulationPerc are raised through _Post; UsEndSimulation is
        /// raised inside ShowList, which EndScene posts.
        /// </summary>
        public event EventHandler<PercArgs> UsStartSimulation;
        public event EventHandler<SimulArgs> UsEndSimulation;
        public event EventHandler<PercArgs> UsSimulationPerc;

        /// <summary>
        /// GetEnvironement runs last because assigning SimualationType builds a drawing mode with
        /// this instance and also sets the Simulation3D toggle buttons.
        /// </summary>
        public DrawCs(Simulation3D _MySimulation3D)
        {
            MySimulation3D = _MySimulation3D;
            MyAxesValues = new double[MySimulation3D.MyIsoUs.UsConfig.NumberOfAxes];
            GetAxisX = 0;
            GetAxisY = 1;
            GetAxisZ = 2;
            RtcPAxisA = -1;
            GetEnvironement();
        }

        #region Proprieta
        /// <summary>
        /// Program line count used by _RaisePerc; zero or negative turns progress reporting off.
        /// </summary>
        public int TotalLines { get; set; }
        /// <summary>
        /// Axis indexes of the arc plane, used in ArcTo to shift the arc center by the head offset.
        /// </summary>
        public int WorkPlaneX { get; set; }
        public int WorkPlaneY { get; set; }
        public int GetAxisX { get; private set; }
        public int GetAxisY { get; private set; }
        public int GetAxisZ { get; private set; }
        public int RtcPAxisA { get; set; }
        /// <summary>
        /// Starting point captured by BeginScene and restored by DrawToolOffset.
        /// </summary>
        public double StartX { get; private set; }
        public double StartY { get; private set; }
        public double StartZ { get; private set; }
        /// <summary>
        /// Zeroed by ResetDimension before each redraw.
        /// </summary>
        public double CurrentX { get; set; }
        public double CurrentY { get; set; }
        public double CurrentZ { get; set; }

        /// <summary>Conteggi per unita (dalla Vcpu)</summary>
        public double ResQuote
        {
            // Counts per unit, e.g. ResQuote 1000 turns a count of 12500 into 12.5; every
            // count-to-unit conversion here divides by it.
            get { return MySimulation3D.MyIsoUs.MyMaster.GetLink.MyCpu.ResQuote; }
        }

        /// <summary>Lunghezza totale del percorso di lavoro (G1/G2/G3, senza il percorso compensato)</summary>
        public double TotalLength
        {
            get { return _TotalLength; }
            // Writes are ignored during the compensated pass, so the length stays that of the
            // uncompensated path.
            set { if (!_DrawComp) _TotalLength = value; }
        }

        public UsSimulationType SimualationType
        {
            get { return _SimualationType; }
            set
            {
                // The old mode is closed before the new one replaces it.
                if (MyTypeDraw != null) MyTypeDraw.Close();
                _SimualationType = value;
                // The tool diameter comes from the environment with default "5" and is parsed with
                // NewProvider; a stored value that does not parse throws FormatException here.
                double _Diameter = double.Parse(_GetEnv("PreviewToolDiameter", "5"), MySimulation3D.MyIsoUs.NewProvider);
                switch (value)
                {
                    case UsSimulationType.Mesh:
                        MyTypeDraw = new UsDrawMesh(this, _Diameter, false);
                        break;
                    case UsSimulationType.CloseMesh:
                        MyTypeDraw = new UsDrawMesh(this, _Diameter, true);
                        break;
                    case UsSimulationType.Lathe:
                        MyTypeDraw = new UsDrawLathe(this, _Diameter);
                        break;
                    case UsSimulationType.LayerT:
                        MyTypeDraw = new UsDrawLayerT(this, _Diameter);
                        break;
                    default:
                        MyTypeDraw = new UsDrawLines(this, _Diameter);
                        break;
                }
                // Read back by GetEnvironement at the next construction.
                _Save("UsSimulationType", value.ToString());
            }
        }

        public int MaxSegmentsPreview
        {
            get { return _MaxSegmentsPreview; }
            // Checked by _SegmentsFull: once a list reaches this many segments, later segments are
            // not stored, but position and progress still advance.
            set { _MaxSegmentsPreview = value; _Save("MaxSegmentsPreview", value.ToString()); }
        }

        public bool UseHeadsOffset
        {
            get { return _UseHeadsOffset; }
            // When true, the head offset is added to the drawn coordinates (_CopyPoints, ArcTo)
            // and _GetMechOffs returns zeros; when false, the offset is kept apart and used only
            // for limit checks.
            set { _UseHeadsOffset = value; _Save("UseHeadsOffset", value.ToString()); }
        }

        public double DrawPlaneThickness
        {
            get { return _DrawPlaneThickness; }
            // Saved through _SaveDouble with NewProvider so _GetEnvDouble can parse it back with
            // the same format.
            set { _DrawPlaneThickness = value; _SaveDouble("DrawPlaneThickness", value); }
        }

        public double DrawG0Thickness
        {
            get { return _DrawG0Thickness; }
            set { _DrawG0Thickness = value; _SaveDouble("DrawG0Thickness", value); }
        }

        public double DrawG1G2G3Thickness
        {
            get { return _DrawG1G2G3Thickness; }
            set { _DrawG1G2G3Thickness = value; _SaveDouble("DrawG1G2G3Thickness", value); }
        }

        public double DrawOffsetThickness
        {
            get { return _DrawOffsetThickness; }
            set { _DrawOffsetThickness = value; _SaveDouble("DrawOffsetThickness", value); }
        }

        /// <summary>Percentuale di zoom dei pulsanti Zoom In / Zoom Out</summary>
        public double ButtonZoomFactor
        {
            get { return _ButtonZoomFactor; }
            // Percent used by UsZoom, e.g. 10 gives factors of 100/110 to zoom in and 110/100 to
            // zoom out.
            set { _ButtonZoomFactor = value; _SaveDouble("ButtonZoomFactor", value); }
        }

        public bool ShowG0
        {
            get { return _ShowG0; }
            // Each Show* setter saves the value and calls RefreshCamera through _SaveShow.
            set { _ShowG0 = value; _SaveShow("ShowG0", value); }
        }

        public bool ShowEdges
        {
            get { return _ShowEdges; }
            set { _ShowEdges = value; _SaveShow("ShowEdges", value); }
        }

        public bool ShowZeroOrigins
        {
            get { return _ShowZeroOrigins; }
            set { _ShowZeroOrigins = value; _SaveShow("ShowZeroOrigins", value); }
        }

        public bool ShowAbsoluteOrigins
        {
            get { return _ShowAbsoluteOrigins; }
            set { _ShowAbsoluteOrigins = value; _SaveShow("ShowAbsoluteOrigins", value); }
        }

        public bool ShowWorkOrigins
        {
            get { return _ShowWorkOrigins; }
            set { _ShowWorkOrigins = value; _SaveShow("ShowWorkOrigins", value); }
        }

        public bool ShowHeadOrigins
        {
            get { return _ShowHeadOrigins; }
            set { _ShowHeadOrigins = value; _SaveShow("ShowHeadOrigins", value); }
        }

        public bool ShowWorkOffset
        {
            get { return _ShowWorkOffset; }
            set { _ShowWorkOffset = value; _SaveShow("ShowWorkOffset", value); }
        }

        public bool ShowOriginsByFile
        {
            get { return _ShowOriginsByFile; }
            set { _ShowOriginsByFile = value; _SaveShow("ShowOriginsByFile", value); }
        }

        public bool ShowWorkPlan
        {
            get { return _ShowWorkPlan; }
            set { _ShowWorkPlan = value; _SaveShow("ShowWorkPlan", value); }
        }
        #endregion

        #region Delegati di Simulation.Piano
        /// <summary>
        /// Resets lists, counters, compensation mode, length, head list and error markers.
        /// _HeadCounts, the work origin and offset, and MyDimensions are left unchanged; the
        /// extents are reset by ResetDimension.
        /// </summary>
        public void ClearListAll()
        {
            MyList.Clear();
            MyListComp.Clear();
            _TotalSegments = _TotalSegmentsComp = 0;
            _NumG0 = _NumG1 = _NumG2 = _NumG3 = 0;
            _DrawComp = false;
            _TotalLength = 0;
            _Heads.Clear();
            _OffsetErrors.Clear();
            _OffsetErrorLines.Clear();
        }

        public void WorkPlaneSet(int[] NewPlane)
        {
            // NewPlane must have at least two elements: axis indexes of the plane's first and
            // second axes.
            WorkPlaneX = NewPlane[0];
            WorkPlaneY = NewPlane[1];
        }

        /// <summary>
        /// MyAxesValues should already hold the starting position (SetAxesValues) before this call,
        /// because the start point and _Last* are taken from it.
        /// </summary>
        public void BeginScene()
        {
            MySimulation3D.IsSimulation = true;
            _DrawComp = false;
            _LastPerc = -1;
            StartX = MyAxesValues[GetAxisX];
            StartY = MyAxesValues[GetAxisY];
            // With two axes or fewer, Z starts at 0.
            StartZ = MyAxesValues.Length > 2 ? MyAxesValues[GetAxisZ] : 0;
            _LastX = StartX;
            _LastY = StartY;
            _LastZ = StartZ;
            // Origin and offset are projected onto X/Y/Z through _GetXYZ; axes missing from the
            // arrays become 0.
            _WorkOrigin = _GetXYZ(MySimulation3D.MyIsoUs.UsOffsetAndOrigins.GetCurrentOriginSetted());
            _WorkOffset = _GetXYZ(MySimulation3D.MyIsoUs.UsOffsetAndOrigins.GetCurrentOffsetSetted());
            _Post(delegate { if (UsStartSimulation != null) UsStartSimulation(this, new PercArgs(0)); });
        }

        /// <summary>Fine della scena: come la fine del programma, mostra la lista</summary>
        public void EndScene()
        {
            // ShowList touches the viewport, so it is posted to the UI context instead of running
            // on the simulating thread.
            _Post(delegate { ShowList(); });
        }

        /// <summary>Errore di compensazione utensile (scarto) sulla linea</summary>
        public void AddOffsetError(int Line)
        {
            // The marker goes at the end of the last segment received, since that is the current
            // position when the error is reported.
            _OffsetErrors.Add(new Point3D(_LastX, _LastY, _LastZ));
            _OffsetErrorLines.Add(Line);
        }

        /// <summary>La Vcpu riparte dall'inizio con la compensazione attiva: i movimenti seguenti sono il percorso compensato</summary>
        public void DrawToolOffset()
        {
            // The Vcpu replays from the start, so the chaining position returns to the start
            // point; otherwise the first compensated segment would start where the uncompensated
            // path ended.
            _DrawComp = true;
            _LastX = StartX;
            _LastY = StartY;
            _LastZ = StartZ;
        }

        public void MoveTo(int[] Points, int Line, int Vel)
        {
            // A rapid move: stored as UsG0 with TypeMove 0.
            _AddLine(Points, Line, Vel, 0, true);
        }

        public void LineTo(int[] Points, int Line, int Vel, int TypeMove)
        {
            _AddLine(Points, Line, Vel, TypeMove, false);
        }

        /// <summary>
        /// Same as LineTo with TypeMove 0.
        /// </summary>
        public void LineTo_1(int[] Points, int Line, int Vel)
        {
            _AddLine(Points, Line, Vel, 0, false);
        }

        /// <summary>
        /// The same SegmentPointG2G3 object is refilled on every call, so each arc's input is
        /// overwritten by the next one.
        /// </summary>
        public void ArcTo(int[] Points, int Sense, double I, double J, double Radius, int Line, int Vel)
        {
            int[] _Axis = MySimulation3D.SegmentPointG2G3.AxisPoints;
            _CopyPoints(Points, _Axis);
            // When the active list is full, no element is built, but position and progress still
            // advance so later segments start from the right place.
            if (_SegmentsFull())
            {
                _SetLast(_Axis);
                _RaisePerc(Line);
                return;
            }
            MySimulation3D.SegmentPointG2G3.Line = Line;
            MySimulation3D.SegmentPointG2G3.Vel = Vel;
            MySimulation3D.SegmentPointG2G3.MyDraw = this;
            MySimulation3D.SegmentPointG2G3.Sense = Sense;
            // With UseHeadsOffset the points were already shifted in _CopyPoints, so the center
            // gets the same shift; e.g. WorkPlaneX 0, head count 5000, ResQuote 1000 moves CenterX
            // by 5.
            MySimulation3D.SegmentPointG2G3.CenterX = I + (UseHeadsOffset ? _HeadMm(WorkPlaneX) : 0);
            MySimulation3D.SegmentPointG2G3.CenterY = J + (UseHeadsOffset ? _HeadMm(WorkPlaneY) : 0);
            MySimulation3D.SegmentPointG2G3.Radius = Radius;
            MySimulation3D.SegmentPointG2G3.StartX = _LastX;
            MySimulation3D.SegmentPointG2G3.StartY = _LastY;
            MySimulation3D.SegmentPointG2G3.StartZ = _LastZ;
            // The counter of the active list is passed by ref and the value the UsG2G3 constructor
            // leaves in it is stored back.
            int _Count = _DrawComp ? _TotalSegmentsComp : _TotalSegments;
            UsG2G3 _Arc = new UsG2G3(MySimulation3D.SegmentPointG2G3, MySimulation3D.ArcResolution, ref _Count, MySimulation3D, _GetMechOffs(), _ToolNumber());
            if (_DrawComp)
            {
                _TotalSegmentsComp = _Count;
                MyListComp.Add(_Arc);
            }
            else
            {
                _TotalSegments = _Count;
                MyList.Add(_Arc);
                // Sense 2 counts as G2; any other value counts as G3.
                if (Sense == 2) _NumG2++;
                else _NumG3++;
            }
            _SetLast(_Axis);
            _RaisePerc(Line);
        }

        /// <summary>Fine del programma (CentraInCanvas): disegna la lista raccolta</summary>
        public void ShowList()
        {
            // Ends simulation mode, redraws the collected lists, fits the camera, and reports the
            // counters of the uncompensated path.
            MySimulation3D.IsSimulation = false;
            RedrawActualList();
            ZoomDeafault();
            if (UsEndSimulation != null) UsEndSimulation(this, new SimulArgs(_NumG0, _NumG1, _NumG2, _NumG3));
        }

        public void SetAxisZ(int Axis)
        {
            // Indexes outside MyAxesValues are ignored and the previous Z axis is kept.
            if (Axis >= 0 && Axis < MyAxesValues.Length) GetAxisZ = Axis;
        }

        /// <summary>Selezione testa: offset della testa in conteggi per ogni asse</summary>
        public void SelectHead(int[] Points, int Line)
        {
            // The counts are copied so later changes to the caller's array do not move the head
            // offset.
            _HeadCounts = new int[Points.Length];
            Points.CopyTo(_HeadCounts, 0);
            double[] _Offset = new double[Points.Length];
            // Converted to units per axis, e.g. 2500 counts at ResQuote 1000 give 2.5.
            for (int i = 0; i < Points.Length; i++) _Offset[i] = Points[i] / ResQuote;
            // The head number is read from the Cpu at the moment of the call and stored with the
            // offsets and the current Z axis index.
            _Heads.Add(new UsHead(MySimulation3D.MyIsoUs.MyMaster.GetLink.MyCpu.SelectHd, _Offset, GetAxisZ));
        }

        public void ToolDiameter(double _Val)
        {
            // Only the current mode receives it; a mode created later by SimualationType starts
            // from PreviewToolDiameter in the environment.
            if (MyTypeDraw != null) MyTypeDraw.PreviewToolDiameter = _Val;
        }

        public void SetOffset(double _OffX, double _OffY, double _OffZ)
        {
            // BeginScene overwrites both values again from the offsets-and-origins store.
            _WorkOffset = new double[] { _OffX, _OffY, _OffZ };
        }

        public void SetOrigin(double _OffX, double _OffY, double _OffZ)
        {
            _WorkOrigin = new double[] { _OffX, _OffY, _OffZ };
        }
        #endregion

        #region Funzioni pubbliche
        public void SetAxesValues(double[] Values)
        {
            // Copies as many values as both arrays hold; extra input values are ignored and
            // missing ones keep their old value.
            Array.Copy(Values, MyAxesValues, Math.Min(Values.Length, MyAxesValues.Length));
        }

        /// <summary>Cancella il disegno (nuova compilazione)</summary>
        public void Clear()
        {
            ClearListAll();
            // Dispatcher.Invoke runs the redraw on the UI thread and blocks until it finishes, so
            // Clear can be called from another thread.
            MySimulation3D.Dispatcher.Invoke(new Action(RedrawActualList));
        }

        /// <summary>Ridisegna la lista attuale con il modo di disegno, le parti, i limiti e il cursore</summary>
        public void RedrawActualList()
        {
            // Order matters: the pipe diameter is saved before the children are cleared, and
            // PipeIndex goes to -1 before DrawList so a new pipe can set it again. Lights are
            // added back after the clear and before the mode draws.
            UsRotateSimulation _Rotate = MySimulation3D.MyRotateSimulation;
            // PipeIndex != -1 means _AddRotatePipe placed a pipe in the previous draw, so its
            // diameter is kept.
            if (_Rotate.PipeIndex != -1) _PipeDiameter = _Rotate.PipeDiameter;
            MySimulation3D.MyMarker.RemoveLineMarker();
            MySimulation3D.MyViewport3D.Children.Clear();
            _Rotate.PipeIndex = -1;
            MySimulation3D.AddLights();
            MyTypeDraw.DrawList();
            UpdateLimits();
            if (MySimulation3D.MyCursor != null) MySimulation3D.MyCursor.AddInViewPort();
        }

        /// <summary>Camera sul percorso intero</summary>
        public void ZoomDeafault()
        {
            // Without extents, the camera aims at the start point with a size of 100; otherwise it
            // aims at the box center and uses the largest side.
            Point3D _Center = new Point3D(StartX, StartY, StartZ);
            double _Size = 100;
            if (MyDimensions.Xmin != double.MaxValue)
            {
                _Center = new Point3D((MyDimensions.Xmin + MyDimensions.Xmax) / 2, (MyDimensions.Ymin + MyDimensions.Ymax) / 2, (MyDimensions.Zmin + MyDimensions.Zmax) / 2);
                _Size = Math.Max(MyDimensions.Xmax - MyDimensions.Xmin, Math.Max(MyDimensions.Ymax - MyDimensions.Ymin, MyDimensions.Zmax - MyDimensions.Zmin));
                // A size of 0 happens when every point coincides; 10 keeps the distance non-zero.
                if (_Size <= 0) _Size = 10;
            }
            ProjectionCamera _Camera = MySimulation3D.MyViewport3D.Camera;
            PerspectiveCamera _Perspective = _Camera as PerspectiveCamera;
            double _Fov = _Perspective != null ? _Perspective.FieldOfView : 45;
            // Distance that fits 1.2 × size in the field of view, e.g. size 100, field 45°: 60 /
            // tan(22.5°) ≈ 60 / 0.414 ≈ 145. Non-perspective cameras use 45.
            double _Distance = _Size * 0.6 / Math.Tan(_Fov * Math.PI / 360.0);
            // Diagonal view from +X, -Y, +Z toward the center; the vector length is the distance,
            // so Position = center - look puts the target exactly at Position + LookDirection,
            // which UsZoom relies on.
            Vector3D _Look = new Vector3D(-1, 1, -2);
            _Look.Normalize();
            _Look *= _Distance;
            _Camera.LookDirection = _Look;
            _Camera.Position = _Center - _Look;
            _Camera.UpDirection = new Vector3D(0, 0, 1);
        }

        /// <summary>Zoom dei pulsanti: avvicina o allontana la camera del ButtonZoomFactor per cento</summary>
        public void UsZoom(bool _ZoomIn)
        {
            ProjectionCamera _Camera = MySimulation3D.MyViewport3D.Camera;
            // Factors are reciprocal, e.g. 10 gives 0.909 to zoom in and 1.1 to zoom out, so one
            // zoom in followed by one zoom out returns to the same distance.
            double _Factor = _ZoomIn ? 100.0 / (100.0 + ButtonZoomFactor) : (100.0 + ButtonZoomFactor) / 100.0;
            // The target is kept fixed and only the camera distance along the view line changes.
            Point3D _Target = _Camera.Position + _Camera.LookDirection;
            Vector3D _Look = _Camera.LookDirection * _Factor;
            _Camera.LookDirection = _Look;
            _Camera.Position = _Target - _Look;
        }
        #endregion

        #region Funzioni dei modi di disegno
        /// <summary>Azzera ingombri e linee di errore limiti prima di disegnare</summary>
        internal void ResetDimension()
        {
            // Starts each redraw from empty extents and edges, then reloads the limits of the axes
            // currently mapped to X, Y and Z.
            MyDimensions = new UsGcodeDimensions();
            _Edges.Clear();
            CurrentX = CurrentY = CurrentZ = 0;
            int[] _Axes = { GetAxisX, GetAxisY, GetAxisZ };
            for (int i = 0; i < _Axes.Length; i++)
            {
                try
                {
                    _LimitN[i] = MySimulation3D.MyIsoUs.UsConfig.GetNegativeAxisLimit(_Axes[i]);
                    _LimitP[i] = MySimulation3D.MyIsoUs.UsConfig.GetPositiveAxisLimit(_Axes[i]);
                    // Equal or reversed limits count as not configured for that axis.
                    _LimitOk[i] = _LimitN[i] < _LimitP[i];
                }
                catch
                {
                    // Any exception from the configuration disables the check for that axis
                    // instead of stopping the redraw.
                    _LimitOk[i] = false;
                }
            }
        }

        /// <summary>Aggiorna gli ingombri (Type 0 = G0; gli ingombri [1] sono solo dei movimenti di lavoro) e controlla i limiti</summary>
        internal void SetDimensions(double _X, double _Y, double _Z, int _Nline, int _Type, double[] _MechOffs)
        {
            // Every point widens the main extents; only points with _Type != 0 widen the "1"
            // extents.
            UsGcodeDimensions D = MyDimensions;
            D.Xmin = Math.Min(D.Xmin, _X);
            D.Xmax = Math.Max(D.Xmax, _X);
            D.Ymin = Math.Min(D.Ymin, _Y);
            D.Ymax = Math.Max(D.Ymax, _Y);
            D.Zmin = Math.Min(D.Zmin, _Z);
            D.Zmax = Math.Max(D.Zmax, _Z);
            if (_Type != 0)
            {
                D.Xmin1 = Math.Min(D.Xmin1, _X);
                D.Xmax1 = Math.Max(D.Xmax1, _X);
                D.Ymin1 = Math.Min(D.Ymin1, _Y);
                D.Ymax1 = Math.Max(D.Ymax1, _Y);
                D.Zmin1 = Math.Min(D.Zmin1, _Z);
                D.Zmax1 = Math.Max(D.Zmax1, _Z);
            }
            // Limits are checked in machine coordinates, e.g. path X 10 with a head offset of 50
            // kept apart (UseHeadsOffset false) is checked as 60.
            CheckIsError(_Nline, _X + _MechOffs[0], _Y + _MechOffs[1], _Z + _MechOffs[2]);
        }

        /// <summary>Controlla un punto (coordinate macchina) con i limiti software: tiene la prima linea fuori limite</summary>
        internal void CheckIsError(int _Nline, double _X, double _Y, double _Z)
        {
            UsGcodeDimensions D = MyDimensions;
            // -1 means no violation; only the first line beyond a limit is kept per side, and
            // later ones are ignored.
            if (_LimitOk[0] && _X < _LimitN[0] && D.LineErrorXmin == -1) D.LineErrorXmin = _Nline;
            if (_LimitOk[0] && _X > _LimitP[0] && D.LineErrorXmax == -1) D.LineErrorXmax = _Nline;
            if (_LimitOk[1] && _Y < _LimitN[1] && D.LineErrorYmin == -1) D.LineErrorYmin = _Nline;
            if (_LimitOk[1] && _Y > _LimitP[1] && D.LineErrorYmax == -1) D.LineErrorYmax = _Nline;
            if (_LimitOk[2] && _Z < _LimitN[2] && D.LineErrorZmin == -1) D.LineErrorZmin = _Nline;
            if (_LimitOk[2] && _Z > _LimitP[2] && D.LineErrorZmax == -1) D.LineErrorZmax = _Nline;
        }

        /// <summary>Con i limiti sul percorso compensato (UseLimitToG41G42) i limiti li controlla il percorso compensato</summary>
        internal void ResetErrorsLimits()
        {
            // Without a compensated path nothing is reset; otherwise all six error lines go back
            // to -1 so later checks can record them again.
            if (MyListComp.Count == 0) return;
            UsGcodeDimensions D = MyDimensions;
            D.LineErrorXmin = D.LineErrorXmax = D.LineErrorYmin = D.LineErrorYmax = D.LineErrorZmin = D.LineErrorZmax = -1;
        }

        internal void ShowLineEdge(UsG1 _G1, int _Index)
        {
            // Nothing is collected while ShowEdges is off.
            if (!ShowEdges) return;
            // With _Index 0 the start point is added too; otherwise only the end point, which
            // chains onto the previous end.
            if (_Index == 0) _Edges.Add(new Point3D(_G1.StartX, _G1.StartY, _G1.StartZ));
            _Edges.Add(new Point3D(_G1.AxisX, _G1.AxisY, _G1.AxisZ));
        }

        internal void ShowArcEdge(UsG2G3 _G2G3, int _Index)
        {
            if (!ShowEdges) return;
            // Same rule as ShowLineEdge, using the first and last point of the arc's Points.
            if (_Index == 0) _Edges.Add(_G2G3.Points[0]);
            _Edges.Add(_G2G3.Points[_G2G3.Points.Length - 1]);
        }

        /// <summary>Parti aggiunte al percorso: spigoli, origini, piano di lavoro, errori di compensazione, tubo rotativo</summary>
        internal void AddParts()
        {
            // The marker size derives from the extents, so this must run after the path has filled
            // MyDimensions.
            Simulation3D S = MySimulation3D;
            double _Size = _MarkerSize();
            if (ShowEdges && _Edges.Count > 0)
            {
                LinesVisual3D _Lines = new LinesVisual3D { Color = S.DrawG1Color, Thickness = DrawG1G2G3Thickness };
                // Each edge becomes a small cross of three segments, each _Size/2 long, since
                // LinesVisual3D draws each pair of points as a separate segment.
                double h = _Size / 4;
                foreach (Point3D P in _Edges)
                {
                    _Lines.Points.Add(P + new Vector3D(-h, 0, 0)); _Lines.Points.Add(P + new Vector3D(h, 0, 0));
                    _Lines.Points.Add(P + new Vector3D(0, -h, 0)); _Lines.Points.Add(P + new Vector3D(0, h, 0));
                    _Lines.Points.Add(P + new Vector3D(0, 0, -h)); _Lines.Points.Add(P + new Vector3D(0, 0, h));
                }
                S.MyViewport3D.Children.Add(_Lines);
            }
            if (ShowZeroOrigins)
                _AddPart(new SphereVisual3D { Center = new Point3D(0, 0, 0), Radius = _Size / 2, Material = S.MarkerZeroOriginsColor }, "ZERO", 0, 0, 0);
            // Drawn only when the X and Y limits are valid; the cubes sit at the negative and
            // positive limit corners.
            if (ShowAbsoluteOrigins && _LimitOk[0] && _LimitOk[1])
            {
                Material _Abs = new DiffuseMaterial(S.MarkerAbsoluteOriginsColor);
                _AddPart(new CubeVisual3D { Center = new Point3D(_LimitN[0], _LimitN[1], _LimitN[2]), SideLength = _Size, Material = _Abs }, "ABSMIN", _LimitN[0], _LimitN[1], _LimitN[2]);
                _AddPart(new CubeVisual3D { Center = new Point3D(_LimitP[0], _LimitP[1], _LimitP[2]), SideLength = _Size, Material = _Abs }, "ABSMAX", _LimitP[0], _LimitP[1], _LimitP[2]);
            }
            if (ShowWorkOrigins)
                _AddPart(new CubeVisual3D { Center = new Point3D(_WorkOrigin[0], _WorkOrigin[1], _WorkOrigin[2]), SideLength = _Size, Material = new DiffuseMaterial(S.MarkerWorkOriginsColor) },
                    "WORIGIN", _WorkOrigin[0], _WorkOrigin[1], _WorkOrigin[2]);
            if (ShowWorkOffset)
            {
                // The offset marker sits at the work origin plus the work offset, not at the
                // offset alone.
                Point3D _Off = new Point3D(_WorkOrigin[0] + _WorkOffset[0], _WorkOrigin[1] + _WorkOffset[1], _WorkOrigin[2] + _WorkOffset[2]);
                _AddPart(new CubeVisual3D { Center = _Off, SideLength = _Size, Material = new DiffuseMaterial(S.MarkerWorkOffsetColor) }, "WOFFSET", _Off.X, _Off.Y, _Off.Z);
            }
            if (ShowHeadOrigins)
            {
                foreach (UsHead H in _Heads)
                {
                    // Negative head numbers get no marker.
                    if (H.Head < 0) continue;
                    Point3D _Hp = new Point3D(_Axis(H.HeadOffset, GetAxisX), _Axis(H.HeadOffset, GetAxisY), _Axis(H.HeadOffset, GetAxisZ));
                    CubeVisual3D _Cube = new CubeVisual3D { Center = _Hp, SideLength = _Size, Material = new DiffuseMaterial(S.MarkerWorkOffsetColor) };
                    _AddPart(_Cube, "HORIGIN", _Hp.X, _Hp.Y, _Hp.Z);
                    // The head number is appended so markers of different heads get different
                    // names.
                    AttachedProperties.SetName(_Cube, AttachedProperties.GetName(_Cube) + "_" + H.Head.ToString());
                }
            }
            if (ShowOriginsByFile)
            {
                // Each file origin is read from its string axis values with NewProvider; entries
                // whose X or Y does not parse are skipped, and markers are placed at Z 0.
                IList<GalmeNex.FileZeri> _Files = S.MyIsoUs.UsOffsetAndOrigins.GetAllOriginsByFile;
                for (int n = 0; _Files != null && n < _Files.Count; n++)
                {
                    double _Fx, _Fy;
                    if (!double.TryParse(_Files[n].Axis[GetAxisX], System.Globalization.NumberStyles.Float, S.MyIsoUs.NewProvider, out _Fx)) continue;
                    if (!double.TryParse(_Files[n].Axis[GetAxisY], System.Globalization.NumberStyles.Float, S.MyIsoUs.NewProvider, out _Fy)) continue;
                    RectangleVisual3D _Rect = new RectangleVisual3D { Origin = new Point3D(_Fx, _Fy, 0), Length = _Size, Width = _Size, Material = S.MarkerFileOriginsColor };
                    S.MyViewport3D.Children.Add(_Rect);
                    AttachedProperties.SetName(_Rect, "FILEORIGIN_" + S.MyRound(_Fx, 3) + "_" + S.MyRound(_Fy, 3) + "_" + n.ToString());
                }
            }
            // The box top sits at Zmin, with its center half a thickness below. Each side is the
            // extent plus one marker size, e.g. X 0..200 with size 5 gives length 205.
            if (ShowWorkPlan && MyDimensions.Xmin != double.MaxValue)
            {
                UsGcodeDimensions D = MyDimensions;
                BoxVisual3D _Plan = new BoxVisual3D
                {
                    Center = new Point3D((D.Xmin + D.Xmax) / 2, (D.Ymin + D.Ymax) / 2, D.Zmin - DrawPlaneThickness / 2),
                    Length = D.Xmax - D.Xmin + _Size, Width = D.Ymax - D.Ymin + _Size, Height = DrawPlaneThickness, Material = S.DrawPlaneMaterial
                };
                _AddPart(_Plan, "PLANE", D.Xmin, D.Ymin, D.Zmin);
            }
            // Compensation error spheres are drawn whenever there are errors, with no Show*
            // option.
            for (int i = 0; i < _OffsetErrors.Count; i++)
            {
                Point3D P = _OffsetErrors[i];
                _AddPart(new SphereVisual3D { Center = P, Radius = _Size / 2, Material = Materials.Red }, "SCARTO", P.X, P.Y, P.Z);
            }
            if (S.MyRotateSimulation.IsEnabled) _AddRotatePipe(_Size);
        }

        /// <summary>Scrive ingombri, contatori e lunghezza e fa lampeggiare i limiti superati (click: linea nell'editor)</summary>
        internal void UpdateLimits()
        {
            // _ResetLabelLimits runs first, then every value label is filled; the _ShowError calls
            // append to the current content of the Lbl* labels.
            Simulation3D S = MySimulation3D;
            UsGcodeDimensions D = MyDimensions;
            S._ResetLabelLimits();
            S.ValLblG0Segments.Content = _NumG0.ToString();
            S.ValLblG1Segments.Content = _NumG1.ToString();
            S.ValLblG2Segments.Content = _NumG2.ToString();
            S.ValLblG3Segments.Content = _NumG3.ToString();
            // Length of the uncompensated path only (see TotalLength).
            S.ValLblTotalLen.Content = S.MyRound(TotalLength, 3);
            S.ValLblDimensions.Content = _Size3(D.Xmin, D.Xmax, D.Ymin, D.Ymax, D.Zmin, D.Zmax);
            S.ValLblXmin.Content = _Value(D.Xmin);
            S.ValLblXmax.Content = _Value(D.Xmax);
            S.ValLblYmin.Content = _Value(D.Ymin);
            S.ValLblYmax.Content = _Value(D.Ymax);
            S.ValLblZmin.Content = _Value(D.Zmin);
            S.ValLblZmax.Content = _Value(D.Zmax);
            // The "1" set covers working moves only, since SetDimensions skips _Type 0 for it.
            S.ValLblDimensions1.Content = _Size3(D.Xmin1, D.Xmax1, D.Ymin1, D.Ymax1, D.Zmin1, D.Zmax1);
            S.ValLblXmin1.Content = _Value(D.Xmin1);
            S.ValLblXmax1.Content = _Value(D.Xmax1);
            S.ValLblYmin1.Content = _Value(D.Ymin1);
            S.ValLblYmax1.Content = _Value(D.Ymax1);
            S.ValLblZmin1.Content = _Value(D.Zmin1);
            S.ValLblZmax1.Content = _Value(D.Zmax1);
            _ShowError(S.LblXmin, S.LblXminAnimation, D.LineErrorXmin);
            _ShowError(S.LblXmax, S.LblXmaxAnimation, D.LineErrorXmax);
            _ShowError(S.LblYmin, S.LblYminAnimation, D.LineErrorYmin);
            _ShowError(S.LblYmax, S.LblYmaxAnimation, D.LineErrorYmax);
            _ShowError(S.LblZmin, S.LblZminAnimation, D.LineErrorZmin);
            _ShowError(S.LblZmax, S.LblZmaxAnimation, D.LineErrorZmax);
        }
        #endregion

        #region Funzioni private
        private void GetEnvironement()
        {
            // Stored strings are parsed with bool.Parse, double.Parse and int.Parse, so a stored
            // value that does not parse throws during construction.
            _ShowG0 = bool.Parse(_GetEnv("ShowG0", "True"));
            _ShowEdges = bool.Parse(_GetEnv("ShowEdges", "False"));
            _ShowZeroOrigins = bool.Parse(_GetEnv("ShowZeroOrigins", "False"));
            _ShowAbsoluteOrigins = bool.Parse(_GetEnv("ShowAbsoluteOrigins", "False"));
            _ShowWorkOrigins = bool.Parse(_GetEnv("ShowWorkOrigins", "False"));
            _ShowHeadOrigins = bool.Parse(_GetEnv("ShowHeadOrigins", "False"));
            _ShowWorkOffset = bool.Parse(_GetEnv("ShowWorkOffset", "False"));
            _ShowOriginsByFile = bool.Parse(_GetEnv("ShowOriginsByFile", "False"));
            _ShowWorkPlan = bool.Parse(_GetEnv("ShowWorkPlan", "False"));
            _UseHeadsOffset = bool.Parse(_GetEnv("UseHeadsOffset", "False"));
            _DrawPlaneThickness = _GetEnvDouble("DrawPlaneThickness", "1");
            _DrawG0Thickness = _GetEnvDouble("DrawG0Thickness", "1");
            _DrawG1G2G3Thickness = _GetEnvDouble("DrawG1G2G3Thickness", "2");
            _DrawOffsetThickness = _GetEnvDouble("DrawOffsetThickness", "1");
            _ButtonZoomFactor = _GetEnvDouble("ButtonZoomFactor", "10");
            _MaxSegmentsPreview = int.Parse(_GetEnv("MaxSegmentsPreview", "100000"));
            UsSimulationType _Type;
            // Unknown names fall back to Lines; assigning through the property builds the mode and
            // saves the value back.
            if (!Enum.TryParse(_GetEnv("UsSimulationType", "Lines"), out _Type)) _Type = UsSimulationType.Lines;
            SimualationType = _Type;

            Simulation3D S = MySimulation3D;
            // The toggle buttons are aligned with the loaded values; the fields were set directly,
            // so nothing is saved and no refresh happens there.
            S.BtnShowG0.IsChecked = _ShowG0;
            S.BtnShowEdges.IsChecked = _ShowEdges;
            S.BtnShowZeroOrigins.IsChecked = _ShowZeroOrigins;
            S.BtnShowAbsoluteOrigins.IsChecked = _ShowAbsoluteOrigins;
            S.BtnShowWorkOrigins.IsChecked = _ShowWorkOrigins;
            S.BtnShowHeadOrigins.IsChecked = _ShowHeadOrigins;
            S.BtnShowWorkOffset.IsChecked = _ShowWorkOffset;
            S.BtnShowFileOrigins.IsChecked = _ShowOriginsByFile;
            S.BtnShowWorkPlan.IsChecked = _ShowWorkPlan;
        }

        private string _GetEnv(string _Key, string _Default)
        {
            // Values are stored per CNC index, so each CNC keeps its own settings.
            return UsStyles.Instance.MyUsEnvironment.GetValue(_Key, _Default, MySimulation3D.MyIsoUs.GetIndexCnC);
        }

        private double _GetEnvDouble(string _Key, string _Default)
        {
            return double.Parse(_GetEnv(_Key, _Default), MySimulation3D.MyIsoUs.NewProvider);
        }

        private void _Save(string _Key, string _Value)
        {
            UsStyles.Instance.MyUsEnvironment.SetValue(_Key, _Value, MySimulation3D.MyIsoUs.GetIndexCnC);
        }

        private void _SaveDouble(string _Key, double _Value)
        {
            // Formatted with NewProvider so _GetEnvDouble reads the same decimal separator back.
            _Save(_Key, _Value.ToString(MySimulation3D.MyIsoUs.NewProvider));
        }

        /// <summary>Salva un'opzione di visualizzazione e ridisegna tenendo la camera</summary>
        private void _SaveShow(string _Key, bool _Value)
        {
            _Save(_Key, _Value.ToString());
            // RefreshCamera shows the new option while keeping the camera.
            MySimulation3D.RefreshCamera();
        }

        /// <summary>Segmento G0 o G1 ricevuto dalla Vcpu</summary>
        private void _AddLine(int[] Points, int Line, int Vel, int TypeMove, bool _IsG0)
        {
            // Shared buffer, same flow as ArcTo: copy, check the limit, fill, build, then store in
            // the active list.
            int[] _Axis = MySimulation3D.SegmentPointG0G1.AxisPoints;
            _CopyPoints(Points, _Axis);
            if (_SegmentsFull())
            {
                _SetLast(_Axis);
                _RaisePerc(Line);
                return;
            }
            MySimulation3D.SegmentPointG0G1.Line = Line;
            MySimulation3D.SegmentPointG0G1.Vel = Vel;
            MySimulation3D.SegmentPointG0G1.TypeMove = TypeMove;
            MySimulation3D.SegmentPointG0G1.MyDraw = this;
            MySimulation3D.SegmentPointG0G1.StartX = _LastX;
            MySimulation3D.SegmentPointG0G1.StartY = _LastY;
            MySimulation3D.SegmentPointG0G1.StartZ = _LastZ;
            int _Count = _DrawComp ? _TotalSegmentsComp : _TotalSegments;
            object _Element;
            // G0 and G1 share the same input and differ only in element type and counter.
            if (_IsG0) _Element = new UsG0(MySimulation3D.SegmentPointG0G1, ref _Count, MySimulation3D, _GetMechOffs(), _ToolNumber());
            else _Element = new UsG1(MySimulation3D.SegmentPointG0G1, ref _Count, MySimulation3D, _GetMechOffs(), _ToolNumber());
            if (_DrawComp)
            {
                _TotalSegmentsComp = _Count;
                MyListComp.Add(_Element);
            }
            else
            {
                _TotalSegments = _Count;
                MyList.Add(_Element);
                if (_IsG0) _NumG0++;
                else _NumG1++;
            }
            _SetLast(_Axis);
            _RaisePerc(Line);
        }

        /// <summary>Copia i conteggi degli assi; con UseHeadsOffset aggiunge l'offset della testa</summary>
        private void _CopyPoints(int[] Points, int[] _Dest)
        {
            // Copies up to the shorter array; with UseHeadsOffset the head counts are added per
            // axis, e.g. 1000 + 200 = 1200.
            for (int i = 0; i < _Dest.Length && i < Points.Length; i++)
            {
                _Dest[i] = Points[i];
                if (UseHeadsOffset && _HeadCounts != null && i < _HeadCounts.Length) _Dest[i] += _HeadCounts[i];
            }
        }

        private bool _SegmentsFull()
        {
            // Only the counter of the list currently being filled is compared.
            return (_DrawComp ? _TotalSegmentsComp : _TotalSegments) >= MaxSegmentsPreview;
        }

        private void _SetLast(int[] _Axis)
        {
            // Converts the stored counts to units; with fewer than three values Z becomes 0.
            _LastX = _Axis[GetAxisX] / ResQuote;
            _LastY = _Axis[GetAxisY] / ResQuote;
            _LastZ = _Axis.Length > 2 ? _Axis[GetAxisZ] / ResQuote : 0;
        }

        /// <summary>Offset meccanici XYZ (testa) non applicati al percorso: servono per i limiti</summary>
        private double[] _GetMechOffs()
        {
            double[] _Offs = new double[3];
            // When the offset is already in the coordinates, zeros avoid adding it twice in
            // CheckIsError.
            if (UseHeadsOffset) return _Offs;
            _Offs[0] = _HeadMm(GetAxisX);
            _Offs[1] = _HeadMm(GetAxisY);
            _Offs[2] = _HeadMm(GetAxisZ);
            return _Offs;
        }

        private double _HeadMm(int _Axis)
        {
            // Returns 0 before any SelectHead or for an axis beyond the head data.
            if (_HeadCounts == null || _Axis >= _HeadCounts.Length) return 0;
            return _HeadCounts[_Axis] / ResQuote;
        }

        private int _ToolNumber()
        {
            // Tool number read from the Cpu at the moment each segment is created.
            return MySimulation3D.MyIsoUs.MyMaster.GetLink.MyCpu.SelectTab;
        }

        private void _RaisePerc(int Line)
        {
            // No progress during the compensated pass, or when TotalLines is unknown.
            if (TotalLines <= 0 || _DrawComp) return;
            int _Perc = (int)((Line + 1) * 100L / TotalLines);
            if (_Perc > 100) _Perc = 100;
            if (_Perc < 0) _Perc = 0;
            // Posted only when the percentage changes, so a pass sends at most 101 events.
            if (_Perc == _LastPerc) return;
            _LastPerc = _Perc;
            _Post(delegate { if (UsSimulationPerc != null) UsSimulationPerc(this, new PercArgs(_Perc)); });
        }

        /// <summary>Gli eventi vanno al thread della UI (la Vcpu simula nel suo thread)</summary>
        private void _Post(Action _Action)
        {
            // Post is asynchronous on the captured context; without a context the action runs at
            // once on the calling thread.
            if (MySimulation3D.mContext != null) MySimulation3D.mContext.Post(delegate { _Action(); }, null);
            else _Action();
        }

        private double[] _GetXYZ(double[] _Values)
        {
            // Values mapped by the current axis indexes; indexes beyond the array give 0.
            return new double[] { _Axis(_Values, GetAxisX), _Axis(_Values, GetAxisY), _Axis(_Values, GetAxisZ) };
        }

        private static double _Axis(double[] _Values, int _Index)
        {
            return _Index < _Values.Length ? _Values[_Index] : 0;
        }

        private double _MarkerSize()
        {
            UsGcodeDimensions D = MyDimensions;
            // 1 without extents; otherwise one fortieth of the largest side with a minimum of 1,
            // e.g. 400 gives 10 and 20 gives 1.
            if (D.Xmin == double.MaxValue) return 1;
            double _Size = Math.Max(D.Xmax - D.Xmin, Math.Max(D.Ymax - D.Ymin, D.Zmax - D.Zmin)) / 40.0;
            return _Size < 1 ? 1 : _Size;
        }

        private void _AddPart(ModelVisual3D _Part, string _Name, double _X, double _Y, double _Z)
        {
            Simulation3D S = MySimulation3D;
            // The name is the kind plus X, Y and Z rounded to three decimals by MyRound, joined
            // with "_".
            AttachedProperties.SetName(_Part, _Name + "_" + S.MyRound(_X, 3) + "_" + S.MyRound(_Y, 3) + "_" + S.MyRound(_Z, 3));
            S.MyViewport3D.Children.Add(_Part);
        }

        /// <summary>Tubo del grezzo rotativo con etichetta e freccia dell'asse (PipeIndex, +1, +2)</summary>
        private void _AddRotatePipe(double _Size)
        {
            Simulation3D S = MySimulation3D;
            UsRotateSimulation R = S.MyRotateSimulation;
            Point3D _Center = new Point3D(R.RotateCenterX, R.RotateCenterY, R.RotateCenterZ);
            // The pipe runs from the rotation center along X when LinearAxisIndex is 0, otherwise
            // along Y; the arrow is three marker sizes long.
            Vector3D _Axis = R.LinearAxisIndex == 0 ? new Vector3D(1, 0, 0) : new Vector3D(0, 1, 0);
            PipeVisual3D _Pipe = new PipeVisual3D { Point1 = _Center, Point2 = _Center + _Axis * R.PipeLength, Material = S.DrawPlaneMaterial, BackMaterial = S.DrawPlaneMaterial };
            BillboardTextVisual3D _Text = new BillboardTextVisual3D { Position = _Pipe.Point2, Material = S.MarkerShowLineColor };
            ArrowVisual3D _Arrow = new ArrowVisual3D { Point1 = _Center, Point2 = _Center + _Axis * _Size * 3, Diameter = _Size / 4, Material = Materials.Red };
            AttachedProperties.SetName(_Pipe, "ROTATE_PIPE_AXIS");
            AttachedProperties.SetName(_Text, "ROTATE_PIPE_TEXT");
            AttachedProperties.SetName(_Arrow, "ROTATE_PIPE_ARROW");
            // Taken before the three adds, so it is the index of the pipe; RedrawActualList tests
            // it against -1 to know a pipe was drawn.
            R.PipeIndex = S.MyViewport3D.Children.Count;
            S.MyViewport3D.Children.Add(_Pipe);
            S.MyViewport3D.Children.Add(_Text);
            S.MyViewport3D.Children.Add(_Arrow);
            // Keeps a previously saved positive diameter, otherwise uses twice RotateRadius.
            R.PipeDiameter = _PipeDiameter > 0 ? _PipeDiameter : R.RotateRadius * 2;
        }

        private string _Value(double _Val)
        {
            // The extent sentinels are shown as "...".
            if (_Val == double.MaxValue || _Val == double.MinValue) return "...";
            return MySimulation3D.MyRound(_Val, 3);
        }

        private string _Size3(double _Xmin, double _Xmax, double _Ymin, double _Ymax, double _Zmin, double _Zmax)
        {
            // Only Xmin is tested as the "no data" sentinel for the whole size.
            if (_Xmin == double.MaxValue) return "...";
            return MySimulation3D.MyRound(_Xmax - _Xmin, 3) + " x " + MySimulation3D.MyRound(_Ymax - _Ymin, 3) + " x " + MySimulation3D.MyRound(_Zmax - _Zmin, 3);
        }

        private void _ShowError(Label _Lbl, Storyboard _Flash, int _Line)
        {
            // -1 means no error: Tag is cleared, the arrow cursor comes back and the flashing
            // stops.
            if (_Line == -1)
            {
                _Lbl.Tag = null;
                _Lbl.Cursor = Cursors.Arrow;
                _Flash.Stop();
                return;
            }
            // Tag keeps the 0-based line for the click, the cursor becomes a hand, and the
            // storyboard starts flashing.
            _Lbl.Tag = _Line;
            _Lbl.Cursor = Cursors.Hand;
            _Lbl.Content = _Lbl.Content + " [" + (_Line + 1).ToString() + "]";
            _Flash.Begin();
        }
        #endregion
    }
}

/*
 * Maps G0/G1 moves in which one axis is a rotary angle in degrees onto a cylinder around a linear
 * axis (X when LinearAxisIndex is 0, otherwise Y), so the 3D view shows wrapped toolpaths. Each
 * setting is saved in the environment store under the current CNC index when it is set, and Init
 * reads the same keys back with defaults. CreateRotationSegments turns a move's start and end into
 * cylinder coordinates and splits long moves into interpolated points through _GetRadius. A pipe
 * visual, its text label and an arrow sit in consecutive viewport children starting at PipeIndex;
 * the pipe properties reach them by that index.
 */
using HelixToolkit.Wpf;
using StyleProp;
using System;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using UsGcodeEditor;
using UsWork;

namespace UsSimulation
{
    /// <summary>
    /// ????? ?? ????? ???????
    /// </summary>
    public class UsRotateSimulation
    {
        //***************************************************
        // Variable
        //***************************************************
        #region Variable
        /// <summary>
        /// ????????? 3D-???????
        /// </summary>
        private Simulation3D MySimulation3D;
        /// <summary>
        /// ????, ???? ?????? ???????
        /// </summary>
        private bool _IsEnabled;
        /// <summary>
        /// ??? ?
        /// </summary>
        private bool _AxisZdirection;
        /// <summary>
        /// ?????? ???????
        /// </summary>
        private double _RotateRadius;
        /// <summary>
        /// X ????? ?? ??????? ??? ????????
        /// </summary>
        private double _RotateCenterX;
        /// <summary>
        /// Y ????? ?? ??????? ??? ????????
        /// </summary>
        private double _RotateCenterY;
        /// <summary>
        /// Z ????? ?? ??????? ??? ????????
        /// </summary>
        private double _RotateCenterZ;
        /// <summary>
        /// ????????????? ????? ???????
        /// </summary>
        private double _MinimumSegmentLen;
        /// <summary>
        /// ????? ?????????
        /// </summary>
        private double _PipeLength;
        /// <summary>
        /// ?????? ???????? ????
        /// </summary>
        private int _LinearAxisIndex;
        /// <summary>
        /// ???????? ?? ??????? ? ?????????
        /// </summary>
        private System.Windows.Media.Media3D.Material _SvMat;
        #endregion
        //***************************************************
        // Constructor
        //***************************************************
        #region Constructor
        /// <summary>
        /// ??????????
        /// </summary>
        /// <param name="_MySimulation3D">??????? 3D-???????</param>
        public UsRotateSimulation(Simulation3D _MySimulation3D)
        {
            MySimulation3D = _MySimulation3D;
            // -1 means no pipe visual has been placed yet; every pipe-related member checks for it
            // before indexing the viewport children.
            PipeIndex = -1;
        }
        #endregion
        //***************************************************
        // Property
        //***************************************************
        #region Property
        /// <summary>
        /// ??????? ??????????? ????????
        /// </summary>
        internal double PipeDiameter
        {
            get
            {
                // With no pipe placed, the diameter reads as 0 rather than failing.
                if(PipeIndex == -1) return 0;
                else
                {
                    PipeVisual3D T = MySimulation3D.MyViewport3D.Children[PipeIndex] as PipeVisual3D;
                    return T.Diameter;
                }
            }
            set
            {
                if(PipeIndex == -1) return;
                PipeVisual3D T = MySimulation3D.MyViewport3D.Children[PipeIndex] as PipeVisual3D;
                T.Diameter = value;
                // The inner diameter is kept 2 units smaller than the outer one, giving a 1-unit
                // wall; for example, setting 40 gives an inner diameter of 38.
                T.InnerDiameter = T.Diameter - 2;
                _UpdateLabel();
            }
        }
        /// <summary>
        /// ????? ????????
        /// </summary>
        internal double PipeLength
        {
            get
            {
                return _PipeLength;
            }
            set
            {
                // The value is saved before the pipe check, so the length is stored even when no
                // pipe visual exists yet.
                UsStyles.Instance.MyUsEnvironment.SetValue("PipeLength", value.ToString(MySimulation3D.MyIsoUs.NewProvider), 
                    MySimulation3D.MyIsoUs.GetIndexCnC);
                _PipeLength = value;
                try
                {
                    // Any failure while reaching or casting the viewport children is swallowed by
                    // the catch below, so only the stored length changes.
                    if (PipeIndex == -1) return;
                    PipeVisual3D T = MySimulation3D.MyViewport3D.Children[PipeIndex] as PipeVisual3D;
                    Point3D P;
                    P = new Point3D();
                    P.X = MySimulation3D.MyRotateSimulation.RotateCenterX;
                    P.Y = MySimulation3D.MyRotateSimulation.RotateCenterY;
                    P.Z = MySimulation3D.MyRotateSimulation.RotateCenterZ;
                    // The pipe's far end is the rotate centre moved by the length along the linear
                    // axis; for example, centre (0,0,10), length 500 and index 0 give Point2
                    // (500,0,10).
                    if (MySimulation3D.MyRotateSimulation.LinearAxisIndex == 0)
                        P.X += value;
                    else
                        P.Y += value;
                    // The label is refreshed after the end point moves, so it shows the new
                    // length.
                    T.Point2 = P;
                    _UpdateLabel();
                }
                catch { }
            }
        }
        /// <summary>
        /// ?????? ?????????? PipeVisual3D ? ???????? ????? ???????????
        /// </summary>
        internal int PipeIndex { get; set; }
        /// <summary>
        /// ????????? ??????? PipeIndex
        /// </summary>
        internal bool PipeVisibility
        {
            get
            {
                try
                {
                    // Returns false when there is no pipe or when the children at PipeIndex cannot
                    // be read, because the catch below returns false.
                    if (PipeIndex == -1) return false;
                    PipeVisual3D T = MySimulation3D.MyViewport3D.Children[PipeIndex] as PipeVisual3D;
                    return T.Visible;
                }
                catch { return false; }
            }
            set
            {
                try
                {
                    if (PipeIndex == -1) return;
                    PipeVisual3D T = MySimulation3D.MyViewport3D.Children[PipeIndex] as PipeVisual3D;
                    T.Visible = value;
                    // The label is expected at PipeIndex + 1 and the arrow at PipeIndex + 2;
                    // changing the order in which they are added to the viewport breaks this
                    // property.
                    BillboardTextVisual3D L = MySimulation3D.MyViewport3D.Children[PipeIndex + 1] as BillboardTextVisual3D;
                    if (!value)
                    {
                        // The label is hidden by removing its material, which is kept in _SvMat so
                        // that showing it again restores the same look.
                        _SvMat = L.Material;
                        L.Material = null;
                    }
                    else
                        L.Material = _SvMat;
                    // The arrow follows the same visibility as the pipe.
                    ArrowVisual3D A = MySimulation3D.MyViewport3D.Children[PipeIndex + 2] as ArrowVisual3D;
                    A.Visible = value;
                }
                catch { }
            }
        }
        /// <summary>
        /// ????, ???? ?????? ???????
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return _IsEnabled;
            }
            set
            {
                // The flag is saved as "True" or "False", which is what bool.Parse in Init
                // expects.
                UsStyles.Instance.MyUsEnvironment.SetValue("EnableRotateSimulation", value.ToString(), MySimulation3D.MyIsoUs.GetIndexCnC);
                _IsEnabled = value;
                if (MySimulation3D.BtnPipe != null)
                {
                    // Dispatcher.Invoke runs the visibility change on the button's own thread and
                    // waits for it, so the setter can be called from a non-UI thread. Hidden keeps
                    // the button's layout space, while Visible shows it.
                    MySimulation3D.BtnPipe.Dispatcher.Invoke(new Action(delegate
                    {
                        if (value)
                            MySimulation3D.BtnPipe.Visibility = Visibility.Visible;
                        else
                            MySimulation3D.BtnPipe.Visibility = Visibility.Hidden;
                    }));
                }
            }
        }
        /// <summary>
        /// ??? ?
        /// </summary>
        public bool AxisZdirection
        {
            get
            {
                return _AxisZdirection;
            }
            set
            {
                UsStyles.Instance.MyUsEnvironment.SetValue("AxisZdirection", value.ToString(), MySimulation3D.MyIsoUs.GetIndexCnC);
                _AxisZdirection = value;
            }
        }
        /// <summary>
        /// ?????? ???????
        /// </summary>
        public double RotateRadius
        {
            get
            {
                return _RotateRadius;
            }
            set
            {
                UsStyles.Instance.MyUsEnvironment.SetValue("RotateRadius", value.ToString(MySimulation3D.MyIsoUs.NewProvider),
                    MySimulation3D.MyIsoUs.GetIndexCnC);
                _RotateRadius = value;
            }
        }
        /// <summary>
        /// X ????? ?? ??????? ??? ????????
        /// </summary>
        public double RotateCenterX
        {
            get
            {
                return _RotateCenterX;
            }
            set
            {
                UsStyles.Instance.MyUsEnvironment.SetValue("RotateCenterX", value.ToString(MySimulation3D.MyIsoUs.NewProvider),
                    MySimulation3D.MyIsoUs.GetIndexCnC);
                _RotateCenterX = value;
            }
        }
        /// <summary>
        /// Y ????? ?? ??????? ??? ????????
        /// </summary>
        public double RotateCenterY
        {
            get
            {
                return _RotateCenterY;
            }
            set
            {
                UsStyles.Instance.MyUsEnvironment.SetValue("RotateCenterY", value.ToString(MySimulation3D.MyIsoUs.NewProvider),
                    MySimulation3D.MyIsoUs.GetIndexCnC);
                _RotateCenterY = value;
            }
        }
        /// <summary>
        /// Z ????? ?? ??????? ??? ????????
        /// </summary>
        public double RotateCenterZ
        {
            get
            {
                return _RotateCenterZ;
            }
            set
            {
                UsStyles.Instance.MyUsEnvironment.SetValue("RotateCenterZ", value.ToString(MySimulation3D.MyIsoUs.NewProvider),
                    MySimulation3D.MyIsoUs.GetIndexCnC);
                _RotateCenterZ = value;
            }
        }
        /// <summary>
        /// ????????????? ????? ???????
        /// </summary>
        public double MinimumSegmentLen
        {
            get
            {
                return _MinimumSegmentLen;
            }
            set
            {
                UsStyles.Instance.MyUsEnvironment.SetValue("MinimumSegmentLen", value.ToString(MySimulation3D.MyIsoUs.NewProvider),
                    MySimulation3D.MyIsoUs.GetIndexCnC);
                _MinimumSegmentLen = value;
            }
        }
        /// <summary>
        /// ?????? ???????? ????
        /// </summary>
        public int LinearAxisIndex
        {
            get
            {
                return _LinearAxisIndex;
            }
            set
            {
                // Only 0 or 1 is kept; any other value, such as 2 or -1, is stored as 0.
                if (value < 0 || value > 1)
                    value = 0;
                UsStyles.Instance.MyUsEnvironment.SetValue("LinearAxisIndex", value.ToString(),
                    MySimulation3D.MyIsoUs.GetIndexCnC);
                _LinearAxisIndex = value;
            }
        }
        #endregion
        //***************************************************
        // Private function
        //***************************************************
        #region Private function
        /// <summary>
        /// ???????? ?????????? ? 3D-???????
        /// </summary>
        private void _UpdateLabel()
        {
            // Without a pipe there is no label to update.
            if (PipeIndex == -1) return;
            BillboardTextVisual3D L = MySimulation3D.MyViewport3D.Children[PipeIndex + 1] as BillboardTextVisual3D;
            // The label shows two lines formatted with NewProvider, for example "D: 40" and "L:
            // 500".
            L.Text = "D: " + PipeDiameter.ToString(MySimulation3D.MyIsoUs.NewProvider) +
                "\nL: " + PipeLength.ToString(MySimulation3D.MyIsoUs.NewProvider);
        }
        #endregion
        //***************************************************
        // Public function
        //***************************************************
        #region Public function
        /// <summary>
        /// ?????? ?????????????
        /// </summary>
        internal void Init()
        {
            // Each key is read with a default for the current CNC index and parsed with
            // NewProvider, the same provider the setters use when writing.
            string SV = UsStyles.Instance.MyUsEnvironment.GetValue("EnableRotateSimulation", "False", MySimulation3D.MyIsoUs.GetIndexCnC);
            // Only IsEnabled goes through its setter, because the pipe button must be shown or
            // hidden. The other values go straight into fields, so nothing is written back to the
            // store.
            IsEnabled = bool.Parse(SV);
            SV = UsStyles.Instance.MyUsEnvironment.GetValue("AxisZdirection", "True", MySimulation3D.MyIsoUs.GetIndexCnC);
            // bool.Parse throws if the stored text is not "True" or "False" (case is ignored).
            _AxisZdirection = bool.Parse(SV);
            SV = UsStyles.Instance.MyUsEnvironment.GetValue("RotateRadius", "100",MySimulation3D.MyIsoUs.GetIndexCnC);
            _RotateRadius = double.Parse(SV, MySimulation3D.MyIsoUs.NewProvider);
            SV = UsStyles.Instance.MyUsEnvironment.GetValue("RotateCenterX", "0", MySimulation3D.MyIsoUs.GetIndexCnC);
            _RotateCenterX = double.Parse(SV, MySimulation3D.MyIsoUs.NewProvider);
            SV = UsStyles.Instance.MyUsEnvironment.GetValue("RotateCenterY", "0", MySimulation3D.MyIsoUs.GetIndexCnC);
            _RotateCenterY = double.Parse(SV, MySimulation3D.MyIsoUs.NewProvider);
            SV = UsStyles.Instance.MyUsEnvironment.GetValue("RotateCenterZ", "0", MySimulation3D.MyIsoUs.GetIndexCnC);
            _RotateCenterZ = double.Parse(SV, MySimulation3D.MyIsoUs.NewProvider);
            SV = UsStyles.Instance.MyUsEnvironment.GetValue("MinimumSegmentLen", "1", MySimulation3D.MyIsoUs.GetIndexCnC);
            _MinimumSegmentLen = double.Parse(SV, MySimulation3D.MyIsoUs.NewProvider);
            SV = UsStyles.Instance.MyUsEnvironment.GetValue("PipeLength", "500", MySimulation3D.MyIsoUs.GetIndexCnC);
            _PipeLength = double.Parse(SV, MySimulation3D.MyIsoUs.NewProvider);
            SV = UsStyles.Instance.MyUsEnvironment.GetValue("LinearAxisIndex", "0", MySimulation3D.MyIsoUs.GetIndexCnC);
            // Assigning the field directly skips the 0/1 clamp in LinearAxisIndex.
            _LinearAxisIndex = int.Parse(SV);
        }
        /// <summary>
        /// ????????????? ??????? ??????? ? ??????? ???????
        /// </summary>
        /// <param name="_Z">?????? ??????? ? ????????? ?</param>
        /// <returns>??????? ?? ?????? ???????</returns>
        internal double _GetRadius(double _Z)
        {
            // Index 2 of the current origin is the Z origin; Z is taken relative to it before
            // conversion.
            double[] Val = MySimulation3D.MyIsoUs.UsOffsetAndOrigins.GetCurrentOriginSetted();
            _Z -= Val[2];
            // With AxisZdirection set, Z is negated, so a positive Z lowers the radius rather than
            // raising it.
            if (AxisZdirection)
                _Z = -_Z;
            // Example: RotateRadius 100, Z origin 5, Z 15. Relative Z is 10; with AxisZdirection
            // true it becomes -10 and the radius is 110, while with false it is 90.
            return RotateRadius - _Z;
        }
        /// <summary>
        /// ???????? ?????????? ???????
        /// </summary>
        /// <param name="_Points">????? ? ?????????? ?????????</param>
        /// <param name="_TypeG">??? ? ???????? ?? ?????? ????? _TypeG</param>
        internal void CreateRotationSegments(Simulation3D.PointsG0G1 _Points, object _TypeG)
        {
            // When rotation simulation is off, moves keep their plain Cartesian coordinates.
            if (!IsEnabled) return;
            // A UsG1 object is used as UsG1; any other object is treated as UsG0.
            Type T = _TypeG.GetType();
            IG0G1 GG;
            if (T == typeof(UsG1))
            {
                GG = _TypeG as UsG1;
            }
            else
            {
                GG = _TypeG as UsG0;
            }
            // IsRotate marks a move as already converted, so a second call does not wrap
            // coordinates that are already on the cylinder.
            if (GG.IsRotate) return;
            GG.IsRotate = true;
            //******************************************
            // Save source axis data
            //******************************************
            double AxisX = GG.AxisX;
            // The source end values are kept because GG's axes are overwritten below, while
            // interpolation and the final point still need the unconverted angle and Z.
            double AxisY = GG.AxisY;
            double AxisZ = GG.AxisZ;
            //******************************************
            // ????????? ?????????
            //******************************************
            if (LinearAxisIndex == 0)
            {
                // For linear axis X, the Y value is an angle in degrees. Y becomes
                // radius·cos(angle) and Z becomes radius·sin(angle), with the radius taken from
                // the source Z. For example, radius 100 and angle 90 give Y≈0 and Z=100.
                GG.AxisY = _GetRadius(AxisZ) * Math.Cos((GG.AxisY * Math.PI) / 180.0);
                GG.AxisZ = _GetRadius(AxisZ) * Math.Sin((AxisY * Math.PI) / 180.0);
                // The start keeps its linear coordinate. GG.StartZ is still the unconverted value
                // when StartY and StartZ are computed, because StartZ is overwritten last.
                GG.StartX = _Points.StartX;
                GG.StartY = _GetRadius(GG.StartZ) * Math.Cos((_Points.StartY * Math.PI) / 180.0);
                GG.StartZ = _GetRadius(GG.StartZ) * Math.Sin((_Points.StartY * Math.PI) / 180.0);
            }
            else
            {
                GG.AxisX = _GetRadius(AxisZ) * Math.Cos((GG.AxisX * Math.PI) / 180.0);
                GG.AxisZ = _GetRadius(AxisZ) * Math.Sin((AxisX * Math.PI) / 180.0);
                GG.StartY = _Points.StartY;
                GG.StartX = _GetRadius(GG.StartZ) * Math.Cos((_Points.StartX * Math.PI) / 180.0);
                GG.StartZ = _GetRadius(GG.StartZ) * Math.Sin((_Points.StartX * Math.PI) / 180.0);
            }
            // The cylinder's Z centre is added after the trigonometry, so rotation happens around
            // the axis at RotateCenterZ.
            GG.AxisZ += RotateCenterZ;
            GG.StartZ += RotateCenterZ;
            //******************************************
            // ??????? ???????? ?????? ??????????
            //******************************************
            if (GG.Len3D < MinimumSegmentLen * 2) return;
            //******************************************
            // ???????? ??? ??????????
            //******************************************
            double CntSegment = GG.Len3D / MySimulation3D.UsDraw.MySimulation3D.MyRotateSimulation.MinimumSegmentLen;
            // Truncation gives the point count; for example, Len3D 10.5 and MinimumSegmentLen 1
            // give CntSegment 10.5 and Cnt 10. Moves shorter than twice the minimum returned
            // above, so Cnt is at least 2.
            int Cnt = (int)CntSegment;
            // The new array replaces any points GG held, one entry per segment end.
            GG.Points = new Point3D[Cnt];
            //******************************************
            // ????????? ?????
            //******************************************
            for (int i = 0; i < Cnt; i++)
            {
                double X, Y, Z, RotZ;
                //*************************************
                // ???? ??? ????????? ?????????
                //*************************************
                if (i == (Cnt - 1))
                {
                    // The last point uses the exact source end, so rounding in the interpolation
                    // cannot leave a gap.
                    X = AxisX;
                    Y = AxisY;
                    Z = AxisZ;
                }
                //*************************************
                // ????? ??? ?? ?????????
                //*************************************
                else
                {
                    // Interpolation is done in source space (linear, angle, Z) and then mapped, so
                    // the points follow a curve on the cylinder rather than a straight chord. The
                    // fraction is i/CntSegment; with CntSegment 10.5, i=9 gives about 0.857 of the
                    // move, and i=0 gives the start point.
                    X = _Points.StartX + (i * (AxisX - _Points.StartX) / CntSegment);
                    Y = _Points.StartY + (i * (AxisY - _Points.StartY) / CntSegment);
                    Z = _Points.StartZ + (i * (AxisZ - _Points.StartZ) / CntSegment);
                }
                //*************************************
                // ?????? ???????
                //*************************************
                double BufY = Y;
                // The angle is copied before Y or X is overwritten by the cosine result, because
                // the sine below still needs the original angle.
                double BufX = X;
                if (LinearAxisIndex == 0)
                {
                    // Same mapping as the endpoints, but the radius comes from this point's own Z,
                    // so points between ends at different depths get their own radius.
                    Y = _GetRadius(Z) * Math.Cos((Y * Math.PI) / 180.0);
                    RotZ = _GetRadius(Z) * Math.Sin((BufY * Math.PI) / 180.0);
                }
                //*************************************
                // ???????? ??? X ??? Y
                //*************************************
                else
                {
                    // For linear axis Y, X holds the angle and Y stays as interpolated.
                    X = _GetRadius(Z) * Math.Cos((X * Math.PI) / 180.0);
                    RotZ = _GetRadius(Z) * Math.Sin((BufX * Math.PI) / 180.0);
                }
                //*************************************
                // ??????? ????? ????????
                //*************************************
                GG.Points[i] = new System.Windows.Media.Media3D.Point3D(X, Y, RotZ + RotateCenterZ);
            }
        }
        #endregion
    }
}

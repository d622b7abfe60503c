/*
 * Draws a parsed toolpath as 3D line segments in a WPF viewport. DrawList first walks
 * MyDrawCs.MyList and sorts rapid (UsG0), linear (UsG1) and arc (UsG2G3) moves into separate point
 * collections. It then walks MyDrawCs.MyListComp into one offset collection and checks each
 * endpoint against the axis limits. Each Draw helper also updates the shared DrawCs state (current
 * position, dimensions, rotation segments) and, for cutting moves, registers a real-time marker.
 * AddCollections turns each non-empty collection into its own coloured LinesVisual3D, and
 * AddRotateParts attaches a shared rotation that Rotate later drives by angle.
 */
using HelixToolkit.Wpf;
using StyleProp;
using System.Windows.Media.Media3D;
using UsWork;

namespace UsSimulation {
    /// <summary>
    /// Line-based IUsTypeDraw: every move becomes one or more start/end point pairs; no tool width
    /// is drawn.
    /// </summary>
    public class UsDrawLines : IUsTypeDraw {

        /// <summary>
        /// Shared drawing context supplying the move lists, the current position, dimension
        /// tracking and access to the simulation viewport.
        /// </summary>
        private DrawCs MyDrawCs;

        /// <summary>
        /// Created by AddCollections only when the matching point collection has points, so each
        /// can still be null when AddRotateParts runs.
        /// </summary>
        private LinesVisual3D Pres_G0;
        private LinesVisual3D Pres_G1;
        private LinesVisual3D Pres_G2;
        private LinesVisual3D Pres_G3;
        private LinesVisual3D Pres_Offset;
        /// <summary>
        /// LinesVisual3D reads consecutive point pairs as separate segments, so every segment is
        /// stored here as two points (start, end).
        /// </summary>
        private System.Windows.Media.Media3D.Point3DCollection MyPoint_G0 = new System.Windows.Media.Media3D.Point3DCollection();
        private System.Windows.Media.Media3D.Point3DCollection MyPoint_G1 = new System.Windows.Media.Media3D.Point3DCollection();
        private System.Windows.Media.Media3D.Point3DCollection MyPoint_G2 = new System.Windows.Media.Media3D.Point3DCollection();
        private System.Windows.Media.Media3D.Point3DCollection MyPoint_G3 = new System.Windows.Media.Media3D.Point3DCollection();
        private System.Windows.Media.Media3D.Point3DCollection MyPoint_Offset = new System.Windows.Media.Media3D.Point3DCollection();

        /// <summary>
        /// _PivotB is kept so Rotate can change the angle later without rebuilding the transform;
        /// both stay null until AddRotateParts runs.
        /// </summary>
        private RotateTransform3D rotate_PivotB;
        private AxisAngleRotation3D _PivotB;

        /// <summary>
        /// Subscribes to tool diameter changes, applies the default diameter, and resets the DrawCs
        /// last position to the origin before any drawing.
        /// </summary>
        public UsDrawLines(DrawCs _MyDrawCs, double _DefaulToolDiameter) {
            MyDrawCs = _MyDrawCs;
            MyDrawCs.MySimulation3D.MyIsoUs.ToolDiameterChanged += MyIsoUs_ToolDiameterChanged;
            PreviewToolDiameter = _DefaulToolDiameter;
            GetEnvironement();

            //Init
            MyDrawCs._LastX = MyDrawCs._LastY = MyDrawCs._LastZ = 0;
        }

        /// <summary>
        /// A zero value is ignored; any other value is divided by 1000, e.g. 6000 becomes 6.0.
        /// </summary>
        private void MyIsoUs_ToolDiameterChanged(object sender, GenArgs e) {
            if (e.Value == 0) return;
            double _Val = e.Value;
            _Val = _Val / 1000d;
            PreviewToolDiameter = _Val;
        }

        #region IUsTypeDraw Members
        public double PreviewToolDiameter { get; set; }

        public void ShowLayerT(int _LayerT, bool _Vis) {
        }

        /// <summary>
        /// Clear events before closing
        /// </summary>
        public void Close() {
            // Unsubscribing removes this instance from the IsoUs event, so a closed drawer stops
            // receiving diameter changes.
            MyDrawCs.MySimulation3D.MyIsoUs.ToolDiameterChanged -= MyIsoUs_ToolDiameterChanged;
        }

        /// <summary>
        /// New collections on every call keep points from an earlier draw out of this one. The
        /// dimensions, mesh and marker list are also reset before the walk, so they reflect only
        /// the current list.
        /// </summary>
        public void DrawList() {
            MyPoint_G0 = new Point3DCollection();
            MyPoint_G1 = new Point3DCollection();
            MyPoint_G2 = new Point3DCollection();
            MyPoint_G3 = new Point3DCollection();
            MyPoint_Offset = new Point3DCollection();

            MyDrawCs.ResetDimension();
            MyDrawCs.MySimulation3D.MyUsUtility.InitMesh();
            MyDrawCs.MySimulation3D.MyRealTimeMarker.ClearList();
            object _TmpObj;
            System.Type _TmpType;
            // Types are matched exactly with GetType, so a subclass of a move type falls through
            // to the empty branch and is not drawn.
            for (int _C = 0; _C < MyDrawCs.MyList.Count; _C++) {
                _TmpObj = MyDrawCs.MyList[_C];
                _TmpType = _TmpObj.GetType();
                if (_TmpType == typeof(UsG1)) {
                    var _G1 = _TmpObj as UsG1;

                    DrawLineG1(_G1, MyPoint_G1);
                    // Passes the list index _C along with the move so the edge display can relate
                    // it to its position in MyList.
                    MyDrawCs.ShowLineEdge(_G1, _C);
                }
                else if (_TmpType == typeof(UsG0)) {
                    var _G0 = _TmpObj as UsG0;

                    DrawLineG0(_G0, MyPoint_G0);

                }
                else if (_TmpType == typeof(UsG2G3)) {
                    var _G2G3 = _TmpObj as UsG2G3;

                    // Sense 2 goes to the G2 collection; any other value goes to G3, so the two
                    // directions get different colours.
                    if (_G2G3.Sense == 2)
                        DrawArcG2G3(_G2G3, MyPoint_G2);
                    else
                        DrawArcG2G3(_G2G3, MyPoint_G3);
                    MyDrawCs.ShowArcEdge(_G2G3, _C);

                }
                else
                {
                    //may be other type
                }
            }

            // Errors are reset only when the UseLimitToG41G42 setting is on; the limit checks
            // below run in either case.
            if (MyDrawCs.MySimulation3D.MyIsoUs.MyMaster.GetLoadConfig.UseLimitToG41G42) //Axe limiti software
                MyDrawCs.ResetErrorsLimits();

            // Second pass over the compensated path: every move type lands in MyPoint_Offset, and
            // each endpoint is checked with CheckIsError using its source line number. The Draw
            // helpers run again here, so current position, dimensions and markers are updated for
            // these moves too.
            for (int _C = 0; _C < MyDrawCs.MyListComp.Count; _C++) {
                _TmpObj = MyDrawCs.MyListComp[_C];
                _TmpType = _TmpObj.GetType();
                if (_TmpType == typeof(UsG1)) {
                    var _G1 = _TmpObj as UsG1;

                    DrawLineG1(_G1, MyPoint_Offset);
                    MyDrawCs.CheckIsError(_G1.NLine, _G1.AxisX, _G1.AxisY, _G1.AxisZ); //Check for limits
                }
                else if (_TmpType == typeof(UsG0)) {
                    var _G0 = _TmpObj as UsG0;

                    DrawLineG0(_G0, MyPoint_Offset);
                    MyDrawCs.CheckIsError(_G0.NLine, _G0.AxisX, _G0.AxisY, _G0.AxisZ); //Check for limits
                }
                else if (_TmpType == typeof(UsG2G3)) {
                    var _G2G3 = _TmpObj as UsG2G3;

                    DrawArcG2G3(_G2G3, MyPoint_Offset);
                    MyDrawCs.CheckIsError(_G2G3.NLine, _G2G3.AxisX, _G2G3.AxisY, _G2G3.AxisZ); //Check for limits
                }
                else
                {
                    //may be other type
                }
            }

            // Runs after both passes so every collection is complete. AddRotateParts runs last
            // because it attaches its transform to the visuals created here.
            AddCollections();

            MyDrawCs.AddParts();

            if (MyDrawCs.MySimulation3D.MyRotateSimulation.IsEnabled)
                AddRotateParts();
        }

        public void ShowInformations(TruncatedConeVisual3D _Ts) { }

        public void RemoveInformations() { }

        //We rotate by A axis
        public void Rotate(double _Angle) {
            // _PivotB is null until AddRotateParts has run, so a call before drawing, or with
            // rotary simulation off, has no effect.
            if (_PivotB != null)
                _PivotB.Angle = _Angle;
        }
        #endregion


        /// <summary>
        /// Does nothing for an empty move list. A single Transform3DGroup is shared by the G0–G3
        /// visuals and the pipe, so one angle change turns them together. The offset visual gets no
        /// transform.
        /// </summary>
        private void AddRotateParts() {
            if (MyDrawCs.MyList.Count == 0) return;
            Transform3DGroup _AxisPivotBCnC = new Transform3DGroup();
            rotate_PivotB = new RotateTransform3D {
                CenterX = MyDrawCs.MySimulation3D.MyRotateSimulation.RotateCenterX,
                CenterY = MyDrawCs.MySimulation3D.MyRotateSimulation.RotateCenterY,
                CenterZ = MyDrawCs.MySimulation3D.MyRotateSimulation.RotateCenterZ
            };

            //Asse lineare sui ways
            if (MyDrawCs.MySimulation3D.MyRotateSimulation.LinearAxisIndex == 0)
                _PivotB = new AxisAngleRotation3D { Axis = new Vector3D(1, 0, 0), Angle = 0 };
            else
                _PivotB = new AxisAngleRotation3D { Axis = new Vector3D(0, 1, 0), Angle = 0 };

            rotate_PivotB.Rotation = _PivotB;
            _AxisPivotBCnC.Children.Add(rotate_PivotB);

            if (Pres_G1 != null)
                Pres_G1.Transform = _AxisPivotBCnC;
            
            if (Pres_G0 != null)
                Pres_G0.Transform = _AxisPivotBCnC;

            if (Pres_G2 != null)
                Pres_G2.Transform = _AxisPivotBCnC;

            if (Pres_G3 != null)
                Pres_G3.Transform = _AxisPivotBCnC;

            // -1 means there is no pipe. Otherwise the viewport child at that index is cast with
            // as and given the same transform.
            if (MyDrawCs.MySimulation3D.MyRotateSimulation.PipeIndex != -1) {
                var _Pipe = MyDrawCs.MySimulation3D.MyViewport3D.Children[MyDrawCs.MySimulation3D.MyRotateSimulation.PipeIndex] as PipeVisual3D;
                _Pipe.Transform = _AxisPivotBCnC;
            }
        }

        private void GetEnvironement() {
        }

        /// <summary>
        /// Only non-empty collections get a visual. G0 uses its own thickness, G1, G2 and G3 share
        /// DrawG1G2G3Thickness, and the offset path has its own colour and thickness.
        /// </summary>
        private void AddCollections() {
            if (MyPoint_G0.Count > 0) {
                Pres_G0 = new LinesVisual3D();
                Pres_G0.Color = MyDrawCs.MySimulation3D.DrawG0Color;
                Pres_G0.Thickness = MyDrawCs.DrawG0Thickness;
                Pres_G0.Points = MyPoint_G0;
                Pres_G0.IsRendering = false;
                MyDrawCs.MySimulation3D.MyViewport3D.Children.Add(Pres_G0);
            }

            if (MyPoint_G1.Count > 0) {
                Pres_G1 = new LinesVisual3D();
                Pres_G1.Color = MyDrawCs.MySimulation3D.DrawG1Color;
                Pres_G1.Thickness = MyDrawCs.DrawG1G2G3Thickness;
                Pres_G1.Points = MyPoint_G1;
                Pres_G1.IsRendering = false;

                MyDrawCs.MySimulation3D.MyViewport3D.Children.Add(Pres_G1);
            }

            if (MyPoint_G2.Count > 0) {
                Pres_G2 = new LinesVisual3D();
                Pres_G2.Color = MyDrawCs.MySimulation3D.DrawG2Color;
                Pres_G2.Thickness = MyDrawCs.DrawG1G2G3Thickness;
                Pres_G2.Points = MyPoint_G2;
                Pres_G2.IsRendering = false;
                MyDrawCs.MySimulation3D.MyViewport3D.Children.Add(Pres_G2);
            }

            if (MyPoint_G3.Count > 0) {
                Pres_G3 = new LinesVisual3D();
                Pres_G3.Color = MyDrawCs.MySimulation3D.DrawG3Color;
                Pres_G3.Thickness = MyDrawCs.DrawG1G2G3Thickness;
                Pres_G3.Points = MyPoint_G3;
                Pres_G3.IsRendering = false;
                MyDrawCs.MySimulation3D.MyViewport3D.Children.Add(Pres_G3);
            }

            if (MyPoint_Offset.Count > 0) {
                Pres_Offset = new LinesVisual3D();
                Pres_Offset.Color = MyDrawCs.MySimulation3D.DrawOffsetColor;
                Pres_Offset.Thickness = MyDrawCs.DrawOffsetThickness;
                Pres_Offset.Points = MyPoint_Offset;
                Pres_Offset.IsRendering = false;
                MyDrawCs.MySimulation3D.MyViewport3D.Children.Add(Pres_Offset);
            }
        }

        /// <summary>
        /// When the arc is not a rotation move, the current position becomes its end point and
        /// every arc point except the last is passed to SetDimensions. Then n points give n−1
        /// segments, stored as 2(n−1) entries; e.g. 5 points add 8 entries. Fewer than two points
        /// add nothing.
        /// </summary>
        private void DrawArcG2G3(UsG2G3 _G2G3, Point3DCollection _Points) {
            if (!_G2G3.IsRotate) {
                MyDrawCs.CurrentX = _G2G3.AxisX;
                MyDrawCs.CurrentY = _G2G3.AxisY;
                MyDrawCs.CurrentZ = _G2G3.AxisZ;
                for (int _C = 0; _C < _G2G3.Points.Length - 1; _C++)
                    MyDrawCs.SetDimensions(_G2G3.Points[_C].X, _G2G3.Points[_C].Y, _G2G3.Points[_C].Z, _G2G3.NLine, 2, _G2G3.MechOffs);

                // Called only for non-rotation arcs, after the dimensions are updated.
                _G2G3._RotateSegments();
            }
            MyDrawCs.MySimulation3D.MyRealTimeMarker.AddInList(new CsRealMarker(_G2G3.NLine, _G2G3.Points, _G2G3.Points.Length));
            for (int _C = 0; _C < _G2G3.Points.Length - 1; _C++) {
                _Points.Add(new Point3D(_G2G3.Points[_C].X, _G2G3.Points[_C].Y, _G2G3.Points[_C].Z));
                _Points.Add(new Point3D(_G2G3.Points[_C + 1].X, _G2G3.Points[_C + 1].Y, _G2G3.Points[_C + 1].Z));
            }
        }

        /// <summary>
        /// For non-rotation moves, sets the current position to the end point, updates the
        /// dimensions and builds any rotation segments. Without an intermediate Points array, the
        /// line runs from Start to Axis as one segment and its marker gets those two points.
        /// </summary>
        private void DrawLineG1(UsG1 _G1, Point3DCollection _Points) {
            if (!_G1.IsRotate) {
                MyDrawCs.CurrentX = _G1.AxisX;
                MyDrawCs.CurrentY = _G1.AxisY;
                MyDrawCs.CurrentZ = _G1.AxisZ;

                MyDrawCs.SetDimensions(MyDrawCs.CurrentX, MyDrawCs.CurrentY, MyDrawCs.CurrentZ, _G1.NLine, 2, _G1.MechOffs);

                MyDrawCs.MySimulation3D.MyRotateSimulation.CreateRotationSegments(_G1.RotatePoints, _G1);  //rotatepoints se c'è
            }

            if (_G1.Points == null) {
                var _P = new Point3D[2];
                _P[0] = new Point3D(_G1.StartX, _G1.StartY, _G1.StartZ);
                _P[1] = new Point3D(_G1.AxisX, _G1.AxisY, _G1.AxisZ);
                MyDrawCs.MySimulation3D.MyRealTimeMarker.AddInList(new CsRealMarker(_G1.NLine, _P, 2));
                _Points.Add(_P[0]);
                _Points.Add(_P[1]);
            }
            else {
                MyDrawCs.MySimulation3D.MyRealTimeMarker.AddInList(new CsRealMarker(_G1.NLine, _G1.Points, _G1.Points.Length));
                // With intermediate points, each consecutive pair becomes one segment, the same
                // way arcs are split.
                for (int _C = 0; _C < _G1.Points.Length - 1; _C++) {
                    _Points.Add(new Point3D(_G1.Points[_C].X, _G1.Points[_C].Y, _G1.Points[_C].Z));
                    _Points.Add(new Point3D(_G1.Points[_C + 1].X, _G1.Points[_C + 1].Y, _G1.Points[_C + 1].Z));
                }
            }
        }

        /// <summary>
        /// Rapids update position and dimensions like G1 but register no real-time marker.
        /// </summary>
        private void DrawLineG0(UsG0 _G0, Point3DCollection _Points) {
            if (!_G0.IsRotate) {
                MyDrawCs.CurrentX = _G0.AxisX;
                MyDrawCs.CurrentY = _G0.AxisY;
                MyDrawCs.CurrentZ = _G0.AxisZ;

                MyDrawCs.SetDimensions(MyDrawCs.CurrentX, MyDrawCs.CurrentY, MyDrawCs.CurrentZ, _G0.NLine, 0, _G0.MechOffs);

                MyDrawCs.MySimulation3D.MyRotateSimulation.CreateRotationSegments(_G0.RotatePoints, _G0);  //rotatepoints se c'è
            }

            // With ShowG0 off, the position and dimensions are still updated, so rapids still
            // count toward the extents, but no line is added.
            if (!MyDrawCs.ShowG0) return;

            if (_G0.Points == null) {
                _Points.Add(new Point3D(_G0.StartX, _G0.StartY, _G0.StartZ));
                _Points.Add(new Point3D(_G0.AxisX, _G0.AxisY, _G0.AxisZ));
            }
            else {
                for (int _C = 0; _C < _G0.Points.Length - 1; _C++) {
                    _Points.Add(new Point3D(_G0.Points[_C].X, _G0.Points[_C].Y, _G0.Points[_C].Z));
                    _Points.Add(new Point3D(_G0.Points[_C + 1].X, _G0.Points[_C + 1].Y, _G0.Points[_C + 1].Z));
                }
            }
        }
    }
}

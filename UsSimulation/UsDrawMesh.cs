/*
 * Draws the toolpath as a flat ribbon mesh whose width is the preview tool diameter. DrawList
 * walks MyDrawCs.MyList, and each linear or arc segment becomes one quad in a single MeshBuilder.
 * Rapid moves add no geometry; they only update position and dimensions and break ribbon
 * continuity. After the walk the mesh becomes one GeometryModel3D added to the viewport, followed
 * by the parts and, if enabled, the rotary transform. With CloseMesh set, AddMeshPoints fills the
 * joints between consecutive segments with two triangles, using end corners kept in the Old_
 * fields.
 */
using HelixToolkit.Wpf;
using StyleProp;
using System;
using System.Collections.Generic;
using UsWork;
using System.Windows.Media.Media3D;

namespace UsSimulation {
    /// <summary>
    /// Mesh-based IUsTypeDraw: each cutting move becomes a strip of width PreviewToolDiameter.
    /// </summary>
    public class UsDrawMesh : IUsTypeDraw {

        private DrawCs MyDrawCs;

        /// <summary>
        /// Rebuilt by every DrawList and turned into geometry once, after all moves are added.
        /// </summary>
        private MeshBuilder MyMesh;
        private GeometryModel3D _Geometry;
        private ModelVisual3D _MyVisual;
        /// <summary>
        /// The setter ignores values of zero or below, so the last positive diameter is kept.
        /// </summary>
        private double _PreviewToolDiameter;

        private RotateTransform3D rotate_PivotB;
        private AxisAngleRotation3D _PivotB;

        /// <summary>
        /// End corners of the previous quad, used by the joint triangles. Old_Xend1 ==
        /// double.MinValue marks "no previous segment".
        /// </summary>
        private double Old_Xend1, Old_Yend1, Old_Zend1;
        private double Old_Xend2, Old_Yend2, Old_Zend2;
        private bool CloseMesh;

        /// <summary>
        /// GetEnvironement loads the stored diameter first. The default argument then replaces it,
        /// but only if it is positive, because the setter rejects zero or below.
        /// </summary>
        public UsDrawMesh(DrawCs _MyDrawCs, double _DefaulToolDiameter, bool _CloseMesh) {
            MyDrawCs = _MyDrawCs;
            CloseMesh = _CloseMesh;
            MyDrawCs.MySimulation3D.MyIsoUs.ToolDiameterChanged += MyIsoUs_ToolDiameterChanged;

            GetEnvironement();

            PreviewToolDiameter = _DefaulToolDiameter;
        }

        /// <summary>
        /// No zero check here: the setter drops zero and negative values. Any other value is
        /// divided by 1000, e.g. 8000 becomes 8.0.
        /// </summary>
        private void MyIsoUs_ToolDiameterChanged(object sender, GenArgs e) {
            double _Val = e.Value;
            _Val = _Val / 1000d;
            PreviewToolDiameter = _Val;
        }

        #region IUsTypeDraw Members
        public double PreviewToolDiameter {
            get {
                return _PreviewToolDiameter;
            }
            set {
                if (value <= 0) return;
                _PreviewToolDiameter = value;
            }
        }

        public void ShowLayerT(int _LayerT, bool _Vis) {
        }

        /// <summary>
        /// Only the sentinel is reset. The other Old_ fields are ignored until the next segment
        /// overwrites them.
        /// </summary>
        private void _ResetOld() {
            Old_Xend1 = double.MinValue;
        }

        private void GetEnvironement() {
            // Reads the stored diameter for the current CNC index, with "5" as the default. It is
            // parsed with the IsoUs format provider; unparsable text makes double.Parse throw.
            string _Tmp = UsStyles.Instance.MyUsEnvironment.GetValue("PreviewToolDiameter", 5.ToString(), MyDrawCs.MySimulation3D.MyIsoUs.GetIndexCnC);
            PreviewToolDiameter = double.Parse(_Tmp, MyDrawCs.MySimulation3D.MyIsoUs.NewProvider);
        }

        /// <summary>
        /// Clear events before closing
        /// </summary>
        public void Close() {
            MyDrawCs.MySimulation3D.MyIsoUs.ToolDiameterChanged -= MyIsoUs_ToolDiameterChanged;
        }

        public void DrawList() {
            // Clearing the sentinel keeps the first segment from joining to the last segment of an
            // earlier draw.
            _ResetOld();
            MyMesh = new MeshBuilder(false, true);

            MyDrawCs.ResetDimension();
            MyDrawCs.MySimulation3D.MyRealTimeMarker.ClearList();
            object _TmpObj;
            Type _TmpType;
            for (int _C = 0; _C < MyDrawCs.MyList.Count; _C++) {
                _TmpObj = MyDrawCs.MyList[_C];
                _TmpType = _TmpObj.GetType();
                if (_TmpType == typeof(UsG1)) {
                    var _G1 = _TmpObj as UsG1;

                    DrawLineG1(_G1);
                }
                else if (_TmpType == typeof(UsG0)) {
                    var _G0 = _TmpObj as UsG0;

                    DrawLineG0(_G0);

                }
                else if (_TmpType == typeof(UsG2G3)) {
                    var _G2G3 = _TmpObj as UsG2G3;

                    if (_G2G3.Sense == 2)
                        DrawArcG2G3(_G2G3);
                    else
                        DrawArcG2G3(_G2G3);

                }
                else
                {
                    //may be other type
                }
            }
            // Material and BackMaterial use the same material, because WPF draws no back faces
            // without a BackMaterial and the flat ribbon must be visible from both sides.
            _Geometry = new GeometryModel3D();
            _Geometry.Geometry = MyMesh.ToMesh();
            _Geometry.Material = MyDrawCs.MySimulation3D.GetMaterial(MyDrawCs.MySimulation3D.MeshMaterial);
            _Geometry.BackMaterial = MyDrawCs.MySimulation3D.GetMaterial(MyDrawCs.MySimulation3D.MeshMaterial);
            _MyVisual = new ModelVisual3D();
            _MyVisual.Content = _Geometry;
            MyDrawCs.MySimulation3D.MyViewport3D.Children.Add(_MyVisual);

            MyDrawCs.AddParts();


            if (MyDrawCs.MySimulation3D.MyRotateSimulation.IsEnabled)
                AddRotateParts();
        }

        public void ShowInformations(TruncatedConeVisual3D _Ts) {
        }

        public void RemoveInformations() {
        }

        //We rotate by A axis
        public void Rotate(double _Angle) {
            // Has no effect until AddRotateParts has created _PivotB.
            if (_PivotB != null)
                _PivotB.Angle = _Angle;
        }

        #endregion


        /// <summary>
        /// Same rotation setup as in the line drawer, applied to the single mesh visual and the
        /// pipe.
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

            if (_MyVisual != null)
                _MyVisual.Transform = _AxisPivotBCnC;

            if (MyDrawCs.MySimulation3D.MyRotateSimulation.PipeIndex != -1) {
                var _Pipe = MyDrawCs.MySimulation3D.MyViewport3D.Children[MyDrawCs.MySimulation3D.MyRotateSimulation.PipeIndex] as PipeVisual3D;
                _Pipe.Transform = _AxisPivotBCnC;
            }
        }

        /// <summary>
        /// Same position and dimension handling as the line drawer. Each point pair then becomes a
        /// quad with radius half the diameter; e.g. diameter 6 gives 3 on each side.
        /// </summary>
        private void DrawArcG2G3(UsG2G3 _G2G3) {
            if (!_G2G3.IsRotate) {
                MyDrawCs.CurrentX = _G2G3.AxisX;
                MyDrawCs.CurrentY = _G2G3.AxisY;
                MyDrawCs.CurrentZ = _G2G3.AxisZ;
                for (int _C = 0; _C < _G2G3.Points.Length - 1; _C++)
                    MyDrawCs.SetDimensions(_G2G3.Points[_C].X, _G2G3.Points[_C].Y, _G2G3.Points[_C].Z, _G2G3.NLine, 2, _G2G3.MechOffs);

                _G2G3._RotateSegments();
            }
            MyDrawCs.MySimulation3D.MyRealTimeMarker.AddInList(new CsRealMarker(_G2G3.NLine, _G2G3.Points, _G2G3.Points.Length));

            for (int _C = 0; _C < _G2G3.Points.Length - 1; _C++) {
                AddMeshPoints(_G2G3.Points[_C].X, _G2G3.Points[_C].Y, _G2G3.Points[_C].Z, _G2G3.Points[_C + 1].X, _G2G3.Points[_C + 1].Y, _G2G3.Points[_C + 1].Z, PreviewToolDiameter / 2d);
            }
        }

        /// <summary>
        /// Rotation rapids are skipped entirely. Other rapids only update position and dimensions
        /// (code 0) and draw nothing.
        /// </summary>
        private void DrawLineG0(UsG0 _G0) {
            if (_G0.IsRotate) return;
            //Aggiorna le dimensioni MinMax    

            #region "Disegna liene e imposta i temrini del nuovo quadro di stampa limite"

            MyDrawCs.CurrentX = _G0.AxisX;
            MyDrawCs.CurrentY = _G0.AxisY;
            MyDrawCs.CurrentZ = _G0.AxisZ;

            MyDrawCs.SetDimensions(MyDrawCs.CurrentX, MyDrawCs.CurrentY, MyDrawCs.CurrentZ, _G0.NLine, 0, _G0.MechOffs);

            // Clears the sentinel so the next cutting segment after a rapid starts a new ribbon
            // without joint triangles.
            _ResetOld();
            #endregion
        }

        /// <summary>
        /// Uses dimension code 1 here. The Points handling matches the line drawer, but each
        /// segment is added as a quad.
        /// </summary>
        private void DrawLineG1(UsG1 _G1) {
            if (!_G1.IsRotate) {
                MyDrawCs.CurrentX = _G1.AxisX;
                MyDrawCs.CurrentY = _G1.AxisY;
                MyDrawCs.CurrentZ = _G1.AxisZ;

                MyDrawCs.SetDimensions(MyDrawCs.CurrentX, MyDrawCs.CurrentY, MyDrawCs.CurrentZ, _G1.NLine, 1, _G1.MechOffs);

                MyDrawCs.MySimulation3D.MyRotateSimulation.CreateRotationSegments(_G1.RotatePoints, _G1);  //rotatepoints se c'è
            }

            if (_G1.Points == null) {
                var _P = new Point3D[2];
                _P[0] = new Point3D(_G1.StartX, _G1.StartY, _G1.StartZ);
                _P[1] = new Point3D(_G1.AxisX, _G1.AxisY, _G1.AxisZ);
                MyDrawCs.MySimulation3D.MyRealTimeMarker.AddInList(new CsRealMarker(_G1.NLine, _P, 2));
                AddMeshPoints(_G1.StartX, _G1.StartY, _G1.StartZ, _G1.AxisX, _G1.AxisY, _G1.AxisZ, PreviewToolDiameter / 2d);
            }
            else {
                MyDrawCs.MySimulation3D.MyRealTimeMarker.AddInList(new CsRealMarker(_G1.NLine, _G1.Points, _G1.Points.Length));
                for (int _C = 0; _C < _G1.Points.Length - 1; _C++)
                    AddMeshPoints(_G1.Points[_C].X, _G1.Points[_C].Y, _G1.Points[_C].Z, _G1.Points[_C + 1].X, _G1.Points[_C + 1].Y, _G1.Points[_C + 1].Z, PreviewToolDiameter / 2d);
            }
        }

        /// <summary>
        /// Direction is taken in the XY plane only; the ±90° offsets by the radius give the left
        /// (1) and right (2) corners at both ends. Z is copied unchanged. Example: (0,0,0)→(10,0,0)
        /// with radius 3 gives the corners (0,3), (0,−3), (10,3) and (10,−3). For a pure Z move,
        /// atan2(0,0) is 0, so the corners are offset along Y.
        /// </summary>
        private void AddMeshPoints(double _Xstart, double _Ystart, double _Zstart, double _Xend, double _Yend, double _Zend, double _RadiusTool) {
            double _Angle = Math.Atan2(_Yend - _Ystart, _Xend - _Xstart);
            double _AdjustAngle = _Angle + Math.PI / 2d;
            double _AntiAngle = _Angle - Math.PI / 2d;

            double _Xstart1 = _Xstart + Math.Cos(_AdjustAngle) * _RadiusTool;
            double _Ystart1 = _Ystart + Math.Sin(_AdjustAngle) * _RadiusTool;
            double _Zstart1 = _Zstart;
            double _Xstart2 = _Xstart + Math.Cos(_AntiAngle) * _RadiusTool;
            double _Ystart2 = _Ystart + Math.Sin(_AntiAngle) * _RadiusTool;
            double _Zstart2 = _Zstart;

            double _Xend1 = _Xend + Math.Cos(_AdjustAngle) * _RadiusTool;
            double _Yend1 = _Yend + Math.Sin(_AdjustAngle) * _RadiusTool;
            double _Zend1 = _Zend;
            double _Xend2 = _Xend + Math.Cos(_AntiAngle) * _RadiusTool;
            double _Yend2 = _Yend + Math.Sin(_AntiAngle) * _RadiusTool;
            double _Zend2 = _Zend;

            // The names cross over: _Start1 holds the "2" corner and _Start2 the "1" corner. The
            // quad order End2, End1, Start2, Start1 thus walks the rectangle's perimeter.
            var _Start1 = new Point3D(_Xstart2, _Ystart2, _Zstart2);
            var _Start2 = new Point3D(_Xstart1, _Ystart1, _Zstart1);
            var _End1 = new Point3D(_Xend1, _Yend1, _Zend1);
            var _End2 = new Point3D(_Xend2, _Yend2, _Zend2);
            MyMesh.AddQuad(_End2, _End1, _Start2, _Start1);


            // Two triangles fill the wedges at a direction change, each joining a previous end
            // corner, the current start centre and the matching current start corner. Example: a
            // +X segment ending at (10,0) with end1 (10,3), followed by a +Y segment with start1
            // (7,0), gives the triangle (10,3), (10,0), (7,0).
            if (CloseMesh) {
                if (Old_Xend1 != double.MinValue) {
                    var _P = new List<Point3D>();
                    var _Last = new Point3D(_Xstart, _Ystart, _Zstart);
                    var _Last1 = new Point3D(Old_Xend1, Old_Yend1, Old_Zend1);
                    var _P1 = new Point3D(_Xstart1, _Ystart1, _Zstart1);
                    _P.Add(_Last1);
                    _P.Add(_Last);
                    _P.Add(_P1);

                    MyMesh.AddPolygon(_P);

                    _P.Clear();
                    _Last = new Point3D(Old_Xend2, Old_Yend2, Old_Zend2);
                    _Last1 = new Point3D(_Xstart, _Ystart, _Zstart);
                    _P1 = new Point3D(_Xstart2, _Ystart2, _Zstart2);
                    _P.Add(_Last);
                    _P.Add(_Last1);
                    _P.Add(_P1);

                    MyMesh.AddPolygon(_P);
                }
                // Stored only when CloseMesh is set, for use by the next segment's joint.
                Old_Xend1 = _Xend1;
                Old_Xend2 = _Xend2;
                Old_Yend1 = _Yend1;
                Old_Yend2 = _Yend2;
                Old_Zend1 = _Zend1;
                Old_Zend2 = _Zend2;
            }
        }
    }
}

/*
 * Draws the toolpath of a lathe program as a solid of revolution: each feed segment becomes a
 * truncated cone around the Z axis, with the X values at its ends as radii. DrawList walks
 * DrawCs.MyList, sends every G0, G1 and G2G3 element to the DrawCs dimension tracking and every
 * feed element to the real-time marker list, and collects the cones in one visual that Rotate
 * turns. A map from each cone to its program line lets ShowInformations highlight one cone, print
 * its sizes and move the G-code editor to that line; RemoveInformations restores the saved
 * material.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using UsWork;

namespace UsSimulation
{
    /// <summary>
    /// Modo "Lathe": il profilo dei movimenti di lavoro (X raggio, Z asse del tornio) ruotato attorno all'asse Z, un tronco di cono per segmento
    /// </summary>
    public class UsDrawLathe : IUsTypeDraw
    {
        private DrawCs MyDrawCs;
        private ModelVisual3D _MyVisual;
        private AxisAngleRotation3D _PivotZ;
        /// <summary>
        /// Maps each cone to its zero-based program line; cleared and rebuilt on every DrawList.
        /// </summary>
        private Dictionary<TruncatedConeVisual3D, int> _ConeLines = new Dictionary<TruncatedConeVisual3D, int>();
        private TruncatedConeVisual3D _Showed;
        /// <summary>
        /// Original material of the highlighted cone, put back by RemoveInformations.
        /// </summary>
        private Material _ShowedMaterial;

        public UsDrawLathe(DrawCs _MyDrawCs, double _DefaulToolDiameter)
        {
            MyDrawCs = _MyDrawCs;
            PreviewToolDiameter = _DefaulToolDiameter;
            MyDrawCs.MySimulation3D.MyIsoUs.ToolDiameterChanged += MyIsoUs_ToolDiameterChanged;
        }

        private void MyIsoUs_ToolDiameterChanged(object sender, GenArgs e)
        {
            // A zero value is ignored; otherwise the value is divided by 1000, so 6000 gives a
            // preview diameter of 6.
            if (e.Value == 0) return;
            PreviewToolDiameter = e.Value / 1000d;
        }

        #region IUsTypeDraw Members
        public double PreviewToolDiameter { get; set; }

        public void ShowLayerT(int _LayerT, bool _Vis)
        {
        }

        public void Close()
        {
            // Detaching stops the IsoUs event from calling into a closed drawer.
            MyDrawCs.MySimulation3D.MyIsoUs.ToolDiameterChanged -= MyIsoUs_ToolDiameterChanged;
        }

        public void DrawList()
        {
            Simulation3D S = MyDrawCs.MySimulation3D;
            // Dimensions and markers are reset so each redraw reflects only the current list.
            // _Showed is dropped because its cone is not in the rebuilt map.
            MyDrawCs.ResetDimension();
            S.MyRealTimeMarker.ClearList();
            _ConeLines.Clear();
            _Showed = null;
            _MyVisual = new ModelVisual3D();
            Material _Material = S.GetMaterial(S.MeshMaterial);
            for (int _C = 0; _C < MyDrawCs.MyList.Count; _C++)
            {
                object _Obj = MyDrawCs.MyList[_C];
                // Exact type checks: a subclass of these element types matches no branch. G0 moves
                // only update dimensions and draw nothing.
                if (_Obj.GetType() == typeof(UsG0))
                {
                    UsG0 _G0 = _Obj as UsG0;
                    MyDrawCs.SetDimensions(_G0.AxisX, _G0.AxisY, _G0.AxisZ, _G0.NLine, 0, _G0.MechOffs);
                }
                else if (_Obj.GetType() == typeof(UsG1))
                {
                    UsG1 _G1 = _Obj as UsG1;
                    MyDrawCs.SetDimensions(_G1.AxisX, _G1.AxisY, _G1.AxisZ, _G1.NLine, 1, _G1.MechOffs);
                    Point3D[] _P = { new Point3D(_G1.StartX, _G1.StartY, _G1.StartZ), new Point3D(_G1.AxisX, _G1.AxisY, _G1.AxisZ) };
                    S.MyRealTimeMarker.AddInList(new CsRealMarker(_G1.NLine, _P, 2));
                    AddCone(_P[0], _P[1], _G1.NLine, _Material);
                }
                else if (_Obj.GetType() == typeof(UsG2G3))
                {
                    UsG2G3 _G2G3 = _Obj as UsG2G3;
                    S.MyRealTimeMarker.AddInList(new CsRealMarker(_G2G3.NLine, _G2G3.Points, _G2G3.Points.Length));
                    // Arcs are drawn as chords between consecutive points: a 5-point arc gives 4
                    // cones, and its last point is not passed to SetDimensions.
                    for (int i = 0; i < _G2G3.Points.Length - 1; i++)
                    {
                        MyDrawCs.SetDimensions(_G2G3.Points[i].X, _G2G3.Points[i].Y, _G2G3.Points[i].Z, _G2G3.NLine, 2, _G2G3.MechOffs);
                        AddCone(_G2G3.Points[i], _G2G3.Points[i + 1], _G2G3.NLine, _Material);
                    }
                }
            }
            // The pivot is created only here, so Rotate does nothing before the first DrawList.
            _PivotZ = new AxisAngleRotation3D(new Vector3D(0, 0, 1), 0);
            _MyVisual.Transform = new RotateTransform3D(_PivotZ);
            S.MyViewport3D.Children.Add(_MyVisual);
            MyDrawCs.AddParts();
        }

        /// <summary>Informazioni del tronco di cono sotto il mouse: linea, diametri, lunghezza; la linea nell'editor</summary>
        public void ShowInformations(TruncatedConeVisual3D _Ts)
        {
            int _Line;
            // Returns when the cone is already shown or does not belong to this drawing.
            if (_Ts == _Showed || !_ConeLines.TryGetValue(_Ts, out _Line)) return;
            RemoveInformations();
            Simulation3D S = MyDrawCs.MySimulation3D;
            _Showed = _Ts;
            _ShowedMaterial = _Ts.Material;
            _Ts.Material = S.MarkerShowLineColor;
            // The line is shown one-based, and radii are doubled to diameters: a BaseRadius of
            // 12.5 prints D1: 25.
            S.MyHighLights.SetString("L [" + (_Line + 1).ToString() + "]\nD1: " + S.MyRound(_Ts.BaseRadius * 2, 3) +
                "\nD2: " + S.MyRound(_Ts.TopRadius * 2, 3) + "\nL: " + S.MyRound(_Ts.Height, 3));
            if (S.MyGcodeEditor != null) S.MyGcodeEditor.ShowGcodeLine(_Line + 1, "");
        }

        public void RemoveInformations()
        {
            if (_Showed == null) return;
            _Showed.Material = _ShowedMaterial;
            _Showed = null;
            MyDrawCs.MySimulation3D.MyHighLights.ShowHidden();
        }

        /// <summary>Il pezzo gira attorno all'asse del tornio</summary>
        public void Rotate(double _Angle)
        {
            if (_PivotZ != null) _PivotZ.Angle = _Angle;
        }
        #endregion

        /// <summary>Tronco di cono del segmento: raggi |X| all'inizio e alla fine, altezza lungo Z (segmenti piu corti di LatheResolution in Z non fanno volume)</summary>
        private void AddCone(Point3D _Start, Point3D _End, int _Line, Material _Material)
        {
            // Signed Z travel: Start.Z 10 and End.Z 4 give -6, which makes a cone based at Z 10
            // that points along -Z with Height 6.
            double _Height = _End.Z - _Start.Z;
            // Moves with almost no Z travel, such as a pure facing step in X, produce no cone.
            if (Math.Abs(_Height) < MyDrawCs.MySimulation3D.LatheResolution) return;
            TruncatedConeVisual3D _Cone = new TruncatedConeVisual3D
            {
                Origin = new Point3D(0, 0, _Start.Z),
                Normal = new Vector3D(0, 0, Math.Sign(_Height)),
                Height = Math.Abs(_Height),
                BaseRadius = Math.Abs(_Start.X),
                TopRadius = Math.Abs(_End.X),
                Material = _Material
            };
            _ConeLines.Add(_Cone, _Line);
            _MyVisual.Children.Add(_Cone);
        }
    }
}

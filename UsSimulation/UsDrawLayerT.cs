/*
 * Turns a list of parsed toolpath moves into 3D line visuals. Feed moves (G1 lines and G2/G3 arcs)
 * and rapid moves (G0) go into separate point collections, one per tool number, and a compensated
 * path goes into one shared collection. DrawList resets the shared drawing state, walks both move
 * lists and converts each move into point pairs, recording dimensions and real-time markers along
 * the way. It then sets up the layer checkboxes, adds the visuals to the viewport and, if rotation
 * is enabled, attaches one shared rotation transform. ShowLayerT and Rotate work on the visuals
 * from the last DrawList, and Close detaches the event handler added by the constructor.
 */
using HelixToolkit.Wpf;
using System;
using System.Windows.Media.Media3D;

namespace UsSimulation
{
    public class UsDrawLayerT : IUsTypeDraw
    {
        /// <summary>
        /// Size of every per-tool array; any tool number outside 0..15 is drawn on layer 0.
        /// </summary>
        public const int                 MAX_TN = 16;
        /// <summary>
        /// Shared drawing context; the Draw methods write its current position and dimensions as
        /// they walk the lists.
        /// </summary>
        private DrawCs                   MyDrawCs;
        /// <summary>
        /// Feed-move points indexed by tool number, rebuilt on each DrawList call.
        /// </summary>
        private Point3DCollection[]      MyPoint_Tn;
        private Point3DCollection[]      MyPoint_G0;
        /// <summary>
        /// Compensated-path points for all tools together, filled from MyListComp.
        /// </summary>
        private Point3DCollection        MyPoint_Offset = new Point3DCollection();
        private LinesVisual3D            Pres_Offset = null;
        /// <summary>
        /// Stays null until DrawList has run, so ShowLayerT and AddRotateParts depend on a prior
        /// DrawList call.
        /// </summary>
        private LinesVisual3D[]          Pres_Layer = null;
        private LinesVisual3D[]          Pres_G0 = null;
        /// <summary>
        /// Its Angle is what Rotate changes; it stays null until AddRotateParts runs, so Rotate has
        /// no effect before then.
        /// </summary>
        private AxisAngleRotation3D      _PivotB = null;
        private RotateTransform3D        rotate_PivotB = null;
      //------------------------------------------------------------------------------------------------------------
        public UsDrawLayerT(DrawCs _MyDrawCs, double _DefaulToolDiameter)
        {
            MyDrawCs = _MyDrawCs;
            PreviewToolDiameter = _DefaulToolDiameter;
            // The subscription stays until Close is called.
            MyDrawCs.MySimulation3D.MyIsoUs.ToolDiameterChanged += MyIsoUs_ToolDiameterChanged;
            GetEnvironement();

            // Sets the last known position back to the origin for a new drawing.
            MyDrawCs._LastZ = MyDrawCs._LastY = MyDrawCs._LastX = 0;
        }
      //------------------------------------------------------------------------------------------------------------
        private void MyIsoUs_ToolDiameterChanged(object sender, UsWork.GenArgs e)
        {
            // A zero value is ignored, so the previous preview diameter is kept.
            if (e.Value == 0) return;

            double _D = e.Value;
            // For example, an event value of 6000 becomes a preview diameter of 6.
            _D /= 1000;
            PreviewToolDiameter = _D;
        }
      //------------------------------------------------------------------------------------------------------------
        public double PreviewToolDiameter { get; set; }

        public void ShowLayerT(int _LayerT, bool _Vis)
        {
            // Hiding sets the thickness to 0 instead of removing the visual, so showing it again
            // only restores the configured thickness. The null checks are needed because only
            // tools that have points get visuals.
            if (_Vis == false)
            {
                if (Pres_Layer[_LayerT] != null) Pres_Layer[_LayerT].Thickness = 0;
                if (Pres_G0[_LayerT] != null) Pres_G0[_LayerT].Thickness = 0;
            }
            else
            {
                if (Pres_Layer[_LayerT] != null) Pres_Layer[_LayerT].Thickness = MyDrawCs.DrawG1G2G3Thickness;
                if (Pres_G0[_LayerT] != null) Pres_G0[_LayerT].Thickness = MyDrawCs.DrawG0Thickness;
            }
        }
      //------------------------------------------------------------------------------------------------------------
        //------------------------------------------------------------------------------------------------------------
        public void ShowInformations(TruncatedConeVisual3D _Ts)
        {
        }
        public void RemoveInformations()
        {
        }
        //------------------------------------------------------------------------------------------------------------
        public void Rotate(double _Angle)
        {
            // Because every rotated visual shares the single transform built in AddRotateParts,
            // one angle change turns them all together.
            if (_PivotB != null) _PivotB.Angle = _Angle;
        }
        //------------------------------------------------------------------------------------------------------------
        private void AddRotateParts()
        {
            // With an empty move list, no transform is built and _PivotB stays null.
            if (MyDrawCs.MyList.Count == 0) return;
            Transform3DGroup rotateTransformB = new Transform3DGroup();
            rotate_PivotB = new RotateTransform3D()
            {
                CenterX = MyDrawCs.MySimulation3D.MyRotateSimulation.RotateCenterX,
                CenterY = MyDrawCs.MySimulation3D.MyRotateSimulation.RotateCenterY,
                CenterZ = MyDrawCs.MySimulation3D.MyRotateSimulation.RotateCenterZ
            };
            /*Posto aqui esta o Z(que é o zero da maquina) a rotacao vai ser a mesma na visao XZ e YZ*/
            if (MyDrawCs.MySimulation3D.MyRotateSimulation.LinearAxisIndex == 0)
                _PivotB = new AxisAngleRotation3D() { Axis = new Vector3D(1, 0, 0), Angle = 0 };
            else
                _PivotB = new AxisAngleRotation3D() { Axis = new Vector3D(0, 1, 0), Angle = 0 };
            // One group holds one rotation, and the same group instance goes to every feed and
            // rapid visual and to the pipe.
            rotate_PivotB.Rotation = _PivotB;
            rotateTransformB.Children.Add(rotate_PivotB);
            for (int t = 0; t < Pres_Layer.Length; t++)
            {
                if (Pres_Layer[t] != null) Pres_Layer[t].Transform = rotateTransformB;
                if (Pres_G0[t] != null) Pres_G0[t].Transform = rotateTransformB;
            }
            // A PipeIndex of -1 means there is no pipe. Otherwise it is used as a position in the
            // viewport's children.
            if (MyDrawCs.MySimulation3D.MyRotateSimulation.PipeIndex != -1)
            {
                PipeVisual3D pipe = MyDrawCs.MySimulation3D.MyViewport3D.Children[MyDrawCs.MySimulation3D.MyRotateSimulation.PipeIndex] as PipeVisual3D;
                pipe.Transform = rotateTransformB;
            }
        }
        //------------------------------------------------------------------------------------------------------------
        public void Close()
        {
            MyDrawCs.MySimulation3D.MyIsoUs.ToolDiameterChanged -= MyIsoUs_ToolDiameterChanged;
        }
      //------------------------------------------------------------------------------------------------------------
        private int _GetToolNumber(int _Tool)
        {
            // For example, tool 16 or tool -1 both map to 0.
            if (_Tool < 0 || _Tool >= MAX_TN) return 0;
           return _Tool;
         }
      //------------------------------------------------------------------------------------------------------------
        public void DrawList()
        {
            // New arrays on each call, so points from an earlier drawing are not kept.
            MyPoint_Tn = new Point3DCollection[MAX_TN];
            MyPoint_G0 = new Point3DCollection[MAX_TN];
            for (int t = 0; t < MyPoint_Tn.Length; t++)
            {
                MyPoint_Tn[t] = new Point3DCollection();
                MyPoint_G0[t] = new Point3DCollection();
            }
            MyPoint_Offset = new Point3DCollection();
            // Dimensions, mesh and real-time markers are cleared before the walk, so they reflect
            // only this pass.
            MyDrawCs.ResetDimension();
            MyDrawCs.MySimulation3D.MyUsUtility.InitMesh();
            MyDrawCs.MySimulation3D.MyRealTimeMarker.ClearList();
         
           
            // work
            for (int c = 0; c < MyDrawCs.MyList.Count; c++)
            {
                Object _Object = MyDrawCs.MyList[c];
                Type _TypeObject = _Object.GetType();
                // The exact type comparison means a subclass of UsG1, UsG0 or UsG2G3 matches none
                // of the branches and is skipped.
                if (_TypeObject == typeof(UsG1))
                {
                    UsG1 _Line = _Object as UsG1;
                    DrawLineG1(_Line, MyPoint_Tn[_GetToolNumber(_Line.ToolTable)]);
                    // Edges get the move's position c in MyList, not its line number.
                    MyDrawCs.ShowLineEdge(_Line, c);
                }
                else if (_TypeObject == typeof(UsG0))
                {
                    UsG0 _Line = _Object as UsG0;
                    DrawLineG0(_Line, MyPoint_G0[_GetToolNumber(_Line.ToolTable)]);
                }
                else if (_TypeObject == typeof(UsG2G3))
                {
                    UsG2G3 _Arc = _Object as UsG2G3;
                    DrawArcG2G3(_Arc, MyPoint_Tn[_GetToolNumber(_Arc.ToolTable)]);
                    MyDrawCs.ShowArcEdge(_Arc, c);
                }
            }
            // offset
            if (MyDrawCs.MySimulation3D.MyIsoUs.MyMaster.GetLoadConfig.UseLimitToG41G42) MyDrawCs.ResetErrorsLimits();
            // Compensated moves all go to the one offset collection whatever their tool, and each
            // end point is passed to CheckIsError with its line number.
            for (int c = 0; c < MyDrawCs.MyListComp.Count; c++)
            {
                Object _Object = MyDrawCs.MyListComp[c];
                Type _TypeObject = _Object.GetType();
                if (_TypeObject == typeof(UsG1))
                {
                    UsG1 _Line = _Object as UsG1;
                    DrawLineG1(_Line, MyPoint_Offset);
                    MyDrawCs.CheckIsError(_Line.NLine, _Line.AxisX, _Line.AxisY, _Line.AxisZ);
                }
                else if (_TypeObject == typeof(UsG0))
                {
                    UsG0 _Line = _Object as UsG0;
                    DrawLineG0(_Line, MyPoint_Offset);
                    MyDrawCs.CheckIsError(_Line.NLine, _Line.AxisX, _Line.AxisY, _Line.AxisZ);
                }
                else if (_TypeObject == typeof(UsG2G3))
                {
                    UsG2G3 _Arc = _Object as UsG2G3;
                    DrawArcG2G3(_Arc, MyPoint_Offset);
                    MyDrawCs.CheckIsError(_Arc.NLine, _Arc.AxisX, _Arc.AxisY, _Arc.AxisZ);
                }
            }
            // The order matters: _ShowCkT reads the point counts, AddCollections creates the
            // visuals from them, and AddRotateParts assigns transforms to those visuals.
            _ShowCkT();
            AddCollections();
            MyDrawCs.AddParts();
            if (MyDrawCs.MySimulation3D.MyRotateSimulation.IsEnabled) AddRotateParts();
        }





      //------------------------------------------------------------------------------------------------------------
     

        private void _ShowCkT()
        {
            // Every layer parameter is set visible before the checkboxes are rebuilt.
            for (int i = 0; i < MyDrawCs.MySimulation3D.LayerParameters.Length; i++) MyDrawCs.MySimulation3D.LayerParameters[i].Visible = true;
            MyDrawCs.MySimulation3D.HideAllCk();
            for (int t = 0; t < MyPoint_Tn.Length; t++)
            {
                // Every checkbox is checked, but it is only made visible when its tool has feed or
                // rapid points.
                MyDrawCs.MySimulation3D.SetCkCheked(true, t);
                if (MyPoint_Tn[t].Count > 0)
                    MyDrawCs.MySimulation3D.SetCkVisibility(System.Windows.Visibility.Visible, t);
                if (MyPoint_G0[t].Count > 0)
                    MyDrawCs.MySimulation3D.SetCkVisibility(System.Windows.Visibility.Visible, t);
            }
            MyDrawCs.MySimulation3D.LayerShowFirstTime = false;
            MyDrawCs.MySimulation3D.CkVisibilityUpdate();
            MyDrawCs.MySimulation3D.CkIsCheckedUpdate();
        }
        //------------------------------------------------------------------------------------------------------------
        private void AddCollections()
        {
            // Slots stay null for tools without points, which is why later code checks each slot
            // for null.
            Pres_Layer = new LinesVisual3D[MAX_TN];
            Pres_G0 = new LinesVisual3D[MAX_TN];
            
            for (int t = 0; t < Pres_Layer.Length; t++)
            {
                if (MyPoint_Tn[t].Count > 0)
                {
                    Pres_Layer[t] = new LinesVisual3D();
                    // Feed visuals take their tool layer's color, while every rapid visual uses
                    // the one G0 color.
                    Pres_Layer[t].Color = MyDrawCs.MySimulation3D.LayerParameters[t].LayerColor;
                    Pres_Layer[t].Thickness = MyDrawCs.DrawG1G2G3Thickness;
                    Pres_Layer[t].Points = MyPoint_Tn[t];
                    Pres_Layer[t].IsRendering = false;
                    MyDrawCs.MySimulation3D.MyViewport3D.Children.Add(Pres_Layer[t]);
                }
                if (MyPoint_G0[t].Count > 0)
                {
                    Pres_G0[t] = new LinesVisual3D();
                    Pres_G0[t].Color = MyDrawCs.MySimulation3D.DrawG0Color;
                    Pres_G0[t].Thickness = MyDrawCs.DrawG0Thickness;
                    Pres_G0[t].Points = MyPoint_G0[t];
                    Pres_G0[t].IsRendering = false;
                    MyDrawCs.MySimulation3D.MyViewport3D.Children.Add(Pres_G0[t]);
                }
            }
            // An offset visual is created only when the compensated list produced points.
            if (MyPoint_Offset.Count > 0)
            {
                Pres_Offset = new LinesVisual3D();
                Pres_Offset.Color = MyDrawCs.MySimulation3D.DrawOffsetColor;
                Pres_Offset.Thickness = MyDrawCs.DrawOffsetThickness;
                Pres_Offset.Points = MyPoint_Offset;
                Pres_Offset.IsRendering = false;
                MyDrawCs.MySimulation3D.MyViewport3D.Children.Add(Pres_Offset);
            }
        }
        //------------------------------------------------------------------------------------------------------------
        private void DrawArcG2G3(UsG2G3 _G2G3, Point3DCollection _Points)
        {
            // Only non-rotated arcs update the current position and the dimensions. Rotated arcs
            // go straight to the marker and the points.
            if (_G2G3.IsRotate == false)
            {
                MyDrawCs.CurrentX = _G2G3.AxisX;
                MyDrawCs.CurrentY = _G2G3.AxisY;
                MyDrawCs.CurrentZ = _G2G3.AxisZ;

                // Every arc point except the last is passed to SetDimensions.
                for (int w = 0; w < _G2G3.Points.Length - 1; w++)
                    MyDrawCs.SetDimensions(_G2G3.Points[w].X, _G2G3.Points[w].Y, _G2G3.Points[w].Z, _G2G3.NLine, 2, _G2G3.MechOffs);

                // Set Rotated Segments
                _G2G3._RotateSegments();
            }
                // A real-time marker is added for every arc, rotated or not, using all of its
                // points.
                MyDrawCs.MySimulation3D.MyRealTimeMarker.AddInList(new CsRealMarker(_G2G3.NLine, _G2G3.Points, _G2G3.Points.Length));

            // Consecutive points become separate pairs because LinesVisual3D draws each pair of
            // points as one segment. For example, four points P0..P3 add (P0,P1), (P1,P2) and
            // (P2,P3), which is six points.
            for (int f = 0; f < _G2G3.Points.Length - 1; f++)
            {
                _Points.Add(new Point3D(_G2G3.Points[f].X, _G2G3.Points[f].Y, _G2G3.Points[f].Z));
                _Points.Add(new Point3D(_G2G3.Points[f + 1].X, _G2G3.Points[f + 1].Y, _G2G3.Points[f + 1].Z));
            }
        }
        //------------------------------------------------------------------------------------------------------------
        private void DrawLineG1(UsG1 _G1, Point3DCollection _Points)
        {
            // As with arcs, only non-rotated lines update the position and dimensions; here
            // SetDimensions gets the end point only.
            if (_G1.IsRotate == false)
            {
                MyDrawCs.CurrentX = _G1.AxisX;
                MyDrawCs.CurrentY = _G1.AxisY;
                MyDrawCs.CurrentZ = _G1.AxisZ;

                MyDrawCs.SetDimensions(MyDrawCs.CurrentX, MyDrawCs.CurrentY, MyDrawCs.CurrentZ, _G1.NLine, 2, _G1.MechOffs);

                // Set Rotated Segments
                MyDrawCs.MySimulation3D.MyRotateSimulation.CreateRotationSegments(_G1.RotatePoints, _G1);   
            }
            // Without a point list, the line is one segment from its start to its axis end, both
            // as a marker and as a drawn pair.
            if (_G1.Points == null)
            {
                Point3D[] _PointsLine = new Point3D[2];
                _PointsLine[0] = new Point3D(_G1.StartX, _G1.StartY, _G1.StartZ);
                _PointsLine[1] = new Point3D(_G1.AxisX, _G1.AxisY, _G1.AxisZ);
                MyDrawCs.MySimulation3D.MyRealTimeMarker.AddInList(new CsRealMarker(_G1.NLine, _PointsLine, 2));
                _Points.Add(_PointsLine[0]);
                _Points.Add(_PointsLine[1]);
            }
            else
            {
                // With a point list, the marker gets every point and the drawing uses consecutive
                // pairs, as with arcs.
                MyDrawCs.MySimulation3D.MyRealTimeMarker.AddInList(new CsRealMarker(_G1.NLine, _G1.Points, _G1.Points.Length));
                for (int c = 0; c < _G1.Points.Length - 1; c++)
                {
                    _Points.Add(new Point3D(_G1.Points[c].X, _G1.Points[c].Y, _G1.Points[c].Z));
                    _Points.Add(new Point3D(_G1.Points[c + 1].X, _G1.Points[c + 1].Y, _G1.Points[c + 1].Z));
                }
            }
        }
        //------------------------------------------------------------------------------------------------------------
        private void DrawLineG0(UsG0 _G0, Point3DCollection _Points)
        {
            // Same position, dimension and rotation handling as G1, but with 0 as the
            // SetDimensions code.
            if (_G0.IsRotate == false)
            {
                MyDrawCs.CurrentX = _G0.AxisX;
                MyDrawCs.CurrentY = _G0.AxisY;
                MyDrawCs.CurrentZ = _G0.AxisZ;

                MyDrawCs.SetDimensions(MyDrawCs.CurrentX, MyDrawCs.CurrentY, MyDrawCs.CurrentZ, _G0.NLine, 0, _G0.MechOffs);

                // Set Rotated Segments
                MyDrawCs.MySimulation3D.MyRotateSimulation.CreateRotationSegments(_G0.RotatePoints, _G0);
            }

            // With ShowG0 false, the position, dimensions and rotation segments are still updated,
            // but no points are added. The rapid collections then stay empty, so no rapid visuals
            // are made and rapids alone do not make a checkbox visible. G0 moves never add
            // real-time markers.
            if (MyDrawCs.ShowG0 == false) return;
            if (_G0.Points == null)
            {
                _Points.Add(new Point3D(_G0.StartX, _G0.StartY, _G0.StartZ));
                _Points.Add(new Point3D(_G0.AxisX, _G0.AxisY, _G0.AxisZ));
            }
            else
            {
                // A rapid with a point list is drawn as consecutive pairs, the same as a feed
                // move.
                for (int f = 0; f < _G0.Points.Length - 1; f++)
                {
                    _Points.Add(new Point3D(_G0.Points[f].X, _G0.Points[f].Y, _G0.Points[f].Z));
                    _Points.Add(new Point3D(_G0.Points[f + 1].X, _G0.Points[f + 1].Y, _G0.Points[f + 1].Z));
                }
            }
        }
      //------------------------------------------------------------------------------------------------------------
        private void GetEnvironement()
        {            
        }
      //------------------------------------------------------------------------------------------------------------
    }
}

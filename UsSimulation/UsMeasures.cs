/*
 * Measures the distance between two marker balls placed on the G-code toolpath drawn in the 3D
 * viewport, and highlights and sums the path between them. The first ball is placed or moved by
 * MovePoint, which snaps it to the picked G0, G1 or G2/G3 element, or by MovePointToObj. MouseDown
 * on that ball creates the second ball at the same centre. After that, every placement moves only
 * the second ball and rebuilds the straight reference line, the path marker and the measurement
 * text. Path work walks UsDraw.MyList in order and turns each line into a polyline clipped to the
 * balls through _GetGcodeData and _GetDataPoints, whose return codes tell callers to skip, stop or
 * finish. Ball radii follow the camera distance, and turning MesuaresActivated off removes both
 * balls and both lines.
 */
using HelixToolkit.Wpf.SharpDX;
using SharpDX;
using System;
using System.Collections.Generic;
using System.Windows;

namespace UsSimulation
{
    class UsMeasures
    {
        //Computed with a distance of 2000
        //For every zoom you have a differnt dimension
        //So the ball dimension is always the same
        const double BALL_REFZOOM = 2000.0;
        /// <summary>
        /// Radius percentages passed to _GetBallDimension: PERC_LOW for balls placed on toolpath
        /// elements and for the second ball created in MouseDown, PERC_HIGH for balls placed on
        /// object origins by MovePointToObj.
        /// </summary>
        const double PERC_LOW = 20;
        const double PERC_HIGH = 60;


        /// <summary>
        /// Straight line between the two ball centres, rebuilt by _AddLineRef; the
        /// LineGeometryModel3D is the item placed in the viewport and later found again by name for
        /// removal.
        /// </summary>
        LineBuilder _LineRef = null;
        LineGeometryModel3D _PresLineRef = null;

        /// <summary>
        /// Polyline that follows the toolpath between the two balls, rebuilt by _AddLinesMarker.
        /// </summary>
        LineBuilder _LinesMarker = null;
        LineGeometryModel3D _PresLinesMarker = null;

        /// <summary>
        /// The two measurement balls: _FirstPoint always exists before _SecondPoint, and only
        /// MouseDown creates _SecondPoint. Each keeps its toolpath line number (Nline) and point
        /// index (Index); an Nline of -1 means the ball is not on a toolpath line.
        /// </summary>
        MarkerBall _FirstPoint = null;
        MarkerBall _SecondPoint = null;

        /// <summary>
        /// Holds the length of the camera look direction set by _SetBallRadius, not a ball radius;
        /// _GetActualDimension scales it against BALL_REFZOOM.
        /// </summary>
        double _BallRadius = 0;

        bool _MesuaresActivated = false;

        /// <summary>
        /// _LastDim is the last value returned by _GetBallDimension, shared by both balls, and is
        /// used to ignore size changes of 0.01 or less.
        /// </summary>
        bool _ShiftPress = false;
        double _LastDim = 0;

        /// <summary>
        /// Owning simulation, which supplies the viewport, the drawn G-code list, the colours and
        /// the helper objects used throughout.
        /// </summary>
        Simulation3D MySimulation3D;
        public UsMeasures(Simulation3D _MySimulation3D)
        {
            MySimulation3D = _MySimulation3D;
        }

        /// <summary>
        /// While true, _TestElement snaps a ball to the nearest end of the picked element instead
        /// of the nearest point along it; setting the property also passes the value to LockUnLock.
        /// </summary>
        internal bool ShiftPress
        {
            get { return _ShiftPress; }
            set
            {
                _ShiftPress = value;
                MySimulation3D.MyInternalUtility.LockUnLock(value);
            }
        }

        /// <summary>
        /// Turning measures off removes both balls by name, the reference line and the path marker,
        /// clears the stored balls, calls ShowHidden on the highlights and resets ShiftPress;
        /// turning them on gives the viewport keyboard focus.
        /// </summary>
        internal bool MesuaresActivated
        {
            get { return _MesuaresActivated; }
            set
            {
                _MesuaresActivated = value;
                if (value == false)
                {
                    _RemoveName(UsObjectNames.NameFirst);
                    // Nulling the balls makes the next _MoveBallPoint create a new first ball
                    // instead of moving one already removed from the viewport.
                    _FirstPoint = null;
                    _RemoveName(UsObjectNames.NameSecond);
                    _SecondPoint = null;
                    _RemoveOldLine(UsObjectNames.NameLine);
                    _RemoveOldLine(UsObjectNames.NameLinesMarker);
                    MySimulation3D.MyHighLights.ShowHidden();
                    // Setting the property rather than the field also passes false to LockUnLock.
                    ShiftPress = false;
                }
                else
                {
                    MySimulation3D.MyViewport3D.Focus();
                }
            }
        }

        /// <summary>
        /// Returns true only when the first hit at the mouse position is valid, is a mesh, and its
        /// model Tag is a UsObjDefClass wrapping the SphereVisual3D named as the first ball. Only
        /// hits[0] is examined, so the test fails if another item comes first in the hit list.
        /// </summary>
        bool _IsClickOnBall(System.Windows.Point _MousePosition)
        {

            IList<HitTestResult> hits = MySimulation3D.MyViewport3D.FindHits(_MousePosition);
            if (hits.Count > 0)
            {
                if (!hits[0].IsValid)
                    return false;
                Type HitGeometry = hits[0].Geometry.GetType();

                if (HitGeometry == typeof(HelixToolkit.Wpf.SharpDX.MeshGeometry3D))
                {
                    MeshGeometryModel3D GModel = hits[0].ModelHit as MeshGeometryModel3D;
                    if (GModel.Tag == null)
                        return false;
                    UsObjDefClass MyTagData = null;
                    
                    // Exact type comparison, so a subclass of UsObjDefClass is treated as no tag.
                    if (GModel.Tag.GetType() == typeof(UsObjDefClass))
                        MyTagData = GModel.Tag as UsObjDefClass;
                    if (MyTagData == null)
                        return false;

                    if (MyTagData.ObjClass.GetType() == typeof(SphereVisual3D))
                    {
                        SphereVisual3D Sphere = MyTagData.ObjClass as SphereVisual3D;
                        if (Sphere.Name == UsObjectNames.NameFirst)
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Creates the second ball only when none exists yet and the click lands on the first ball.
        /// The new ball starts at the first ball's centre with Nline and Index -1, so the reference
        /// line has zero length, and _AddLinesMarker draws no path until the second ball is moved
        /// onto a toolpath line.
        /// </summary>
        internal void MouseDown(System.Windows.Point _MousePosition)
        {
            if ((_SecondPoint != null) ||
                 (_IsClickOnBall(_MousePosition) == false))
                return;

            // Refreshes the camera length before sizing the new ball, so its radius matches the
            // current zoom.
            _SetBallRadius();
            _SecondPoint = new MarkerBall();
            _SecondPoint.Percentage = PERC_LOW;
            double dim = _GetBallDimension(_SecondPoint.Percentage);

            _SecondPoint.Point = new SphereVisual3D();
            _SecondPoint.Point.Radius = dim;
            _SecondPoint.Point.Center = new SharpDX.Vector3((float)_FirstPoint.Point.Center.X,
                                                            (float)_FirstPoint.Point.Center.Y,
                                                            (float)_FirstPoint.Point.Center.Z);
            _SecondPoint.Point.Material = MySimulation3D.MyUsMaterialAndColors.BallMeasureMaterial;
            _SecondPoint.Point.Name = UsObjectNames.NameSecond;
            _SecondPoint.Nline = -1;
            _SecondPoint.Index = -1;
            MySimulation3D.MyViewport3D.Items.Add(_SecondPoint.Point.GetSphereVisual3D());
            _AddLines();

        }
        /// <summary>
        /// Rebuilds both overlays; each helper first removes its previous viewport item by name, so
        /// repeated calls do not stack lines.
        /// </summary>
        void _AddLines()
        {
            _AddLineRef();
            _AddLinesMarker();
        }
        void _AddLineRef()
        {
            _RemoveOldLine(UsObjectNames.NameLine);
            _LineRef = new LineBuilder();
            _LineRef.AddLine(_FirstPoint.Point.Center, _SecondPoint.Point.Center);
            _PresLineRef = new LineGeometryModel3D();

            
            LineGeometry3D Lines = _LineRef.ToLineGeometry3D(false);
            _PresLineRef.Geometry = Lines;
            _PresLineRef.Thickness = MySimulation3D.UsDraw.DrawG1G2G3Thickness;
            _PresLineRef.Color = MySimulation3D.MyUsMaterialAndColors.DrawMeasureLineColor;
            _PresLineRef.Name = UsObjectNames.NameLine;
            _PresLineRef.IsRendering = true;
            MySimulation3D.MyViewport3D.Items.Add(_PresLineRef);


        }

        /// <summary>
        /// Sums the lengths of consecutive segments; an array with fewer than two points gives 0.
        /// For (0,0,0), (3,4,0), (3,4,12) the result is 5 + 12 = 17.
        /// </summary>
        double _GetLen(Vector3[] _Vect)
        {
            double Len = 0.0f;
            for(int I = 0; I < _Vect.Length - 1; I++)
            {

                Len = Len + _LenSegment(_Vect[I], _Vect[I + 1]);
            }

            return Len;
        }

        /// <summary>
        /// Replaces _Data.Vect with the part of a line's Points polyline that lies between the
        /// balls, and sets both lengths to its length. The index pair selects the case, and the
        /// checks run in order, so a (-1, -1) pair always takes case 1. A pair that matches no
        /// case, such as (-2, 5), leaves _Data unchanged.
        /// </summary>
        void _GetDataPoints(ref GetGcodeData _Data, int _FirstPointIndex, int _SecondPointIndex)
        {
            int I, J, Idx, Swap;
            double Temp;
            //case 1
            if ((_FirstPointIndex == -1) && (_SecondPointIndex == -1))
            {
                // Case 1: both balls are on this line. The indices are ordered so the copy runs
                // forward: the ball at the lower index, then Points[low] up to Points[high - 1],
                // then the other ball. Indices 3 and 6 give 6 - 3 + 2 = 5 entries: ball, P3, P4,
                // P5, ball.
                _FirstPointIndex = _FirstPoint.Index;
                _SecondPointIndex = _SecondPoint.Index;
                Vector3 StartV = _FirstPoint.Point.Center;
                Vector3 EndV = _SecondPoint.Point.Center;
                if(_FirstPointIndex > _SecondPointIndex)
                {
                    Swap = _SecondPointIndex;
                    _SecondPointIndex = _FirstPointIndex;
                    _FirstPointIndex = Swap;
                    StartV = _SecondPoint.Point.Center;
                    EndV = _FirstPoint.Point.Center;
                }
                Temp = _SecondPointIndex - _FirstPointIndex;
                I = (int)Temp;
                I += 2;

                _Data.Vect = new Vector3[I];
                _Data.Vect[0] = StartV;
                Idx = 1;
                for (J = _FirstPointIndex; J < _SecondPointIndex; J++, Idx++)
                    _Data.Vect[Idx] = _Data.Points[J];
                _Data.Vect[I - 1] = EndV;
                _Data.LenWithG0 = _Data.LenWithOutG0 = _GetLen(_Data.Vect);

                return;

            }

            // case 2
            else if (_SecondPointIndex == -2)
            {
                // Case 2 runs from the start of the line to the first ball at index
                // _FirstPointIndex: Points[0] to Points[index - 1], then the ball. Index 4 gives 5
                // entries.
                I = (_FirstPointIndex + 1);
                _Data.Vect = new Vector3[I];
                for (int L = 0, K = 0; K < _FirstPointIndex; K++, L++)
                {
                    _Data.Vect[L] = _Data.Points[K];
                }
                _Data.Vect[I - 1] = _FirstPoint.Point.Center;
                _Data.LenWithG0 = _Data.LenWithOutG0 = _GetLen(_Data.Vect);
                return;
            }

            // case 3
            else if ((_FirstPointIndex == -3) && (_SecondPointIndex == -3))
            {
                // Case 3: the line lies wholly inside the span, so its whole point list is copied.
                I = _Data.Points.Length;
                _Data.Vect = new Vector3[I];
                for (int L = 0; L < _Data.Points.Length; L++)
                {
                    _Data.Vect[L] = _Data.Points[L];
                }
                _Data.LenWithG0 = _Data.LenWithOutG0 = _GetLen(_Data.Vect);
                return;
            }
            // case 4
            else if ((_FirstPointIndex >= 0) && (_SecondPointIndex >= 0))
            {
                // Case 4 is called with the first ball's index and Points.Length: the ball, then
                // Points[index] to the last point. Index 2 with 5 points gives 5 - 2 + 1 = 4
                // entries: ball, P2, P3, P4.
                I = _SecondPointIndex - _FirstPointIndex + 1;
                _Data.Vect = new Vector3[I];
                Idx = 1;
                _Data.Vect[0] = _FirstPoint.Point.Center;
                for (int K = _FirstPointIndex; K < _SecondPointIndex; K++, Idx++)
                {
                    _Data.Vect[Idx] = _Data.Points[K];
                }
                _Data.LenWithG0 = _Data.LenWithOutG0 = _GetLen(_Data.Vect);
                return;
            }
            //case 5
            else if (_FirstPointIndex == -1)
            {
                // Case 5 runs from the start of the line to the second ball at _SecondPointIndex.
                // Index 0 is handled apart because the general branch would keep only the ball and
                // give length 0. Index 3 gives Points[0], Points[1], Points[2], then the ball.
                if (_SecondPointIndex == 0)
                {
                    _Data.Vect = new Vector3[2];
                    _Data.Vect[0] = _Data.Points[0];
                    _Data.Vect[1] = _SecondPoint.Point.Center;
                }
                else
                {
                    I = _SecondPointIndex + 1;
                    _Data.Vect = new Vector3[I];
                    for (int K = 0; K < _SecondPointIndex; K++)
                        _Data.Vect[K] = _Data.Points[K];
                    _Data.Vect[I - 1] = _SecondPoint.Point.Center;
                }
                _Data.LenWithG0 = _Data.LenWithOutG0 = _GetLen(_Data.Vect);
                return;
            }
            //case 6
            else if (_SecondPointIndex == -1)
            {
                // Case 6 receives the second ball's index as its first argument: the second ball,
                // then Points[index] to the end, giving Points.Length - index + 1 entries.
                I = _Data.Points.Length - _FirstPointIndex + 1;
                _Data.Vect = new Vector3[I];
                _Data.Vect[0] = _SecondPoint.Point.Center;
                for (int K = 1, L = _FirstPointIndex; L < _Data.Points.Length; L++, K++)
                    _Data.Vect[K] = _Data.Points[L];
                _Data.LenWithG0 = _Data.LenWithOutG0 = _GetLen(_Data.Vect);
                return;

            }

        }

        /// <summary>
        /// Clips one G-code line to the span between the balls' line numbers and fills Vect,
        /// LenWithG0 and LenWithOutG0. It returns 0 for a line before the span (skip), -1 for a
        /// line after it or on any exception (stop), 2 for the line holding both balls (the span
        /// ends here), and 1 for a line holding one ball or lying wholly inside.
        /// </summary>
        int _GetGcodeData(ref GetGcodeData _Data)
        {
            try
            {
                int FirstNline, SecondNline;
                // Orders the two line numbers so the range tests work whichever ball comes first
                // in the program.
                if(_FirstPoint.Nline < _SecondPoint.Nline)
                {
                    FirstNline = _FirstPoint.Nline;
                    SecondNline = _SecondPoint.Nline;
                }
                else {
                    FirstNline = _SecondPoint.Nline;
                    SecondNline = _FirstPoint.Nline;
                }
                if (_Data.Nline < FirstNline)
                    return 0;
                if (_Data.Nline > SecondNline)
                    return -1;
                // The default length is the whole line's Len3D, and only branches that rebuild
                // Vect recompute it. A line wholly inside the span with no Points therefore keeps
                // Len3D.
                _Data.LenWithOutG0 = _Data.LenWithG0 = _Data.Len3D;
                // Both balls are on this line. The path is a straight segment between them when
                // the line has no Points or both balls share a point index; otherwise it is the
                // polyline between their indices from case 1.
                if ((_Data.Nline == _FirstPoint.Nline) && (_Data.Nline == _SecondPoint.Nline ))
                {
                    if (_Data.Points != null)
                    {
                        if (_FirstPoint.Index == _SecondPoint.Index)
                        {
                            _Data.Vect[0] = _FirstPoint.Point.Center;
                            _Data.Vect[1] = _SecondPoint.Point.Center;
                            _Data.LenWithOutG0 = _Data.LenWithG0 = _GetLen(_Data.Vect);

                        }
                        else
                            _GetDataPoints(ref _Data, -1, -1);
                    }
                    else
                    {
                        _Data.Vect[0] = _FirstPoint.Point.Center;
                        _Data.Vect[1] = _SecondPoint.Point.Center;
                        _Data.LenWithOutG0 = _Data.LenWithG0 = _GetLen(_Data.Vect);
                    }
                    return 2;
                }
                // Only the first ball is on this line. The path runs from the ball to the line's
                // end when the first ball comes earlier in the program, and from the line's start
                // to the ball when it comes later.
                if(_Data.Nline == _FirstPoint.Nline)
                {
                    _Data.Vect[0] = _FirstPoint.Point.Center;
                    if (_FirstPoint.Nline < _SecondPoint.Nline)
                    {
                        if (_Data.Points != null)
                            _GetDataPoints(ref _Data, _FirstPoint.Index, _Data.Points.Length);
                        else
                        {
                            _Data.Vect[1].X = (float)_Data.EndX;
                            _Data.Vect[1].Y = (float)_Data.EndY;
                            _Data.Vect[1].Z = (float)_Data.EndZ;
                            _Data.LenWithOutG0 = _Data.LenWithG0 = _GetLen(_Data.Vect);
                        }
                    }
                    else
                    {
                        if (_Data.Points != null)
                            _GetDataPoints(ref _Data, _FirstPoint.Index, -2);
                        else
                        {
                            _Data.Vect[1].X = (float)_Data.StartX;
                            _Data.Vect[1].Y = (float)_Data.StartY;
                            _Data.Vect[1].Z = (float)_Data.StartZ;
                            _Data.LenWithOutG0 = _Data.LenWithG0 = _GetLen(_Data.Vect);
                        }
                    }
                    return 1;
                }
                // Only the second ball is on this line, and the directions mirror the first-ball
                // branch: from the line's start when the second ball comes later, and to the
                // line's end when it comes earlier.
                if (_Data.Nline == _SecondPoint.Nline)
                {
                    _Data.Vect[0] = _SecondPoint.Point.Center;
                    if (_SecondPoint.Nline > _FirstPoint.Nline)
                    {
                        if (_Data.Points != null)
                            _GetDataPoints(ref _Data, -1, _SecondPoint.Index);
                        else
                        {
                            _Data.Vect[1].X = (float)_Data.StartX;
                            _Data.Vect[1].Y = (float)_Data.StartY;
                            _Data.Vect[1].Z = (float)_Data.StartZ;
                            _Data.LenWithOutG0 = _Data.LenWithG0 = _GetLen(_Data.Vect);
                        }
                    }
                    else
                    {
                        if (_Data.Points != null)
                            _GetDataPoints(ref _Data, _SecondPoint.Index, -1);
                        else
                        {
                            _Data.Vect[1].X = (float)_Data.EndX;
                            _Data.Vect[1].Y = (float)_Data.EndY;
                            _Data.Vect[1].Z = (float)_Data.EndZ;
                            _Data.LenWithOutG0 = _Data.LenWithG0 = _GetLen(_Data.Vect);
                        }
                    }
                    return 1;
                }
                // The line lies wholly inside the span: all its Points, or just its start and end.
                if (_Data.Points != null)
                    _GetDataPoints(ref _Data, -3, -3);
                else
                {
                    _Data.Vect[0].X = (float)_Data.StartX;
                    _Data.Vect[0].Y = (float)_Data.StartY;
                    _Data.Vect[0].Z = (float)_Data.StartZ;
                    _Data.Vect[1].X = (float)_Data.EndX;
                    _Data.Vect[1].Y = (float)_Data.EndY;
                    _Data.Vect[1].Z = (float)_Data.EndZ;
                }
                return 1;
            }
            catch 
            {
                return -1;
            }
        }

        /// <summary>
        /// Rebuilds the path marker by walking the drawn G0, G1 and G2/G3 lines in list order and
        /// adding each clipped polyline from _GetGcodeData as segments. When either ball is off the
        /// toolpath (Nline -1), only the old marker is removed and nothing is drawn.
        /// </summary>
        void _AddLinesMarker()
        {
            _RemoveOldLine(UsObjectNames.NameLinesMarker);
            if ((_FirstPoint.Nline == -1) || (_SecondPoint.Nline == -1))
                return;

            _LinesMarker = new LineBuilder();
            _PresLinesMarker = new LineGeometryModel3D();

            
            for (int i = 0; i < MySimulation3D.UsDraw.MyList.Count; i++)
            {
                Type Tipo = MySimulation3D.UsDraw.MyList[i].GetType();
                bool G0Check = Tipo == typeof(UsG0);
                bool G1Check = Tipo == typeof(UsG1);
                bool G2G3Check = Tipo == typeof(UsG2G3);

                
                if (G0Check || G1Check || G2G3Check ) 
                {
                    UsGcodeLine MyGcodeLines = MySimulation3D.UsDraw.MyList[i] as UsGcodeLine;
                    GetGcodeData Data = _GetData(MyGcodeLines);
                    int Check = _GetGcodeData(ref Data);
                    //case 1
                    if (Check == -1)
                    { 
                        // The list is walked in program order, so the first line past the span
                        // ends the walk.
                        break;
                    }
                    // A two-point polyline whose points coincide, such as a ball sitting exactly
                    // on a line's end, adds no segment.
                    if ((Data.Vect.Length == 2) && 
                        (Data.Vect[0].X == Data.Vect[1].X) &&
                        (Data.Vect[0].Y == Data.Vect[1].Y) && 
                        (Data.Vect[0].Z == Data.Vect[1].Z) )
                        continue;
                    for (int j = 0; j < Data.Vect.Length - 1; j++)
                        _LinesMarker.AddLine(Data.Vect[j], Data.Vect[j + 1]);

                    // Code 2 means both balls were on this line, so nothing further belongs to the
                    // path.
                    if (Check == 2)
                    {
                        break;
                    }
                    if (Check == 1)
                        continue;
                }
            }
            _PresLinesMarker.Thickness = MySimulation3D.MyRealTimeMarker.MarkerThickness;
            _PresLinesMarker.Color = MySimulation3D.MyRealTimeMarker.MarkerColor;
            LineGeometry3D Lines = _LinesMarker.ToLineGeometry3D(false);
            _PresLinesMarker.Geometry = Lines;
            _PresLinesMarker.Name = UsObjectNames.NameLinesMarker;
            _PresLinesMarker.IsRendering = true;
            MySimulation3D.MyViewport3D.Items.Add(_PresLinesMarker);
        }
        /// <summary>
        /// Builds the measurement text and passes it to SetString. It lists per-axis and
        /// straight-line distances between the ball centres rounded to three places, the path
        /// lengths, the program line range, and the counts of G0, G1, G2 and G3 lines in the span.
        /// It ends with the bounding box of the clipped path. Centres (0,0,0) and (3,4,12) give Dx
        /// 3, Dy 4, Dz 12, D 13.
        /// </summary>
        void _ShowMeasures()
        {
            double Dx = Math.Abs(_FirstPoint.Point.Center.X - _SecondPoint.Point.Center.X);
            double Dy = Math.Abs(_FirstPoint.Point.Center.Y - _SecondPoint.Point.Center.Y);
            double Dz = Math.Abs(_FirstPoint.Point.Center.Z - _SecondPoint.Point.Center.Z);
            double Dxyz = Math.Sqrt(Dx * Dx + Dy * Dy + Dz * Dz);
            string StrMeasure = "Dx: " + MySimulation3D.MyInternalUtility.MyRound(Dx,3);
            StrMeasure = StrMeasure + "\nDy: " + MySimulation3D.MyInternalUtility.MyRound(Dy, 3);
            StrMeasure = StrMeasure + "\nDz: " + MySimulation3D.MyInternalUtility.MyRound(Dz, 3);
            StrMeasure = StrMeasure + "\nD: " + MySimulation3D.MyInternalUtility.MyRound(Dxyz, 3);
            ShowDataCs ShowG_0_1_2_3;
            bool Check = _CalcDataPath(out ShowG_0_1_2_3);
            if (Check ) 
            {
                // Equal totals mean no G0 line added length, so one length is shown; otherwise the
                // totals with and without G0 moves are both listed. When _CalcDataPath fails, no
                // length line appears, but counts and bounds still come from the ShowDataCs it
                // created.
                if (ShowG_0_1_2_3.LenWithG0 == ShowG_0_1_2_3.LenWithoutG0)
                    StrMeasure = StrMeasure + "\nLen(G1G2G3): " + MySimulation3D.MyInternalUtility.MyRound(ShowG_0_1_2_3.LenWithG0, 3);
                else
                {
                    StrMeasure = StrMeasure + "\nLen(G0G1G2G3): " + MySimulation3D.MyInternalUtility.MyRound(ShowG_0_1_2_3.LenWithG0, 3);
                    StrMeasure = StrMeasure + "\nLen(G1G2G3): " + MySimulation3D.MyInternalUtility.MyRound(ShowG_0_1_2_3.LenWithoutG0, 3);
                }
            }
            // Line numbers are shifted by 1 for display, as in ShowGcodeLine(_Nline + 1), and the
            // smaller one is always shown as the start.
            int Start, End;
            if (_FirstPoint.Nline < _SecondPoint.Nline)
            {
                Start = _FirstPoint.Nline + 1;
                End = _SecondPoint.Nline + 1;
            }
            else
            {
                End = _FirstPoint.Nline + 1;
                Start = _SecondPoint.Nline + 1;
            }

            StrMeasure = StrMeasure + "\nLine Start: " + Start.ToString();
            StrMeasure = StrMeasure + "\nLine End: " + End.ToString();
            StrMeasure = StrMeasure + "\nG0: " + ShowG_0_1_2_3.G0Number.ToString();
            StrMeasure = StrMeasure + "\nG1: " + ShowG_0_1_2_3.G1Number.ToString();
            StrMeasure = StrMeasure + "\nG2: " + ShowG_0_1_2_3.G2Number.ToString();
            StrMeasure = StrMeasure + "\nG3: " + ShowG_0_1_2_3.G3Number.ToString();
            StrMeasure = StrMeasure + "\nMinX: " + MySimulation3D.MyInternalUtility.MyRound(ShowG_0_1_2_3.MinX, 3);
            StrMeasure = StrMeasure + "\nMinY: " + MySimulation3D.MyInternalUtility.MyRound(ShowG_0_1_2_3.MinY, 3);
            StrMeasure = StrMeasure + "\nMinZ: " + MySimulation3D.MyInternalUtility.MyRound(ShowG_0_1_2_3.MinZ, 3);
            StrMeasure = StrMeasure + "\nMaxX: " + MySimulation3D.MyInternalUtility.MyRound(ShowG_0_1_2_3.MaxX, 3);
            StrMeasure = StrMeasure + "\nMaxY: " + MySimulation3D.MyInternalUtility.MyRound(ShowG_0_1_2_3.MaxY, 3);
            StrMeasure = StrMeasure + "\nMaxZ: " + MySimulation3D.MyInternalUtility.MyRound(ShowG_0_1_2_3.MaxZ, 3);
            MySimulation3D.MyHighLights.SetString(StrMeasure, 35000);

        }

        /// <summary>
        /// Copies one G-code line's number, length, start, end (the Axis values) and Points into a
        /// GetGcodeData, the input for _GetGcodeData.
        /// </summary>
        GetGcodeData _GetData(UsGcodeLine _Gcode)
        {
            GetGcodeData Data = new GetGcodeData();
            Data.Nline = _Gcode.NLine;
            Data.Len3D = _Gcode.Len3D;
            Data.StartX = _Gcode.StartX;
            Data.StartY = _Gcode.StartY;
            Data.StartZ = _Gcode.StartZ;
            Data.EndX = _Gcode.AxisX;
            Data.EndY = _Gcode.AxisY;
            Data.EndZ = _Gcode.AxisZ;
            Data.Points = _Gcode.Points;

            return Data;
        }

        /// <summary>
        /// Widens the bounding box in _Show to include every point of the clipped polyline;
        /// whatever Min and Max values ShowDataCs starts with form the initial box.
        /// </summary>
        void _TestMinMax(ref ShowDataCs _Show, GetGcodeData _Data)
        {
            for(int i = 0; i < _Data.Vect.Length; i++)
            {
                if (_Data.Vect[i].X > _Show.MaxX)
                    _Show.MaxX = _Data.Vect[i].X;
                if (_Data.Vect[i].Y > _Show.MaxY)
                    _Show.MaxY = _Data.Vect[i].Y;
                if (_Data.Vect[i].Z > _Show.MaxZ)
                    _Show.MaxZ = _Data.Vect[i].Z;

                if (_Data.Vect[i].X < _Show.MinX)
                    _Show.MinX = _Data.Vect[i].X;
                if (_Data.Vect[i].Y < _Show.MinY)
                    _Show.MinY = _Data.Vect[i].Y;
                if (_Data.Vect[i].Z < _Show.MinZ)
                    _Show.MinZ = _Data.Vect[i].Z;
            }
        }
        /// <summary>
        /// Walks the drawn lines in program order. Each G0, G1, G2 and G3 line touching the span is
        /// counted, widens the bounding box and adds its length. Every line adds to LenWithG0, but
        /// G0 lines do not add to LenWithoutG0. Returns false when either ball is off the toolpath
        /// or an exception occurs, and true otherwise.
        /// </summary>
        bool _CalcDataPath(out ShowDataCs _Show)
        {
            _Show = new ShowDataCs();
            try
            {
                if ((_FirstPoint.Nline == -1) || (_SecondPoint.Nline == -1))
                    return false;
                
                for (int i = 0; i < MySimulation3D.UsDraw.MyList.Count; i++)
                {
                    Type Tipo = MySimulation3D.UsDraw.MyList[i].GetType();
                    // G1
                    if (Tipo == typeof(UsG1))
                    {
                        UsG1 Mydata = MySimulation3D.UsDraw.MyList[i] as UsG1;
                        GetGcodeData Data = _GetData(Mydata);
                        int Check = _GetGcodeData(ref Data);
                        // _GetGcodeData returns 0 for lines before the span and -1 for the first
                        // line after it.
                        if (Check == -1)
                        { 
                            break;
                        }
                        if (Check == 0)
                            continue;
                        
                        _Show.G1Number++;
                        _TestMinMax(ref _Show, Data);

                        // Code 2 only comes when both balls share this line, so no earlier line
                        // added to the totals, and assigning gives the same result as adding.
                        if (Check == 2)
                        {
                            _Show.LenWithG0 = Data.LenWithG0;
                            _Show.LenWithoutG0 = Data.LenWithOutG0;
                            break;
                        }
                        _Show.LenWithG0 += Data.LenWithG0;
                        _Show.LenWithoutG0 += Data.LenWithOutG0;

                        if (Check == 1)
                            continue;

                    }
                    // G0
                    if (Tipo == typeof(UsG0))
                    {
                        UsG0 Mydata = MySimulation3D.UsDraw.MyList[i] as UsG0;
                        GetGcodeData Data = _GetData(Mydata);
                        int Check = _GetGcodeData(ref Data);
                        if (Check == -1)
                        {
                            break;
                        }
                        if (Check == 0)                        
                            continue;
                        
                        _Show.G0Number++;
                        _TestMinMax(ref _Show, Data);

                        if (Check == 2)
                        {
                            // G0 length goes to LenWithG0 only; reading LenWithOutG0 is equivalent
                            // because _GetGcodeData sets both lengths equal.
                            _Show.LenWithG0 = Data.LenWithOutG0;
                            break;
                        }
                        _Show.LenWithG0 += Data.LenWithOutG0;
                        
                        if (Check == 1)
                            continue;
                    }
                    // G2 or G3
                    if (Tipo == typeof(UsG2G3))
                    {
                        UsG2G3 Mydata = MySimulation3D.UsDraw.MyList[i] as UsG2G3;
                        GetGcodeData Data = _GetData(Mydata);
                        int Check = _GetGcodeData(ref Data);
                        if (Check == -1)
                        {
                            break;
                        }
                        if (Check == 0)
                            continue;
                        _TestMinMax(ref _Show, Data);
                        // Sense 2 counts as G2, and any other value counts as G3.
                        if (Mydata.Sense == 2)
                            _Show.G2Number++;
                        else
                            _Show.G3Number++;
                        if (Check == 2)
                        {
                            _Show.LenWithG0 = Data.LenWithG0;
                            _Show.LenWithoutG0 = Data.LenWithOutG0;
                            break;
                        }
                        _Show.LenWithG0 += Data.LenWithG0;
                        _Show.LenWithoutG0 += Data.LenWithOutG0;
                        
                        if (Check == 1)
                            continue;
                    }
                
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Removes the first LineGeometryModel3D in the viewport items with the given name. The
        /// break stops after one removal, so the loop never continues over shifted indexes.
        /// </summary>
        void _RemoveOldLine(string _Name)
        {
            for (int i = 0; i < MySimulation3D.MyViewport3D.Items.Count; i++)
            {
                Type Tipo = MySimulation3D.MyViewport3D.Items[i].GetType();
                if (Tipo == typeof(LineGeometryModel3D))
                {
                    LineGeometryModel3D LineG = MySimulation3D.MyViewport3D.Items[i] as LineGeometryModel3D;
                    if (LineG.Name == _Name)
                    {
                        MySimulation3D.MyViewport3D.Items.RemoveAt(i);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Removes the first viewport item whose Tag is a UsObjDefClass wrapping a SphereVisual3D
        /// with the given name; items without such a Tag are skipped.
        /// </summary>
        void _RemoveName(string _Name)
        {
            for (int i = 0; i < MySimulation3D.MyViewport3D.Items.Count; i++)
            {
                if (MySimulation3D.MyViewport3D.Items[i].Tag == null)
                    continue;

                Type Tipo = MySimulation3D.MyViewport3D.Items[i].Tag.GetType();
                UsObjDefClass MyTagData = null;
                if(Tipo == typeof(UsObjDefClass))
                    MyTagData = MySimulation3D.MyViewport3D.Items[i].Tag as UsObjDefClass;
                if (MyTagData == null)
                    continue;
                if (MyTagData.ObjClass.GetType() == typeof(SphereVisual3D))
                {
                    SphereVisual3D Sphere = MyTagData.ObjClass as SphereVisual3D;
                    if (Sphere.Name == _Name)
                    {
                        MySimulation3D.MyViewport3D.Items.RemoveAt(i);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Stores the length of the camera LookDirection in _BallRadius; the sizing methods treat
        /// it as the zoom distance, with BALL_REFZOOM as the reference.
        /// </summary>
        void _SetBallRadius()
        {
            double x = MySimulation3D.MyViewport3D.Camera.LookDirection.X;
                   x *= x;
            double y = MySimulation3D.MyViewport3D.Camera.LookDirection.Y;
                   y *= y;
            double z = MySimulation3D.MyViewport3D.Camera.LookDirection.Z;
                   z *= z;
            _BallRadius = Math.Sqrt(x + y + z);
        }


        /// <summary>
        /// Scales the stored camera length to a radius (length * 100 / reference, at least 0.5),
        /// then takes _RefPerc percent of it. A length of 4000 gives 200, so PERC_LOW (20) gives 40
        /// and PERC_HIGH (60) gives 120. A length of 5 gives 0.25, which is raised to 0.5, so
        /// PERC_LOW gives 0.1.
        /// </summary>
        double _GetActualDimension(double _RefZoom, double _RefPerc)
        {
            double Radius = (_BallRadius * 100.0) / _RefZoom;
            const double MIN = 0.5;
            if (Radius < MIN)
                Radius = MIN;
            return ((_RefPerc * Radius) / 100.0);

        }

        /// <summary>
        /// Keeps the previous value when the new dimension differs from it by 0.01 or less, so tiny
        /// camera changes do not resize the balls. Because _LastDim is shared, sizing the first
        /// ball and then the second compares each one against the other's last result.
        /// </summary>
        double _GetBallDimension(double _BallRefPerc)
        {
            double Dim = _GetActualDimension(BALL_REFZOOM, _BallRefPerc);

            if (Math.Abs(Dim - _LastDim) <= 0.01)
                Dim = _LastDim;
            else
                _LastDim = Dim;
            return Dim;
        }

        /// <summary>
        /// Resizes the existing balls for the current camera, each by its own percentage; it does
        /// nothing before the first ball exists.
        /// </summary>
        internal void SetZoomDimensions()
        {
            if (_FirstPoint == null)
                return;
            _SetBallRadius();
            double dim = _GetBallDimension(_FirstPoint.Percentage);
            _FirstPoint.Point.Radius = dim;
            if (_SecondPoint != null)
            {
                dim = _GetBallDimension(_SecondPoint.Percentage);
             _SecondPoint.Point.Radius = dim;
             }
        }

        /// <summary>
        /// Places or moves a ball at an object's origin with PERC_HIGH, Nline -1 and index 0, so
        /// the path marker and path totals are skipped for that ball. Objects that are themselves
        /// measurement balls are refused, and objects without origins are ignored.
        /// </summary>
        internal void MovePointToObj(UsObjDefClass Obj)
        {
            // Verify cat I can not put the ball on a "Ball".
            if (Obj.ObjClass.GetType() == typeof(SphereVisual3D))
            {
                SphereVisual3D MySphere = Obj.ObjClass as SphereVisual3D;
                if ((MySphere.Name == UsObjectNames.NameFirst) ||
                    (MySphere.Name == UsObjectNames.NameSecond))
                    return;
            }
            if (Obj.HasOrigins)
                _MoveBallPoint(Obj.Origins.X, Obj.Origins.Y, Obj.Origins.Z, PERC_HIGH, -1, 0);
        }

        /// <summary>
        /// Maps a picked 3D position to a toolpath element through GetElement, stores its index (or
        /// -1) in ElementSelected and snaps a ball to it. Nothing is placed when CheckShowedElement
        /// returns true or no element is found.
        /// </summary>
        internal void MovePoint(SharpDX.Vector3 Pd)
        {
            if(MySimulation3D.MyMarker.CheckShowedElement())
                return;

            MySimulation3D.ElementSelected = MySimulation3D.MyGetElement.GetElement(Pd.X, Pd.Y, Pd.Z);
            if (MySimulation3D.ElementSelected == -1)
                return;
            
            _TestElement(MySimulation3D.ElementSelected, Pd);
        }


        /// <summary>
        /// Adds the sphere visuals of the existing balls back to the viewport items, but only while
        /// measures are active; the reference line and path marker are not re-added here.
        /// </summary>
        internal void RedrawBall()
        {
            if (MesuaresActivated == false)
                return;
            if (_FirstPoint != null)
                MySimulation3D.MyViewport3D.Items.Add(_FirstPoint.Point.GetSphereVisual3D());
            if (_SecondPoint != null)
                MySimulation3D.MyViewport3D.Items.Add(_SecondPoint.Point.GetSphereVisual3D());
        }

        /// <summary>
        /// Places a ball at (_X, _Y, _Z) with line _Nline and point index _Idx. With no first ball
        /// it creates one; with only a first ball it moves that ball. Once the second ball exists,
        /// only the second moves, and the reference line, path marker and text are rebuilt. The
        /// percentage is applied to the ball about to be sized, and a non-negative line is shown in
        /// the G-code editor.
        /// </summary>
        void _MoveBallPoint(double _X, double _Y, double _Z, double _Perc, int _Nline, int _Idx)
        {
            if(_SecondPoint != null)
                _SecondPoint.Percentage = _Perc;
            else
            {
                if(_FirstPoint != null)
                    _FirstPoint.Percentage = _Perc;
            }
            _SetBallRadius();
            
            if (_Nline >= 0)
                MySimulation3D.MyGcodeEditor.ShowGcodeLine(_Nline + 1, "");
            
            if (_FirstPoint == null)
            {
                double Dim;
                _FirstPoint = new MarkerBall();
                _FirstPoint.Percentage = _Perc;
                Dim = _GetBallDimension(_FirstPoint.Percentage);
                _FirstPoint.Point = new SphereVisual3D();
                _FirstPoint.Point.Radius = Dim;
                _FirstPoint.Point.Center = new SharpDX.Vector3((float)_X, (float)_Y, (float)_Z);
                _FirstPoint.Point.Material = MySimulation3D.MyUsMaterialAndColors.BallMeasureMaterial;
                _FirstPoint.Nline = _Nline;
                _FirstPoint.Index = _Idx;
                _FirstPoint.Point.Name = UsObjectNames.NameFirst;
                MySimulation3D.MyViewport3D.Items.Add(_FirstPoint.Point.GetSphereVisual3D());

            }
            else if (_SecondPoint == null)
            {
                // Only the first ball exists, so it just moves, and no lines or text are drawn.
                double Dim = _GetBallDimension(_FirstPoint.Percentage);
                _FirstPoint.Point.Radius = Dim;
                _FirstPoint.Index = _Idx;
                _FirstPoint.Point.Center = new SharpDX.Vector3((float)_X, (float)_Y, (float)_Z);
                _FirstPoint.Nline = _Nline;
            }
            else
            {
                double Dim = _GetBallDimension(_SecondPoint.Percentage);
                _SecondPoint.Point.Radius = Dim;
                _SecondPoint.Point.Center = new SharpDX.Vector3((float)_X, (float)_Y, (float)_Z);
                _SecondPoint.Nline = _Nline;
                _SecondPoint.Index = _Idx;
                _AddLines();
                _ShowMeasures();
            }

        }
        /// <summary>
        /// Returns whichever end of the segment is closer to the picked point and sets _StartEnd to
        /// 0 for the start or 1 for the end; on a tie the end wins.
        /// </summary>
        Vector3 _GetNear(Vector3 _Mouse, double _Sx, double _Sy, double _Sz, double _Ex, double _Ey, double _Ez, out int _StartEnd)
        {
            double Ds = _LenSegment(_Sx, _Sy, _Sz, _Mouse.X, _Mouse.Y, _Mouse.Z);
            double De = _LenSegment(_Ex, _Ey, _Ez, _Mouse.X, _Mouse.Y, _Mouse.Z);
            Vector3 Result = new Vector3();
            if (Ds < De)
            {
                Result.X = (float)_Sx;
                Result.Y = (float)_Sy;
                Result.Z = (float)_Sz;
                _StartEnd = 0;
            }
            else 
            {
                Result.X = (float)_Ex;
                Result.Y = (float)_Ey;
                Result.Z = (float)_Ez;
                _StartEnd = 1;
            }
            return Result;
        }
        void _TestElement(int Element, Vector3 Pd)
        {
            Type Tipo = MySimulation3D.UsDraw.MyList[Element].GetType();

            int Nline = 0, Idx = 0;
            if ((Tipo == typeof(UsG0)) || (Tipo == typeof(UsG1)))
            {
                UsGcodeLine ObjDef = MySimulation3D.UsDraw.MyList[Element] as UsGcodeLine;
                Nline = ObjDef.NLine;
                if (ShiftPress)
                    Pd = _GetNear(Pd, ObjDef.StartX, ObjDef.StartY, ObjDef.StartZ, ObjDef.AxisX, ObjDef.AxisY, ObjDef.AxisZ, out Idx);
                else
                    Pd = _GetRealPointsG0G1(Pd, ObjDef.StartX, ObjDef.StartY, ObjDef.StartZ, ObjDef.AxisX, ObjDef.AxisY, ObjDef.AxisZ);

                Idx = -1;
            }

            if (Tipo == typeof(UsG2G3))
            {
                UsG2G3 ObjDef = MySimulation3D.UsDraw.MyList[Element] as UsG2G3;
                Nline = ObjDef.NLine;
                if(ShiftPress)
                {
                    Pd = _GetNear(Pd, ObjDef.StartX, ObjDef.StartY, ObjDef.StartZ, ObjDef.AxisX, ObjDef.AxisY, ObjDef.AxisZ, out Idx);
                    if (Idx == 1)
                        Idx = ObjDef.Points.Length;
                }
                else
                    Pd = _GetRealPointsG2G3(Pd, ObjDef, out Idx);
            }

            _MoveBallPoint(Pd.X, Pd.Y, Pd.Z, PERC_LOW, Nline, Idx);

        }
        /// <summary>
        /// Euclidean distance between two points; the Vector3 overload forwards here. From (0,0,0)
        /// to (3,4,12) the result is 13.
        /// </summary>
        double _LenSegment(double _Sx, double _Sy, double _Sz, double _Ex, double _Ey, double _Ez)
        {
            double Dx = Math.Abs(_Sx - _Ex);
            double Dy = Math.Abs(_Sy - _Ey);
            double Dz = Math.Abs(_Sz - _Ez);
            return Math.Sqrt(Dx * Dx + Dy * Dy + Dz * Dz);
        }

        double _LenSegment(Vector3 _Start, Vector3 _End)
        {
            return _LenSegment(_Start.X, _Start.Y, _Start.Z, _End.X, _End.Y, _End.Z);
        }

        /// <summary>
        /// Finds the arc point nearest to the pick, then refines the position along the segment
        /// between that point and a neighbour. The neighbour is the previous point, or Points[1]
        /// when the nearest is the first point, or the arc's start when there is only one point.
        /// _IndexG2G3 returns the nearest point's index, which _GetDataPoints uses to split the
        /// arc.
        /// </summary>
        Vector3 _GetRealPointsG2G3(Vector3 _Vect, UsG2G3 _G2G3, out int _IndexG2G3)
        {
            Vector3 Result = new Vector3();
            Result.X = _Vect.X;
            Result.Y = _Vect.Y;
            Result.Z = _Vect.Z;
            double DMin = double.MaxValue;
            
            double Sx = _G2G3.StartX;
            double Sy = _G2G3.StartY;
            double Sz = _G2G3.StartZ;

            int ArrayIdx = 0;
            for (int I = 0; I < _G2G3.Points.Length; I++)
            {
                double Dx = _LenSegment(_G2G3.Points[I], _Vect);
                if (Dx < DMin)
                {
                    ArrayIdx = I;
                    DMin = Dx;
                    Result.X = _G2G3.Points[I].X;
                    Result.Y = _G2G3.Points[I].Y;
                    Result.Z = _G2G3.Points[I].Z;
                    if (I > 0)
                    {
                        Sx = _G2G3.Points[I-1].X;
                        Sy = _G2G3.Points[I-1].Y;
                        Sz = _G2G3.Points[I-1].Z;
                    }
                }
            }
            if ((ArrayIdx == 0) && (_G2G3.Points.Length > 1)) {
                Sx = _G2G3.Points[1].X;
                Sy = _G2G3.Points[1].Y;
                Sz = _G2G3.Points[1].Z;
            }
            
            Result = _GetRealPointsG0G1(_Vect, Sx, Sy, Sz, Result.X, Result.Y, Result.Z);
            _IndexG2G3 = ArrayIdx;
            return Result;
        }

        /// <summary>
        /// Approximates the point on the segment nearest to _Vect by sampling from the start toward
        /// the end. The step is length / 100, at least 0.1, with at most 100 samples, stopping once
        /// the walked path passes the length. A 50-long segment is sampled every 0.5 from 0 to
        /// 49.5, so the end itself is never sampled; a 5-long segment uses a step of 0.1 and about
        /// 51 samples.
        /// </summary>
        Vector3 _GetRealPointsG0G1(Vector3 _Vect,
                                    double _Sx, double _Sy, double _Sz,
                                    double _Ex, double _Ey, double _Ez)
        {
            double Dx = Math.Abs(_Ex - _Sx);
            double Dy = Math.Abs(_Ey - _Sy);
            double Dz = Math.Abs(_Ez - _Sz);
            double LenSeg = _LenSegment(_Sx, _Sy, _Sz, _Ex, _Ey, _Ez);
            double PartX = Dx / LenSeg;
            double PartY = Dy / LenSeg;
            double PartZ = Dz / LenSeg; 
            bool LineX = false;
            // The Part values come from absolute differences, so these flags make a coordinate
            // that decreases from start to end step by subtraction.
            if(_Sx > _Ex)
                LineX = true;
            bool LineY = false;
            if (_Sy > _Ey)
                LineY = true;
            bool LineZ = false;
            if (_Sz > _Ez)
                LineZ = true;
            const int STEPS = 100;
            double Step = LenSeg / STEPS;
            if(Step < 0.1)
                Step = 0.1;
            double Path = 0.0;
            double ActX, ActY, ActZ;
            Vector3 Result = new Vector3();

            Result.X = _Vect.X;
            Result.Y = _Vect.Y;
            Result.Z = _Vect.Z;

            double DMin = double.MaxValue;
            for(int I = 0; I < STEPS; I++)
            {
                if(!LineX)
                    ActX = _Sx + Path * PartX;
                else
                    ActX = _Sx - Path * PartX;

                if(!LineY)
                    ActY = _Sy + Path * PartY;
                else
                    ActY = _Sy - Path * PartY;

                if(!LineZ)
                    ActZ = _Sz + Path * PartZ;
                else
                    ActZ = _Sz - Path * PartZ;


                double TDiff = _LenSegment(ActX, ActY, ActZ, _Vect.X, _Vect.Y, _Vect.Z);
                if (TDiff < DMin)
                {
                    DMin = TDiff;
                    Result.X = (float)ActX;
                    Result.Y = (float)ActY;
                    Result.Z = (float)ActZ;
                }
                Path += Step;
                if(Path > LenSeg)
                {
                    break;
                }
            }
            return Result;
        }

    }
}

/*
 * Turns one arc move into a polyline. The constructor reads and scales the end point, A and B the
 * same way as the straight moves. It then takes the arc centre, radius and sense from the record
 * and has CreateSegments build the chord points in m_Points. The chosen plane sets which two axes
 * carry the arc and which axis moves linearly, which gives a helix when that axis changes. The
 * arc's summed chord length goes into MyDraw.TotalLength, and its point count goes into the
 * caller's TotalSegments. _RotateSegments can later wrap those points once around a rotary axis.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace UsSimulation
{
    public class UsG2G3
    {
        private Simulation3D MySimulation3D;

        private DrawCs MyDraw;
        private Point3D[] m_Points;

        public double[] MechOffs { get; set; }

        public bool IsRotate { get; set; }

        private double _EndX;
        private double _EndY;
        private double _EndZ;

        private double _LastX;
        private double _LastY;
        private double _LastZ;

        private int Index;

        private int _Plane;

        internal int ToolTable;

        public UsG2G3(
            Simulation3D.PointsG2G3 _Points,
            int _ArcResolution,
            ref int TotalSegments,
            Simulation3D _MySimulation3D,
            double[] _MechOffs,
            int _ToolTable
            )
        {
            ToolTable = _ToolTable;
            MechOffs = new double[3];
            _MechOffs.CopyTo(MechOffs, 0);
            IsRotate = false;
            MySimulation3D = _MySimulation3D;

            MyDraw = _Points.MyDraw;

            WorkPlaneX = MyDraw.GetAxisX;
            WorkPlaneY = MyDraw.GetAxisY;

            AxisX = _Points.AxisPoints[WorkPlaneX];
            AxisY = _Points.AxisPoints[WorkPlaneY];

            if (_Points.AxisPoints.Length > 2)
                AxisZ = _Points.AxisPoints[MyDraw.GetAxisZ];
            else
                AxisZ = 0.0;

            // The plane is found before scaling because _GetPlane reads only MyDraw's work-plane
            // indexes, not the coordinates.
            _Plane = _GetPlane();

            AxisX /= MyDraw.ResQuote;
            AxisY /= MyDraw.ResQuote;
            AxisZ /= MyDraw.ResQuote;
            AxisA = 0.0;
            AxisB = 0.0;

            SaveAxisX = AxisX;
            SaveAxisY = AxisY;
            SaveAxisZ = AxisZ;

            if (_Points.AxisPoints.Length > 3)
            {
                if (MyDraw.RtcPAxisA != -1)
                {
                    AxisA = _Points.AxisPoints[MyDraw.RtcPAxisA];
                    AxisA /= MyDraw.ResQuote;
                }
                if (_Points.AxisPoints.Length > 4)
                {
                    if (MyDraw.RtcPAxisA == 4)
                    {
                        AxisB = _Points.AxisPoints[3];
                        AxisB /= MyDraw.ResQuote;
                    }
                    else
                    {
                        AxisB = _Points.AxisPoints[4];
                        AxisB /= MyDraw.ResQuote;
                    }
                }
            }

            NLine = _Points.Line;
            Vel = _Points.Vel;

            StartX = _Points.StartX;
            StartY = _Points.StartY;
            StartZ = _Points.StartZ;

            Sense = _Points.Sense;
            Radius = _Points.Radius;
            CenterX = _Points.CenterX;
            CenterY = _Points.CenterY;
            // CreateSegments must run after Start, Centre, Radius, Sense and the scaled end are
            // set, because it reads all of them.
            CreateSegments(_ArcResolution);
            MyDraw.TotalLength += Len3D;
            // TotalSegments grows by the number of generated points, which is at least two.
            TotalSegments += m_Points.Length;
        }

        /// <summary>
        /// Returns the index of the axis normal to the work plane: XY gives 2, YZ gives 0, XZ gives
        /// 1. Any other pair also gives 2, so unknown planes are drawn as XY arcs.
        /// </summary>
        private int _GetPlane()
        {
            if (MyDraw.WorkPlaneX == 0 && MyDraw.WorkPlaneY == 1)
                return (2);
            if (MyDraw.WorkPlaneX == 1 && MyDraw.WorkPlaneY == 2)
                return (0);
            if (MyDraw.WorkPlaneX == 0 && MyDraw.WorkPlaneY == 2)
                return (1);
            return (2);
        }

        /// <summary>
        /// _ArcResolution is a step in whole degrees. Zero throws DivideByZeroException at the
        /// Passi division.
        /// </summary>
        private void CreateSegments(int _ArcResolution)
        {
            double _PCenterX = 0.0;
            double _PCenterY = 0.0;
            double _Axis3 = 0.0;

            double _Plane1 = 0.0;
            double _Plane2 = 0.0;
            int a = MyDraw.GetAxisZ;
            double StartAngle = 0.0;
            double EndAngle = 0.0;
            double _Sense = Sense;

            switch (_Plane)
            {
                case 0:
                    _Axis3 = AxisX;
                    _Plane1 = AxisZ;
                    _Plane2 = AxisY;
                    _EndX = StartX;
                    _PCenterX = CenterX;
                    _PCenterY = CenterY;
                    // In this plane the angle is atan2 of the Y offset over the Z offset, and the
                    // sense codes are swapped for it.
                    StartAngle = Math.Atan2(StartY - _PCenterX, StartZ - _PCenterY);
                    EndAngle = Math.Atan2(_Plane2 - _PCenterX, _Plane1 - _PCenterY);
                    if (_Sense == 2)
                        _Sense = 3;
                    else
                        _Sense = 2;
                    break;
                case 1:
                    _Axis3 = AxisY;
                    _Plane1 = AxisX;
                    _Plane2 = AxisZ;          
                    _EndY = StartY;
                    _PCenterX = CenterX;
                    _PCenterY = CenterY;
                    StartAngle = Math.Atan2(StartZ - _PCenterY, StartX - _PCenterX);
                    EndAngle = Math.Atan2(_Plane2 - _PCenterY, _Plane1 - _PCenterX);
                    break;
                case 2:
                    _Axis3 = AxisZ;                
                    _Plane1 = AxisX;
                    _Plane2 = AxisY;             
                    _EndZ = StartZ;
                    _PCenterX = CenterX;
                    _PCenterY = CenterY;
                    StartAngle = Math.Atan2(StartY - _PCenterY, StartX - _PCenterX);
                    EndAngle = Math.Atan2(_Plane2 - _PCenterY, _Plane1 - _PCenterX);
                    break;
            }

            // Both angles are brought into 0 to 360 degrees, so -90 degrees (-π/2) becomes 270.
            if (StartAngle < 0.0)
                StartAngle = (2.0 * Math.PI) + StartAngle;
            StartAngle *= (180.0 / Math.PI);

            if (EndAngle < 0.0)
                EndAngle = (2.0 * Math.PI) + EndAngle;
            EndAngle *= (180.0 / Math.PI);

            // BetaAngle becomes the sweep going downward from the start angle to the end angle.
            // Start 90 and end 0 gives 90. Start 0 and end 90 gives 90 - 360 → 270.
            double BetaAngle = EndAngle - StartAngle;
            if (BetaAngle > 0)
                BetaAngle = 360.0 - BetaAngle;
            BetaAngle = Math.Abs(BetaAngle);

            // For sense 3 the opposite sweep is used, so start 0 and end 90 gives 360 - 270 = 90.
            if (_Sense == 3)
                BetaAngle = 360.0 - BetaAngle;

            // Equal start and end angles mean a full circle of 360 degrees.
            if (BetaAngle == 0.0)
                BetaAngle = 360.0;

            // 0.017453292519943295 is π/180, so Len2D is the arc length in the plane: 90 degrees
            // at radius 10 gives about 15.71.
            Len2D = (BetaAngle * 0.017453292519943295) * Radius;

            // The truncated sweep is split into whole steps: 90 degrees with resolution 5 gives 18
            // steps and 19 points, and 3 degrees with resolution 5 gives 0, raised to 1.
            int Passi = (int)BetaAngle;
            Passi = Passi / _ArcResolution;

            if (Passi == 0)
                Passi = 1;

            m_Points = new Point3D[Passi + 1];

            double Angolo = 0.0;

            Index = 0;

            // DeltaZ spreads the change along the normal axis evenly over the steps. It is zero
            // for a flat arc and makes a helix otherwise.
            double DeltaZ = 0;
            if (_Plane == 2)
                DeltaZ = (_Axis3 - _EndZ) / Passi;
            if (_Plane == 1)
                DeltaZ = (_Axis3 - _EndY) / Passi;
            if (_Plane == 0)
                DeltaZ = (_Axis3 - _EndX) / Passi;

            // Chord lengths are measured from the start point, so Len3D sums every step including
            // the first one.
            _LastX = StartX;
            _LastY = StartY;
            _LastZ = StartZ;

            BetaAngle = Math.Abs(BetaAngle);

            // The loop runs Passi + 1 times, filling exactly the Passi + 1 slots allocated above.
            for (int i = 0; i <= Passi; i++)
            {
                // Sense 2 steps the angle downward and sense 3 upward, both by the same BetaAngle
                // / Passi increment.
                if (_Sense == 2)
                    Angolo = StartAngle - (BetaAngle * i / Passi);
                if (_Sense == 3)
                    Angolo = StartAngle + (BetaAngle * i / Passi);
                switch(_Plane)
                {
                    case 2:
                         _EndX = _PCenterX + Radius * Math.Cos((2.0 * Math.PI) * Angolo / 360.0);
                    _EndY = _PCenterY + Radius * Math.Sin((2.0 * Math.PI) * Angolo / 360.0);
                    // With no change along the normal axis, the coordinate is set straight to its
                    // end value instead of being accumulated.
                    if (DeltaZ == 0)
                        _EndZ = _Axis3;
                    else
                        _EndZ += DeltaZ;
                    // The last point is forced to the exact end value so rounding in the repeated
                    // additions cannot leave the arc short.
                    if (i == Passi)
                        _EndZ = _Axis3;
                        break;
                    case 1:
                        _EndX = _PCenterX + Radius * Math.Cos((2.0 * Math.PI) * Angolo / 360.0);
                    _EndZ = _PCenterY + Radius * Math.Sin((2.0 * Math.PI) * Angolo / 360.0);
                    if (DeltaZ == 0)
                        _EndY = _Axis3;
                    else
                        _EndY += DeltaZ;
                    if (i == Passi)
                        _EndY = _Axis3;
                        break;
                    case 0:
                         _EndZ = _PCenterY + Radius * Math.Cos((2.0 * Math.PI) * Angolo / 360.0);
                    _EndY = _PCenterX + Radius * Math.Sin((2.0 * Math.PI) * Angolo / 360.0);
                    if (DeltaZ == 0)
                        _EndX = _Axis3;
                    else
                        _EndX += DeltaZ;
                    if (i == Passi)
                        _EndX = _Axis3;
                        break;
                }
                // Len3D adds the straight chord to the previous point, not the true arc length, so
                // finer steps bring it closer to the arc.
                double lx = _EndX - _LastX;
                double ly = _EndY - _LastY;
                double lz = _EndZ - _LastZ;
                Len3D += Math.Sqrt(lx * lx + ly * ly + lz * lz);
                m_Points[Index++] = new Point3D(
                    _EndX,
                    _EndY,
                    _EndZ);
                _LastX = _EndX;
                _LastY = _EndY;
                _LastZ = _EndZ;
            }
        }

        /// <summary>
        /// Maps the arc points onto a cylinder: one linear coordinate is read as an angle in
        /// degrees, and the radius comes from MyRotateSimulation._GetRadius of the point's Z.
        /// </summary>
        internal void _RotateSegments()
        {
            // The IsRotate flag makes the conversion run at most once, because applying it to
            // already converted points would wrap them again.
            if (!MySimulation3D.MyRotateSimulation.IsEnabled || IsRotate)
                return;

            IsRotate = true;
            double _TmpY;
            double _TmpZ;
            // Point3D is a struct, and indexing the array writes each coordinate back into the
            // stored element.
            for (int k = 0; k < m_Points.Length; k++)
            {
                // The original value is saved because the first assignment overwrites the
                // coordinate that the sine term still needs. _TmpZ holds the original X.
                _TmpY = m_Points[k].Y;
                _TmpZ = m_Points[k].X;

                if (MySimulation3D.MyRotateSimulation.LinearAxisIndex == 0)
                {
                    // With LinearAxisIndex 0, Y is the angle: Y 90 at radius 20 gives Y ≈ 0 and Z
                    // 20 before the centre offset.
                    m_Points[k].Y = MySimulation3D.MyRotateSimulation._GetRadius(m_Points[k].Z) * Math.Cos((m_Points[k].Y * Math.PI) / 180.0);
                    m_Points[k].Z = MySimulation3D.MyRotateSimulation._GetRadius(m_Points[k].Z) * Math.Sin((_TmpY * Math.PI) / 180.0);
                }
                else
                {
                    m_Points[k].X = MySimulation3D.MyRotateSimulation._GetRadius(m_Points[k].Z) * Math.Cos((m_Points[k].X * Math.PI) / 180.0);
                    m_Points[k].Z = MySimulation3D.MyRotateSimulation._GetRadius(m_Points[k].Z) * Math.Sin((_TmpZ * Math.PI) / 180.0);
                }
                // Every converted point is shifted up by the rotation centre's Z.
                m_Points[k].Z += MySimulation3D.MyRotateSimulation.RotateCenterZ;
            }

        }

        public Point3D[] Points
        {
            get { return m_Points; }
        }

        public double CenterX { get; set; }
        public double CenterY { get; set; }
        public double Radius { get; set; }
        public double AxisX { get; set; }
        public double AxisY { get; set; }
        public double AxisZ { get; set; }
        public double AxisA { get; set; }
        public double AxisB { get; set; }

        public double SaveAxisX { get; set; }
        public double SaveAxisY { get; set; }
        public double SaveAxisZ { get; set; }
        public int NLine { get; set; }
        public int Vel { get; set; }

        public int WorkPlaneX { get; set; }
        public int WorkPlaneY { get; set; }
        public double StartX { get; set; }
        public double StartY { get; set; }
        public double StartZ { get; set; }
        public double Len3D { get; set; }
        public double Len2D { get; set; }
        public int Sense { get; set; }
    }
}

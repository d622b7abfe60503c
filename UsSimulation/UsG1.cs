/*
 * Holds one feed-move segment as a straight line from a start point to an end point taken from a
 * point record. Construction follows the same steps as the rapid move: pick the work-plane axes
 * from MyDraw, scale by ResQuote, read optional A and B values, and measure the segment. It then
 * adds its 3D length to the running MyDraw.TotalLength and keeps the record's TypeMove. Each
 * instance adds one to the caller's TotalSegments counter, passed by reference.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace UsSimulation
{
    public class UsG1 : IG0G1
    {
        private DrawCs MyDraw;
        private Point3D[] m_Points;

        private Simulation3D MySimulation3D;

        public bool IsRotate { get; set; }
        public double[] MechOffs { get; set; }
        
        internal Simulation3D.PointsG0G1 RotatePoints;

        internal int ToolTable;
        public Point3D[] Points
        {
            get { return m_Points; }
            set { m_Points = value; }
        }

        public UsG1(Simulation3D.PointsG0G1 _Points,ref int TotalSegments,Simulation3D _MySimulation3D,double[] _MechOffs,int _ToolTable)
        {
            // The offsets are copied into a fresh 3-element array, so this segment keeps the
            // values it had at construction. A longer source array makes CopyTo throw.
            MechOffs = new double[3];
            ToolTable = _ToolTable;
            _MechOffs.CopyTo(MechOffs,0);
            RotatePoints = _Points;
            IsRotate = false;

            MySimulation3D = _MySimulation3D;
            TotalSegments++;

            MyDraw = _Points.MyDraw;

            WorkPlaneX = MyDraw.GetAxisX;
            WorkPlaneY = MyDraw.GetAxisY;

            // WorkPlaneX and WorkPlaneY are indexes into AxisPoints, so the record must have at
            // least as many values as the largest of them plus one.
            AxisX = _Points.AxisPoints[WorkPlaneX];
            AxisY = _Points.AxisPoints[WorkPlaneY];

            if (_Points.AxisPoints.Length > 2)
                AxisZ = _Points.AxisPoints[MyDraw.GetAxisZ];
            else
                AxisZ = 0.0;

            // All three coordinates are divided by the same ResQuote, for example 2500 / 1000 =
            // 2.5.
            AxisX /= MyDraw.ResQuote;
            AxisY /= MyDraw.ResQuote;
            AxisZ /= MyDraw.ResQuote;

            SaveAxisX = AxisX;
            SaveAxisY = AxisY;
            SaveAxisZ = AxisZ;
            AxisA = 0.0;
            AxisB = 0.0;

            if (_Points.AxisPoints.Length > 3)
            {
                if (MyDraw.RtcPAxisA != -1)
                {
                    AxisA = _Points.AxisPoints[MyDraw.RtcPAxisA];
                    AxisA /= MyDraw.ResQuote;
                }
                if (_Points.AxisPoints.Length > 4)
                {
                    // With A in slot 4, B falls back to slot 3; in every other case, including no
                    // A axis, B is slot 4.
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
            // Lengths are measured from the record's start point, which is already in scaled
            // units. A move from (1,1,0) to (4,5,0) gives 5 for both lengths.
            double lx = AxisX - StartX;
            double ly = AxisY - StartY;
            double lz = AxisZ - StartZ;
            Len3D = Math.Sqrt(lx * lx + ly * ly + lz * lz);
            Len2D = Math.Sqrt(lx * lx + ly * ly);
            // Each feed move adds its straight-line length to the drawing-wide total, so building
            // the same move twice counts it twice.
            MyDraw.TotalLength += Len3D;
            TypeMove = _Points.TypeMove;
        }

        public double AxisX { get; set; }
        public double AxisY { get; set; }
        public double AxisZ { get; set; }
        public double SaveAxisX { get; set; }
        public double SaveAxisY { get; set; }
        public double SaveAxisZ { get; set; }
        public double AxisA { get; set; }
        public double AxisB { get; set; }
        public int NLine { get; set; }
        public int Vel { get; set; }
        public int WorkPlaneX { get; set; }
        public int WorkPlaneY { get; set; }
        public double StartX { get; set; }
        public double StartY { get; set; }
        public double StartZ { get; set; }
        public double Len3D { get; set; }
        public double Len2D { get; set; }
        public int TypeMove { get; set; }
    }
}

/*
 * Finds which toolpath element lies under a picked 3D point. GetElement walks the drawing's
 * element list in order and asks IsNearPosition about each one. That test measures the distance
 * from the point to the element's line segments and compares it with a pick radius that grows with
 * the camera's look distance. Rapid and feed moves are tested as one segment each, arcs as their
 * chain of chords, and rapid moves are skipped while they are hidden.
 */
using System;

namespace UsSimulation
{
    public class UsGetElement
    {
        private Simulation3D MySimulation3D;
        public UsGetElement(Simulation3D _MySimulation3D)
        {
            MySimulation3D = _MySimulation3D;
            // The default tolerance is 5, before it is scaled by the camera distance.
            Tollerance = 5.0;
        }

        public double Tollerance { get; set; }

        private bool IsNearPosition(object _GcodeElement,double _MouseX,double _MouseY,double _MouseZ)
        {
            Type _Type = _GcodeElement.GetType();
            // The pick radius grows with the camera's look vector: tolerance 5 and a look length
            // of 2000 give a radius of 10.
            double _Radius2 = (Tollerance*(MySimulation3D.MyViewport3D.Camera.LookDirection.Length/1000.0));
            // The test compares exact runtime types, so a subclass of these moves would not match
            // any branch and would return false.
            if (_Type == typeof(UsG0))
            {
                if (!MySimulation3D.UsDraw.ShowG0)
                    return false;
                UsG0 _G0 = _GcodeElement as UsG0;
                double _Distance = GetDistance(_G0.StartX, _G0.StartY,_G0.StartZ, _G0.AxisX, _G0.AxisY,_G0.AxisZ, _MouseX, _MouseY, _MouseZ);
                if (_Distance <= _Radius2)
                    return true;
                else
                    return false;
            }
            else
                if (_Type == typeof(UsG1))
                {
                    UsG1 _G1 = _GcodeElement as UsG1;
                    double _Distance = GetDistance(_G1.StartX, _G1.StartY,_G1.StartZ, _G1.AxisX, _G1.AxisY, _G1.AxisZ,_MouseX, _MouseY, _MouseZ);
                    if (_Distance <= _Radius2)
                        return true;
                    else
                        return false;
                }
                else
                     if (_Type == typeof(UsG2G3))
                     {
                         UsG2G3 _G2G3 = _GcodeElement as UsG2G3;
                         // Each pair of neighbouring arc points is tested as its own segment, and
                         // the first chord inside the radius ends the search.
                         for (int i = 0; i < _G2G3.Points.Length-1; i++)
                         {
                             double _Distance = GetDistance(_G2G3.Points[i].X,
                                 _G2G3.Points[i].Y,
                                 _G2G3.Points[i].Z,
                                 _G2G3.Points[i+1].X, 
                                 _G2G3.Points[i+1].Y,
                                 _G2G3.Points[i+1].Z,
                                 _MouseX, _MouseY,_MouseZ);
                             if (_Distance <= _Radius2)
                                 return true;
                         }
                         return false;
                     }
                     else
			            return false;
        }

        private double Distance(double _StartX, double _StartY,double _StartZ, double _EndX, double _EndY,double _EndZ)
        {
            double _DiffX = _StartX - _EndX;
            double _DiffY = _StartY - _EndY;
            double _DiffZ = _StartZ - _EndZ;
            return Math.Sqrt(_DiffX * _DiffX + _DiffY * _DiffY+_DiffZ *_DiffZ);
        }

        private double GetDistance(double _StartX, double _StartY,double _StartZ, double _EndX, double _EndY,double _EndZ, double _MouseX, double _MouseY,double _MouseZ)
        {
            // A zero-length segment is treated as a single point, which avoids the zero divisor
            // below.
            if (_StartX == _EndX && _StartY == _EndY && _StartZ==_EndZ)
                return Distance(_MouseX, _MouseY,_MouseZ, _StartX, _StartY,_StartZ);

            double _DiffX = _EndX - _StartX;
            double _DiffY = _EndY - _StartY;
            double _DiffZ = _EndZ - _StartZ;

            // _Value is where the point projects onto the segment, with 0 at the start and 1 at
            // the end. Segment (0,0,0)-(10,0,0) and point (5,3,0) give 0.5.
            double _Value = (((_MouseX - _StartX) * _DiffX) + ((_MouseY - _StartY) * _DiffY)+((_MouseZ-_StartZ)*_DiffZ)) / (_DiffX * _DiffX + _DiffY * _DiffY+_DiffZ*_DiffZ);

            // Projections before the start or past the end are clamped to that endpoint. Point
            // (-2,0,0) gives -0.2 and a distance of 2 to the start.
            if (_Value < 0.0)
                return Distance(_MouseX, _MouseY,_MouseZ, _StartX, _StartY, _StartZ);
            else
                if (_Value > 1.0)
                    return Distance(_MouseX, _MouseY,_MouseZ, _EndX, _EndY,_EndZ);
                else
                    return Distance(_MouseX, _MouseY,_MouseZ, (1 - _Value) * _StartX + _Value * _EndX, (1 - _Value) * _StartY + _Value * _EndY,(1-_Value)*_StartZ+_Value*_EndZ);
        }

        /// <summary>
        /// Returns the list index of the first element within the pick radius, so earlier elements
        /// win when several overlap; it returns -1 when none is near.
        /// </summary>
        internal int GetElement(double _MouseX, double _MouseY,double _MouseZ)
        {
            for (int i = 0; i < MySimulation3D.UsDraw.MyList.Count; i++)
            {
                if (IsNearPosition(MySimulation3D.UsDraw.MyList[i], _MouseX, _MouseY,_MouseZ))
                    return i;
            }
            return -1;
        }
    }
}

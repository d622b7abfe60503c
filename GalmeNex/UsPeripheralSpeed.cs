/*
 * Adjusts the feed of each buffered move so that motion on one or two rotary axes counts toward
 * path length at the point's radius around a configured centre. Setting IsEnabled puts this
 * class's MoveAxis or MoveAxis_1 into slot 1 of the core instruction table, or puts the core's own
 * handler back, with StandardIJ choosing between the two. Each handler copies CountAxis into a new
 * Axisc, sets its speed from Calclspeed, adds it to BufferMov and calls TestGoMCanned.
 * SetParameter loads the centres, and Calclspeed keeps the previous point and radii between calls.
 */
using System;

namespace GalmeNex
{
    public class UsPeripheralSpeed
    {
        #region Private Property

        private Master MyMaster;
        /// <summary>
        /// Each RotativeIdx is an index into the axis counters, or -1 when unused. Each RefAxIdx
        /// picks the axis left out of the radius: 0 uses Y and Z, 1 uses X and Z, and 2 uses Y and
        /// X.
        /// </summary>
        public int RotativeIdx1;
        public int RefAxIdx1;
        public int RotativeIdx2;
        public int RefAxIdx2; 


        #endregion

        #region Private var
        /// <summary>
        /// Holds the previous point, or null when there is no history, which is the case at start
        /// and after a move with code 0.
        /// </summary>
        private double[] _OldP;

        private double _OldRaggio1;
        private double _OldRaggio2;

        private double _CentroX1;
        private double _CentroY1;
        private double _CentroZ1;

        private double _CentroX2;
        private double _CentroY2;
        private double _CentroZ2;

        private int _ResQuote;
        private bool _IsEnabled; 
        #endregion

        #region Constructor
        public UsPeripheralSpeed(Master _MyMaster)
        {
            MyMaster = _MyMaster;
            RotativeIdx1 = -1;
            RotativeIdx2 = -1;
            _IsEnabled = false;
        }
        #endregion

        #region Private Property
        private Vcpu MyCpu
        {
            get
            {
                return MyMaster.GetLink.MyCpu;
            }
        }
        #endregion

        #region Public Property

        public bool IsEnabled
        {
            get
            {
                return _IsEnabled;
            }
            set
            {
                _IsEnabled = value;

                // Disabling puts the core's own handlers back. If StandardIJ changes while
                // enabled, slot 1 keeps the handler chosen at the last assignment.
                if (!value)
                {
                    if (!MyMaster.GetLoadConfig.StandardIJ)
                    {
                        MyCpu.MyCpuCore.EseguiIstr[1] = MyCpu.MyCpuCore.MoveAxis;
                    }
                    else
                    {
                        MyCpu.MyCpuCore.EseguiIstr[1] = MyCpu.MyCpuCore.MoveAxis_1;
                    }
                }
                else
                {
                    if (!MyMaster.GetLoadConfig.StandardIJ)
                    {
                        MyCpu.MyCpuCore.EseguiIstr[1] = MoveAxis;
                    }
                    else
                    {
                        MyCpu.MyCpuCore.EseguiIstr[1] = MoveAxis_1;
                    }
                }
            }
        }
        #endregion

        #region Public Method
        /// <summary>
        /// AxisCounter is cloned, so later changes to CountAxis do not alter the queued move. The
        /// computed speed is stored as both Vel and RealVel.
        /// </summary>
        internal void MoveAxis()
        {
            Axisc tempVar = new Axisc();
            tempVar.AxisCounter = (double[])MyCpu.VarCpu[MyCpu.ActualCpu].CountAxis.AxisCounter.Clone();
            tempVar.m_CodeG = MyCpu.VarCpu[MyCpu.ActualCpu].CountAxis.m_CodeG;
            tempVar.m_Count_I = MyCpu.VarCpu[MyCpu.ActualCpu].CountAxis.m_Count_I;
            tempVar.m_Count_J = MyCpu.VarCpu[MyCpu.ActualCpu].CountAxis.m_Count_J;
            tempVar.m_Count_R = MyCpu.VarCpu[MyCpu.ActualCpu].CountAxis.m_Count_R;
            tempVar.LongWay = MyCpu.VarCpu[MyCpu.ActualCpu].CountAxis.LongWay;
            int speed = Calclspeed(MyCpu.VarCpu[MyCpu.ActualCpu].CountAxis);
            tempVar.Vel = speed;
            tempVar.RealVel = speed;
            tempVar.IsScarto = false;
            tempVar.Nlinea = MyCpu.NlineaEsec;
            MyCpu.VarCpu[MyCpu.ActualCpu].BufferMov.Add(tempVar);
            MyCpu.MyCpuCore.TestGoMCanned();
        }

        /// <summary>
        /// Works like MoveAxis, except that for codes above 1 a block given without I (or without
        /// J) and without R has that value set to 0 and R set to double.MaxValue. The Insert flags
        /// are then cleared for the next block. I, J and R are copied after this step, so the
        /// queued move carries the adjusted values.
        /// </summary>
        internal void MoveAxis_1()
        {
            Axisc tempVar = new Axisc();
            tempVar.AxisCounter = (double[])MyCpu.VarCpu[MyCpu.ActualCpu].CountAxis.AxisCounter.Clone();
            if (MyCpu.VarCpu[MyCpu.ActualCpu].CountAxis.m_CodeG > 1)
            {            
                if (!MyCpu.MyGestGcode.InsertI && !MyCpu.MyGestGcode.InsertR)
                {
                    MyCpu.VarCpu[MyCpu.ActualCpu].CountAxis.m_Count_R = double.MaxValue;
                    MyCpu.VarCpu[MyCpu.ActualCpu].CountAxis.m_Count_I = 0;
                    // StandardIJ is forced to false only around SetCountI and is then restored.
                    bool StandardIJ_bkp = MyMaster.GetLoadConfig.StandardIJ;
                    MyMaster.GetLoadConfig.StandardIJ = false;
                    MyCpu.MyGestGcode.SetCountI(0);
                    MyMaster.GetLoadConfig.StandardIJ = StandardIJ_bkp;
                }
                if (!MyCpu.MyGestGcode.InsertJ && !MyCpu.MyGestGcode.InsertR)
                {
                    MyCpu.VarCpu[MyCpu.ActualCpu].CountAxis.m_Count_R = double.MaxValue;
                    MyCpu.VarCpu[MyCpu.ActualCpu].CountAxis.m_Count_J = 0;
                    bool StandardIJ_bkp = MyMaster.GetLoadConfig.StandardIJ;
                    MyMaster.GetLoadConfig.StandardIJ = false;
                    MyCpu.MyGestGcode.SetCountJ(0);
                    MyMaster.GetLoadConfig.StandardIJ = StandardIJ_bkp;
                }
                MyCpu.MyGestGcode.InsertI = false;
                MyCpu.MyGestGcode.InsertJ = false;
                MyCpu.MyGestGcode.InsertR = false;
            }
            tempVar.m_CodeG = MyCpu.VarCpu[MyCpu.ActualCpu].CountAxis.m_CodeG;
            tempVar.m_Count_I = MyCpu.VarCpu[MyCpu.ActualCpu].CountAxis.m_Count_I;
            tempVar.m_Count_J = MyCpu.VarCpu[MyCpu.ActualCpu].CountAxis.m_Count_J;
            tempVar.m_Count_R = MyCpu.VarCpu[MyCpu.ActualCpu].CountAxis.m_Count_R;
            tempVar.LongWay = MyCpu.VarCpu[MyCpu.ActualCpu].CountAxis.LongWay;
            int speed = Calclspeed(MyCpu.VarCpu[MyCpu.ActualCpu].CountAxis);
            tempVar.Vel = speed;
            tempVar.RealVel = speed;
            tempVar.IsScarto = false;
            tempVar.Nlinea = MyCpu.NlineaEsec;               
            MyCpu.VarCpu[MyCpu.ActualCpu].BufferMov.Add(tempVar);
            MyCpu.MyCpuCore.TestGoMCanned();
        }

        /// <summary>
        /// Each centre is the raw parameter divided by RESQUOTE, so CENTER_X_R1 = 150000 with
        /// RESQUOTE = 1000 gives 150.0. A RESQUOTE of 0 gives infinite centres, or NaN where the
        /// raw value is also 0.
        /// </summary>
        internal void SetParameter()
        {
            int value;            

            MyMaster.MyInterface.UsMachineParameters.GetParameterValueByName("RESQUOTE", out _ResQuote);

            MyMaster.MyInterface.UsMachineParameters.GetParameterValueByName("CENTER_X_R1", out value);
            _CentroX1 = value / (double)_ResQuote;

            MyMaster.MyInterface.UsMachineParameters.GetParameterValueByName("CENTER_Y_R1", out value);
            _CentroY1 = value / (double)_ResQuote;


            MyMaster.MyInterface.UsMachineParameters.GetParameterValueByName("CENTER_Z_R1", out value);
            _CentroZ1 = value / (double)_ResQuote;


            MyMaster.MyInterface.UsMachineParameters.GetParameterValueByName("CENTER_X_R2", out value);
            _CentroX2 = value / (double)_ResQuote;

            MyMaster.MyInterface.UsMachineParameters.GetParameterValueByName("CENTER_Y_R2", out value);
            _CentroY2 = value / (double)_ResQuote;

            MyMaster.MyInterface.UsMachineParameters.GetParameterValueByName("CENTER_Z_R2", out value);
            _CentroZ2 = value / (double)_ResQuote;
        }

        /// <summary>
        /// Returns Vel scaled by the corrected step length, EulideTemp2, over the plain Euclidean
        /// step, EulideTemp1. Example: Vel 1000 with a plain step of 10 and a corrected step of 20
        /// gives 2000. Convert.ToInt32 rounds halves to the even neighbour.
        /// </summary>
        public int Calclspeed(Axisc Actmove)
        {

            // Because && binds tighter than ||, this reads as both indices unset, or not enabled.
            if (RotativeIdx1 == -1 && RotativeIdx2 == -1 || !IsEnabled)
            {
                return Actmove.Vel;
            }

            // Code 0 clears the history, so the next move starts a new chain.
            if(Actmove.m_CodeG == 0)
            {
                _OldP = null;
                return Actmove.Vel;
            }

            double r1 = 0;
            double r2 = 0;

            double w = 0.017453292519943295d;//3.14159265358979/180

            double da1 = double.MinValue;
            double da2 = double.MinValue;

            double[] AtPoint = new double[Actmove.AxisCounter.Length];
            double[] Euclide = new double[AtPoint.Length];

            Actmove.AxisCounter.CopyTo(AtPoint, 0);

            //--------------------CALCOLO R-------------------------------------------------------------
            if (RotativeIdx1 > -1)
            {
                // The radius is measured in the plane of the two axes other than RefAxIdx1. Any
                // other RefAxIdx1 value leaves r1 at 0.
                switch (RefAxIdx1)
                {
                    case 0:
                        r1 = _CalcRaggio(_CentroY1, AtPoint[1], _CentroZ1, AtPoint[2]);
                        break;
                    case 1:
                        r1 = _CalcRaggio(_CentroX1, AtPoint[0], _CentroZ1, AtPoint[2]);
                        break;
                    case 2:
                        r1 = _CalcRaggio(_CentroY1, AtPoint[1], _CentroX1, AtPoint[0]);
                        break;
                }

                // Computed only when both indices are set and differ. With only RotativeIdx2 set,
                // no correction is applied and Vel comes back after rounding.
                if (RotativeIdx1 > -1 && RotativeIdx2 > -1 && RotativeIdx1 != RotativeIdx2)
                {
                    switch (RefAxIdx2)
                    {
                        case 0:
                            r2 = _CalcRaggio(_CentroY2, AtPoint[1], _CentroZ2, AtPoint[2]);
                            break;
                        case 1:
                            r2 = _CalcRaggio(_CentroX2, AtPoint[0], _CentroZ2, AtPoint[2]);
                            break;
                        case 2:
                            r2 = _CalcRaggio(_CentroY2, AtPoint[1], _CentroX2, AtPoint[0]);
                            break;
                    }
                }
            }
            //------------------------------------------------------------------------------------------

            if (_OldP == null)
            {
                // On the first move of a chain, only the point and radii are stored, because there
                // is nothing yet to measure from.
                _OldP = new double[AtPoint.Length];
                AtPoint.CopyTo(_OldP, 0);
                _OldRaggio1 = r1;
                _OldRaggio2 = r2;
                return Actmove.Vel;
            }

            if(RotativeIdx1 > -1)
            {
                da1 = _DistA(_OldP[RotativeIdx1],AtPoint[RotativeIdx1], _OldRaggio1, r1);

                // da2 is computed whenever RotativeIdx2 is set, but it is used below only when it
                // differs from RotativeIdx1.
                if (RotativeIdx2 > -1)
                {
                    da2 = _DistA(_OldP[RotativeIdx2], AtPoint[RotativeIdx2], _OldRaggio2,r2);
                }
            }

            // Euclide gets the per-axis step and _OldP moves to the current point in the same
            // pass.
            for (int i = 0; i < AtPoint.Length; i++)
            {
                Euclide[i] = AtPoint[i] - _OldP[i];
                _OldP[i] = AtPoint[i];
            }

            _OldRaggio1 = r1;
            _OldRaggio2 = r2;

            // The rotary axes' own deltas, in degrees, are included here as if they were lengths.
            double EulideTemp1 = _DistTotalLine(Euclide);

            double xg1 = Euclide[0];
            double xg2 = Euclide[1];
            double xg3 = Euclide[2];

            // The arc is split between the other two axes by the cosine and sine of the rotary
            // step. For example, a 90 degree step with RefAxIdx1 at 0 subtracts all of da1 from Z.
            if (RotativeIdx1 > -1)
            {
                switch(RefAxIdx1)
                {
                    case 0:
                        xg2 = xg2 + da1 * Math.Cos(Euclide[RotativeIdx1] * w);
                        xg3 = xg3 - da1 * Math.Sin(Euclide[RotativeIdx1] * w);
                        break;

                    case 1:
                        xg1 = xg1 - da1 * Math.Cos(Euclide[RotativeIdx1] * w);
                        xg3 = xg3 + da1 * Math.Sin(Euclide[RotativeIdx1] * w);
                        break;

                    case 2:
                        xg1 = xg1 + da1 * Math.Cos(Euclide[RotativeIdx1] * w);
                        xg2 = xg2 - da1 * Math.Sin(Euclide[RotativeIdx1] * w);
                        break;
                }

                if (RotativeIdx1 > -1 && RotativeIdx2 > -1 && RotativeIdx1 != RotativeIdx2)
                {
                    switch (RefAxIdx2)
                    {
                        case 0:
                            xg2 = xg2 + da2 * Math.Cos(Euclide[RotativeIdx2] * w);
                            xg3 = xg3 - da2 * Math.Sin(Euclide[RotativeIdx2] * w);
                            break;

                        case 1:
                            xg1 = xg1 - da2 * Math.Cos(Euclide[RotativeIdx2] * w);
                            xg3 = xg3 + da2 * Math.Sin(Euclide[RotativeIdx2] * w);
                            break;

                        case 2:
                            xg1 = xg1 + da2 * Math.Cos(Euclide[RotativeIdx2] * w);
                            xg2 = xg2 - da2 * Math.Sin(Euclide[RotativeIdx2] * w);
                            break;
                    }
                }
            }

            Euclide[0] = xg1;
            Euclide[1] = xg2;
            Euclide[2] = xg3;

            double EulideTemp2 = _DistTotalLine(Euclide);

            // When the plain step is zero, Vel is returned before Tcomp would be zero.
            if (EulideTemp1 == 0)
            {
                return Actmove.Vel;
            }

            // Tcomp is the time the plain step takes at Vel, and NewVel covers the corrected
            // length in that same time.
            double Tcomp = EulideTemp1 / Actmove.Vel;
            double NewVel = EulideTemp2 / Tcomp;

            return Convert.ToInt32(NewVel);
        }

        /// <summary>
        /// Plane distance from the centre to the point; for example, a centre at (0,0) and a point
        /// at (3,4) give 5.
        /// </summary>
        private double _CalcRaggio(double _C1, double _Act1, double _C2, double _Act2)
        {
            double x = _Act1 - _C1;
            double y = _Act2 - _C2;
            double r = Math.Sqrt(Math.Pow(x, 2) + Math.Pow(y, 2));
            return r;
        }

        /// <summary>
        /// Signed arc length for an angle change in degrees, using the mean radius. For example, 90
        /// degrees with radii 10 and 12 gives (pi/2)·11, about 17.28.
        /// </summary>
        private double _DistA(double _LastA, double _ActA, double _LastR, double _ActR)
        {
            double da = _ActA - _LastA;
            da = da * Math.PI / 180;
            double dr = _ActR - _LastR;
            return (Math.Sign(da) * Math.Abs(((_LastR * da) + ((dr * da) / 2))));
        }

        /// <summary>
        /// Square root of the sum of squares over all entries; an empty array gives 0.
        /// </summary>
        private double _DistTotalLine(double[] _Data)
        {
            double r = 0;

            for (int i = 0; i < _Data.Length; i++)
            {
                r += Math.Pow(_Data[i], 2);
            }
            return Math.Sqrt(r);
        } 
        #endregion
    }
}

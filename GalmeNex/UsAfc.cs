/*
 * Runs the buffered motion lines in VarCpu[0].LhK through the PxInterp interpolator as a dry run,
 * then rewrites their target speeds (Vel). The order of calls is fixed: the constructor resolves
 * per-axis acceleration limits, InitAfc loads the config values, and then each AfcAnalize call
 * restarts the interpolator through SetInitCount and runs Interpola. Interpola feeds every line
 * through _PutGcodeLine. On the way it can merge collinear G1 lines (_Join1) and drop lines the
 * interpolator flags as short (_Join); each change restarts the pass. Optional passes then cap
 * speed from the curvature of runs of short segments (CalcRadiusBySegment), from sampled axis
 * accelerations (CheckAcc) and from braking distance (_DecelerationSpace). The passes share the
 * interpolator, _AxesVal and the _Radius run list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalmeNex
{
    public class UsAfc
    {
        #region Local Var
        /// <summary>
        /// Sample budget for a buffer drain. InitAfc divides it by TauMicro to get
        /// _TimeOutBufferMove; for example, a TauMicro of 500 gives a cap of 40 interpolator
        /// samples per pass.
        /// </summary>
        private const int NSECBUFFERTIMEOUT = 20000;
        /// <summary>
        /// Set by InitAfc. Interpola and _WaitMove stop stepping once _Nsample has advanced by more
        /// than this since the pass began, so a stuck buffer cannot loop without end.
        /// </summary>
        internal int _TimeOutBufferMove;
        Master MyMaster;
        /// <summary>
        /// SgLp, SglR and AccLav are read from config in InitAfc and handed to StartPxInterp on
        /// every restart; AccLav is also the fallback acceleration limit for any axis without an
        /// ACC_MAX_ parameter.
        /// </summary>
        int SgLp;
        int SglR;
        int AccLav;
        /// <summary>
        /// Buffer length passed to StartPxInterp: the CPU's fixed BufferLen when positive, else 16.
        /// </summary>
        int Tratti;
        /// <summary>
        /// Config axis count capped at 6. It sizes every per-axis array allocated in the
        /// constructor.
        /// </summary>
        int _Naxes;
        /// <summary>
        /// Per-axis index into ParametriM for the ACC_MAX_&lt;axis name&gt; parameter; -1 when the
        /// lookup threw, which makes InitAfc fall back to AccLav.
        /// </summary>
        int[] _Acc_Max_Index;
        /// <summary>
        /// Theoretical axis positions at InitAfc time, in integer units (value × ResQuote). They
        /// are the start point only for the first SetInitCount after InitAfc.
        /// </summary>
        int[] _InitAxes;
        /// <summary>
        /// False after InitAfc and true after the first AfcAnalize; SetInitCount uses it to choose
        /// between _InitAxes and the CPU's LastCounter as the start point.
        /// </summary>
        bool _First;
        /// <summary>
        /// Integer counters of the line last handed to _PutGcodeLine, or the start point written by
        /// SetInitCount; CrFuoriPiano and CrInPiano read it when the line index is 0.
        /// </summary>
        int[] _AxesVal;
        /// <summary>
        /// Lower bound, in per-sample feed units, for every speed CheckAcc writes; it is set
        /// through the write-only Fmin property.
        /// </summary>
        int _Fmin;
        /// <summary>
        /// Previous acceleration per axis, used for Alpha smoothing in CheckAcc; -1 means no
        /// history yet, and InitAfc resets every entry to that.
        /// </summary>
        int[] _OldAcc;
        int _MinSegmentToArc;
        /// <summary>
        /// 0 or 1. When 1, CheckAcc leaves alone any line already marked AfcAnalize, such as the
        /// lines speed-capped by the radius pass.
        /// </summary>
        int _FastMode;
        /// <summary>
        /// Index of the Z axis from the CPU; -1 keeps Z out of the segment lengths in
        /// CalcRadiusBySegment.
        /// </summary>
        int _AxisZindex;
        /// <summary>
        /// Start points of the current run of short G1 segments. _LastIndex is the first point of
        /// the next triple to measure, and _RadiusConf is the last accepted radius (double.MinValue
        /// when none). _ClearListRadius resets all three together.
        /// </summary>
        List<UsPoint3D> _Radius = null;
        int _LastIndex;
        double _RadiusConf;
        double _RadiusPercTollerance = 0;

        #endregion Local Var

        #region Internal Property
        internal int MinSegmentToArc
        {
            get { return _MinSegmentToArc; }
            // A radius needs three points, so any value below 3 is raised to 3.
            set { if (value<3) value=3; _MinSegmentToArc = value; }
        }
        internal double RadiusPercTollerance
        {
            get { return _RadiusPercTollerance; }
            // Percent tolerance on radius changes inside a run. Values of 0 or less become 5 and
            // values of 50 or more become 50; for example, 80 is stored as 50.
            set
            {
                if (value <= 0) value = 5;
                if (value >= 50) value = 50;
                _RadiusPercTollerance=value;
            }
        }
        /// <summary>
        /// Runs whose three-point radius exceeds ten times this value are cut in
        /// CalcRadiusBySegment; _CalculateSpeed ignores any chunk radius above the plain value.
        /// </summary>
        internal double MaxRadiusSegmentToArc { get; set; }
        /// <summary>
        /// A G1 segment at least this long, or no longer than 0.001, ends a run of short segments
        /// and is never added to one.
        /// </summary>
        internal double MinLenSegmentToArc { get; set; }
        /// <summary>
        /// CalcRadius and CalcAcc switch on the curvature pass and the acceleration pass in
        /// Interpola; AfcOn gates AfcAnalize as a whole.
        /// </summary>
        internal bool CalcRadius { get; set; }
        internal bool CalcAcc { get; set; }
        int[] AxisAccMax { get; set; }
        internal bool AfcOn { get; set; }
        /// <summary>
        /// When false, arcs are sent at the speed the CPU derives from the arc and CheckAcc skips
        /// them. When true, arcs use their stored Vel and can be slowed like G1 lines.
        /// </summary>
        internal bool IncludeArc { get; set; }
        internal bool RemoveShort { get; set; }
        internal bool JoinG1 { get; set; }
        /// <summary>
        /// With RemoveShort off, this makes Interpola's first pass only try G1 joins, without
        /// stepping the interpolator or sending any line.
        /// </summary>
        internal bool OnlyJoinAndRemove { get; set; }
        internal int FastMode
        {
            get { return _FastMode; }
            set
            {
                // Clamped to 0 or 1; for example, 5 becomes 1 and -2 becomes 0.
                if (value < 0) value = 0;
                if (value > 1) value = 1;
                _FastMode = value;
            }
        }
        /// <summary>
        /// Converts a feed into per-sample units: value × ResFeed × TauMicro / 60, truncated. For
        /// example, 60 with ResFeed 10 and TauMicro 2 gives 600 × 2 / 60 = 20. The value
        /// double.MinValue sets the floor to 1.
        /// </summary>
        internal double Fmin
        {
            set
            {
                if (value == double.MinValue)
                {
                    _Fmin = 1;
                    return;
                }
                else
                    value *= MyMaster.GetLink.MyCpu.ResFeed;
                double dblVal = value;
                dblVal = (dblVal * MyMaster.GetLink.MyCpu.TauMicro) / (double)60;
                _Fmin = (int)dblVal;
            }
        }
        /// <summary>
        /// Lets the analysis run when the CPU core's TypeRun is above 0; without it AfcAnalize
        /// returns early in that case.
        /// </summary>
        internal bool AfcOnInDemo { get; set; }
        /// <summary>
        /// Fetched through Master on every access, so all passes drive whichever interpolator the
        /// CPU currently holds.
        /// </summary>
        internal GalmeNex.PxInterp MyPxInterp
        {
            get { return MyMaster.GetLink.MyCpu.MyPxInterp; }
        }
        /// <summary>
        /// Weight of the new sample in CheckAcc's acceleration smoothing; 0 or below turns
        /// smoothing off. For example, an old value of 100, a new value of 200 and Alpha 0.25 give
        /// 125.
        /// </summary>
        internal double Alpha { get; set; }
        #endregion Internal Property

        #region Private Property
        /// <summary>
        /// Records an axis whose ACC_MAX_ parameter is missing, so GetAccIndex can add it to the
        /// config later.
        /// </summary>
        internal struct _Pars
        {
            internal string _Name;
            internal int _AxisIndex;
        }
        #endregion Private Property

        #region Constructor
        /// <summary>
        /// Sizes the per-axis arrays once, from the config axis count capped at 6, and resolves the
        /// acceleration-limit parameters. InitAfc must still run before any analysis.
        /// </summary>
        internal UsAfc(Master _MyMaster)
        {
            MyMaster = _MyMaster;
            _Naxes = MyMaster.GetLoadConfig.Nassi;
            if (_Naxes > 6) _Naxes = 6;
            _Acc_Max_Index = new int[_Naxes];
            _OldAcc = new int[_Naxes];
            _InitAxes = new int[_Naxes];
            GetAccIndex();
        }

        #endregion Constructor

        #region Init and Close
        /// <summary>
        /// For each axis, looks up ACC_MAX_&lt;axis name&gt;; a lookup that throws marks the axis
        /// -1 and queues a placeholder. When the config is a UsCfg, each queued axis gets a
        /// parameter added, with ACC_LAV as default, a range of 1 to 1000000, and the group of that
        /// axis's VMAX parameter. The index of such an axis stays -1 in this instance, so InitAfc
        /// uses AccLav for it.
        /// </summary>
        void GetAccIndex()
        {
            List<_Pars> _LstPars = new List<_Pars>();
            string _PreStr = "ACC_MAX_";
            string _NamePar = "";
            int _Val;
            for (int n = 0; n < _Naxes; n++)
            {
                try
                {
                    _NamePar = _PreStr + MyMaster.GetLoadConfig.NomiAssi[n];
                    // The value returned here is later used as an index into ParametriM by
                    // InitAfc.
                    MyMaster.GetLoadConfig.GetValueParByName(_NamePar, out _Val);
                    _Acc_Max_Index[n] = _Val;
                }
                catch
                {
                    _Acc_Max_Index[n] = -1;
                    _Pars _MyPars=new _Pars();
                    _MyPars._Name = "ACC_MAX__&_" + n.ToString();
                    _MyPars._AxisIndex = n;
                    _LstPars.Add(_MyPars);
                    continue;
                }
            }
            // Every axis resolved, so the config is left untouched.
            if (_LstPars.Count == 0) return;
            if (MyMaster.GetLoadConfig._IsUsCfg)
            {
                // Group names are collected for every axis, not only the missing ones, so _CatName
                // can be indexed directly by AxisIndex.
                List<string> _CatName = new List<string>();
                for (int n = 0; n < _Naxes; n++)
                {
                    _NamePar="VMAX__&_"+n.ToString();
                    _CatName.Add(MyMaster.GetLoadConfig.GetOriginalGroupName(_NamePar,0));
                }
                    
                for (int p = 0; p < _LstPars.Count; p++)
                {
                    GalmeNex.Gest.LoadConfig.NewPar _MyNewPar = new GalmeNex.Gest.LoadConfig.NewPar();
                    _MyNewPar.Name = _LstPars[p]._Name;
                    _MyNewPar.AxisIndex = _LstPars[p]._AxisIndex;
                    _MyNewPar.CnCaddress = -1;
                    _MyNewPar.DefaultValue = MyMaster.GetLoadConfig.GetValueParByName("ACC_LAV");
                    _MyNewPar.Description = "Acc Max _&_"+_MyNewPar.AxisIndex.ToString();
                    _MyNewPar.Group = _CatName[_MyNewPar.AxisIndex];
                    _MyNewPar.IsEnum = "FALSE";
                    _MyNewPar.MaxValue = 1000000;
                    _MyNewPar.MinValue = 1;
                    _MyNewPar.ParFamily = 0;
                    _MyNewPar.PassWordLevel = 0;
                    _MyNewPar.Transform = 0;
                    MyMaster.GetLoadConfig.AddParamInUsCfg(MyMaster.IndexCn, _MyNewPar, null);
                }
            }
        }
        internal void CloseAfc()
        {

        }
        /// <summary>
        /// Must run before AfcAnalize: it sets the timeout, buffer length, interpolator parameters,
        /// per-axis limits and start point, and clears _First so the next analysis starts from
        /// _InitAxes.
        /// </summary>
        internal void InitAfc()
        {
            // For example, with TauMicro 1000 the cap is 20000 / 1000 = 20 samples.
            _TimeOutBufferMove = (int)(NSECBUFFERTIMEOUT / MyMaster.GetLink.MyCpu.TauMicro);
            _AxisZindex = MyMaster.GetLink.MyCpu.GetAsseZ;

            if (MyMaster.GetLink.MyCpu.GetMyFixed.BufferLen > 0) Tratti = MyMaster.GetLink.MyCpu.GetMyFixed.BufferLen;
            else Tratti = 16;
            SglR = MyMaster.GetLoadConfig.GetValueParByName("SGLR");
            AccLav = MyMaster.GetLoadConfig.GetValueParByName("ACC_LAV");
            SgLp = MyMaster.GetLoadConfig.GetValueParByName("SGLP");
            double _Slp = SgLp;
            _Slp /= 10;

            AxisAccMax = new int[_Naxes];
            for (int n = 0; n < _Naxes; n++)
            {
                // An axis whose parameter could not be resolved takes the general ACC_LAV limit.
                if (_Acc_Max_Index[n] == -1)
                    AxisAccMax[n] = AccLav;
                else
                    AxisAccMax[n] = MyMaster.GetLoadConfig.ParametriM[_Acc_Max_Index[n]].Valore;
                _OldAcc[n] = -1;
                // The current theoretical position is scaled to integer units; for example, 12.5
                // with ResQuote 1000 becomes 12500.
                double dblArray = MyMaster.GetLink.MyCpu.MyGestIO.ReadQuotaTeor(n);
                dblArray *= MyMaster.GetLink.MyCpu.ResQuote;
                _InitAxes[n] = (int)dblArray;
            }
            _First = false;
        }
        #endregion Init and Close

        #region Analisi AFC

        /// <summary>
        /// converte i valori di asse in numeri inetri
        /// </summary>
        /// <param name="_AxesValDouble"></param>
        /// <returns></returns>
        private int[] _GetAxesValInt(double[] _AxesValDouble)
        {
            // Truncates toward zero after scaling; for example, 12.3456 with ResQuote 1000 becomes
            // 12345, and -0.0009 becomes 0.
            int[] _AxesValInt = new int[_AxesValDouble.Length];
            for (int n = 0; n < _AxesValInt.Length; n++)
                _AxesValInt[n] = (int)(_AxesValDouble[n] * MyMaster.GetLink.MyCpu.ResQuote);
            return _AxesValInt;
        }
        /// <summary>
        /// Lowers the speed by how far the acceleration exceeds the limit: Vef - acc + limit. For
        /// example, Vef 500, acc 120 and limit 80 give 460. When the result is 0 or less, the
        /// acceleration itself is returned instead (Vef 30 gives -10, so 120 is returned); CheckAcc
        /// then applies the _Fmin floor.
        /// </summary>
        private int _GetVel(int _CurrentVel, int _AccMaxAxis, int _CurrentAcc)
        {
            int _NewMax = _CurrentVel - _CurrentAcc + _AccMaxAxis;
            if (_NewMax <= 0)
                _NewMax = _CurrentAcc;
            return _NewMax;
        }
        /// <summary>
        /// Controlla che l'accelerazione sia nei limiti
        /// </summary>
        void CheckAcc()
        {
            // int.MinValue means no axis is over its limit; the method then returns without
            // touching any line.
            int _NewMax = int.MinValue;
            int _AccMaxAxis = 0;
            for (int n = 0; n < _Naxes; n++)
            {
                if (_OldAcc[n] != -1 && Alpha > 0)
                {
                    // The smoothed value is written back into the interpolator's Acc array, and it
                    // is also what becomes the next _OldAcc.
                    double dblArray = (_OldAcc[n] * (1 - Alpha)) + (MyPxInterp.Acc[n] * Alpha);
                    MyPxInterp.Acc[n] = (int)dblArray;
                }
                if (MyPxInterp.Acc[n] > AxisAccMax[n])
                {
                    // Keeps the axis with the highest acceleration among those over their own
                    // limit, together with that axis's limit. For example, 120 (limit 100) and 90
                    // (limit 50) both exceed, and 120 wins with limit 100.
                    if (MyPxInterp.Acc[n] > _NewMax)
                    {
                        _NewMax = MyPxInterp.Acc[n];
                        _AccMaxAxis = AxisAccMax[n];
                    }
                }
                _OldAcc[n] = MyPxInterp.Acc[n];
            }
            if (_NewMax == int.MinValue)
                return;
            // Only the first line whose Nlinea equals the interpolator's output line is
            // considered; the method returns after it in every case.
            for (int n = 0; n < MyMaster.GetLink.MyCpu.VarCpu[0].LhK.Count; n++)
            {
                if (MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].Nlinea == MyPxInterp._NlineOut)
                {
                    // A zero Vef, an arc without IncludeArc, and a G0 line are all left alone.
                    if (MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].Vef == 0) return;
                    if (_FastMode == 1)
                    {
                        if (MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].AfcAnalize) return;
                    }
                    if (MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].m_CodeG > 1 && !IncludeArc) return;
                    if (MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].m_CodeG == 0) return;
                    // Speeds are updated only when n > 0, so the first line in the list is never
                    // slowed here.
                    if (n > 0)
                    {
                        // Between two consecutive G1 lines, a long segment can first be split so
                        // the slowdown covers only a short lead-in.
                        if (MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n - 1].m_CodeG == 1 && MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].m_CodeG == 1)
                        {
                            double _XC1 = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n - 1].AxisCounter[0];
                            double _YC1 = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n - 1].AxisCounter[1];
                            double _ZC1;
                            if (MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n - 1].AxisCounter.Length > 2)
                                _ZC1 = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n - 1].AxisCounter[2]; else _ZC1 = 0;
                            double _XC2 = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].AxisCounter[0];
                            double _YC2 = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].AxisCounter[1];
                            double _ZC2;
                            if (MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].AxisCounter.Length > 2)
                                _ZC2 = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].AxisCounter[2]; else _ZC2 = 0;
                            double _dx = Math.Abs(_XC2 - _XC1);
                            double _dy = Math.Abs(_YC2 - _YC1);
                            double _dz = Math.Abs(_ZC2 - _ZC1);
                            double _Len = Math.Sqrt(_dx * _dx + _dy * _dy + _dz * _dz);
                            // Two samples' travel, converted to length units. The split happens
                            // only when that is under a fifth of the segment: with Len 10, vef 500
                            // and ResQuote 1000, the step is 1.0 < 2, so _NSub is 10.
                            double _Step = MyPxInterp.vef * 2;
                            _Step /= MyMaster.GetLink.MyCpu.ResQuote;
                            if (_Step < _Len / 5)
                            {
                                double _Nline = _Len / _Step;
                                int _NSub = (int)_Nline;
                                double[] _Counter = new double[MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].AxisCounter.Length];
                                for (int v = 0; v < _Counter.Length; v++)
                                {
                                    double _C1 = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n - 1].AxisCounter[v];
                                    double _C2 = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].AxisCounter[v];
                                    double _Dc = _C2 - _C1;
                                    // The new point lies 1/_NSub of the way from the previous
                                    // line's end; in the example above, 1 of 10 units.
                                    _Counter[v] = _C1 + (_Dc / _NSub);
                                }
                                Axisc _NewLine=new Axisc();
                                _NewLine.AxisCounter = new double[_Counter.Length];
                                _Counter.CopyTo(_NewLine.AxisCounter,0);

                                _NewLine.ForceG65 = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].ForceG65;
                                _NewLine.IsScarto = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].IsScarto;
                                _NewLine.m_CodeG = 1;
                                _NewLine.Nlinea = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].Nlinea;
                                // SubNline 1000000 tags the inserted line; _Join1 never joins a
                                // line whose SubNline is above 0.
                                _NewLine.SubNline = 1000000;
                                _NewLine.RealActVel = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].RealActVel;
                                _NewLine.RealVel = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].RealVel;
                                _NewLine.SmoothAnalize = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].SmoothAnalize;
                                _NewLine.SpaceFrena = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].SpaceFrena;
                                _NewLine.Vef = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].Vef;
                                _NewLine.Vel = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].Vel;
                                // After the insert, index n is the new line, so the speed update
                                // below lands on it and the matched line keeps its Vel. Interpola
                                // detects the grown list and skips ahead.
                                MyMaster.GetLink.MyCpu.VarCpu[0].LhK.Insert(n, _NewLine);

                            }
                        }
                        // RealActVel records the acceleration that triggered the slowdown; Vel
                        // gets the reduced speed, floored at _Fmin.
                        MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].RealActVel = _NewMax;
                        int _ReturnVal = _GetVel(MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].Vef, _AccMaxAxis, _NewMax);
                        if (_ReturnVal < _Fmin)
                            _ReturnVal = _Fmin;
                        MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].Vel = _ReturnVal;
                    }
                    return;
                }
            }
        }
        /// <summary>
        /// Returns true when any axis other than the two working-plane axes changes from the
        /// previous line (from _AxesVal when _Index is 0), compared in integer units. It returns
        /// false when the CPU uses lineto only or when a plane axis index is above 5.
        /// </summary>
        private bool CrFuoriPiano(Axisc Count, int _Index)
        {
            if (MyMaster.GetLink.MyCpu.UsaPxLinetoOnly)
                return false;
            int[] _MyCount = new int[Count.AxisCounter.Length];
            int _AxisX = MyMaster.GetLink.MyCpu.VarCpu[0].PianoLav[0];
            int _AxisY = MyMaster.GetLink.MyCpu.VarCpu[0].PianoLav[1];
            if (_AxisX > 5 || _AxisY > 5) return false;
            for (int n = 0; n < Count.AxisCounter.Length; n++)
            {
                _MyCount[n] = (int)(Count.AxisCounter[n] * MyMaster.GetLink.MyCpu.ResQuote);
                if (n == _AxisX || n == _AxisY) continue;
                int _LenVal;
                if (_Index == 0)
                    _LenVal = _AxesVal[n];
                    else
                _LenVal = (int)(MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index - 1].AxisCounter[n] * MyMaster.GetLink.MyCpu.ResQuote);
                if (_MyCount[n] != _LenVal)
                    return true;
            }
            return false;
        }
        private bool CrInPiano(Axisc Count, int _Index)
        {
            int[] _MyCount = new int[Count.AxisCounter.Length];
            int _AxisX = MyMaster.GetLink.MyCpu.VarCpu[0].PianoLav[0];
            int _AxisY = MyMaster.GetLink.MyCpu.VarCpu[0].PianoLav[1];
            if (_AxisX > 5 || _AxisY > 5) return false;
            _MyCount[_AxisX] = (int)(Count.AxisCounter[_AxisX] * MyMaster.GetLink.MyCpu.ResQuote);
            if (_MyCount[_AxisX] != MyPxInterp._AxesVal[_AxisX]) return true;
            _MyCount[_AxisY] = (int)(Count.AxisCounter[_AxisY] * MyMaster.GetLink.MyCpu.ResQuote);
            int _LenVal;
            if (_Index == 0)
                _LenVal = _AxesVal[_AxisY];
            else
                _LenVal = MyPxInterp._AxesVal[_AxisY];
            if (_MyCount[_AxisY] != _LenVal)
                return true;
            return false;
        }
        /// <summary>
        /// Inizia alalisi AFC
        /// </summary>
        internal void AfcAnalize()
        {
            AfcAnalize(false);
        }
        /// <summary>
        /// Returns without effect when AfcOn is off, when PreviusLimit is above 10, or during a run
        /// with TypeRun above 0 unless AfcOnInDemo is set. _IsG62 adds a final drain with
        /// acceleration checks.
        /// </summary>
        internal void AfcAnalize(bool _IsG62)
        {
            if (!AfcOn || MyMaster.GetLink.MyCpu.PreviusLimit > 10) return;
            if (MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun > 0 && !AfcOnInDemo)
                return;
            SetInitCount();
            // Set after SetInitCount, so only the first analysis after InitAfc starts from
            // _InitAxes; every later restart, including those inside Interpola, starts from
            // LastCounter.
            _First = true;

            Interpola(MyMaster.GetLink.MyCpu.VarCpu[0].LhK.Count, _IsG62);
        }

        /// <summary>
        /// Restarts the interpolator before a pass, from _InitAxes on the first call after InitAfc
        /// and from the CPU's normalized last counters otherwise. Lines already sent are discarded
        /// with the old state.
        /// </summary>
        private void SetInitCount()
        {
            if (!_First)
            {
                MyPxInterp.StartPxInterp(SgLp, SglR, AccLav, Tratti, _InitAxes, true, true);
                _AxesVal = new int[_Naxes];
                // Gives _AxesVal its own array instead of sharing _InitAxes.
                _InitAxes.CopyTo(_AxesVal, 0);
            }
            else
            {
                Axisc _Counter = MyMaster.GetLink.MyCpu.NormalizeQuote(MyMaster.GetLink.MyCpu.VarCpu[0].LastCounter);
                _AxesVal = _GetAxesValInt(_Counter.AxisCounter);
                MyPxInterp.StartPxInterp(SgLp, SglR, AccLav, Tratti, _AxesVal, true, false);
            }
        }

        private void FreeBuffer(bool _CalcAcc)
        {
            _WaitMove(_CalcAcc);
        }
        /// <summary>
        /// Merges line _Index with the next when both are G1, _Index is neither first nor last, the
        /// line is not a subline, and the in-plane directions prev→this and this→next agree within
        /// 0.001 rad. For example, (0,0)→(1,1)→(2,2) gives equal angles and becomes one line ending
        /// at (2,2). Only the two plane axes of the kept line are overwritten; any other axis keeps
        /// its own end value.
        /// </summary>
        private bool _Join1(int _Index)
        {
            int _Ax1 = MyMaster.GetLink.MyCpu.VarCpu[0].PianoLav[0];
            int _Ax2 = MyMaster.GetLink.MyCpu.VarCpu[0].PianoLav[1];
            if (_Index == MyMaster.GetLink.MyCpu.VarCpu[0].LhK.Count - 1 || _Index == 0) return false;
            if (!(MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].m_CodeG == 1 && MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index + 1].m_CodeG == 1) || MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].SubNline > 0)
                return false;
            double _X1 = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index - 1].AxisCounter[_Ax1];
            double _Y1 = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index - 1].AxisCounter[_Ax2];
            double _X2 = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].AxisCounter[_Ax1];
            double _Y2 = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].AxisCounter[_Ax2];
            // A zero-length step in the plane has no direction, so it is never merged.
            if (Math.Abs(_X2 - _X1) <= 0.000001 && Math.Abs(_Y2 - _Y1) <= 0.000001) return false;
            double _Alpha = Math.Atan2(_Y1 - _Y2, _X1 - _X2);
            _X1 = _X2;
            _Y1 = _Y2;
            _X2 = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index + 1].AxisCounter[_Ax1];
            _Y2 = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index + 1].AxisCounter[_Ax2];
            double _Alpha1 = Math.Atan2(_Y1 - _Y2, _X1 - _X2);
            if (Math.Abs(_Alpha - _Alpha1) > 0.001) return false;
            MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].AxisCounter[_Ax1] = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index + 1].AxisCounter[_Ax1];
            MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].AxisCounter[_Ax2] = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index + 1].AxisCounter[_Ax2];
            MyMaster.GetLink.MyCpu.VarCpu[0].LhK.RemoveAt(_Index + 1);
            return true;
        }
        private void _Join_old(int _Line)
        {
            int _Index = -1;
            for (int n = 0; n < MyMaster.GetLink.MyCpu.VarCpu[0].LhK.Count; n++)
            {
                if (MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].Nlinea == _Line)
                {
                    _Index = n;
                    break;
                }
            }
            if (_Index == -1 || _Index == 0) return;
            if (_Index > 0)
            {
                if (MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index - 1].m_CodeG < 2)
                {
                    double _Tymax = 0;
                    if (MyMaster.GetLink.MyCpu.AxisTang != -1)
                        _Tymax = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index - 1].AxisCounter[MyMaster.GetLink.MyCpu.AxisTang];
                    MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].AxisCounter.CopyTo(MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index - 1].AxisCounter, 0);
                    if (MyMaster.GetLink.MyCpu.AxisTang != -1)
                        MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index - 1].AxisCounter[MyMaster.GetLink.MyCpu.AxisTang] = _Tymax;
                    MyMaster.GetLink.MyCpu.VarCpu[0].LhK.RemoveAt(_Index);
                }
                else if (MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index - 1].m_CodeG > 1)
                {
                    if (_Index == MyMaster.GetLink.MyCpu.VarCpu[0].LhK.Count - 1) return;
                    if (MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index + 1].m_CodeG > 1) return;
                    MyMaster.GetLink.MyCpu.VarCpu[0].LhK.RemoveAt(_Index);
                }
            }
        }

        /// <summary>
        /// Cerca la riga di Nlinea _Line ed elimina il pezzo di tragitto che potrebbe far variare il contorno
        /// </summary>
        /// <param name="_Line"></param>
        private void _Join(int _Line, int _SubNline)
        {
            int _Index = -1;
            for (int n = 0; n < MyMaster.GetLink.MyCpu.VarCpu[0].LhK.Count; n++)
            {
                if (MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].Nlinea == _Line &&
                    MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].SubNline == _SubNline)
                {
                    _Index = n;
                    break;
                }
            }
            if (_Index == -1 || _Index == MyMaster.GetLink.MyCpu.VarCpu[0].LhK.Count - 1) return;
            if (MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index + 1].m_CodeG > 1)
            {
                if (_Index == 0) return;
                if (MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index - 1].m_CodeG > 1) return;
                double _Tymax = 0;
                if (MyMaster.GetLink.MyCpu.AxisTang != -1)
                    _Tymax = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index - 1].AxisCounter[MyMaster.GetLink.MyCpu.AxisTang];
                MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].AxisCounter.CopyTo(MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index - 1].AxisCounter, 0);
                if (MyMaster.GetLink.MyCpu.AxisTang != -1)
                    MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index - 1].AxisCounter[MyMaster.GetLink.MyCpu.AxisTang] = _Tymax;
                MyMaster.GetLink.MyCpu.VarCpu[0].LhK.RemoveAt(_Index);
                return;
            }
            MyMaster.GetLink.MyCpu.VarCpu[0].LhK.RemoveAt(_Index);
        }

        /// <summary>
        /// Groups consecutive short G1 segments into runs whose three-point radius stays within
        /// RadiusPercTollerance of the previous radius. When a run ends, _PutNewVel caps speed over
        /// it. A run ends on a non-G1 line, a stop, a long or null segment, a huge radius, or a
        /// radius jump. Runs too short to judge have their lines marked AfcAnalize so FastMode
        /// skips them.
        /// </summary>
        private void CalcRadiusBySegment()
        {
            int _CountList = MyMaster.GetLink.MyCpu.VarCpu[0].LhK.Count;
            // Fewer than 3 lines cannot give a radius; the loop also stops one short of the end
            // because each step reads line n + 1.
            if (_CountList < 3) return;
            UsPoint3D _Point;
            _Radius = new List<UsPoint3D>();
            double _ErrMax = 0;
            double _dx, _dy, _dz;
            int n;
            bool _Flag=false;
            _LastIndex = 0;
            _RadiusConf = double.MinValue;
            for (n = 0; n < _CountList - 1; n++)
            {
                // Lines already analyzed or flagged Stop 255 break the current run without being
                // added to it.
                if (MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].AfcAnalize ||
                    MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].Stop==255)
                {
                    if (_Radius.Count==0)
                        continue;
                    // Under three points there is no radius, so the points are only marked as
                    // analyzed and discarded.
                    if (_Radius.Count<3)
                    {
                        for (int k = 0; k < _Radius.Count; k++)
                            MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Radius[k].Index].AfcAnalize = true;
                        _ClearListRadius();
                    }
                    else
                        _PutNewVel(_Flag, n);
                    continue;
                }
                if (MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].m_CodeG != 1 || MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].Stop==1)
                {
                    //Cambio direzione Arco o Cambio direzione  Linea ---> Arco o viceversa
                    if (_Radius.Count == 0)
                        continue;
                    if (_Radius.Count < 3)
                    {
                        for (int k = 0; k < _Radius.Count; k++)
                            MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Radius[k].Index].AfcAnalize = true;
                        _ClearListRadius();
                    }
                    else
                        _PutNewVel(_Flag, n);
                    continue;
                }
                double _XC1 = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].AxisCounter[0];
                double _XC2 = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n + 1].AxisCounter[0];
                double _YC1 = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].AxisCounter[1];
                double _YC2 = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n + 1].AxisCounter[1];
                double _ZC1,_ZC2;
                // Z enters the distance only when a Z axis exists and TipoInterpLine is 2;
                // otherwise segments are measured in XY.
                if (_AxisZindex != -1 && MyMaster.GetLink.MyCpu.TipoInterpLine == 2)
                {
                    _ZC1 = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].AxisCounter[2];
                    _ZC2 = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n + 1].AxisCounter[2];
                }
                else
                {
                    _ZC1 = _ZC2 = 0;
                }
                _dx = Math.Abs(_XC2 - _XC1);
                _dy = Math.Abs(_YC2 - _YC1);
                _dz = Math.Abs(_ZC2 - _ZC1);
                double _Distanza = Math.Sqrt(_dx * _dx + _dy * _dy + _dz * _dz);
                // A long or null segment closes the run with a forced flush; with no run open, it
                // is skipped.
                if (_Distanza >= this.MinLenSegmentToArc || _Distanza <= 0.001)
                {
                    if (_Radius.Count == 0)
                        continue;
                    _Flag = true;
                    _PutNewVel(_Flag, n);
                    continue;
                }
                // Each point is the start of segment n, so a run's points are segment starts.
                _Point = new UsPoint3D();
                _Point.X = _XC1;
                _Point.Y = _YC1;
                _Point.Z = _ZC1;
                _Point.Index = n;
                _Radius.Add(_Point);
                if (_Radius.Count < 3)
                    continue;
                // _LastIndex moves one step per new point, so the triples slide: points 0,1,2,
                // then 1,2,3, and so on.
                double _NewRadius = _GetRadius3D(_Radius[_LastIndex], _Radius[_LastIndex + 1], _Radius[_LastIndex + 2]);
                _LastIndex++;
                if (_NewRadius > this.MaxRadiusSegmentToArc*10)
                {
                    if (_Radius.Count == 0)
                        continue;
                    // With at most three points, a huge radius marks them and drops the run
                    // instead of capping speed.
                    if (_Radius.Count <=3)
                    {
                        for (int k = 0; k < _Radius.Count; k++)
                            MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Radius[k].Index].AfcAnalize = true;
                        _ClearListRadius();
                        continue;
                    }
                    _PutNewVel(_Flag, n);
                    continue;
                }
                // The first radius sets the reference and the tolerance; for example, radius 20 at
                // 5% gives _ErrMax 1.0. _ErrMax stays fixed for the rest of the run.
                if (_RadiusConf == double.MinValue)
                {
                    _RadiusConf = _NewRadius;
                    _ErrMax = _RadiusConf * this.RadiusPercTollerance / 100;
                    continue;
                }
                if (Math.Abs(_RadiusConf - _NewRadius) > _ErrMax)
                {
                    // The point that broke the radius is dropped and the run flushed. Stepping n
                    // back lets the loop revisit the same segment as the start of a new run.
                    _Radius.RemoveAt(_Radius.Count - 1);
                    _Flag = true;
                    _PutNewVel(_Flag, n);
                    if (n>0) n--;
                    continue;
                }
                // The reference follows the latest radius, so a slow drift stays accepted while
                // _ErrMax keeps the first radius's tolerance.
                _RadiusConf = _NewRadius;
            }
            // A run still open when the list ends is flushed here, with n equal to the last index.
            if (_Radius.Count>2)
            {
                _Flag = true;
                _PutNewVel(_Flag, n);
            }
        }
        /// <summary>
        /// A non-forced flush needs at least MinSegmentToArc points, a forced one at least 3;
        /// shorter runs are just cleared. It averages Vel over lines from the run's first point up
        /// to n - 1, marks them analyzed and passes the average to _CalculateSpeed. For example,
        /// Vel 300, 320 and 340 give 320.
        /// </summary>
        private void _PutNewVel(bool _FlgForce, int n)
        {
            if (!_FlgForce)
            {
                if (_Radius.Count < MinSegmentToArc)
                {
                    _ClearListRadius();
                    return;
                }
            }
            else if (_Radius.Count<3)
            {
                _ClearListRadius();
                return;
            }
            else
            {
                for (int k = 0; k < _Radius.Count; k++)
                    MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Radius[k].Index].AfcAnalize=true;
                    
            }
            int _VelM = 0;
            int _NVel = 0;
            for (int k = _Radius[0].Index; k < n; k++)
            {
                MyMaster.GetLink.MyCpu.VarCpu[0].LhK[k].AfcAnalize = true;
                _VelM += MyMaster.GetLink.MyCpu.VarCpu[0].LhK[k].Vel;
                _NVel++;
            }
            _VelM /= _NVel;
            _CalculateSpeed(_Radius, _VelM, _Radius[0].Index, n);
            _ClearListRadius();

        }
        private void _ClearListRadius()
        {
            _Radius.Clear();
            _LastIndex = 0;
            _RadiusConf = double.MinValue;
        }
        /// <summary>
        /// Splits the run into _Len / 3 chunks (at least one), each measured through its first,
        /// middle and last point, and writes each valid speed to every line from _InitCount to
        /// _EndCount. Later chunks therefore overwrite the tail written by earlier ones. For
        /// example, 7 points give 2 chunks of 3: points 0,1,3, then 3,4,6.
        /// </summary>
        private void _CalculateSpeed(List<UsPoint3D> _Radius, int _VelM, int _InitCount, int _EndCount)
        {
            int _Len = _Radius.Count;
            int _NCalc = _Len / 3;
            if (_NCalc == 0) _NCalc = 1;
            int _PuntiPerCalc = _Len / _NCalc;
            int _CurPoint = 0;
            int _NextPoint = _PuntiPerCalc;
            if (_NCalc == 1)
                _NextPoint = _Radius.Count - 1;
            int _MidPoint = (_NextPoint - _CurPoint) / 2;
            int _ct = 0;
            while (_ct < _NCalc)
            {
                // The last chunk always reaches the final point, absorbing the remainder of the
                // division.
                if (_ct == _NCalc - 1)
                    _NextPoint = _Radius.Count - 1;
                double _RadiusC = _GetRadius3D(_Radius[_CurPoint], _Radius[_MidPoint], _Radius[_NextPoint]);
                // A skipped chunk does not move the window, so the next pass measures from the
                // same start and middle points.
                if (_RadiusC == double.MinValue||_RadiusC>MaxRadiusSegmentToArc)
                {
                    _ct++;
                    continue;
                }
                int _NewVel = GetVelRadius(_RadiusC, _VelM);
                if (_NewVel == -1)
                {
                    _ct++;
                    continue;
                }
                for (int n = _InitCount; n <= _EndCount; n++)
                    MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].Vel = _NewVel;
                // Each valid chunk moves both the point window and the start of the written line
                // range forward by one chunk length.
                _InitCount += _PuntiPerCalc;
                _CurPoint += _PuntiPerCalc;
                _NextPoint += _PuntiPerCalc;
                _MidPoint += _PuntiPerCalc;
                _ct++;
            }
        }
        /// <summary>
        /// Circumradius of the triangle through three points from its side lengths: abc /
        /// sqrt((a+b+c)(b+c-a)(a+c-b)(a+b-c)); the 2× and /2 cancel. For example, sides 3, 4 and 5
        /// give 60 / 24 = 2.5. Collinear points make the denominator zero and give infinity, which
        /// exceeds the callers' radius limits.
        /// </summary>
        private double _GetRadius3D(UsPoint3D _P1, UsPoint3D _P2, UsPoint3D _P3)
        {
            double _Dx, _Dy, _Dz;
            double _l1, _l2, _l3;
            _Dx = Math.Abs(_P1.X - _P2.X);_Dy = Math.Abs(_P1.Y - _P2.Y);_Dz = Math.Abs(_P1.Z - _P2.Z);
            _Dx *= _Dx;_Dy *= _Dy;_Dz *= _Dz;
            _l1 = Math.Sqrt(_Dx + _Dy+_Dz);
            _Dx = Math.Abs(_P2.X - _P3.X);_Dy = Math.Abs(_P2.Y - _P3.Y);_Dz = Math.Abs(_P2.Z - _P3.Z);
            _Dx *= _Dx;_Dy *= _Dy;_Dz *= _Dz;
            _l2 = Math.Sqrt(_Dx + _Dy+_Dz);
            _Dx = Math.Abs(_P1.X - _P3.X);_Dy = Math.Abs(_P1.Y - _P3.Y);_Dz = Math.Abs(_P1.Z - _P3.Z);
            _Dx *= _Dx;_Dy *= _Dy;_Dz *= _Dz;
            _l3 = Math.Sqrt(_Dx + _Dy+_Dz);
            double _Num = 2 * _l1 * _l2 * _l3;
            double _Den = Math.Sqrt((_l1 + _l2 + _l3) * (_l2 + _l3 - _l1) * (_l1 + _l3 - _l2) * (_l1 + _l2 - _l3));
            double _Raggio = _Num / _Den;
           return _Raggio/2;
          }
        /// <summary>
        /// Restituisce la velocita di avanzamento massima in base al raggio di curvatura
        /// </summary>
        /// <param name="_RadiusC">Raggio di curvatura</param>
        /// <returns></returns>
        private int GetVelRadius(double _RadiusC, int _VelM)
        {
            if ((double.IsNaN(_RadiusC)) )
                return -1;
            if (MyMaster.GetLink.MyCpu.AccRadiusMax <= 0)
                return -1;
            int _NewV,_c;
            _c = _VelM;
            _NewV = Convert.ToInt32(_RadiusC * MyMaster.GetLink.MyCpu.ResQuote);
            if (_NewV == 0)
                return -1;
            // Above 100, the setting encodes the limit as (value - 100) / 10 in floating point.
            // For example, 200 gives a limit of 10; with VelM 400 and r 500, v²/r is 320 > 10, so
            // the speed becomes sqrt(10 × 500) ≈ 71.
            if (MyMaster.GetLink.MyCpu.AccRadiusMax > 100)
            {
                double _dbl = MyMaster.GetLink.MyCpu.AccRadiusMax - 100;
                _dbl /= 10;
                double _dblF = _VelM;
                double _dblR = _NewV;
                double _Acc = (_dblF * _dblF) / _dblR;
                if (_Acc > _dbl)
                {
                    _dblF = Math.Sqrt(_dbl * _dblR);
                    _c = Convert.ToInt32(_dblF);
                }
            }
            else
            {
                // At 100 or below, the setting is the limit itself, in integer math. For example,
                // 50 with VelM 400 and r 500 gives 320 > 50, so the speed becomes sqrt(50 × 500) ≈
                // 158.
                int _AccR = (_VelM * _VelM) / _NewV;
                if (_AccR > MyMaster.GetLink.MyCpu.AccRadiusMax)
                    _c = Convert.ToInt32(Math.Sqrt(
                        (double)((double)MyMaster.GetLink.MyCpu.AccRadiusMax * (double)_NewV)));
            }
            if (_c < 1)
                _c = 1;
            return _c;

        }
        /// <summary>
        /// Restituisce il raggio della circonferenza passante per 3 punti nel piano XY
        /// </summary>
        /// <returns></returns>
        private double _GetRadius(UsPoint3D _P1, UsPoint3D _P2, UsPoint3D _P3)
        {
            double _x, _y, _k1, _k2;
            double _MidX1 = (_P1.X + _P2.X) / 2;
            double _MidY1 = (_P1.Y + _P2.Y) / 2;
            double _MidX2 = (_P2.X + _P3.X) / 2;
            double _MidY2 = (_P2.Y + _P3.Y) / 2;
            if (Math.Abs(_P1.Y - _P2.Y)<0.0001)
            {
                if (Math.Abs(_P3.Y - _P2.Y)<0.0001)
                    return double.MinValue;
                _x = _MidX1;
                _k2 = (_P3.X - _P2.X) / (_P2.Y - _P3.Y);
                _y = _k2 * _x - _k2 * _MidX2 + _MidY2;
            }
            else
            {
                if (Math.Abs(_P3.Y - _P2.Y)<0.0001)
                {
                    _x = _MidX2;
                    _k1 = (_P2.X-_P1.X) / (_P1.Y-_P2.Y);
                    _y = _k1 * _x - _k1 * _MidX1 + _MidY1;
                }
                else
                {
                    _k1 = (_P2.X - _P1.X) / (_P1.Y - _P2.Y);
                    _k2 = (_P3.X - _P2.X) / (_P2.Y - _P3.Y);
                    _x = (_k1 * _MidX1 - _k2 * _MidX2 - _MidY1 + _MidY2) / (_k1 - _k2);
                    _y = _k1 * (_x - _MidX1) + _MidY1;
                }
            }
            _MidY1 = _x - _P1.X;
            _MidX1 = _y - _P1.Y;
            _MidY1 *= _MidY1;
            _MidX1 *= _MidX1;
            _x = Math.Sqrt(_MidY1 + _MidX1);
            return _x;
        }

        private void Interpola(int _Count, bool _IsG62)
        {
            int _CountList=MyMaster.GetLink.MyCpu.VarCpu[0].LhK.Count;
            // Baseline for the sample timeout of this pass.
            int _CurInit = MyPxInterp._Nsample;
            for (int n = 0; n < _CountList; n++)
            {
                if (JoinG1)
                {
                    if (_Join1(n))
                    {
                        _CountList = MyMaster.GetLink.MyCpu.VarCpu[0].LhK.Count;
                        // Restarting at -1 lands on 0 after the increment; the interpolator is
                        // restarted too, because lines already sent no longer match the edited
                        // list.
                        n = -1;
                        SetInitCount();
                        continue;
                    }
                }
                if (!RemoveShort && OnlyJoinAndRemove) continue;
                // The interpolator is stepped before the line is sent, so _ShortLine refers to
                // what the buffer holds so far.
                MyPxInterp.Interpola();
                if (MyPxInterp._ShortLine != -1 && RemoveShort)
                {
                    _Join(MyPxInterp._ShortLine, MyPxInterp._ShortSubNline);
                    // _Join may leave the list unchanged, for example when it keeps a first line
                    // followed by an arc; the pass restarts only when the count really dropped.
                    if (MyMaster.GetLink.MyCpu.VarCpu[0].LhK.Count!=_CountList)
                    {
                        _CountList = MyMaster.GetLink.MyCpu.VarCpu[0].LhK.Count;
                        n = -1;
                        SetInitCount();
                        continue;
                    }
                }
                // Past the sample budget, the remaining lines are left unsent in this pass.
                if (MyPxInterp._Nsample - _CurInit > _TimeOutBufferMove) break;
                byte _ExistBuffer = _PutGcodeLine(n, false);
                // 0 means the buffer refused the line. Stepping n back retries it after the next
                // Interpola call has consumed samples.
                if (_ExistBuffer == 0)
                {
                    n--;
                    continue;
                }
                // A Stop 255 line is turned into Stop 1, and the previous line takes the
                // interpolator's last stop value.
                if (MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].Stop==255)
                {
                    MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].Stop = 1;
                    if (n>0)
                        MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n - 1].Stop = MyPxInterp._LastStop;
                }
            }
            if (CalcRadius) CalcRadiusBySegment();
            if (CalcAcc)
            {
                _CountList = MyMaster.GetLink.MyCpu.VarCpu[0].LhK.Count;
                // The list is replayed once to fill Vef, then braking distances lower speeds, and
                // a second replay runs on the updated speeds before the checked pass.
                _Reinterpolation(_CountList);
                _DecelerationSpace();
                _Reinterpolation(_CountList);
                _CurInit = MyPxInterp._Nsample;
                for (int n = 0; n < _CountList; n++)
                {
                    // Here the line is sent before the step, unlike the first pass, and CheckAcc
                    // runs after each accepted line.
                    if (MyPxInterp._Nsample - _CurInit > _TimeOutBufferMove) break;
                    byte _ExistBuffer = _PutGcodeLine(n, true);
                    MyPxInterp.Interpola();
                    if (_ExistBuffer == 0)
                    {
                        n--;
                        continue;
                    }
                    int _CountBefore = MyMaster.GetLink.MyCpu.VarCpu[0].LhK.Count;
                    CheckAcc();
                    if (MyMaster.GetLink.MyCpu.VarCpu[0].LhK.Count > _CountBefore)
                    {   // CheckAcc ha inserito una riga prima della corrente: salta la riga già inviata
                        _CountList++;
                        n++;
                    }
                }
                // The tail still in the buffer is drained with acceleration checks, so the last
                // lines are also checked.
                _WaitMove(true);
            }

            if (_IsG62)
            {
                _WaitMove(true);
            }

            // At end of program the buffer is drained, with acceleration checks only when CalcAcc
            // is on.
            if (MyMaster.GetLink.MyCpu.VarCpu[0].EndProgram == 1)
                FreeBuffer(CalcAcc);
            // Braking distances are checked on every call, even with CalcAcc off.
            _DecelerationSpace();
        }

        /// <summary>
        /// Reinterpola per calcolare la decelerazione
        /// </summary>
        /// <param name="_CountList"></param>
        private void _Reinterpolation(int _CountList)
        {
            SetInitCount();
            for (int n = 0; n < _CountList; n++)
            {
                byte _ExistBuffer = _PutGcodeLine(n, true);
                MyPxInterp.Interpola();
                if (_ExistBuffer == 0)
                {
                    n--;
                    continue;
                }
            }
            _WaitMove(false);
        }

        /// <summary>
        /// Steps the interpolator while Px_move reports pending motion, optionally running CheckAcc
        /// after each step, and gives up after _TimeOutBufferMove samples.
        /// </summary>
        private void _WaitMove(bool _CheckAcc)
        {
            int _CurInit = MyPxInterp._Nsample;
            while (MyPxInterp.Px_move() != 0)
            {
                MyPxInterp.Interpola();
                if (_CheckAcc) CheckAcc();
                if (MyPxInterp._Nsample - _CurInit > _TimeOutBufferMove) return;
            }
        }
        /// <summary>
        /// Inserisce nel buffer una riga G1 o G0
        /// </summary>
        /// <param name="_Index"></param>
        private byte _PutGcodeLine(int _Index, bool _CalcAcc)
        {
            byte _ExistBuffer = 0;
            _AxesVal = _GetAxesValInt(MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].AxisCounter);
            switch (MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].m_CodeG)
            {
                case 0:
                    // When the acceleration pass sends a G0, the buffer is drained first, with
                    // acceleration checks on what remains.
                    if (_CalcAcc)
                        FreeBuffer(CalcAcc);
                    _ExistBuffer = MyPxInterp.Px_moveto(MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].Vel, 1, _AxesVal,
                        MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].Nlinea,
                        MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].SubNline);
                    break;
                case 1:
                    // G1 dispatch depends on the CPU's TipoInterpLine; 1 and 2 always use
                    // Px_moveto, with modes 0 and 2.
                    switch (MyMaster.GetLink.MyCpu.TipoInterpLine)
                    {
                        case 1:
                            _ExistBuffer = MyPxInterp.Px_moveto(MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].Vel, 0, _AxesVal,
                                MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].Nlinea,
                                MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].SubNline);
                            break;
                        case 2:
                            _ExistBuffer = MyPxInterp.Px_moveto(MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].Vel, 2, _AxesVal,
                                MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].Nlinea,
                                MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].SubNline);
                            break;
                        // Type 3 uses Px_lineto unless another axis leaves the plane, in which
                        // case it uses Px_moveto mode 2.
                        case 3:
                            if (!CrFuoriPiano(MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index], _Index))
                                _ExistBuffer = MyPxInterp.Px_lineto(MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].Vel,
                                    _AxesVal,
                                    MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].Nlinea,
                                    MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].SubNline);
                            else
                            {
                                _ExistBuffer = MyPxInterp.Px_moveto(MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].Vel, 2,
                                    _AxesVal,
                                    MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].Nlinea,
                                    MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].SubNline);
                            }
                            if (_ExistBuffer == 255)
                                _ExistBuffer = MyPxInterp.Px_moveto(MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].Vel, 1,
                                    _AxesVal,
                                    MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].Nlinea,
                                    MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].SubNline);
                            break;
                        default:
                            //provo con px_lineto, prima verifico se non è un fuori piano
                            if (CrFuoriPiano(MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index], _Index))
                                _ExistBuffer = MyPxInterp.Px_moveto(MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].Vel, 1,
                                    _AxesVal,
                                    MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].Nlinea,
                                    MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].SubNline);
                            else
                            {
                                // For the other types: an out-of-plane move and a move with no
                                // in-plane change both use mode 1. ForceG65 and a VelTang of -1
                                // both use mode 3. Only the remaining case uses Px_lineto.
                                if (!CrInPiano(MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index], _Index))
                                    _ExistBuffer = MyPxInterp.Px_moveto(MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].Vel,
                                        1,
                                        _AxesVal,
                                        MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].Nlinea,
                                        MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].SubNline);
                                else
                                {
                                    if (MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].ForceG65)
                                        _ExistBuffer = MyPxInterp.Px_moveto(MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].Vel,
                                            3,
                                            _AxesVal,
                                            MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].Nlinea,
                                            MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].SubNline);
                                    else
                                    {
                                        if (MyMaster.GetLink.MyCpu.MyVarTang.Fvartang.VelTang == -1)
                                            _ExistBuffer = MyPxInterp.Px_moveto(
                                                MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].Vel, 3, _AxesVal,
                                                MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].Nlinea,
                                                MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].SubNline);
                                        else
                                            _ExistBuffer = MyPxInterp.Px_lineto(
                                                MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].Vel, _AxesVal,
                                                MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].Nlinea,
                                                MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].SubNline);
                                    }
                                }
                            }
                            if (_ExistBuffer == 255)
                                _ExistBuffer = MyPxInterp.Px_moveto(MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].Vel, 1,
                                    _AxesVal,
                                    MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].Nlinea,
                                    MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].SubNline);
                            break;
                    }
                    break;
                default:
                    double _CenterI = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].m_Count_I * MyMaster.GetLink.MyCpu.ResQuote;
                    double _CenterJ = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].m_Count_J * MyMaster.GetLink.MyCpu.ResQuote;
                    if (!IncludeArc)
                    {
                        // Without IncludeArc, the CPU derives the arc speed and the line's stored
                        // Vel is ignored.
                        int _MyVel = MyMaster.GetLink.MyCpu.GetVelRadius(MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index]);
                        _ExistBuffer = MyPxInterp.Px_arcto(_MyVel, MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].m_CodeG,
                            _AxesVal, (int)_CenterI, (int)_CenterJ, MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].Nlinea,
                            MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].SubNline);
                    }
                    else
                        _ExistBuffer = MyPxInterp.Px_arcto(MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].Vel,
                            MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].m_CodeG,
                            _AxesVal, (int)_CenterI, (int)_CenterJ, MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].Nlinea,
                            MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].SubNline);
                    break;
            }
            return _ExistBuffer;
        }


        /// <summary>
        /// Qui controlla spazio di frenata
        /// </summary>
        void _DecelerationSpace()
        {
            for (int n = 0; n < MyMaster.GetLink.MyCpu.VarCpu[0].LhK.Count; n++)
            {
                if (MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].Vef == 0 || n == 0)
                    continue;
                if (MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].DecAnalize)
                    continue;
                int _MinVel = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].Vel +
                    ((MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].Vel * 10) / 100);
                // se la velocità in uscita è < max + 10% non si analizza
                if (MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].Vef > _MinVel)
                    _CalcNewVel(n);
            }
        }

        /// <summary>
        /// Ricalcola la velocità corretta rispetto all'accelerazione massima ed allo spazio di frenata della macchina
        /// </summary>
        /// <param name="_Index"></param>
        void _CalcNewVel(int _Index)
        {
            double _Space,_Len,_Totale,_LenOld;
            int _sg = _Index;
            _Totale = 0;
            while (true)
            {
                _Space = _GetSpace(MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index - 1].Vef, MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_sg].Vel);
                _Len = _GetLen(_Index);
                // At _Index 1 no earlier segment exists, so _LenOld is 0 and the previous line is
                // always lowered when the space is positive.
                if (_Index > 1)
                    _LenOld = _GetLen(_Index - 1);
                else
                    _LenOld = 0;
                _Totale += _Len;
            if (_LenOld < _Space)
                {
                    // This space uses the current line's Vel, while the stop test above uses the
                    // Vel of the line where the walk began. For example, space 3.2, SystemAcc 100
                    // and Vel 600 give sqrt(640 + 360000) ≈ 601.
                    double _Spacep = _GetSpace(MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index - 1].Vef, MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].Vel);
                    double _Vd = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].Vel;
                    double _Norm = _Spacep * 2 * MyMaster.GetLink.MyCpu.SystemAcc + (_Vd * _Vd);
                    _Norm = Math.Sqrt(Math.Abs(_Norm));
                    MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index - 1].Vel = Convert.ToInt32(_Norm);
                    MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index - 1].DecAnalize = true;
                }
                //Decremento l'indice
                _Index--;
            if (_Index==0) break;
            if (_Totale >= _Space) break;
            }
        }

        /// <summary>
        /// Restituisce la lunghezza del segmento index.Dipende da quanti assi sono abilitati
        /// </summary>
        /// <param name="_Index"></param>
        /// <returns></returns>
        double _GetLen(int _Index)
        {
            // Euclidean distance from the previous line's end over at most the first three axes;
            // _Index must be at least 1.
            int _le = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].AxisCounter.Length;
            if (_le > 3) _le = 3;
            double[] _k = new double[_le];
            double _Len = 0;
            for (int n = 0; n < _le; n++)
            {
                _k[n] = Math.Abs(MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index].AxisCounter[n] -
                    MyMaster.GetLink.MyCpu.VarCpu[0].LhK[_Index - 1].AxisCounter[n]);
                _k[n] *= _k[n];
                _Len += _k[n];
            }
            _Len = Math.Sqrt(_Len);
            return _Len;
        }
        /// <summary>
        ///        //V22-V21/2*Armax
        /// </summary>
        /// <param name="_StartVel"></param>
        /// <param name="_StopVel"></param>
        /// <returns></returns>
        double _GetSpace(int _StartVel, int _StopVel)
        {
            // Braking distance |v1² - v2²| / (2 × SystemAcc), converted to length units by
            // dividing by ResQuote. For example, 1000 to 600 with SystemAcc 100 and ResQuote 1000
            // gives 640000 / 200 / 1000 = 3.2. The absolute value makes the order of the two
            // speeds irrelevant.
            double _DVstrt = _StartVel, _DVstp = _StopVel;
            double _Space = (_DVstrt * _DVstrt - _DVstp * _DVstp) / (2 * MyMaster.GetLink.MyCpu.SystemAcc);
            _Space /= MyMaster.GetLink.MyCpu.ResQuote;
            _Space = Math.Abs(_Space);
            return _Space;
        }
        #endregion Analisi AFC
    }
}

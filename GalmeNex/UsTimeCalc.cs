/*
 * Estimates a part program's cycle time by driving the PxInterp interpolator in calculation mode
 * instead of moving real axes, summing its sample count and adding G4 dwell time. Init must run
 * first: it snapshots the current axis positions, picks how many segments the interpolator buffers
 * and how far to advance after each move, and starts the interpolator. The G-code handlers then
 * queue rapid, linear and arc moves and advance the interpolation, while SetPercento reports
 * progress in 10% steps. End drains the remaining motion and raises EndCalcTime; events are
 * marshalled through MyMaster.mContext.
 */
using System;

namespace GalmeNex {
    /// <summary>
    /// Classe gestione calcolo tempo ciclo
    /// Tramite evento su StartCalcTime pulire il plot della simulazione
    /// Tramite evento CalcTimePerc mostrare la % aggiornata.
    /// Tramite evento EndCalcTime mostrare il tempo calcolato.
    /// </summary>
    public class UsTimeCalc {
        private Master MyMaster;
        internal PxInterp CalcPxInterp;
        /// <summary>
        /// Start position of each axis, copied from _QuoteTeor in Init and passed to StartPxInterp.
        /// </summary>
        private int[] _InitAxes;

        /// <summary>
        /// Progress counters: NeventLine is one tenth of the program's lines, ParzLine the lines
        /// advanced since the last step, LastLine the last line seen, and TotalPerc the percentage
        /// already reported.
        /// </summary>
        private int NeventLine;
        private int ParzLine;
        private int LastLine;
        private int TotalPerc;

        /// <summary>
        /// Segment count handed to StartPxInterp; _GetTratti is how many StepLine calls PutBuffer
        /// makes after a move that returns false. Both are set by SetTime.
        /// </summary>
        private int Tratti;
        private int _Naxes;
        private int _TimeCalcPrecision;
        private int _G4Time = 0;
        private int _GetTratti = 16;

        public event EventHandler StartCalcTime;
        public event EventHandler<PercArgs> CalcTimePerc;
        public event EventHandler EndCalcTime;

        internal UsTimeCalc(Master _MyMaster) {
            MyMaster = _MyMaster;
            CalcPxInterp = new PxInterp(MyMaster);
            TimeCalcPrecision = 0;   // default = Auto
        }
        /// <summary>
        /// Get or Set velocità sumulazione rispetto a reale (in % default=1)
        /// </summary>
        public int SpeedRealSimulation {
            get { return CalcPxInterp.RealSmulationSpeed; }
            // Only zero is replaced by 1; negative values are stored unchanged.
            set {
                if (value == 0)
                    value = 1;
                CalcPxInterp.RealSmulationSpeed = value;
            }
        }
        /// <summary>
        /// Get or Set precisione calcolo tempo (default=0 auto), valori fuori da 0..5 diventano 1
        /// </summary>
        public int TimeCalcPrecision {
            get { return _TimeCalcPrecision; }
            set {
                if (value < 0 || value > 5)
                    value = 1;
                _TimeCalcPrecision = value;
            }
        }
        /// <summary>
        /// Resolved through MyMaster.GetLink on every access rather than cached.
        /// </summary>
        private Vcpu MyCpu {
            get {
                return MyMaster.GetLink.MyCpu;
            }
        }
        /// <summary>
        /// Ritorna il tempo calcolato
        /// </summary>
        public int TotalTime {
            // Sample count times TauMicro/1000, plus the dwell. _G4Time is divided as an integer,
            // so 1500 adds 1 and 999 adds 0. Example: 5000 samples with TauMicro 2000 and _G4Time
            // 1500 give 10000 + 1 = 10001.
            get {
                double number = CalcPxInterp._Nsample;
                number *= MyCpu.TauMicro / 1000d;
                number += _G4Time / 1000;  // g4
                return Convert.ToInt32(number);
            }
            // The assigned value is ignored: any assignment clears both the dwell total and the
            // interpolator's sample count, which is how Init resets the time.
            set {
                _G4Time = 0;
                CalcPxInterp._Nsample = 0;
            }
        }

        /// <summary>
        /// Positions come from _Pcf, or from _RtcpAxes while R-TCP is on; UsRtcp.IsoG104 seeds
        /// _RtcpAxes by copying _Pcf. The cast truncates toward zero, so 12.9 becomes 12 and -12.9
        /// becomes -12.
        /// </summary>
        internal int[] ReadQuote(int _Naxis) {
            int[] values = new int[_Naxis];
            for (int i = 0; i < _Naxis; i++) {
                double _value;
                if (!MyMaster.MyUsRtcp._RtcpIsEnabled)
                    _value = CalcPxInterp._Pcf[i];
                else
                    _value = CalcPxInterp._RtcpAxes[i];
                values[i] = (int)_value;
            }
            return values;
        }
        /// <summary>
        /// incremento percentuale ogni 10% sulle line totali
        /// </summary>
        /// <param name="ActLine"></param>
        private void SetPercento(int ActLine) {
            if (CalcTimePerc == null) // evento non agganciato
                return;
            ParzLine += ActLine - LastLine;
            LastLine = ActLine;
            if (ParzLine >= NeventLine) {
                ParzLine -= NeventLine;
                int newTotal = TotalPerc + 10;
                if (newTotal > 100)
                    newTotal = 100;
                TotalPerc = newTotal;
                // Post does not wait, and the lambda reads TotalPerc when the context runs it, not
                // when it is posted.
                MyMaster.mContext.Post(o => CalcTimePerc.Invoke(this, new PercArgs(TotalPerc)), null);
            }
        }

        public void GoEventStartCalcTime() {
            if (StartCalcTime != null) {
                // Send blocks until the handlers have run, so listeners can clear the plot before
                // any progress is reported. EventArgs is passed as null.
                MyMaster.mContext.Send(o => StartCalcTime.Invoke(this, null), null);
            }
        }

        /// <summary>
        /// _Value is not used.
        /// </summary>
        public void GoEventEndCalcTime(int _Value) {

            if (EndCalcTime != null) {
                MyMaster.mContext.Send(o => EndCalcTime.Invoke(this, null), null);
            }

        }

        internal void End() {
            // Drains the interpolator so the last moves are counted before the end event.
            // CalcTimeInProgress is cleared only after the synchronous handlers return, so they
            // still see it as true.
            Px_Move();
            int test = TotalTime;
            GoEventEndCalcTime(100);
            CalcTimeInProgress = false;
        }

        private void SetTime(int _Value) {

            // Base segment count is the fixed buffer length, or 16 when it is zero. With base 16:
            // level 1 gives Tratti 32 and _GetTratti 16, level 2 gives 32 and 6 (integer 32/5),
            // level 3 gives 16 and 4, level 4 gives 16 and 2, and level 5 gives 16 and 1.
            if (MyMaster.GetLink.MyCpu.GetMyFixed.BufferLen > 0)
                Tratti = MyMaster.GetLink.MyCpu.GetMyFixed.BufferLen;
            else
                Tratti = 16;
            switch (_Value) {
                case 1:
                    Tratti *= 2;
                    _GetTratti = Tratti / 2;
                    break;
                case 2:
                    Tratti *= 2;
                    _GetTratti = Tratti / 5;
                    break;
                case 3:
                    _GetTratti = Tratti / 4;
                    break;
                case 4:
                    _GetTratti = 2;
                    break;
                case 5:
                    _GetTratti = 1;
                    break;
            }
        }
        private void GetAutoTime() {
            // Shorter programs get a higher level, so fewer steps per move: up to 3000 lines is
            // level 5, and 8000 lines falls in the 6000 to 12000 band and gets level 3. Over 20000
            // lines is level 1.
            if (MyMaster.MyInterface.NewComp.TotalCodeLine <= 3000)
                SetTime(5);
            else if (MyMaster.MyInterface.NewComp.TotalCodeLine > 3000 && MyMaster.MyInterface.NewComp.TotalCodeLine <= 6000)
                SetTime(4);
            else if (MyMaster.MyInterface.NewComp.TotalCodeLine > 6000 && MyMaster.MyInterface.NewComp.TotalCodeLine <= 12000)
                SetTime(3);
            else if (MyMaster.MyInterface.NewComp.TotalCodeLine > 12000 && MyMaster.MyInterface.NewComp.TotalCodeLine <= 20000)
                SetTime(2);
            else
                SetTime(1);
        }

        public bool CalcTimeInProgress {
            get;
            set;
        }

        internal void Init() {

            // The flag is raised before any setup, so it is already true while StartCalcTime
            // handlers run.
            CalcTimeInProgress = true;
            ParzLine = 0;
            LastLine = 0;
            TotalPerc = 0;
            if (TimeCalcPrecision > 0)
                SetTime(TimeCalcPrecision);  // da parametro globale
            else
                GetAutoTime();   // auto

            _Naxes = MyMaster.GetLoadConfig.Nassi;
            // At most 6 axes take part in the calculation, whatever Nassi says.
            if (_Naxes > 6)
                _Naxes = 6;
            _InitAxes = new int[_Naxes];

            int ValSGLR = MyMaster.GetLoadConfig.GetValueParByName("SGLR");
            int ValAccLav = MyMaster.GetLoadConfig.GetValueParByName("ACC_LAV");
            int ValSGLP = MyMaster.GetLoadConfig.GetValueParByName("SGLP");
            double InitAxis;

            _G4Time = 0;
            // SetInitCnt runs in normal mode, so counters start at the real theoretical positions.
            // Only then is TypeRun switched to calculation mode.
            MyCpu.MyCpuCore.TypeRun = VcpuCore.TYPE_RUN_NORMAL;
            for (int x = 0; x < _Naxes; x++) {
                _InitAxes[x] = MyCpu._QuoteTeor[x];
                InitAxis = _InitAxes[x];
                InitAxis /= MyCpu.ResQuote;
                MyCpu.SetInitCnt(InitAxis, x, 0);
            }
            MyCpu.MyCpuCore.TypeRun = VcpuCore.TYPE_RUN_CALC_TIME;   // moto rapido

            MyCpu.MyUsAfc.InitAfc();   // _TimeOutBufferMove usato da Px_Move (0 se G66 mai eseguito)
            // Clears samples and dwell before StartPxInterp, so nothing from an earlier run is
            // counted.
            TotalTime = 0;
            CalcPxInterp.StartPxInterp(ValSGLP, ValSGLR, ValAccLav, Tratti, _InitAxes, true, true);
            NeventLine = MyMaster.MyInterface.NewComp.TotalCodeLine / 10;  // 10% dist
            GoEventStartCalcTime();
        }

        /// <summary>
        /// Stop immediato calcolo
        /// </summary>
        public void StopCalcAndRealSimulation() {
            CalcPxInterp.Stop();
        }

        /// <summary>
        /// G17 selezione piano XY
        /// </summary>
        internal void IsoG17() {
            // Plane changes are ignored while IfMove is set. G17, G18 and G19 select the axis
            // pairs 0-1, 0-2 and 1-2 in both PianoLav and the interpolator, and clear AttivaCorrL.
            if (MyCpu.MyGestGcode.IfMove)
                return;
            MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[0] = 0;
            MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[1] = 1;
            CalcPxInterp.Px_setpiano(0, 1);
            MyCpu.AttivaCorrL = false;
        }
        /// <summary>
        /// G18 selezione piano XZ
        /// </summary>
        public void IsoG18() {
            if (MyCpu.MyGestGcode.IfMove)
                return;
            MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[0] = 0;
            MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[1] = 2;
            CalcPxInterp.Px_setpiano(0, 2);
            MyCpu.AttivaCorrL = false;
        }
        /// <summary>
        /// G19 selezione piano YZ
        /// </summary>
        public void IsoG19() {
            if (MyCpu.MyGestGcode.IfMove)
                return;
            MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[0] = 1;
            MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[1] = 2;
            CalcPxInterp.Px_setpiano(1, 2);
            MyCpu.AttivaCorrL = false;
        }

        /// <summary>
        /// G70 selezione piano generico
        /// </summary>
        public void IsoG70() {
            if (MyCpu.MyGestGcode.IfMove)
                return;
            // Both plane indices are read from the program stream and stored in PianoLav before
            // the check, so an index above 5 leaves PianoLav changed while the interpolator plane
            // and AttivaCorrL stay as they were.
            MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[0] = MyCpu.FetchByte;
            MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[1] = MyCpu.FetchByte;
            sbyte Pa = (sbyte)MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[0];
            sbyte Pb = (sbyte)MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[1];
            if (Pa > 5 || Pb > 5)   // error
                return;
            CalcPxInterp.Px_setpiano(Pa, Pb);
            MyCpu.AttivaCorrL = false;
        }

        internal void IsoG4() {
            // Pops the dwell operand and stores it times 1000, truncated: 1.5 becomes 1500.
            _G4Time += (int)(MyCpu.MyCpuCore.MyStack.Pop() * 1000);
        }
        /// <summary>
        /// G62 termina percorso lhk
        /// </summary>
        internal void IsoG62() {
            // When ProfLhk is above 1, the lookahead is cleared and the program counter is stepped
            // back so G62 runs again after one line of interpolation. When the interpolator
            // reports 0, the saved ProfLhk is restored. Otherwise the counter is stepped back
            // again and Px_Move drains the motion first.
            if (MyCpu.VarCpu[MyCpu.ActualCpu].ProfLhk > 1) {
                MyCpu.MyClearLhk.Invoke();
                MyCpu.VarCpu[MyCpu.ActualProcess].ProgramCounter--;
                StepLine();
            } else if (CalcPxInterp.Px_move() == 0) {
                MyCpu.VarCpu[MyCpu.ActualCpu].ProfLhk = MyCpu.VarCpu[MyCpu.ActualCpu].SaveProfLhk;
            } else {
                MyCpu.VarCpu[MyCpu.ActualProcess].ProgramCounter--;
                Px_Move();
            }
        }

        /// <summary>
        /// G0 rapido
        /// </summary>
        /// <returns></returns>
        internal bool EseguiG0(Axisc Count) {
            bool _res = _EseguiG0(Count);
            SetPercento(Count.Nlinea);
            return _res;
        }
        private bool _EseguiG0(Axisc Count) {
            // Pending motion is drained before the rapid is queued. This must come before the acc
            // assignment below, because Px_Move ends by resetting acc to AccLav.
            Px_Move();

            byte ret;
            int Speed = MyCpu.CalcolaVelG0(Count);

            MyCpu.ConvAssi(Count);
            CalcPxInterp.acc = (int)MyCpu.AccG0;

            ret = CalcPxInterp.Px_moveto(Speed, 1, MyCpu.AxisReal, Count.Nlinea, Count.SubNline);
            // Only return code 1 counts as queued and sets AttMov. Any other code returns false.
            if (ret == 0)
                return false;
            else if (ret == 1) {
                MyCpu.VarCpu[0].AttMov = true;
                return true;
            } else
                return false;
        }
        /// <summary>
        /// G[0-1], G[61-63-64]
        /// </summary>
        /// <returns></returns>
        internal bool EseguiG1(Axisc Count) {
            bool _res = _EseguiG1(Count);
            // When the move is not accepted, the interpolation is advanced by _GetTratti lines to
            // make room before the caller retries.
            if (!_res)
                PutBuffer(_GetTratti);
            SetPercento(Count.Nlinea);
            return _res;
        }
        /// <summary>
        /// forza reset lina interp visto che il tempo di ciclo potrebbe essere non correttamente conteggiato.
        /// </summary>
        internal byte Px_Move() {
            // Interpolates while Px_move reports nonzero, but stops once more than
            // _TimeOutBufferMove samples have been added since entry. With a timeout of 0 it stops
            // as soon as the sample count has grown at all. It always returns 0.
            int gotLine = CalcPxInterp._Nsample;
            while (CalcPxInterp.Px_move() != 0) {
                CalcPxInterp.Interpola();
                if (CalcPxInterp._Nsample - gotLine > MyCpu.MyUsAfc._TimeOutBufferMove) {  // forza reset linea visto che il tempo di ciclo potrebbe essere non correttamente conteggiato.
                    break;
                }
            }
            CalcPxInterp.acc = (int)MyCpu.AccLav;
            return 0;
        }
        private bool _EseguiG1(Axisc Count) {
            Count.Vel = MyCpu.CalcolaVelG1(Count);

            MyCpu.ConvAssi(Count);
            int Speed = Count.Vel;
            byte ret;

            // When ActualCpu is 1, the move is queued in mode 1 and VarCpu[1].AttMov is set. The
            // other branches set VarCpu[0].
            if (MyCpu.ActualCpu == 1) {   // spindle
                MyCpu.VarCpu[1].AttMov = true;
                ret = CalcPxInterp.Px_moveto(Speed, 1, MyCpu.AxisReal, Count.Nlinea, Count.SubNline);
                if (ret == 0)
                    return false;
                else if (ret == 1)
                    return true;
                else
                    return false;
            } else if (MyCpu.TipoInterpLine == 1) {   // lineare puro
                MyCpu.VarCpu[0].AttMov = false;
                ret = CalcPxInterp.Px_moveto(Speed, 0, MyCpu.AxisReal, Count.Nlinea, Count.SubNline);
                if (ret == 0)
                    return false;
                else if (ret == 1)
                    return true;
                else
                    return false;
            } else if (MyCpu.TipoInterpLine == 2) {   // F solo su queotaaxis
                MyCpu.VarCpu[0].AttMov = false;
                ret = CalcPxInterp.Px_moveto(Speed, 2, MyCpu.AxisReal, Count.Nlinea, Count.SubNline);
                if (ret == 0)
                    return false;
                else if (ret == 1)
                    return true;
                else
                    return false;
            } else if (MyCpu.TipoInterpLine == 3) {
                // Type 3 uses Px_lineto unless CrFuoriPiano is true, in which case Px_moveto runs
                // in mode 2. A 255 from either call is retried once with Px_moveto in mode 1.
                if (!MyCpu.CrFuoriPiano(Count))
                    ret = CalcPxInterp.Px_lineto(Speed, MyCpu.AxisReal, Count.Nlinea, Count.SubNline);
                else
                    ret = CalcPxInterp.Px_moveto(Speed, 2, MyCpu.AxisReal, Count.Nlinea, Count.SubNline);
                if (ret == 255)
                    ret = CalcPxInterp.Px_moveto(Speed, 1, MyCpu.AxisReal, Count.Nlinea, Count.SubNline);
                if (ret == 1)
                    return true;
                else
                    return false;
            } else {
                // Px_moveto in mode 1 is used when CrFuoriPiano is true or CrInPiano is false.
                // Mode 3 is used for ForceG65 or when VelTang is -1. Otherwise Px_lineto is used,
                // and a 255 from any call is retried with Px_moveto in mode 1.
                if (MyCpu.CrFuoriPiano(Count))
                    ret = CalcPxInterp.Px_moveto(Speed, 1, MyCpu.AxisReal, Count.Nlinea, Count.SubNline);
                else if (!MyCpu.CrInPiano(Count))
                    ret = CalcPxInterp.Px_moveto(Speed, 1, MyCpu.AxisReal, Count.Nlinea, Count.SubNline);
                else if (Count.ForceG65)
                    ret = CalcPxInterp.Px_moveto(Speed, 3, MyCpu.AxisReal, Count.Nlinea, Count.SubNline);
                else if (MyCpu.MyVarTang.Fvartang.VelTang == -1)   // NON permette trasformazione tangenziale
                    ret = CalcPxInterp.Px_moveto(Speed, 3, MyCpu.AxisReal, Count.Nlinea, Count.SubNline);
                else
                    ret = CalcPxInterp.Px_lineto(Speed, MyCpu.AxisReal, Count.Nlinea, Count.SubNline);
                if (ret == 255)
                    ret = CalcPxInterp.Px_moveto(Speed, 1, MyCpu.AxisReal, Count.Nlinea, Count.SubNline);

                if (ret == 0)
                    return false;
                else if (ret == 1) {
                    // After a successful move, AttMov is set only when InterpolaVeloce is off.
                    if (MyCpu.VarCpu[0].InterpolaVeloce) // G06
                        MyCpu.VarCpu[0].AttMov = false;
                    else
                        MyCpu.VarCpu[0].AttMov = true;
                    return true;
                } else
                    return false;
            }
        }
        /// <summary>
        /// G[2-3]
        /// </summary>
        /// <returns></returns>
        internal bool EseguiG2G3(Axisc Count, int CodeG) {
            bool _res = _EseguiG2G3(Count, CodeG);
            if (!_res)
                PutBuffer(_GetTratti);
            SetPercento(Count.Nlinea);
            return _res;
        }
        internal bool _EseguiG2G3(Axisc Count, int CodeG) {
            byte ret;

            int Ctemp, Xt;
            // If the centre cannot be resolved, ERROR_ARCO is set and nothing is queued.
            if (!MyCpu.ConvCentro(Count, out Xt, out Ctemp, CodeG)) {
                MyCpu.RunTimeError = Vcpu.ERROR_ARCO;
                return false;
            }
            int NewSpeed = MyCpu.GetVelRadius(Count);

            ret = CalcPxInterp.Px_arcto(NewSpeed, (byte)CodeG, MyCpu.AxisReal, Xt, Ctemp, Count.Nlinea, Count.SubNline);
            if (ret == 0)
                return false;
            else if (ret == 1) {
                if (MyCpu.VarCpu[0].InterpolaVeloce) // G06
                    MyCpu.VarCpu[0].AttMov = false;
                else
                    MyCpu.VarCpu[0].AttMov = true;
                return true;
            } else {
                MyCpu.RunTimeError = Vcpu.ERROR_ARCO;
                return false;
            }
        }
        private void PutBuffer(int _Count) {
            // Makes up to _Count steps and stops early once StepLine reports that nothing is
            // pending. A zero or negative count does nothing.
            if (_Count <= 0)
                return;
            for (int x = 0; x < _Count; x++) {
                if (!StepLine())
                    return;
            }
        }
        private bool StepLine() {
            // Interpolates until the output line number changes or Px_move reports 0. The return
            // value tells whether motion is still pending.
            int ActLine = CalcPxInterp._NlineOut;
            for (; ; ) {
                CalcPxInterp.Interpola();
                if (CalcPxInterp._NlineOut != ActLine || CalcPxInterp.Px_move() == 0)
                    break;
            }
            if (CalcPxInterp.Px_move() != 0)
                return true;
            else
                return false;
        }
    }
    /// <summary>
    /// event perc argument
    /// </summary>
    public class PercArgs : EventArgs {
        /// <summary>
        /// Carries the cumulative percentage, which SetPercento raises in steps of 10 up to 100.
        /// </summary>
        public PercArgs(int value) {
            Percentage = value;
        }
        public int Percentage {
            get;
            set;
        }
    }
}

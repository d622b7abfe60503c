/*
 * Executes the G codes of an interpreted part program on a Vcpu. Each IsoG method applies one code
 * by changing modal state held on the Vcpu and its per-CPU VarCpu entries (plane, absolute or
 * incremental mode, mirroring, scaling, compensation, zeros, offsets, interrupts, axis coupling),
 * and in normal runs it also writes values to fixed addresses through Master.GetLink. The Set...
 * methods turn programmed coordinates and arc words into counter values, applying scaling, inch
 * conversion, axis swapping, mirroring and relative mode in a fixed order. Block words reach
 * handlers through SetParz1 to SetParz11, which fill ParzVar with double.MinValue meaning "not
 * given", and through SetExtendedG, whose value GetCodeGExt reads once and resets to -1. Handlers
 * that must wait for motion test IfMove, which steps the ProgramCounter back so the instruction
 * runs again on a later pass; Demo and Sim variants update the simulation view.
 */
using System;
using System.Collections.Generic;
using Compiler;

namespace GalmeNex {
    /// <summary>
    /// Works on the Master and Vcpu passed to the constructor. Only the insert flags, the G108 swap
    /// list, the saved G107 flag, the G49 axis mask and the two timeout deadlines are kept on this
    /// object; everything else is read from and written to those two objects.
    /// </summary>
    public class VcpuGestGcode {
        /// <summary>
        /// Holds the EnableAllInterrupt value saved by G107 with parameter 2, which parameter 3
        /// restores. It starts false, so a restore with no earlier save turns all interrupts off.
        /// </summary>
        internal bool _SaveG107;

        internal bool InsertR = false;
        internal bool InsertI = false;
        internal bool InsertJ = false;

        private Master MyMaster;
        private Vcpu MyCpu;
        /// <summary>
        /// Both timeouts are absolute deadlines on the Master.TotalMillisec clock. They are set
        /// when a home or an enable command is started and are compared on each polling pass of
        /// IsoG71 and _IsoG71.
        /// </summary>
        private int TimeOutHome;
        private int TimeOutEnable;

        /// <summary>
        /// Holds the axis pairs currently exchanged by G108.7, each as a master and slave index. It
        /// is used to reject a pair that overlaps an active one, to undo a single pair with G108.8,
        /// and to undo every pair with G108.9 or _ResetAllaChange.
        /// </summary>
        internal List<G108ChangeUs> MyG108ChangeUs = new List<G108ChangeUs>();

        /// <summary>
        /// This is a bit mask with bit i set for each axis given in the last plain G49. G49.1
        /// applies it again without new words.
        /// </summary>
        private int m_G49Axes = 0;

        public VcpuGestGcode(Master master, Vcpu cpu) {
            MyMaster = master;
            MyCpu = cpu;
        }

        public int G49Axes {
            get { return m_G49Axes; }
        }

        public void SetCountI(double Val) {
            //Correzione G5battutaIncrociata
            if (MyMaster.GetLoadConfig.StandardIJ) {
                // StandardIJ is cleared around the call because SetCountJ runs the same plane
                // test. Left on, the two methods would keep calling each other without end. The
                // flag is set back to true afterwards, not to a saved value.
                if (MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[0] == 1 && MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[1] == 2) {
                    MyMaster.GetLoadConfig.StandardIJ = false;
                    SetCountJ(Val);
                    MyMaster.GetLoadConfig.StandardIJ = true;
                    return;
                }
            }

            // ScambioXY is cleared during the call for the same reason. SetCountJ then stores the
            // value as Count_J, and the flag is restored afterwards.
            if (MyCpu.VarCpu[MyCpu.ActualCpu].ScambioXY) {
                MyCpu.VarCpu[MyCpu.ActualCpu].ScambioXY = false;
                SetCountJ(Val);
                MyCpu.VarCpu[MyCpu.ActualCpu].ScambioXY = true;
            }
            else {
                // GetScaling is applied about the centre of axis PianoLav[0]. For example, centre
                // 10, ratio 2 and I = 15 give (15 - 10) * 2 + 10 = 25.
                if(MyCpu.Scaling)Val=GetScaling(MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[0], Val);
                // When Metriche is false the value is taken as inches: 1.5 becomes 38.1.
                if (!MyCpu.Metriche) Val *= 25.4;
                if (MyCpu.VarCpu[MyCpu.ActualCpu].SpeculaAsseX) Val = -Val;
                MyCpu.Count_I = Val;
                MyCpu.Count_R = double.MaxValue;
                InsertI = true;
            }
        }

        /// <summary>
        /// Routes the K word by the active plane. In (0,1) it is ignored. In (0,2) it goes to
        /// SetCountJ as the second plane word. In (1,2) it also goes to SetCountJ, but with
        /// StandardIJ forced off so it is not redirected to I.
        /// </summary>
        public void SetCountK(double _Val) {
            //Nel Piano X-Y lavora insieme a J
            if (MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[0] == 0 && MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[1] == 1) return;

            //Nel Piano X-Z viene usato K risp a Z
            if (MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[0] == 0 && MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[1] == 2) {
                // Plane (0,2) does not match the (1,2) test inside SetCountJ, so K becomes Count_J
                // unless ScambioXY sends it to Count_I.
                SetCountJ(_Val);
            }

            //Nel Piano Y-Z viene usato K risp a X
            if (MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[0] == 1 && MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[1] == 2) {
                //Correzione G5battutaIncrociata

                bool Save = MyMaster.GetLoadConfig.StandardIJ;
                // The previous StandardIJ value is saved and restored here, not forced back to
                // true as SetCountI and SetCountJ do, so a configuration with StandardIJ off stays
                // off.
                MyMaster.GetLoadConfig.StandardIJ = false;
                SetCountJ(_Val);
                MyMaster.GetLoadConfig.StandardIJ = Save;
            }
        }

        /// <summary>
        /// This is the counterpart of SetCountI for the second plane axis. It scales about
        /// PianoLav[1], mirrors with SpeculaAsseY and stores Count_J. Unlike SetCountI, it leaves
        /// Count_R untouched.
        /// </summary>
        public void SetCountJ(double Val) {
            //Correzione G5battutaIncrociata
            if (MyMaster.GetLoadConfig.StandardIJ) {
                // In plane (1,2) with StandardIJ on, J is handled as I. StandardIJ is cleared
                // during the call so SetCountI does not send it back here.
                if (MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[0] == 1 && MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[1] == 2){
                    MyMaster.GetLoadConfig.StandardIJ = false;
                    SetCountI(Val);
                    MyMaster.GetLoadConfig.StandardIJ = true;
                    return;
                }
            }

            // With ScambioXY set, J becomes I. The flag is off during the call so SetCountI stores
            // Count_I directly.
            if (MyCpu.VarCpu[MyCpu.ActualCpu].ScambioXY) {
                MyCpu.VarCpu[MyCpu.ActualCpu].ScambioXY = false;
                SetCountI(Val);
                MyCpu.VarCpu[MyCpu.ActualCpu].ScambioXY = true;
            }
            else {
                // Scaling uses the centre and ratio of axis PianoLav[1]. In plane (0,2) that is
                // axis 2, not axis 1.
                if (MyCpu.Scaling) Val = GetScaling(MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[1], Val);
                if (!MyCpu.Metriche) Val *= 25.4;
                if (MyCpu.VarCpu[MyCpu.ActualCpu].SpeculaAsseY) Val = -Val;
                MyCpu.Count_J = Val;
                InsertJ = true;
            }
        }

        /// <summary>
        /// The radius word is only multiplied by AxesRatio[0] and is not shifted about a centre. A
        /// ratio of 0.5 turns R20 into 10, and an inch R1 then becomes 25.4 times the scaled value.
        /// </summary>
        public void SetCountR(double Val) {
            if (MyCpu.Scaling) Val *= MyCpu.AxesRatio[0];
            if (!MyCpu.Metriche) Val *= 25.4;
            MyCpu.Count_I = double.MaxValue;
            MyCpu.Count_R = Val;
            InsertR = true;
        }

        /// <summary>
        /// Scales value about AxesRatioCenter[Ncount] by AxesRatio[Ncount]. With ratio 1 the value
        /// is unchanged whatever the centre. Example: centre 100, ratio 0.5, value 140 gives (140 -
        /// 100) * 0.5 + 100 = 120.
        /// </summary>
        private double GetScaling(int Ncount,double value) {
            double ret = ((value - MyCpu.AxesRatioCenter[Ncount]) * MyCpu.AxesRatio[Ncount]) + MyCpu.AxesRatioCenter[Ncount];
            return ret;
        }

        /// <summary>
        /// Turns a programmed coordinate into the new counter of an axis. Inch conversion and
        /// scaling use the programmed index. ScambioXY and then ScambioAssi remap the index.
        /// Mirroring, the relative addition, modulo wrapping and the final store all use the
        /// remapped index.
        /// </summary>
        public void SetCounter(int Ncount, double value) {
            //Valore in inch
            if (!MyCpu.Metriche) value *= 25.4;

            //Scale factor
            if (MyCpu.Scaling) {
                // Unless Is1051 is set (by the G1051 extended form), only axes 0 to 2 are scaled.
                // With Is1051 set, every axis index is passed to GetScaling.
                if (MyCpu.Is1051==false) {
                    if (Ncount < 3) value = GetScaling(Ncount, value);
                }
                else value = GetScaling(Ncount, value);
            }

            //Scambio assi virtuale
            if (MyCpu.VarCpu[MyCpu.ActualCpu].ScambioXY) {
                // Exchanges the two plane axes and passes every other axis through unchanged. In
                // plane (0,1), a value for axis 0 lands in axis 1's counter and the reverse.
                if (Ncount == MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[0])
                    Ncount = MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[1];
                else if (Ncount == MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[1]) Ncount = MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[0];
            }

            //Scambio assi virtuale
            if (MyCpu.VarCpu[MyCpu.ActualCpu].ScambioAssi) {
                // An entry of -1 leaves the index as it is. IsoG26 fills the table in pairs, so a
                // swapped axis maps back to its partner.
                if (MyCpu.ScambioAssi[Ncount] != -1) Ncount = MyCpu.ScambioAssi[Ncount];
            }

            //Specula Asse X
            if (MyCpu.VarCpu[MyCpu.ActualCpu].SpeculaAsseX){
                // The mirror test comes after the remapping, so the sign change follows the axis
                // that actually receives the value, not the one written in the program.
                if (Ncount == MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[0]) value = -value;
            }

            //Specula Asse Y
            if (MyCpu.VarCpu[MyCpu.ActualCpu].SpeculaAsseY){
                if (Ncount == MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[1]) value = -value;
            }

            //Se relativa o incrementale
            if (!MyCpu.VarCpu[MyCpu.ActualCpu].Assoluto || MyCpu.UseCountRel) value += MyCpu.VarCpu[MyCpu.ActualCpu].CountAxis.AxisCounter[Ncount];

            // UseCountRel asks for one relative value even under G90, and it is cleared here on
            // every call. The addition above uses the counter of the remapped axis: with counter
            // 50 and a value of 10 the result is 60.
            MyCpu.UseCountRel = false;

            //Se Modulo attivo
            if (MyCpu.ModuloAsse.Mode != 0)
                if (Ncount == MyCpu.ModuloAsse.QualeAsse) value = MyCpu.CalcModule(value);

            //Aggiorna il counter
            MyCpu.VarCpu[MyCpu.ActualCpu].CountAxis.AxisCounter[Ncount] = value;
        }

        /// <summary>
        /// Keeps the feed as programmed, before ResFeed is applied.
        /// </summary>
        internal double LastFeedUsed { get; set; }

        /// <summary>
        /// ActFeed gets Val * ResFeed truncated to int. The value written to AddrFeed is Val
        /// itself, or Val * 1000 when ResFeed is 1000 or more.
        /// </summary>
        public void SetFeed(double Val) {
            LastFeedUsed = Val;
            double SaveVal;
            // Examples: with ResFeed 1000 and F2.5, ActFeed is 2500 and 2500 is written. With
            // ResFeed 10 and F2.5, ActFeed is 25 and 2 is written after truncation.
            if (!(MyCpu.ResFeed < 1000)) SaveVal = Val * 1000.0; else SaveVal = Val;
            Val *= MyCpu.ResFeed;
            MyCpu.ActFeed = (int)Val;
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrFeed, (int)SaveVal);
        }

        /// <summary>
        /// The speed is truncated to int and always written to AddrSpeed.
        /// </summary>
        public void SetSpeed(double Val) {
            MyCpu.ActSpeed = (int)Val;
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrSpeed, MyCpu.ActSpeed);
            // Runs of any type other than TYPE_RUN_NORMAL stop here. The copy to generic address 9
            // only happens in a normal run with WriteSpeedUser9 on.
            if(MyCpu.MyCpuCore.TypeRun!=VcpuCore.TYPE_RUN_NORMAL)return;
            if (MyCpu.WriteSpeedUser9){
                //User9 = Velocità
                MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.MyCommand.GetAbsoluteGeneric(9), MyCpu.ActSpeed);
            }
        }

        /// <summary>
        /// Sets InterpolaVeloce on the active CPU; IsoG61 clears it.
        /// </summary>
        public void IsoG60() {
            MyCpu.VarCpu[MyCpu.ActualCpu].InterpolaVeloce = true;
        }

        /// <summary>
        /// Picks the move sink that matches the current TypeRun. A run type other than the four
        /// listed leaves the sink as it was.
        /// </summary>
        internal void ResetNewComp() {
            if (MyCpu.MyCpuCore.TypeRun == VcpuCore.TYPE_RUN_NORMAL) MyCpu.SetMoveToCpu();
            if (MyCpu.MyCpuCore.TypeRun == VcpuCore.TYPE_RUN_CALC_TIME) MyCpu.SetMoveToTimeCalc();
            if (MyCpu.MyCpuCore.TypeRun == VcpuCore.TYPE_RUN_GOBLOCK) MyCpu.SetMoveToGoBlock();
            if (MyCpu.MyCpuCore.TypeRun == VcpuCore.TYPE_RUN_SIMULA) MyCpu.SetMoveToSimula();
        }

        /// <summary>
        /// Cancels the compensation set by IsoG41 or IsoG42. Bit 0 of EnNewG41G42 selects the newer
        /// MyNewComp path, and bit 1 selects an immediate cancel within it. Without bit 0 the older
        /// MyComp path is used.
        /// </summary>
        public void IsoG40() {
            if ((MyMaster.GetLoadConfig.EnNewG41G42 & 1) == 1) {
                if ((MyMaster.GetLoadConfig.EnNewG41G42 & 2) == 0) {
                    // On the first pass ComputeComp runs, the ProgramCounter is stepped back and
                    // the move sink is reset, so the same G40 runs again. On that second pass
                    // IsComputed is true, and TipoG is cleared only once IfMove reports no motion.
                    if (!MyCpu.MyNewComp.IsComputed){
                        MyCpu.MyNewComp.ComputeComp();
                        MyCpu.VarCpu[MyCpu.ActualProcess].ProgramCounter--;
                        ResetNewComp();
                    }
                    else {
                        if (IfMove) return;
                        MyCpu.VarCpu[0].CompensaUt.TipoG = 0;
                    }
                }
                else {
                    // With bit 1 set, compensation is cleared at once, without waiting for motion,
                    // and SetLastMove is raised on MyNewComp.
                    MyCpu.VarCpu[0].CompensaUt.TipoG = 0;
                    MyCpu.MyNewComp.SetLastMove = true;
                }
            }
            else {
                // Older path: it waits for motion, then ends an active compensation with EndComp.
                // When none is active it only clears TipoG and reinitialises MyComp.
                if (IfMove) return;
                if (MyCpu.VarCpu[0].CompensaUt.TipoG > 0) {
                    MyCpu.MyComp.EndComp();
                    // A positive G62ToG40 chains a G62 after ending compensation. A positive
                    // TypeRun selects IsoG62Demo, which never sleeps.
                    if (MyMaster.GetLoadConfig.G62ToG40 > 0) {
                        if (MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun > 0) IsoG62Demo(); else IsoG62();
                    }
                }
                else {
                    MyCpu.VarCpu[0].CompensaUt.TipoG = 0;
                    MyCpu.MyComp.InitComp();
                }
            }
        }

        /// <summary>
        /// Starts compensation with TipoG 1 once motion has stopped. Mirroring reverses the
        /// direction of travel along a contour, so exactly one mirrored plane axis on VarCpu[0]
        /// flips the side to 2; mirroring both axes keeps 1.
        /// </summary>
        public void IsoG41() {
            if (IfMove) return;
            MyCpu.VarCpu[0].CompensaUt.TipoG = 1;
            if (MyCpu.VarCpu[0].SpeculaAsseX && !MyCpu.VarCpu[0].SpeculaAsseY) MyCpu.VarCpu[0].CompensaUt.TipoG = 2;
            if (!MyCpu.VarCpu[0].SpeculaAsseX && MyCpu.VarCpu[0].SpeculaAsseY) MyCpu.VarCpu[0].CompensaUt.TipoG = 2;
            // Bit 0 of EnNewG41G42 hands the moves to the newer compensation delegate; otherwise
            // the older MyComp is initialised.
            if ((MyMaster.GetLoadConfig.EnNewG41G42 & 1) == 1) MyCpu.MyCpuCore.SetDelegateToNewComp(); else MyCpu.MyComp.InitComp();
        }

        /// <summary>
        /// Same as IsoG41 with the sides reversed: TipoG 2, flipped to 1 when exactly one plane
        /// axis is mirrored.
        /// </summary>
        public void IsoG42() {
            if (IfMove) return;
            MyCpu.VarCpu[0].CompensaUt.TipoG = 2;
            if (MyCpu.VarCpu[0].SpeculaAsseX && !MyCpu.VarCpu[0].SpeculaAsseY) MyCpu.VarCpu[0].CompensaUt.TipoG = 1;
            if (!MyCpu.VarCpu[0].SpeculaAsseX && MyCpu.VarCpu[0].SpeculaAsseY) MyCpu.VarCpu[0].CompensaUt.TipoG = 1;
            if ((MyMaster.GetLoadConfig.EnNewG41G42 & 1) == 1) MyCpu.MyCpuCore.SetDelegateToNewComp(); else MyCpu.MyComp.InitComp();
        }

        /// <summary>
        /// Clears InterpolaVeloce, undoing IsoG60.
        /// </summary>
        public void IsoG61() {
            MyCpu.VarCpu[MyCpu.ActualCpu].InterpolaVeloce = false;
        }

        public void IsoG62() {
            M_IsoG62();
        }

        /// <summary>
        /// Waits until pending moves are finished. It returns true when done or handed off, and
        /// false when it has slept 5 ms and stepped the ProgramCounter back to try again. IsoG62
        /// ignores the result.
        /// </summary>
        bool M_IsoG62() {
            // A ProfLhk above 1 is handled first. MyClearLhk runs and the instruction is repeated,
            // so later passes reach the tests below.
            if (MyCpu.VarCpu[MyCpu.ActualCpu].ProfLhk > 1) {
                MyCpu.MyClearLhk();
                MyCpu.VarCpu[MyCpu.ActualProcess].ProgramCounter--;
                return true;
            }

            // With compensation active, ForceAttMove is raised. The instruction retries every 5 ms
            // while PxMove is true and completes once it turns false.
            if (MyCpu.VarCpu[MyCpu.ActualCpu].CompensaUt.TipoG > 0) {
                MyCpu.ForceAttMove = true;
                if (!MyCpu.PxMove) {
                    MyCpu.ForceAttMove = true;
                    return true;
                } 

                //Se non ha terminato l'ultimo dopo il loop
                System.Threading.Thread.Sleep(5);
                MyCpu.VarCpu[MyCpu.ActualProcess].ProgramCounter--;
                return false;
            }

            // Without compensation, it retries until TestMove reports no motion, then restores
            // ProfLhk from SaveProfLhk.
            if (!MyCpu.TestMove()) {
                MyCpu.VarCpu[MyCpu.ActualCpu].ProfLhk = MyCpu.VarCpu[MyCpu.ActualCpu].SaveProfLhk;
                return true;
            }

            //Se non è finito l'ultimo move aspetta e torna indetro
            System.Threading.Thread.Sleep(5);
            MyCpu.VarCpu[MyCpu.ActualProcess].ProgramCounter--;
            return false;
        }

        public void IsoG62Demo() {
            M_IsoG62Demo();
        }

        /// <summary>
        /// Demo counterpart of M_IsoG62, without sleeping. Active compensation completes at once
        /// after raising ForceAttMove; otherwise it repeats until both LhK and BufferMov are empty.
        /// </summary>
        bool M_IsoG62Demo() {
            if (MyCpu.VarCpu[MyCpu.ActualCpu].ProfLhk > 1) {
                MyCpu.MyClearLhk();
                MyCpu.VarCpu[MyCpu.ActualProcess].ProgramCounter--;
                return true;
            }
            if (MyCpu.VarCpu[MyCpu.ActualCpu].CompensaUt.TipoG > 0) {
                MyCpu.ForceAttMove = true;
                return true;
            }
            if (MyCpu.VarCpu[MyCpu.ActualCpu].LhK.Count == 0 && MyCpu.VarCpu[MyCpu.ActualCpu].BufferMov.Count == 0) {
                MyCpu.VarCpu[MyCpu.ActualCpu].ProfLhk = MyCpu.VarCpu[MyCpu.ActualCpu].SaveProfLhk;
                return true;
            }

            MyCpu.VarCpu[MyCpu.ActualProcess].ProgramCounter--;
            return false;
        }

        /// <summary>
        /// Dwell. Extension 1 only pops the time off the stack. Otherwise, once motion stops, the
        /// time in seconds is popped and turned into milliseconds, and the pause starts from the
        /// current TotalMillisec.
        /// </summary>
        public void IsoG4() {
            int SavePar=GetCodeGExt();
            if (SavePar == 1) {
                MyCpu.MyCpuCore.MyStack.Pop();
            }
            else {
                if (IfMove) return;
                // The stack is popped only after IfMove has reported no motion, so a retried pass
                // still finds the value on the stack. For example, 1.5 becomes 1500 ms.
                MyCpu.PaueseG4.Tempo_G4 = (int)(MyCpu.MyCpuCore.MyStack.Pop() * 1000);
                MyCpu.PaueseG4.ActualVal = MyMaster.TotalMillisec;
                MyCpu.PaueseG4.ActivePause = 1;
            }
        }

        /// <summary>
        /// Only pops the dwell time so the stack stays balanced in demo runs.
        /// </summary>
        public void IsoG4Demo() {
            int Tempo_G4 = (int)(MyCpu.MyCpuCore.MyStack.Pop() * 1000);
            
        }

        /// <summary>
        /// IsoG63, IsoG64, IsoG65 and IsoG75 select TipoInterpLine 1, 0, 2 and 3 respectively.
        /// </summary>
        public void IsoG63() {
            MyCpu.TipoInterpLine = 1;
        }

        public void IsoG64() {
            MyCpu.TipoInterpLine = 0;
        }

        /// <summary>
        /// Sets absolute mode, writes 0 to AddrCmdPar1 and runs MovManualAbsRelI; IsoG91 writes 1.
        /// The manual command is skipped when PreviusLimit is above 10, after the flag and the
        /// write are already done.
        /// </summary>
        public void IsoG90() {
            MyCpu.VarCpu[MyCpu.ActualCpu].Assoluto = true;
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1, 0);
            if (MyCpu.PreviusLimit > 10) return;
            MyCpu.MyCommand.MovManualAbsRelI();
        }

        public void IsoG90_Demo() {
            MyCpu.VarCpu[MyCpu.ActualCpu].Assoluto = true;
        }

        public void IsoG91() {
            MyCpu.VarCpu[MyCpu.ActualCpu].Assoluto = false;
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1, 1);
            if (MyCpu.PreviusLimit > 10) return;
            MyCpu.MyCommand.MovManualAbsRelI();
        }

        public void IsoG91_Demo() {
            MyCpu.VarCpu[MyCpu.ActualCpu].Assoluto = false;
        }
        
        /// <summary>
        /// IsoG96 to IsoG99, IsoG87 and IsoG88 each wait for motion, set or clear one suspension
        /// flag on the Vcpu, and call ResetQuote so positions are recomputed with the new flag.
        /// </summary>
        public void IsoG96() {
            if (IfMove) return;
            MyCpu.SospendiOffsetInterno = true;
            MyMaster.ResetQuote();
        }

        public void IsoG97() {
            if (IfMove) return;
            MyCpu.SospendiOffsetInterno = false;
            MyMaster.ResetQuote();
        }

        public void IsoG87() {
            if (IfMove) return;
            MyCpu.SospendiOffsetTestaInterno = true;
            MyMaster.ResetQuote();
        }

        public void IsoG88() {
            if (IfMove) return;
            MyCpu.SospendiOffsetTestaInterno = false;
            MyMaster.ResetQuote();
        }     

        public void IsoG98() {
            if (IfMove) return;
            MyCpu.SospendiZeriInterno = true;
            MyMaster.ResetQuote();
        }

        public void IsoG99() {
            if (IfMove) return;
            MyCpu.SospendiZeriInterno = false;
            MyMaster.ResetQuote();
        }

        public void IsoG24() {
            MyCpu.VarCpu[MyCpu.ActualCpu].SpeculaAsseX = true;
        }

        public void IsoG25() {
            MyCpu.VarCpu[MyCpu.ActualCpu].SpeculaAsseX = false;
        }

        /// <summary>
        /// Clearing Metriche makes SetCounter, SetCountI, SetCountJ and SetCountR multiply
        /// programmed values by 25.4; IsoG21 sets it again.
        /// </summary>
        public void IsoG20() {
            MyCpu.Metriche = false;
        }

        public void IsoG21() {
            MyCpu.Metriche = true;
        }

        public void IsoG120() {
            MyCpu.VarCpu[MyCpu.ActualCpu].SpeculaAsseY = true;
        }

        public void IsoG121() {
            MyCpu.VarCpu[MyCpu.ActualCpu].SpeculaAsseY = false;
        }

        /// <summary>
        /// With ScambioXY set, SetCounter exchanges the two plane axes and SetCountI and SetCountJ
        /// trade places; IsoG23 clears it.
        /// </summary>
        public void IsoG22() {
            MyCpu.VarCpu[MyCpu.ActualCpu].ScambioXY = true;
        }

        public void IsoG23() {
            MyCpu.VarCpu[MyCpu.ActualCpu].ScambioXY = false;
        }

        /// <summary>
        /// Selects plane (0,1). The interpolator, AttivaCorrL, the fixed-area word and the
        /// simulation view are all updated together.
        /// </summary>
        public void IsoG17() {
            // Unless ForceSetPiano is set, selecting the plane already in force returns at once,
            // without waiting for motion and without rewriting anything.
            if(!MyCpu.ForceSetPiano)if (MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[0] == 0 && MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[1] == 1) return;
            if (IfMove) return;
            MyCpu.ForceSetPiano = false;
            MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[0] = 0;
            MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[1] = 1;
            MyCpu.MyInterpola.Px_SetPiano(0, 1);
            MyCpu.AttivaCorrL = false;
            ScriviPianoInFixed();
            if (MyMaster.MySimula != null)MyMaster.MySimula.MyPiano.SettaPianoLav(MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav);
        }
        
        /// <summary>
        /// Simulation variant. It does not wait or update the interpolator, flushes LhK when it
        /// holds more than one entry, and calls MySimula without a null test.
        /// </summary>
        public void IsoG17Sim() {
            if (MyCpu.VarCpu[0].LhK.Count > 1) MyCpu.MyClearLhk();
            MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[0] = 0;
            MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[1] = 1;
            MyCpu.AttivaCorrL = false;
            ScriviPianoInFixed();
            MyMaster.MySimula.MyPiano.SettaPianoLav(MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav);
        }

        /// <summary>
        /// Packs the plane into one word, with the second axis in the upper 16 bits and the first
        /// in the lower. Plane (1,2) gives 0x00020001 = 131073.
        /// </summary>
        void ScriviPianoInFixed() {
            int Val = MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[1];
            Val <<= 16;
            Val |= MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[0];
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrPianoLav, Val);
            
        }

        /// <summary>
        /// Same sequence as IsoG17 for plane (0,2).
        /// </summary>
        public void IsoG18() {
            if(!MyCpu.ForceSetPiano)if (MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[0] == 0 && MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[1] == 2) return;
            if (IfMove) return;
            MyCpu.ForceSetPiano = false;
            MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[0] = 0;
            MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[1] = 2;
            MyCpu.MyInterpola.Px_SetPiano(0, 2);
            MyCpu.AttivaCorrL = false;
            ScriviPianoInFixed();

            // Extension 1 skips the simulation view update; the interpolator and fixed-area word
            // are already set.
            int SavePar = GetCodeGExt();
            if (SavePar == 1) return;
            if (MyMaster.MySimula != null) MyMaster.MySimula.MyPiano.SettaPianoLav(MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav);
        }

        public void IsoG18Sim() {
            if (MyCpu.VarCpu[0].LhK.Count > 1) MyCpu.MyClearLhk();
            MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[0] = 0;
            MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[1] = 2;
            MyCpu.AttivaCorrL = false;
            ScriviPianoInFixed();

            int SavePar = GetCodeGExt();
            if (SavePar == 1) return;
            
            MyMaster.MySimula.MyPiano.SettaPianoLav(MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav);
        }

        /// <summary>
        /// Same sequence as IsoG18 for plane (1,2), including the extension 1 shortcut.
        /// </summary>
        public void IsoG19() {
            if (!MyCpu.ForceSetPiano)if (MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[0] == 1 && MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[1] == 2) return;
            if (IfMove) return;
            MyCpu.ForceSetPiano = false;
            MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[0] = 1;
            MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[1] = 2;
            MyCpu.MyInterpola.Px_SetPiano(1, 2);
            MyCpu.AttivaCorrL = false;
            ScriviPianoInFixed();

            int SavePar = GetCodeGExt();
            if (SavePar == 1) return;

            if (MyMaster.MySimula != null) MyMaster.MySimula.MyPiano.SettaPianoLav(MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav);
        }

        public void IsoG19Sim() {
            if (MyCpu.VarCpu[0].LhK.Count > 1) MyCpu.MyClearLhk();
            MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[0] = 1;
            MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[1] = 2;
            MyCpu.AttivaCorrL = false;
            ScriviPianoInFixed();

            int SavePar = GetCodeGExt();
            if (SavePar == 1) return;

            MyMaster.MySimula.MyPiano.SettaPianoLav(MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav);
        }
      
        /// <summary>
        /// Reads two axis indices from the code stream once motion has stopped and turns the remap
        /// on. The bytes are fetched only after IfMove returns false, so a retried pass reads the
        /// same operands.
        /// </summary>
        public void IsoG26() {
            //Scambio assi virtuale
            if (IfMove) return;
            byte FirstAxis = MyCpu.FetchByte;
            byte SecondAxis = MyCpu.FetchByte;

            // The pair is recorded in both directions: axes 0 and 2 give ScambioAssi[0] = 2 and
            // ScambioAssi[2] = 0. Entries from earlier pairs are kept, and IsoG27 and IsoG28 only
            // switch use of the whole table.
            MyCpu.ScambioAssi[FirstAxis] = SecondAxis;
            MyCpu.ScambioAssi[SecondAxis] = FirstAxis;

            MyCpu.VarCpu[MyCpu.ActualCpu].ScambioAssi = true;
        }

        public void IsoG27() {
            //Scambio assi virtuale
            MyCpu.VarCpu[MyCpu.ActualCpu].ScambioAssi = false;
        }

        public void IsoG28() {
            //Scambio assi virtuale
            MyCpu.VarCpu[MyCpu.ActualCpu].ScambioAssi = true;
        }

        /// <summary>
        /// Sets an arbitrary plane from two code-stream bytes. Unlike IsoG17 to IsoG19, it has no
        /// ForceSetPiano shortcut and always reapplies the plane.
        /// </summary>
        public void IsoG70() {
            if (IfMove) return;
            MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[0] = MyCpu.FetchByte;
            MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[1] = MyCpu.FetchByte;
            MyCpu.MyInterpola.Px_SetPiano((byte)MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[0], (byte)MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[1]);
            MyCpu.AttivaCorrL = false;
            ScriviPianoInFixed();

            if (MyMaster.MySimula != null) MyMaster.MySimula.MyPiano.SettaPianoLav(MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav);
        }

        public void IsoG70Sim() {
            if (MyCpu.VarCpu[0].LhK.Count > 1) MyCpu.MyClearLhk();
            MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[0] = MyCpu.FetchByte;
            MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[1] = MyCpu.FetchByte;
            MyCpu.MyInterpola.Px_SetPiano((byte)MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[0], (byte)MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[1]);
            MyCpu.AttivaCorrL = false;
            ScriviPianoInFixed();

            MyMaster.MySimula.MyPiano.SettaPianoLav(MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav);
        }

        /// <summary>
        /// Applies the offsets as IsoG93 does, then passes the offsets of axes 0 to 2 to the
        /// simulation.
        /// </summary>
        public void IsoG93Demo() {
            IsoG93();
            SetSimulaOffset();
        }

        /// <summary>
        /// Stores each given axis word as the offset in the current offset slot of both VarCpu[0]
        /// and VarCpu[1], keeping the two equal. It also writes the offset in ResQuote units to
        /// AddrOffset + i.
        /// </summary>
        public void IsoG93() {
            if (IfMove) return;
            bool NonLegaX = false;
            for (int i = 0; i < MyMaster.GetLoadConfig.Nassi; i++) {
                if (MyCpu.ParzVar[i] == double.MinValue) continue;
                MyCpu.VarCpu[0].AxisOffset[MyCpu.VarCpu[0].PuntOffset].Count[i] = MyCpu.ParzVar[i];
                MyCpu.VarCpu[1].AxisOffset[MyCpu.VarCpu[1].PuntOffset].Count[i] = MyCpu.ParzVar[i];
                // The offset is converted to integer units: 12.5 with ResQuote 1000 is written as
                // 12500.
                MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrOffset + i, (int)(MyCpu.ParzVar[i] * MyCpu.ResQuote));
                NonLegaX = true;
            }
            // Offsets are enabled and ResetQuote runs only when at least one axis word was given.
            if (NonLegaX) {
                MyCpu.AbilitaOffset = true;
                MyMaster.ResetQuote();
            }

            // Slots from 9 up hold positioner values stored by SetParzPos. Each given one becomes
            // MyPosiz[i - 9].Offset in ResQuote units; this runs even if IfMove had nothing to
            // wait for.
            for (int i = 9;i<MyCpu.ParzVar.Length; i++){
                if (MyCpu.ParzVar[i] == double.MinValue) continue;
                double Val = MyCpu.ParzVar[i];
                Val *= MyCpu.ResQuote;
                MyCpu.MyPosiz[i - 9].Offset = (int)Val;
            }
        }
                
        /// <summary>
        /// Turns scaling off. Ratios and centres are kept for a later G1051.
        /// </summary>
        public void IsoG1050() {
            MyCpu.Scaling = false;
        }

        /// <summary>
        /// Extended scaling form. Is1051 makes SetCounter scale every axis. If any of ParzVar 0 to
        /// 10 is given, all centres are reset to 0 and each given ParzVar[i] becomes the ratio of
        /// axis i. With no words, ratios and centres stay as they were.
        /// </summary>
        public void IsoG1051_1() {
            MyCpu.Is1051 = true;
            bool UsaScalaDiverso=false;
            for (int i = 0; i < 11; i++) {
                if (MyCpu.ParzVar[i] == double.MinValue) continue;
                UsaScalaDiverso = true;
                break;
            }

            if (!UsaScalaDiverso) return;

            // With centres at 0, GetScaling reduces to value * ratio: 30 with ratio 2 gives 60.
            for (int i = 0; i < MyMaster.GetLoadConfig.Nassi; i++) MyCpu.AxesRatioCenter[i] = 0;
            for (int i = 0; i < MyMaster.GetLoadConfig.Nassi; i++) {
                if (MyCpu.ParzVar[i] != double.MinValue) MyCpu.AxesRatio[i] = MyCpu.ParzVar[i];
            }
        }

        /// <summary>
        /// Plain scaling form for axes 0 to 2, entered once motion has stopped. ParzVar 0 to 2 give
        /// centres and 3 to 5 give ratios; 6 gives one ratio for all three axes. Any extension goes
        /// to IsoG1051_1 instead.
        /// </summary>
        public void IsoG1051() {
            if (IfMove) return;         
            MyCpu.Scaling = true;   
            MyCpu.Is1051 = false;        
            // Scaling is already on and Is1051 cleared before the extension test; IsoG1051_1 then
            // sets Is1051 again.
            int SavePar = GetCodeGExt();
            if (SavePar!=-1) {
                IsoG1051_1();
                return;
            }

            bool UsaScalaDiverso = false;
            for (int i = 0; i < 7; i++) {
                if (MyCpu.ParzVar[i] == double.MinValue) continue;
                UsaScalaDiverso = true;
                break;
            }

            if (!UsaScalaDiverso) return;

            // Centres start at the current theoretical positions of axes 0 to 2 (the loop breaks
            // at i == 2, or ends earlier when Nassi is smaller). Given words then replace them.
            for (int i = 0; i < MyMaster.GetLoadConfig.Nassi; i++) {
                double Val = MyCpu.MyGestIO.ReadQuotaTeor(i);               
                MyCpu.AxesRatioCenter[i] = Val;
                if (i == 2) break;
            }

            //Calcola nuovo centro di specularità
            for (int i = 0; i < 3; i++) {
                if(MyCpu.ParzVar[i] != double.MinValue) MyCpu.AxesRatioCenter[i] = MyCpu.ParzVar[i];
            }

            //Se mette tutto metto il rapporto X
            if (MyCpu.ParzVar[6] != double.MinValue) {
                MyCpu.AxesRatio[0] = MyCpu.ParzVar[6];
                MyCpu.AxesRatio[1] = MyCpu.ParzVar[6];
                MyCpu.AxesRatio[2] = MyCpu.ParzVar[6];
                return;
            }

            //Calcola nuovo raporto di specularità
            for (int i = 3;i <6;i++){
                // ParzVar 3, 4 and 5 set the ratios of axes 0, 1 and 2.
                if (MyCpu.ParzVar[i] != double.MinValue) MyCpu.AxesRatio[i - 3] = MyCpu.ParzVar[i];
            }

        }

        /// <summary>
        /// Demo runs handle only extensions 3 and 4; the timer and I/O interrupt forms are ignored.
        /// </summary>
        internal void IsoG107Demo() {
            int codeExt = GetCodeGExt();
            switch (codeExt) {
                case 3:
                    TestM50003();
                    break;
                case 4:
                    TestM50004();
                    break;
            }
        }

        /// <summary>
        /// Does nothing when AddrM50004 is -1. A ParzVar[0] of 0 or less disables this handler;
        /// otherwise it turns the M50003 handler off, loads the shared slots and enables this one.
        /// </summary>
        void TestM50004() {
            if (MyCpu.VarCpu[0].AddrM50004 == -1) return;

            //Disabilitazione
            if (MyCpu.ParzVar[0] <= 0) {
                MyCpu.MyInterruptMcode.MyM50004.IsEnabled = false;
                return;
            }

            // TestM50003 and TestM50004 write the same five slots, VarIsoNs 20000 to 20004, from
            // ParzVar 1 to 5. Enabling either one turns the other off first.
            MyCpu.MyInterruptMcode.MyM50003.IsEnabled = false;
            MyCpu.VarCpu[0].VarIsoNs[20000] = MyCpu.ParzVar[1];
            MyCpu.VarCpu[0].VarIsoNs[20001] = MyCpu.ParzVar[2];
            MyCpu.VarCpu[0].VarIsoNs[20002] = MyCpu.ParzVar[3];
            MyCpu.VarCpu[0].VarIsoNs[20003] = MyCpu.ParzVar[4];
            MyCpu.VarCpu[0].VarIsoNs[20004] = MyCpu.ParzVar[5];

            MyCpu.MyInterruptMcode.MyM50004.IsEnabled = true;
        }

        void TestM50003() {
            if (MyCpu.VarCpu[0].AddrM50003 == -1) return;

            //Disabilitazione
            if (MyCpu.ParzVar[0] <= 0) {
                MyCpu.MyInterruptMcode.MyM50003.IsEnabled = false;
                return;
            }

            MyCpu.MyInterruptMcode.MyM50004.IsEnabled = false;
            MyCpu.VarCpu[0].VarIsoNs[20000] = MyCpu.ParzVar[1];
            MyCpu.VarCpu[0].VarIsoNs[20001] = MyCpu.ParzVar[2];
            MyCpu.VarCpu[0].VarIsoNs[20002] = MyCpu.ParzVar[3];
            MyCpu.VarCpu[0].VarIsoNs[20003] = MyCpu.ParzVar[4];
            MyCpu.VarCpu[0].VarIsoNs[20004] = MyCpu.ParzVar[5];

            MyCpu.MyInterruptMcode.MyM50003.IsEnabled = true;
        }

        /// <summary>
        /// Normal-run handling of codes 0 to 2 for master/slave group _Index. Code 0 switches the
        /// coupling off and frees the group (Master = -1), 1 switches it off but keeps the
        /// definition, and 2 switches it on. A group without a master is ignored, and
        /// SetInitialCount follows every handled code.
        /// </summary>
        void _MasterSlavesManager(int _Code, int _Index) {
            if (MyMaster.MyMasterSlave[_Index].Master == -1) return;
            switch (_Code) {
                case 0:
                    MyCpu.MyCommand.CommandSetMasterSlaves(false, _Index);
                    MyMaster.MyMasterSlave[_Index].Master = -1;
                    break;
                case 1:
                    MyCpu.MyCommand.CommandSetMasterSlaves(false, _Index);
                    break;
                case 2:
                    MyCpu.MyCommand.CommandSetMasterSlaves(true, _Index);
                    break;
            }
            MyCpu.SetInitialCount(); //abilitato per test
        }

        /// <summary>
        /// Counts how many times each axis is used as a master or slave across all groups. It
        /// returns true as soon as any count is above 1; the _Index argument is not used.
        /// </summary>
        Boolean _ContrDuplicate(int _Index) {
            int[] SameAxes = new int[MyMaster.GetLoadConfig.Nassi];
            for (int i = 0; i < SameAxes.Length; i++) SameAxes[i] = 0;

            for (int i = 0; i < MyMaster.MyMasterSlave.Count; i++) {
                if (MyMaster.MyMasterSlave[i].Master == -1) continue;
                SameAxes[MyMaster.MyMasterSlave[i].Master] += 1;

                for (int j = 0; j < MyMaster.MyMasterSlave[i].Slaves.Count; j++) {
                    // Slave codes are 100 + axis, negative when reversed, so Abs(-102) - 100 = 2.
                    int m = System.Math.Abs(MyMaster.MyMasterSlave[i].Slaves[j]) - 100;
                    SameAxes[m] += 1;
                }

            }

            for (int i = 0; i < SameAxes.Length; i++) {
                if (SameAxes[i] > 1) return true;
            }

            return false;
        }

        /// <summary>
        /// For G108.4, .5 and .6 in a run with TypeRun not positive. The first axis with a word (0
        /// if none) is passed to SetItoF with type 1 for .4, 2 for .6 and 0 for .5.
        /// </summary>
        void _GetG108FtoI(int _Index) {
            if (MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun > 0) return;
            int FirstAxis = 0;
            for (int i = 0; i < MyMaster.GetLoadConfig.Nassi; i++) {
                if (MyCpu.ParzVar[i] == double.MinValue) continue;
                FirstAxis = i;
                break;
            }

            int TypeElab = 0;
            if (_Index == 4) TypeElab = 1;
            if (_Index == 6) TypeElab = 2;

            MyCpu.MyCommand.SetItoF(FirstAxis, TypeElab);
        }

        /// <summary>
        /// Previous-limit run. Codes 0 to 2 only change the stored group state. Any other code
        /// defines a new group, and its start values are taken from LastCounter without commanding
        /// the drive; this is skipped while the group's State is already true.
        /// </summary>
        void _GestMasterSlavesPreviousLimit(int _Index) {
            int _Code = (int)MyCpu.ParzVar[0];
            switch (_Code) {
                case 0:
                case 1:
                case 2:
                    _MasterSlavesManager_1(_Code, _Index);              
                    return;
            }

            if (MyMaster.MyMasterSlave[_Index].State) return;
            if (!_GetSlaves(_Code, _Index)) return;
            _UpdateMasterSlaves(_Index, false);

        }

        /// <summary>
        /// Parses a group definition. ParzVar[0] holds 100 + master axis (101 means axis 1), and
        /// each given ParzVar[1] to ParzVar[Nassi - 1] is a slave code stored as given. A master
        /// out of range, no slaves, or any axis used twice sets ERROR_NO_AXIS and returns false.
        /// </summary>
        Boolean _GetSlaves(int _Code, int _Index) {
            int Master = _Code - 100;
            if (Master < 0 || Master >= MyMaster.GetLoadConfig.Nassi) {
                MyCpu.RunTimeError = Vcpu.ERROR_NO_AXIS;
                return false;
            }

            // The slave list is rebuilt from scratch. A word of -102 is stored as -102, which
            // _UpdateMasterSlaves reads as axis 2 reversed.
            MyMaster.MyMasterSlave[_Index].Slaves = new List<int>();
            for (int i = 1; i < MyMaster.GetLoadConfig.Nassi; i++) {
                if (MyCpu.ParzVar[i] == double.MinValue) continue;
                MyMaster.MyMasterSlave[_Index].Slaves.Add((int)MyCpu.ParzVar[i]);
            }

            if (MyMaster.MyMasterSlave[_Index].Slaves.Count == 0) {
                MyCpu.RunTimeError = Vcpu.ERROR_NO_AXIS;
                return false;
            }

            // The master is stored before the duplicate test because _ContrDuplicate scans all
            // groups, including this one.
            MyMaster.MyMasterSlave[_Index].Master = Master;

            //Controlla se non sono duplicati
            if (_ContrDuplicate(_Index)) {
                MyCpu.RunTimeError = Vcpu.ERROR_NO_AXIS;
                return false;
            }
            // Allocates one start value per slave for _UpdateMasterSlaves to fill.
            MyMaster.MyMasterSlave[_Index].SlavesValue = new int[MyMaster.MyMasterSlave[_Index].Slaves.Count];

            return true;
        }

        /// <summary>
        /// Records start values, in ResQuote units, for the master and each slave of group _Index,
        /// and marks the group on. When it is not the first run and the group is already on,
        /// nothing changes.
        /// </summary>
        internal void _UpdateMasterSlaves(int _Index, Boolean _FirstRun) {

            //Per la Previous Limit

            if (!_FirstRun && MyMaster.MyMasterSlave[_Index].State) return;
            MyMaster.MyMasterSlave[_Index].State = true;
            Double value;

            // On the first run positions come from ReadQuotaTeor. Otherwise they come from
            // LastCounter, and the slave values are stored without the master's start.
            if (_FirstRun) {
                value = MyMaster.MyCommand.ReadQuotaTeor(_Index);
                value *= MyCpu.ResQuote;
                MyMaster.MyMasterSlave[_Index].StartMaster = (int)value;

            }
            else {
                MyMaster.MyMasterSlave[_Index].StartMaster = (int)(MyCpu.VarCpu[0].LastCounter.AxisCounter[_Index] * MyCpu.ResQuote);
            }

            int Slave;

            //Aggiorna valori Slaves
            for (int i = 0; i < MyMaster.MyMasterSlave[_Index].Slaves.Count; i++) {
                Boolean ReverseAxis = false;
                Slave = MyMaster.MyMasterSlave[_Index].Slaves[i];
                // A negative code marks a reversed slave. On the first run it stores its position
                // minus the master's start instead of plus: slave 20.0, master 5.0 and ResQuote
                // 1000 give 25000, or 15000 when reversed.
                if (Slave < 0) ReverseAxis = true;
                Slave = System.Math.Abs(Slave) - 100;

                if (_FirstRun) {
                    value = MyMaster.MyCommand.ReadQuotaTeor(Slave);
                    value *= MyCpu.ResQuote;

                    MyMaster.MyMasterSlave[_Index].SlavesValue[i] = (int)value;
                    if (!ReverseAxis) MyMaster.MyMasterSlave[_Index].SlavesValue[i] += MyMaster.MyMasterSlave[_Index].StartMaster;
                    else MyMaster.MyMasterSlave[_Index].SlavesValue[i] -= MyMaster.MyMasterSlave[_Index].StartMaster;
                }
                else {
                    MyMaster.MyMasterSlave[_Index].SlavesValue[i] = (int)(MyCpu.VarCpu[0].LastCounter.AxisCounter[Slave] * MyCpu.ResQuote);
                }


            }
        }

        /// <summary>
        /// Previous-limit counterpart of _MasterSlavesManager. It changes only State and Master
        /// (code 2 calls _UpdateMasterSlaves) and sends no command.
        /// </summary>
        void _MasterSlavesManager_1(int _Code, int _Index) {
            if (MyMaster.MyMasterSlave[_Index].Master == -1) return;
            switch (_Code) {
                case 0:
                    MyMaster.MyMasterSlave[_Index].State = false;
                    MyMaster.MyMasterSlave[_Index].Master = -1;
                    break;
                case 1:
                    MyMaster.MyMasterSlave[_Index].State = false;
                    break;
                case 2:
                    _UpdateMasterSlaves(_Index, false);
                    break;
            }

        }

        /// <summary>
        /// Previous-limit runs are handled separately, and any other positive TypeRun does nothing.
        /// In a normal run, codes 0 to 2 act on the existing group and any other code is parsed as
        /// a new definition.
        /// </summary>
        void _GestMasterSlaves(int _Index) {
            if (MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun == VcpuCore.TYPE_RUN_PREVIOUS_LIMIT) {
                _GestMasterSlavesPreviousLimit(_Index);
                return;
            }
            if (MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun > 0) return;
            int _Code = (int)MyCpu.ParzVar[0];
            switch (_Code) {
                case 0:
                case 1:
                case 2:
                    _MasterSlavesManager(_Code, _Index);
                    return;
            }
            if (!_GetSlaves(_Code, _Index)) return;

            // _GetSlaves has just stored the new master here. The off command is sent whenever
            // this is not -1, and is then followed by the on command.
            int OldMaster = MyMaster.MyMasterSlave[_Index].Master;
            if (OldMaster != -1) MyCpu.MyCommand.CommandSetMasterSlaves(false, _Index);

            MyCpu.MyCommand.CommandSetMasterSlaves(true, _Index);
            MyCpu.SetInitialCount(); //abilitato per test
        }

        /// <summary>
        /// Dispatches on the extension, with no extension treated as .0. Extensions .0 to .3 are
        /// master/slave groups 0 to 3, .4 to .6 go to SetItoF, .7 and .8 switch an axis exchange on
        /// and off, and .9 undoes every exchange; any other extension does nothing.
        /// </summary>
        internal void IsoG108() {
            if (IfMove) return;
            int SavePar = System.Math.Max(GetCodeGExt(), 0); //G108 senza estensione: G108.0
            switch (SavePar) {
                case 0:
                case 1:
                case 2:
                case 3:
                    _GestMasterSlaves(SavePar);
                    return;
                case 4:
                case 5:
                case 6:
                    _GetG108FtoI(SavePar);
                    return;
                case 7:
                case 8:
                    _GetG108Change(SavePar);
                    return;
                case 9:
                    _GetG108ResetAllChange();
                    return;
            }
        }

        /// <summary>
        /// Only a run with TypeRun not positive and at least one recorded exchange reaches
        /// _ResetAllaChange.
        /// </summary>
        void _GetG108ResetAllChange() {
            if (MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun > 0 || MyG108ChangeUs.Count == 0) return;

            _ResetAllaChange();

        }

        /// <summary>
        /// Undoes every recorded exchange in list order, then empties the list and reloads the
        /// initial counts.
        /// </summary>
        internal void _ResetAllaChange() {
            if (MyG108ChangeUs.Count == 0) return;

            for (int i = 0; i < MyG108ChangeUs.Count; i++) {
                _ChangeLimits(i);
                // MyChangeAxes is rebuilt for each pair before CommandSetChange(false), so the
                // command sees master = recorded master and slave code = 100 + recorded slave.
                MyMaster.MyChangeAxes.Slaves = new List<int>();
                MyMaster.MyChangeAxes.Slaves.Add(MyG108ChangeUs[i].Slave + 100);
                MyMaster.MyChangeAxes.Master = MyG108ChangeUs[i].Master;
                MyCpu.MyCommand.CommandSetChange(false);
            }

            MyG108ChangeUs.Clear();
            MyCpu.SetInitialCount(); //abilitato per test
        }

        /// <summary>
        /// Exchanges all four limit arrays between the master and slave of entry _Index. Applying
        /// it twice restores the original values, which is how G108.8 and _ResetAllaChange undo a
        /// G108.7.
        /// </summary>
        internal void _ChangeLimits(int _Index) {
            int LimitN = MyCpu.LimitN[MyG108ChangeUs[_Index].Master];
            int LimitP = MyCpu.LimitP[MyG108ChangeUs[_Index].Master];
            int SecondLimitN = MyCpu.SecondLimitN[MyG108ChangeUs[_Index].Master];
            int SecondLimitP = MyCpu.SecondLimitP[MyG108ChangeUs[_Index].Master];

            MyCpu.LimitN[MyG108ChangeUs[_Index].Master] = MyCpu.LimitN[MyG108ChangeUs[_Index].Slave];
            MyCpu.LimitP[MyG108ChangeUs[_Index].Master] = MyCpu.LimitP[MyG108ChangeUs[_Index].Slave];
            MyCpu.SecondLimitN[MyG108ChangeUs[_Index].Master] = MyCpu.SecondLimitN[MyG108ChangeUs[_Index].Slave];
            MyCpu.SecondLimitP[MyG108ChangeUs[_Index].Master] = MyCpu.SecondLimitP[MyG108ChangeUs[_Index].Slave];

            MyCpu.LimitN[MyG108ChangeUs[_Index].Slave] = LimitN;
            MyCpu.LimitP[MyG108ChangeUs[_Index].Slave] = LimitP;
            MyCpu.SecondLimitN[MyG108ChangeUs[_Index].Slave] = SecondLimitN;
            MyCpu.SecondLimitP[MyG108ChangeUs[_Index].Slave] = SecondLimitP;
        }

        /// <summary>
        /// Handles G108.7 and G108.8. The first two axes with a word become master and slave: words
        /// on axes 1 and 3 give master 1 and slave code 103.
        /// </summary>
        void _GetG108Change(int _Index) {
            int[] FindAxes = new int[2];
            int FindIndex = 0;
            // With fewer than two words, the unfilled FindAxes entries stay 0.
            for (int i = 0; i < MyMaster.GetLoadConfig.Nassi; i++) {
                if (MyCpu.ParzVar[i] != double.MinValue) FindAxes[FindIndex++] = i;
                if (FindIndex == 2) break;
            }

            MyMaster.MyChangeAxes.Slaves = new List<int>();
            MyMaster.MyChangeAxes.Slaves.Add(FindAxes[1] + 100);
            MyMaster.MyChangeAxes.Master = FindAxes[0];

            // G108.7 rejects the pair with ERROR_NO_AXIS if either axis already appears in any
            // recorded exchange, so no axis is ever part of two exchanges.
            if (_Index == 7) {
                for (int i = 0; i < MyG108ChangeUs.Count; i++) {
                    if (MyG108ChangeUs[i].Master == FindAxes[1] || MyG108ChangeUs[i].Master == FindAxes[0] ||
                        MyG108ChangeUs[i].Slave==FindAxes[1] ||  MyG108ChangeUs[i].Slave==FindAxes[0]){
                        MyCpu.RunTimeError = Vcpu.ERROR_NO_AXIS;
                        return;
                    }                    
                }

                // The pair is recorded before _ChangeLimits is called, because _ChangeLimits takes
                // its axes from the list entry.
                G108ChangeUs Changing=new G108ChangeUs();
                Changing.Master=FindAxes[0];
                Changing.Slave=FindAxes[1];
                MyG108ChangeUs.Add(Changing);
                _ChangeLimits(MyG108ChangeUs.Count - 1);
                MyCpu.MyCommand.CommandSetChange(true);

                // A second change command is sent with the roles reversed, so the exchange is
                // declared in both directions.
                MyMaster.MyChangeAxes.Master = FindAxes[1];
                MyMaster.MyChangeAxes.Slaves[0] = FindAxes[0] + 100;
                MyCpu.MyCommand.CommandSetChange(true);
            }
            else {
                // G108.8 looks for the exact master/slave order used by G108.7. A pair given in
                // reverse order is not found and sets ERROR_NO_AXIS.
                for (int i = 0; i < MyG108ChangeUs.Count; i++) {
                    if (MyG108ChangeUs[i].Master == FindAxes[0] && MyG108ChangeUs[i].Slave == FindAxes[1]) {                    
                        _ChangeLimits(i);
                        MyCpu.MyCommand.CommandSetChange(false);
                        MyG108ChangeUs.RemoveAt(i);
                        // After a removal, the initial counts are reloaded only in a run with
                        // TypeRun not positive.
                        if (MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun > 0) return;
                        MyCpu.SetInitialCount();
                        return;
                    }
                }

                MyCpu.RunTimeError = Vcpu.ERROR_NO_AXIS;
                return;

            }
            // Reached only after a successful G108.7.
            if (MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun > 0) return;
            MyCpu.SetInitialCount(); //abilitato per test

        }

        /// <summary>
        /// Plain G107 controls EnableAllInterrupt. Extensions .0 to .2 arm a timer, digital input
        /// or digital output interrupt, and .3 and .4 go to TestM50003 and TestM50004.
        /// </summary>
        internal void IsoG107() {
            int SavePar = GetCodeGExt();
            if (SavePar == -1) {
                // The value is clamped to 0 to 3. 0 turns interrupts off, 1 turns them on, 2 saves
                // the current flag and turns them off, and 3 restores the flag saved by 2.
                int Val = (int)MyCpu.ParzVar[0];
                if (Val < 0) Val = 0;
                if (Val > 3) Val = 3;

                switch (Val) {
                    case 0:
                        MyCpu.MyInterruptMcode.EnableAllInterrupt = false;
                        break;
                    case 1:
                        MyCpu.MyInterruptMcode.EnableAllInterrupt = true;
                        break;
                    case 2:
                        // _SaveG107 holds a single value, so two saves in a row keep only the
                        // later one.
                        _SaveG107 = MyCpu.MyInterruptMcode.EnableAllInterrupt;
                        MyCpu.MyInterruptMcode.EnableAllInterrupt = false;
                        break;
                    case 3:
                        MyCpu.MyInterruptMcode.EnableAllInterrupt = _SaveG107;                        
                        break;
                }
            }
            else {
                // For .0 to .2, a handler address of -1 makes the call do nothing and a negative
                // ParzVar[0] disables that interrupt. Arming any of them also sets
                // EnableAllInterrupt.
                switch (SavePar) {
                    case 0:
                        if (MyCpu.VarCpu[0].AddrMInterruptTime == -1) return;
                        // The timer period is ParzVar[0] truncated to int, counted from the
                        // current TotalMillisec.
                        if (MyCpu.ParzVar[0] < 0) MyCpu.MyInterruptMcode.MyInterruptTime.IsEnabled = false;
                        else {
                            MyCpu.MyInterruptMcode.EnableAllInterrupt = true;
                            MyCpu.MyInterruptMcode.MyInterruptTime.TimerSetted = (int)MyCpu.ParzVar[0];
                            MyCpu.MyInterruptMcode.MyInterruptTime.CurrentTimer = MyMaster.TotalMillisec;
                            MyCpu.MyInterruptMcode.MyInterruptTime.IsEnabled = true;
                        }
                        break;
                    case 1:
                        if (MyCpu.VarCpu[0].AddrMInterruptDI == -1) return;
                        if (MyCpu.ParzVar[0] < 0) MyCpu.MyInterruptMcode.MyInterruptDI.IsEnabled = false;
                        else {
                            int Val = (int)MyCpu.ParzVar[0];
                            // Only channels 0 to 31 can be armed. A higher number disables the
                            // interrupt instead of arming it.
                            if (Val > 31) {
                                MyCpu.MyInterruptMcode.MyInterruptDI.IsEnabled = false;
                                return;
                            }

                            MyCpu.MyInterruptMcode.EnableAllInterrupt = true;
                            MyCpu.MyInterruptMcode.MyInterruptDI.DI = Val;
                            double ValDi = MyCpu.MyGestIO.ReadDigitalInput(Val);
                            // The present level of the input is stored as CurrentState at arming
                            // time, together with the arming time.
                            if (ValDi == 0) MyCpu.MyInterruptMcode.MyInterruptDI.CurrentState = false;
                            else MyCpu.MyInterruptMcode.MyInterruptDI.CurrentState = true;
                            MyCpu.MyInterruptMcode.MyInterruptDI.CurrentTimer = MyMaster.TotalMillisec;
                            MyCpu.MyInterruptMcode.MyInterruptDI.IsEnabled = true;
                        }

                        break;
                    case 2:
                        if (MyCpu.VarCpu[0].AddrMInterruptDO == -1) return;
                        if (MyCpu.ParzVar[0] < 0) MyCpu.MyInterruptMcode.MyInterruptDO.IsEnabled = false;
                        else {
                            int Val = (int)MyCpu.ParzVar[0];
                            if (Val > 31) {
                                MyCpu.MyInterruptMcode.MyInterruptDO.IsEnabled = false;
                                return;
                            }

                            MyCpu.MyInterruptMcode.EnableAllInterrupt = true;
                            MyCpu.MyInterruptMcode.MyInterruptDO.DO = Val;
                            double ValDo = MyCpu.MyGestIO.ReadDigitalOut(Val);
                            if (ValDo == 0) MyCpu.MyInterruptMcode.MyInterruptDO.CurrentState= false;
                            else MyCpu.MyInterruptMcode.MyInterruptDO.CurrentState = true;
                            MyCpu.MyInterruptMcode.MyInterruptDO.CurrentTimer = MyMaster.TotalMillisec;
                            MyCpu.MyInterruptMcode.MyInterruptDO.IsEnabled = true;
                        }

                        break;
                    case 3:
                        TestM50003();
                        break;
                    case 4:
                        TestM50004();
                        break;

                }
            }
        }

        /// <summary>
        /// Reads an axis byte from the code stream and a zero-table index from the stack. It stores
        /// the index in PuntZeroPezzo for that axis, loads that table from file, and applies only
        /// this axis's value through SetZeriF, which writes into the slot just selected.
        /// </summary>
        internal void SetSingleIndexOrigin() {
            if (IfMove) return;
            int N_axe = MyCpu.FetchByte;
            int N_Index = (int)MyCpu.MyCpuCore.MyStack.Pop();
            MyCpu.PuntZeroPezzo[N_axe] = N_Index;
            // A null table sets ERROR_FILE_ZERI_CORRUPT. The PuntZeroPezzo entry has already been
            // changed by then.
            double[] VetQuote = MyCpu.GetZeriByFileInternal(MyCpu.PuntZeroPezzo[N_axe]);
            if (VetQuote == null) {
                MyCpu.RunTimeError = Vcpu.ERROR_FILE_ZERI_CORRUPT;
                return;
            }
            SetZeriF(VetQuote[N_axe], N_axe);
            MyCpu.AbilitaZeri = true;
            MyCpu.SospendiZeriInterno = false;
            MyMaster.ResetQuote();

        }

        /// <summary>
        /// Reads an axis byte and a value from the stack once motion stops. It sets that axis's
        /// offset in the current slot of both CPUs and writes it in ResQuote units, then enables
        /// offsets.
        /// </summary>
        internal void SetSingleOffsetOrigin() {
            if (IfMove) return;
            int N_axe = MyCpu.FetchByte;
            double Val = MyCpu.MyCpuCore.MyStack.Pop();
            MyCpu.VarCpu[0].AxisOffset[MyCpu.VarCpu[0].PuntOffset].Count[N_axe] = Val;
            MyCpu.VarCpu[1].AxisOffset[MyCpu.VarCpu[1].PuntOffset].Count[N_axe] = Val;
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrOffset + N_axe, (int)(Val * MyCpu.ResQuote));
            MyCpu.AbilitaOffset = true;
            MyMaster.ResetQuote();
        }

        internal void IsoG94Demo() {
            IsoG94();
            SetSimulationOrigins();
        }

        /// <summary>
        /// Each given axis word becomes the zero of that axis in its PuntZeroPezzo slot, on both
        /// CPUs, and is written in ResQuote units. Zeros are enabled and ResetQuote runs even when
        /// no word was given.
        /// </summary>
        public void IsoG94() {
            if (IfMove) return;
            for (int i = 0; i < MyMaster.GetLoadConfig.Nassi; i++) {
                if (MyCpu.ParzVar[i] == double.MinValue) continue;
                MyCpu.VarCpu[0].AxisZeri[MyCpu.PuntZeroPezzo[i]].Count[i] = MyCpu.ParzVar[i];
                MyCpu.VarCpu[1].AxisZeri[MyCpu.PuntZeroPezzo[i]].Count[i] = MyCpu.ParzVar[i];
                MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrZeri + i, (int)(MyCpu.ParzVar[i] * MyCpu.ResQuote));
            }
            MyCpu.AbilitaZeri = true;
            MyMaster.ResetQuote();
        }


        /// <summary>
        /// Presets each given axis. The programmed value is turned into a machine value by adding,
        /// when each is active, the zero, the offset, any extension adjustment and the head
        /// parameter. ParzVar is changed in place.
        /// </summary>
        public void IsoG89() {
            if (IfMove) return;

            for (int i = 0; i < MyMaster.GetLoadConfig.Nassi; i++) {
                if (MyCpu.ParzVar[i] == double.MinValue) continue;
                // Worked example: a word of 10 with zero 100 and offset 5, both active and not
                // suspended, becomes 115 before the head parameter is added.
                if (MyCpu.AbilitaZeri && !MyCpu.SospendiZeriInterno) MyCpu.ParzVar[i] += MyCpu.VarCpu[0].AxisZeri[MyCpu.PuntZeroPezzo[i]].Count[i];
                if (MyCpu.AbilitaOffset && !MyCpu.SospendiOffsetInterno) MyCpu.ParzVar[i] += MyCpu.VarCpu[0].AxisOffset[MyCpu.VarCpu[0].PuntOffset].Count[i];
                // The extension receives only the axis index. Any change it makes must go through
                // ParzVar[i] to affect the preset.
                if (MyMaster.MyExtension != null) MyMaster.MyExtension.IsoG89(i);
                if (MyCpu.SelectHd != -1 && !MyCpu.SospendiOffsetTestaInterno)
                    MyCpu.ParzVar[i] += MyCpu.GetParHd(i);
                // The drive counter is preset first, then the same value is loaded as the initial
                // counter of both CPU 0 and CPU 1.
                MyCpu.MyCommand.PresetCount(i, MyCpu.ParzVar[i]);
                double Val = MyCpu.ParzVar[i];
                MyCpu.SetInitCnt(Val, i, 0);
                MyCpu.SetInitCnt(Val, i, 1);
            }

            // Every axis whose AxisGantry entry is not its own index gets CPU 0's initial counter
            // reloaded from its theoretical position after the presets above.
            int[] Gantrys = MyMaster.GetLoadConfig.AxisGantry;
            for (int i = 0; i < MyMaster.GetLoadConfig.Nassi; i++) {
                if (Gantrys[i] == i) continue;
                double Val = MyCpu.MyGestIO.ReadQuotaTeor(i);
                MyCpu.SetInitCnt(Val, i, 0);
            }
        }

        /// <summary>
        /// Simulation counterpart of IsoG89. It makes the same additions and loads both initial
        /// counters, but presets no drive counter and skips the AxisGantry reload.
        /// </summary>
        public void IsoG89_sim() {
            if (IfMove) return;

            for (int i = 0; i < MyMaster.GetLoadConfig.Nassi; i++) {
                if (MyCpu.ParzVar[i] == double.MinValue) continue;
                if (MyCpu.AbilitaZeri && !MyCpu.SospendiZeriInterno) MyCpu.ParzVar[i] += MyCpu.VarCpu[0].AxisZeri[MyCpu.PuntZeroPezzo[i]].Count[i];
                if (MyCpu.AbilitaOffset && !MyCpu.SospendiOffsetInterno) MyCpu.ParzVar[i] += MyCpu.VarCpu[0].AxisOffset[MyCpu.VarCpu[0].PuntOffset].Count[i];
                if (MyMaster.MyExtension != null) MyMaster.MyExtension.IsoG89(i);
                if (MyCpu.SelectHd != -1 && !MyCpu.SospendiOffsetTestaInterno)
                    MyCpu.ParzVar[i] += MyCpu.GetParHd(i);
                
                double Val = MyCpu.ParzVar[i];
                MyCpu.SetInitCnt(Val, i, 0);
                MyCpu.SetInitCnt(Val, i, 1);
            }
        }

        /// <summary>
        /// Reads the extension once. It returns the value stored by SetExtendedG and resets it to
        /// -1, so a second call, or the next G code, sees -1. Handlers keep the returned value in a
        /// local.
        /// </summary>
        internal int GetCodeGExt() {
            int SaveSelectH = MyCpu.CodeGExt;
            MyCpu.CodeGExt = -1;
            return SaveSelectH;
        }

        public void IsoG54Demo() {
            IsoG54();
            SetSimulationOrigins();            
        }

        /// <summary>
        /// Passes the zeros of axes 0 to 2 to Gsimula, using 0 for the third value when only two
        /// axes exist.
        /// </summary>
        void SetSimulationOrigins() {
            if (MyMaster.GetLoadConfig.Nassi == 2) {
                MyCpu.Gsimula.SetOrigin(MyCpu.VarCpu[0].AxisZeri[MyCpu.PuntZeroPezzo[0]].Count[0],
                    MyCpu.VarCpu[0].AxisZeri[MyCpu.PuntZeroPezzo[1]].Count[1], 0);
            }
            else MyCpu.Gsimula.SetOrigin(MyCpu.VarCpu[0].AxisZeri[MyCpu.PuntZeroPezzo[0]].Count[0],
                    MyCpu.VarCpu[0].AxisZeri[MyCpu.PuntZeroPezzo[1]].Count[1], 
                    MyCpu.VarCpu[0].AxisZeri[MyCpu.PuntZeroPezzo[2]].Count[2]);
        }

        /// <summary>
        /// Loads a zero table from file and applies it only to the axes given in the block. The
        /// word values are not used; a word only marks its axis to be applied.
        /// </summary>
        public void IsoG54() {
            if (IfMove) return;
            bool[] IsModify = new bool[MyMaster.GetLoadConfig.Nassi];
            for (int i = 0; i < MyMaster.GetLoadConfig.Nassi; i++) {
                IsModify[i] = false;
                if (MyCpu.ParzVar[i] != double.MinValue) IsModify[i] = true;
            }
            int SavePar, SavePiz;
            double[] VetQuote;
            SavePar = GetCodeGExt();
            SavePiz = MyCpu.IndexZero;

            // An extension picks the table. It is clamped to 255 and placed in PuntZeroPezzo[0]
            // before the file is read through IndexZero.
            if (SavePar != -1) {
                if (SavePar > 255) SavePar = 255;
                MyCpu.PuntZeroPezzo[0] = SavePar;
            }

            // A null table sets ERROR_FILE_ZERI_CORRUPT. When an extension was given,
            // PuntZeroPezzo[0] still holds the extension at that point.
            VetQuote = MyCpu.GetZeriByFileInternal(MyCpu.IndexZero);
            if (VetQuote == null) {
                MyCpu.RunTimeError = Vcpu.ERROR_FILE_ZERI_CORRUPT;
                return;
            }
            // PuntZeroPezzo[0] is then set back to the IndexZero value read before the change, so
            // SetZeriF writes into that slot.
            if (SavePar != -1) MyCpu.PuntZeroPezzo[0] = SavePiz;
            for (int i = 0; i < MyMaster.GetLoadConfig.Nassi; i++) {
                if (IsModify[i]) SetZeriF(VetQuote[i], i);
            }
            MyCpu.AbilitaZeri = true;
            MyCpu.SospendiZeriInterno = false;
            
            MyMaster.ResetQuote();
        }

        internal void IsoG55Demo() {
            IsoG55();
            SetSimulationOrigins();
        }

        /// <summary>
        /// IsoG55 to IsoG59 each load the IndexZero table and apply a fixed set of axes: G55 axis
        /// 1, G56 axis 2, G57 axes 0 and 1, G58 axes 1 and 2, G59 axes 0 and 2.
        /// </summary>
        public void IsoG55() {
            if (IfMove) return;
            double[] VetQuote;
            VetQuote = MyCpu.GetZeriByFileInternal(MyCpu.IndexZero);
            if (VetQuote == null) {
                MyCpu.RunTimeError = Vcpu.ERROR_FILE_ZERI_CORRUPT;
                return;
            }
            SetZeriF(VetQuote[1], 1);
            MyCpu.AbilitaZeri = true;
            MyCpu.SospendiZeriInterno = false;

            MyMaster.ResetQuote();
        }

        internal void IsoG56Demo() {
            IsoG56();
            SetSimulationOrigins();
        }

        public void IsoG56() {
            if (IfMove) return;
            double[] VetQuote;
            VetQuote = MyCpu.GetZeriByFileInternal(MyCpu.IndexZero);
            if (VetQuote == null) {
                MyCpu.RunTimeError = Vcpu.ERROR_FILE_ZERI_CORRUPT;
                return;
            }
            SetZeriF(VetQuote[2], 2);
            MyCpu.AbilitaZeri = true;
            MyCpu.SospendiZeriInterno = false;

            MyMaster.ResetQuote();
        }

        internal void IsoG57Demo() {
            IsoG57();
            SetSimulationOrigins();
        }

        public void IsoG57() {
            if (IfMove) return;
            double[] VetQuote;
            VetQuote = MyCpu.GetZeriByFileInternal(MyCpu.IndexZero);
            if (VetQuote == null) {
                MyCpu.RunTimeError = Vcpu.ERROR_FILE_ZERI_CORRUPT;
                return;
            }
            SetZeriF(VetQuote[0], 0);
            SetZeriF(VetQuote[1], 1);
            MyCpu.AbilitaZeri = true;
            MyCpu.SospendiZeriInterno = false;

            MyMaster.ResetQuote();
        }

        internal void IsoG58Demo() {
            IsoG58();
            SetSimulationOrigins();
        }

        public void IsoG58() {
            if (IfMove) return;
            double[] VetQuote;
            VetQuote = MyCpu.GetZeriByFileInternal(MyCpu.IndexZero);
            if (VetQuote == null) {
                MyCpu.RunTimeError = Vcpu.ERROR_FILE_ZERI_CORRUPT;
                return;
            }
            SetZeriF(VetQuote[1], 1);
            SetZeriF(VetQuote[2], 2);
            MyCpu.AbilitaZeri = true;
            MyCpu.SospendiZeriInterno = false;
            MyMaster.ResetQuote();
        }

        internal void IsoG59Demo() {
            IsoG59();
            SetSimulationOrigins();
        }

        public void IsoG59() {
            if (IfMove) return;
            double[] VetQuote;
            VetQuote = MyCpu.GetZeriByFileInternal(MyCpu.IndexZero);
            if (VetQuote == null) {
                MyCpu.RunTimeError = Vcpu.ERROR_FILE_ZERI_CORRUPT;
                return;
            }
            SetZeriF(VetQuote[0], 0);
            SetZeriF(VetQuote[2], 2);
            MyCpu.AbilitaZeri = true;
            MyCpu.SospendiZeriInterno = false;
            MyMaster.ResetQuote();
        }

        /// <summary>
        /// Sets one axis's zero in its PuntZeroPezzo slot on both CPUs and writes it in ResQuote
        /// units. Axes at or beyond Nassi are ignored, so G56 on a two-axis machine writes nothing.
        /// </summary>
        void SetZeriF(double Val, int Axis) {
            if (Axis >= MyMaster.GetLoadConfig.Nassi) return;
            MyCpu.VarCpu[0].AxisZeri[MyCpu.PuntZeroPezzo[Axis]].Count[Axis] = Val;
            MyCpu.VarCpu[1].AxisZeri[MyCpu.PuntZeroPezzo[Axis]].Count[Axis] = Val;
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrZeri + Axis, (int)(Val * MyCpu.ResQuote));
            return;
        }

        /// <summary>
        /// Collects the given axis words in axis order with the gaps removed, and passes them to
        /// CommandG103. Words on axes 0 and 2 give the two-element array {ParzVar[0], ParzVar[2]}.
        /// </summary>
        public void IsoG103() {
            double[] Val;
            int Conta = 0;

            for (int i = 0; i < MyMaster.GetLoadConfig.Nassi;i++ ){
                if (MyCpu.ParzVar[i] != double.MinValue) Conta++;
            }

            // The first loop only counts the words, so the array is sized exactly and the second
            // loop fills it.
            Val=new double[Conta];
            Conta=0;

            for (int i = 0; i < MyMaster.GetLoadConfig.Nassi;i++ ){
                if (MyCpu.ParzVar[i] != double.MinValue)Val[Conta++]=MyCpu.ParzVar[i];
            }

            MyCpu.MyCommand.CommandG103(Val);

            // PreviewG103 runs only when attached, and any exception it throws is discarded.
            try {
                if (MyCpu.MyCpuCore.PreviewG103 != null) {
                    MyCpu.MyCpuCore.PreviewG103();
                }
            }catch{}
        }

        /// <summary>
        /// IsoG104 and IsoG105 send their command after motion stops, reload the initial counts and
        /// set or clear IsG104.
        /// </summary>
        public void IsoG104() {
            if (IfMove) return;      
            MyCpu.MyCommand.CommandG104();
            MyCpu.SetInitialCount();
            MyCpu.IsG104 = true;
        }

        public void IsoG105() {
            if (IfMove) return;      
            MyCpu.MyCommand.CommandG105();
            MyCpu.SetInitialCount();
            MyCpu.IsG104 = false;
        }

        /// <summary>
        /// Marks every slot with double.MinValue, the "not given" value that every handler tests,
        /// clearing words left from an earlier block.
        /// </summary>
        public void ResetParz() {
            for (int i = 0; i < MyCpu.ParzVar.Length; i++) MyCpu.ParzVar[i] = double.MinValue;
        }  

        public void IsoG101() {
            //Stop1 World
            MyCpu.MyInterpola.Px_Stop1();
            MyCpu.StopG101 = true;
        }

        /// <summary>
        /// G92 stores present positions as zeros without the head correction (Sens false); G82
        /// subtracts it.
        /// </summary>
        public void IsoG92() {
            IsoG8292(false);         
        }

        public void IsoG65() {
            MyCpu.TipoInterpLine = 2;
        }

        public void IsoG75() {
            MyCpu.TipoInterpLine = 3;
        }

        Boolean SaveMetriche = true;
        /// <summary>
        /// A code-stream byte selects the mode: 0 clears Metriche, 1 sets it, 2 saves it and sets
        /// it, and 3 restores the saved value. SaveMetriche starts true, and bytes above 3 change
        /// nothing.
        /// </summary>
        public void IsoG76_77_78_79() {
            int ActSet = MyCpu.FetchByte;
            switch (ActSet) {
                case 0:
                    MyCpu.Metriche = false;
                    break;
                case 1:
                    MyCpu.Metriche = true;
                    break;
                case 2:
                    SaveMetriche = MyCpu.Metriche;
                    MyCpu.Metriche = true;
                    break;
                case 3:
                    MyCpu.Metriche = SaveMetriche;
                    break;
            }
        }

        /// <summary>
        /// A ParzVar[0] of -100 or -101 configures MyUsAfc; any other value configures MyAfc.
        /// </summary>
        public void IsoG66() {
            if (MyCpu.ParzVar[0] == -100 || MyCpu.ParzVar[0] == -101) {
                // In go-block, go-retrace or real-simulation runs, the -100 and -101 forms only
                // set ProfLhk and SaveFIlterMode to 1.
                if (MyCpu.MyCpuCore.TypeRun == VcpuCore.TYPE_RUN_GOBLOCK || MyCpu.MyCpuCore.TypeRun == VcpuCore.TYPE_RUN_GORETRACE ||  MyMaster.GetLink.MyCpu.MyCpuCore.ModeRealSimulation)
                {
                    MyCpu.MyCpuCore.SaveFIlterMode = 1;
                    MyCpu.ProfLhk = 1;
                    return;
                }

                // Defaults are set first and then replaced by the block words below. AxisTang
                // starts at -1 and is set only by a valid ParzVar[6].
                MyCpu.AxisTang =-1;
                MyCpu.MyUsAfc.AfcOn = true;
                MyCpu.MyUsAfc.IncludeArc = true;

                MyCpu.MyUsAfc.RemoveShort = false;
                MyCpu.MyUsAfc.JoinG1 = false;
                MyCpu.MyUsAfc.OnlyJoinAndRemove = false;
                MyCpu.MyUsAfc.Fmin = double.MinValue;
                MyCpu.MyUsAfc.FastMode = 1;
                MyCpu.MyUsAfc.MinLenSegmentToArc = 10;
                MyCpu.MyUsAfc.MinSegmentToArc = 3;


                MyCpu.MyUsAfc.RadiusPercTollerance = 5;
                MyCpu.MyUsAfc.MaxRadiusSegmentToArc = 100;
                


                //Se 101 usa il G1regen
                if (MyCpu.ParzVar[0] == -100) MyCpu.MyUsAfc.AfcOnInDemo = true;
                else MyCpu.MyUsAfc.AfcOnInDemo = false;
                // InitAfc runs with the defaults above and the AfcOnInDemo choice. Words 1 to 10
                // are applied after it.
                MyCpu.MyUsAfc.InitAfc();

                //Determina la ProfLhk
                if (MyMaster.GetLink.MyCpu.GetMyFixed.BufferLen  > 0) MyCpu.ProfLhk = MyMaster.GetLink.MyCpu.GetMyFixed.BufferLen * 4;
                else MyCpu.ProfLhk = 32;

                // ProfLhk is four times BufferLen when that is positive and 32 otherwise; for
                // example, BufferLen 16 gives 64. SaveFIlterMode keeps a copy of it.
                MyCpu.MyCpuCore.SaveFIlterMode = MyCpu.ProfLhk;
                // A ParzVar[1] of 1 leaves arcs out. Alpha falls back to 0 when ParzVar[2] is not
                // given, while Fmin and FastMode keep their defaults.
                if (MyCpu.ParzVar[1] == 1) MyCpu.MyUsAfc.IncludeArc = false;
                if (MyCpu.ParzVar[2] != double.MinValue) MyCpu.MyUsAfc.Alpha = MyCpu.ParzVar[2];
                else MyCpu.MyUsAfc.Alpha = 0;
                if (MyCpu.ParzVar[3] != double.MinValue) MyCpu.MyUsAfc.Fmin = MyCpu.ParzVar[3];
                if (MyCpu.ParzVar[4] != double.MinValue) MyCpu.MyUsAfc.FastMode = (int)MyCpu.ParzVar[4];

                MyCpu.MyUsAfc.CalcAcc = true;
                MyCpu.MyUsAfc.CalcRadius = false;

                // Option bits: 1 RemoveShort, 2 JoinG1, 4 OnlyJoinAndRemove, 8 turns CalcAcc off,
                // and 16 turns CalcRadius on. For example, 5 sets RemoveShort and
                // OnlyJoinAndRemove.
                int Options = (int)MyCpu.ParzVar[5];
                if ((Options & 1) == 1) MyCpu.MyUsAfc.RemoveShort = true;
                if ((Options & 2) == 2) MyCpu.MyUsAfc.JoinG1 = true;
                if ((Options & 4) == 4) MyCpu.MyUsAfc.OnlyJoinAndRemove = true;
                if ((Options & 8) == 8) MyCpu.MyUsAfc.CalcAcc = false;
                if ((Options & 16) == 16) MyCpu.MyUsAfc.CalcRadius = true;

                // ParzVar[6] sets the tangent axis only when it is within 0 to Nassi - 1 and is
                // neither plane axis of VarCpu[0].
                if (MyCpu.ParzVar[6] >= 0 && MyCpu.ParzVar[6] < MyMaster.GetLoadConfig.Nassi) {
                    //Tang on axe
                    if (MyCpu.ParzVar[6] != MyCpu.VarCpu[0].PianoLav[0] && MyCpu.ParzVar[6] != MyCpu.VarCpu[0].PianoLav[1])
                     MyCpu.AxisTang = (int)MyCpu.ParzVar[6];
                }

                // Words 7 to 10 replace the defaults for MinLenSegmentToArc, RadiusPercTollerance,
                // MinSegmentToArc (truncated to int) and MaxRadiusSegmentToArc.
                if (MyCpu.ParzVar[7] != double.MinValue) MyCpu.MyUsAfc.MinLenSegmentToArc = MyCpu.ParzVar[7];
                if (MyCpu.ParzVar[8] != double.MinValue) MyCpu.MyUsAfc.RadiusPercTollerance = MyCpu.ParzVar[8];
                if (MyCpu.ParzVar[9] != double.MinValue) MyCpu.MyUsAfc.MinSegmentToArc = (int)MyCpu.ParzVar[9];              
                if (MyCpu.ParzVar[10] != double.MinValue) MyCpu.MyUsAfc.MaxRadiusSegmentToArc = MyCpu.ParzVar[10];
            }

            else {
                //Controlli
                if (MyCpu.ParzVar[0] > 0) MyCpu.MyAfc.AfcOn = true;
                else {
                    // A zero or negative ParzVar[0] while MyUsAfc is on switches only that mode
                    // off and resets ProfLhk and SaveFIlterMode to 1. MyAfc and its settings are
                    // left unchanged.
                    if (MyCpu.MyUsAfc.AfcOn) {
                        MyCpu.ProfLhk = 1;
                        MyCpu.MyCpuCore.SaveFIlterMode = 1;

                        MyCpu.MyUsAfc.AfcOn = false;
                        return;
                    }

                    MyCpu.MyAfc.AfcOn = false;
                }
                // Average takes the value only above 1; 1 or less gives 0.
                int Val = (int)MyCpu.ParzVar[0];
                if (Val > 1) MyCpu.MyAfc.Average = Val;
                else MyCpu.MyAfc.Average = 0;

                // InerziaAxis uses the absolute value of ParzVar[1] and defaults to 1 when it is
                // not given.
                if (MyCpu.ParzVar[1] != double.MinValue) MyCpu.MyAfc.InerziaAxis = System.Math.Abs(MyCpu.ParzVar[1]);
                else MyCpu.MyAfc.InerziaAxis = 1;

                // SglVel stays -1 unless ParzVar[2] is given and truncates to a positive int.
                MyCpu.MyAfc.SglVel = -1;
                if (MyCpu.ParzVar[2] != double.MinValue) {
                    Val = (int)MyCpu.ParzVar[2];
                    if (Val > 0) MyCpu.MyAfc.SglVel = Val;
                 }

                // AfcFmin is 0 unless ParzVar[3] is given.
                MyCpu.MyAfc.AfcFmin = 0;
                if (MyCpu.ParzVar[3] != double.MinValue) MyCpu.MyAfc.AfcFmin = MyCpu.ParzVar[3];

            }
        }

        /// <summary>
        /// Demo counterpart of IsoG69. It sets DemoProfLhk instead of ProfLhk and leaves
        /// SaveFIlterMode as it is.
        /// </summary>
        public void IsoG69_Demo() {
            if (MyCpu.ParzVar[0] <= 0) MyCpu.ParzVar[0] = 1;
            MyCpu.DemoProfLhk = (int)MyCpu.ParzVar[0];

            MyCpu.AxisTang = MyCpu.FetchByte;
            if (MyCpu.AxisTang == 255) MyCpu.AxisTang = -1;
        }

        /// <summary>
        /// A zero or negative ParzVar[0] is first raised to 1, then truncated into ProfLhk and
        /// copied to SaveFIlterMode. The byte operand 255 means no tangent axis and is stored as
        /// -1.
        /// </summary>
        public void IsoG69() {
            if (MyCpu.ParzVar[0] <= 0) MyCpu.ParzVar[0] = 1;
            MyCpu.ProfLhk = (int)MyCpu.ParzVar[0];
            MyCpu.MyCpuCore.SaveFIlterMode = MyCpu.ProfLhk;
            MyCpu.AxisTang = MyCpu.FetchByte;
            if (MyCpu.AxisTang == 255) MyCpu.AxisTang = -1;
        }

        /// <summary>
        /// The modulo mode comes from ParzVar[0], clamped to 0 to 4, and the axis from a
        /// code-stream byte. An axis outside 0 to Nassi - 1 sets ERROR_NO_AXIS after the mode is
        /// already stored.
        /// </summary>
        public void IsoG36() {
            if (IfMove) return;
            MyCpu.ModuloAsse.Mode = (int)MyCpu.ParzVar[0];
            if (MyCpu.ModuloAsse.Mode < 0) MyCpu.ModuloAsse.Mode = 0;
            if (MyCpu.ModuloAsse.Mode > 4) MyCpu.ModuloAsse.Mode = 4;

            MyCpu.ModuloAsse.QualeAsse = MyCpu.FetchByte;
            if (MyCpu.ModuloAsse.QualeAsse < 0 || MyCpu.ModuloAsse.QualeAsse >= MyMaster.GetLoadConfig.Nassi) {
                MyCpu.RunTimeError = Vcpu.ERROR_NO_AXIS;
                return;
            }
            // LastAng is seeded with the axis's present theoretical position, normalised, so
            // CalcModule starts from where the axis stands.
            double value = MyCpu.MyGestIO.ReadQuotaTeor(MyCpu.ModuloAsse.QualeAsse);
            value = MyCpu.MyCpuCore.Normalize(value, MyCpu.ModuloAsse.QualeAsse);
            MyCpu.LastAng = value;
        }

        /// <summary>
        /// Without MyExtension the code is reported as ERROR_PARSE; otherwise the extension handles
        /// it.
        /// </summary>
        public void IsoG1000() {
            if (MyMaster.MyExtension == null) {
                MyCpu.RunTimeError = Vcpu.ERROR_PARSE;
                return;
            }
            MyMaster.MyExtension.CodeG1000();
        }

        public void IsoG67() {
            MyCpu.UsaPxLinetoOnly = false;
        }

        /// <summary>
        /// VelTang is 0 unless ParzVar[0] is given, and VarTang is on only when VelTang is
        /// positive. ParzVar[1], when given, selects the tangent axis.
        /// </summary>
        public void IsoG68() {
            MyCpu.UsaPxLinetoOnly = true;
            MyCpu.MyVarTang.Fvartang.VelTang = 0;
            if (MyCpu.ParzVar[0] != double.MinValue) MyCpu.MyVarTang.Fvartang.VelTang = MyCpu.ParzVar[0];
            if (MyCpu.MyVarTang.Fvartang.VelTang > 0) MyCpu.MyVarTang.Fvartang.VarTang = true;
            else MyCpu.MyVarTang.Fvartang.VarTang = false;
            if (MyCpu.ParzVar[1] != double.MinValue) {
                int Val = (int)MyCpu.ParzVar[1];
                // Values below 0 or above Nassi set ERROR_NO_AXIS and leave AxisTang unchanged.
                if (Val < 0 || Val > MyMaster.GetLoadConfig.Nassi) {
                    MyCpu.RunTimeError = Vcpu.ERROR_NO_AXIS;
                }
                else MyCpu.AxisTang = Val;
            }
        }

        public void IsoG82() {
            IsoG8292(true);
        }

        /// <summary>
        /// Makes the present position of each given axis its zero; the word value itself is not
        /// used. The zero is stored in both CPUs and written in ResQuote units, then zeros are
        /// enabled and ResetQuote runs.
        /// </summary>
        public void IsoG8292(Boolean Sens) {
            if (IfMove) return;
            double Val;
            for (int i = 0; i < MyMaster.GetLoadConfig.Nassi; i++) {
                if (MyCpu.ParzVar[i] != double.MinValue) {
                    // The position comes from LastCounter in a simulation run, from GetCounterAxis
                    // when TypeRun is above 1, and from ReadQuotaTeor otherwise.
                    if (MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun == VcpuCore.TYPE_RUN_SIMULA) Val = GetCounterAxisForPreview(i);
                    else
                        if (MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun > 1)
                            Val = MyCpu.MyGestIstr.GetCounterAxis(i);
                        else
                            Val = MyCpu.MyGestIO.ReadQuotaTeor(i);

                    // With Sens (G82) and a head selected, head parameter 9 + i is subtracted. For
                    // example, position 200 with parameter 50 gives a zero of 150.
                    if (Sens == true) {
                        if (MyCpu.SelectHd != -1)
                            Val -= MyCpu.GetParHd(9 + i);
                    }

                    MyCpu.VarCpu[0].AxisZeri[MyCpu.PuntZeroPezzo[i]].Count[i] = Val;
                    MyCpu.VarCpu[1].AxisZeri[MyCpu.PuntZeroPezzo[i]].Count[i] = Val;
                    MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrZeri + i, (int)(Val * MyCpu.ResQuote));
                }
            }
            MyCpu.AbilitaZeri = true;
            MyMaster.ResetQuote();
        }

        /// <summary>
        /// Plain G49 builds the axis mask from the given words, stores it and applies it. G49.0
        /// applies 0 and G49.1 applies the stored mask again; other extensions do nothing.
        /// </summary>
        public void IsoG49() {
            if (IfMove) return;
            int SavePar = GetCodeGExt();
            if (SavePar != -1) {
                if (SavePar == 0) MyCpu.MyCommand.SetMildMode(0);
                else if (SavePar == 1) MyCpu.MyCommand.SetMildMode(m_G49Axes);
            }
            else {
                m_G49Axes = 0;

                // Each given axis i sets bit 1 << i: words on axes 0 and 2 give 0b101 = 5.
                int bita = 1;
                for (int i = 0; i < MyMaster.GetLoadConfig.Nassi; i++) {
                    if (MyCpu.ParzVar[i] != double.MinValue) m_G49Axes |= bita;
                    bita <<= 1;
                }
                MyCpu.MyCommand.SetMildMode(m_G49Axes);
            }

        }

        /// <summary>
        /// For each given axis, the present theoretical position wrapped into 0 to 360 becomes the
        /// new counter, and its zero is cleared on both CPUs and in the fixed area.
        /// </summary>
        public void IsoG86() {
            if (IfMove) return;
            double Val, Val_Mod;
            for (int i = 0; i < MyMaster.GetLoadConfig.Nassi; i++) {
                if (MyCpu.ParzVar[i] != double.MinValue) {
                    Val = MyCpu.MyGestIO.ReadQuotaTeor(i);
                    // For example, 725 becomes 5 and -30 becomes 330.
                    Val_Mod = CalcMod360(Val);
                    MyCpu.VarCpu[0].AxisZeri[MyCpu.PuntZeroPezzo[i]].Count[i] = 0d;
                    MyCpu.VarCpu[1].AxisZeri[MyCpu.PuntZeroPezzo[i]].Count[i] = 0d;
                    MyCpu.MyCommand.PresetCount(i, Val_Mod);
                    MyCpu.SetInitCnt(Val_Mod, i, 0);
                    MyCpu.SetInitCnt(Val_Mod, i, 1);
                    MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrZeri + i, 0);
                }
            }
            MyMaster.ResetQuote();
        }

        /// <summary>
        /// The C# % operator keeps the sign of the dividend, so a negative remainder is shifted up
        /// by 360: -30 % 360 = -30, then 330. Exact multiples give 0.
        /// </summary>
        internal double CalcMod360(Double Quota) {
            double Per = 360;
            double Resto = Quota % Per;
            if (Resto < 0) Resto = Per + Resto;
            return Resto;
        }

        /// <summary>
        /// Checked by most handlers before they change state. When it returns true, the handler
        /// must return at once; those handlers read their code-stream bytes only after this test,
        /// so a repeated pass reads the same operands.
        /// </summary>
        public Boolean IfMove {
            get {
                //Se è in attesa di blocchi
                if (MyCpu.VarCpu[MyCpu.ActualCpu].LhK.Count > 0) {
                    // Pending LhK blocks are flushed first. The instruction then sleeps 5 ms and
                    // repeats, stepping back the ProgramCounter of ActualProcess by one.
                    MyCpu.MyClearLhk();
                    System.Threading.Thread.Sleep(5);
                    MyCpu.VarCpu[MyCpu.ActualProcess].ProgramCounter -= 1;
                    return true;
                }

                // While MyPx_Move reports 1, the instruction keeps repeating every 5 ms.
                if (MyCpu.MyPx_Move() == 1) {
                    System.Threading.Thread.Sleep(5);
                    MyCpu.VarCpu[MyCpu.ActualProcess].ProgramCounter -= 1;
                    return true;
                }
                // Once no motion is pending, a ProfLhk of 1 is put back to SaveProfLhk before the
                // handler goes on.
                if (MyCpu.VarCpu[MyCpu.ActualCpu].ProfLhk == 1) MyCpu.VarCpu[MyCpu.ActualCpu].ProfLhk = MyCpu.VarCpu[MyCpu.ActualCpu].SaveProfLhk;
                return false;
            }
        }

        /// <summary>
        /// Passes the offsets of axes 0 to 2 to Gsimula, using 0 for the third value on a two-axis
        /// machine.
        /// </summary>
        private void SetSimulaOffset() {
            if (MyMaster.GetLoadConfig.Nassi == 2) MyCpu.Gsimula.SetOffset(MyCpu.VarCpu[0].AxisOffset[MyCpu.VarCpu[0].PuntOffset].Count[0],
                                                                           MyCpu.VarCpu[0].AxisOffset[MyCpu.VarCpu[0].PuntOffset].Count[1],
                                                                           0);
            else MyCpu.Gsimula.SetOffset(MyCpu.VarCpu[0].AxisOffset[MyCpu.VarCpu[0].PuntOffset].Count[0],
                                                                           MyCpu.VarCpu[0].AxisOffset[MyCpu.VarCpu[0].PuntOffset].Count[1],
                                                                           MyCpu.VarCpu[0].AxisOffset[MyCpu.VarCpu[0].PuntOffset].Count[2]);
        }

        internal void IsoG95Demo() {
            IsoG8595(false);
            SetSimulaOffset();
        }

        public void IsoG95() {
            IsoG8595(false);
        }

        /// <summary>
        /// Returns CPU 0's last counter for the axis. An axis at or beyond Nassi sets ERROR_NO_AXIS
        /// and returns 0.
        /// </summary>
        internal double GetCounterAxisForPreview(int _Count) {
            if (_Count >= MyMaster.GetLoadConfig.Nassi) {
                MyCpu.RunTimeError = Vcpu.ERROR_NO_AXIS;
                return 0;
            }
            double FendlC = MyCpu.VarCpu[0].LastCounter.AxisCounter[_Count];
            return FendlC;
        }

        public void IsoG85() {
            IsoG8595(true);
        }

        /// <summary>
        /// Same as IsoG8292, but the present positions become offsets in the current offset slot,
        /// and AbilitaOffset is set instead of AbilitaZeri.
        /// </summary>
        public void IsoG8595(Boolean Sens) {
            if (IfMove) return;
            double Val;
            for (int i = 0; i < MyMaster.GetLoadConfig.Nassi; i++) {
                if (MyCpu.ParzVar[i] != double.MinValue) {
                    if (MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun == VcpuCore.TYPE_RUN_SIMULA) Val = GetCounterAxisForPreview(i);
                    else
                        if (MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun > 1) Val = MyCpu.MyGestIstr.GetCounterAxis(i);
                        else Val = MyCpu.MyGestIO.ReadQuotaTeor(i);

                    if (Sens == true) {
                        //Se abilitata e vale -1 è offset fisso
                        if (MyCpu.SelectHd != -1) Val -= MyCpu.GetParHd(9 + i);
                    }

                    MyCpu.VarCpu[0].AxisOffset[MyCpu.VarCpu[0].PuntOffset].Count[i] = Val;
                    MyCpu.VarCpu[1].AxisOffset[MyCpu.VarCpu[1].PuntOffset].Count[i] = Val;
                    MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrOffset + i, (int)(Val * MyCpu.ResQuote));
                }
            }
            MyCpu.AbilitaOffset = true;
            MyMaster.ResetQuote();
        }

        /// <summary>
        /// Copies the active CPU's counter of each given axis into every queued LhK entry of the
        /// other CPU and into that CPU's initial counter.
        /// </summary>
        public void IsoG84() {
            if (IfMove) return;
            double Val;
            int Other;
            // Any ActualCpu other than 1 makes CPU 1 the other CPU.
            if (MyCpu.ActualCpu == 1) Other = 0; else Other = 1;

            for (int i = 0; i < MyMaster.GetLoadConfig.Nassi; i++) {
                if (MyCpu.ParzVar[i] != double.MinValue) {
                    Val = MyCpu.VarCpu[MyCpu.ActualCpu].CountAxis.AxisCounter[i];

                    for (int j = 0; j < MyCpu.VarCpu[Other].LhK.Count; j++) MyCpu.VarCpu[Other].LhK[j].AxisCounter[i] = Val;

                    MyCpu.SetInitCnt(Val, i, Other);
                }
            }
        }

        /// <summary>
        /// Writes the first limit set back only while _ExtLimits is set, and clears that flag
        /// first.
        /// </summary>
        internal void ReimpostaLimExt() {
            if (MyMaster._ExtLimits == false) return;
            MyMaster._ExtLimits = false;
            ScriviLim("LIMITE_P_", MyCpu.FirstLimitP);
            ScriviLim("LIMITE_N_", MyCpu.FirstLimitN);
        }

        /// <summary>
        /// Writes the second limit set and sets _ExtLimits, even if it was already set.
        /// </summary>
        internal void ScambiaLimExt() {
            MyMaster._ExtLimits = true;
            ScriviLim("LIMITE_P_", MyCpu.SecondLimitP);
            ScriviLim("LIMITE_N_", MyCpu.SecondLimitN);
        }

        /// <summary>
        /// Only values 0 and 1 are acted on: 0 restores the first limits and 1 switches to the
        /// second.
        /// </summary>
        internal void ExtG81(int Val) {
            if (Val < 0 || Val > 1) return;
            // An int.MinValue in SecondLimitN[0] means no second limit set is present, and the
            // call then does nothing.
            if (MyCpu.SecondLimitN[0] == int.MinValue) return;
            switch (Val) {
                case 0:
                    ReimpostaLimExt();
                    break;
                case 1:
                    ScambiaLimExt();
                    break;
            }
        }

        /// <summary>
        /// Same sequence as IsoG43, with the inputs taken from MyCommand.ParamExtG43 instead of the
        /// block words and code stream. There is no motion wait and no range check on the axis.
        /// </summary>
        internal void ExtG43() {
            if (MyMaster.MyCommand.ParamExtG43.ToolLen == 0) MyCpu.VarCpu[MyCpu.ActualCpu].CorrettoreLungh.Lunghezza = MyCpu.GetParTab(1);
            else MyCpu.VarCpu[MyCpu.ActualCpu].CorrettoreLungh.Lunghezza = MyMaster.MyCommand.ParamExtG43.ToolLen;
            MyCpu.AttivaCorrG43 = false;
            // Kmode 1 or 2 selects the AttivaCorrG43 mode, and Kmode 2 also negates the length.
            // Any other Kmode sets AttivaCorrL instead.
            if (MyMaster.MyCommand.ParamExtG43.Kmode == 1 || MyMaster.MyCommand.ParamExtG43.Kmode == 2) MyCpu.AttivaCorrG43 = true;
            if (MyMaster.MyCommand.ParamExtG43.Kmode == 2) MyCpu.VarCpu[MyCpu.ActualCpu].CorrettoreLungh.Lunghezza = -MyCpu.VarCpu[MyCpu.ActualCpu].CorrettoreLungh.Lunghezza;
            MyCpu.VarCpu[MyCpu.ActualCpu].CorrettoreLungh.QualeAsse = MyMaster.MyCommand.ParamExtG43.Axis;
            MyCpu.VarCpu[MyCpu.ActualCpu].CorrettoreLungh.Senso = MyMaster.MyCommand.ParamExtG43.Direction;
            // ResetOnlyQuote runs after the length is written, so offsets and zeros are recomputed
            // with the new length.
            if (MyCpu.AttivaCorrG43 == false) MyCpu.AttivaCorrL = true;
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.LungezzaUtensile, (int)(MyCpu.VarCpu[MyCpu.ActualCpu].CorrettoreLungh.Lunghezza * MyCpu.ResQuote));
            //Ricalcola Offset e zeri
            MyMaster.ResetOnlyQuote();

            //Se attivata la thl Inline bisogna settare il counter attuale
            if (MyCpu.AttivaCorrG43) {
                // In AttivaCorrG43 mode, the active CPU's initial counters are reloaded from the
                // theoretical positions of all axes.
                double Val;
                for (int i = 0; i < MyMaster.GetLoadConfig.Nassi; i++) {
                    Val = MyCpu.MyGestIO.ReadQuotaTeor(i);
                    MyCpu.SetInitCnt(Val, i, MyCpu.ActualCpu);
                }
            }
        }

        /// <summary>
        /// G44Ext 1 suspends the length correction, 2 resumes it, and any other value cancels it as
        /// IsoG44 does.
        /// </summary>
        internal void ExtG44() {
            //Sospende la Comp L ma la lascia attiva quindi la maschera senza dover re-azzerare
            if (MyMaster.MyCommand.ParamExtG43.G44Ext == 1) {
                MyCpu.SospendiCorrL = true;
                
            }
                //Riprende la comp
            else if (MyMaster.MyCommand.ParamExtG43.G44Ext == 2) {
                MyCpu.SospendiCorrL = false;

            }
            //Disattiva la comp L
            else {
                // The counters are reloaded before the length is zeroed, while AttivaCorrG43 still
                // shows whether they need it.
                MyCpu.AttivaCorrL = false;
                if (MyCpu.AttivaCorrG43) {
                    double Val;
                    for (int i = 0; i < MyMaster.GetLoadConfig.Nassi; i++) {
                        Val = MyCpu.MyGestIO.ReadQuotaTeor(i);
                        MyCpu.SetInitCnt(Val, i, MyCpu.ActualCpu);
                    }
                }
                MyCpu.VarCpu[MyCpu.ActualCpu].CorrettoreLungh.Lunghezza = 0;
                MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.LungezzaUtensile, (int)(MyCpu.VarCpu[MyCpu.ActualCpu].CorrettoreLungh.Lunghezza * MyCpu.ResQuote));
                MyCpu.AttivaCorrG43 = false;
                //Ricalcola Offset e zeri
                MyMaster.ResetOnlyQuote();

            }
        }

        /// <summary>
        /// Sets tool length correction. A ParzVar[0] of 0 takes the length from GetParTab(1);
        /// otherwise the word is the length.
        /// </summary>
        public void IsoG43() {
            if (IfMove) return;
            //Legge il valore del tool
            if (MyCpu.ParzVar[0] == 0) MyCpu.VarCpu[MyCpu.ActualCpu].CorrettoreLungh.Lunghezza = MyCpu.GetParTab(1);
            else MyCpu.VarCpu[MyCpu.ActualCpu].CorrettoreLungh.Lunghezza = MyCpu.ParzVar[0];
            // A ParzVar[1] of 1 or 2 selects the AttivaCorrG43 mode, and 2 also negates the
            // length. Without one of these, AttivaCorrL is set further down.
            MyCpu.AttivaCorrG43 = false;
            if (MyCpu.ParzVar[1] != double.MinValue) {
                if (MyCpu.ParzVar[1] == 1 || MyCpu.ParzVar[1] == 2) MyCpu.AttivaCorrG43 = true;
                if (MyCpu.ParzVar[1] == 2) MyCpu.VarCpu[MyCpu.ActualCpu].CorrettoreLungh.Lunghezza = -MyCpu.VarCpu[MyCpu.ActualCpu].CorrettoreLungh.Lunghezza;
            }
            // The first code-stream byte is the corrected axis, which must be within 0 to Nassi -
            // 1 or ERROR_ASSE_CORR_LUNGH is set.
            int Val = MyCpu.FetchByte;
            if (Val < 0 || Val >= MyMaster.GetLoadConfig.Nassi) {
                MyCpu.RunTimeError = Vcpu.ERROR_ASSE_CORR_LUNGH;
                return;
            }
            MyCpu.VarCpu[MyCpu.ActualCpu].CorrettoreLungh.QualeAsse = Val;
            // The second byte gives the direction: 0 stores false and anything else true.
            Val = MyCpu.FetchByte;
            if (Val == 0) MyCpu.VarCpu[MyCpu.ActualCpu].CorrettoreLungh.Senso = false;
            else MyCpu.VarCpu[MyCpu.ActualCpu].CorrettoreLungh.Senso = true;
            // The length is written in ResQuote units, so 120.5 with ResQuote 1000 is written as
            // 120500.
            if (MyCpu.AttivaCorrG43 == false) MyCpu.AttivaCorrL = true;
            MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.LungezzaUtensile, (int)(MyCpu.VarCpu[MyCpu.ActualCpu].CorrettoreLungh.Lunghezza * MyCpu.ResQuote));
            //Ricalcola Offset e zeri
            MyMaster.ResetOnlyQuote();
            //Se attivata la thl Inline bisogna settare il counter attuale
            if (MyCpu.AttivaCorrG43) {
                double Val2;
                for (int i = 0; i < MyMaster.GetLoadConfig.Nassi; i++) {
                    Val2 = MyCpu.MyGestIO.ReadQuotaTeor(i);
                    MyCpu.SetInitCnt(Val2, i, MyCpu.ActualCpu);
                }
            }
        }

        /// <summary>
        /// G44.1 suspends the length correction and G44.2 resumes it. Any other extension,
        /// including none, cancels it: the length becomes 0, the fixed-area word is cleared and
        /// ResetOnlyQuote runs.
        /// </summary>
        public void IsoG44() {
            if (IfMove) return;
            //Sospende la Comp L ma la lascia attiva quindi la maschera senza dover re-azzerare
            int SavePar = GetCodeGExt();
            // Suspend and resume only switch SospendiCorrL; the length and the active flags stay
            // as they are.
            if (SavePar == 1) {
                MyCpu.SospendiCorrL = true;
            }
                //Riprende la comp
            else if (SavePar == 2) {
                MyCpu.SospendiCorrL = false;
            }
            //Disattiva la comp L
            else {
                MyCpu.AttivaCorrL = false;
                if (MyCpu.AttivaCorrG43) {
                    double Val;
                    for (int i = 0; i < MyMaster.GetLoadConfig.Nassi; i++) {
                        Val = MyCpu.MyGestIO.ReadQuotaTeor(i);
                        MyCpu.SetInitCnt(Val, i, MyCpu.ActualCpu);
                    }
                }
                MyCpu.VarCpu[MyCpu.ActualCpu].CorrettoreLungh.Lunghezza = 0;
                MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.LungezzaUtensile, (int)(MyCpu.VarCpu[MyCpu.ActualCpu].CorrettoreLungh.Lunghezza * MyCpu.ResQuote));
                MyCpu.AttivaCorrG43 = false;
                //Ricalcola Offset e zeri
                MyMaster.ResetOnlyQuote();

            }
        }

        /// <summary>
        /// Turns the G45 correction off once motion stops.
        /// </summary>
        public void IsoG46() {
            if (IfMove) return;
            MyCpu.AttivaG45 = false;
        }
       
        /// <summary>
        /// Reads the axis and the direction from the code stream, then enables the G45 correction.
        /// </summary>
        public void IsoG45() {
            if (IfMove) return;
            MyCpu.VarCpu[MyCpu.ActualCpu].ParG45.QualeAsse = MyCpu.FetchByte;
            // The axis must be outside the active plane and within 0 to Nassi - 1; either failure
            // sets ERROR_ASSE_CORR_LUNGH, and QualeAsse has already been stored.
            if (MyCpu.VarCpu[MyCpu.ActualCpu].ParG45.QualeAsse == MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[0] || MyCpu.VarCpu[MyCpu.ActualCpu].ParG45.QualeAsse == MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[1]) {
                MyCpu.RunTimeError = Vcpu.ERROR_ASSE_CORR_LUNGH;
                return;
            }
            if (MyCpu.VarCpu[MyCpu.ActualCpu].ParG45.QualeAsse < 0 || MyCpu.VarCpu[MyCpu.ActualCpu].ParG45.QualeAsse >= MyMaster.GetLoadConfig.Nassi) {
                MyCpu.RunTimeError = Vcpu.ERROR_ASSE_CORR_LUNGH;
                return;
            }

            // A direction byte of 0 stores false, and any other value stores true.
            int Val = MyCpu.FetchByte;
            if (Val == 0) MyCpu.VarCpu[MyCpu.ActualCpu].ParG45.Senso = false;
            else MyCpu.VarCpu[MyCpu.ActualCpu].ParG45.Senso = true;
            MyCpu.AttivaG45 = true;

        }

        /// <summary>
        /// Sets DefAxisProf from a code-stream byte. The axis must not be a plane axis and must be
        /// within 0 to Nassi - 1; otherwise ERROR_NO_AXIS is set.
        /// </summary>
        public void IsoG48() {
            if (IfMove) return;
            int Val = MyCpu.FetchByte;
            if (Val == MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[0] || Val == MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[1]) {
                MyCpu.RunTimeError = Vcpu.ERROR_NO_AXIS;
                return;
            }
            if (Val < 0 || Val >= MyMaster.GetLoadConfig.Nassi) {
                MyCpu.RunTimeError = Vcpu.ERROR_NO_AXIS;
                return;
            }
            MyCpu.DefAxisProf = Val;
        }

        /// <summary>
        /// Calls MySimula without a null test, even when IsoG48 rejected the axis.
        /// </summary>
        public void IsoG48Demo() {
            IsoG48();
            MyMaster.MySimula.MyPiano.SetAsseZ(MyCpu.DefAxisProf);
        }

        /// <summary>
        /// Enables (.1) or disables (.2) one axis over several passes. The first pass sends the
        /// command and records EnableInProgress; later passes poll a status bit until it changes or
        /// the timeout is reached.
        /// </summary>
        void _IsoG71(int _Ext) {
            int Axis = MyCpu.FetchByte;
            // The axis byte is fetched before this test, so each polling pass consumes the same
            // operand.
            if (MyCpu.EnableInProgress != -1) {
                Boolean _Off = false;
                int bita = MyCpu.EnableInProgress;
                // An axis is stored plainly for enable and as axis + 100 for disable: 102 means
                // disable axis 2.
                if (bita >= 100) {
                    bita -= 100;
                    _Off = true;
                }

                // The tested bit is 0x800000 shifted by the axis, so axis 2 gives 0x2000000.
                // Enable completes when the bit is set, and disable when it is clear.
                uint Axis_1 = 0x800000;
                Axis_1 <<= bita;
                int Val = MyMaster.GetLink.GetVeryLink.ReadInt32(MyCpu.MyFixed.GetAddrStatus1);
                if (_Off == false) {
                    if ((Val & Axis_1) == Axis_1) {
                        MyCpu.EnableInProgress = -1;
                        MyCpu.SetInitialCount(); //abilitato per test
                        return;
                    }
                }
                else {
                    if (!((Val & Axis_1) == Axis_1)) {
                        MyCpu.EnableInProgress = -1;
                        MyCpu.SetInitialCount(); //abilitato per test
                        return;
                    }
                }
                // Past the deadline, ERROR_TIMEOUT is raised and CnInStop is called. Before it,
                // the instruction waits 5 ms and repeats.
                if (MyMaster.TotalMillisec >= TimeOutEnable) {
                    MyCpu.RunTimeError = Vcpu.ERROR_TIMEOUT;
                    MyCpu.MyCommand.CnInStop(true);
                }
                else {
                    // Stepping back 2 and storing _Ext again in CodeGExt lets the repeated pass
                    // reach _IsoG71 with the same extension.
                    System.Threading.Thread.Sleep(5);
                    MyCpu.VarCpu[MyCpu.ActualProcess].ProgramCounter -= 2;
                    MyCpu.CodeGExt = _Ext;
                }
                return;
            }
            // The first pass waits for motion and checks the axis range. In SimulaIso it stops
            // here, sending no command and leaving EnableInProgress at -1.
            if (IfMove) return;
            if (Axis < 0 || Axis >= MyMaster.GetLoadConfig.Nassi) {
                MyCpu.RunTimeError = Vcpu.ERROR_NO_AXIS;
                return;
            }
            if (MyCpu.SimulaIso) return;

            // The command is wrapped between a virtual stop (parameter 0) and a virtual run
            // (parameter 1), each synchronised before the next step.
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar1, 0);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, Gest.GestCommand.VIRTUAL_RUN_STOP);
            MyMaster.GetLink.MyCpu.MyCommand.Syncronyze(true, "Virtual Stop()");
            // Extension 1 sends StEnable with 1, and any other extension reaching here sends 0.
            if (_Ext == 1) {
                MyCpu.MyCommand.StEnable(Axis, 1);
                MyCpu.EnableInProgress = Axis;
            }
            else {
                MyCpu.MyCommand.StEnable(Axis, 0);
                MyCpu.EnableInProgress = Axis + 100;
            }
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmdPar1, 1);
            MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.GetMyFixed.AddrCmd, Gest.GestCommand.VIRTUAL_RUN_STOP);
            MyMaster.GetLink.MyCpu.MyCommand.Syncronyze(true, "Virtual Run()");

            // The instruction is repeated from here for polling; the deadline is the current time
            // plus TimeOutEnable.
            MyCpu.VarCpu[MyCpu.ActualProcess].ProgramCounter -= 2;
            TimeOutEnable = MyMaster.TotalMillisec + MyMaster.GetLoadConfig.TimeOutEnable;
            MyCpu.CodeGExt = _Ext;
        }

        /// <summary>
        /// Homes one axis over several passes. The first pass starts homing and records
        /// HomeInCorso; later passes poll a status bit until it is set or the timeout is reached.
        /// Extensions .1 and .2 go to _IsoG71 instead.
        /// </summary>
        public void IsoG71() {
            // The motion wait is applied only while no homing is running, so polling passes are
            // not held back by the wait.
            if (MyCpu.HomeInCorso == -1 && IfMove) return;
            int Axis;
            int SavePar = GetCodeGExt();
            if (SavePar == 1 || SavePar == 2) {
                _IsoG71(SavePar);
                return;
            }
            // While homing runs, the axis byte is still fetched so the code stream stays aligned
            // for the repeat.
            if (MyCpu.HomeInCorso != -1) {
                // The tested bit is 0x4000 shifted by the homing axis, so axis 1 gives 0x8000.
                uint Axis_1 = 0x4000;
                Axis_1 <<= MyCpu.HomeInCorso;
                int Val = MyMaster.GetLink.GetVeryLink.ReadInt32(MyCpu.MyFixed.GetAddrStatus1);
                Axis = MyCpu.FetchByte;
                if ((Val & Axis_1) == Axis_1) {
                    MyCpu.HomeInCorso = -1;
                    MyCpu.SetInitialCount(); //abilitato per test
                }
                else if (MyMaster.TotalMillisec >= TimeOutHome) {
                    MyCpu.RunTimeError = Vcpu.ERROR_TIMEOUT;
                    MyCpu.MyCommand.CnInStop(true);
                }
                else {
                    System.Threading.Thread.Sleep(5);
                    MyCpu.VarCpu[MyCpu.ActualProcess].ProgramCounter -= 2;
                }
            }
            else {
                // First pass: it waits for motion and checks the axis. In SimulaIso it stops
                // before sending StHome, so HomeInCorso stays -1.
                if (IfMove) return;
                Axis = MyCpu.FetchByte;
                if (Axis < 0 || Axis >= MyMaster.GetLoadConfig.Nassi) {
                    MyCpu.RunTimeError = Vcpu.ERROR_NO_AXIS;
                    return;
                }
                if (MyCpu.SimulaIso) return;

                // After StHome, the instruction steps back 2 to repeat with HomeInCorso set; the
                // deadline is the current time plus TimeOutHome.
                MyCpu.MyCommand.StHome(Axis);
                MyCpu.HomeInCorso = Axis;
                MyCpu.VarCpu[MyCpu.ActualProcess].ProgramCounter -= 2;
                TimeOutHome = MyMaster.TotalMillisec + MyMaster.GetLoadConfig.TimeOutHome;
            }
        }

        /// <summary>
        /// Radius and angle come from ParzVar 0 and 1. An angle of 0 turns the inserted arc off;
        /// any other angle turns it on, turns chamfer insertion off and calls InitG30G33.
        /// </summary>
        public void IsoG30() {
            MyCpu.VarCpu[MyCpu.ActualCpu].ParG30.Radius = MyCpu.ParzVar[0];
            MyCpu.VarCpu[MyCpu.ActualCpu].ParG30.Angle = MyCpu.ParzVar[1];
            if (MyCpu.VarCpu[MyCpu.ActualCpu].ParG30.Angle == 0) MyCpu.VarCpu[MyCpu.ActualCpu].InsArco = false;
            else {
                MyCpu.VarCpu[MyCpu.ActualCpu].InsArco = true;
                MyCpu.VarCpu[MyCpu.ActualCpu].InsSmusso = false;
                MyCpu.InitG30G33();
            }
        }

        /// <summary>
        /// Pops an index from the stack and records it in MyG100 with the current NlineaEsec.
        /// </summary>
        public void IsoG100() {
            int Index = (int)MyCpu.MyCpuCore.MyStack.Pop();
            MyCpu.MyG100.Add(new G100(Index, MyCpu.NlineaEsec));
        }

        /// <summary>
        /// Pops the pause value into PauseFromG80 and calls PauseProgI.
        /// </summary>
        public void IsoG80() {
            //Attesa all'inizio del programma durante l'elaborazione
            if (MyMaster.CountTempo < 20) System.Threading.Thread.Sleep(1000);
            MyCpu.PauseFromG80 = (int)MyCpu.MyCpuCore.MyStack.Pop();
            MyCpu.MyCommand.PauseProgI();
        }

        /// <summary>
        /// Pops a value and clamps it to 0 to 2 before storing it in AbilitaImpegno: 5 becomes 2
        /// and -1 becomes 0.
        /// </summary>
        public void IsoG47() {
            int newVal = (int)MyCpu.MyCpuCore.MyStack.Pop();
            if (newVal > 2) newVal = 2;
            if (newVal < 0) newVal = 0;
            MyCpu.MyComp.AbilitaImpegno = newVal;
        }

        /// <summary>
        /// Reloads CPU 1's initial counts once motion stops.
        /// </summary>
        public void IsoG83() {
            if (IfMove) return;
            MyCpu.SetInitialCountCpu1();
        }

        /// <summary>
        /// Pops a value from 0 to 3, otherwise ERROR_N_VAR. 0 and 1 restore the first positive or
        /// negative limits only if they are currently exchanged; 2 and 3 write the second set.
        /// </summary>
        public void IsoG81() {
            if (IfMove) return;
            int Val = (int)MyCpu.MyCpuCore.MyStack.Pop();
            if (Val < 0 || Val > 3) {
                MyCpu.RunTimeError = Vcpu.ERROR_N_VAR;
                return;
            }
            // An int.MinValue in SecondLimitN[0] means no second set exists, and the call returns
            // without changing anything.
            if (MyCpu.SecondLimitN[0] == int.MinValue) return;
            switch (Val) {
                case 0:
                    if (MyCpu.ScambioLimitiPositivi == false) return;
                    ReimpostaPosLim();
                    break;
                case 1:
                    if (MyCpu.ScambioLimitiNegativi == false) return;
                    ReimpostaNegLim();
                    break;
                case 2:
                    ScambiaPosLim();
                    break;
                case 3:
                    ScambiaNegLim();
                    break;
            }
        }

        /// <summary>
        /// Clears the exchanged flag, then writes the first positive limits to the parameters, or
        /// to the simulation view in SimulaIso.
        /// </summary>
        internal void ReimpostaPosLim() {
            MyCpu.ScambioLimitiPositivi = false;
            if (!MyCpu.SimulaIso) ScriviLim("LIMITE_P_", MyCpu.FirstLimitP);
            else ScriviLim_Sim("LIMITE_P_", MyCpu.FirstLimitP, true);
        }

        internal void ReimpostaNegLim() {
            MyCpu.ScambioLimitiNegativi = false;
            if (!MyCpu.SimulaIso) ScriviLim("LIMITE_N_", MyCpu.FirstLimitN);
            else ScriviLim_Sim("LIMITE_N_", MyCpu.FirstLimitN, false);
        }

        /// <summary>
        /// Outside simulation, the second positive limits are written and the exchanged flag is
        /// set.
        /// </summary>
        internal void ScambiaPosLim() {
            if (!MyCpu.SimulaIso) {
                ScriviLim("LIMITE_P_", MyCpu.SecondLimitP);
                MyCpu.ScambioLimitiPositivi = true;
            }
            else {
                ScriviLim_Sim("LIMITE_P_", MyCpu.SecondLimitP, true);
                // In simulation, the flag is set only when PreviusLimit is above 10, so a later
                // restore in that mode is otherwise skipped.
                if (MyCpu.PreviusLimit > 10) MyCpu.ScambioLimitiPositivi = true;
            }
        }

        internal void ScambiaNegLim() {
            if (!MyCpu.SimulaIso) {
                ScriviLim("LIMITE_N_", MyCpu.SecondLimitN);
                MyCpu.ScambioLimitiNegativi = true;
            }
            else {
                ScriviLim_Sim("LIMITE_N_", MyCpu.SecondLimitN, false);
                if (MyCpu.PreviusLimit > 10) MyCpu.ScambioLimitiNegativi = true;
            }
        }

        /// <summary>
        /// For each axis, it looks up the parameter named Lim followed by that axis's NomiAssi
        /// entry, writes Val[i] to its absolute address, and then calls UpdateParaI once.
        /// </summary>
        void ScriviLim(String Lim, int[] Val) {
            for (int i = 0; i < MyMaster.GetLoadConfig.Nassi; i++) {
                // Lim is "LIMITE_P_" or "LIMITE_N_", so each axis gets its own positive and
                // negative parameter.
                int ind = MyMaster.GetLoadConfig.GetAddressParByName(Lim + MyMaster.GetLoadConfig.NomiAssi[i]);
                MyMaster.GetLink.GetVeryLink.WriteInt32(MyCpu.MyCommand.GetAbsoluteAddress(MyMaster.GetLoadConfig.ParametriM[ind].AddressCn), Val[i]);
            }
            MyCpu.MyCommand.UpdateParaI();
        }
        
        /// <summary>
        /// Converts the first three limits into position units by dividing by ResQuote: 250000 with
        /// ResQuote 1000 gives 250.0. A missing third entry is 0.
        /// </summary>
        void ScriviLim_Sim(String Lim, int[] Val,Boolean Quali) {
            double[] Dim = new double[3];
            Dim[0] = Val[0];
            Dim[0] /= MyCpu.ResQuote;
            Dim[1] = Val[1];
            Dim[1] /= MyCpu.ResQuote;
            if (Val.Length < 3) Dim[2] = 0;
            else {
                Dim[2] = Val[2];
                Dim[2] /= MyCpu.ResQuote;
            }

            // Quali false sets the plane offset and LimitN, and true sets the real dimension and
            // LimitP. The array is assigned by reference, not copied.
            if (!Quali) {
                MyMaster.MySimula.MyPiano.SetOffsetPiano(Dim[0],Dim[1],Dim[2]);
                MyCpu.LimitN = Val;
            } else {
                MyMaster.MySimula.MyPiano.SetRealDimension(Dim[0], Dim[1], Dim[2]);
                MyCpu.LimitP = Val;
            }
        }

        /// <summary>
        /// Only pops the index so the stack stays balanced in demo runs.
        /// </summary>
        public void IsoG100Demo() {
            int Index = (int)MyCpu.MyCpuCore.MyStack.Pop();
        }

        /// <summary>
        /// Go-block variant: the index is truncated to short and sent directly through Px_Cmd.
        /// </summary>
        public void IsoG100GoBlock() {
            int Index = (int)MyCpu.MyCpuCore.MyStack.Pop();
            MyCpu.MyInterpola.Px_Cmd((short)Index);
        }

        /// <summary>
        /// IsoG31 and IsoG32 set and clear SospInsArco; IsoG34 and IsoG35 do the same for
        /// SospInsSmusso.
        /// </summary>
        public void IsoG31() {
            MyCpu.VarCpu[MyCpu.ActualCpu].SospInsArco = true;
        }

        public void IsoG32() {
            MyCpu.VarCpu[MyCpu.ActualCpu].SospInsArco = false;
        }

        /// <summary>
        /// Mirror of IsoG30 for chamfers. Length and angle come from ParzVar 0 and 1, and a
        /// non-zero angle turns chamfer insertion on and arc insertion off.
        /// </summary>
        public void IsoG33() {
            MyCpu.VarCpu[MyCpu.ActualCpu].ParG33.Len = MyCpu.ParzVar[0];
            MyCpu.VarCpu[MyCpu.ActualCpu].ParG33.Angle = MyCpu.ParzVar[1];
            if (MyCpu.VarCpu[MyCpu.ActualCpu].ParG33.Angle == 0) MyCpu.VarCpu[MyCpu.ActualCpu].InsSmusso = false;
            else {
                MyCpu.VarCpu[MyCpu.ActualCpu].InsSmusso = true;
                MyCpu.VarCpu[MyCpu.ActualCpu].InsArco = false;
                MyCpu.InitG30G33();
            }
        }

        public void IsoG34() {
            MyCpu.VarCpu[MyCpu.ActualCpu].SospInsSmusso = true;
        }

        public void IsoG35() {
            MyCpu.VarCpu[MyCpu.ActualCpu].SospInsSmusso = false;
        }

        /// <summary>
        /// Centre and angle of the plane rotation come from ParzVar 0 to 2. A zero angle switches
        /// rotation off, and any other angle switches it on.
        /// </summary>
        public void IsoG50() {
            if (IfMove) return;
            MyCpu.VarCpu[MyCpu.ActualCpu].RotPlane.CentroX = MyCpu.ParzVar[0];
            MyCpu.VarCpu[MyCpu.ActualCpu].RotPlane.CentroY = MyCpu.ParzVar[1];
            MyCpu.VarCpu[MyCpu.ActualCpu].RotPlane.Gradi = MyCpu.ParzVar[2];
            if (MyCpu.VarCpu[MyCpu.ActualCpu].RotPlane.Gradi == 0) MyCpu.VarCpu[MyCpu.ActualCpu].AttivaRotPlane = false;
            else MyCpu.VarCpu[MyCpu.ActualCpu].AttivaRotPlane = true;
        }

        /// <summary>
        /// The extension selects the axis. With no extension, -1 is passed as the axis.
        /// </summary>
        public void IsoG106() {
            if (IfMove) return;
            int Axis = GetCodeGExt();
            // Smoothing is enabled when ParzVar[0] is positive or not given, and disabled when it
            // is 0 or negative.
            if(MyCpu.ParzVar[0]>0 || MyCpu.ParzVar[0] == double.MinValue)MyCpu.MyNsSmoothing.SetAxisSmoothEnable(Axis, true);
            else MyCpu.MyNsSmoothing.SetAxisSmoothEnable(Axis, false);

            if (MyCpu.ParzVar[1] != double.MinValue) MyCpu.MyNsSmoothing.SetAxisAlpha(Axis, MyCpu.ParzVar[1]);
           
            if (MyCpu.ParzVar[2] != double.MinValue) MyCpu.MyNsSmoothing.SetMinLenSeg(MyCpu.ParzVar[2]);
        }

        /// <summary>
        /// Positive ParzVar[0] turns NURBS use on, and anything else turns it off. The other words
        /// are stored as absolute values.
        /// </summary>
        public void IsoG72() {
            if (MyCpu.ParzVar[0] > 0) MyCpu.MyNurbs.Fnurbs.UseNurbs = true;
            else  MyCpu.MyNurbs.Fnurbs.UseNurbs = false;

            if (MyCpu.ParzVar[1] != double.MinValue) MyCpu.MyNurbs.Fnurbs.LenMinBspline = System.Math.Abs(MyCpu.ParzVar[1]);

            if (MyCpu.ParzVar[2] != double.MinValue){
                // An order that truncates to 0 becomes 1, and a zero minimum segment length
                // becomes 0.2.
                MyCpu.MyNurbs.Fnurbs.NurbsOrder =(int)System.Math.Abs(MyCpu.ParzVar[2]);
                if (MyCpu.MyNurbs.Fnurbs.NurbsOrder == 0) MyCpu.MyNurbs.Fnurbs.NurbsOrder = 1;
            }

            if (MyCpu.ParzVar[3] != double.MinValue)
            {
                MyCpu.MyNurbs.Fnurbs.LenMinSegmentSpline = System.Math.Abs(MyCpu.ParzVar[3]);
                if (MyCpu.MyNurbs.Fnurbs.LenMinSegmentSpline == 0) MyCpu.MyNurbs.Fnurbs.LenMinSegmentSpline = 0.2;
            }
        }

        /// <summary>
        /// Both noise modes are cleared first. ParzVar[0] 1 turns on UseNoise, 2 FineNoise and 3
        /// both; 0 returns before the other words are read.
        /// </summary>
        public void IsoG73() {
            MyCpu.MyNoise.Fnoise.UseNoise = false;
            MyCpu.MyNoise.Fnoise.FineNoise = false;
            if (MyCpu.ParzVar[0] == 0) return;
            if (MyCpu.ParzVar[0] == 1) MyCpu.MyNoise.Fnoise.UseNoise = true;
            if (MyCpu.ParzVar[0] == 2) MyCpu.MyNoise.Fnoise.FineNoise = true;
            // Values other than 0 to 3 leave both modes off but still apply words 1 to 3.
            if (MyCpu.ParzVar[0] == 3) {
                MyCpu.MyNoise.Fnoise.FineNoise = true;
               MyCpu.MyNoise.Fnoise.UseNoise = true;
            }

            if (MyCpu.ParzVar[1] != double.MinValue) MyCpu.MyNoise.Fnoise.MinAng = System.Math.Abs(MyCpu.ParzVar[1]);
            if (MyCpu.ParzVar[2] != double.MinValue) MyCpu.MyNoise.Fnoise.MinLen = System.Math.Abs(MyCpu.ParzVar[2]);

            if (MyCpu.ParzVar[3] != double.MinValue){
                if (MyCpu.ParzVar[3] > 0) MyCpu.MyNoise.Fnoise.RemoveOnlyVar = true;
                else MyCpu.MyNoise.Fnoise.RemoveOnlyVar = false;
            }
        }

        /// <summary>
        /// Positive ParzVar[0] turns RLS use on and anything else turns it off; ParzVar[1] sets the
        /// minimum length as an absolute value.
        /// </summary>
        public void IsoG74() {
            if (MyCpu.ParzVar[0] > 0) MyCpu.MyRls.Frls.UseRls = true;
            else MyCpu.MyRls.Frls.UseRls = false;
            if (MyCpu.ParzVar[1] != double.MinValue) MyCpu.MyRls.Frls.MinLen = System.Math.Abs(MyCpu.ParzVar[1]);
        }

        /// <summary>
        /// Keeps the current CodeG in SaveCodeG and sets CodeG to 102.
        /// </summary>
        public void IsoG102() {
            if (IfMove) return;
            MyCpu.SaveCodeG = MyCpu.CodeG;
            MyCpu.CodeG = 102;
        }

        public void IsoG51() {
            if (IfMove) return;
            MyCpu.VarCpu[MyCpu.ActualCpu].SospRotPlane = true;
        }

        public void IsoG52() {
            if (IfMove) return;
            MyCpu.VarCpu[MyCpu.ActualCpu].SospRotPlane = false;
        }

        /// <summary>
        /// Restores PotVper from StatoPotVper; IsoG11 forces it to 2.
        /// </summary>
        public void IsoG10() {
            MyCpu.MyCommand.PotVper = MyCpu.StatoPotVper;
        }

        /// <summary>
        /// Sets PotVper to 2.
        /// </summary>
        public void IsoG11() {
            MyCpu.MyCommand.PotVper = 2;
        }

        /// <summary>
        /// When UseCountRel is set, the active CPU's counter of the axis with the same index as the
        /// slot is added, and the request is then cleared. For example, slot 1 with counter 40 and
        /// value 5 gives 45.
        /// </summary>
        void NormParz(int Addr) {
            if (MyCpu.UseCountRel) MyCpu.ParzVar[Addr] += MyCpu.VarCpu[MyCpu.ActualCpu].CountAxis.AxisCounter[Addr];
            MyCpu.UseCountRel = false;
        }

        /// <summary>
        /// SetParz1 to SetParz11 each pop one value into slots 0 to 10 and apply NormParz to it.
        /// </summary>
        public void SetParz1() {
            MyCpu.ParzVar[0] = MyCpu.MyCpuCore.MyStack.Pop();
            NormParz(0);
        }

        public void SetParz2() {
            MyCpu.ParzVar[1] = MyCpu.MyCpuCore.MyStack.Pop();
            NormParz(1);
        }

        public void SetParz3() {
            MyCpu.ParzVar[2] = MyCpu.MyCpuCore.MyStack.Pop();
            NormParz(2);
        }

        public void SetParz4() {
            MyCpu.ParzVar[3] = MyCpu.MyCpuCore.MyStack.Pop();
            NormParz(3);
        }

        public void SetParz5() {
            MyCpu.ParzVar[4] = MyCpu.MyCpuCore.MyStack.Pop();
            NormParz(4);
        }

        public void SetParz6() {
            MyCpu.ParzVar[5] = MyCpu.MyCpuCore.MyStack.Pop();
            NormParz(5);
        }

        public void SetParz7() {
            MyCpu.ParzVar[6] = MyCpu.MyCpuCore.MyStack.Pop();
            NormParz(6);
        }

        public void SetParz8() {
            MyCpu.ParzVar[7] = MyCpu.MyCpuCore.MyStack.Pop();
            NormParz(7);
        }

        public void SetParz9() {
            MyCpu.ParzVar[8] = MyCpu.MyCpuCore.MyStack.Pop();
            NormParz(8);
        }

        public void SetParz10() {
            MyCpu.ParzVar[9] = MyCpu.MyCpuCore.MyStack.Pop();
            NormParz(9);
        }


        public void SetParz11() {
            MyCpu.ParzVar[10] = MyCpu.MyCpuCore.MyStack.Pop();
            NormParz(10);
        }

        /// <summary>
        /// Stores the popped extension, truncated to int, for the next handler. GetCodeGExt reads
        /// it once and resets it to -1.
        /// </summary>
        public void SetExtendedG() {
            MyCpu.CodeGExt = (int)MyCpu.MyCpuCore.MyStack.Pop();
        }

        /// <summary>
        /// Stores a positioner word. The code-stream byte is the slot, and slot minus 9 is the
        /// positioner index, checked against NumberPosiz.
        /// </summary>
        public void SetParzPos() {
            double Val = MyCpu.MyCpuCore.MyStack.Pop();
            byte Addr = MyCpu.FetchByte;
            byte M_Addr = Addr;
            // Byte subtraction wraps around, so slot 5 gives 252, which the upper bound rejects
            // whenever NumberPosiz is smaller.
            M_Addr -= 9;
            if (M_Addr < 0 || M_Addr > MyCpu.MyFixed.NumberPosiz) {
                MyCpu.RunTimeError = Vcpu.ERROR_NO_AXIS;
                return;
            }
            // For a relative value, the positioner's present position is added, read in ResQuote
            // units and divided back: 15000 with ResQuote 1000 adds 15.0. IsoG93 later reads the
            // slot into MyPosiz.
            if (MyCpu.UseCountRel) {
                int Val2 = MyCpu.MyFuncPosiz.ReadPosT(M_Addr);
                double Val3 = Val2;
                Val3 /= MyCpu.ResQuote;
                Val += Val3;
            }
            MyCpu.ParzVar[Addr] = Val;
            MyCpu.UseCountRel = false;

        }

    }
}

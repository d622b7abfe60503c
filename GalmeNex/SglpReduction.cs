/*
 * Slows the feed at corners between consecutive motion blocks held in MyVar.LhK. PerformSglpVel is
 * the entry point: once CrIfActive allows it, it records the current move in MiniBuff as a
 * PerfSglp with its start and end directions, so MiniBuff pairs the previous move with the current
 * one. A planar corner goes to CrSglp, which scales a reduction percentage from the change of
 * direction in degrees. A linear move flagged by CrFuoriPiano or the Up_Only_Xy setting goes to
 * CrSgl3D, which scales it from the per-axis jump computed by GetSgl3D. Both handlers may first
 * split a long linear move with SpezzaTratto so that only its last stretch is slowed, then lower
 * that block's Vel no further than VEL_MIN and drop the older MiniBuff entry; InitSglpRed loads
 * the per-axis thresholds CrSgl3D needs and clears the carried state.
 */
using System;
using System.Collections.Generic;

//*************************************************************************
//* RIDUZIONE PROGRAMMATA SU SPIGOLI
//*************************************************************************

namespace GalmeNex
{
    public class SglpReduction
    {

        //perf3D
        private Int32 PrecVel = 0;

        /// <summary>
        /// Lowest velocity LimVel lets a reduced block keep, so even a full reduction leaves the
        /// block moving.
        /// </summary>
        private const Int32 VEL_MIN = 5;

        /// <summary>
        /// Share, in percent of a linear move's length, that SpezzaTratto cuts off its end to carry
        /// the reduced velocity; a 100-long move gets a 5-long final stretch.
        /// </summary>
        private const double PERC_TRATTO_SPEZZATO = 5.0;
        /// <summary>
        /// Moves no longer than this are slowed whole instead of being split.
        /// </summary>
        private const double MIN_LEN_TRATTO_PER_SPEZZA = 3.0;

        private Vcpu MyCpu;

        /// <summary>
        /// Per-axis upper limits of the speed-share jump, read from the SGL3D_ parameters; a jump
        /// at or above one makes GetSgl3D return a 0 percent reduction.
        /// </summary>
        private double[] Sgl3D;

        /// <summary>
        /// Per-axis lower limits, SglpRed percent of Sgl3D; a jump below them causes no reduction
        /// on that axis.
        /// </summary>
        private double[] SglpRed3DSingleAxis;

        private const Int32 CALC_SGLP_2D = 0;
        private const Int32 CALC_SGLP_3D = 1;

        /// <summary>
        /// SglpRed is a percentage that sets the lower threshold as a fraction of the upper one in
        /// both the 2D and 3D paths, and 0 turns the reduction off in CrIfActive; SglpFerma divided
        /// by 10 is the 2D upper angle threshold, and MaxRed caps every reduction percentage
        /// through LimPerc.
        /// </summary>
        public Int32 SglpRed;
        public Int32 SglpFerma;
        public Int32 MaxRed;


        /// <summary>
        /// Holds two PerfSglp entries at a time: the move kept from the last corner and the one
        /// just added; each corner handler removes index 0, so the current move becomes the
        /// previous one on the next call.
        /// </summary>
        List<PerfSglp> MiniBuff = new List<PerfSglp>();

        public SglpReduction(Vcpu Cp)
        {
            MyCpu = Cp;
        }

        /// <summary>
        /// Loads each axis's upper 3D threshold from a parameter named SGL3D_ plus the axis name
        /// and derives the lower one as SglpRed percent of it; a value of 800 with SglpRed 50 gives
        /// a lower limit of 400.
        /// </summary>
        private void SetSgl3D()
        {
            Sgl3D = new double[MyCpu.MyMaster.GetLoadConfig.Nassi];
            string pd = "SGL3D_";
            for (Int32 k = 0; k < Sgl3D.Length; k++)
            {
                Sgl3D[k] = MyCpu.MyMaster.GetLoadConfig.GetValueParByName(pd + MyCpu.MyMaster.GetLoadConfig.NomiAssi[k]);
            }
            SglpRed3DSingleAxis = new double[MyCpu.MyMaster.GetLoadConfig.Nassi];
            for (Int32 k = 0; k < SglpRed3DSingleAxis.Length; k++)
            {
                SglpRed3DSingleAxis[k] = (Sgl3D[k] * (double)SglpRed) / 100.0;
            }
        }

        //Attivazione interna
        internal void InitSglpRed()
        {
            // Discards entries left from an earlier run so the first corner pairs fresh moves;
            // SetSgl3D scales its thresholds by SglpRed, which must already hold its value, and
            // MyLastLine -1 lets the first block line pass the repeat check.
            if (MiniBuff.Count != 0)
                MiniBuff.Clear();
            MyCpu.GetSglpRed();
            SetSgl3D();
            PrecVel = 0;
            MyLastLine = -1;
        }

        //Counter defeintivi, non quelli di riferimento "Ref"
        private Vcpu.VarCp MyVar { get { return MyCpu.VarCpu[0]; } }
        
        /// <summary>
        /// Returns -1 when corner reduction must not run (TypeRun Send or StendoNormal, program
        /// ended, SglpRed 0, a CPU other than 0, AFC on, or a single queued G102 block), 0 when
        /// only one other block is queued so the caller waits, and 1 when at least two blocks form
        /// a corner; LhK must hold at least one block here.
        /// </summary>
        private Int32 CrIfActive()
        {
            if (MyCpu.MyCpuCore.TypeRun == (Int32)CorsaRapidaVel.Send)
                return -1;

            if (MyCpu.MyCpuCore.TypeRun == (Int32)CorsaRapidaVel.StendoNormal)
                return -1;

            if (MyCpu.VarCpu[0].EndProgram > 0)
                return -1;

            if (((SglpRed != 0) && (MyCpu.ActualCpu == 0)) && (MyCpu.MyAfc.AfcOn == false))
            {
                if (MyCpu.VarCpu[0].LhK.Count < 2)
                {
                    if (MyCpu.VarCpu[0].LhK[0].m_CodeG == 102)
                        return -1;
                    else
                        return 0;
                }
                return 1;
            }
            return -1;
        }

        /// <summary>
        /// Splits the previous move only when both MiniBuff moves are linear (Gmod 1) and it is
        /// longer than both its braking distance from OriginalVel to RedVel and
        /// MIN_LEN_TRATTO_PER_SPEZZA. Returns 1 after a split, since the original block then sits
        /// at LhK index 1 and is the one the caller slows, else 0; any exception, such as MiniBuff
        /// holding fewer than two entries, also yields 0.
        /// </summary>
        private Int32 CrLenSeg(bool AsseZ, Int32 RedVel, Int32 OriginalVel)
        {
            try
            {
                if ((MiniBuff[0].Gmod == 1) && (MiniBuff[1].Gmod == 1))
                {
                    Int32 X = MyVar.PianoLav[0];
                    Int32 Y = MyVar.PianoLav[1];
                    double DifX = Math.Abs(MiniBuff[0].EndPoint[X] - MiniBuff[0].StartPoint[X]);
                    double DifY = Math.Abs(MiniBuff[0].EndPoint[Y] - MiniBuff[0].StartPoint[Y]);
                    double DifZ = 0;

                    if (AsseZ)
                    {
                        Int32 Z = MyCpu.GetAsseZ;
                        DifZ = Math.Abs(MiniBuff[0].EndPoint[Z] - MiniBuff[0].StartPoint[Z]);
                    }
                    // Length in the work plane, plus the Z axis on the 3D path; a move from (0,0)
                    // to (30,40) gives 50.
                    double act = Math.Sqrt(DifX * DifX + DifY * DifY + DifZ * DifZ);
                    double SpaceVal = GetSpaceFrena(RedVel, OriginalVel);
                    if (Math.Abs(act) > SpaceVal)
                    {
                        // Spazio di splittening relativo al Interp.Riduz.Spigoli e non alla Frenatura a Bordo!!!
                        if (act > MIN_LEN_TRATTO_PER_SPEZZA)
                        {
                            // For act 50 this gives a 2.5-long end stretch.
                            double LenSpezza = (act * PERC_TRATTO_SPEZZATO) / 100.0;
                            SpezzaTratto(act, LenSpezza, MiniBuff[0].StartPoint, MiniBuff[0].EndPoint);
                            return 1;
                        }
                    }
                }
            }
            catch
            {
            }
            return 0;
        }

        //Nuovo metodo perf 3d
        private void SpezzaTratto(double LenTratto, double LenSpezza, double[] StartPoint, double[] EndPoint)
        {
            // Ps is the point LenSpezza before EndPoint along the move, each axis stepping back by
            // its share of the displacement; a move from (0,0) to (40,30) with LenTratto 50 and
            // LenSpezza 2.5 gives (38,28.5).
            double[] Ps = new double[StartPoint.Length];

            for (int i = 0; i < StartPoint.Length; i++)
            {
                double DistAss = EndPoint[i] - StartPoint[i];
                double MagAss = (DistAss * LenSpezza) / LenTratto;
                Ps[i] = EndPoint[i] - MagAss;
            }

            // The new block copies LhK[0]'s settings but ends at Ps; inserting it at index 0
            // leaves the original block, still ending at the corner, at index 1 covering only the
            // last stretch.
            Axisc Buf = new Axisc();
            Buf.AfcAnalize = MyVar.LhK[0].AfcAnalize;
            Buf.AfcFerma = MyVar.LhK[0].AfcFerma;
            Buf.AxisCounter = new double[MyVar.LhK[0].AxisCounter.Length];
            Ps.CopyTo(Buf.AxisCounter, 0);
            Buf.ForceG65 = MyVar.LhK[0].ForceG65;
            Buf.IsScarto = MyVar.LhK[0].IsScarto;
            Buf.LongWay = MyVar.LhK[0].LongWay;
            Buf.m_CodeG = MyVar.LhK[0].m_CodeG;
            Buf.m_Count_I = MyVar.LhK[0].m_Count_I;
            Buf.m_Count_J = MyVar.LhK[0].m_Count_J;
            Buf.m_Count_R = MyVar.LhK[0].m_Count_R;
            Buf.Nlinea = MyVar.LhK[0].Nlinea;
            Buf.RealVel = MyVar.LhK[0].RealVel;
            Buf.SpaceFrena = MyVar.LhK[0].SpaceFrena;
            Buf.Vel = MyVar.LhK[0].Vel;
            MyVar.LhK.Insert(0, Buf);
        }

        //Spazio di frenatura passi --> Calcolato a priori
        private double GetSpaceFrena(Int32 RedVel, Int32 OriginalVel)
        {
            double v1;
            double v6;
            v1 = RedVel;
            v6 = OriginalVel;
            // Braking distance (v0² − v1²) / (2·a) with SystemAcc as a, then divided by ResQuote;
            // v0 100, v1 60 and a 10 give 320 before the division.
            double v7 = ((v6 * v6) - (v1 * v1)) / (2 * MyCpu.MyMaster.GetLink.MyCpu.SystemAcc);
            v7 = v7 / MyCpu.MyMaster.GetLink.MyCpu.ResQuote;
            v7 = Math.Abs(v7);

            return Math.Abs(v7);
        }



        /// <summary>
        /// Plane end point of the last corner handled, used by AddTrattoToMiniBuff as the start of
        /// a linear move's direction.
        /// </summary>
        internal double LastXSglp = 0;
        internal double LastYSglp = 0;

        /// <summary>
        /// Delta is the turn in degrees between the previous move's exit direction and the current
        /// move's entry direction. Below Tr1c no Vel changes and PrecVel takes LhK[0].Vel; at or
        /// above Tr3c PrecVel becomes 0 with no Vel changed; in between the reduction grows
        /// linearly from 0 to 100 percent, capped by MaxRed.
        /// </summary>
        private void CrSglp(double Xf, double Yf)
        {
            LastXSglp = Xf;
            LastYSglp = Yf;

            double Delta = MiniBuff[1].Ai - MiniBuff[0].Af;
            if (Delta < 0)
                Delta = -Delta;

            //Spazio Frena fisso. SpaceFrena è in mm
            double SpaceFrena = SglpFerma;
            SpaceFrena = SpaceFrena / 10;

            //Spazio Iniziale Variante. TempSpaceFrena è in mm
            double TempSpaceFrena = SglpFerma * SglpRed / 100;
            // SglpFerma * SglpRed / 100 is integer division before the /10, so SglpFerma 300 with
            // SglpRed 50 gives Tr1c 15 and Tr3c 30.
            TempSpaceFrena = TempSpaceFrena / 10;

            double Tr1c = TempSpaceFrena;
            double Tr3c = SpaceFrena;


            if ((Delta < Tr1c) || (Delta >= Tr3c))
            {
                if (Delta < Tr1c)
                    PrecVel = MyVar.LhK[0].Vel;
                else
                    PrecVel = 0;

                MiniBuff.RemoveAt(0);
            }
            else
            {
                //sortilegio calc percentuale di riduzione
                Delta = Delta - Tr1c;
                double TempUp = Tr3c - Tr1c;
                // With Tr1c 15 and Tr3c 30, a 22.5 degree turn gives Perc1 50; if MaxRed is 40 it
                // is cut to 40, and a Vel of 1000 then loses 400.
                double Perc1 = (Delta) * 100.0 / TempUp;
                double Perc2 = LimPerc(Perc1);
                int TempVel = 0;
                int TempGMod = 0;
                // Convert.ToInt32 rounds the percentage to the nearest integer, and the product is
                // divided in integer arithmetic, so the drop is truncated.
                int MagPerc = MyVar.LhK[TempVel].Vel * Convert.ToInt32(Perc2) / 100;

                // After a split the reduction lands on index 1, the original block now covering
                // just the final stretch; without one it lands on index 0, the whole move.
                TempGMod = CrLenSeg(false, MyVar.LhK[0].Vel - MagPerc, MyVar.LhK[0].Vel);

                MyVar.LhK[TempGMod].Vel -= MagPerc;
                MyVar.LhK[TempGMod].Vel = LimVel(MyVar.LhK[TempGMod].Vel);
                PrecVel = MyVar.LhK[TempGMod].Vel;

                MiniBuff.RemoveAt(0);
            }
        }

        //------------------------------------------------------------------------------
        private Int32 LimVel(Int32 Val)
        {
            if (Val < VEL_MIN)
                Val = VEL_MIN;

            return Val;
        }

        /// <summary>
        /// Same flow as CrSglp, with the percentage from GetSgl3D and the split length including Z;
        /// Double.MinValue means no axis reached its lower threshold, so the move keeps its speed.
        /// </summary>
        private void CrSgl3D(double Xf, double Yf)
        {
            LastXSglp = Xf;
            LastYSglp = Yf;

            double Perc = GetSgl3D();
            if (Perc == Double.MinValue)
            {
                MiniBuff.RemoveAt(0);
            }
            else
            {
                int TempVel = 0;
                int TempGMod = 0;
                int MagPerc = MyVar.LhK[TempVel].Vel * Convert.ToInt32(Perc) / 100;

                TempGMod = CrLenSeg(true, MyVar.LhK[0].Vel - MagPerc, MyVar.LhK[0].Vel);

                MyVar.LhK[TempGMod].Vel -= MagPerc;
                MyVar.LhK[TempGMod].Vel = LimVel(MyVar.LhK[TempGMod].Vel);
                PrecVel = MyVar.LhK[TempGMod].Vel;

                MiniBuff.RemoveAt(0);
            }
        }

        /// <summary>
        /// Line number of the last LhK[1] block handled; a repeat of it makes PerformSglpVel return
        /// -1, so the same corner is not slowed twice.
        /// </summary>
        internal Int32 MyLastLine = -1;
        /// <summary>
        /// Returns CrIfActive's -1 or 0 unchanged, -1 for a repeated line or when LhK holds exactly
        /// three blocks, and 1 otherwise, also when an arc center cannot be found and the corner is
        /// skipped. The corner treated lies between LhK[0] and LhK[1], and LhK[1] ends at Xf, Yf.
        /// </summary>
        internal Int32 PerformSglpVel()
        {
            Int32 ICrBuffer;
            ICrBuffer = CrIfActive();
            if (ICrBuffer <= 0)
            {
                return ICrBuffer;
            }

            Int32 Ff = -1; //Corpo Fuori Piano

            //Errore dovuto al passaggio per una stessa linea per + di 2 volte
            //o comunque se la linea successiva o precedente risulta identica in V e G
            if (MyVar.LhK[1].Nlinea == MyLastLine) return -1;

            if (MyVar.LhK.Count==3) return -1;

            MyLastLine = MyVar.LhK[1].Nlinea;

            Int32 X = MyVar.PianoLav[0];
            Int32 Y = MyVar.PianoLav[1];

            double Xf = MyVar.LhK[1].AxisCounter[X];
            double Yf = MyVar.LhK[1].AxisCounter[Y];

            //2DMILEOP: 2d spigoli
            if (MiniBuff.Count == 0)
            {

                // With nothing carried over, LhK[0]'s end seeds the direction start and index 0 is
                // recorded first, so the first corner compares two entries built from the same
                // points.
                LastXSglp = MyVar.LhK[0].AxisCounter[X];
                LastYSglp = MyVar.LhK[0].AxisCounter[Y];

                    if (!AddTrattoToMiniBuff(0, Xf, Yf, MyVar.LhK[0].AxisCounter, MyVar.LhK[1].AxisCounter))
                    {
                        return ICrBuffer;
                    }
            }
            
                // A false from AddTrattoToMiniBuff means an arc center could not be found; the
                // corner is skipped and MiniBuff is left as it is.
                if (!AddTrattoToMiniBuff(1, Xf, Yf, MyVar.LhK[0].AxisCounter, MyVar.LhK[1].AxisCounter))
                {
                    return ICrBuffer;
                }

                

                // Ff 1 sends a linear current move to the 3D path when Up_Only_Xy is set or
                // CrFuoriPiano reports it; arcs and other codes always take the 2D path.
                if (MyVar.LhK[1].m_CodeG == 1)
                {
                    if (MyCpu.TipoInterpLine == ParamRoSpi.Up_Down_Xy)
                    {
                        if (MyCpu.CrFuoriPiano(MyVar.LhK[1])) Ff = 1;
                    }

                    if (MyCpu.TipoInterpLine == ParamRoSpi.Up_Only_Xy) Ff = 1;

                    if (Ff == -1)
                    {
                        if (MyCpu.CrFuoriPiano(MyVar.LhK[1])) Ff = 1; else Ff = 0;
                    }

                }
                else Ff = 0;

                if (Ff == 0) CrSglp(Xf, Yf);
                if (Ff == 1) CrSgl3D(Xf, Yf);

            return ICrBuffer;
        }
        //LASER AFC: 2d spigoli
        private bool AddTrattoToMiniBuff(int Index, double Xf, double Yf, double[]LastCounter,double[] ActCounter)
        {
            Int32 X = MyVar.PianoLav[0];
            Int32 Y = MyVar.PianoLav[1];
            // The StartPoint and EndPoint setters copy the arrays, so later edits to the LhK
            // counters leave the stored move unchanged.
            PerfSglp Temp = new PerfSglp();
            
            Temp.StartPoint = LastCounter;
            Temp.EndPoint = ActCounter;
            
            Temp.Gmod = MyVar.LhK[Index].m_CodeG;
            // For an arc (code above 1), Af is the tangent at the end point and Ai the tangent at
            // the start, both from GetAng in degrees within -270 to 270; a false from either
            // aborts the add.
            if (MyVar.LhK[Index].m_CodeG > 1)
            {
                if (!GetAng(MyVar.LhK[Index],Xf,Yf,LastCounter, out Temp.Af)) return false;
                if (!GetAng(MyVar.LhK[Index], LastCounter[X], LastCounter[Y], LastCounter, out Temp.Ai)) return false;
                MiniBuff.Add(Temp);
            }
            else
            {
                double Xa = LastXSglp;
                double Ya = LastYSglp;
                
                // A line has one direction, from the last corner to (Xf,Yf), mapped into 0 to 360
                // degrees; a move towards -Y gives 270.
                double Res = Math.Atan2(Yf - Ya, Xf - Xa);
                if (Res < 0) Res = (2 * Math.PI) + Res;
                Res = Res * (360.0 / (2.0 * Math.PI));
                Temp.Af = Res;
                Temp.Ai = Res;
                MiniBuff.Add(Temp);                
            }
            return true;
        }


        private bool ConvCentro(Axisc Count, out Int32 Centrox, out Int32 Centroy, Int32 CodeG, double[] LastCounter)
        {
            Centrox = 0;
            Centroy = 0;
            //LONGWAY BECOME ARCSTAZ    
            double PosXTemp = Count.AxisCounter[MyCpu.VarCpu[0].PianoLav[0]];
            double PosYTemp = Count.AxisCounter[MyCpu.VarCpu[0].PianoLav[1]];

            Double ZeroPiano1, ZeroPiano2;

            MyCpu.TotalZeri(out ZeroPiano1, out ZeroPiano2);

            PosXTemp += ZeroPiano1;
            PosYTemp += ZeroPiano2;

            if (!MyCpu.ForceArcRel)
            {
                Centrox += Convert.ToInt32(ZeroPiano1 * MyCpu.ResQuote);
                Centroy += Convert.ToInt32(ZeroPiano2 * MyCpu.ResQuote);
            }

            MyCpu.ConvAssi(Count);

            if (Count.m_Count_R == double.MaxValue)
            {
                //Caso speciale Longway
                try
                {
                    Centrox += Convert.ToInt32(Count.m_Count_I * MyCpu.ResQuote);
                    Centroy += Convert.ToInt32(Count.m_Count_J * MyCpu.ResQuote);
                }
                catch
                {
                    return false;
                }
            }
            else
            {

                if (Count.m_Count_I == Double.MaxValue)
                {
                    //Errore dovuto al LongWay

                    double TempX = LastCounter[MyCpu.VarCpu[0].PianoLav[0]];
                    double TempY = LastCounter[MyCpu.VarCpu[0].PianoLav[1]];

                    // The end point is rotated by the active plane rotation before GetCenter; the
                    // start point from LastCounter is used as it is.
                    if ((MyCpu.VarCpu[0].AttivaRotPlane) && (!MyCpu.VarCpu[0].SospRotPlane))
                        MyCpu.RuotaPunti(PosXTemp, PosYTemp, out PosXTemp, out PosYTemp);

                    double xtmp, ytmp;

                    if (!MyCpu.GetCenter
                        (TempX,
                        TempY,
                        PosXTemp,
                        PosYTemp,
                        Count.m_Count_R,
                        CodeG,
                        Count.LongWay,
                        out xtmp,
                        out ytmp
                        )) return false;

                    Centrox = Convert.ToInt32(xtmp * MyCpu.ResQuote);
                    Centroy = Convert.ToInt32(ytmp * MyCpu.ResQuote);

                    return true;
                }
                else
                {
                    //Inserimento dei centri rototraslati dopo la conversione in mm degli assi
                    Centrox += Convert.ToInt32((Count.m_Count_I) * MyCpu.ResQuote);
                    Centroy += Convert.ToInt32((Count.m_Count_J) * MyCpu.ResQuote);
                }
            }

            if ((MyCpu.VarCpu[0].AttivaRotPlane) && (!MyCpu.VarCpu[0].SospRotPlane))
                MyCpu.RuotaPunti(Centrox, Centroy, out Centrox, out Centroy);


            return true;
        }

        /// <summary>
        /// Tangent direction at (X,Y) on Temp's arc: the angle from the center to the point in
        /// degrees, turned back 90 for G2 and forward 90 otherwise; for a center at (0,0) and the
        /// point (10,0) this gives -90 for G2 and 90 for G3.
        /// </summary>
        private bool GetAng(Axisc Temp, double X, double Y, double[] LastCounter, out double Ang)
        {
            Ang = 0;
            Int32 Xcentro;
            Int32 Ycentro;
            if (!ConvCentro(Temp, out Xcentro, out Ycentro, Temp.m_CodeG, LastCounter)) return false;
            double Xa = Convert.ToDouble(Xcentro);
            double Ya = Convert.ToDouble(Ycentro);

            Xa = Xa / MyCpu.ResQuote;
            Ya = Ya / MyCpu.ResQuote;

            double resdouble;

            double dx = (X -Xa);
            double dy = (Y -Ya);

            resdouble = Math.Atan2(dy, dx);

            resdouble = resdouble * 57.2957795130823208767981548141051703;



            if (Temp.m_CodeG == 2)
                resdouble -= 90;
            else
                resdouble += 90;

            Ang= resdouble;
            return true;
        }


        #region SglDispendio
        

        /// <summary>
        /// Compares only the integer part with MaxRed, so 40.7 with MaxRed 40 stays 40.7.
        /// </summary>
        private double LimPerc(double Val)
        {
            if ((Int32)Val > MaxRed)
                Val = MaxRed;

            return Val;
        }

        /// <summary>
        /// For each axis, compares its speed share (CalcVelAxis times ResQuote, truncated) on the
        /// move ending at the corner with its share on the next move. A jump between the axis's
        /// lower and upper thresholds maps linearly to a percentage, capped by MaxRed, and the
        /// largest over all axes is returned. A jump at or above an upper threshold sets PrecVel to
        /// 0 and returns 0 at once; if no axis reaches its lower threshold, the result is
        /// Double.MinValue.
        /// </summary>
        private double GetSgl3D()
        {

            double FinalPerc = Double.MinValue;
            double TempLen;
            double[] Start = MiniBuff[0].StartPoint;
            double[] End = MiniBuff[1].EndPoint;
            double[] Act = MiniBuff[0].EndPoint;
            for (int i =0; i < Start.Length;i++)
            {
               double Val = CalcVelAxis(Act,Start,i);
               Val *= MyCpu.ResQuote;
               double Val2 = CalcVelAxis(Act,End,i); 
               Val2 *= MyCpu.ResQuote;
               Val = System.Math.Abs(Val2 - Val);
               Int32 VV = (int)Val;
               TempLen = VV;

               // With ResQuote 1000, Sgl3D 800 and a lower limit of 400, an axis going from share
               // 0.8 to 0.3 jumps 500, giving (500 − 400) · 100 / 400 = 25 percent.
               if ((TempLen >= SglpRed3DSingleAxis[i]) && (TempLen < Sgl3D[i]))
               {
                  TempLen -= SglpRed3DSingleAxis[i];
                  double Tempx = Sgl3D[i] - SglpRed3DSingleAxis[i];

                  if (Tempx > 0)
                  {
                      double 
                          TempPerc = LimPerc((TempLen * 100) / Tempx);
                      if (TempPerc > FinalPerc)
                                FinalPerc = TempPerc;
                  }
               }
               else
               {
                  if (TempLen >= Sgl3D[i])
                  {
                     PrecVel = 0;
                     FinalPerc = Double.MinValue;
                     return 0;
                  }
               }
            }
            return FinalPerc;
        }

        /// <summary>
        /// Returns the axis's share of the move length, |ΔAxis| / length, so a move of (3,4,0)
        /// gives 0.6 for the first axis; with Xy_Only the length counts only the two plane axes, so
        /// any other axis can get a share above 1.
        /// </summary>
        private double CalcVelAxis(double[] Start, double[] End, int Axis)
        {
            double[] Val2 = new double[Start.Length];
            double Dist;
            double PercVel;
            Int32 Xt = MyVar.PianoLav[0];
            Int32 Yt = MyVar.PianoLav[1];
            Dist = 0;
            for (int i = 0; i < Start.Length; i++)
            {
                Val2[i] = (double)System.Math.Abs(End[i] - Start[i]);
                
                if (MyCpu.TipoInterpLine == ParamRoSpi.Xy_Only)
                {
                    
                    if ((i == Xt) || (i == Yt))
                    {

                        Dist += Val2[i] * Val2[i];
                    }
                }
                else
                {
                    Dist += Val2[i] * Val2[i];
                }

            }

            Dist = Math.Sqrt(Dist);
            //Se la distanza tra i punti è 0 è inutile muoversi ottiene velocità 0, evito il calcolo e faccio direttamente = 0 per evitare lo sdoppiamento del blocco
            if (Dist == 0)
                return 0;
            
            PercVel = Val2[Axis] /Dist;

            return Math.Abs(PercVel);
        }

#endregion
    }

    /// <summary>
    /// One move as the corner logic sees it: Ai and Af are its start and end directions in degrees,
    /// Gmod is its G code, and the points are private copies taken when set, so setting null
    /// throws.
    /// </summary>
    class PerfSglp
    {
        internal double Ai = 0;
        internal double Af = 0;
        internal Int32 Gmod = 0;

        private double[] m_StartPoint;
        internal double[] StartPoint
        {
            get { return m_StartPoint; }
            set
            {
                m_StartPoint = new double[value.Length];
                value.CopyTo(m_StartPoint, 0);
            }
        }


        private double[] m_EndPoint;
        internal double[] EndPoint
        {
            get { return m_EndPoint; }
            set
            {
                m_EndPoint = new double[value.Length];
                value.CopyTo(m_EndPoint, 0);
            }
        }


    }

}

/*
 * Adapts the programmed speed of the linear blocks in the look-ahead list LhK of VarCpu[0] to the
 * shape of the path. AfcAnalize drives the work in two passes. The first pass walks each G1 block
 * and measures its move from the previous block. GetRealVel then estimates the speed actually
 * reached (RealActVel) and detects corners through CalcSglp2D3D or CalcSglp, and the pass lowers
 * Vel where a per-axis direction change or an axis speed limit requires it, recording a braking
 * distance in SpaceFrena. The second pass can smooth Vel with a moving average, then carries each
 * reduced Vel backward over the blocks within its braking distance. The previous block's direction
 * is kept in PrecVel between blocks.
 */
using System;
using System.Collections.Generic;

namespace GalmeNex
{
    class NsAfc
    {
        private Master MyMaster;
        /// <summary>
        /// Per-axis displacement of the current block from the previous block, or from LastCounter
        /// for the first block; AfcAnalize fills it before GetRealVel so CalcSglp2D3D can read it.
        /// </summary>
        private double[] DeltaCount;
        /// <summary>
        /// Absolute direction cosines of the current block: each axis displacement divided by
        /// LenTotSpaceAxes, so each value lies in 0..1.
        /// </summary>
        private double[] Vact;        
        /// <summary>
        /// Per-axis threshold compared with direction change times current speed; when reached, the
        /// block speed is lowered to SglAfc divided by the change.
        /// </summary>
        internal double[] SglAfc;
        /// <summary>
        /// Per-axis threshold on the change of a direction cosine between consecutive blocks, used
        /// as the edge test in 3D mode.
        /// </summary>
        internal double[] SglSpigolo;
        /// <summary>
        /// Direction cosines of the previous analysed block, carried across iterations; a zero
        /// entry means the axis did not move or the history was cleared.
        /// </summary>
        private double[] PrecVel;
        /// <summary>
        /// Scratch for per-axis segment deltas in the backward braking pass.
        /// </summary>
        private double[] DeltaSpace;
        /// <summary>
        /// Corner angle threshold in degrees, compared with the heading change between two planar
        /// segments; loaded from the SGLP parameter divided by 10.
        /// </summary>
        internal double Sglp;

        /// <summary>
        /// Speed difference compared after averaging; the difference is an absolute value, so with
        /// the default -1 the comparison never holds.
        /// </summary>
        internal int SglVel = -1;
        /// <summary>
        /// Window size of the moving average over block speeds; the filter runs only when this is
        /// greater than 1.
        /// </summary>
        internal int Average=0;

        /// <summary>
        /// Multiplier applied to the computed braking distance before it is stored in SpaceFrena.
        /// </summary>
        internal double InerziaAxis = 1;
        /// <summary>
        /// When false, AfcAnalize returns at once and leaves every block unchanged.
        /// </summary>
        internal bool AfcOn = false;

        /// <summary>
        /// Work-plane axis indexes, refreshed from PianoLav at each AfcAnalize call and reused by
        /// the backward pass.
        /// </summary>
        private int PianoX;
        private int PianoY;
        /// <summary>
        /// Length of the current block's move: over the two plane axes when TipoInterpLine is 0,
        /// over all axes otherwise.
        /// </summary>
        private double LenTotSpaceAxes;

        /// <summary>
        /// Scratch for the two plane-axis deltas when only the plane length is measured.
        /// </summary>
        private double[] DeltaSpaceG68 = new double[2] { 0, 0 };
        /// <summary>
        /// Lowest speed the adaptation may assign to a block; the AfcFmin setter keeps it at 1 or
        /// more.
        /// </summary>
        private int m_AfcFmin = 1;
        /// <summary>
        /// Set per block when TipoInterpLine is 3 and the move does not change both plane axes, so
        /// the 3D edge tests apply to that block.
        /// </summary>
        private bool Force3D = false;

        /// <summary>
        /// Sizes every per-axis array to the configured axis count Nassi; all axis loops below rely
        /// on that length.
        /// </summary>
        internal NsAfc(Master My)
        {
            MyMaster = My;
            DeltaCount = new double[MyMaster.GetLoadConfig.Nassi];
            SglSpigolo = new double[MyMaster.GetLoadConfig.Nassi];
            PrecVel = new double[MyMaster.GetLoadConfig.Nassi];
            SglAfc = new double[MyMaster.GetLoadConfig.Nassi];
            DeltaSpace = new double[MyMaster.GetLoadConfig.Nassi];
            Vact = new double[MyMaster.GetLoadConfig.Nassi];
            Sglp = ((MyMaster.GetLoadConfig.GetValueParByName("SGLP"))); Sglp /= 10;
        }

        /// <summary>
        /// Converts a minimum feed into the internal speed unit: value times ResFeed times
        /// TauMicro, divided by 60 and truncated. A result of 0.7, for example, truncates to 0 and
        /// is raised to 1, so the minimum is never zero or negative.
        /// </summary>
        internal double AfcFmin
        {
            set
            {
                double a = value * MyMaster.GetLink.MyCpu.ResFeed;
                a = a * MyMaster.GetLink.MyCpu.TauMicro / 60;
                m_AfcFmin = (int)a;
                if (m_AfcFmin <= 0) m_AfcFmin = 1;
            }
        }
        
        /// <summary>
        /// Zeroes the stored previous directions, so the next block has no reference and its Vel is
        /// not lowered by the direction-change rule.
        /// </summary>
        internal void ClearPrecVel()
        {
            for (int k = 0; k < PrecVel.Length; k++) PrecVel[k] = 0;
        }

        /// <summary>
        /// Returns the heading of the segment from start to end in degrees, in the range -180 to
        /// 180 as given by Math.Atan2.
        /// </summary>
        private double CalcAng(double StartX, double StartY, double EndX, double EndY)
        {
            double Direction = Math.Atan2(EndY - StartY, EndX - StartX);
            Direction = Direction * 180 / Math.PI;
            return Direction;
        }

        /// <summary>
        /// Corner test used by GetRealSpaceAcc, requiring n of at least 1. In 3D mode
        /// (TipoInterpLine 2 or Force3D) it compares each axis direction cosine of the current
        /// block, taken from DeltaCount and LenTotSpaceAxes, with PrecVel, and reports an edge when
        /// any change reaches SglSpigolo. Otherwise it defers to the planar angle test CalcSglp.
        /// </summary>
        private bool CalcSglp2D3D(int n)
        {
            double[] Uvet = new double[MyMaster.GetLoadConfig.Nassi];
            double[] UvetPrec = new double[MyMaster.GetLoadConfig.Nassi];
            double AngleDelta;
            bool Result = false;

            PrecVel.CopyTo(UvetPrec, 0);
            if (MyMaster.GetLink.MyCpu.TipoInterpLine == 2 || Force3D)
            {
                for (int i = 0; i < MyMaster.GetLoadConfig.Nassi; i++)
                {
                    // Signs are dropped, so a pure reversal along one axis gives no change in this
                    // test.
                    Uvet[i] = (DeltaCount[i] / LenTotSpaceAxes);
                    Uvet[i] = Math.Abs(Uvet[i]);
                    // An axis that does not move takes no part in the test; only the local copy
                    // UvetPrec is touched.
                    if (Uvet[i] == 0)
                    {
                        UvetPrec[i] = Uvet[i];
                    }
                    else
                    {
                        AngleDelta = Math.Abs(Uvet[i] - UvetPrec[i]);
                        if (AngleDelta >= SglSpigolo[i]) Result = true;
                    }
                }

                // An edge counts only between two linear blocks.
                if (MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n - 1].m_CodeG != 1 || MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].m_CodeG != 1)
                    Result = false;

                // On an edge the new directions become the reference, and the previous block is
                // marked as ending at zero speed.
                if (Result)
                {
                    Uvet.CopyTo(PrecVel, 0);
                    MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n-1].RealActVel = 0;
                }
            }
            else
                Result = CalcSglp(n);

            return Result;
        }

        /// <summary>
        /// Planar corner test in the work plane given by PianoLav: compares the heading of segment
        /// n-1 to n with that of segment n to n+1. If any of the three blocks is not G1, block n is
        /// treated as a stop point. Requires n-1 and n+1 to be valid indexes.
        /// </summary>
        private bool CalcSglp(int n)
        {
            double PX1, PY1, PX2, PY2;
            int AX1, AX2;
            bool Result = false;
            double AngleDelta;

            if(MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n-1].m_CodeG != 1 || 
                MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].m_CodeG != 1 ||
                MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n+1].m_CodeG != 1)
            {
                // A change of motion type ends at zero speed.
                MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].RealActVel = 0;
                return true;
            }

            AX1=MyMaster.GetLink.MyCpu.VarCpu[0].PianoLav[0];
            AX2=MyMaster.GetLink.MyCpu.VarCpu[0].PianoLav[1];
            PX1=MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n-1].AxisCounter[AX1];
            PY1=MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n-1].AxisCounter[AX2];
            PX2=MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].AxisCounter[AX1];
            PY2=MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].AxisCounter[AX2];
            double ang1=CalcAng(PX1, PY1, PX2, PY2);
            PX1=MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].AxisCounter[AX1];
            PY1=MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].AxisCounter[AX2];
            PX2=MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n + 1].AxisCounter[AX1];
            PY2=MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n + 1].AxisCounter[AX2];
            double ang2 = CalcAng(PX1, PY1, PX2, PY2);
            // Folds the heading difference into 0..180. Example: headings 170 and -170 give 340,
            // which becomes 360 - 340 = 20 degrees.
            double Ang1 = ang1 - ang2;
            Ang1 = Math.Abs(Ang1);

            if (Ang1 > 360)
                Ang1 -= 360;
            if (Ang1 > 180)
                Ang1 = 360 - Ang1;

            // At or above the threshold, block n must be reached at zero speed.
            if (Ang1 >= Sglp)
                Result = true;

            if(Result)
                MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].RealActVel = 0;

            return Result;
        }

        /// <summary>
        /// True only when both work-plane axes change between block n-1 and block n; a move along
        /// just one plane axis, or none, returns false.
        /// </summary>
        private bool CrInPiano(int n)
        {
            bool X=false;
            bool Y=false;
            int PianoX = MyMaster.GetLink.MyCpu.VarCpu[0].PianoLav[0];
            int PianoY = MyMaster.GetLink.MyCpu.VarCpu[0].PianoLav[1];
            
            if (MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].AxisCounter[PianoX] != MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n - 1].AxisCounter[PianoX])
                X = true;

            if (MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].AxisCounter[PianoY] != MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n - 1].AxisCounter[PianoY])
                Y = true;

            if (X & Y)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Braking distance from the block's programmed Vel down to zero: v squared over 2 times
        /// SystemAcc, divided by ResQuote and made positive.
        /// </summary>
        private double GetSpaceFrena(int n)
        {
            double Vx;
            double Vx1=0;
            Vx = (MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].Vel);
            double Space = (Vx * Vx - Vx1 * Vx1) / (2 * MyMaster.GetLink.MyCpu.SystemAcc);
            Space /= MyMaster.GetLink.MyCpu.ResQuote;
            Space = Math.Abs(Space);
            return Space;
        }

        /// <summary>
        /// Divides the value by the square of TauMicro times ResQuote/1000; results of zero or
        /// below become 1.
        /// </summary>
        private double ConvAccmm(double Val)
        {
            double Acc;
            double FrTmp = MyMaster.GetLink.MyCpu.TauMicro;
            double ResQuote = MyMaster.GetLink.MyCpu.ResQuote;
            ResQuote /= 1000;
            FrTmp *= ResQuote;
            FrTmp *= FrTmp;
            Acc = Val;
            Acc /= FrTmp;
            if (Acc <= 0)
                Acc = 1;
            return Acc;
        }

        /// <summary>
        /// Distance needed to change from the previous block's RealActVel to this block's Vel at
        /// SystemAcc, as (v1² - v0²)/(2a). Returns 0 for the first block or equal speeds, and -1
        /// when CalcSglp2D3D reports a corner; GetRealVel relies on both markers.
        /// </summary>
        private double GetRealSpaceAcc(int n)
        {
            if (n == 0) return 0;
            if (CalcSglp2D3D(n)) return -1;

            double Vx, Vx1;
            Vx = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].Vel;
            Vx1 = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n - 1].RealActVel;

            double Space = (Vx * Vx - Vx1 * Vx1) / (2 * MyMaster.GetLink.MyCpu.SystemAcc);
            Space /= MyMaster.GetLink.MyCpu.ResQuote;
            Space = Math.Abs(Space);

            return Space;
        }

        /// <summary>
        /// Length of block n from the previous block, or from LastCounter for block 0, measured the
        /// same way as LenTotSpaceAxes. The local DeltaSpace hides the field of the same name.
        /// </summary>
        private double GetSpace(int n)
        {
            int PianoX = MyMaster.GetLink.MyCpu.VarCpu[0].PianoLav[0];
            int PianoY = MyMaster.GetLink.MyCpu.VarCpu[0].PianoLav[1];
            double[] PrecDel = new double[MyMaster.GetLoadConfig.Nassi];
            double[] DeltaSpace = new double[MyMaster.GetLoadConfig.Nassi];
            double Space = 0;
            int i;

            for (i = 0; i < MyMaster.GetLoadConfig.Nassi; i++)
            {
                if (n == 0)
                    PrecDel[i] = MyMaster.GetLink.MyCpu.VarCpu[0].LastCounter.AxisCounter[i];
                else
                    PrecDel[i] = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n - 1].AxisCounter[i];
            }

            for (int k = 0; k < MyMaster.GetLoadConfig.Nassi; k++)
            {
                DeltaSpace[k] = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[n].AxisCounter[k] - PrecDel[k];
                if (MyMaster.GetLink.MyCpu.TipoInterpLine == 0)
                {
                    if (k == PianoX || k == PianoY)
                        Space += DeltaSpace[k] * DeltaSpace[k];
                }
                else
                    Space += DeltaSpace[k] * DeltaSpace[k];
            }
            Space = Math.Sqrt(Space);
            return Space;
        }

        /// <summary>
        /// Estimates the speed actually reached at the end of block Count and stores it in
        /// RealActVel. Returns true only on a corner, which tells AfcAnalize to skip the block.
        /// When no acceleration distance is needed, RealActVel is left as it is.
        /// </summary>
        private bool GetRealVel(int Count)
        {
            double sa = GetRealSpaceAcc(Count);
            if (sa == 0) return false;
            if (sa == -1) return true;

            double Spa = GetSpace(Count);

            // The block is long enough to reach its programmed speed.
            if (Spa >= sa && sa > 0)
            {
                MyMaster.GetLink.MyCpu.VarCpu[0].LhK[Count].RealActVel = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[Count].Vel;
                return false;
            } 
            else
            {
                int Vok;

                if (Count == 0)
                    Vok = MyMaster.GetLink.MyCpu.VarCpu[0].LastCounter.RealActVel;
                else
                    Vok = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[Count-1].RealActVel; // Attuale realvel
                
                int V = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[Count].Vel; // Prossima realvel



                // The speed is interpolated in proportion to the covered share of the needed
                // distance. Example: Vok 1000, V 3000, sa 200 and Spa 50 give Sx 25 and RealActVel
                // 1000 + 2000*25/100 = 1500.
                int DiffVel=V - Vok;

                double Sx=(Spa * 100/sa);
                double Vx = DiffVel * Sx / 100;

                int Vxx = Vok + (int)Vx;

                MyMaster.GetLink.MyCpu.VarCpu[0].LhK[Count].RealActVel = Vxx;
                return false;
            }
        }

        /// <summary>
        /// Runs both passes and changes blocks in place: Vel, RealActVel, AfcFerma, AfcAnalize and
        /// SpaceFrena. The first pass stops before the last block because the corner tests read
        /// block Count+1.
        /// </summary>
        internal void AfcAnalize()
        {
            double Vp, Vp1, Sx;
            int V, i;
            bool S;
            int SpaceXu;
            bool CalulatedFrena;
            double Space;
            double Space1;

            // Skipped entirely when AFC is off or PreviusLimit exceeds 10.
            if (!AfcOn || MyMaster.GetLink.MyCpu.PreviusLimit > 10) return;

            PianoX = MyMaster.GetLink.MyCpu.VarCpu[0].PianoLav[0];
            PianoY = MyMaster.GetLink.MyCpu.VarCpu[0].PianoLav[1];
            Force3D = false;

            for (int Count = 0; Count < MyMaster.GetLink.MyCpu.VarCpu[0].LhK.Count - 1; Count++)
            {
                // A non-linear block resets the direction history and is given zero reached speed.
                if (MyMaster.GetLink.MyCpu.VarCpu[0].LhK[Count].m_CodeG != 1)
                {
                    ClearPrecVel();
                    MyMaster.GetLink.MyCpu.VarCpu[0].LhK[Count].RealActVel = 0;
                    continue;
                }

                LenTotSpaceAxes = 0;

                // DeltaCount and LenTotSpaceAxes are built here because GetRealVel and
                // CalcSglp2D3D read them.
                for (int k = 0; k < MyMaster.GetLoadConfig.Nassi; k++)
                {
                    if (Count == 0)
                        DeltaCount[k] = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[Count].AxisCounter[k] - MyMaster.GetLink.MyCpu.VarCpu[0].LastCounter.AxisCounter[k];
                    else
                        DeltaCount[k] = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[Count].AxisCounter[k] - MyMaster.GetLink.MyCpu.VarCpu[0].LhK[Count-1].AxisCounter[k];
                    if (MyMaster.GetLink.MyCpu.TipoInterpLine == 0)
                    {
                        if (k ==PianoX || k ==PianoY)
                            LenTotSpaceAxes += DeltaCount[k] * DeltaCount[k];
                    }
                    else
                        LenTotSpaceAxes += DeltaCount[k] * DeltaCount[k];
                }
                LenTotSpaceAxes = Math.Sqrt(LenTotSpaceAxes);

                // A corner already set the stop speed, so the block needs no further adaptation.
                if (GetRealVel(Count))
                    continue;

                // A zero-length block inherits the previous block's speed, which also avoids
                // dividing by zero in the axis loop.
                if (LenTotSpaceAxes == 0)
                {
                    if(Count>0)
                    MyMaster.GetLink.MyCpu.VarCpu[0].LhK[Count].Vel = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[Count - 1].Vel;
                    continue;
                }

                S= false;
                // SpaceXu starts as the programmed speed so that an edge in 3D mode can restore
                // it.
                SpaceXu = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[Count].Vel;
                MyMaster.GetLink.MyCpu.VarCpu[0].LhK[Count].AfcFerma = false;
                CalulatedFrena = false;
                Force3D = false;
                // With TipoInterpLine 3, a block that does not move both plane axes is checked
                // with the 3D tests.
                if (MyMaster.GetLink.MyCpu.TipoInterpLine == 3 && Count > 1)
                {
                    if (!CrInPiano(Count))
                        Force3D = true;
                }

                // When the previous block ends stopped, the direction-change reduction is not
                // applied to this block.
                if (Count > 0)
                {
                    if (MyMaster.GetLink.MyCpu.VarCpu[0].LhK[Count - 1].RealActVel == 0)
                        CalulatedFrena = true;
                }

                for (i = 0; i < MyMaster.GetLoadConfig.Nassi; i++)
                {
                    V = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[Count].RealActVel;
                    Vp=DeltaCount[i];
                    Vact[i] = Vp/LenTotSpaceAxes;
                    Vact[i] = Math.Abs(Vact[i]);

                    if (Vact[i] == 0)
                    {
                        PrecVel[i] = Vact[i];
                        continue;
                    }

                    // A linear block followed by a block with code 0 takes its RealVel as speed.
                    if (MyMaster.GetLink.MyCpu.VarCpu[0].LhK[Count].m_CodeG == 1 && MyMaster.GetLink.MyCpu.VarCpu[0].LhK[Count + 1].m_CodeG == 0 )
                    {
                        MyMaster.GetLink.MyCpu.VarCpu[0].LhK[Count].Vel = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[Count].RealVel;
                        continue;
                    }

                    // When only the plane length matters, a planar corner stops the block. The
                    // history is cleared, and if the braking distance from Vel to zero is not
                    // shorter than the block, the previous Vel is kept; the remaining axes are
                    // skipped.
                    if (MyMaster.GetLink.MyCpu.UsaPxLinetoOnly && Count > 0)
                    {
                        if (CalcSglp(Count))
                        {
                           ClearPrecVel();
                           double Esx= GetSpaceFrena(Count);
                           if (Esx >= LenTotSpaceAxes)
                               MyMaster.GetLink.MyCpu.VarCpu[0].LhK[Count].Vel = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[Count-1].Vel;
                           break;
                        }
                    }
                    
                    // Change of this axis's direction cosine from the previous block, in 0..1.
                    Vp1 = Math.Abs(Vact[i] - PrecVel[i]);

                    if (MyMaster.GetLink.MyCpu.TipoInterpLine == 2 || Force3D) //A rapido
                    {
                        // An edge in 3D mode keeps the speed held in SpaceXu and marks the block
                        // with AfcFerma. It also disables the reduction below for the remaining
                        // axes of this block.
                        if (Vp1 >= SglSpigolo[i])
                        {
                            S = false;
                            MyMaster.GetLink.MyCpu.VarCpu[0].LhK[Count].Vel = SpaceXu;
                            MyMaster.GetLink.MyCpu.VarCpu[0].LhK[Count].AfcFerma = true;
                            CalulatedFrena = true;
                        }
                    }

                    // Example: SglAfc 500 and a change of 0.25 give 2000, the speed at which
                    // change times speed equals the threshold. It is applied only if lower than
                    // Vel, the block was not analysed before, and the axis moved in the previous
                    // block.
                    if (Vp1 * V >= SglAfc[i] && !CalulatedFrena)
                    {
                        Sx=((SglAfc[i]/Vp1));
                        SpaceXu = (int)Sx; if (SpaceXu < m_AfcFmin) SpaceXu = m_AfcFmin;// Minimo
                        if (!MyMaster.GetLink.MyCpu.VarCpu[0].LhK[Count].AfcAnalize && PrecVel[i] != 0)
                        {
                            if (SpaceXu < MyMaster.GetLink.MyCpu.VarCpu[0].LhK[Count].Vel)
                                MyMaster.GetLink.MyCpu.VarCpu[0].LhK[Count].Vel = SpaceXu;
                        }
                        S = true;
                    }

                    // With TipoInterpLine 0, axes outside the plane are held to their own maximum
                    // speed. Vel becomes IVelMaxAxis divided by the axis's direction cosine; for
                    // example 1000 / 0.5 = 2000.
                    if (MyMaster.GetLink.MyCpu.TipoInterpLine == 0)//		Ventole
                    {
                        if (i != PianoX && i != PianoY)
                        {
                            double VxF= Vact[i] * MyMaster.GetLink.MyCpu.VarCpu[0].LhK[Count].RealActVel;
                            int Vxx = (int)VxF;
                            if (Vxx > MyMaster.GetLink.MyCpu.IVelMaxAxis[i])
                            {
                                double VMaxAxx = MyMaster.GetLink.MyCpu.IVelMaxAxis[i];
                                VMaxAxx /= Vact[i];
                                if(VMaxAxx < m_AfcFmin) VMaxAxx=m_AfcFmin;
                                S = true;
                                MyMaster.GetLink.MyCpu.VarCpu[0].LhK[Count].Vel = (int)VMaxAxx;
                            }
                        }
                    }
                    // Stores this axis's direction for the next block's comparison.
                    PrecVel[i] = Vact[i];
                }

                // SpaceFrena is computed once per block; later calls keep the first value.
                if (MyMaster.GetLink.MyCpu.VarCpu[0].LhK[Count].AfcAnalize) continue;
                MyMaster.GetLink.MyCpu.VarCpu[0].LhK[Count].AfcAnalize = true;
                // The braking distance runs from the previous block's reached speed down to this
                // block's, times InerziaAxis. It is zero when no limit was applied or the previous
                // block ended stopped; for block 0 with a limit it is left unchanged.
                if (S)
                {
                    if (Count > 0)
                    {
                        if (MyMaster.GetLink.MyCpu.VarCpu[0].LhK[Count - 1].RealActVel > 0)
                        {
                            double Vx;
                            double Vx1;
                            Vx =  MyMaster.GetLink.MyCpu.VarCpu[0].LhK[Count-1].RealActVel;
                            Vx1 = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[Count].RealActVel;
                            Space = (Vx * Vx - Vx1 * Vx1) / (2 * MyMaster.GetLink.MyCpu.SystemAcc);
                            Space /= MyMaster.GetLink.MyCpu.ResQuote;

                            MyMaster.GetLink.MyCpu.VarCpu[0].LhK[Count].SpaceFrena = Math.Abs(Space * InerziaAxis);
                        }
                        else
                            MyMaster.GetLink.MyCpu.VarCpu[0].LhK[Count].SpaceFrena = 0;
                    }
                }
                else
                    MyMaster.GetLink.MyCpu.VarCpu[0].LhK[Count].SpaceFrena = 0;
            }

            // Second pass over all blocks, including the last one.
            for (int Count = 0; Count < MyMaster.GetLink.MyCpu.VarCpu[0].LhK.Count; Count++)
            {
                if (MyMaster.GetLink.MyCpu.VarCpu[0].LhK[Count].m_CodeG != 1)continue;
                // Moving average over the Average blocks ending at Count, whatever their code.
                // Example with Average 3 and speeds 900, 1200, 1500: all three become 1200, and
                // integer division truncates.
                if (Count > Average && Average > 1)
                {
                    int MediaFiltro = 0;
                    for (int k = 0; k < Average; k++)
                        MediaFiltro += MyMaster.GetLink.MyCpu.VarCpu[0].LhK[Count - k].Vel;
                    MediaFiltro /= Average;
                    for (int k = 0; k < Average; k++)
                        MyMaster.GetLink.MyCpu.VarCpu[0].LhK[Count-k].Vel = MediaFiltro;
                    int Vx = Math.Abs(MyMaster.GetLink.MyCpu.VarCpu[0].LhK[Count].Vel-MyMaster.GetLink.MyCpu.VarCpu[0].LhK[Count-1].Vel);
                    if (Vx < SglVel)
                        MyMaster.GetLink.MyCpu.VarCpu[0].LhK[Count].Vel = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[Count - 1].Vel;
                }

                // Only blocks with a braking distance and an index of 2 or more propagate
                // backward.
                if (MyMaster.GetLink.MyCpu.VarCpu[0].LhK[Count].SpaceFrena == 0) continue;
                if (Count < 2) continue;

                Space1 = 0;
                // Walks backward from block Count-1 down to block 1, summing segment lengths.
                // While the sum stays below SpaceFrena, each earlier block's Vel is capped at this
                // block's Vel; block 0 is never changed here.
                for (int k = Count - 1; k > 0; k--) 
				{
					Space = 0;
                    // All axes count unless UsaPxLinetoOnly is set, in which case only the two
                    // plane axes are measured.
                    if (!MyMaster.GetLink.MyCpu.UsaPxLinetoOnly)
                    {
                        for (i = 0; i < MyMaster.GetLoadConfig.Nassi; i++)
                        {
                            DeltaSpace[i] = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[k].AxisCounter[i] - MyMaster.GetLink.MyCpu.VarCpu[0].LhK[k - 1].AxisCounter[i];
                            Space += DeltaSpace[i] * DeltaSpace[i];
                        }
                    }
                    else
                    {
                        DeltaSpaceG68[0] = (MyMaster.GetLink.MyCpu.VarCpu[0].LhK[k].AxisCounter[PianoX] - MyMaster.GetLink.MyCpu.VarCpu[0].LhK[k - 1].AxisCounter[PianoX]);
                        Space += DeltaSpaceG68[0] * DeltaSpaceG68[0];
                        DeltaSpaceG68[1] = (MyMaster.GetLink.MyCpu.VarCpu[0].LhK[k].AxisCounter[PianoY] - MyMaster.GetLink.MyCpu.VarCpu[0].LhK[k - 1].AxisCounter[PianoY]);
                        Space += DeltaSpaceG68[1] * DeltaSpaceG68[1];
                    }
                    Space1 += Math.Sqrt(Space);
                    if (Space1 < MyMaster.GetLink.MyCpu.VarCpu[0].LhK[Count].SpaceFrena)
                    {
                        if (MyMaster.GetLink.MyCpu.VarCpu[0].LhK[k].Vel > MyMaster.GetLink.MyCpu.VarCpu[0].LhK[Count].Vel)
                            MyMaster.GetLink.MyCpu.VarCpu[0].LhK[k].Vel = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[Count].Vel;
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }
    }
}

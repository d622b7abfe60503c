/*
 * Blends the corner between two consecutive straight moves in the current CPU's motion buffer,
 * either with a chamfer (TestG33) or with a tangent arc of a given radius (TestG30). Each public
 * entry checks that its mode is on and not suspended, and waits until two moves are buffered. It
 * then tries the insertion and calls SvuotaElem with a count that depends on whether a move was
 * added. The insertion routines get the incoming and outgoing directions from the last inserted
 * point, the first buffered endpoint and the second one. They refuse corners that are nearly
 * straight or nearly reversing, shorten the first move and insert the blend move at index 1. All
 * state lives in the shared Vcpu and is reached through VarCpu[ActualCpu].
 */
using System;

namespace GalmeNex
{
    class SmussiArchi
    {
        /// <summary>
        /// Shared controller state; every read and write goes through VarCpu[ActualCpu], so the
        /// channel affected is whichever one ActualCpu selects at call time.
        /// </summary>
        private Vcpu MyCpu;

        public SmussiArchi(Vcpu Cp)
        {
            MyCpu = Cp;
        }

        /// <summary>
        /// Returns -1 when chamfering is off or suspended, and 0 when fewer than two moves are
        /// buffered, so the caller can wait for more. Returns 1 once a decision was made, whether
        /// or not a chamfer was inserted.
        /// </summary>
        public Int32 TestG33()
        {
            if ((MyCpu.VarCpu[MyCpu.ActualCpu].InsSmusso) && 
                (!MyCpu.VarCpu[MyCpu.ActualCpu].SospInsSmusso))
            {
                if (MyCpu.VarCpu[MyCpu.ActualCpu].BufferMov.Count < 2)
                {
                    return 0;
                }

                if (TestInsSmusso())
                {
                    // SvuotaElem is called only when CompensaUt.TipoG is 0; after an insertion the
                    // buffer holds one more entry, and 2 is passed instead of 1.
                    if (MyCpu.VarCpu[MyCpu.ActualCpu].CompensaUt.TipoG == 0)
                        MyCpu.SvuotaElem(2);
                }
                else
                {
                    if (MyCpu.VarCpu[MyCpu.ActualCpu].CompensaUt.TipoG == 0)
                        MyCpu.SvuotaElem(1);
                }

                return 1;
            }
            return -1;
        }

        /// <summary>
        /// Same protocol as TestG33, but for arc rounding: it is gated by InsArco and SospInsArco,
        /// and the arc parameters come from ParG30.
        /// </summary>
        public Int32 TestG30()
        {
            if ((MyCpu.VarCpu[MyCpu.ActualCpu].InsArco) &&
                (!MyCpu.VarCpu[MyCpu.ActualCpu].SospInsArco))
            {
                if (MyCpu.VarCpu[MyCpu.ActualCpu].BufferMov.Count < 2)
                {

                    return 0;
                }

                if (TestInsArco())
                {
                    if (MyCpu.VarCpu[MyCpu.ActualCpu].CompensaUt.TipoG == 0)
                        MyCpu.SvuotaElem(2);

                }
                else
                {
                    if (MyCpu.VarCpu[MyCpu.ActualCpu].CompensaUt.TipoG == 0)
                        MyCpu.SvuotaElem(1);
                }

                return 1;
            }
            return -1;
        }

        
        /// <summary>
        /// The corner is the end of BufferMov[0]; the points Len back along the incoming line and
        /// Len forward along the outgoing line become the chamfer ends. E.g. incoming along +X,
        /// outgoing along +Y, corner (10,0), Len 2: in-point (8,0), out-point (10,2). The buffer is
        /// changed only after every check passes.
        /// </summary>
        private bool TestInsSmusso()
        {
            double OffsetMax;
            double Alfa1, Alfa2;
            double Len;
            double Xin, Yin, Xout, Yout;
            double XCenter, YCenter;
            Axisc ArchMov = new Axisc();
            // This check also comes before any access to BufferMov[1]; the callers guarantee that
            // Count is at least 2.
            if (!ContrDueRette()) return false;
            if (MyCpu.VarCpu[MyCpu.ActualCpu].BufferMov[0].Nlinea == -1) return false;

            if (!SegmentSmusso(MyCpu.VarCpu[MyCpu.ActualCpu].ParG33.Angle, out Alfa1, out Alfa2)) return false;

            Len = MyCpu.VarCpu[MyCpu.ActualCpu].ParG33.Len;
            XCenter = MyCpu.VarCpu[MyCpu.ActualCpu].BufferMov[0].AxisCounter[MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[0]];
            YCenter = MyCpu.VarCpu[MyCpu.ActualCpu].BufferMov[0].AxisCounter[MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[1]];
            // Rounding to 4 decimals fixes the precision of the computed ends before the segment
            // checks compare them with the buffered coordinates.
            Xin = Math.Round(XCenter - (Len * Math.Cos(Alfa1)),4);
            Yin = Math.Round(YCenter - (Len * Math.Sin(Alfa1)),4);

            // The in-point must lie strictly inside the incoming segment, which runs from
            // LastXIns/LastYIns to the corner, so a Len as long as that segment is refused.
            if (!TestFuoriTratto(Xin,Yin,
                    MyCpu.VarCpu[MyCpu.ActualCpu].LastXIns,
                    MyCpu.VarCpu[MyCpu.ActualCpu].LastYIns,
                    XCenter,
                    YCenter)) return false;
            

            Xout = Math.Round(XCenter + (Len * Math.Cos(Alfa2)),4);
            Yout = Math.Round(YCenter + (Len * Math.Sin(Alfa2)),4);
            // The out-point must lie strictly inside the outgoing segment, which runs from the
            // corner to the end of BufferMov[1].
            if (!TestFuoriTratto(Xout,Yout,
                    XCenter,YCenter,
                    MyCpu.VarCpu[MyCpu.ActualCpu].BufferMov[1].AxisCounter[MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[0]],
                    MyCpu.VarCpu[MyCpu.ActualCpu].BufferMov[1].AxisCounter[MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[1]])) return false;


            // The first move now stops at the chamfer start instead of at the corner.
            MyCpu.VarCpu[MyCpu.ActualCpu].BufferMov[0].AxisCounter[MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[0]] = Xin;
            MyCpu.VarCpu[MyCpu.ActualCpu].BufferMov[0].AxisCounter[MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[1]] = Yin;

            // Cloning copies the axis array, so the new move keeps every other axis value of the
            // shortened move without sharing storage with it.
            ArchMov.AxisCounter = (Double[])MyCpu.VarCpu[MyCpu.ActualCpu].BufferMov[0].AxisCounter.Clone();
            ArchMov.m_CodeG = 1;
            ArchMov.AxisCounter[MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[0]] = Xout;
            ArchMov.AxisCounter[MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[1]] = Yout;


            // The inserted move is tagged with the source line plus OffsetG30G33 and takes the
            // same feed as the move it follows.
            ArchMov.Nlinea = MyCpu.VarCpu[MyCpu.ActualCpu].BufferMov[0].Nlinea+MyCpu.OffsetG30G33;
            ArchMov.Vel = MyCpu.VarCpu[MyCpu.ActualCpu].BufferMov[0].Vel;

            // Index 1 places the blend move between the shortened move and the original second
            // move.
            MyCpu.VarCpu[MyCpu.ActualCpu].BufferMov.Insert(1,ArchMov);
            return true;
            

        }

        /// <summary>
        /// Returns true when the corner turns enough to blend. Alfa1 is the incoming direction from
        /// LastXIns/LastYIns to BufferMov[0], and Alfa2 is the outgoing direction to BufferMov[1].
        /// Both come from Atan2 in radians within -π..π, so their difference in degrees falls in
        /// -360..360. The corner is refused when this difference lies within SogliaAngolo of 0,
        /// ±180 or ±360. E.g. Alfa1 0°, Alfa2 90°, threshold 5: difference 90, accepted.
        /// </summary>
        private bool SegmentSmusso(double SogliaAngolo, out double Alfa1, out double Alfa2)
        {

            double Ya, Yb;
            double Xa, Xb;

            Ya = MyCpu.VarCpu[MyCpu.ActualCpu].LastYIns;
            Yb = MyCpu.VarCpu[MyCpu.ActualCpu].BufferMov[0].AxisCounter[MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[1]];

            Xa = MyCpu.VarCpu[MyCpu.ActualCpu].LastXIns;
            Xb = MyCpu.VarCpu[MyCpu.ActualCpu].BufferMov[0].AxisCounter[MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[0]];

            Alfa1 = Math.Atan2(Yb - Ya, Xb - Xa);

            Ya = Yb;
            Xa = Xb;

            Yb = MyCpu.VarCpu[MyCpu.ActualCpu].BufferMov[1].AxisCounter[MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[1]];
            Xb = MyCpu.VarCpu[MyCpu.ActualCpu].BufferMov[1].AxisCounter[MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[0]];

            Alfa2 = Math.Atan2(Yb - Ya, Xb - Xa);


            //Spigolo in gradi
            double PrecAngle = Alfa1 * 180 / Math.PI;
            double CurAngle =  Alfa2 * 180 / Math.PI;

            double Spigolo = CurAngle - PrecAngle;

            bool Flag = true;
            // Verifica che il segmento sia abbastanza grande... 
            if ((Spigolo>= (-SogliaAngolo)) && (Spigolo <= SogliaAngolo))
                Flag = false;

            if ((Spigolo >= (180 - SogliaAngolo)) && (Spigolo <= (180+SogliaAngolo)))
                Flag = false;

            if ((Spigolo >= (360  - SogliaAngolo)) && (Spigolo <= (360 + SogliaAngolo)))
                Flag = false;


            if ((Spigolo>= -( 180  + SogliaAngolo)) && (Spigolo <= -(180-SogliaAngolo)))
                Flag = false;
            
            if ((Spigolo >= -(360 + SogliaAngolo)) && (Spigolo <= -(360 - SogliaAngolo)))
                Flag = false;


            if (!Flag) return false;
            return true;
        }

        /// <summary>
        /// Both buffered moves must be linear (m_CodeG 1); any other pair is never blended.
        /// </summary>
        private bool ContrDueRette()
        {
            if (MyCpu.VarCpu[MyCpu.ActualCpu].BufferMov[0].m_CodeG != 1) return false;
            if (MyCpu.VarCpu[MyCpu.ActualCpu].BufferMov[1].m_CodeG != 1) return false;
            return true;
        }

        /// <summary>
        /// Follows the chamfer steps, but the trimming distance Len comes from SegmentRacc as the
        /// tangent length for the radius. The inserted move is a G2 or G3 arc that ends at the
        /// outgoing tangent point.
        /// </summary>
        private bool TestInsArco()
        {
            double Len;
            Int32 CodeG;
            double Alfa1, Alfa2;
            double Xin, Yin, Xout, Yout;
            double XCenter, YCenter;
            Axisc ArchMov = new Axisc();
            if (!ContrDueRette()) return false;

            if (!SegmentRacc(MyCpu.VarCpu[MyCpu.ActualCpu].ParG30.Angle,MyCpu.VarCpu[MyCpu.ActualCpu].ParG30.Radius, 
                out Len, out CodeG,out Alfa1, out Alfa2)) return false;

            XCenter = MyCpu.VarCpu[MyCpu.ActualCpu].BufferMov[0].AxisCounter[MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[0]];
            YCenter = MyCpu.VarCpu[MyCpu.ActualCpu].BufferMov[0].AxisCounter[MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[1]];
            Xin = Math.Round(XCenter - (Len * Math.Cos(Alfa1)), 4);
            Yin = Math.Round(YCenter - (Len * Math.Sin(Alfa1)), 4);

            if (!TestFuoriTratto(Xin, Yin,
                    MyCpu.VarCpu[MyCpu.ActualCpu].LastXIns,
                    MyCpu.VarCpu[MyCpu.ActualCpu].LastYIns,
                    XCenter,
                    YCenter)) return false;


            Xout = Math.Round(XCenter + (Len * Math.Cos(Alfa2)), 4);
            Yout = Math.Round(YCenter + (Len * Math.Sin(Alfa2)), 4);
            if (!TestFuoriTratto(Xout, Yout,
                    XCenter, YCenter,
                    MyCpu.VarCpu[MyCpu.ActualCpu].BufferMov[1].AxisCounter[MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[0]],
                    MyCpu.VarCpu[MyCpu.ActualCpu].BufferMov[1].AxisCounter[MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[1]])) return false;


            MyCpu.VarCpu[MyCpu.ActualCpu].BufferMov[0].AxisCounter[MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[0]] = Xin;
            MyCpu.VarCpu[MyCpu.ActualCpu].BufferMov[0].AxisCounter[MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[1]] = Yin;

            ArchMov.AxisCounter = (Double[])MyCpu.VarCpu[MyCpu.ActualCpu].BufferMov[0].AxisCounter.Clone();
            ArchMov.m_CodeG = CodeG;
            ArchMov.m_Count_R = MyCpu.VarCpu[MyCpu.ActualCpu].ParG30.Radius;
            ArchMov.m_Count_I = Double.MaxValue;


            ArchMov.AxisCounter[MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[0]] = Xout;
            ArchMov.AxisCounter[MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[1]] = Yout;

            ArchMov.LongWay = false;

            ArchMov.Nlinea = MyCpu.VarCpu[MyCpu.ActualCpu].BufferMov[0].Nlinea + MyCpu.OffsetG30G33;
            ArchMov.Vel = MyCpu.VarCpu[MyCpu.ActualCpu].BufferMov[0].Vel;

            MyCpu.VarCpu[MyCpu.ActualCpu].BufferMov.Insert(1, ArchMov);
            return true;
        }

        /// <summary>
        /// Applies the same angle test as SegmentSmusso, then picks the arc direction and the
        /// tangent distance. Offset is the interior angle between the two lines: for a turn in
        /// 0..180 it is 180 - Spigolo, and the other ranges fold back to the same measure.
        /// </summary>
        private bool SegmentRacc(double SogliaAngolo,double Radius,  out double Segment, out Int32 CodeG,
                                out double Alfa1, out double Alfa2)
        {
            Segment = 0;
            CodeG = 0;

            double Ya, Yb;
            double Xa, Xb;

            Ya = MyCpu.VarCpu[MyCpu.ActualCpu].LastYIns;
            Yb = MyCpu.VarCpu[MyCpu.ActualCpu].BufferMov[0].AxisCounter[MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[1]];

            Xa = MyCpu.VarCpu[MyCpu.ActualCpu].LastXIns;
            Xb = MyCpu.VarCpu[MyCpu.ActualCpu].BufferMov[0].AxisCounter[MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[0]];

            Alfa1 = Math.Atan2(Yb - Ya, Xb - Xa);

            Ya = Yb;
            Xa = Xb;

            Yb = MyCpu.VarCpu[MyCpu.ActualCpu].BufferMov[1].AxisCounter[MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[1]];
            Xb = MyCpu.VarCpu[MyCpu.ActualCpu].BufferMov[1].AxisCounter[MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[0]];

            Alfa2 = Math.Atan2(Yb - Ya, Xb - Xa);

            //Spigolo in gradi
            double PrecAngle = Alfa1 * 180 / Math.PI;
            double CurAngle = Alfa2 * 180 / Math.PI;

            double Spigolo = CurAngle - PrecAngle;
            bool Flag = true;
            double Offset;
            // Verifica che il segmento sia abbastanza grande... 
            if ((Spigolo >= (-SogliaAngolo)) && (Spigolo <= SogliaAngolo))
                Flag = false;

            if ((Spigolo >= (180 - SogliaAngolo)) && (Spigolo <= (180 + SogliaAngolo)))
                Flag = false;

            if ((Spigolo >= (360 - SogliaAngolo)) && (Spigolo <= (360 + SogliaAngolo)))
                Flag = false;


            if ((Spigolo >= -(180 + SogliaAngolo)) && (Spigolo <= -(180 - SogliaAngolo)))
                Flag = false;

            if ((Spigolo >= -(360 + SogliaAngolo)) && (Spigolo <= -(360 - SogliaAngolo)))
                Flag = false;

            if (!Flag) return false;

            Offset = 0;

            // Positive turns up to 180 and negative turns beyond -180 give CodeG 3; the others
            // give CodeG 2. The boundary values 0 and ±180 match more than one branch, but with a
            // non-negative SogliaAngolo the angle test has already refused them.
            if ((Spigolo >= 0) && (Spigolo <= 180))
            { 
                //sagoma sinistra
                CodeG = 3;
                Offset = 180 - Spigolo;
            }
            else if ((Spigolo >= 180) && (Spigolo <= 360))
            {

                CodeG = 2; //sagoma destra
                Offset = Spigolo - 180;
            }
            else if ((Spigolo >= -180) && (Spigolo <= 0))
            {
                CodeG = 2; //sagoma destra
                Offset = Spigolo + 180;
            }
            else if ((Spigolo >= -360) && (Spigolo <= -180))
            {
                CodeG = 3; //sagoma sinistra
                Offset = -Spigolo + 180;
            }

            Offset = (Offset * Math.PI) / 180;
            // Distance from the corner to where an arc of Radius touches each line, computed as R
            // / tan(interior/2). E.g. a 90° turn gives Offset 90°, tan 45° = 1, so Segment equals
            // Radius. A 60° turn gives Offset 120°, tan 60° ≈ 1.732, so Segment ≈ 0.577·Radius.
            Segment = Radius / Math.Tan(Offset / 2.0);

            return true;
        }

        /// <summary>
        /// True only when the point lies strictly between the segment's ends on each axis where the
        /// ends differ; an axis where they are equal is not checked. A zero-length segment always
        /// fails. E.g. with start (0,0) and end (10,0), the point (4,3) passes because Y is
        /// unchecked, while (10,0) fails.
        /// </summary>
        private bool TestFuoriTratto(double Xp, double Yp, double StartX, double StartY, double EndX, double EndY)
        {
            bool Backup = true;

            if ((EndX == StartX) && (EndY == StartY)) return false;
            
            if (EndX>StartX)
            {
                if ((Xp <= StartX) || (Xp >= EndX)) Backup = false;
            }

            if (EndX<StartX)
            {
                if ((Xp <= EndX) || (Xp >= StartX)) Backup = false;
            }

            if (EndY > StartY)
            {
                if ((Yp <= StartY) || (Yp >= EndY)) Backup = false;
            }

            if (EndY < StartY)
            {
                if ((Yp <= EndY) || (Yp >= StartY)) Backup = false;
            }


            return Backup;
        }

    }

}

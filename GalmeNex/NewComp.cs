/*
 * Collects motion blocks and turns them into a new block list in one batch through
 * NewCompExecute.BlockComp. Init must run first: it captures the start point, TipoG, plane axes,
 * UtRadius and option flags from Vcpu and the loaded configuration. Each Esegui method appends a
 * separate copy of its block to MyAxisCount and, if SetLastMove is set, raises
 * MyCpu.GoComputeComp. ComputeComp then processes the whole buffer, stores the result in
 * VarCpu[0].LhK and empties the buffer.
 */
using System;
using System.Collections.Generic;

namespace GalmeNex
{
    public class NewComp
    {
        internal const bool DEBUG = false;
        internal Master MyMaster;
        internal Vcpu MyCpu;

        internal NewCompExecute Compensa;
        internal List<Axisc> ListComp;
        internal bool IsComputed;

        internal Axisc FirstPoint;
        internal int TipoComp;
        internal int Axis1_PianoLav;
        internal int Axis2_PianoLav;
        private double _utRadius;
        /// <summary>
        /// Bit flags from the configuration read by the properties below: 0x02 Optimization, 0x04
        /// Tangency, 0x08 InsArcExt, 0x10 InsArcInt, 0x20 hides errors, 0x40 ImmediateComp. For
        /// example 0x26 turns on optimization and tangency and hides errors.
        /// </summary>
        internal int EnNewComp;
        internal double ThInsArc;
        internal double OffSetJoint;
    
        /// <summary>
        /// Only cleared in this class; when it is true after a block is buffered, CheckOptOut
        /// requests a computation.
        /// </summary>
        internal bool SetLastMove { get; set; }

        internal double UtRadius
        {
            get
            {
                return _utRadius;
            }
            set
            {
                _utRadius = value;
            }
        }

        internal ComitType TypeComit
        {
            get
            {
                if ((EnNewComp & 0x02) == 0x02)
                    return ComitType.Optimization;
                else
                    return ComitType.Normal;
            }
        }

        internal ComitType ComitTangency
        {
            get
            {
                if ((EnNewComp & 0x04) == 0x04)
                    return ComitType.Tangency;
                else
                    return ComitType.NoTangency;
            }
        }

        internal bool InsArcExt
        {
            get
            {
                if ((EnNewComp & 0x08) == 0x08)
                    return true;
                else
                    return false;
            }
        }

        internal bool InsArcInt
        {
            get
            {
                if ((EnNewComp & 0x10) == 0x10)
                    return true;
                else
                    return false;
            }
        }
    
        /// <summary>
        /// Inverted flag: setting bit 0x20 means errors are not shown.
        /// </summary>
        internal bool ShowCompError
        {
            get
            {
                if ((EnNewComp & 0x20) == 0x20)
                    return false;
                else
                    return true;
            }
        }
    
        internal bool ImmediateComp
        {
            get
            {
                if ((EnNewComp & 0x40) == 0x40)
                    return true;
                else
                    return false;
            }
        }

        internal enum ComitType
        {
            Normal,
            Optimization,
            NoTangency,
            Tangency
        }
        public enum ErrorComp
        { 
            ArcError = 1022, 
            LineError = 1023, 
            RemovedArcSegment = 1106, 
            RemovedLineSegment = 1107, 
            FewSegments = 1108,
            FirstMustBeLine = 1109
        }
        public enum TypeScarto
        {
            TrattoAct,
            TrattoPrec
        }
        /// <summary>
        /// Pending blocks, each a separate copy from _GetNewData, consumed and cleared by
        /// ComputeComp.
        /// </summary>
        internal List<Axisc> MyAxisCount = new List<Axisc>();
        public NewComp(Master Ms, Vcpu Cp)
        {
            MyCpu=Cp;
            MyMaster=Ms;
        }

        /// <summary>
        /// Must run before a new group is buffered; it also drops any pending blocks and marks the
        /// result as not computed.
        /// </summary>
        internal void Init()
        {
            FirstPoint = MyCpu.NormalizeQuote(MyCpu.VarCpu[0].LastCounter);
            TipoComp = MyCpu.VarCpu[0].CompensaUt.TipoG;
            Axis1_PianoLav = MyCpu.VarCpu[0].PianoLav[0];
            Axis2_PianoLav = MyCpu.VarCpu[0].PianoLav[1];
            UtRadius = MyCpu.GetRut;
            EnNewComp = MyMaster.GetLoadConfig.EnNewG41G42;
            // Stored in radians as π minus the configured angle, so 30° becomes 5π/6 (150°).
            ThInsArc = MyMaster.GetLoadConfig.ThInsArc * Math.PI / 180;
            ThInsArc = Math.PI - ThInsArc;
            OffSetJoint = MyMaster.GetLoadConfig.OffsetJoint;
            SetLastMove = false;
            IsComputed = false;
            MyAxisCount.Clear();
        }

        /// <summary>
        /// Gives dest a new list holding source's elements in the same order, so later changes to
        /// ListComp's membership do not alter dest.
        /// </summary>
        internal void Clone(List<Axisc> source, out IList<Axisc> dest)
        {
            System.Globalization.NumberFormatInfo NumberInfo = new System.Globalization.NumberFormatInfo();
            NumberInfo.NumberDecimalSeparator = ".";
            dest = new List<Axisc>();
            foreach (Axisc item in source)
            {
                dest.Add(item);
            }
        }

        /// <summary>
        /// An empty buffer only marks the group computed, leaving LhK and RunTimeError unchanged.
        /// Otherwise BlockComp's error code always becomes RunTimeError, but LhK is replaced only
        /// when a list is returned.
        /// </summary>
        internal void ComputeComp()
        {
            if (MyAxisCount.Count == 0)
            {
                IsComputed = true;
                return;
            }
            ListComp = new List<Axisc>();
            Compensa = new NewCompExecute(this);
            int RtError;
            ListComp = Compensa.BlockComp(MyAxisCount, out RtError);
            if (ListComp != null)
                Clone(ListComp, out MyCpu.VarCpu[0].LhK);

            MyAxisCount.Clear();
            MyCpu.RunTimeError = RtError;
            SetLastMove = false;
            IsComputed = true;
        }

        public void CheckOptOut()
        {
            if (SetLastMove)
            {
                MyCpu.GoComputeComp = true;
                SetLastMove = false;
            }
        }

        /// <summary>
        /// Resets the G-code side state and sets ForceOutNewComp, then computes at once instead of
        /// waiting for CheckOptOut.
        /// </summary>
        public void GoCompute()
        {
            MyCpu.MyGestGcode.ResetNewComp();
            MyCpu.ForceOutNewComp = true;
            ComputeComp();
        }

        public bool EseguiG0(Axisc Count)
        {
            MyCpu.ConvAssi(Count);

            MyAxisCount.Add(_GetNewData(Count));

            CheckOptOut();
            return true;
        }

        public bool EseguiG1(Axisc Count)
        {
            MyCpu.ConvAssi(Count);

            MyAxisCount.Add(_GetNewData(Count));

            CheckOptOut();
            return true;
        }

        public bool EseguiG2G3(Axisc Count, int CodeG)
        {
            int CenterX = 0, CenterY = 0;
            double ziroX, ziroY;
            MyCpu.TotalZeri(out ziroX, out ziroY);
            if (MyCpu.ForceArcRel)
            {
                Count.m_Count_I -= ziroX;
                Count.m_Count_J -= ziroY;
            }

            MyCpu.ConvCentro(Count, out CenterX, out CenterY, Count.m_CodeG);

            MyAxisCount.Add(_GetNewData(Count));

            CheckOptOut();
            return true;
        }

        /// <summary>
        /// Copies the fields used downstream into a new Axisc with its own AxisCounter array, so
        /// later changes to the source block's array do not reach the buffer. Fields not copied,
        /// such as IsScarto, keep whatever new Axisc() gives them.
        /// </summary>
        private Axisc _GetNewData(Axisc Count)
        {
            Axisc OutAxis = new Axisc();
            OutAxis.AxisCounter = new double[Count.AxisCounter.Length];
            Count.AxisCounter.CopyTo(OutAxis.AxisCounter, 0);
            OutAxis.LongWay = Count.LongWay;
            OutAxis.m_CodeG = Count.m_CodeG;
            OutAxis.m_Count_I = Count.m_Count_I;
            OutAxis.m_Count_J = Count.m_Count_J;
            OutAxis.m_Count_R = Count.m_Count_R;
            OutAxis.Nlinea = Count.Nlinea;
            OutAxis.RealActVel = Count.RealActVel;
            OutAxis.RealVel = Count.RealVel;
            OutAxis.Vel = Count.Vel;
            return OutAxis;
        }
    }
}

/*
 * Reads values from the code memory of the process chosen by MyCpu.ActualProcess, starting at that
 * process's ProgramCounter and moving it past each value read. Multi-byte values are
 * little-endian, FetchDouble joins two FetchInt32 reads, and FetchString repeats FetchByte until
 * it reads a zero byte.
 */
using System;

namespace GalmeNex
{
    public class UsMemory
    {
        #region Private Field
        private Vcpu MyCpu; 
        #endregion

        #region Constructor
        public UsMemory(Vcpu _MyCpu)
        {
            MyCpu = _MyCpu;
        } 
        #endregion

        #region Public Field
        public byte FetchByte
        {
            get
            {
                return MyCpu.VarCpu[MyCpu.ActualProcess].CodeMem[MyCpu.VarCpu[MyCpu.ActualProcess].ProgramCounter++];
            }
        }

        /// <summary>
        /// Example: bytes 34 12 at the counter give 0x1234 and move the counter forward by 2.
        /// </summary>
        public UInt16 FetchUint
        {
            get
            {
                UInt16 tmp = MyCpu.VarCpu[MyCpu.ActualProcess].CodeMem[MyCpu.VarCpu[MyCpu.ActualProcess].ProgramCounter + 1];
                tmp <<= 8;
                tmp += MyCpu.VarCpu[MyCpu.ActualProcess].CodeMem[MyCpu.VarCpu[MyCpu.ActualProcess].ProgramCounter];
                MyCpu.VarCpu[MyCpu.ActualProcess].ProgramCounter += 2;
                return tmp;
            }
        }

        /// <summary>
        /// A top byte of 0x80 or more lands in the sign bit, so the bytes FF FF FF FF give -1.
        /// </summary>
        public Int32 FetchInt32
        {
            get
            {
                Int32 tmp = MyCpu.VarCpu[MyCpu.ActualProcess].CodeMem[MyCpu.VarCpu[MyCpu.ActualProcess].ProgramCounter + 3];
                tmp <<= 8;
                tmp += MyCpu.VarCpu[MyCpu.ActualProcess].CodeMem[MyCpu.VarCpu[MyCpu.ActualProcess].ProgramCounter + 2];
                tmp <<= 8;
                tmp += MyCpu.VarCpu[MyCpu.ActualProcess].CodeMem[MyCpu.VarCpu[MyCpu.ActualProcess].ProgramCounter + 1];
                tmp <<= 8;
                tmp += MyCpu.VarCpu[MyCpu.ActualProcess].CodeMem[MyCpu.VarCpu[MyCpu.ActualProcess].ProgramCounter];
                MyCpu.VarCpu[MyCpu.ActualProcess].ProgramCounter += 4;
                return tmp;
            }
        }

        /// <summary>
        /// The low word is read first and the high word second, and that call order fixes the bit
        /// layout. Example: the bytes 00 00 00 00 00 00 F0 3F give 1.0.
        /// </summary>
        public Double FetchDouble
        {
            get
            {
                Int32 l = FetchInt32;
                Int32 h = FetchInt32;
                return Int2Double(h, l);
            }
        }
        #endregion

        #region Private Method
        private double Int2Double(Int32 Vh, Int32 Vl)
        {
            // The casts to UInt32 keep a negative low half from sign-extending into the high 32
            // bits.
            Int64 hlInt = (UInt32)Vh;
            hlInt <<= 32;
            hlInt += (UInt32)Vl;
            return BitConverter.Int64BitsToDouble(hlInt);
        }
        #endregion


        /// <summary>
        /// Each byte becomes the char with the same code, from 0 to 255. The zero terminator is
        /// consumed but not added to the result.
        /// </summary>
        internal string FetchString()
        {
            string _Ret = "";

            while (true)
            {
                char _Car = (char)FetchByte;
                if (_Car == 0)
                {
                    break;
                }
                _Ret += _Car;
            }

            return _Ret;
        }
    }
}

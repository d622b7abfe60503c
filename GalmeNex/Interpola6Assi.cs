/*
 * Writes six-axis motion commands into byte buffers, low byte first, and passes them to
 * MyMaster.GetLink.GetVeryLink.CallIfs under a routine code taken from MyCpu.GetMyFixed.
 * SetInitBuffer must run before MoveTo, LineTo, ArcTo and Acq, because it allocates their reusable
 * buffers and raises each parameter count to the buffer length divided by four. The three motion
 * commands first check Data with MyCpu.CrLimit. They then share Master's _BufferCnc counter, which
 * chooses between a flag-1 call whose reply byte goes through GetValRet and a flag-0 call that
 * returns 1. Acq and Preset skip both the check and the counter.
 */
namespace GalmeNex
{
    /// <summary>
    /// Every method reads Data from the highest index down, so Data needs at least six entries, and
    /// Data[5] is the first value placed in each buffer.
    /// </summary>
    public class Interpola6Assi:Iinterpola
    {
        private Master MyMaster;
        /// <summary>
        /// BASE does two jobs here. It is the shift that isolates the top byte of a 32-bit value,
        /// and it is the length of the Preset buffer, six four-byte slots; both come to 24.
        /// </summary>
        const byte BASE = 24;
        private byte[] ParamPxMoveTo;
        private byte[] ParamPxLineto;
        private byte[] ParamPxAcq;
        private byte[] ParamPxArcTo;
        /// <summary>
        /// The same array is passed unchanged with every CallIfs call. The constructor sets all 15
        /// entries to 4, and 15 is more than the largest count used, which is 11 for ArcTo.
        /// </summary>
        byte[] TypeParam = new byte[15];
        /// <summary>
        /// These starting counts are one short of what is sent. SetInitBuffer raises them to 9, 8,
        /// 7 and 11, which equal the 36, 32, 28 and 44 byte buffers divided by four.
        /// </summary>
        byte NparPxMoveTo = 8;
        byte NparPxLineto = 7;
        byte NparPxAcq = 6;
        byte NparPxArcTo = 10;
        /// <summary>
        /// Only stores the Master and fills TypeParam. The four send buffers stay null until
        /// SetInitBuffer runs, so a motion or Acq call before it fails on its first buffer write.
        /// </summary>
        public Interpola6Assi(Master Ms)
        {
            MyMaster = Ms;
            for (int i = 0; i < TypeParam.Length; i++)
                TypeParam[i] = 4;
        }
        /// <summary>
        /// Sizes each buffer as six axis slots plus the extra slots its command carries. MoveTo
        /// adds Ferma, Vel and Nlinea (36 bytes), LineTo adds Vel and Nlinea (32), Acq adds the
        /// executing line number (28), and ArcTo adds two centre values, Senso, Vel and Nlinea
        /// (44). Each call adds one to every count again, so counts and slot numbers agree only
        /// after exactly one call.
        /// </summary>
        public void SetInitBuffer()
        {
            ParamPxMoveTo = new byte[6 * 4 + 3 * 4];
            ParamPxLineto = new byte[6 * 4 + 2 * 4];
            ParamPxAcq = new byte[6 * 4 + 1 * 4];
            ParamPxArcTo = new byte[6 * 4 + 5 * 4];
            NparPxMoveTo++;
            NparPxLineto++;
            NparPxAcq++;
            NparPxArcTo++;

        }
        /// <summary>
        /// Returns 0 without writing or sending anything when CrLimit rejects Data. Otherwise it
        /// fills the 36-byte buffer in the order Data[5] to Data[0], Ferma, Vel, Nlinea and sends
        /// it under code PxMoveto.
        /// </summary>
        public byte Px_MoveTo(int Vel, byte Ferma, int[] Data, int Nlinea)
        {
            if (!MyMaster.GetLink.MyCpu.CrLimit(Data))
                return 0;
            int i = 0;
            // Each int is split low byte first: the value itself, then shifts of 8, 16 and BASE,
            // with the cast keeping the low eight bits. For example, 1000 (0x3E8) gives E8 03 00
            // 00, and -1 gives FF FF FF FF because right-shifting an int keeps the sign.
            ParamPxMoveTo[i++] = (byte)Data[5];
            ParamPxMoveTo[i++] = (byte)(Data[5] >> 8);
            ParamPxMoveTo[i++] = (byte)(Data[5] >> 16);
            ParamPxMoveTo[i++] = (byte)(Data[5] >> (BASE));
            ParamPxMoveTo[i++] = (byte)Data[4];
            ParamPxMoveTo[i++] = (byte)(Data[4] >> 8);
            ParamPxMoveTo[i++] = (byte)(Data[4] >> 16);
            ParamPxMoveTo[i++] = (byte)(Data[4] >> (BASE));
            ParamPxMoveTo[i++] = (byte)Data[3];
            ParamPxMoveTo[i++] = (byte)(Data[3] >> 8);
            ParamPxMoveTo[i++] = (byte)(Data[3] >> 16);
            ParamPxMoveTo[i++] = (byte)(Data[3] >> (BASE));
            ParamPxMoveTo[i++] = (byte)Data[2];
            ParamPxMoveTo[i++] = (byte)(Data[2] >> 8);
            ParamPxMoveTo[i++] = (byte)(Data[2] >> 16);
            ParamPxMoveTo[i++] = (byte)(Data[2] >> (BASE));
            ParamPxMoveTo[i++] = (byte)Data[1];
            ParamPxMoveTo[i++] = (byte)(Data[1] >> 8);
            ParamPxMoveTo[i++] = (byte)(Data[1] >> 16);
            ParamPxMoveTo[i++] = (byte)(Data[1] >> (BASE));
            ParamPxMoveTo[i++] = (byte)Data[0];
            ParamPxMoveTo[i++] = (byte)(Data[0] >> 8);
            ParamPxMoveTo[i++] = (byte)(Data[0] >> 16);
            ParamPxMoveTo[i++] = (byte)(Data[0] >> (BASE));
            // Ferma takes one byte, and the three zeros pad it to a full four-byte slot at offsets
            // 24 to 27. This puts Vel at 28 and Nlinea at 32.
            ParamPxMoveTo[i++] = Ferma;
            ParamPxMoveTo[i++] = 0;
            ParamPxMoveTo[i++] = 0;
            ParamPxMoveTo[i++] = 0;
            ParamPxMoveTo[i++] = (byte)Vel;
            ParamPxMoveTo[i++] = (byte)(Vel >> 8);
            ParamPxMoveTo[i++] = (byte)(Vel >> 16);
            ParamPxMoveTo[i++] = (byte)(Vel >> (BASE));
            ParamPxMoveTo[i++] = (byte)Nlinea;
            ParamPxMoveTo[i++] = (byte)(Nlinea >> 8);
            ParamPxMoveTo[i++] = (byte)(Nlinea >> 16);
            ParamPxMoveTo[i++] = (byte)(Nlinea >> (BASE));
            
            // _BufferCnc lives on Master, so MoveTo, LineTo and ArcTo here share it with any other
            // code holding the same Master. The call is made with flag 1, and its first reply byte
            // returned through GetValRet, only when the counter equals 1. Any other value,
            // including 0 or below, takes the else path.
            if (MyMaster._BufferCnc == 1)
            {
                byte[] RetVal = MyMaster.GetLink.GetVeryLink.CallIfs(MyMaster.GetLink.MyCpu.GetMyFixed.PxMoveto, 1, NparPxMoveTo, ParamPxMoveTo, TypeParam);
                return MyMaster.GetValRet(RetVal[0]);
            }
            else
            {
                // Here the reply is ignored and the counter drops by one. With _BufferCnc at 3 and
                // nothing else changing it, the first two calls send with flag 0 and return 1, and
                // the third sends with flag 1 and returns GetValRet's result.
                MyMaster.GetLink.GetVeryLink.CallIfs(MyMaster.GetLink.MyCpu.GetMyFixed.PxMoveto, 0, NparPxMoveTo, ParamPxMoveTo, TypeParam);
                MyMaster._BufferCnc--;
                return 1;
            }

        }
        /// <summary>
        /// Sends the six axis values and the current MyCpu.NlineaEsec under code PxAcq with flag 1.
        /// Unlike the motion calls, it does no CrLimit check, ignores _BufferCnc, and returns the
        /// raw first reply byte without GetValRet.
        /// </summary>
        public byte Px_Acq(int[] Data)
        {

            int i = 0;
            ParamPxAcq[i++] = (byte)Data[5];
            ParamPxAcq[i++] = (byte)(Data[5] >> 8);
            ParamPxAcq[i++] = (byte)(Data[5] >> 16);
            ParamPxAcq[i++] = (byte)(Data[5] >> (BASE));
            ParamPxAcq[i++] = (byte)Data[4];
            ParamPxAcq[i++] = (byte)(Data[4] >> 8);
            ParamPxAcq[i++] = (byte)(Data[4] >> 16);
            ParamPxAcq[i++] = (byte)(Data[4] >> (BASE));
            ParamPxAcq[i++] = (byte)Data[3];
            ParamPxAcq[i++] = (byte)(Data[3] >> 8);
            ParamPxAcq[i++] = (byte)(Data[3] >> 16);
            ParamPxAcq[i++] = (byte)(Data[3] >> (BASE));
            ParamPxAcq[i++] = (byte)Data[2];
            ParamPxAcq[i++] = (byte)(Data[2] >> 8);
            ParamPxAcq[i++] = (byte)(Data[2] >> 16);
            ParamPxAcq[i++] = (byte)(Data[2] >> (BASE));
            ParamPxAcq[i++] = (byte)Data[1];
            ParamPxAcq[i++] = (byte)(Data[1] >> 8);
            ParamPxAcq[i++] = (byte)(Data[1] >> 16);
            ParamPxAcq[i++] = (byte)(Data[1] >> (BASE));
            ParamPxAcq[i++] = (byte)Data[0];
            ParamPxAcq[i++] = (byte)(Data[0] >> 8);
            ParamPxAcq[i++] = (byte)(Data[0] >> 16);
            ParamPxAcq[i++] = (byte)(Data[0] >> (BASE));
            // The last slot, at offsets 24 to 27, is MyCpu.NlineaEsec, split the same way. Its
            // value is read once for each of the four bytes.
            ParamPxAcq[i++] = (byte)MyMaster.GetLink.MyCpu.NlineaEsec;
            ParamPxAcq[i++] = (byte)(MyMaster.GetLink.MyCpu.NlineaEsec >> 8);
            ParamPxAcq[i++] = (byte)(MyMaster.GetLink.MyCpu.NlineaEsec >> 16);
            ParamPxAcq[i++] = (byte)(MyMaster.GetLink.MyCpu.NlineaEsec >> (BASE));




            byte[] RetVal = MyMaster.GetLink.GetVeryLink.CallIfs(MyMaster.GetLink.MyCpu.GetMyFixed.PxAcq, 1, NparPxAcq, ParamPxAcq, TypeParam);
            byte ValRet = RetVal[0];


            return ValRet;

        }
        /// <summary>
        /// Uses the same CrLimit gate and counter handling as Px_MoveTo but has no Ferma slot. It
        /// writes the axes, then Vel at offset 24 and Nlinea at 28, sending 32 bytes under code
        /// PxLineto.
        /// </summary>
        public byte Px_LineTo(int Vel, int[] Data, int Nlinea)
        {
            if (!MyMaster.GetLink.MyCpu.CrLimit(Data))
                return 0;
            int i = 0;
            ParamPxLineto[i++] = (byte)Data[5];
            ParamPxLineto[i++] = (byte)(Data[5] >> 8);
            ParamPxLineto[i++] = (byte)(Data[5] >> 16);
            ParamPxLineto[i++] = (byte)(Data[5] >> (BASE));
            ParamPxLineto[i++] = (byte)Data[4];
            ParamPxLineto[i++] = (byte)(Data[4] >> 8);
            ParamPxLineto[i++] = (byte)(Data[4] >> 16);
            ParamPxLineto[i++] = (byte)(Data[4] >> (BASE));
            ParamPxLineto[i++] = (byte)Data[3];
            ParamPxLineto[i++] = (byte)(Data[3] >> 8);
            ParamPxLineto[i++] = (byte)(Data[3] >> 16);
            ParamPxLineto[i++] = (byte)(Data[3] >> (BASE));
            ParamPxLineto[i++] = (byte)Data[2];
            ParamPxLineto[i++] = (byte)(Data[2] >> 8);
            ParamPxLineto[i++] = (byte)(Data[2] >> 16);
            ParamPxLineto[i++] = (byte)(Data[2] >> (BASE));
            ParamPxLineto[i++] = (byte)Data[1];
            ParamPxLineto[i++] = (byte)(Data[1] >> 8);
            ParamPxLineto[i++] = (byte)(Data[1] >> 16);
            ParamPxLineto[i++] = (byte)(Data[1] >> (BASE));
            ParamPxLineto[i++] = (byte)Data[0];
            ParamPxLineto[i++] = (byte)(Data[0] >> 8);
            ParamPxLineto[i++] = (byte)(Data[0] >> 16);
            ParamPxLineto[i++] = (byte)(Data[0] >> (BASE));
            ParamPxLineto[i++] = (byte)Vel;
            ParamPxLineto[i++] = (byte)(Vel >> 8);
            ParamPxLineto[i++] = (byte)(Vel >> 16);
            ParamPxLineto[i++] = (byte)(Vel >> (BASE));
            ParamPxLineto[i++] = (byte)Nlinea;
            ParamPxLineto[i++] = (byte)(Nlinea >> 8);
            ParamPxLineto[i++] = (byte)(Nlinea >> 16);
            ParamPxLineto[i++] = (byte)(Nlinea >> (BASE));
            
            // Flag 1 and the mapped reply are used only at exactly 1. Otherwise the call uses flag
            // 0, the counter is decremented, and the method returns 1.
            if (MyMaster._BufferCnc == 1)
            {
                byte[] RetVal = MyMaster.GetLink.GetVeryLink.CallIfs(MyMaster.GetLink.MyCpu.GetMyFixed.PxLineto, 1, NparPxLineto, ParamPxLineto, TypeParam);
                return MyMaster.GetValRet(RetVal[0]);
            }
            else
            {
                MyMaster.GetLink.GetVeryLink.CallIfs(MyMaster.GetLink.MyCpu.GetMyFixed.PxLineto, 0, NparPxLineto, ParamPxLineto, TypeParam);
                MyMaster._BufferCnc--;
                return  1;
            }
        }
        /// <summary>
        /// The two centre values come first, CentroY before CentroX. They are followed by Data[5]
        /// to Data[0], Senso padded to four bytes, Vel and Nlinea, 44 bytes in all under code
        /// PxArcto. CrLimit is given only Data, not the centre values.
        /// </summary>
        public byte Px_ArcTo(int Vel, byte Senso, int[] Data, int CentroX, int CentroY, int Nlinea)
        {
            if (!MyMaster.GetLink.MyCpu.CrLimit(Data))
                return 0;
            int i = 0;
            ParamPxArcTo[i++] = (byte)(CentroY);
            ParamPxArcTo[i++] = (byte)(CentroY >> 8);
            ParamPxArcTo[i++] = (byte)(CentroY >> 16);
            ParamPxArcTo[i++] = (byte)(CentroY >> (BASE));
            ParamPxArcTo[i++] = (byte)(CentroX);
            ParamPxArcTo[i++] = (byte)(CentroX >> 8);
            ParamPxArcTo[i++] = (byte)(CentroX >> 16);
            ParamPxArcTo[i++] = (byte)(CentroX >> (BASE));
            ParamPxArcTo[i++] = (byte)Data[5];
            ParamPxArcTo[i++] = (byte)(Data[5] >> 8);
            ParamPxArcTo[i++] = (byte)(Data[5] >> 16);
            ParamPxArcTo[i++] = (byte)(Data[5] >> (BASE));
            ParamPxArcTo[i++] = (byte)Data[4];
            ParamPxArcTo[i++] = (byte)(Data[4] >> 8);
            ParamPxArcTo[i++] = (byte)(Data[4] >> 16);
            ParamPxArcTo[i++] = (byte)(Data[4] >> (BASE));
            ParamPxArcTo[i++] = (byte)Data[3];
            ParamPxArcTo[i++] = (byte)(Data[3] >> 8);
            ParamPxArcTo[i++] = (byte)(Data[3] >> 16);
            ParamPxArcTo[i++] = (byte)(Data[3] >> (BASE));
            ParamPxArcTo[i++] = (byte)Data[2];
            ParamPxArcTo[i++] = (byte)(Data[2] >> 8);
            ParamPxArcTo[i++] = (byte)(Data[2] >> 16);
            ParamPxArcTo[i++] = (byte)(Data[2] >> (BASE));
            ParamPxArcTo[i++] = (byte)Data[1];
            ParamPxArcTo[i++] = (byte)(Data[1] >> 8);
            ParamPxArcTo[i++] = (byte)(Data[1] >> 16);
            ParamPxArcTo[i++] = (byte)(Data[1] >> (BASE));
            ParamPxArcTo[i++] = (byte)Data[0];
            ParamPxArcTo[i++] = (byte)(Data[0] >> 8);
            ParamPxArcTo[i++] = (byte)(Data[0] >> 16);
            ParamPxArcTo[i++] = (byte)(Data[0] >> (BASE));
            // Senso sits at offset 32 with three zero pad bytes after the centres (0 to 7) and
            // axes (8 to 31). This puts Vel at 36 and Nlinea at 40.
            ParamPxArcTo[i++] = Senso;
            ParamPxArcTo[i++] = 0;
            ParamPxArcTo[i++] = 0;
            ParamPxArcTo[i++] = 0;
            ParamPxArcTo[i++] = (byte)Vel;
            ParamPxArcTo[i++] = (byte)(Vel >> 8);
            ParamPxArcTo[i++] = (byte)(Vel >> 16);
            ParamPxArcTo[i++] = (byte)(Vel >> (BASE));
            ParamPxArcTo[i++] = (byte)Nlinea;
            ParamPxArcTo[i++] = (byte)(Nlinea >> 8);
            ParamPxArcTo[i++] = (byte)(Nlinea >> 16);
            ParamPxArcTo[i++] = (byte)(Nlinea >> (BASE));


            // Follows the same counter rule as the other motion calls: flag 1 and GetValRet's
            // result at exactly 1, otherwise flag 0, a decrement and a return of 1.
            if (MyMaster._BufferCnc == 1)
            {
                byte[] RetVal = MyMaster.GetLink.GetVeryLink.CallIfs(MyMaster.GetLink.MyCpu.GetMyFixed.PxArcto, 1, NparPxArcTo, ParamPxArcTo, TypeParam);
                return MyMaster.GetValRet(RetVal[0]);
            }
            else
            {
                MyMaster.GetLink.GetVeryLink.CallIfs(MyMaster.GetLink.MyCpu.GetMyFixed.PxArcto, 0, NparPxArcTo, ParamPxArcTo, TypeParam);
                MyMaster._BufferCnc--;
                return  1;
            }
        }
        /// <summary>
        /// Builds a fresh local 24-byte buffer on each call, so unlike the other commands it works
        /// before SetInitBuffer. It sends under code PxPreset with flag 1, makes no CrLimit check,
        /// does not use _BufferCnc, and returns the raw first reply byte.
        /// </summary>
        public byte Px_Preset(int[] Data)
        {

            int i = 0;
            byte[] ParamPxPreset = new byte[BASE];
            ParamPxPreset[i++] = (byte)Data[5];
            ParamPxPreset[i++] = (byte)(Data[5] >> 8);
            ParamPxPreset[i++] = (byte)(Data[5] >> 16);
            ParamPxPreset[i++] = (byte)(Data[5] >> (BASE));
            ParamPxPreset[i++] = (byte)Data[4];
            ParamPxPreset[i++] = (byte)(Data[4] >> 8);
            ParamPxPreset[i++] = (byte)(Data[4] >> 16);
            ParamPxPreset[i++] = (byte)(Data[4] >> (BASE));
            ParamPxPreset[i++] = (byte)Data[3];
            ParamPxPreset[i++] = (byte)(Data[3] >> 8);
            ParamPxPreset[i++] = (byte)(Data[3] >> 16);
            ParamPxPreset[i++] = (byte)(Data[3] >> (BASE));
            ParamPxPreset[i++] = (byte)Data[2];
            ParamPxPreset[i++] = (byte)(Data[2] >> 8);
            ParamPxPreset[i++] = (byte)(Data[2] >> 16);
            ParamPxPreset[i++] = (byte)(Data[2] >> (BASE));
            ParamPxPreset[i++] = (byte)Data[1];
            ParamPxPreset[i++] = (byte)(Data[1] >> 8);
            ParamPxPreset[i++] = (byte)(Data[1] >> 16);
            ParamPxPreset[i++] = (byte)(Data[1] >> (BASE));
            ParamPxPreset[i++] = (byte)Data[0];
            ParamPxPreset[i++] = (byte)(Data[0] >> 8);
            ParamPxPreset[i++] = (byte)(Data[0] >> 16);
            ParamPxPreset[i++] = (byte)(Data[0] >> (BASE));
            // The parameter count 6 is written out as a literal rather than kept in a field, so
            // SetInitBuffer does not change it.
            byte[] RetVal = MyMaster.GetLink.GetVeryLink.CallIfs(MyMaster.GetLink.MyCpu.GetMyFixed.PxPreset, 1, 6, ParamPxPreset, TypeParam);
            byte ValRet = RetVal[0];

            return ValRet;

        }

    }
}

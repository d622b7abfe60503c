/*
 * Packs motion commands built on nine axis values into little-endian byte buffers and sends each
 * one through MyMaster.GetLink.GetVeryLink.CallIfs, with the command code taken from
 * MyCpu.GetMyFixed. SetInitBuffer must run before Px_MoveTo, Px_LineTo, Px_ArcTo or Px_Acq,
 * because it allocates the reused field buffers and raises the parameter counts to match them.
 * Px_Preset builds its own buffer and needs only the constructor. Each motion call first passes
 * Data through CrLimit and returns 0 if CrLimit rejects it. MyMaster._BufferCnc then decides
 * whether the call waits on a reply byte or is sent with flag 0 and counted down.
 */
using System.Windows.Forms;
using System.IO.Ports;

namespace GalmeNex
{
    class Interpola9Assi : Iinterpola
    {
        private Master MyMaster;
        /// <summary>
        /// The nine 4-byte axis values take 9 × 4 = 36 bytes, the common prefix of every buffer;
        /// each command's trailing 4-byte parameters are sized on top of this.
        /// </summary>
        private const int BASE = 36;
        private byte[] ParamPxMoveTo;
        private byte[] ParamPxLineto;
        private byte[] ParamPxAcq;
        private byte[] ParamPxArcTo;
        /// <summary>
        /// These per-parameter type codes go with every CallIfs call and are all set to 4 in the
        /// constructor. The 15 entries cover the largest parameter count, 14 for ArcTo.
        /// </summary>
        private byte[] TypeParam = new byte[15];
        /// <summary>
        /// These parameter counts go to CallIfs and sit one below the packed layouts until
        /// SetInitBuffer increments each one. For example MoveTo becomes 11 + 1 = 12, which is nine
        /// axes plus Ferma, Vel and Nlinea.
        /// </summary>
        private byte NparPxMoveTo = 11;
        private byte NparPxLineto = 10;
        private byte NparPxAcq = 9;
        private byte NparPxArcTo = 13;

        public Interpola9Assi(Master Ms)
        {
            // TypeParam is filled here rather than in SetInitBuffer, so Px_Preset can use it right
            // after construction.
            MyMaster = Ms;
            for (int i = 0; i < TypeParam.Length; i++)
                TypeParam[i] = (byte)4;
        }
        public void SetInitBuffer()
        {
            // Sizes follow the trailing 4-byte slots. MoveTo is 36 + 12 for Ferma, Vel and Nlinea;
            // LineTo adds 8 for Vel and Nlinea; Acq adds 4 for the line number; ArcTo adds 20 for
            // two centre values, Senso, Vel and Nlinea.
            ParamPxMoveTo = new byte[BASE + 12];
            ParamPxLineto = new byte[BASE + 8];
            ParamPxAcq = new byte[BASE + 4];
            ParamPxArcTo = new byte[BASE + 20];
            // Each call adds one to every count, so after a single call the counts equal the slot
            // numbers, for example ArcTo 13 → 14 = 56 / 4.
            NparPxMoveTo++;
            NparPxLineto++;
            NparPxAcq++;
            NparPxArcTo++;
        }
        /// <summary>
        /// Returns 0 without sending anything when CrLimit rejects Data; otherwise the result
        /// depends on _BufferCnc as below. Data needs at least nine entries.
        /// </summary>
        public byte Px_MoveTo(int Vel, byte Ferma, int[] Data, int Nlinea)
        {
            if (!MyMaster.GetLink.MyCpu.CrLimit(Data))
                return 0;
            // Axis values go in reverse index order, Data[8] first, each low byte first, so
            // 0x00010203 becomes 03 02 01 00.
            int j = 0;
            ParamPxMoveTo[j++] = (byte)Data[8];
            ParamPxMoveTo[j++] = (byte)(Data[8] >> 8);
            ParamPxMoveTo[j++] = (byte)(Data[8] >> 16);
            ParamPxMoveTo[j++] = (byte)(Data[8] >> 24);
            ParamPxMoveTo[j++] = (byte)Data[7];
            ParamPxMoveTo[j++] = (byte)(Data[7] >> 8);
            ParamPxMoveTo[j++] = (byte)(Data[7] >> 16);
            ParamPxMoveTo[j++] = (byte)(Data[7] >> 24);
            ParamPxMoveTo[j++] = (byte)Data[6];
            ParamPxMoveTo[j++] = (byte)(Data[6] >> 8);
            ParamPxMoveTo[j++] = (byte)(Data[6] >> 16);
            ParamPxMoveTo[j++] = (byte)(Data[6] >> 24);
            ParamPxMoveTo[j++] = (byte)Data[5];
            ParamPxMoveTo[j++] = (byte)(Data[5] >> 8);
            ParamPxMoveTo[j++] = (byte)(Data[5] >> 16);
            ParamPxMoveTo[j++] = (byte)(Data[5] >> 24);
            ParamPxMoveTo[j++] = (byte)Data[4];
            ParamPxMoveTo[j++] = (byte)(Data[4] >> 8);
            ParamPxMoveTo[j++] = (byte)(Data[4] >> 16);
            ParamPxMoveTo[j++] = (byte)(Data[4] >> 24);
            ParamPxMoveTo[j++] = (byte)Data[3];
            ParamPxMoveTo[j++] = (byte)(Data[3] >> 8);
            ParamPxMoveTo[j++] = (byte)(Data[3] >> 16);
            ParamPxMoveTo[j++] = (byte)(Data[3] >> 24);
            ParamPxMoveTo[j++] = (byte)Data[2];
            ParamPxMoveTo[j++] = (byte)(Data[2] >> 8);
            ParamPxMoveTo[j++] = (byte)(Data[2] >> 16);
            ParamPxMoveTo[j++] = (byte)(Data[2] >> 24);
            ParamPxMoveTo[j++] = (byte)Data[1];
            ParamPxMoveTo[j++] = (byte)(Data[1] >> 8);
            ParamPxMoveTo[j++] = (byte)(Data[1] >> 16);
            ParamPxMoveTo[j++] = (byte)(Data[1] >> 24);
            ParamPxMoveTo[j++] = (byte)Data[0];
            ParamPxMoveTo[j++] = (byte)(Data[0] >> 8);
            ParamPxMoveTo[j++] = (byte)(Data[0] >> 16);
            ParamPxMoveTo[j++] = (byte)(Data[0] >> 24);
            // Ferma fills one byte of a 4-byte slot. The three zero bytes keep the buffer a run of
            // twelve 4-byte parameters, with Vel at offset 40 and Nlinea at 44.
            ParamPxMoveTo[j++] = Ferma;
            ParamPxMoveTo[j++] = 0;
            ParamPxMoveTo[j++] = 0;
            ParamPxMoveTo[j++] = 0;
            ParamPxMoveTo[j++] = (byte)Vel;
            ParamPxMoveTo[j++] = (byte)(Vel >> 8);
            ParamPxMoveTo[j++] = (byte)(Vel >> 16);
            ParamPxMoveTo[j++] = (byte)(Vel >> 24);
            ParamPxMoveTo[j++] = (byte)Nlinea;
            ParamPxMoveTo[j++] = (byte)(Nlinea >> 8);
            ParamPxMoveTo[j++] = (byte)(Nlinea >> 16);
            ParamPxMoveTo[j++] = (byte)(Nlinea >> 24);
            // When _BufferCnc equals 1, the command is sent with flag 1 and its first reply byte
            // goes through GetValRet. Any other value sends with flag 0, ignores the reply,
            // decrements the counter and reports 1. Starting from 3, two calls go out with flag 0
            // (3 → 2 → 1) and the third waits for its reply. The counter is left unchanged on the
            // flag-1 path.
            if (MyMaster._BufferCnc == 1)
            {
                byte[] ret = MyMaster.GetLink.GetVeryLink.CallIfs(MyMaster.GetLink.MyCpu.GetMyFixed.PxMoveto, 1, NparPxMoveTo, ParamPxMoveTo, TypeParam);
                return MyMaster.GetValRet(ret[0]);
            }
            else
            {
                MyMaster.GetLink.GetVeryLink.CallIfs(MyMaster.GetLink.MyCpu.GetMyFixed.PxMoveto, 0, NparPxMoveTo, ParamPxMoveTo, TypeParam);
                MyMaster._BufferCnc--;
                // On this path 1 is returned without any reply from the device being read.
                return 1;
            }

        }
        /// <summary>
        /// This differs from the motion calls in four ways: there is no CrLimit check, the line
        /// number comes from MyCpu.NlineaEsec rather than a parameter, the call always uses flag 1,
        /// and the raw reply byte is returned without GetValRet.
        /// </summary>
        public byte Px_Acq(int[] Data)
        {
            byte ret;
            int j = 0;
            ParamPxAcq[j++] = (byte)Data[8];
            ParamPxAcq[j++] = (byte)(Data[8] >> 8);
            ParamPxAcq[j++] = (byte)(Data[8] >> 16);
            ParamPxAcq[j++] = (byte)(Data[8] >> 24);
            ParamPxAcq[j++] = (byte)Data[7];
            ParamPxAcq[j++] = (byte)(Data[7] >> 8);
            ParamPxAcq[j++] = (byte)(Data[7] >> 16);
            ParamPxAcq[j++] = (byte)(Data[7] >> 24);
            ParamPxAcq[j++] = (byte)Data[6];
            ParamPxAcq[j++] = (byte)(Data[6] >> 8);
            ParamPxAcq[j++] = (byte)(Data[6] >> 16);
            ParamPxAcq[j++] = (byte)(Data[6] >> 24);
            ParamPxAcq[j++] = (byte)Data[5];
            ParamPxAcq[j++] = (byte)(Data[5] >> 8);
            ParamPxAcq[j++] = (byte)(Data[5] >> 16);
            ParamPxAcq[j++] = (byte)(Data[5] >> 24);
            ParamPxAcq[j++] = (byte)Data[4];
            ParamPxAcq[j++] = (byte)(Data[4] >> 8);
            ParamPxAcq[j++] = (byte)(Data[4] >> 16);
            ParamPxAcq[j++] = (byte)(Data[4] >> 24);
            ParamPxAcq[j++] = (byte)Data[3];
            ParamPxAcq[j++] = (byte)(Data[3] >> 8);
            ParamPxAcq[j++] = (byte)(Data[3] >> 16);
            ParamPxAcq[j++] = (byte)(Data[3] >> 24);
            ParamPxAcq[j++] = (byte)Data[2];
            ParamPxAcq[j++] = (byte)(Data[2] >> 8);
            ParamPxAcq[j++] = (byte)(Data[2] >> 16);
            ParamPxAcq[j++] = (byte)(Data[2] >> 24);
            ParamPxAcq[j++] = (byte)Data[1];
            ParamPxAcq[j++] = (byte)(Data[1] >> 8);
            ParamPxAcq[j++] = (byte)(Data[1] >> 16);
            ParamPxAcq[j++] = (byte)(Data[1] >> 24);
            ParamPxAcq[j++] = (byte)Data[0];
            ParamPxAcq[j++] = (byte)(Data[0] >> 8);
            ParamPxAcq[j++] = (byte)(Data[0] >> 16);
            ParamPxAcq[j++] = (byte)(Data[0] >> 24);
            ParamPxAcq[j++] = (byte)MyMaster.GetLink.MyCpu.NlineaEsec;
            ParamPxAcq[j++] = (byte)(MyMaster.GetLink.MyCpu.NlineaEsec >> 8);
            ParamPxAcq[j++] = (byte)(MyMaster.GetLink.MyCpu.NlineaEsec >> 16);
            ParamPxAcq[j++] = (byte)(MyMaster.GetLink.MyCpu.NlineaEsec >> 24);
            // Flag 1 here is the same value the motion calls use on their reply-reading path.
            byte[] retC = MyMaster.GetLink.GetVeryLink.CallIfs(MyMaster.GetLink.MyCpu.GetMyFixed.PxAcq,
                1, NparPxAcq, ParamPxAcq, TypeParam);
            ret = retC[0];
            return ret;
        }
        /// <summary>
        /// Follows the same flow as Px_MoveTo but with no stop byte. The 36 axis bytes are followed
        /// by Vel at offset 36 and Nlinea at 40, giving 44 bytes and 11 parameters in all.
        /// </summary>
        public byte Px_LineTo(int Vel, int[] Data, int Nlinea)
        {
            if (!MyMaster.GetLink.MyCpu.CrLimit(Data))
                return 0;
            int j = 0;
            ParamPxLineto[j++] = (byte)Data[8];
            ParamPxLineto[j++] = (byte)(Data[8] >> 8);
            ParamPxLineto[j++] = (byte)(Data[8] >> 16);
            ParamPxLineto[j++] = (byte)(Data[8] >> 24);
            ParamPxLineto[j++] = (byte)Data[7];
            ParamPxLineto[j++] = (byte)(Data[7] >> 8);
            ParamPxLineto[j++] = (byte)(Data[7] >> 16);
            ParamPxLineto[j++] = (byte)(Data[7] >> 24);
            ParamPxLineto[j++] = (byte)Data[6];
            ParamPxLineto[j++] = (byte)(Data[6] >> 8);
            ParamPxLineto[j++] = (byte)(Data[6] >> 16);
            ParamPxLineto[j++] = (byte)(Data[6] >> 24);
            ParamPxLineto[j++] = (byte)Data[5];
            ParamPxLineto[j++] = (byte)(Data[5] >> 8);
            ParamPxLineto[j++] = (byte)(Data[5] >> 16);
            ParamPxLineto[j++] = (byte)(Data[5] >> 24);
            ParamPxLineto[j++] = (byte)Data[4];
            ParamPxLineto[j++] = (byte)(Data[4] >> 8);
            ParamPxLineto[j++] = (byte)(Data[4] >> 16);
            ParamPxLineto[j++] = (byte)(Data[4] >> 24);
            ParamPxLineto[j++] = (byte)Data[3];
            ParamPxLineto[j++] = (byte)(Data[3] >> 8);
            ParamPxLineto[j++] = (byte)(Data[3] >> 16);
            ParamPxLineto[j++] = (byte)(Data[3] >> 24);
            ParamPxLineto[j++] = (byte)Data[2];
            ParamPxLineto[j++] = (byte)(Data[2] >> 8);
            ParamPxLineto[j++] = (byte)(Data[2] >> 16);
            ParamPxLineto[j++] = (byte)(Data[2] >> 24);
            ParamPxLineto[j++] = (byte)Data[1];
            ParamPxLineto[j++] = (byte)(Data[1] >> 8);
            ParamPxLineto[j++] = (byte)(Data[1] >> 16);
            ParamPxLineto[j++] = (byte)(Data[1] >> 24);
            ParamPxLineto[j++] = (byte)Data[0];
            ParamPxLineto[j++] = (byte)(Data[0] >> 8);
            ParamPxLineto[j++] = (byte)(Data[0] >> 16);
            ParamPxLineto[j++] = (byte)(Data[0] >> 24);
            ParamPxLineto[j++] = (byte)Vel;
            ParamPxLineto[j++] = (byte)(Vel >> 8);
            ParamPxLineto[j++] = (byte)(Vel >> 16);
            ParamPxLineto[j++] = (byte)(Vel >> 24);
            ParamPxLineto[j++] = (byte)Nlinea;
            ParamPxLineto[j++] = (byte)(Nlinea >> 8);
            ParamPxLineto[j++] = (byte)(Nlinea >> 16);
            ParamPxLineto[j++] = (byte)(Nlinea >> 24);
            // Uses the same _BufferCnc countdown as Px_MoveTo.
            if (MyMaster._BufferCnc == 1)
            {
                byte[] ret = MyMaster.GetLink.GetVeryLink.CallIfs(MyMaster.GetLink.MyCpu.GetMyFixed.PxLineto,
                    1, NparPxLineto, ParamPxLineto, TypeParam);
                return MyMaster.GetValRet(ret[0]);
            }
            else
            {
                MyMaster.GetLink.GetVeryLink.CallIfs(MyMaster.GetLink.MyCpu.GetMyFixed.PxLineto, 0, NparPxLineto, ParamPxLineto
                    , TypeParam);
                MyMaster._BufferCnc--;
                return 1;
            }


        }
        /// <summary>
        /// Only Data is passed to CrLimit; CentroX and CentroY are sent without that check. The
        /// 56-byte layout is CentroY at 0, CentroX at 4, axes at 8–43, Senso padded to four bytes
        /// at 44, Vel at 48 and Nlinea at 52.
        /// </summary>
        public byte Px_ArcTo(int Vel, byte Senso, int[] Data, int CentroX, int CentroY, int Nlinea)
        {
            if (!MyMaster.GetLink.MyCpu.CrLimit(Data))
                return 0;
            int j = 0;
            // CentroY is packed before CentroX, the reverse of the argument order.
            ParamPxArcTo[j++] = (byte)CentroY;
            ParamPxArcTo[j++] = (byte)(CentroY >> 8);
            ParamPxArcTo[j++] = (byte)(CentroY >> 16);
            ParamPxArcTo[j++] = (byte)(CentroY >> 24);
            ParamPxArcTo[j++] = (byte)CentroX;
            ParamPxArcTo[j++] = (byte)(CentroX >> 8);
            ParamPxArcTo[j++] = (byte)(CentroX >> 16);
            ParamPxArcTo[j++] = (byte)(CentroX >> 24);
            ParamPxArcTo[j++] = (byte)Data[8];
            ParamPxArcTo[j++] = (byte)(Data[8] >> 8);
            ParamPxArcTo[j++] = (byte)(Data[8] >> 16);
            ParamPxArcTo[j++] = (byte)(Data[8] >> 24);
            ParamPxArcTo[j++] = (byte)Data[7];
            ParamPxArcTo[j++] = (byte)(Data[7] >> 8);
            ParamPxArcTo[j++] = (byte)(Data[7] >> 16);
            ParamPxArcTo[j++] = (byte)(Data[7] >> 24);
            ParamPxArcTo[j++] = (byte)Data[6];
            ParamPxArcTo[j++] = (byte)(Data[6] >> 8);
            ParamPxArcTo[j++] = (byte)(Data[6] >> 16);
            ParamPxArcTo[j++] = (byte)(Data[6] >> 24);
            ParamPxArcTo[j++] = (byte)Data[5];
            ParamPxArcTo[j++] = (byte)(Data[5] >> 8);
            ParamPxArcTo[j++] = (byte)(Data[5] >> 16);
            ParamPxArcTo[j++] = (byte)(Data[5] >> 24);
            ParamPxArcTo[j++] = (byte)Data[4];
            ParamPxArcTo[j++] = (byte)(Data[4] >> 8);
            ParamPxArcTo[j++] = (byte)(Data[4] >> 16);
            ParamPxArcTo[j++] = (byte)(Data[4] >> 24);
            ParamPxArcTo[j++] = (byte)Data[3];
            ParamPxArcTo[j++] = (byte)(Data[3] >> 8);
            ParamPxArcTo[j++] = (byte)(Data[3] >> 16);
            ParamPxArcTo[j++] = (byte)(Data[3] >> 24);
            ParamPxArcTo[j++] = (byte)Data[2];
            ParamPxArcTo[j++] = (byte)(Data[2] >> 8);
            ParamPxArcTo[j++] = (byte)(Data[2] >> 16);
            ParamPxArcTo[j++] = (byte)(Data[2] >> 24);
            ParamPxArcTo[j++] = (byte)Data[1];
            ParamPxArcTo[j++] = (byte)(Data[1] >> 8);
            ParamPxArcTo[j++] = (byte)(Data[1] >> 16);
            ParamPxArcTo[j++] = (byte)(Data[1] >> 24);
            ParamPxArcTo[j++] = (byte)Data[0];
            ParamPxArcTo[j++] = (byte)(Data[0] >> 8);
            ParamPxArcTo[j++] = (byte)(Data[0] >> 16);
            ParamPxArcTo[j++] = (byte)(Data[0] >> 24);
            // Senso gets the same zero padding as Ferma in Px_MoveTo, so Vel and Nlinea stay in
            // whole 4-byte slots.
            ParamPxArcTo[j++] = Senso;
            ParamPxArcTo[j++] = (byte)0;
            ParamPxArcTo[j++] = (byte)0;
            ParamPxArcTo[j++] = (byte)0;
            ParamPxArcTo[j++] = (byte)Vel;
            ParamPxArcTo[j++] = (byte)(Vel >> 8);
            ParamPxArcTo[j++] = (byte)(Vel >> 16);
            ParamPxArcTo[j++] = (byte)(Vel >> 24);
            ParamPxArcTo[j++] = (byte)Nlinea;
            ParamPxArcTo[j++] = (byte)(Nlinea >> 8);
            ParamPxArcTo[j++] = (byte)(Nlinea >> 16);
            ParamPxArcTo[j++] = (byte)(Nlinea >> 24);
            // Uses the same _BufferCnc countdown as Px_MoveTo.
            if (MyMaster._BufferCnc == 1)
            {
                byte[] ret = MyMaster.GetLink.GetVeryLink.CallIfs(MyMaster.GetLink.MyCpu.GetMyFixed.PxArcto, 
                    1, NparPxArcTo, ParamPxArcTo, TypeParam);
                return MyMaster.GetValRet(ret[0]);
            }
            else
            {
                MyMaster.GetLink.GetVeryLink.CallIfs(MyMaster.GetLink.MyCpu.GetMyFixed.PxArcto, 0, NparPxArcTo, ParamPxArcTo,
                    TypeParam);
                MyMaster._BufferCnc--;
                return 1;
            }


        }
        /// <summary>
        /// Works without SetInitBuffer, because it allocates a fresh 36-byte buffer on each call.
        /// It passes the literal count 9, one per axis value, with flag 1, and returns the raw
        /// reply byte as Px_Acq does.
        /// </summary>
        public byte Px_Preset(int[] Data)
        {
            byte ret;
            byte[] retC;
            int j = 0;
            byte[] ParPre = new byte[BASE];
            ParPre[j++] = (byte)Data[8];
            ParPre[j++] = (byte)(Data[8] >> 8);
            ParPre[j++] = (byte)(Data[8] >> 16);
            ParPre[j++] = (byte)(Data[8] >> 24);
            ParPre[j++] = (byte)Data[7];
            ParPre[j++] = (byte)(Data[7] >> 8);
            ParPre[j++] = (byte)(Data[7] >> 16);
            ParPre[j++] = (byte)(Data[7] >> 24);
            ParPre[j++] = (byte)Data[6];
            ParPre[j++] = (byte)(Data[6] >> 8);
            ParPre[j++] = (byte)(Data[6] >> 16);
            ParPre[j++] = (byte)(Data[6] >> 24);
            ParPre[j++] = (byte)Data[5];
            ParPre[j++] = (byte)(Data[5] >> 8);
            ParPre[j++] = (byte)(Data[5] >> 16);
            ParPre[j++] = (byte)(Data[5] >> 24);
            ParPre[j++] = (byte)Data[4];
            ParPre[j++] = (byte)(Data[4] >> 8);
            ParPre[j++] = (byte)(Data[4] >> 16);
            ParPre[j++] = (byte)(Data[4] >> 24);
            ParPre[j++] = (byte)Data[3];
            ParPre[j++] = (byte)(Data[3] >> 8);
            ParPre[j++] = (byte)(Data[3] >> 16);
            ParPre[j++] = (byte)(Data[3] >> 24);
            ParPre[j++] = (byte)Data[2];
            ParPre[j++] = (byte)(Data[2] >> 8);
            ParPre[j++] = (byte)(Data[2] >> 16);
            ParPre[j++] = (byte)(Data[2] >> 24);
            ParPre[j++] = (byte)Data[1];
            ParPre[j++] = (byte)(Data[1] >> 8);
            ParPre[j++] = (byte)(Data[1] >> 16);
            ParPre[j++] = (byte)(Data[1] >> 24);
            ParPre[j++] = (byte)Data[0];
            ParPre[j++] = (byte)(Data[0] >> 8);
            ParPre[j++] = (byte)(Data[0] >> 16);
            ParPre[j++] = (byte)(Data[0] >> 24);
            retC = MyMaster.GetLink.GetVeryLink.CallIfs(MyMaster.GetLink.MyCpu.GetMyFixed.PxPreset,
                1, 9, ParPre, TypeParam);
            ret = retC[0];
            return ret;

        }


    }
}

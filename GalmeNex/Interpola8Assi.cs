/*
 * Packs eight-axis positions and motion parameters into little-endian byte buffers and passes each
 * buffer to CallIfs on the Master's link, along with a command code taken from the CPU's fixed
 * table. SetInitBuffer must run once before Px_MoveTo, Px_LineTo, Px_Acq or Px_ArcTo. It allocates
 * their buffers and raises each parameter count by one, so each count equals the buffer length
 * divided by four. MoveTo, LineTo and ArcTo first check Data with CrLimit, and they share the
 * Master's _BufferCnc counter, which decides whether a call reads its reply or discards it. Px_Acq
 * and Px_Preset always read the reply and return its first byte unchanged.
 */
using MelleTia;

namespace GalmeNex 
{
    internal class Interpola8Assi:Iinterpola
    {
        Master MyMaster;

        /// <summary>
        /// Size of the Preset buffer: eight 4-byte axis values.
        /// </summary>
        const int BASE=32;
        /// <summary>
        /// These four buffers are null until SetInitBuffer runs. They are reused on every call and
        /// overwritten from index 0, so only the most recent command's bytes remain.
        /// </summary>
        byte[] ParamPxMoveTo;
        byte[] ParamPxLineto;
        byte[] ParamPxAcq;
        byte[] ParamPxArcTo;
        /// <summary>
        /// Type codes passed with every call; the constructor sets each entry to 4. Its 15 entries
        /// exceed the largest parameter count used here, which is 13.
        /// </summary>
        byte[] TypeParam=new byte[15];

        /// <summary>
        /// Each count starts one below the number of 4-byte fields its method writes. SetInitBuffer
        /// raises them to 11, 10, 9 and 13.
        /// </summary>
        byte NparPxMoveTo=10;
        byte NparPxLineto=9;
        byte NparPxAcq=8;
        byte NparPxArcTo=12;

        public Interpola8Assi(Master Ms)
        {
            MyMaster=Ms;
            // Fills every type entry with 4, the width of each field the methods write.
            for(int i=0;i<TypeParam.Length;i++) TypeParam[i]=4;
        }
        //------------------------------------------
        public void SetInitBuffer()
        {
            // Each length is four times the final parameter count: 44 = 11×4, 40 = 10×4, 36 = 9×4,
            // 52 = 13×4.
            ParamPxMoveTo=new byte[44];
            ParamPxLineto=new byte[40];
            ParamPxAcq=new byte[36];
            ParamPxArcTo=new byte[52];
            // The increments run on every call, so after a second SetInitBuffer the counts no
            // longer equal buffer length divided by four.
            NparPxMoveTo++;
            NparPxLineto++;
            NparPxAcq++;
            NparPxArcTo++;
        }
        //----------------------------------------------
        public byte Px_MoveTo(int Vel, byte Ferma, int[] Data, int Nlinea)
        {
            // If CrLimit rejects Data, the method returns 0 before touching the buffer or sending
            // anything.
            if(!MyMaster.GetLink.MyCpu.CrLimit(Data)) return 0;

            // Data must hold at least eight elements. They are written from Data[7] down to
            // Data[0], each low byte first. For example, 1000 (0x3E8) becomes E8 03 00 00, and -2
            // becomes FE FF FF FF, because the shifts keep the sign bits.
            int k=0;
            ParamPxMoveTo[k++]=(byte)Data[7];
            ParamPxMoveTo[k++]=(byte)(Data[7]>>8);
            ParamPxMoveTo[k++]=(byte)(Data[7]>>16);
            ParamPxMoveTo[k++]=(byte)(Data[7]>>24);

            ParamPxMoveTo[k++]=(byte)Data[6];
            ParamPxMoveTo[k++]=(byte)(Data[6]>>8);
            ParamPxMoveTo[k++]=(byte)(Data[6]>>16);
            ParamPxMoveTo[k++]=(byte)(Data[6]>>24);

            ParamPxMoveTo[k++]=(byte)Data[5];
            ParamPxMoveTo[k++]=(byte)(Data[5]>>8);
            ParamPxMoveTo[k++]=(byte)(Data[5]>>16);
            ParamPxMoveTo[k++]=(byte)(Data[5]>>24);

            ParamPxMoveTo[k++]=(byte)Data[4];
            ParamPxMoveTo[k++]=(byte)(Data[4]>>8);
            ParamPxMoveTo[k++]=(byte)(Data[4]>>16);
            ParamPxMoveTo[k++]=(byte)(Data[4]>>24);

            ParamPxMoveTo[k++]=(byte)Data[3];
            ParamPxMoveTo[k++]=(byte)(Data[3]>>8);
            ParamPxMoveTo[k++]=(byte)(Data[3]>>16);
            ParamPxMoveTo[k++]=(byte)(Data[3]>>24);

            ParamPxMoveTo[k++]=(byte)Data[2];
            ParamPxMoveTo[k++]=(byte)(Data[2]>>8);
            ParamPxMoveTo[k++]=(byte)(Data[2]>>16);
            ParamPxMoveTo[k++]=(byte)(Data[2]>>24);

            ParamPxMoveTo[k++]=(byte)Data[1];
            ParamPxMoveTo[k++]=(byte)(Data[1]>>8);
            ParamPxMoveTo[k++]=(byte)(Data[1]>>16);
            ParamPxMoveTo[k++]=(byte)(Data[1]>>24);

            ParamPxMoveTo[k++]=(byte)Data[0];
            ParamPxMoveTo[k++]=(byte)(Data[0]>>8);
            ParamPxMoveTo[k++]=(byte)(Data[0]>>16);
            ParamPxMoveTo[k++]=(byte)(Data[0]>>24);

            // Ferma fills only the first byte of its slot; three zero bytes pad it to 4 bytes so
            // the following fields stay on 4-byte boundaries.
            ParamPxMoveTo[k++]=Ferma;
            ParamPxMoveTo[k++]=(byte)(0);
            ParamPxMoveTo[k++]=(byte)(0);
            ParamPxMoveTo[k++]=(byte)(0);

            // Vel and Nlinea follow as the tenth and eleventh fields, using the same
            // low-byte-first order.
            ParamPxMoveTo[k++]=(byte)(Vel);
            ParamPxMoveTo[k++]=(byte)(Vel>>8);
            ParamPxMoveTo[k++]=(byte)(Vel>>16);
            ParamPxMoveTo[k++]=(byte)(Vel>>24);

            ParamPxMoveTo[k++]=(byte)(Nlinea);
            ParamPxMoveTo[k++]=(byte)(Nlinea>>8);
            ParamPxMoveTo[k++]=(byte)(Nlinea>>16);
            ParamPxMoveTo[k++]=(byte)(Nlinea>>24);

            // Only when _BufferCnc is exactly 1 is the reply read. For example, starting at 3, the
            // first two calls send flag 0, return 1 and leave the counter at 1; the third sends
            // flag 1 and returns GetValRet of the reply's first byte. That path does not
            // decrement, so later calls keep reading replies.
            if(MyMaster._BufferCnc == 1)
            {
                byte[]Retvett=MyMaster.GetLink.GetVeryLink.CallIfs((byte)MyMaster.GetLink.MyCpu.GetMyFixed.PxMoveto,1,NparPxMoveTo,ParamPxMoveTo,TypeParam);
                return MyMaster.GetValRet(Retvett[0]);
            }
            else
            {
                // Whatever this call returns is ignored on this path.
                MyMaster.GetLink.GetVeryLink.CallIfs((byte)MyMaster.GetLink.MyCpu.GetMyFixed.PxMoveto,0,NparPxMoveTo,ParamPxMoveTo,TypeParam);
                // The counter is decremented only after the call, so the next call sees the
                // lowered value.
                MyMaster._BufferCnc--;
                // Returns 1 without checking any reply.
                return 1;
            }
        }
        //----------------------------------
        public byte Px_Acq(int[] Data)
        {
            byte Ret;
            // No limit check here: positions are packed and sent as given.
            int k=0;
            ParamPxAcq[k++]=(byte)Data[7];
            ParamPxAcq[k++]=(byte)(Data[7]>>8);
            ParamPxAcq[k++]=(byte)(Data[7]>>16);
            ParamPxAcq[k++]=(byte)(Data[7]>>24);

            ParamPxAcq[k++]=(byte)Data[6];
            ParamPxAcq[k++]=(byte)(Data[6]>>8);
            ParamPxAcq[k++]=(byte)(Data[6]>>16);
            ParamPxAcq[k++]=(byte)(Data[6]>>24);

            ParamPxAcq[k++]=(byte)Data[5];
            ParamPxAcq[k++]=(byte)(Data[5]>>8);
            ParamPxAcq[k++]=(byte)(Data[5]>>16);
            ParamPxAcq[k++]=(byte)(Data[5]>>24);

            ParamPxAcq[k++]=(byte)Data[4];
            ParamPxAcq[k++]=(byte)(Data[4]>>8);
            ParamPxAcq[k++]=(byte)(Data[4]>>16);
            ParamPxAcq[k++]=(byte)(Data[4]>>24);

            ParamPxAcq[k++]=(byte)Data[3];
            ParamPxAcq[k++]=(byte)(Data[3]>>8);
            ParamPxAcq[k++]=(byte)(Data[3]>>16);
            ParamPxAcq[k++]=(byte)(Data[3]>>24);

            ParamPxAcq[k++]=(byte)Data[2];
            ParamPxAcq[k++]=(byte)(Data[2]>>8);
            ParamPxAcq[k++]=(byte)(Data[2]>>16);
            ParamPxAcq[k++]=(byte)(Data[2]>>24);

            ParamPxAcq[k++]=(byte)Data[1];
            ParamPxAcq[k++]=(byte)(Data[1]>>8);
            ParamPxAcq[k++]=(byte)(Data[1]>>16);
            ParamPxAcq[k++]=(byte)(Data[1]>>24);

            ParamPxAcq[k++]=(byte)Data[0];
            ParamPxAcq[k++]=(byte)(Data[0]>>8);
            ParamPxAcq[k++]=(byte)(Data[0]>>16);
            ParamPxAcq[k++]=(byte)(Data[0]>>24);

            // The ninth field is the CPU's current NlineaEsec, read separately for each of its
            // four bytes.
            ParamPxAcq[k++]=(byte)(MyMaster.GetLink.MyCpu.NlineaEsec);
            ParamPxAcq[k++]=(byte)(MyMaster.GetLink.MyCpu.NlineaEsec>>8);
            ParamPxAcq[k++]=(byte)(MyMaster.GetLink.MyCpu.NlineaEsec>>16);
            ParamPxAcq[k++]=(byte)(MyMaster.GetLink.MyCpu.NlineaEsec>>24);

            // Always sent with flag 1, whatever _BufferCnc holds, and _BufferCnc is left
            // unchanged.
            byte[]Retvett=MyMaster.GetLink.GetVeryLink.CallIfs((byte)MyMaster.GetLink.MyCpu.GetMyFixed.PxAcq,1,NparPxAcq,ParamPxAcq,TypeParam);
            // The raw reply byte is returned, not passed through GetValRet as in the motion
            // methods.
            Ret=Retvett[0];

            return Ret;
        }
        //--------------------------
        public byte Px_LineTo(int Vel, int[] Data, int Nlinea)
        {
            // Same checks and layout as Px_MoveTo, but without the Ferma slot, giving ten fields.
            if(!MyMaster.GetLink.MyCpu.CrLimit(Data)) return 0;

            byte[] RetVett;
            int k=0;
            ParamPxLineto[k++]=(byte)Data[7];
            ParamPxLineto[k++]=(byte)(Data[7]>>8);
            ParamPxLineto[k++]=(byte)(Data[7]>>16);
            ParamPxLineto[k++]=(byte)(Data[7]>>24);

            ParamPxLineto[k++]=(byte)Data[6];
            ParamPxLineto[k++]=(byte)(Data[6]>>8);
            ParamPxLineto[k++]=(byte)(Data[6]>>16);
            ParamPxLineto[k++]=(byte)(Data[6]>>24);

            ParamPxLineto[k++]=(byte)Data[5];
            ParamPxLineto[k++]=(byte)(Data[5]>>8);
            ParamPxLineto[k++]=(byte)(Data[5]>>16);
            ParamPxLineto[k++]=(byte)(Data[5]>>24);

            ParamPxLineto[k++]=(byte)Data[4];
            ParamPxLineto[k++]=(byte)(Data[4]>>8);
            ParamPxLineto[k++]=(byte)(Data[4]>>16);
            ParamPxLineto[k++]=(byte)(Data[4]>>24);

            ParamPxLineto[k++]=(byte)Data[3];
            ParamPxLineto[k++]=(byte)(Data[3]>>8);
            ParamPxLineto[k++]=(byte)(Data[3]>>16);
            ParamPxLineto[k++]=(byte)(Data[3]>>24);

            ParamPxLineto[k++]=(byte)Data[2];
            ParamPxLineto[k++]=(byte)(Data[2]>>8);
            ParamPxLineto[k++]=(byte)(Data[2]>>16);
            ParamPxLineto[k++]=(byte)(Data[2]>>24);

            ParamPxLineto[k++]=(byte)Data[1];
            ParamPxLineto[k++]=(byte)(Data[1]>>8);
            ParamPxLineto[k++]=(byte)(Data[1]>>16);
            ParamPxLineto[k++]=(byte)(Data[1]>>24);

            ParamPxLineto[k++]=(byte)Data[0];
            ParamPxLineto[k++]=(byte)(Data[0]>>8);
            ParamPxLineto[k++]=(byte)(Data[0]>>16);
            ParamPxLineto[k++]=(byte)(Data[0]>>24);

            ParamPxLineto[k++]=(byte)(Vel);
            ParamPxLineto[k++]=(byte)(Vel>>8);
            ParamPxLineto[k++]=(byte)(Vel>>16);
            ParamPxLineto[k++]=(byte)(Vel>>24);

            ParamPxLineto[k++]=(byte)Nlinea;
            ParamPxLineto[k++]=(byte)(Nlinea>>8);
            ParamPxLineto[k++]=(byte)(Nlinea>>16);
            ParamPxLineto[k++]=(byte)(Nlinea>>24);

            // Same _BufferCnc rule as in Px_MoveTo: the reply is read only at 1, and
            // lower-priority calls decrement the counter.
            if(MyMaster._BufferCnc == 1)
            {
                RetVett=MyMaster.GetLink.GetVeryLink.CallIfs((byte)MyMaster.GetLink.MyCpu.GetMyFixed.PxLineto,1,NparPxLineto,ParamPxLineto,TypeParam);
                return MyMaster.GetValRet(RetVett[0]);
            }
            else
            {
                MyMaster.GetLink.GetVeryLink.CallIfs((byte)MyMaster.GetLink.MyCpu.GetMyFixed.PxLineto,0,NparPxLineto,ParamPxLineto,TypeParam);
                MyMaster._BufferCnc--;
                return 1;
            }
        }
        //-------------------------
        public byte Px_ArcTo(int Vel, byte Senso, int[] Data, int CentroX, int CentroY, int Nlinea)
        {
            // Only Data is checked by CrLimit; the centre coordinates are not passed to it.
            if(!MyMaster.GetLink.MyCpu.CrLimit(Data)) return 0;

            byte[] RetVett;
            int k=0;
            // The centre comes first, Y before X, followed by Data[7] to Data[0], for thirteen
            // fields in all.
            ParamPxArcTo[k++]=(byte)CentroY;
            ParamPxArcTo[k++]=(byte)(CentroY>>8);
            ParamPxArcTo[k++]=(byte)(CentroY>>16);
            ParamPxArcTo[k++]=(byte)(CentroY>>24);

            ParamPxArcTo[k++]=(byte)CentroX;
            ParamPxArcTo[k++]=(byte)(CentroX>>8);
            ParamPxArcTo[k++]=(byte)(CentroX>>16);
            ParamPxArcTo[k++]=(byte)(CentroX>>24);

            ParamPxArcTo[k++]=(byte)Data[7];
            ParamPxArcTo[k++]=(byte)(Data[7]>>8);
            ParamPxArcTo[k++]=(byte)(Data[7]>>16);
            ParamPxArcTo[k++]=(byte)(Data[7]>>24);

            ParamPxArcTo[k++]=(byte)Data[6];
            ParamPxArcTo[k++]=(byte)(Data[6]>>8);
            ParamPxArcTo[k++]=(byte)(Data[6]>>16);
            ParamPxArcTo[k++]=(byte)(Data[6]>>24);

            ParamPxArcTo[k++]=(byte)Data[5];
            ParamPxArcTo[k++]=(byte)(Data[5]>>8);
            ParamPxArcTo[k++]=(byte)(Data[5]>>16);
            ParamPxArcTo[k++]=(byte)(Data[5]>>24);

            ParamPxArcTo[k++]=(byte)Data[4];
            ParamPxArcTo[k++]=(byte)(Data[4]>>8);
            ParamPxArcTo[k++]=(byte)(Data[4]>>16);
            ParamPxArcTo[k++]=(byte)(Data[4]>>24);

            ParamPxArcTo[k++]=(byte)Data[3];
            ParamPxArcTo[k++]=(byte)(Data[3]>>8);
            ParamPxArcTo[k++]=(byte)(Data[3]>>16);
            ParamPxArcTo[k++]=(byte)(Data[3]>>24);

            ParamPxArcTo[k++]=(byte)Data[2];
            ParamPxArcTo[k++]=(byte)(Data[2]>>8);
            ParamPxArcTo[k++]=(byte)(Data[2]>>16);
            ParamPxArcTo[k++]=(byte)(Data[2]>>24);

            ParamPxArcTo[k++]=(byte)Data[1];
            ParamPxArcTo[k++]=(byte)(Data[1]>>8);
            ParamPxArcTo[k++]=(byte)(Data[1]>>16);
            ParamPxArcTo[k++]=(byte)(Data[1]>>24);

            ParamPxArcTo[k++]=(byte)Data[0];
            ParamPxArcTo[k++]=(byte)(Data[0]>>8);
            ParamPxArcTo[k++]=(byte)(Data[0]>>16);
            ParamPxArcTo[k++]=(byte)(Data[0]>>24);

            // Senso takes one byte and is padded with three zero bytes, like Ferma in Px_MoveTo.
            ParamPxArcTo[k++]=Senso;
            ParamPxArcTo[k++]=(byte)(0);
            ParamPxArcTo[k++]=(byte)(0);
            ParamPxArcTo[k++]=(byte)(0);

            ParamPxArcTo[k++]=(byte)(Vel);
            ParamPxArcTo[k++]=(byte)(Vel>>8);
            ParamPxArcTo[k++]=(byte)(Vel>>16);
            ParamPxArcTo[k++]=(byte)(Vel>>24);

            ParamPxArcTo[k++]=(byte)Nlinea;
            ParamPxArcTo[k++]=(byte)(Nlinea>>8);
            ParamPxArcTo[k++]=(byte)(Nlinea>>16);
            ParamPxArcTo[k++]=(byte)(Nlinea>>24);

            // Same _BufferCnc rule as in Px_MoveTo and Px_LineTo.
            if(MyMaster._BufferCnc == 1)
            {
                RetVett=MyMaster.GetLink.GetVeryLink.CallIfs((byte)MyMaster.GetLink.MyCpu.GetMyFixed.PxArcto,1,NparPxArcTo,ParamPxArcTo,TypeParam);
                return MyMaster.GetValRet(RetVett[0]);
            }
            else
            {
                MyMaster.GetLink.GetVeryLink.CallIfs((byte)MyMaster.GetLink.MyCpu.GetMyFixed.PxArcto,0,NparPxArcTo,ParamPxArcTo,TypeParam);
                MyMaster._BufferCnc--;
                return 1;
            }
        }
        //-----------------
        public byte Px_Preset(int[] Data)
        {
            byte Ret;
            byte[] ParamPxPreset;
            byte[] RetVett;
            int k=0;
            // A new 32-byte buffer is allocated on every call, so Preset does not depend on
            // SetInitBuffer.
            ParamPxPreset=new byte[BASE];
            // Only the eight axis values are sent, Data[7] first, with no speed, line number or
            // limit check.
            ParamPxPreset[k++]=(byte)Data[7];
            ParamPxPreset[k++]=(byte)(Data[7]>>8);
            ParamPxPreset[k++]=(byte)(Data[7]>>16);
            ParamPxPreset[k++]=(byte)(Data[7]>>24);

            ParamPxPreset[k++]=(byte)Data[6];
            ParamPxPreset[k++]=(byte)(Data[6]>>8);
            ParamPxPreset[k++]=(byte)(Data[6]>>16);
            ParamPxPreset[k++]=(byte)(Data[6]>>24);

            ParamPxPreset[k++]=(byte)Data[5];
            ParamPxPreset[k++]=(byte)(Data[5]>>8);
            ParamPxPreset[k++]=(byte)(Data[5]>>16);
            ParamPxPreset[k++]=(byte)(Data[5]>>24);

            ParamPxPreset[k++]=(byte)Data[4];
            ParamPxPreset[k++]=(byte)(Data[4]>>8);
            ParamPxPreset[k++]=(byte)(Data[4]>>16);
            ParamPxPreset[k++]=(byte)(Data[4]>>24);

            ParamPxPreset[k++]=(byte)Data[3];
            ParamPxPreset[k++]=(byte)(Data[3]>>8);
            ParamPxPreset[k++]=(byte)(Data[3]>>16);
            ParamPxPreset[k++]=(byte)(Data[3]>>24);

            ParamPxPreset[k++]=(byte)Data[2];
            ParamPxPreset[k++]=(byte)(Data[2]>>8);
            ParamPxPreset[k++]=(byte)(Data[2]>>16);
            ParamPxPreset[k++]=(byte)(Data[2]>>24);

            ParamPxPreset[k++]=(byte)Data[1];
            ParamPxPreset[k++]=(byte)(Data[1]>>8);
            ParamPxPreset[k++]=(byte)(Data[1]>>16);
            ParamPxPreset[k++]=(byte)(Data[1]>>24);

            ParamPxPreset[k++]=(byte)Data[0];
            ParamPxPreset[k++]=(byte)(Data[0]>>8);
            ParamPxPreset[k++]=(byte)(Data[0]>>16);
            ParamPxPreset[k++]=(byte)(Data[0]>>24);
            // The count of 8 is written literally here rather than kept in a field, and the call
            // always asks for a reply.
            RetVett=MyMaster.GetLink.GetVeryLink.CallIfs((byte)MyMaster.GetLink.MyCpu.GetMyFixed.PxPreset,1,8,ParamPxPreset,TypeParam);
            // Returns the first reply byte unchanged, like Px_Acq.
            Ret=RetVett[0];

            return Ret;
        }
    }
}

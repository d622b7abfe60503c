/*
 * Packs four-axis motion commands (move, line, arc), an acquisition and a preset into
 * little-endian byte buffers and sends each through MyMaster's link with CallIfs, using the
 * function codes held in GetMyFixed. SetInitBuffer must run once before Px_MoveTo, Px_LineTo,
 * Px_ArcTo or Px_Acq, since it allocates their reusable buffers and raises each parameter count to
 * include the trailing line-number slot; Px_Preset builds its own buffer. Move, line and arc
 * targets are first checked with CrLimit, and the shared counter MyMaster._BufferCnc decides
 * whether a command's reply is read or the command is only sent.
 */
namespace GalmeNex
{
	public class Interpola4Assi : Iinterpola
	{
		Master MyMaster;
		/// <summary>
		/// Sixteen serves twice here: as the shift that extracts the third byte of each int, and as
		/// the Preset buffer size (four axes times four bytes), so changing it alters both.
		/// </summary>
		const int BASE=0x10;

		byte[] ParamPxMoveTo;
		byte[] ParamPxLineto;
		byte[] ParamPxAcq;
		byte[] ParamPxArcTo;

		/// <summary>
		/// One type byte per parameter slot, all typeSingle, passed to every CallIfs; its 15
		/// entries exceed the nine slots of the largest call here.
		/// </summary>
		byte[]	TypeParam=new byte[15];
		/// <summary>
		/// Counts before SetInitBuffer adds the line-number slot, e.g. MoveTo's 6 becomes 7,
		/// matching its 28-byte buffer.
		/// </summary>
		byte	NparPxMoveTo=6;
		byte	NparPxLineto=5;
		byte	NparPxAcq=4;
		byte	NparPxArcTo=8;
		
		public Interpola4Assi(Master Ms)
		{
			MyMaster=Ms;
			for (int i=0;i<TypeParam.Length;i++)TypeParam[i]=(byte)CMTReturnType.typeSingle;
		}

		public void SetInitBuffer()
		{
			// Four bytes per slot: MoveTo 7 slots (four axes, Ferma, Vel, Nlinea) = 28, LineTo 6 =
			// 24, Acq 5 = 20, ArcTo 9 = 36.
			ParamPxMoveTo=new byte[28];
			ParamPxLineto=new byte[24];
			ParamPxAcq=new byte[20];
			ParamPxArcTo=new byte[36];

			// Each count goes up by one to equal the slot count above; a second call would raise
			// them again past the buffer sizes, so this runs once.
			NparPxMoveTo++;
			NparPxLineto++;
			NparPxAcq++;
			NparPxArcTo++;
		}
		
		// **************************************************************
		public byte Px_MoveTo(int Vel,byte Ferma,int [] Data,int Nlinea)
		{
			// A target that fails CrLimit returns 0 with nothing sent.
			if (!MyMaster.GetLink.MyCpu.CrLimit(Data))return 0;
			byte []Ret;
			int i=0;
			
			// Slot 4 of the shared type array is set to typeSingle before packing and again after
			// each call.
			TypeParam[4]=(byte)CMTReturnType.typeSingle;
			
			// Axes go in reverse order, Data[3] first, each as four little-endian bytes; e.g.
			// 0x01020304 becomes 04 03 02 01 and -1 becomes FF FF FF FF.
			ParamPxMoveTo[i++]=(byte)Data[3];
			ParamPxMoveTo[i++]=(byte)(Data[3]>>8);
			ParamPxMoveTo[i++]=(byte)(Data[3]>>BASE);
			ParamPxMoveTo[i++]=(byte)(Data[3]>>24);

			ParamPxMoveTo[i++]=(byte)Data[2];
			ParamPxMoveTo[i++]=(byte)(Data[2]>>8);
			ParamPxMoveTo[i++]=(byte)(Data[2]>>BASE);
			ParamPxMoveTo[i++]=(byte)(Data[2]>>24);
			
			ParamPxMoveTo[i++]=(byte)Data[1];
			ParamPxMoveTo[i++]=(byte)(Data[1]>>8);
			ParamPxMoveTo[i++]=(byte)(Data[1]>>BASE);
			ParamPxMoveTo[i++]=(byte)(Data[1]>>24);
			
			ParamPxMoveTo[i++]=(byte)Data[0];
			ParamPxMoveTo[i++]=(byte)(Data[0]>>8);
			ParamPxMoveTo[i++]=(byte)(Data[0]>>BASE);
			ParamPxMoveTo[i++]=(byte)(Data[0]>>24);

			// Ferma fills the low byte of its own slot, zero-padded so Vel and Nlinea stay on
			// 4-byte boundaries.
			ParamPxMoveTo[i++]=Ferma;
			ParamPxMoveTo[i++]=0;
			ParamPxMoveTo[i++]=0;
			ParamPxMoveTo[i++]=0;
			
			ParamPxMoveTo[i++]=(byte)Vel;
			ParamPxMoveTo[i++]=(byte)(Vel>>8);
			ParamPxMoveTo[i++]=(byte)(Vel>>BASE);
			ParamPxMoveTo[i++]=(byte)(Vel>>24);

			ParamPxMoveTo[i++]=(byte)Nlinea;
			ParamPxMoveTo[i++]=(byte)(Nlinea>>8);
			ParamPxMoveTo[i++]=(byte)(Nlinea>>BASE);
			ParamPxMoveTo[i++]=(byte)(Nlinea>>24);

			// _BufferCnc lives on MyMaster and spans all motion calls: above 1, the command goes
			// with flag 0, its reply is ignored and the counter drops by one; at 1, it goes with
			// flag 1 and the first reply byte is mapped by GetValRet. Starting from 3, two calls
			// return 1 and count down to 1, the third returns the mapped reply, and the counter
			// then stays at 1.
			if (MyMaster._BufferCnc==1)
			{
				Ret=MyMaster.GetLink.GetVeryLink.CallIfs(MyMaster.GetLink.MyCpu.GetMyFixed.PxMoveto,1,NparPxMoveTo,ParamPxMoveTo,TypeParam);
				TypeParam[4]=(byte)CMTReturnType.typeSingle;
				return MyMaster.GetValRet(Ret[0]);
 			}
			else
			{
				MyMaster.GetLink.GetVeryLink.CallIfs(MyMaster.GetLink.MyCpu.GetMyFixed.PxMoveto,0,NparPxMoveTo,ParamPxMoveTo,TypeParam);								
				TypeParam[4]=(byte)CMTReturnType.typeSingle;
				MyMaster._BufferCnc--;
				// A command sent with flag 0 reports 1 without any reply value.
				return 1;
			}
		}

		// **************************************************************
		public byte  Px_Acq(int [] Data)
		{						
			byte Ret;
			byte []Ret1;
			int i=0;
			
			// Same four-axis layout as Px_MoveTo, but Acq makes no CrLimit check.
			ParamPxAcq[i++]=(byte)Data[3];
			ParamPxAcq[i++]=(byte)(Data[3]>>8);
			ParamPxAcq[i++]=(byte)(Data[3]>>BASE);
			ParamPxAcq[i++]=(byte)(Data[3]>>24);
			
			ParamPxAcq[i++]=(byte)Data[2];
			ParamPxAcq[i++]=(byte)(Data[2]>>8);
			ParamPxAcq[i++]=(byte)(Data[2]>>BASE);
			ParamPxAcq[i++]=(byte)(Data[2]>>24);
			
			ParamPxAcq[i++]=(byte)Data[1];
			ParamPxAcq[i++]=(byte)(Data[1]>>8);
			ParamPxAcq[i++]=(byte)(Data[1]>>BASE);
			ParamPxAcq[i++]=(byte)(Data[1]>>24);
			
			ParamPxAcq[i++]=(byte)Data[0];
			ParamPxAcq[i++]=(byte)(Data[0]>>8);
			ParamPxAcq[i++]=(byte)(Data[0]>>BASE);
			ParamPxAcq[i++]=(byte)(Data[0]>>24);

			// The last slot takes the CPU's current NlineaEsec rather than a caller-supplied line
			// number.
			ParamPxAcq[i++]=(byte)(MyMaster.GetLink.MyCpu.NlineaEsec);
			ParamPxAcq[i++]=(byte)(MyMaster.GetLink.MyCpu.NlineaEsec>>8);
			ParamPxAcq[i++]=(byte)(MyMaster.GetLink.MyCpu.NlineaEsec>>BASE);
			ParamPxAcq[i++]=(byte)(MyMaster.GetLink.MyCpu.NlineaEsec>>24);

			
			// Always sent with flag 1 regardless of _BufferCnc, and the raw first reply byte is
			// returned without GetValRet.
			Ret1=MyMaster.GetLink.GetVeryLink.CallIfs(MyMaster.GetLink.MyCpu.GetMyFixed.PxAcq,1,NparPxAcq,ParamPxAcq,TypeParam);	
			Ret=Ret1[0];			
			
			return Ret;
		}


		// **************************************************************
		public byte  Px_LineTo(int Vel,int [] Data,int Nlinea)
		{
			if (!MyMaster.GetLink.MyCpu.CrLimit(Data))return 0;
			byte []Ret;
			int i=0;
			
			ParamPxLineto[i++]=(byte)Data[3];
			ParamPxLineto[i++]=(byte)(Data[3]>>8);
			ParamPxLineto[i++]=(byte)(Data[3]>>BASE);
			ParamPxLineto[i++]=(byte)(Data[3]>>24);
			
			ParamPxLineto[i++]=(byte)Data[2];
			ParamPxLineto[i++]=(byte)(Data[2]>>8);
			ParamPxLineto[i++]=(byte)(Data[2]>>BASE);
			ParamPxLineto[i++]=(byte)(Data[2]>>24);
			
			ParamPxLineto[i++]=(byte)Data[1];
			ParamPxLineto[i++]=(byte)(Data[1]>>8);
			ParamPxLineto[i++]=(byte)(Data[1]>>BASE);
			ParamPxLineto[i++]=(byte)(Data[1]>>24);
			
			ParamPxLineto[i++]=(byte)Data[0];
			ParamPxLineto[i++]=(byte)(Data[0]>>8);
			ParamPxLineto[i++]=(byte)(Data[0]>>BASE);
			ParamPxLineto[i++]=(byte)(Data[0]>>24);

			// With no Ferma slot, Vel follows the axes directly, giving the 24-byte layout.
			ParamPxLineto[i++]=(byte)Vel;
			ParamPxLineto[i++]=(byte)(Vel>>8);
			ParamPxLineto[i++]=(byte)(Vel>>BASE);
			ParamPxLineto[i++]=(byte)(Vel>>24);

			ParamPxLineto[i++]=(byte)Nlinea;
			ParamPxLineto[i++]=(byte)(Nlinea>>8);
			ParamPxLineto[i++]=(byte)(Nlinea>>BASE);
			ParamPxLineto[i++]=(byte)(Nlinea>>24);

			// Same _BufferCnc hand-off as Px_MoveTo.
			if (MyMaster._BufferCnc==1)
			{
				Ret=MyMaster.GetLink.GetVeryLink.CallIfs(MyMaster.GetLink.MyCpu.GetMyFixed.PxLineto,1,NparPxLineto,ParamPxLineto,TypeParam);								
				return MyMaster.GetValRet(Ret[0]);
			}
			else
			{
				MyMaster.GetLink.GetVeryLink.CallIfs(MyMaster.GetLink.MyCpu.GetMyFixed.PxLineto,0,NparPxLineto,ParamPxLineto,TypeParam);								
				MyMaster._BufferCnc--;
				return 1;
			}
		}

		// **************************************************************
		public byte  Px_ArcTo(int Vel,byte Senso,int [] Data,int CentroX,int CentroY,int Nlinea)
		{
			if (!MyMaster.GetLink.MyCpu.CrLimit(Data))return 0;
			byte []Ret;
			int i=0;
			
			// Type slot 6 is set to typeSingle before and after the call, as Px_MoveTo does with
			// slot 4.
			TypeParam[6]=(byte)CMTReturnType.typeSingle;

			// The arc centre leads the buffer, Y before X, ahead of the four axes.
			ParamPxArcTo[i++]=(byte)CentroY;
			ParamPxArcTo[i++]=(byte)(CentroY>>8);
			ParamPxArcTo[i++]=(byte)(CentroY>>BASE);
			ParamPxArcTo[i++]=(byte)(CentroY>>24);
			
			ParamPxArcTo[i++]=(byte)CentroX;
			ParamPxArcTo[i++]=(byte)(CentroX>>8);
			ParamPxArcTo[i++]=(byte)(CentroX>>BASE);
			ParamPxArcTo[i++]=(byte)(CentroX>>24);

			ParamPxArcTo[i++]=(byte)Data[3];
			ParamPxArcTo[i++]=(byte)(Data[3]>>8);
			ParamPxArcTo[i++]=(byte)(Data[3]>>BASE);
			ParamPxArcTo[i++]=(byte)(Data[3]>>24);
			
			ParamPxArcTo[i++]=(byte)Data[2];
			ParamPxArcTo[i++]=(byte)(Data[2]>>8);
			ParamPxArcTo[i++]=(byte)(Data[2]>>BASE);
			ParamPxArcTo[i++]=(byte)(Data[2]>>24);
			
			ParamPxArcTo[i++]=(byte)Data[1];
			ParamPxArcTo[i++]=(byte)(Data[1]>>8);
			ParamPxArcTo[i++]=(byte)(Data[1]>>BASE);
			ParamPxArcTo[i++]=(byte)(Data[1]>>24);
			
			ParamPxArcTo[i++]=(byte)Data[0];
			ParamPxArcTo[i++]=(byte)(Data[0]>>8);
			ParamPxArcTo[i++]=(byte)(Data[0]>>BASE);
			ParamPxArcTo[i++]=(byte)(Data[0]>>24);

			// Senso gets its own zero-padded slot, like Ferma.
			ParamPxArcTo[i++]=Senso;
			ParamPxArcTo[i++]=0;
			ParamPxArcTo[i++]=0;
			ParamPxArcTo[i++]=0;
			
			ParamPxArcTo[i++]=(byte)Vel;
			ParamPxArcTo[i++]=(byte)(Vel>>8);
			ParamPxArcTo[i++]=(byte)(Vel>>BASE);
			ParamPxArcTo[i++]=(byte)(Vel>>24);

			ParamPxArcTo[i++]=(byte)Nlinea;
			ParamPxArcTo[i++]=(byte)(Nlinea>>8);
			ParamPxArcTo[i++]=(byte)(Nlinea>>BASE);
			ParamPxArcTo[i++]=(byte)(Nlinea>>24);

			if (MyMaster._BufferCnc==1)
			{
				Ret=MyMaster.GetLink.GetVeryLink.CallIfs(MyMaster.GetLink.MyCpu.GetMyFixed.PxArcto,1,NparPxArcTo,ParamPxArcTo,TypeParam);								
				TypeParam[6]=(byte)CMTReturnType.typeSingle;
				return MyMaster.GetValRet(Ret[0]);
			}
			else
			{
				MyMaster.GetLink.GetVeryLink.CallIfs(MyMaster.GetLink.MyCpu.GetMyFixed.PxArcto,0,NparPxArcTo,ParamPxArcTo,TypeParam);								
				TypeParam[6]=(byte)CMTReturnType.typeSingle;
				MyMaster._BufferCnc--;
				return 1;
			}
		}

	    public byte Px_Preset(int[] Data)
	    {
		    byte Ret;
		    byte[] Ret1;
		    int i = 0;
		    // A fresh 16-byte buffer per call holding only the four axes, so Preset works without
		    // SetInitBuffer.
		    var param = new byte[BASE];

		    param[i++] = (byte) Data[3];
		    param[i++] = (byte) (Data[3] >> 8);
		    param[i++] = (byte) (Data[3] >> BASE);
		    param[i++] = (byte) (Data[3] >> 24);

		    param[i++] = (byte) Data[2];
		    param[i++] = (byte) (Data[2] >> 8);
		    param[i++] = (byte) (Data[2] >> BASE);
		    param[i++] = (byte) (Data[2] >> 24);

		    param[i++] = (byte) Data[1];
		    param[i++] = (byte) (Data[1] >> 8);
		    param[i++] = (byte) (Data[1] >> BASE);
		    param[i++] = (byte) (Data[1] >> 24);

		    param[i++] = (byte) Data[0];
		    param[i++] = (byte) (Data[0] >> 8);
		    param[i++] = (byte) (Data[0] >> BASE);
		    param[i++] = (byte) (Data[0] >> 24);

		    // The fixed count 4 matches the four axis slots with no line number; the raw reply
		    // byte is returned.
		    Ret1 = MyMaster.GetLink.GetVeryLink.CallIfs(MyMaster.GetLink.MyCpu.GetMyFixed.PxPreset, 1, 4, param, TypeParam);
		    Ret = Ret1[0];

		    return Ret;
	    }
	}
}

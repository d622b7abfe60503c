/*
 * Packs five-axis motion commands (move, line, arc), an acquisition and a preset into
 * little-endian byte buffers and sends each through MyMaster's link with CallIfs, using the
 * function codes in GetMyFixed. SetInitBuffer must run once first: it allocates the reusable
 * buffers for the move, line, arc and acquisition calls and raises each parameter count to include
 * the line-number slot, while Px_Preset allocates its own buffer. Move, line and arc targets pass
 * through CrLimit, and the shared MyMaster._BufferCnc counter decides whether a reply is read or
 * the command is only sent.
 */
namespace GalmeNex
{
	public class Interpola5Assi : Iinterpola
	{
		Master MyMaster;
		/// <summary>
		/// Twenty bytes is the Preset buffer size for five axes of four bytes; the byte shifts
		/// below use a literal 16, not this constant.
		/// </summary>
		const int BASE=0x14;

		byte[] ParamPxMoveTo;
		byte[] ParamPxLineto;
		byte[] ParamPxAcq;
		byte[] ParamPxArcTo;

		/// <summary>
		/// Type bytes for each parameter slot, all typeSingle; 15 entries exceed the ten slots of
		/// the largest call here.
		/// </summary>
		byte[]	TypeParam=new byte[15];
		/// <summary>
		/// Counts before the line-number slot; SetInitBuffer adds one, e.g. MoveTo's 7 becomes 8
		/// for its 32-byte buffer.
		/// </summary>
		byte	NparPxMoveTo=7;
		byte	NparPxLineto=6;
		byte	NparPxAcq=5;
		byte	NparPxArcTo=9;
		
		public Interpola5Assi(Master Ms)
		{
			MyMaster=Ms;
			for (int i=0;i<TypeParam.Length;i++)TypeParam[i]=(byte)CMTReturnType.typeSingle;
		}

		public void SetInitBuffer()
		{
			// Four bytes per slot: MoveTo 8 (five axes, Ferma, Vel, Nlinea) = 32, LineTo 7 = 28,
			// Acq 6 = 24, ArcTo 10 = 40.
			ParamPxMoveTo=new byte[32];
			ParamPxLineto=new byte[28];
			ParamPxAcq=new byte[24];
			ParamPxArcTo=new byte[40];

			// Each count now equals its slot count; calling again would raise them beyond the
			// buffer sizes, so this runs once.
			NparPxMoveTo++;
			NparPxLineto++;
			NparPxAcq++;
			NparPxArcTo++;
		}
		
		// **************************************************************
		public byte Px_MoveTo(int Vel,byte Ferma,int [] Data,int Nlinea)
		{
			// A target rejected by CrLimit returns 0 and nothing is sent.
			if (!MyMaster.GetLink.MyCpu.CrLimit(Data))return 0;
			byte []Ret;
			int i=0;
			
			// Axes are written highest index first, Data[4] down to Data[0], each as four
			// little-endian bytes; e.g. 300 (0x12C) becomes 2C 01 00 00.
			ParamPxMoveTo[i++]=(byte)Data[4];
			ParamPxMoveTo[i++]=(byte)(Data[4]>>8);
			ParamPxMoveTo[i++]=(byte)(Data[4]>>16);
			ParamPxMoveTo[i++]=(byte)(Data[4]>>24);

			ParamPxMoveTo[i++]=(byte)Data[3];
			ParamPxMoveTo[i++]=(byte)(Data[3]>>8);
			ParamPxMoveTo[i++]=(byte)(Data[3]>>16);
			ParamPxMoveTo[i++]=(byte)(Data[3]>>24);
			
			ParamPxMoveTo[i++]=(byte)Data[2];
			ParamPxMoveTo[i++]=(byte)(Data[2]>>8);
			ParamPxMoveTo[i++]=(byte)(Data[2]>>16);
			ParamPxMoveTo[i++]=(byte)(Data[2]>>24);
			
			ParamPxMoveTo[i++]=(byte)Data[1];
			ParamPxMoveTo[i++]=(byte)(Data[1]>>8);
			ParamPxMoveTo[i++]=(byte)(Data[1]>>16);
			ParamPxMoveTo[i++]=(byte)(Data[1]>>24);
			
			ParamPxMoveTo[i++]=(byte)Data[0];
			ParamPxMoveTo[i++]=(byte)(Data[0]>>8);
			ParamPxMoveTo[i++]=(byte)(Data[0]>>16);
			ParamPxMoveTo[i++]=(byte)(Data[0]>>24);

			// Ferma takes the low byte of a 4-byte slot with three zero bytes of padding.
			ParamPxMoveTo[i++]=Ferma;
			ParamPxMoveTo[i++]=0;
			ParamPxMoveTo[i++]=0;
			ParamPxMoveTo[i++]=0;
			
			ParamPxMoveTo[i++]=(byte)Vel;
			ParamPxMoveTo[i++]=(byte)(Vel>>8);
			ParamPxMoveTo[i++]=(byte)(Vel>>16);
			ParamPxMoveTo[i++]=(byte)(Vel>>24);

			ParamPxMoveTo[i++]=(byte)Nlinea;
			ParamPxMoveTo[i++]=(byte)(Nlinea>>8);
			ParamPxMoveTo[i++]=(byte)(Nlinea>>16);
			ParamPxMoveTo[i++]=(byte)(Nlinea>>24);

			// While _BufferCnc is above 1, the command is sent with flag 0, its reply ignored, and
			// the counter decremented; at 1 it is sent with flag 1 and the first reply byte goes
			// through GetValRet. From 2, one call returns 1, the next returns the mapped reply,
			// and later calls keep reading replies since the counter stays at 1.
			if (MyMaster._BufferCnc==1)
			{
				Ret=MyMaster.GetLink.GetVeryLink.CallIfs(MyMaster.GetLink.MyCpu.GetMyFixed.PxMoveto,1,NparPxMoveTo,ParamPxMoveTo,TypeParam);
				return MyMaster.GetValRet(Ret[0]);
			}
			else
			{
				MyMaster.GetLink.GetVeryLink.CallIfs(MyMaster.GetLink.MyCpu.GetMyFixed.PxMoveto,0,NparPxMoveTo,ParamPxMoveTo,TypeParam);								
				MyMaster._BufferCnc--;
				// Commands sent with flag 0 report 1 with no reply value.
				return 1;
			}
		}

		// **************************************************************
		public byte  Px_Acq(int [] Data)
		{						
			byte Ret;
			byte []Ret1;
			int i=0;
			
			// Same five-axis layout as Px_MoveTo, without a CrLimit check.
			ParamPxAcq[i++]=(byte)Data[4];
			ParamPxAcq[i++]=(byte)(Data[4]>>8);
			ParamPxAcq[i++]=(byte)(Data[4]>>16);
			ParamPxAcq[i++]=(byte)(Data[4]>>24);

			ParamPxAcq[i++]=(byte)Data[3];
			ParamPxAcq[i++]=(byte)(Data[3]>>8);
			ParamPxAcq[i++]=(byte)(Data[3]>>16);
			ParamPxAcq[i++]=(byte)(Data[3]>>24);
			
			ParamPxAcq[i++]=(byte)Data[2];
			ParamPxAcq[i++]=(byte)(Data[2]>>8);
			ParamPxAcq[i++]=(byte)(Data[2]>>16);
			ParamPxAcq[i++]=(byte)(Data[2]>>24);
			
			ParamPxAcq[i++]=(byte)Data[1];
			ParamPxAcq[i++]=(byte)(Data[1]>>8);
			ParamPxAcq[i++]=(byte)(Data[1]>>16);
			ParamPxAcq[i++]=(byte)(Data[1]>>24);
			
			ParamPxAcq[i++]=(byte)Data[0];
			ParamPxAcq[i++]=(byte)(Data[0]>>8);
			ParamPxAcq[i++]=(byte)(Data[0]>>16);
			ParamPxAcq[i++]=(byte)(Data[0]>>24);

			// The line slot holds the CPU's current NlineaEsec instead of a caller-supplied
			// number.
			ParamPxAcq[i++]=(byte)(MyMaster.GetLink.MyCpu.NlineaEsec);
			ParamPxAcq[i++]=(byte)(MyMaster.GetLink.MyCpu.NlineaEsec>>8);
			ParamPxAcq[i++]=(byte)(MyMaster.GetLink.MyCpu.NlineaEsec>>16);
			ParamPxAcq[i++]=(byte)(MyMaster.GetLink.MyCpu.NlineaEsec>>24);

			
			// Acquisition always reads its reply with flag 1, ignoring _BufferCnc, and returns the
			// raw first byte without GetValRet.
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
			
			ParamPxLineto[i++]=(byte)Data[4];
			ParamPxLineto[i++]=(byte)(Data[4]>>8);
			ParamPxLineto[i++]=(byte)(Data[4]>>16);
			ParamPxLineto[i++]=(byte)(Data[4]>>24);

			ParamPxLineto[i++]=(byte)Data[3];
			ParamPxLineto[i++]=(byte)(Data[3]>>8);
			ParamPxLineto[i++]=(byte)(Data[3]>>16);
			ParamPxLineto[i++]=(byte)(Data[3]>>24);
			
			ParamPxLineto[i++]=(byte)Data[2];
			ParamPxLineto[i++]=(byte)(Data[2]>>8);
			ParamPxLineto[i++]=(byte)(Data[2]>>16);
			ParamPxLineto[i++]=(byte)(Data[2]>>24);
			
			ParamPxLineto[i++]=(byte)Data[1];
			ParamPxLineto[i++]=(byte)(Data[1]>>8);
			ParamPxLineto[i++]=(byte)(Data[1]>>16);
			ParamPxLineto[i++]=(byte)(Data[1]>>24);
			
			ParamPxLineto[i++]=(byte)Data[0];
			ParamPxLineto[i++]=(byte)(Data[0]>>8);
			ParamPxLineto[i++]=(byte)(Data[0]>>16);
			ParamPxLineto[i++]=(byte)(Data[0]>>24);

			// LineTo has no Ferma slot, so Vel directly follows the five axes.
			ParamPxLineto[i++]=(byte)Vel;
			ParamPxLineto[i++]=(byte)(Vel>>8);
			ParamPxLineto[i++]=(byte)(Vel>>16);
			ParamPxLineto[i++]=(byte)(Vel>>24);

			ParamPxLineto[i++]=(byte)Nlinea;
			ParamPxLineto[i++]=(byte)(Nlinea>>8);
			ParamPxLineto[i++]=(byte)(Nlinea>>16);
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
			
			// The arc centre comes first, Y then X, followed by the five axes, Senso, Vel and
			// Nlinea.
			ParamPxArcTo[i++]=(byte)CentroY;
			ParamPxArcTo[i++]=(byte)(CentroY>>8);
			ParamPxArcTo[i++]=(byte)(CentroY>>16);
			ParamPxArcTo[i++]=(byte)(CentroY>>24);
			
			ParamPxArcTo[i++]=(byte)CentroX;
			ParamPxArcTo[i++]=(byte)(CentroX>>8);
			ParamPxArcTo[i++]=(byte)(CentroX>>16);
			ParamPxArcTo[i++]=(byte)(CentroX>>24);

			ParamPxArcTo[i++]=(byte)Data[4];
			ParamPxArcTo[i++]=(byte)(Data[4]>>8);
			ParamPxArcTo[i++]=(byte)(Data[4]>>16);
			ParamPxArcTo[i++]=(byte)(Data[4]>>24);

			ParamPxArcTo[i++]=(byte)Data[3];
			ParamPxArcTo[i++]=(byte)(Data[3]>>8);
			ParamPxArcTo[i++]=(byte)(Data[3]>>16);
			ParamPxArcTo[i++]=(byte)(Data[3]>>24);
			
			ParamPxArcTo[i++]=(byte)Data[2];
			ParamPxArcTo[i++]=(byte)(Data[2]>>8);
			ParamPxArcTo[i++]=(byte)(Data[2]>>16);
			ParamPxArcTo[i++]=(byte)(Data[2]>>24);
			
			ParamPxArcTo[i++]=(byte)Data[1];
			ParamPxArcTo[i++]=(byte)(Data[1]>>8);
			ParamPxArcTo[i++]=(byte)(Data[1]>>16);
			ParamPxArcTo[i++]=(byte)(Data[1]>>24);
			
			ParamPxArcTo[i++]=(byte)Data[0];
			ParamPxArcTo[i++]=(byte)(Data[0]>>8);
			ParamPxArcTo[i++]=(byte)(Data[0]>>16);
			ParamPxArcTo[i++]=(byte)(Data[0]>>24);

			// Senso is zero-padded into a full slot like Ferma.
			ParamPxArcTo[i++]=Senso;
			ParamPxArcTo[i++]=0;
			ParamPxArcTo[i++]=0;
			ParamPxArcTo[i++]=0;
			
			ParamPxArcTo[i++]=(byte)Vel;
			ParamPxArcTo[i++]=(byte)(Vel>>8);
			ParamPxArcTo[i++]=(byte)(Vel>>16);
			ParamPxArcTo[i++]=(byte)(Vel>>24);

			ParamPxArcTo[i++]=(byte)Nlinea;
			ParamPxArcTo[i++]=(byte)(Nlinea>>8);
			ParamPxArcTo[i++]=(byte)(Nlinea>>16);
			ParamPxArcTo[i++]=(byte)(Nlinea>>24);

			// Same _BufferCnc hand-off as Px_MoveTo.
			if (MyMaster._BufferCnc==1)
			{
				Ret=MyMaster.GetLink.GetVeryLink.CallIfs(MyMaster.GetLink.MyCpu.GetMyFixed.PxArcto,1,NparPxArcTo,ParamPxArcTo,TypeParam);								
				return MyMaster.GetValRet(Ret[0]);
			}
			else
			{
				MyMaster.GetLink.GetVeryLink.CallIfs(MyMaster.GetLink.MyCpu.GetMyFixed.PxArcto,0,NparPxArcTo,ParamPxArcTo,TypeParam);								
				MyMaster._BufferCnc--;
				return 1;
			}
		}

		public byte Px_Preset(int [] Data)
		{						
			byte Ret;
			byte []Ret1;
			int i=0;
			// A new 20-byte buffer each call, holding only the five axes, so Preset does not
			// depend on SetInitBuffer.
			var param=new byte[BASE];
			
			param[i++]=(byte)Data[4];
			param[i++]=(byte)(Data[4]>>8);
			param[i++]=(byte)(Data[4]>>16);
			param[i++]=(byte)(Data[4]>>24);

			param[i++]=(byte)Data[3];
			param[i++]=(byte)(Data[3]>>8);
			param[i++]=(byte)(Data[3]>>16);
			param[i++]=(byte)(Data[3]>>24);
			
			param[i++]=(byte)Data[2];
			param[i++]=(byte)(Data[2]>>8);
			param[i++]=(byte)(Data[2]>>16);
			param[i++]=(byte)(Data[2]>>24);
			
			param[i++]=(byte)Data[1];
			param[i++]=(byte)(Data[1]>>8);
			param[i++]=(byte)(Data[1]>>16);
			param[i++]=(byte)(Data[1]>>24);
			
			param[i++]=(byte)Data[0];
			param[i++]=(byte)(Data[0]>>8);
			param[i++]=(byte)(Data[0]>>16);
			param[i++]=(byte)(Data[0]>>24);
			
			// The fixed count 5 matches the five axis slots with no line number; the raw first
			// reply byte is returned.
			Ret1=MyMaster.GetLink.GetVeryLink.CallIfs(MyMaster.GetLink.MyCpu.GetMyFixed.PxPreset,1,5,param,TypeParam);	
			Ret=Ret1[0];			
			
			return Ret;
		}
	}
}

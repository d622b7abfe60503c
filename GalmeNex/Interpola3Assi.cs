/*
 * Packs three-axis motion, probe and preset commands into byte records and hands them to CallIfs
 * with a function id from GetMyFixed. Ints are written as four little-endian bytes, with axis
 * values from Data[2] down to Data[0]. Byte arguments are padded to a four-byte field.
 * SetInitBuffer must run before Px_MoveTo, Px_Acq, Px_LineTo or Px_ArcTo, because those methods
 * fill buffers that only it allocates. Motion calls share the _BufferCnc counter on Master, which
 * decides whether a reply is read and is lowered when it is not.
 */
using System;

namespace GalmeNex
{
	public class Interpola3Assi:Iinterpola
	{
		private byte[] ParamPxMoveTo;
		private byte[] ParamPxLineto;
		private byte[] ParamPxAcq;
		private byte[] ParamPxArcTo;
		/// <summary>
		/// Type code per field, all 4 at start; the methods below only reset slots to 4.
		/// </summary>
		private byte[] TypeParam=new byte[15];
		/// <summary>
		/// Counts before SetInitBuffer; each gains one there.
		/// </summary>
		private byte NparPxMoveTo=5;
		private byte NparPxLineto=4;
		private byte NparPxAcq=3;
		private byte NparPxArcTo=7;
		private Master MyMaster;
		/// <summary>
		/// Three four-byte axis fields; used only for the Px_Preset array.
		/// </summary>
		private const int BASE=12;
		public Interpola3Assi(Master Ms)
		{
			MyMaster=Ms;
			for (int i=0;i<TypeParam.Length;i++)TypeParam[i]=4;
		}
		/// <summary>
		/// Sizes give one four-byte field per parameter: 24 bytes is six for MoveTo (three axes,
		/// Ferma, Vel, Nlinea), 20 is five for LineTo, 16 is four for Acq and 32 is eight for
		/// ArcTo. After the increment the counts agree: 5→6, 4→5, 3→4, 7→8.
		/// </summary>
		public void SetInitBuffer()
		{
			ParamPxMoveTo=new byte[24];
			ParamPxLineto=new byte[20];
			ParamPxAcq=new byte[16];
			ParamPxArcTo=new byte[32];
			NparPxMoveTo++;NparPxLineto++;NparPxAcq++;NparPxArcTo++;
		}
		public byte Px_MoveTo(int Vel,byte Ferma,int[] Data,int Nlinea)
		{
			// A target refused by CrLimit returns 0 with nothing sent.
			if (!MyMaster.GetLink.MyCpu.CrLimit(Data)) return 0;
			byte[] Buffer;
			int Cnt=0;
			// Index 3 is the Ferma field, after Data[2], Data[1] and Data[0]; it is written as 4
			// before and after the call.
			TypeParam[3]=4;
			ParamPxMoveTo[Cnt++]=(byte)Data[2];
			ParamPxMoveTo[Cnt++]=(byte)(Data[2]>>8);
			ParamPxMoveTo[Cnt++]=(byte)(Data[2]>>16);
			ParamPxMoveTo[Cnt++]=(byte)(Data[2]>>24);
			ParamPxMoveTo[Cnt++]=(byte)Data[1];
			ParamPxMoveTo[Cnt++]=(byte)(Data[1]>>8);
			ParamPxMoveTo[Cnt++]=(byte)(Data[1]>>16);
			ParamPxMoveTo[Cnt++]=(byte)(Data[1]>>24);
			ParamPxMoveTo[Cnt++]=(byte)Data[0];
			ParamPxMoveTo[Cnt++]=(byte)(Data[0]>>8);
			ParamPxMoveTo[Cnt++]=(byte)(Data[0]>>16);
			ParamPxMoveTo[Cnt++]=(byte)(Data[0]>>24);
			ParamPxMoveTo[Cnt++]=Ferma;
			ParamPxMoveTo[Cnt++]=0;
			ParamPxMoveTo[Cnt++]=0;
			ParamPxMoveTo[Cnt++]=0;
			ParamPxMoveTo[Cnt++]=(byte)Vel;
			ParamPxMoveTo[Cnt++]=(byte)(Vel>>8);
			ParamPxMoveTo[Cnt++]=(byte)(Vel>>16);
			ParamPxMoveTo[Cnt++]=(byte)(Vel>>24);
			ParamPxMoveTo[Cnt++]=(byte)Nlinea;
			ParamPxMoveTo[Cnt++]=(byte)(Nlinea>>8);
			ParamPxMoveTo[Cnt++]=(byte)(Nlinea>>16);
			ParamPxMoveTo[Cnt++]=(byte)(Nlinea>>24);
			
			// Example with _BufferCnc at 2: this call sends with 0, lowers the counter to 1 and
			// returns 1. The next call sends with 1 and returns GetValRet of the first reply byte.
			if (MyMaster._BufferCnc==1)
			{
				Buffer=MyMaster.GetLink.GetVeryLink.CallIfs(MyMaster.GetLink.MyCpu.GetMyFixed.PxMoveto,1,NparPxMoveTo,ParamPxMoveTo,TypeParam);
				TypeParam[3]=4;
				return MyMaster.GetValRet(Buffer[0]);
			}
			else
			{
				MyMaster.GetLink.GetVeryLink.CallIfs(MyMaster.GetLink.MyCpu.GetMyFixed.PxMoveto,0,NparPxMoveTo,ParamPxMoveTo,TypeParam);
				TypeParam[3]=4;
				MyMaster._BufferCnc--;
				return 1;
			}
		}
		/// <summary>
		/// Skips CrLimit and the counter, always sends with 1, and returns the first reply byte
		/// without GetValRet.
		/// </summary>
		public byte Px_Acq(int[] Data)
		{
			byte Rit;
			int Cnt=0;
			byte [] Buffer;
			ParamPxAcq[Cnt++]=(byte)Data[2];
			ParamPxAcq[Cnt++]=(byte)(Data[2]>>8);
			ParamPxAcq[Cnt++]=(byte)(Data[2]>>16);
			ParamPxAcq[Cnt++]=(byte)(Data[2]>>24);
			ParamPxAcq[Cnt++]=(byte)Data[1];
			ParamPxAcq[Cnt++]=(byte)(Data[1]>>8);
			ParamPxAcq[Cnt++]=(byte)(Data[1]>>16);
			ParamPxAcq[Cnt++]=(byte)(Data[1]>>24);
			ParamPxAcq[Cnt++]=(byte)Data[0];
			ParamPxAcq[Cnt++]=(byte)(Data[0]>>8);
			ParamPxAcq[Cnt++]=(byte)(Data[0]>>16);
			ParamPxAcq[Cnt++]=(byte)(Data[0]>>24);
			// The fourth field is the line number currently held in MyCpu.NlineaEsec.
			ParamPxAcq[Cnt++]=(byte)MyMaster.GetLink.MyCpu.NlineaEsec;
			ParamPxAcq[Cnt++]=(byte)(MyMaster.GetLink.MyCpu.NlineaEsec>>8);
			ParamPxAcq[Cnt++]=(byte)(MyMaster.GetLink.MyCpu.NlineaEsec>>16);
			ParamPxAcq[Cnt++]=(byte)(MyMaster.GetLink.MyCpu.NlineaEsec>>24);
			Buffer=MyMaster.GetLink.GetVeryLink.CallIfs(MyMaster.GetLink.MyCpu.GetMyFixed.PxAcq,1,NparPxAcq,ParamPxAcq,TypeParam);
			Rit=Buffer[0];
			return Rit;
		}
		
		/// <summary>
		/// Five fields: three axes, Vel and Nlinea. The counter rule is the same as Px_MoveTo's,
		/// but no type slot is touched.
		/// </summary>
		public byte Px_LineTo(int Vel,int[] Data,int Nlinea)
		{
			if (!MyMaster.GetLink.MyCpu.CrLimit(Data)) return 0;
			byte[] Buffer;int Cnt=0;

			ParamPxLineto[Cnt++]=(byte)Data[2];
			ParamPxLineto[Cnt++]=(byte)(Data[2]>>8);
			ParamPxLineto[Cnt++]=(byte)(Data[2]>>16);
			ParamPxLineto[Cnt++]=(byte)(Data[2]>>24);
			ParamPxLineto[Cnt++]=(byte)Data[1];
			ParamPxLineto[Cnt++]=(byte)(Data[1]>>8);
			ParamPxLineto[Cnt++]=(byte)(Data[1]>>16);
			ParamPxLineto[Cnt++]=(byte)(Data[1]>>24);
			ParamPxLineto[Cnt++]=(byte)Data[0];
			ParamPxLineto[Cnt++]=(byte)(Data[0]>>8);
			ParamPxLineto[Cnt++]=(byte)(Data[0]>>16);
			ParamPxLineto[Cnt++]=(byte)(Data[0]>>24);
			ParamPxLineto[Cnt++]=(byte)Vel;
			ParamPxLineto[Cnt++]=(byte)(Vel>>8);
			ParamPxLineto[Cnt++]=(byte)(Vel>>16);
			ParamPxLineto[Cnt++]=(byte)(Vel>>24);
			ParamPxLineto[Cnt++]=(byte)Nlinea;
			ParamPxLineto[Cnt++]=(byte)(Nlinea>>8);
			ParamPxLineto[Cnt++]=(byte)(Nlinea>>16);
			ParamPxLineto[Cnt++]=(byte)(Nlinea>>24);
			
			// Counter at 1 means read the reply; any other value sends with 0, decrements the
			// counter and reports 1.
			if (MyMaster._BufferCnc==1)
			{
				Buffer=MyMaster.GetLink.GetVeryLink.CallIfs(MyMaster.GetLink.MyCpu.GetMyFixed.PxLineto,1,NparPxLineto,ParamPxLineto,TypeParam);
				return MyMaster.GetValRet(Buffer[0]);
			}
			else
			{
				MyMaster.GetLink.GetVeryLink.CallIfs(MyMaster.GetLink.MyCpu.GetMyFixed.PxLineto,0,NparPxLineto,ParamPxLineto,TypeParam);
				MyMaster._BufferCnc--;
				return 1;
			}
		}
		/// <summary>
		/// The record begins with CentroY then CentroX, followed by the three axes, Senso, Vel and
		/// Nlinea.
		/// </summary>
		public byte Px_ArcTo(int Vel,byte Senso,int[] Data,int CentroX,int CentroY,int Nlinea)
		{
			if (!MyMaster.GetLink.MyCpu.CrLimit(Data)) return 0;
			byte[] Buffer;int Cnt=0;
			
			// Index 5 is the Senso field, the sixth field in the record.
			TypeParam[5]=4;
			ParamPxArcTo[Cnt++]=(byte)CentroY;
			ParamPxArcTo[Cnt++]=(byte)(CentroY>>8);
			ParamPxArcTo[Cnt++]=(byte)(CentroY>>16);
			ParamPxArcTo[Cnt++]=(byte)(CentroY>>24);
			ParamPxArcTo[Cnt++]=(byte)CentroX;
			ParamPxArcTo[Cnt++]=(byte)(CentroX>>8);
			ParamPxArcTo[Cnt++]=(byte)(CentroX>>16);
			ParamPxArcTo[Cnt++]=(byte)(CentroX>>24);
			ParamPxArcTo[Cnt++]=(byte)Data[2];
			ParamPxArcTo[Cnt++]=(byte)(Data[2]>>8);
			ParamPxArcTo[Cnt++]=(byte)(Data[2]>>16);
			ParamPxArcTo[Cnt++]=(byte)(Data[2]>>24);
			ParamPxArcTo[Cnt++]=(byte)Data[1];
			ParamPxArcTo[Cnt++]=(byte)(Data[1]>>8);
			ParamPxArcTo[Cnt++]=(byte)(Data[1]>>16);
			ParamPxArcTo[Cnt++]=(byte)(Data[1]>>24);
			ParamPxArcTo[Cnt++]=(byte)Data[0];
			ParamPxArcTo[Cnt++]=(byte)(Data[0]>>8);
			ParamPxArcTo[Cnt++]=(byte)(Data[0]>>16);
			ParamPxArcTo[Cnt++]=(byte)(Data[0]>>24);
			ParamPxArcTo[Cnt++]=Senso;
			ParamPxArcTo[Cnt++]=0;
			ParamPxArcTo[Cnt++]=0;
			ParamPxArcTo[Cnt++]=0;
			ParamPxArcTo[Cnt++]=(byte)Vel;
			ParamPxArcTo[Cnt++]=(byte)(Vel>>8);
			ParamPxArcTo[Cnt++]=(byte)(Vel>>16);
			ParamPxArcTo[Cnt++]=(byte)(Vel>>24);
			ParamPxArcTo[Cnt++]=(byte)Nlinea;
			ParamPxArcTo[Cnt++]=(byte)(Nlinea>>8);
			ParamPxArcTo[Cnt++]=(byte)(Nlinea>>16);
			ParamPxArcTo[Cnt++]=(byte)(Nlinea>>24);
			// Same counter rule as the other motion methods; slot 5 is set back to 4 on both
			// paths.
			if (MyMaster._BufferCnc==1)
			{
				Buffer=MyMaster.GetLink.GetVeryLink.CallIfs(MyMaster.GetLink.MyCpu.GetMyFixed.PxArcto,1,NparPxArcTo,ParamPxArcTo,TypeParam);
				TypeParam[5]=4;
				return MyMaster.GetValRet(Buffer[0]);
			}
			else
			{
				MyMaster.GetLink.GetVeryLink.CallIfs(MyMaster.GetLink.MyCpu.GetMyFixed.PxArcto,0,NparPxArcTo,ParamPxArcTo,TypeParam);
				TypeParam[5]=4;
				MyMaster._BufferCnc--;
				return 1;

			}
		}
		/// <summary>
		/// Allocates a new 12-byte array per call holding the three axes and sends a fixed count of
		/// 3, so it does not depend on SetInitBuffer. It returns the first reply byte unchanged.
		/// </summary>
		public byte Px_Preset(int[] Data)
			
		{
			byte Rit;byte [] Buffer;int Cnt=0;
			byte[] Param=new Byte[BASE];
			Param[Cnt++]=(byte)Data[2];
			Param[Cnt++]=(byte)(Data[2]>>8);
			Param[Cnt++]=(byte)(Data[2]>>16);
			Param[Cnt++]=(byte)(Data[2]>>24);
			Param[Cnt++]=(byte)Data[1];
			Param[Cnt++]=(byte)(Data[1]>>8);
			Param[Cnt++]=(byte)(Data[1]>>16);
			Param[Cnt++]=(byte)(Data[1]>>24);
			Param[Cnt++]=(byte)Data[0];
			Param[Cnt++]=(byte)(Data[0]>>8);
			Param[Cnt++]=(byte)(Data[0]>>16);
			Param[Cnt++]=(byte)(Data[0]>>24);
			Buffer=MyMaster.GetLink.GetVeryLink.CallIfs(MyMaster.GetLink.MyCpu.GetMyFixed.PxPreset,1,3,Param,TypeParam);
			Rit=Buffer[0];
			return Rit;
		}


	}
}

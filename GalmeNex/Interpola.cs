/*
 * Chooses, from the axis count in the loaded configuration, which interpolation class will build
 * motion records, and sends the commands that do not depend on the axis count itself. Each public
 * method calls CallIfs on the link with a function id from GetMyFixed and returns the first byte
 * of the reply unchanged.
 */
using System;
namespace GalmeNex
{
	public class GestInterpola
	{
		private Iinterpola ClassAssi;
		private Master MyMaster;
		private byte[] TypeParam=new byte[15];
		public GestInterpola(Master Ms)
		{
			MyMaster=Ms;
			// Each of the 15 type slots is 4, and this same array goes with every call here that
			// has parameters.
			for (int i=0;i<TypeParam.Length;i++)TypeParam[i]=4;
			// Only values 2 to 9 select a class; any other value leaves ClassAssi null, and
			// GetFunc then returns null.
			switch (Ms.GetLoadConfig.Nassi)
			{
				case 2:
					ClassAssi=new Interpola2Assi(Ms);
				break;
				case 3:
					ClassAssi=new Interpola3Assi(Ms);
				break;
				case 4:
					ClassAssi=new Interpola4Assi(Ms);
				break;

				case 5:
					ClassAssi=new Interpola5Assi(Ms);
				break;
				
				case 6:
					ClassAssi=new Interpola6Assi(Ms);
				break;

				case 7:
					ClassAssi=new Interpola7Assi(Ms);
				break;
				case 8:
					ClassAssi=new Interpola8Assi(Ms);
				break;
				case 9:
					ClassAssi=new Interpola9Assi(Ms);
				break;
			}
		}

		public Iinterpola GetFunc
		{
			get{return ClassAssi;}
		}
		public byte Px_Move()
		{
			byte Rit;
			byte [] Buffer=MyMaster.GetLink.GetVeryLink.CallIfs(MyMaster.GetLink.MyCpu.GetMyFixed.PxMove,1,0,null,null);
			Rit=Buffer[0];
			return Rit;
		}

		public byte Px_SetPiano(byte Ax1,byte Ax2)
		{
			byte Rit;
			byte [] Param=new byte[8];
			// Each axis fills a four-byte slot, Ax2 first: Ax1=0 and Ax2=1 give bytes
			// 1,0,0,0,0,0,0,0, sent as two parameters.
			Param[0]=Ax2;
			Param[1]=0;
			Param[2]=0;
			Param[3]=0;
			Param[4]=Ax1;
			Param[5]=0;
			Param[6]=0;
			Param[7]=0;
			byte [] Buffer=MyMaster.GetLink.GetVeryLink.CallIfs(MyMaster.GetLink.MyCpu.GetMyFixed.PxSetPiano,1,2,Param,TypeParam);
			Rit=Buffer[0];
			return Rit;
		}

		public byte Px_Stop()
		{
			byte Rit;
			byte [] Buffer=MyMaster.GetLink.GetVeryLink.CallIfs(MyMaster.GetLink.MyCpu.GetMyFixed.PxStop,1,0,null,null);
			Rit=Buffer[0];
			return Rit;
		}
		public byte Px_Stop1()
		{
			byte Rit;
			byte [] Buffer=MyMaster.GetLink.GetVeryLink.CallIfs(MyMaster.GetLink.MyCpu.GetMyFixed.PxStop1,1,0,null,null);
			Rit=Buffer[0];
			return Rit;
		}
		public byte Px_Cmd(int Comando)
		{
			byte Rit;
			byte [] Param=new byte[4];
			// Little-endian split of Comando: 0x01020304 becomes 04,03,02,01, sent as one
			// parameter.
			Param[0]=(byte)Comando;
			Param[1]=(byte)(Comando>>8);
			Param[2]=(byte)(Comando>>16);
			Param[3]=(byte)(Comando>>24);
			byte [] Buffer=MyMaster.GetLink.GetVeryLink.CallIfs(MyMaster.GetLink.MyCpu.GetMyFixed.PxCmd,1,1,Param,TypeParam);
			Rit=Buffer[0];
			return Rit;
		}
	}
}

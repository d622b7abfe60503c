/*
 * Drives numbered positioners on the CNC through the command slots of the fixed table. Each
 * operation comes in two forms. The internal form calls Posiz, which writes the index, command
 * code and two parameters, posts the positioning command, waits on the CPU synchronisation and
 * reads the answer from the first parameter slot. The public Pos* form hands the same arguments to
 * the master's GestSyncPos instead. Positions pass through a per-positioner offset plus an
 * optional extension offset: absolute targets have them added, read positions have them
 * subtracted, relative moves ignore them, and enabling or disabling resets them.
 */
using System;

namespace GalmeNex
{
	public class FuncPosiz
	{
		private Master MyMaster;
		/// <summary>
		/// Each of the 15 entries is set to 4 by the constructor.
		/// </summary>
		private byte[] TypeParam = new byte[15];

		/// <summary>
		/// Command codes, sent as the second word of the parameter block.
		/// </summary>
		private const int CMD_ENABLE   =1;
		private const int CMD_DISABLE  =2;
		private const int CMD_ROXY     =3;
		private const int CMD_SETVEL   =4;
		private const int CMD_ABSPOS   =5;
		private const int CMD_RELPOS   =6;
		private const int CMD_STOP     =7;
		private const int CMD_PRESET   =8;
		private const int CMD_STATUS   =9;
		private const int CMD_READPOST =10;
		private const int CMD_READPOSR =11;
		/* Status */
		private int ENABLE  =1;
		private int HOMING  =2;
		private int MOVE    =4;
		private int ALARM   =8;

		public FuncPosiz(Master My)
		{
			MyMaster = My;
			for (int i=0; i<TypeParam.Length; i++) TypeParam[i] = 4;
		}

		public int NumberOfPosit
		{
			// Taken from the fixed table's positioner count, which is zero when AllocAddr fell
			// back.
			get { return MyMaster.GetLink.MyCpu.MyFixed.NumberPosiz; }
		}

		internal int EnableDisable(int Npos,bool Stato)
		{
			// The offsets are cleared before the command is sent, so position reads after enabling
			// or disabling give raw device values.
			MyMaster.GetLink.MyCpu.MyPosiz[Npos].Offset = 0;
			if (MyMaster.MyExtension != null) MyMaster.MyExtension.PosizResetAllOffset(Npos);
			if (!Stato) return this.Posiz(Npos,CMD_DISABLE,0,0);
			else return this.Posiz(Npos,CMD_ENABLE,0,0);
		}

		public int PosEnableDisable(int Npos,bool Stato)
		{
			MyMaster.GetLink.MyCpu.MyPosiz[Npos].Offset = 0;
			if (MyMaster.MyExtension != null) MyMaster.MyExtension.PosizResetAllOffset(Npos);
			if (!Stato) return this.PosizSync(Npos,CMD_DISABLE,0,0);
			else return this.PosizSync(Npos,CMD_ENABLE,0,0);
		}

		internal int StartHoming(int Npos)
		{
			return this.Posiz(Npos,CMD_ROXY,0,0);
		}

		public int PosStartHoming(int Npos)
		{
			return this.PosizSync(Npos,CMD_ROXY,0,0);
		}

		internal int SetVel(int Npos,int Vel)
		{
			return this.Posiz(Npos,CMD_SETVEL,Vel,0);
		}
		public int PosSetVel(int Npos,int Vel)
		{
			return this.PosizSync(Npos,CMD_SETVEL,Vel,0);
		}

		internal int StopMov(int Npos)
		{
			return this.Posiz(Npos,CMD_STOP,0,0);	
		}

		public int PosStopMov(int Npos)
		{
			return this.PosizSync(Npos,CMD_STOP,0,0);	
		}
		
		internal int Preset(int	Npos,int Quota)
		{
			return this.Posiz(Npos,CMD_PRESET,Quota,0);
		}
		
		public int PosPreset(int Npos,int Quota)
		{
			return this.PosizSync(Npos,CMD_PRESET,Quota,0);
		}
		
		internal int ReadPosT(int Npos)
		{
			// Subtracts the local and extension offsets from the device value. With an offset of
			// 100, no extension and a device value of 1500, the result is 1400.
			int Ret = this.Posiz(Npos,CMD_READPOST,0,0);
			Ret -= MyMaster.GetLink.MyCpu.MyPosiz[Npos].Offset;
			if (MyMaster.MyExtension != null) Ret -= MyMaster.MyExtension.PosizReadOffset(Npos);
			return Ret;
		}

		public int PosReadPosT(int Npos)
		{
			int Ret = this.PosizSync(Npos,CMD_READPOST,0,0);
			Ret -= MyMaster.GetLink.MyCpu.MyPosiz[Npos].Offset;
			if (MyMaster.MyExtension != null) Ret -= MyMaster.MyExtension.PosizReadOffset(Npos);
			return Ret;
		}

		internal int ReadPosR(int Npos)
		{
			int Ret = this.Posiz(Npos,CMD_READPOSR,0,0);
			Ret -= MyMaster.GetLink.MyCpu.MyPosiz[Npos].Offset;
			if (MyMaster.MyExtension != null) Ret -= MyMaster.MyExtension.PosizReadOffset(Npos);
			return Ret;
		}

		public int PosReadPosR(int Npos)
		{
			int Ret = this.PosizSync(Npos,CMD_READPOSR,0,0);
			Ret -= MyMaster.GetLink.MyCpu.MyPosiz[Npos].Offset;
			if (MyMaster.MyExtension != null) Ret -= MyMaster.MyExtension.PosizReadOffset(Npos);
			return Ret;
		}

		internal int StatusWord(int Npos)
		{
			return this.Posiz(Npos,CMD_STATUS,0,0);
		}

		public int PosStatusWord(int Npos)
		{
			return this.PosizSync(Npos,CMD_STATUS,0,0);
		}

		internal bool IsEnable(int Npos)
		{
			int a=StatusWord(Npos);
			// Tests only the ENABLE bit; other bits in the word do not affect the result.
			if ((a&ENABLE)==ENABLE) return true;
			else return false;
		}
		public bool PosIsEnable(int Npos)
		{
			int a=PosStatusWord(Npos);
			if ((a&ENABLE)==ENABLE) return true;
			else return false;
		}

		internal bool IsHoming(int Npos)
		{
			int a=StatusWord(Npos);
			if ((a&HOMING)==HOMING) return true;
			else return false;
		}
		public bool PosIsHoming(int Npos)
		{
			int a=PosStatusWord(Npos);
			if ((a&HOMING)==HOMING) return true;
			else return false;
		}
		
		internal bool IsMove(int Npos)
		{
			int a=StatusWord(Npos);
			if ((a&MOVE)==MOVE) return false;
			else return true;
		}
		public bool PosIsMove(int Npos)
		{
			int a=PosStatusWord(Npos);
			if ((a&MOVE)==MOVE) return false;
			else return true;
		}

		internal bool IsAllarm(int Npos)
		{
			int a=StatusWord(Npos);
			if ((a&ALARM)==ALARM) return true;
			else return false;
		}
		public bool PosIsAllarm(int Npos)
		{
			int a=PosStatusWord(Npos);
			if ((a&ALARM)==ALARM) return true;
			else return false;
		}

		/// <summary>
		/// For absolute moves the offsets are added back, so a target of 1400 with an offset of 100
		/// sends 1500, matching the value that ReadPosT turns back into 1400. Relative moves send
		/// Pos unchanged.
		/// </summary>
		internal int SetPos(int Npos,int Pos,bool Abs)
		{
			if (Abs)
			{
				Pos += MyMaster.GetLink.MyCpu.MyPosiz[Npos].Offset;
				if (MyMaster.MyExtension != null) Pos += MyMaster.MyExtension.PosizReadOffset(Npos);
				return this.Posiz(Npos,CMD_ABSPOS,Pos,0);
			}
			else return this.Posiz(Npos,CMD_RELPOS,Pos,0);
		}

		public int PosSetPos(int Npos,int Pos,bool Abs)
		{
			if (Abs)
			{
				Pos += MyMaster.GetLink.MyCpu.MyPosiz[Npos].Offset;
				if (MyMaster.MyExtension != null) Pos += MyMaster.MyExtension.PosizReadOffset(Npos);
				return this.PosizSync(Npos,CMD_ABSPOS,Pos,0);
			}
			else return this.PosizSync(Npos,CMD_RELPOS,Pos,0);
		}

		/// <summary>
		/// Changes only the local offset, without sending anything; the next read or absolute move
		/// uses it, and the extension offset is left as it is.
		/// </summary>
		public void PosSetOffset(int Npos,int Offset)
		{
			MyMaster.GetLink.MyCpu.MyPosiz[Npos].Offset = Offset;
		}

		private int PosizSync(int Idx,int Cmd,int Par1,int Par2)
		{
			return MyMaster.GetCommand.GestSyncPos(Idx,Cmd,Par1,Par2);
		}

		/// <summary>
		/// The order matters. The block of index, command, Par1 and Par2 fills the four slots
		/// starting at AddrCmdPar1, the command code is written after it, and the wait follows. The
		/// result is then read from the same first slot that held the index.
		/// </summary>
		internal int Posiz(int Idx,int Cmd,int Par1,int Par2)
		{
			int[] vet=new int[4];
			vet[0]=Idx;
			vet[1]=Cmd;
			vet[2]=Par1;
			vet[3]=Par2;
			MyMaster.GetLink.GetVeryLink.WriteInt32Memory(MyMaster.GetLink.MyCpu.GetMyFixed.AddrCmdPar1,4,vet);
			MyMaster.GetLink.GetVeryLink.WriteInt32(MyMaster.GetLink.MyCpu.GetMyFixed.AddrCmd,Gest.GestCommand.GEST_POS);
			try
			{
				MyMaster.GetLink.MyCpu.MyCommand.Syncronyze(false,"POSIZ");
			}
			catch(Exception Err)
			{
				throw new Exception(Err.Message);
			}
			return MyMaster.GetLink.GetVeryLink.ReadInt32(MyMaster.GetLink.MyCpu.GetMyFixed.AddrCmdPar1);			
		}
	}
}

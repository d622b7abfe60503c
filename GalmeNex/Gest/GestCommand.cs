using System;
using MelleTia;
namespace GalmeNex.Gest
{
	/// <summary>
	/// Описание: Некоторые команды
	/// </summary>
	public class GestCommand 
	{
		public GestCommand(Master My)
		{
			this.MyMaster=My;
		}

		#region Commands DApi
		/// <summary>
		/// Preserva Zero a posizione assoluta enc.... Ritorna indietro fino a quando incontra cambio
		/// di segnale, e spunta start...
		/// </summary>
		/// <param name="Axis">axis from 0 to 7</param>
		public void PreserAbsoluteEnc(int Axis)
		{
			object locker=_locker;
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1,Axis);
				MyMaster.GetLink.WriteCommand(MyMaster.GetFixedVar.AddrCmd,PRESETABSENC);
				Syncronyze("PreserAbsoluteEnc()");
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}

		/// <summary>
		/// Return set point Spindle encoder
		/// </summary>
		public int ReadSpindleVal()
		{
			return MyMaster.GetLink.MyCpu.MyCommand._LastSpindleValue;
		}
		#endregion
		#region G43
		internal StruParamExtG43 ParamExtG43;  
		internal struct StruParamExtG43
			{
			internal double ToolLen;
			internal int Kmode;
			internal int Axis;
			internal bool Direction;
			internal int G44Ext;
		}

		public void CommandG43(double ToolLen, int Kmode,int Axis,bool Direction)
		{
			object locker=_locker;
			System.Threading.Monitor.Enter(locker);
			try
			{
				// write in variable ParamExtG43
				ParamExtG43.ToolLen=ToolLen;
				ParamExtG43.Kmode=Kmode;
				ParamExtG43.Axis=Axis;
				ParamExtG43.Direction=Direction;

				MyMaster.GetLink.WriteCommand(MyMaster.GetFixedVar.AddrCmd,EXT_G43);
				Syncronyze("CommandG43()");
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd,0);
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}
		public void CommandG44(int G44Ext)
		{
			object locker=_locker;
			System.Threading.Monitor.Enter(locker);
			try
			{
				ParamExtG43.G44Ext=G44Ext;
				MyMaster.GetLink.WriteCommand(MyMaster.GetFixedVar.AddrCmd,EXT_G44);
				Syncronyze("CommandG44()");
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd,0);
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}
		public void CommandG81(int G81Par)
		{
			object locker=_locker;
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1,G81Par);
				MyMaster.GetLink.WriteCommand(MyMaster.GetFixedVar.AddrCmd,EXT_G81);
				Syncronyze("CommandG81()");
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd,0);
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}
		#endregion

		#region Spindle (Auxliara 3)
		/// <summary>
		/// Write spindle con rapporto (decimale)
		/// </summary>
		public void WriteSpindleVal(int _Val)
		{
			object locker=_locker;
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1,_Val);
				MyMaster.GetLink.WriteCommand(MyMaster.GetFixedVar.AddrCmd,WRITE_SPINDLE_VAL);
				Syncronyze("WriteSpindle()");
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd,0);
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}
		public int ReadSpindleOw()
		{
			object locker=_locker;
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd,READ_SPINDLE_OW);
				Syncronyze("ReadSpindleOw()");
				int Res_=MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
				return Res_;
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}
		public void WriteSpindleOw(int _Val)
		{	
			object locker=_locker;
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1,_Val);	
				MyMaster.GetLink.WriteCommand(MyMaster.GetFixedVar.AddrCmd,WRITE_SPINDLE_OW);
				Syncronyze("WriteSpindleOw()");
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd,0);
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}
		#endregion

		#region Read/Write memory variable CN
		/// <summary>
		/// Leggi byte dalla memoria variabile del CN.... Max Lunghezza vettore
		/// assoluto da inizio memoria CN (32*1024) se L= 0 ritorna 1 valore il 
		/// tipo piu piccolo ovvero Bit.
		/// </summary>
		public byte[] ReadByteCncMemory(int Addr, int Len)
		{
			object locker=_locker;
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1,Addr);
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar2,Len);
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar3,0);
				MyMaster.GetLink.WriteCommand(MyMaster.GetFixedVar.AddrCmd,READ_CNC_MEMORY);
				Syncronyze("ReadByteCncMemory()");
				return ReadCncMemB; // read memory varie
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}
		/// <summary>
		/// Leggi int32 dalla memoria variabile del CN.... Max Lunghezza vettore
		/// assoluto da inizio memoria CN (32*1024) 
		/// </summary>
		public int[] ReadInt32CncMemory(int Addr, int Len)
		{
			object locker=_locker;
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1,Addr);
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar2,Len);
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar3,1);
				MyMaster.GetLink.WriteCommand(MyMaster.GetFixedVar.AddrCmd,READ_CNC_MEMORY);
				Syncronyze("ReadInt32CncMemory("+Addr.ToString()+","+Len.ToString()+")");
				return ReadCncMemL; // read memory varie
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}
		/// <summary>
		/// Leggi Int16 dalla memoria variabile del CN,... lunghezza massima
		/// assoluta dall'inizio della mermoria del CN(32*1024)
		/// </summary>
		public short[] ReadInt16CncMemory(int Addr, int Len)
		{
			object locker=_locker;
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1,Addr);
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar2,Len);
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar3,2);
				MyMaster.GetLink.WriteCommand(MyMaster.GetFixedVar.AddrCmd,READ_CNC_MEMORY);
				Syncronyze("ReadInt32CncMemory("+Addr.ToString()+","+Len.ToString()+")");
				return ReadCncMemI16; // read memory varie
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}
		/// <summary>
		/// Scrivi Byte nella memoria variabile del Cn... Max Lunga consentita (32K)
		/// </summary>
		public void WriteByteCncMemory(int Addr, byte[] Data)
		{
			if (Data==null) 	{
				throw new Exception("no data array..");
			}
			object locker=_locker;
			System.Threading.Monitor.Enter(locker);
			try
			{
				ReadCncMemB=new byte[Data.Length];
				Data.CopyTo(ReadCncMemB,0);
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1,Addr);
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar2,0);
				MyMaster.GetLink.WriteCommand(MyMaster.GetFixedVar.AddrCmd,WRITE_CNC_MEMORY);
				Syncronyze("WriteByteCncMemory("+Addr.ToString()+")");
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}
		/// <summary>
		/// Scrivi int32 nella memoria variabile del Cn... Max Lunga consentita (32K)
		/// </summary>
		public void WriteInt32CncMemory(int Addr, int[] Data)
		{
			if (Data==null) 	{
				throw new Exception("no data array..");
			}
			object locker=_locker;
			
			System.Threading.Monitor.Enter(locker);
			try
			{
				ReadCncMemL=new int[Data.Length];
				Data.CopyTo(ReadCncMemL,0);
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1,Addr);
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar2,1);
				MyMaster.GetLink.WriteCommand(MyMaster.GetFixedVar.AddrCmd,WRITE_CNC_MEMORY);
				Syncronyze("WriteInt32CncMemory("+Addr.ToString());
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}
		/// <summary>
		/// Scrivi int16 nella memoria variabile del Cn... Max Lunga consentita (32K)
		/// </summary>
		public void WriteInt16CncMemory(int Addr, short[] Data)
		{
			if (Data==null) 	{
				throw new Exception("no data array..");
			}
			object locker=_locker;
			
			System.Threading.Monitor.Enter(locker);
			try
			{
				ReadCncMemI16=new short[Data.Length];
				Data.CopyTo(ReadCncMemI16,0);
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1,Addr);
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar2,2);
				MyMaster.GetLink.WriteCommand(MyMaster.GetFixedVar.AddrCmd,WRITE_CNC_MEMORY);
				Syncronyze("WriteInt32CncMemory("+Addr.ToString());
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}
		/// <summary>
		/// Viene effettuato uno spostamento  di un asse Muovi Asse
		/// </summary>
		/// <param name="Quota">Quota di spostamento</param>
		/// <param name="QualeAsse">Numero dell'asse compreso tra 0 e 7</param>
		public void MuoviAsse(int Quota, int QualeAsse)
		{
			object locker=_locker;
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1,Quota);
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar2,QualeAsse);
				MyMaster.GetLink.WriteCommand(MyMaster.GetFixedVar.AddrCmd,MUOVI_ASSE);
				Syncronyze("MuoviAsse("+Quota.ToString()+","+QualeAsse.ToString()+")");
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}
		#endregion

		#region Potenziometro, Abs/Rel, Shift, IoMask, MachMap
		/// <summary>
		/// Regime di potenziometro velocità gestito da CN
		/// </summary>
		public int EnableExtPot
		{
			get
			{
				if (MyMaster.MyInterface.StatusCn.IsStatusPotVper)
					return 1;
				else
					return 0;
			}
			set
			{
				object locker=_locker;
				
				System.Threading.Monitor.Enter(locker);
				try
				{
					MyMaster.Enabled=false;
					MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1,value);
					MyMaster.GetLink.WriteCommand(MyMaster.GetFixedVar.AddrCmd,POT_VPER);
					Syncronyze("EnableExtPot");
				}
				finally
				{
					System.Threading.Monitor.Exit(locker);
				}
			}
		}

		/// <summary>
		/// Gestione della quota assoluta/relativa
		/// </summary>
		public bool AbsRel
		{
			get
			{
				return MyMaster.MyInterface.StatusCn.IsAbsRel;
			}
			set
			{
				object locker=_locker;
				
				System.Threading.Monitor.Enter(locker);
				try
				{
					int Npar;
					if (value==false)
						Npar=0;
					else
						Npar=1;
					MyMaster.Enabled=false;
					MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1,Npar);
					MyMaster.GetLink.WriteCommand(MyMaster.GetFixedVar.AddrCmd,ABS_REL);
					Syncronyze("AbsRel");
				}
				finally
				{
					System.Threading.Monitor.Exit(locker);
				}
			}
		}

		/// <summary>
		/// Shift della quota di un asse
		/// </summary>
		/// <param name="Axis">axis 0..n</param>
		/// <param name="ValShift">value to shift</param>
		public void SetShiftAxis(int Axis,double ValShift)
		{
			object locker=_locker;
			
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1,Axis);
				ValShift=ValShift*MyMaster.GetLink.MyCpu.ResQuote;
				int Nval=Convert.ToInt32(ValShift);
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar2,Nval);
				MyMaster.GetLink.WriteCommand(MyMaster.GetFixedVar.AddrCmd,SET_SHIFT_AXIS);
				Syncronyze("SET_SHIFT_AXIS");
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}

		/// <summary>
		/// Setta o cancella i bit di emergenza
		/// </summary>
		/// <param name="NrBit">nbit</param>
		/// <param name="Stato">true/false</param>
		/// <param name="Action">SAME=0, ABORT=1, IMMED=2</param>
		public void SetIoMask(int NrBit,bool Stato,int Action)
		{
			object locker=_locker;
			
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1,NrBit);
				if (Stato)
					MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar2,1);
				else
					MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar2,0);
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar3,Action);
				MyMaster.GetLink.WriteCommand(MyMaster.GetFixedVar.AddrCmd,SET_IOMASK);
				Syncronyze("SET_IOMASK");
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}

		/// <summary>
		/// Comando mach map
		/// </summary>
		public void SetMachMap()
		{
			object locker=_locker;
			
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.GetLink.WriteCommand(MyMaster.GetFixedVar.AddrCmd,SET_MACH_MAP);
				Syncronyze("SET_MACH_MAP");
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}
		#endregion

		#region EsecuzioneCn
		/// <summary>
		/// Viene eseguita la command run program
		/// </summary>
		public void RunProg()
		{
			object locker=_locker;
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd,RUN_PROG);	
				Syncronyze("RunProg()");
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}
		/// <summary>
		/// Viene eseguita la command stop program
		/// </summary>
		public void StopProg()
		{
			object locker=_locker;
			
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.GetLink.MyCpu.MyUsAfc.MyPxInterp.ForceStop=true;
				MyMaster.GetLink.MyCpu.MyUsTimeCalc.CalcPxInterp.ForceStop=true;
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd,STOP_PROG);	
				Syncronyze("StopProg()");
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}
		/// <summary>
		/// Viene eseguita la command pause program
		/// </summary>
		public void PauseProg()
		{
			object locker=_locker;
			
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd,PAUSE_PROG);	
				Syncronyze("PauseProg()");
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}
		
		#endregion

		#region GEST POS
		/// <summary>
		/// Gestore di alcune macchine
		/// </summary>
		/// <param name="CodeM">Macchina da gestire</param>
		public bool GoMtoCN(int CodeM)
		{
			object locker=_locker;
			
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1,CodeM);
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd,GOMTOCN);
				Syncronyze("GoMtoCN("+CodeM.ToString()+")");
				if	(MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1)==-1)	
					return false;
				else 
					return true;
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}
		/// <summary>
		/// Comando GestPos sincrono
		/// </summary>
		internal int GestSyncPos(int Idx,int CmdPos,int Par1,int Par2)
		{
			object locker=_locker;
			
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1,Idx);
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar2,CmdPos);
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar3,Par1);
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar4,Par2);
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd,GEST_POS);
				Syncronyze("GestSyncPos()");
				return MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}
		#endregion

		#region Parametri macchinea
		/// <summary>
		/// Scrive la memoria Variabile parametro Variabile
		/// </summary>
		/// <param name="Npar">Nparametro di variabile M da 0 a 31</param>
		/// <param name="Value"></param>
		/// <returns>Se parametro non valido ritorna Falso</returns>
		public bool WriteParM(int Npar, int Value)
		{
			if ( (Npar>=MyMaster.GetLoadConfig.GetNvarM) || (Npar<0) )
				return false;
			object locker=_locker;
			
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1,Npar);
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar2,Value);
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd,WRITE_PARM);
				Syncronyze("WriteParM("+Npar.ToString()+","+Value.ToString()+")");
				return true;
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}


		#endregion

		#region Inp/Out CN
		/// <summary>
		/// Return group input
		/// </summary>
		/// <param name="Group">Group</param>
		/// <returns>valore condiviso</returns>
		public int ReadGroupDigInput(int Group)
		{
			if ((Group>=8) ||(Group<0))
				throw new Exception("MAX Group Input");
			object locker=_locker;
			
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1,Group);
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd,READ_GROUP_DIGI);
				Syncronyze("ReadGroupDigInput("+Group.ToString()+")");
				return MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}
		/// <summary>
		/// Return group output
		/// </summary>
		/// <param name="Group">Group</param>
		/// <returns>valore condiviso</returns>
		public int ReadGroupDigIOut(int Group)
		{
			if ((Group>=8) ||(Group<0))
				throw new Exception("MAX Group Input");
			object locker=_locker;
			
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1,Group);
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd,READ_GROUP_DIGO);
				Syncronyze("ReadGroupDigIOut("+Group.ToString()+")");
				return MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}
	
		/// <summary>
		///  read value M register
		/// </summary>
		/// <param name="Npar">[0..32]</param>
		public int ReadParM(int Npar)
		{
			if ( (Npar>=MyMaster.GetLoadConfig.GetNvarM) || (Npar<0) )
				throw new Exception("Parameter not Configured");

			object locker=_locker;
			
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1,Npar);
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd,READ_PAR_M);
				Syncronyze("ReadParM("+Npar.ToString()+")");
				return MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}

		#endregion

		#region Read variabile Tacca quota
		/// <summary>
		/// Read current variable axis fase in tacca..
		/// </summary>
		/// <param name="Nasse">Axis from 0..13</param>
		public int ReadSfasaTacca(int Nasse)
		{
			if ((Nasse>=MyMaster.GetLoadConfig.Nassi) ||(Nasse<0))
				throw new  Exception("No Axis");
			object locker=_locker;
			
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1,Nasse);
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd,READ_SFASA_TACCA);
				Syncronyze("ReadSfasaTacca()");
				return MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}
		/// <summary>
		/// Read current line value..
		/// </summary>
		public int	ReadLineaReal()
		{
			object locker=_locker;
			
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd,READ_LINEA_REAL);
				Syncronyze("ReadLineaReal()");
				return MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}
		#endregion

		#region Globale
		/// <summary>
		/// Azzeramento della variabile di posizione iniziale per Synkro
		/// </summary>
		public void SynkSetCount()
		{
			object locker=_locker;
			
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd,SET_INITIAL_COUNT);	
				Syncronyze("SynkSetCount()");
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}

		/// <summary>
		/// Azzeramento dei bit di Check Home
		/// </summary>
		/// <param name="QualiAssi">Assi da Resettare</param>
		public void ResetBitHoming(bool [] QualiAssi)
		{
			object locker=_locker;
			
			System.Threading.Monitor.Enter(locker);
			try
			{
				int Npar=0;
				int Npow=1;
				for (int A=0;A<QualiAssi.Length;A++)
				{
					if (QualiAssi[A])
						Npar |=Npow;
					Npow <<=1;
				}
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1,Npar);
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd,RESET_BIT_HOMING);	
				Syncronyze("ResetBitHoming()");

			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}

		/// <summary>
		/// Reset Bit_Acq nel Cn
		/// </summary>
		public void ResetBitAcq()
		{
			object locker=_locker;
			
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd,RESET_BIT_ACQ);	
				Syncronyze("ResetBitAcq()");
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}
		/// <summary>
		/// Start acquisizione assi... Comandato da CN Real, codoficato in interfaccia commnad sync
		/// </summary>
		public void	StartAcqSens(double [] QuoteAssi)
		{
			object locker=_locker;
			
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.QuoteAssiAcq=new double[QuoteAssi.Length];
				QuoteAssi.CopyTo(MyMaster.QuoteAssiAcq,0);
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd,START_ACQ);	
				Syncronyze("StartAcqSens()");
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}
		#endregion

		#region StopCnMacrò
		/// <summary>
		/// Stop Cn Macrò
		/// </summary>
		public void StopCnMacro()
		{
			object locker=_locker;
			
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd,STOP_CN_MACRO);	
				Syncronyze("StopCnMacro()");
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}
		#endregion

		#region Read/Write extern variabili
		/// <summary>
		/// Read variabile esterna
		/// </summary>
		/// <param name="AddrVar">Indirizzo in memoria</param>
		public double ReadVarIso(int AddrVar)
		{
			return MyMaster.GetLink.ReadDouble(AddrVar);
		}
		/// <summary>
		/// Write Variabile esterna
		/// </summary>
		/// <param name="AddrVar">Indirizzo in memoria</param>
		/// <param name="Val">Valore</param>
		public void WriteVarIso(int AddrVar,double Val)
		{
			MyMaster.GetLink.WriteDouble(AddrVar,Val);
		}

		#endregion
		#region bit EnableStepProg

		/// <summary>
		/// Write Enable step program
		/// </summary>
		public bool EnableStepProg
		{
			set
			{
				object locker=_locker;
				
				System.Threading.Monitor.Enter(locker);
				try
				{
					int Npar;
					MyMaster.Enabled=false;
					if (value==false)
						Npar=0;
					else
						Npar=1;
					MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1,Npar );
					MyMaster.GetLink.WriteCommand(MyMaster.GetFixedVar.AddrCmd,STEP_PROG);
					Syncronyze("EnableStepProg");
				}
				finally
				{
					System.Threading.Monitor.Exit(locker);
				}
			}
			get
			{
				return MyMaster.MyInterface.StatusCn.IsStatusStepMode;
			}
		}
		#endregion

		#region Esecuzione di un movimento a step N
#pragma warning disable 1591
		/// <summary>
		/// Execute step with parameter
		/// </summary>
		/// <param name="Senso"></param>
		public void Jog(int Senso)
		{
			object locker=_locker;
			
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1,Senso);
				MyMaster.GetLink.WriteCommand(MyMaster.GetFixedVar.AddrCmd,JOGASSE);

				Syncronyze("Jog()");
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}
#pragma warning restore 1591
		/// <summary>
		/// Comando di stop del jog
		/// </summary>
		public void StopJog()
		{
			object locker=_locker;
			
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd,STOP_JOG);
				Syncronyze("StopJog()");
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}
		#endregion

		#region Selezione asse per JOG manuale e lettura numero max di assi
		/// <summary>
		///  Seleziona l'asse su cui effettuare lo spostameno a passo N
		/// </summary>
		/// <returns>Numero di assi disponibili</returns>
		public int SetNAxis()
		{
			return MyMaster.GetLink.GetVeryLink.ReadInt32(MyMaster.GetLink.MyCpu.MyFixed.AssiPes);
		}
		/// <summary>
		/// Set gestione manuale quale Asse è selezonato con moltiplicatore
		/// di prescaler MassiiMolt
		/// </summary>
		/// <param name="Naxis">0..12</param>
		public void SelectAxisForJog(int Naxis)
		{
			object locker=_locker;
			
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1,Naxis);
				MyMaster.GetLink.WriteCommand(MyMaster.GetFixedVar.AddrCmd,SELECT_AXIS);
				Syncronyze("SelectAxisForJog("+Naxis.ToString()+")");
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}
		/// <summary>
		/// Set gestione manuale quale Asse è selezonato con moltiplicatore
		/// di prescaler MassiiMolt
		/// </summary>
		/// <param name="Naxis">0..12</param>
		///<param name="MoltVol">Value declared in interface from 0..7</param>
		public void SelectAxisForJog(int Naxis,int MoltVol)
		{
			object locker=_locker;
			
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1,Naxis);
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar2,MoltVol);
				MyMaster.GetLink.WriteCommand(MyMaster.GetFixedVar.AddrCmd,SELECT_AXIS);
				Syncronyze("SelectAxisForJog("+Naxis.ToString()+","+MoltVol.ToString()+")");
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}
		#endregion

		#region EnableAxis
		/// <summary>
		///  Abilita o disabilita asse 
		/// </summary>
		/// <param name="Naxis">0..13</param>
		/// <param name="Stato">true/false</param>
		public void EnableAxis(int Naxis,bool Stato)
		{
			object locker=_locker;
			
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1,Naxis );
				if (!Stato)
					MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar2,0);
				else
					MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar2,1);
				MyMaster.GetLink.WriteCommand(MyMaster.GetFixedVar.AddrCmd,ENABLE_AXIS);

				Syncronyze("EnableAxis("+Naxis.ToString()+","+Stato.ToString()+")");
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}
		#endregion

		#region Gestione Parametri con memoria Flash
		/// <summary>
		/// Scrivi singolo parametro nella memoria Flash 
		/// </summary>
		/// <param name="Address">Indirizzo in memoria</param>
		/// <param name="Value">Valore da memorizzare</param>
		public void WriteSinglePara(int Address,int Value)
		{
			object locker=_locker;
			
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1, Address);
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar2, Value);
				MyMaster.GetLink.WriteCommand(MyMaster.GetFixedVar.AddrCmd,WRITE_SINGLE_PARA);
				Syncronyze("WriteSinglePara("+Address.ToString()+","+Value.ToString()+")");
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}
		/// <summary>
		/// Write Tutti i parametri presenti in memoria Library verso destinazione Flash
		/// si consiglia di non effettuare scrittura troppo spesso...
		/// </summary>
		public void WriteAllPara()
		{
			object locker=_locker;
			
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.GetLink.WriteCommand(MyMaster.GetFixedVar.AddrCmd,WRITE_ALL_PARA);
				Syncronyze("WriteAllPara()");
				MyMaster.GetLoadConfig.SetGantry();
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}
		   
		/// <summary>
		/// Reload Parameter CN con la memoria Flash attiva
		/// </summary>
		public void UpdatePara()
		{
			object locker=_locker;
			
			System.Threading.Monitor.Enter(locker);
			try
			{
				// Set anche i limite software perche si riparte con il file Flash e parametri aggiornati
				MyMaster.GetLink.MyCpu.SetLimit();
				MyMaster.GetLink.WriteCommand(MyMaster.GetFixedVar.AddrCmd,UPDATE_PARA);
				Syncronyze("UpdatePara()");
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}
		#endregion

		#region Ricerca zero macchina Asse
		/// <summary>
		/// Comandto di start Home asse
		/// </summary>
		/// <param name="Naxis">0..7</param>
		public void StartHome(int Naxis)
		{
			object locker=_locker;
			
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1,Naxis );
				MyMaster.GetLink.WriteCommand(MyMaster.GetFixedVar.AddrCmd,START_HOME);
				Syncronyze("StartHome("+Naxis.ToString()+")");
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}
		#endregion
		#region Gestione RUN STOP PAUSE
		/// <summary>
		/// Gestione start run/stop/pause programma
		/// </summary>
		public CodeRun GestProgram
		{
			set
			{
				object locker=_locker;
				
				System.Threading.Monitor.Enter(locker);
				try
				{
					MyMaster.Enabled=false;
					switch (value)
					{
							// case run program
						case CodeRun.RUN:	
							string [] sTmp;
							string TestoErrore="";
							sTmp=MyMaster.GetAxisDisable;
							if (sTmp!=null)
							{
								for (int A=0;A<sTmp.Length;A++)
									TestoErrore=TestoErrore+sTmp[A]+" ";
								MyMaster.MessageError("AXIS "+TestoErrore+" DISABLE...");
							}
							sTmp=MyMaster.GetAxisNonHome;
							if (sTmp!=null)
							{
								for (int A=0;A<sTmp.Length;A++)
									TestoErrore=TestoErrore+sTmp[A]+" ";
								MyMaster.MessageError("AXIS "+TestoErrore+"NOT HOME...");
							}

							MyMaster.GetLink.WriteCommand(MyMaster.GetFixedVar.AddrCmd,RUN_PROG);
							break;
						case CodeRun.STOP:			//case Stop Program
							MyMaster.GetLink.WriteCommand(MyMaster.GetFixedVar.AddrCmd,STOP_PROG);
							break;
						case CodeRun.PAUSE:			//case Pausa Programma
							MyMaster.GetLink.WriteCommand(MyMaster.GetFixedVar.AddrCmd,PAUSE_PROG);
							break;
					}
					Syncronyze("GestProgram");
				}
				finally
				{
					System.Threading.Monitor.Exit(locker);
				}
			}
		}
		#endregion

		#region Write Read parametri macCnia
		/// <summary>
		/// Write in line Single parameter
		/// </summary>
		public void WriteParamUser(int Addr,int Value)
		{
			object locker=_locker;
			
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1,Addr);
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar2,Value);
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd,WRITE_USER);
				Syncronyze("WriteParamUser("+Addr.ToString()+","+Value.ToString()+")");
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}
		/// <summary>
		/// Read parametro in linea area User Parameter
		/// </summary>
		public int ReadParamUser(int Addr)
		{
			object locker=_locker;
			
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1,Addr);
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd,READ_USER);
				Syncronyze("ReadParamUser("+Addr.ToString()+")");
				return MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}
		#endregion

		#region Lettura Ingressi e Uscite

		/// <summary>
		/// Viene effettuata la read ingresso digital
		/// </summary>
		/// <param name="Ninput">Numero dell'ingresso</param>
		/// <returns>1 se l'ingresso è attivoo 0 se no</returns>
		public int ReadDigitalInput(int Ninput)
		{
			object locker=_locker;
			
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1,Ninput);
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd,READ_DIG_INPUT);
				Syncronyze("ReadDigitalInput("+Ninput.ToString()+")");
				return MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}
		/// <summary>
		/// Return stato uscita  digitali
		/// </summary>
		/// <param name="Nout">Numero dell'uscita (0..31)</param>
		/// <returns>stato uscita</returns>
		public int ReadDigitalOut(int Nout)
		{
			object locker=_locker;
			
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1,Nout);
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd,READ_DIG_OUT);
				Syncronyze("ReadDigitalOut("+Nout.ToString()+")");
				return MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}
		/// <summary>
		/// Viene settata la scrittura della fixedVar richiesta
		/// </summary>
		/// <param name="Addr">Numero della fixed 0..255</param>
		/// <param name="Val">Valore</param>
		public void WriteFixed(int Addr,int Val)
		{
			object locker=_locker;
			
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1,Addr);
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar2,Val);
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd,WRITE_FIXED);
				Syncronyze("WriteFixed("+Addr.ToString()+","+Val.ToString()+")");
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}
		/// <summary>
		/// Return stato uscita analogiche
		/// </summary>
		/// <param name="Nout">Numero dell'uscita (0..7)</param>
		/// <returns>Valore </returns>
		public int ReadAnalogOut(int Nout)
		{
			object locker=_locker;
			
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1,Nout);
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd,READ_ANALOG_OUT);
				Syncronyze("ReadAnalogOut()");
				return MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}
		/// <summary>
		/// Read value timer 0..32
		/// </summary>
		/// <param name="Ntimer">N dei timer da leggere 0..32</param>
		/// <returns>Valore del timer prescaler 1 uSec</returns>
		public int ReadTimer(int Ntimer)
		{
			object locker=_locker;
			
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1,Ntimer);
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd,READ_TIMER);
				Syncronyze("ReadTimer("+Ntimer.ToString()+")");
				return MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}
		/// <summary>
		/// Muove il parametro Ntimer con il valore di Val
		/// </summary>
		/// <param name="Ntimer">timer 0..32</param>
		/// <param name="Val">Valore da scrivere</param>
		public void WriteTimer(int Ntimer,int Val)
		{
			object locker=_locker;
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1,Ntimer);
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar2,Val);
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd,WRITE_TIMER);
				Syncronyze("WriteTimer("+Ntimer.ToString()+","+Val.ToString()+")");
			}
			finally
			{	System.Threading.Monitor.Exit(locker);}
		}
		/// <summary>
		/// Read parametro macchina ES: Accelerazione per Asse 1, Vel max per Asse 1 di 13
		/// </summary>
		/// <param name="Npar">Parametro da leggere</param>
		public int ReadParMac(int Npar)
		{
			object locker=_locker;
			
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1,Npar);
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd,READ_PAR_MAC);
				Syncronyze("ReadParMac("+Npar.ToString()+")");
				return MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}

		/// <summary>
		/// Read parametro interni utilizzabili... ES: Lead Screw
		/// </summary>
		/// <param name="Npar">Parametro da leggere</param>
		public int ReadParUt(int Npar)
		{
			object locker=_locker;
			
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1,Npar);
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd,READ_PAR_UT);
				Syncronyze("ReadParUt("+Npar.ToString()+")");
				return MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}
		#endregion

		#region Scritture

		/// <summary>
		/// Write Then Output digitali NrVal .... Effettua SetBuffer Command per 
		/// attivare scrittura
		/// </summary>
		/// <param name="Nout">Nuber output 0..8</param>
		/// <param name="Stato">ZeroOne</param>
		public void SetResDigitalOut(int Nout,int Stato)
		{
			if (MyMaster.GetLink.MyCpu.MyCpuCore.DemoMode)	
				return;
			object locker=_locker;
			
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1,Nout);
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar2,Stato);
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd,SETRES_OUT);
				Syncronyze("SetResDigitalOut("+Nout.ToString()+","+Stato.ToString()+")");
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}
		/// <summary>
		/// Set Uscite analogiche. Effettua SetBuffer Command
		/// per attivare scrittura
		/// </summary>
		/// <param name="Nout">range 0..LoadConfig.NOuts uscita</param>
		/// <param name="Valore">-32K..32K range fisico output</param>
		public void WriteAnalogOut(int Nout,int Valore)
		{
			object locker=_locker;
			
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1,Nout);
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar2,Valore);
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd,WRITE_ANALOG);
				Syncronyze("WriteAnalogOut()");
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}
		/// <summary>
		/// Save all Parametri configurazione macchina in area Flash
		/// </summary>
		public void SaveFlashParaMacchina()
		{
			object locker=_locker;
			
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd,SAVE_PARA);
				Syncronyze("SaveFlashParaMacchina()");
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}

		#endregion

		#region Lettura Varie
		/// <summary>
		/// Read input input analogico
		/// </summary>
		/// <param name="Ninput">da 0..8 piu eventuali APS</param>
		/// <returns>ByteMSB</returns>
		public int ReadAnalog(int Ninput)
		{
			object locker=_locker;
			
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1,Ninput);
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd,READ_ANALOG);
				Syncronyze("ReadAnalog()");
				return MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}
		/// <summary>
		/// Read encoder interno
		/// </summary>
		/// <param name="Ninput">Da leggere</param>
		public int ReadEnc(int Ninput)
		{
			object locker=_locker;
			
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1,Ninput);
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd,READ_ENCODER);
				Syncronyze("ReadEnc()");
				return MyMaster.GetLink.GetVeryLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}
		/// <summary>
		/// Restst Allarm Probabilnente per standart non va..
		/// </summary>
		public void ResetAllarm()
		{
			object locker=_locker;
			
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.Enabled=false;
				MyMaster.GetLink.WriteCommand(MyMaster.GetFixedVar.AddrCmd,RESET_ALLARM);
				Syncronyze("ResetAllarm()");
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}

		#endregion

		#region READ_QUOTA_T,READ_QUOTA_R,READ_FIXED,,WRITE_TIMER
		/// <summary>
		/// Viene effettuata la LETTURA della quota teorica DA CN. Se CN non è 
		/// LINK perde la sincronizzazionr
		/// </summary>
		/// <param name="Asse">Asse da leggere</param>
		/// <returns>Valore richiesto</returns>
		public double ReadQuotaTeor(int Asse)
		{
			object locker=_locker;
			
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1,Asse);
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd,READ_QUOTA_T);
				Syncronyze("ReadQuotaTeor("+Asse.ToString()+")");
				double TmpVal=MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
				TmpVal=TmpVal/MyMaster.GetLink.MyCpu.ResQuote;
				return TmpVal;
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}
		/// <summary>
		/// Viene effettuata la LETTURA della quota reale DA CN. Se CN non è 
		/// LINK perde la sincronizzazionr
		/// </summary>
		/// <param name="Asse">Asse da leggere</param>
		/// <returns>Valore richiesto</returns>
		public double ReadQuotaReal(int Asse)
		{
			object locker=_locker;
			
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1,Asse);
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd,READ_QUOTA_R);
				Syncronyze("ReadQuotaReal("+Asse.ToString()+")");
				double TmpVal=MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
				TmpVal=TmpVal/MyMaster.GetLink.MyCpu.ResQuote;
				return TmpVal;
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}
		/// <summary>
		/// Viene effettuata la LETTURA della fixedVar richiesta
		/// </summary>
		/// <param name="Addr">Indirizzo variabile 0..255</param>
		/// <returns>Il valore letto</returns>
		public int ReadFixed(int Addr)
		{
			object locker=_locker;
			
			System.Threading.Monitor.Enter(locker);
			try
			{
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmdPar1,Addr);
				MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrCmd,READ_FIXED);
				Syncronyze("ReadFixed("+Addr.ToString()+")");
				return MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmdPar1);
			}
			finally
			{
				System.Threading.Monitor.Exit(locker);
			}
		}
		#endregion

		#region Help Method
		/// <summary>
		/// Attendoe il completamento del lavoro e preleva dal link il risultato del lavoro
		/// </summary>
		/// <param name="sender">Funzione chiamante</param>
		private void Syncronyze(string sender)
		{
			if (MyMaster.GetLink.IsDemoVersion && MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmd)==0) // no board: the virtual CPU still answers
			{
				MyMaster.Enabled=true;
				return;
			}
			int TimeCount=0;
			while (true)
			{
				if (TimeCount>=MyMaster.GetLink.MyCpu.TimeOutCmd_Gest)
					MyMaster.MessageError("CMD command not response...."+"["+ sender+"] CMD:"+
						MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmd).ToString()+" Tsleep:"+TimeCount.ToString());
				if (MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrCmd)==0)
				{
					MyMaster.Enabled=true;
					return;
				}
				System.Threading.Thread.Sleep(1);
				TimeCount++;
			}
		}




		#endregion

		#region Parametri Interni
		internal int [] ReadCncMemL; // read memory varie
		internal short [] ReadCncMemI16; // read memory varie
		internal byte [] ReadCncMemB; // read memory varie
		#endregion

		private static readonly Object	_locker = new Object();

		#region const dichiaration

		/// <summary>
		///  Dichiara preset asse assoluto
		/// </summary>
		public const int PRESETABSENC	   =1;
		/// <summary>
		/// Dichiara all'asse preposto che è partito il programma
		/// </summary>
		public const int RUN_PROG          =2;
		/// <summary>
		/// JOGASSE,vedi codice 
		/// </summary>
		public const int JOGASSE           =3;

		/// <summary>
		/// Gest Cn Ask Stop all'asse per fermare il programma
		/// </summary>
		public const int STOP_PROG         =4;
		/// <summary>
		/// Comando di Pausa
		/// </summary>
		public const int PAUSE_PROG        =5;

		/// <summary>
		/// Selezione asse per spostamento manuale
		/// </summary>
		public const int SELECT_AXIS       =6;
		/// <summary>
		/// Commando di arresto del regime di potenziometro Velocità gestita da CN
		/// </summary>
		public const int POT_VPER          =7;
		/// <summary>
		/// Gestione dei movimenti a passo N
		/// </summary>
		public const int STEP_PROG		   =8;
		/// <summary>
		/// Spostamento dell'asse da Console a quota richiesta
		/// </summary>
		public const int MUOVI_ASSE        =9;
		/// <summary>
		/// Gestione della quota asoluta
		/// </summary>
		public const int ABS_REL          =10;
		/// <summary>
		/// Write digital output (danger motor 1ms)
		/// </summary>
		public const int SETRES_OUT       =11;
		/// <summary>
		/// Write ExtPort
		/// </summary>
		public const int WRITE_ANALOG     =12;
		/// <summary>
		/// Save Configuration parameter
		/// </summary>
		public const int SAVE_PARA        =13;
		/// <summary>
		/// Read analog Input
		/// </summary>
		public const int READ_ANALOG      =14;
		/// <summary>
		/// Read encoder
		/// </summary>
		public const int READ_ENCODER     =15;
		/// <summary>
		/// SDO download
		/// </summary>
		public const int SDO_DL           =16;
		/// <summary>
		/// SDO upload
		/// </summary>
		public const int SDO_UL           =17;
		/// <summary>
		/// Reset Allarm
		/// </summary>
		public const int RESET_ALLARM     =18;
		/// <summary>
		///Read quota teorica
		/// </summary>
		public const int READ_QUOTA_T     =19;
		/// <summary>
		/// Read quota real
		/// </summary>
		public const int READ_QUOTA_R     =20;
		/// <summary>
		/// Read fixed variabile
		/// </summary>
		public const int READ_FIXED       =21;

		/// <summary>
		/// Read digital input 
		/// </summary>
		public const int READ_DIG_INPUT   =22;
		/// <summary>
		/// Read digital out
		/// </summary>
		public const int READ_DIG_OUT     =23;
		/// <summary>
		/// Write fixed var
		/// </summary>
		public const int WRITE_FIXED      =24;
		/// <summary>
		/// Read analog out
		/// </summary>
		public const int READ_ANALOG_OUT  =25;
		/// <summary>
		/// Necessita di eseguire solo in stop Brutale...
		///  Necessario implementazione nel Cn
		/// </summary>
		public const int READ_TIMER       =26;
		/// <summary>
		/// Write timer
		/// </summary>
		public const int WRITE_TIMER      =27;
		/// <summary>
		/// Read parametro macchina
		/// </summary>
		public const int READ_PAR_MAC     =28;
		/// <summary>
		/// Read parmetro Utente per lead screw
		/// </summary>
		public const int READ_PAR_UT      =29;
		/// <summary>
		/// Comando di stop Definitivo
		/// </summary>
		public const int STOP_JOG         =30;
		/// <summary>
		/// Abilitazione o disabilitazione di Assi
		/// </summary>
		public const int ENABLE_AXIS      =31;
		/// <summary>
		/// Comando start ricerca zero asse compreso tra 0 e 7
		/// </summary>
		public const int START_HOME       =32;
		/// <summary>
		/// Write singolo parametro in memoria FLASH
		/// </summary>
		public const int WRITE_SINGLE_PARA=33;
		/// <summary>
		/// Scrive tutte le Var.di parametro in Memoria Flash
		/// </summary>
		public const int WRITE_ALL_PARA   =34;
		/// <summary>
		/// Aggiorna i parametri macchina leggendoli in Memoria FLASH
		/// </summary>
		public const int UPDATE_PARA      =35;
		/// <summary>
		/// Area di parametri Utente... Scrittura
		/// </summary>
		public const int WRITE_USER       =36;
		/// <summary>
		/// Area Utente.Lettura
		/// </summary>
		public const int READ_USER        =37;
		public const int GOMTOCN          =38;
		/// <summary>
		/// Write M variabile di macchina EmbeddPiu
		/// </summary>
		public const int WRITE_PARM       =39;
		/// <summary>
		/// Macchina speciale a stati Gest Cn...
		/// </summary>
		public const int READ_GROUP_DIGI  =40;
		/// <summary>
		/// Read output group variabile
		/// </summary>
		public const int READ_GROUP_DIGO  =41;

		/// <summary>
		/// Read var M1..32 per strasmissione
		/// </summary>
		public const int READ_PAR_M       =42;

		/// <summary>
		/// azzeramento Bit_Acq
		/// </summary>
		public const int RESET_BIT_ACQ    =43;
		/// <summary>
		/// Start richiesta Acq da Varialbile Syncrona
		/// </summary>
		public const int START_ACQ        =44;
		/// <summary>
		/// Cn Macrò Charp Kill il task e regola le variabili
		/// </summary>
		public const int STOP_CN_MACRO    =45;
		/// <summary>
		/// Imposta contatore 
		/// </summary>
		public const int PRESET_COUNT     =46;
		public const int COMMAND_G103     =47;
		public const int COMMAND_G104G105 =48;
		/// <summary>
		/// Read fase in tacca
		/// </summary>
		public const int READ_SFASA_TACCA =49;
		/// <summary>
		/// read line reale cn
		/// </summary>
		public const int READ_LINEA_REAL  =50;
		/// <summary>
		/// azzeramento vairabile contatore
		/// </summary>
		public const int SET_INITIAL_COUNT=51;
		/// <summary>
		/// Reset bit homing
		/// </summary>
		public const int RESET_BIT_HOMING =52;
		/// <summary>
		/// Read CNC memory 
		/// </summary>
		public const int READ_CNC_MEMORY =53;
		/// <summary>
		/// Write CNC memory
		/// </summary>
		public const int WRITE_CNC_MEMORY =54;
		/// <summary>
		/// Comando SetPause per test SPA
		/// </summary>
		public const int SET_PAUSE =55;
		/// <summary>
		/// Comando SetShiftAxis,
		///par1 axis 0.. n, par2 value to shift
		/// </summary>
		public const int SET_SHIFT_AXIS =56;
		/// <summary>
		/// Comando mactch specifico cliente
		/// </summary>
		public const int SET_MACH_MAP =57;
		/// <summary>
		/// Comando GestPos
		/// </summary>
		public const int GEST_POS =58;
		/// <summary>
		/// Permette di settare e cancellare i bit di emergenze
		///par1 = nbit
		///par2 = true/false
		///par3 = azione SAME  = 0
		///				ABORT = 1
		///				IMMED = 2
		/// </summary>
		public const int SET_IOMASK =59;
		/// <summary>
		/// Set / Firmw Mild Mode
		///par1 = state true/false
		/// </summary>
		public const int SET_MILD_MODE =60;
		/// <summary>
		/// Enabled disable Fast protocole
		///par1 = state true/false
		/// </summary>
		public const int SET_ETHFAST_MODE =61;
		/// <summary>
		/// Set
		///par1 = state true/false
		/// </summary>
		public const int SET_G0_MODE =62;
		/// <summary>
		/// Ack per eventi si alllarme
		///par1 = ID event
		/// </summary>
		public const int ACK_ALARM =63;
		/// <summary>
		/// Set Master-> SLAVES
		///par1 = Master
		///par2 = SLAVE
		/// </summary>
		public const int SET_MASTER_SLAVES=64;
		
		/// <summary>
		/// write spindle 100% for rad per secondi
		///par1 = new rapporto moltiplicazione
		/// </summary>
		public const int WRITE_SPINDLE_VAL =65;
		/// <summary>
		/// Scrittura/Lettura OverWrite dello Spindle
		///par1=new rapporto OW era*10000
		/// </summary>
		public const int WRITE_SPINDLE_OW=66;
		/// <summary>
		/// Read Overwrite spindle
		/// </summary>
		public const int READ_SPINDLE_OW=67;


		/// <summary>
		/// Run/Stop Virtual Machine
		///par1 = true/false
		/// </summary>
		public const int VIRTUAL_RUN_STOP = 68;

		/// <summary>
		/// Write Itof
		///par1 = Itof
		 /// </summary>
		public const int SET_ITOF = 69;
		
		/// <summary>
		/// IsAxisMooving
		///par1 = n_asse
		/// </summary>
		public const int READ_AXIS_SPEED_STATUS = 70;

		/// <summary>
		/// G43 con extension
		/// </summary>
		public const int EXT_G43=71;
		/// <summary>
		/// G44 con External
		/// </summary>
		public const int EXT_G44=72;
		/// <summary>
		/// G81 con parameter flag
		/// </summary>
		public const int EXT_G81=73;
		#endregion

		public enum CodeRun
		{
			RUN,	
			STOP,	
			PAUSE	
		}
		private Master MyMaster;

	}
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Threading;

namespace GalmeNex
{
	/// <summary>
	/// VcpuGestIstr contains procedures for useful from the VCpu
	/// </summary>
	public class VcpuGestIstr {
		private  Master MyMaster;
		private  Vcpu MyCpu;

		/// <summary>
		/// Constructor of class
		/// </summary>
		/// <param name="master">Return a master reference </param>
		/// <param name="cpu">Return a cpu reference</param>
		public VcpuGestIstr(Master master, Vcpu cpu) {
			MyMaster = master;
			MyCpu = cpu;
		}

		/// <summary>
		/// Reads bytes from the code stream up to a zero byte, one char per byte. The zero byte is
		/// consumed but not added, so a leading zero gives an empty name.
		/// </summary>
		private string GetString() {
			string StringValue = "";
			while (true) {
				byte Value = MyCpu.FetchByte;
				if (Value == 0)
					break;
				char c = (char)Value;
				StringValue += c.ToString();
			}
			return StringValue;
		}

		/// <summary>
		/// Load data from a file with a name present in Alfa String 
		/// </summary>
		internal void LoadVar() {

			string StringValue;

			StringValue = GetString();
			// Load File
			if (!MyMaster.MySaveVar.LoadVar(StringValue))
				MyCpu.RunTimeError = RunError.NotLoadFileVar;
				
		}

		/// <summary>
		/// Save a data to file, filename present in Alpha string type
		/// </summary>
		internal void SaveVar() {
			string StringValue;
			StringValue = GetString();
			MyMaster.MySaveVar.SaveVar(StringValue);
		}
		/// <summary>
		/// Check a exist file, and Write a Var with 1 if exist, or 0
		/// </summary>
		internal void FileExists() {
			ushort Nvar;
			// The operand byte is read only to move past it. Operands must be fetched in stream
			// order: this byte, then the var number, then the zero-terminated name.
			byte Op = MyCpu.FetchByte;
			Nvar = MyCpu.FetchUint;
			string StringValue = GetString();
			// The name from the code is appended as is under the IsoNsvar folder of the configured
			// path.
			string FileName = MyMaster.GetLoadConfig.GetPathIsoNs + @"\IsoNsvar\" + StringValue;
			if (!File.Exists(FileName))
				MyCpu.MyGestIstr.SetVarIsoNs(Nvar, 0);
			else
				MyCpu.MyGestIstr.SetVarIsoNs(Nvar, 1);
		}

		/// <summary>
		/// Write on a variable the number of value in load file
		/// </summary>
		internal void CountVar() {
			ushort Nvar;
			double ValueToWrite;
			byte Op = MyCpu.FetchByte;
			Nvar = MyCpu.FetchUint;
			// The size of the loaded vector is stored as a double. It is 0 after ClearVar.
			ValueToWrite = MyMaster.MySaveVar.VarSave.Count;
			MyCpu.MyGestIstr.SetVarIsoNs(Nvar, ValueToWrite);

		}

		/// <summary>
		/// Retrive from Vector of Loadfile a value
		/// NumVar - POP Stack
		/// </summary>
		internal void GetVar() {
			double ValueToWrite;
			ushort Nvar;
			double V1;
			byte Op = MyCpu.FetchByte;
			Nvar = MyCpu.FetchUint;
			// The element index comes from the stack, not from the code. The int cast truncates
			// toward zero, so 2.9 selects element 2 and -0.5 selects element 0.
			V1 = MyCpu.MyCpuCore.MyStack.Pop();

			int NumVar = ( int ) V1;
			// An out of range index raises a runtime error and leaves var Nvar unchanged.
			if (NumVar < 0 || NumVar >= MyMaster.MySaveVar.VarSave.Count) {
				MyCpu.RunTimeError = RunError.VarArrayResult;
			}else {
				ValueToWrite = MyMaster.MySaveVar.VarSave [ NumVar ];
				MyCpu.MyGestIstr.SetVarIsoNs ( Nvar, ValueToWrite );
			}
		}

		/// <summary>
		/// Write a Value on Save File Var, after write on the file 
		/// NumVar VarValue
		/// </summary>
		internal void WriteVar() {
			double VarValue;
			ushort Nvar;
			double V1;
			byte Op = MyCpu.FetchByte;
			Nvar = MyCpu.FetchUint;
			V1 = MyCpu.MyCpuCore.MyStack.Pop();

			int NumVar = ( int ) V1;
			if (NumVar < 0 || NumVar >= MyMaster.MySaveVar.VarSave.Count) {
				MyCpu.RunTimeError = RunError.VarArrayResult;
			} else {
				// Copies var Nvar into the vector, the opposite direction of GetVar. The vector
				// never grows here, so AddVar or DimVar must size it first.
				VarValue = MyCpu.MyGestIstr.GetVarIsoNs(Nvar);
				MyMaster.MySaveVar.VarSave[NumVar] = VarValue;
			}
		}

		/// <summary>
		/// Add a value of the stack to vector of save file
		/// NumVar Value
		/// </summary>
		internal void AddVar() {
			double V1 = MyCpu.MyCpuCore.MyStack.Pop();
			// Appends at the end, so the new element's index is the previous Count.
			MyMaster.MySaveVar.VarSave.Add(V1);
		}
		/// <summary>
		/// Clear All var in memory for file var
		/// </summary>
		internal void ClearVar() {
			MyMaster.MySaveVar.VarSave.Clear();
		}
		/// <summary>
		/// Remove a VarFile at position Nvar in the stack
		/// NumVar 
		/// </summary>
		internal void RemoveVar() { // Nvar
			double V1 = MyCpu.MyCpuCore.MyStack.Pop();
			int Nvar = (int)V1;
			if (Nvar < 0 || Nvar >= MyMaster.MySaveVar.VarSave.Count)
				MyCpu.RunTimeError = RunError.VarArrayResult;
			else
				MyMaster.MySaveVar.VarSave.RemoveAt(Nvar);
		}
		/// <summary>
		/// Dim a vector for save file
		/// </summary>
		internal void DimVar() {

			double V1 = MyCpu.MyCpuCore.MyStack.Pop();

			int Dimensione = ( int ) V1;
			// A size of zero or less is an error and leaves the existing vector untouched.
			if (Dimensione <= 0)
				MyCpu.RunTimeError = RunError.VarArrayDimension;
			else {
				// Rebuilds the vector from scratch: a size of 3 always gives {0, 0, 0}, whatever
				// was loaded before.
				MyMaster.MySaveVar.VarSave.Clear();
				for (int c = 0; c < Dimensione; c++)
					MyMaster.MySaveVar.VarSave.Add(0.0);
			}
		}

		/// <summary>
		/// Return the actual value of software timer
		/// </summary>
		/// <param name="Ntimer">Timer number (0..9)</param>
		/// <returns></returns>
		public int GetNtimerIsoNs ( int Ntimer )
		{
			if ( Ntimer >= 10 || Ntimer < 0 ) {
				MyCpu.RunTimeError = RunError.TimerNumber;
				return 0;
			}
			return MyCpu.TimerIsoNs [ Ntimer ];
		}

		/// <summary>
		/// Read the position of Axis
		/// </summary>
		/// <param name="Ncount">Axis number</param>
		/// <returns></returns>
		public double GetCounterAxis(int Ncount) {
			if (Ncount >= MyMaster.GetLoadConfig.Nassi) {
				MyCpu.RunTimeError = RunError.AxisNumber;
				return 0;
			}
			// Converts the raw count to units by dividing by ResQuote. For example, 12500 with
			// ResQuote 1000 gives 12.5.
			double UnitLungo = MyCpu.AxisReal[Ncount];
			UnitLungo /= MyCpu.ResQuote;
			return UnitLungo;
		}

		/// <summary>
		/// Read a var from isoNS
		/// </summary>
		/// <param name="Nvar">Var Number ( 0..32767)</param>
		/// <returns></returns>
		public double GetVarIsoNs(int Nvar) {
			if (Nvar >= 32768) {
				MyCpu.RunTimeError = RunError.NumberVarIso;
				return 0;
			}

			// Vars below GetNvarM are mirrored through ReadParM. Every read refreshes the local
			// copy before returning it.
			if (Nvar < MyMaster.GetLoadConfig.GetNvarM)
				MyCpu.VarCpu[MyCpu.ActualProcess].VarIsoNs[Nvar] = MyCpu.MyGestIO.ReadParM(Nvar);

			return MyCpu.VarCpu[MyCpu.ActualProcess].VarIsoNs[Nvar];
		}

		/// <summary>
		/// Read an Element of an Array E.G. X(1) 
		/// </summary>
		/// <param name="Nvar">Start Address of Array</param>
		/// <returns>Value of array</returns>
		public double GetArrayIsoNs(int Nvar) {
			// Array layout: slot Nvar holds the current index and the elements start at Nvar+1.
			// Nvar 100 with index 2 reads slot 103.
			int Index = (int) MyCpu.VarCpu[MyCpu.ActualProcess].VarIsoNs[Nvar];
			if (!CheckArrayDimension(Index, Nvar))
				return 0;
			Index = Index + Nvar + 1;
			return MyCpu.VarCpu[MyCpu.ActualProcess].VarIsoNs[Index];
		}

		/// <summary>
		/// Check a array dimension
		/// </summary>
		/// <param name="Index">Index of element (0..Max-1)</param>
		/// <param name="StartArray">start number not Address</param>
		/// <returns></returns>
		private bool CheckArrayDimension(int Index, int StartArray) {
			// Arrays are matched by start address against the compiled array list. An address not
			// in the list passes with no bound check.
			for (int c = 0; c < MyMaster.MyInterface.NewComp.MyArray.Count; c++) {
				if (StartArray == MyMaster.MyInterface.NewComp.MyArray[c].Addr) {
					if (Index < 0 || Index >= MyMaster.MyInterface.NewComp.MyArray[c].Dimension) {
						MyCpu.RunTimeError = RunError.NumberVarIso;
						return false;
					}
					return true;
				}
			}
			return true;
		}
		
		/// <summary>
		/// Write a value on isoNS var
		/// </summary>
		/// <param name="Nvar">Var Number ( 0..32767)</param>
		/// <param name="Val">Var value</param>
		public void SetVarIsoNs(int Nvar, double Val) {
			if (Nvar >= 32768) {
				MyCpu.RunTimeError = RunError.NumberVarIso;
				return;
			}
			// Mirrored vars are sent to SetParM and also kept locally, so a later read finds the
			// same value.
			if (Nvar < MyMaster.GetLoadConfig.GetNvarM)
				MyCpu.MyGestIO.SetParM(Nvar, Val);
			
			MyCpu.VarCpu[MyCpu.ActualProcess].VarIsoNs[Nvar] = Val;
		}

		/// <summary>
		/// Write a value to an element of an array E.G X(1)
		/// </summary>
		/// <param name="Nvar">Start address of Array</param>
		/// <param name="Val">Value of Array</param>
		public void SetArryIsoNs(int Nvar, double Val) {
			int Index = (int) MyCpu.VarCpu[MyCpu.ActualProcess].VarIsoNs[Nvar];
			if (!CheckArrayDimension(Index, Nvar))
				return;
			Index = Index + Nvar + 1;

			MyCpu.VarCpu[MyCpu.ActualProcess].VarIsoNs[Index] = Val;
		}

		/// <summary>
		/// Set the Interval Time of One Software Timer
		/// </summary>
		/// <param name="Ntimer">Timer number (0..9)</param>
		/// <param name="Val">Time in Milliseconds</param>
		public void SetTimer ( int Ntimer, double Val )
		{
			if ( Ntimer >= 10 || Ntimer < 0 ) {
				MyCpu.RunTimeError = RunError.TimerNumber;
				return;
			}
			// The time is truncated to whole milliseconds: 250.7 becomes 250.
			int value = ( int ) Val;
 			MyCpu.TimerIsoNs[Ntimer] = value;

		}

		/// <summary>
		/// Wait the value of one ISO input for at least timer
		/// </summary>
      public void WaitInput() 
      {
			// While a move is active nothing is popped and the wait state is left untouched.
			if(MyCpu.MyGestGcode.IfMove)
				return;
			int Input,Stato; 
         int Timer;

				// If First time set time and Return else decrement remain value
				if (!MyCpu.TimerWait.PrimaVolta) {

					// Operands are popped in reverse push order: alarm code, time in seconds,
					// expected state, input number.
					int CodeAlarm = (int) MyCpu.MyCpuCore.MyStack.Pop();
               double Tmilli = MyCpu.MyCpuCore.MyStack.Pop();
               // Converts seconds to milliseconds, so 0.25 becomes 250.
               Tmilli *= 1000;
               Timer = ( int ) Tmilli;
					Stato = (int) MyCpu.MyCpuCore.MyStack.Pop();
					Input = (int) MyCpu.MyCpuCore.MyStack.Pop();
					// Check correctness value
					if (Input < 0 || Input >= 256) {
						MyCpu.RunTimeError = RunError.WrongInputM60;
					} else {
						// Check for Limit value request
						if (Timer < 0)
							Timer = 0;
						if (CodeAlarm < 0)
							CodeAlarm = 0;
						MyCpu.TimerWait.Input = Input;
						MyCpu.TimerWait.Stato = Stato;
						MyCpu.TimerWait.Tempo = Timer;
						MyCpu.TimerWait.CodeAllarm = CodeAlarm;
						// Records the start time for the countdown on TimerWait.Tempo.
						MyCpu.TimerWait.TempoOld = MyMaster.TotalMillisec;
						MyCpu.TimerWait.PrimaVolta = true;
						// With no time limit, Tempo becomes 1 rather than 0 so the polling branch
						// does not treat it as expired at once. Enable stays false.
						if (Timer > 0)
							MyCpu.TimerWait.Enable = true;
						else
							MyCpu.TimerWait.Tempo = 1;
						// Stepping the program counter back re-runs this instruction, so the next
						// pass enters the polling branch.
						MyCpu.VarCpu[MyCpu.ActualProcess].ProgramCounter--;
					}
				} else {
               // A 5 ms pause per poll bounds how often the input is read.
               Thread.Sleep ( 5 );
               Input = ( int ) MyCpu.MyGestIO.ReadDigitalInput(MyCpu.TimerWait.Input);
					// A matching input ends the wait. Clearing PrimaVolta makes the next WaitInput
					// read fresh operands.
					if (Input == MyCpu.TimerWait.Stato) {
						MyCpu.TimerWait.Enable = false;
						MyCpu.TimerWait.PrimaVolta = false;
					}else
						if (MyCpu.TimerWait.Tempo == 0) {
							MyCpu.TimerWait.Enable = false;
							MyCpu.TimerWait.PrimaVolta = false;
							if (MyCpu.TimerWait.CodeAllarm != 0)
								MyCpu.RunTimeError = MyCpu.TimerWait.CodeAllarm;
					} else
							MyCpu.VarCpu[MyCpu.ActualProcess].ProgramCounter--;
				}
      }


		/// <summary>
		/// In Demo Version remove the parameters of the wait input command from the stack
		/// </summary>
      public void WaitInputDemo ( ) {
         int Input, Stato, Timer;
         // First remove the parameter
         int AllarmHi = ( int ) MyCpu.MyCpuCore.MyStack.Pop ();
         double TempoLong = MyCpu.MyCpuCore.MyStack.Pop ();
         TempoLong *= 1000;
         Timer = ( int ) TempoLong;
         Stato = ( int ) MyCpu.MyCpuCore.MyStack.Pop ();
         Input = ( int ) MyCpu.MyCpuCore.MyStack.Pop ();

      }

      /// <summary>
      /// Prepare the Goto motionCpu command to jump on another address
      /// </summary>
      /// <param name="Addr">Address to jump</param>
      public void IstrGoto(int Addr) {
			MyCpu.VarCpu[MyCpu.ActualProcess].ProgramCounter = Addr;
		}

		/// <summary>
		/// Prepare the GoSub MotionCpu command to call another part procedure 
		/// </summary>
		/// <param name="Addr">Address to jump</param>
		public void IstrGosub(int Addr) {
			// Push stack out addr
			MyCpu.StackGosub.Add(MyCpu.VarCpu[MyCpu.ActualProcess].ProgramCounter);
			// Set addr to jump
			MyCpu.VarCpu[MyCpu.ActualProcess].ProgramCounter = Addr;
		}

		/// <summary>
		/// Check If in Interrupt ( Return from Gosub ) restore data 
		///  used in INmod Command and Return from GoSub procedure
		/// </summary>
		public void IstrReturn() {
			// Pop StackGosub
			if (MyCpu.StackGosub.Count == 0)
				MyCpu.RunTimeError = RunError.GosubReturn;
			else {
				// Set addres to back
				MyCpu.VarCpu[MyCpu.ActualProcess].ProgramCounter = MyCpu.StackGosub[MyCpu.StackGosub.Count - 1];
				// How back from Interrupt M50001
				if(MyCpu.VarCpu[0].ProgramCounter == MyCpu.MyInterruptMcode.MyInterruptTime.ProgramCounter) {
               // Handler finished: -1 marks it idle, its timer restarts from now, and the feed
               // saved at entry is restored.
               MyCpu.MyInterruptMcode.MyInterruptTime.ProgramCounter = -1;
               MyCpu.MyInterruptMcode.MyInterruptTime.IsSuspended = false;
               MyCpu.MyInterruptMcode.MyInterruptTime.CurrentTimer = MyMaster.TotalMillisec;
               MyCpu.MyGestGcode.SetFeed ( MyCpu.MyInterruptMcode.SaveFeed );
				}
				// How Back from Interrupt M50002
				if (MyCpu.VarCpu[0].ProgramCounter == MyCpu.MyInterruptMcode.MyInterruptDI.ProgramCounter) {
               MyCpu.MyInterruptMcode.MyInterruptDI.ProgramCounter = -1;
               MyCpu.MyInterruptMcode.MyInterruptDI.IsSuspended = false;
               MyCpu.MyGestGcode.SetFeed ( MyCpu.MyInterruptMcode.SaveFeed );
				}
				// How Back from Interrupt on digital output
				if (MyCpu.VarCpu[0].ProgramCounter == MyCpu.MyInterruptMcode.MyInterruptDO.ProgramCounter) {
               MyCpu.MyInterruptMcode.MyInterruptDO.ProgramCounter = -1;
               MyCpu.MyInterruptMcode.MyInterruptDO.IsSuspended = false;
               MyCpu.MyGestGcode.SetFeed ( MyCpu.MyInterruptMcode.SaveFeed );
				}
				// How Back from Interrupt M50003
				if (MyCpu.VarCpu[0].ProgramCounter == MyCpu.MyInterruptMcode.MyM50003.ProgramCounter) {
					MyCpu.MyInterruptMcode.MyM50003.ProgramCounter = -1;
               MyCpu.MyGestGcode.SetFeed ( MyCpu.MyInterruptMcode.SaveFeed );
				}	
				// How Back from Interrupt M50004
				if (MyCpu.VarCpu[0].ProgramCounter == MyCpu.MyInterruptMcode.MyM50004.ProgramCounter) {
					MyCpu.MyInterruptMcode.MyM50004.ProgramCounter = -1;
               MyCpu.MyGestGcode.SetFeed ( MyCpu.MyInterruptMcode.SaveFeed );
				}				
				// Remove last element of addres
				MyCpu.StackGosub.RemoveAt(MyCpu.StackGosub.Count - 1);
			}
		}

		/// <summary>
		/// Set the actual NLinea isoNS, usualy used in N isoNS code
		/// </summary>
		/// <param name="Nlinea">Nlinea</param>
		public void IstrNlinea(int Nlinea) {
			// Only line numbers below LastLinesCompiled update NlineaEsec. BreakAt is cleared in
			// every case.
			if (Nlinea < MyCpu.LastLinesCompiled)
				MyCpu.NlineaEsec = Nlinea;
			MyCpu.BreakAt = -1;
			if ( MyMaster.MyInterface.StatusCn.IsStatusStepMode) {
				// Step mode never pauses inside a subroutine, only at top level.
				if (MyCpu.StackGosub.Count > 0)
					return;
				MyCpu.ModeStep = 1;
            // Requests a pause at the next step and flags the step in the status bits.
            MyMaster.GetLink.WriteInt32 ( MyMaster.GetFixedVar.AddrCodePause, (int)StartStopCode.PauseByNextAsked );
            MyCpu.SetBitStatus ((int)enumBitStatus.BitVcpuStep, true);
			}
		}
	}
}

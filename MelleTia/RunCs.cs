/*
 * Starts, pauses and stops part-program execution on the CPU and runs script code. Each start path
 * checks RunIsOk, clears demo and retrace mode on the core, sets the start line and marker values,
 * then calls GoProgram. The overloads with an out RunOk report a refused start instead of
 * returning silently. ExecuteScript compiles a snippet under temporary compiler settings, loads
 * the result and runs it with every event address except the start set to -1.
 */
using System;
using static GalmeNex.Vcpu;

namespace MelleTia
{
	public class RunCs
	{
		private IsoNs MyIsoNs;
		public RunCs(IsoNs Is)
		{ MyIsoNs = Is;}

		public void ExucuteProg(Int32 Nlinea)
		{
			if(!RunIsOk())
				return;

			// So 0 and -1 both reach LineGoBlock as -1.
			if(Nlinea == 0)//thread non invocato dal cn prog avvio da linea 0
				Nlinea = -1;

			MyIsoNs.MyMaster.GetLink.MyCpu.MyCpuCore.DemoMode = false;
			MyIsoNs.MyMaster.GetLink.MyCpu.MyCpuCore.Retrace  = false;

			// Passes no marker values, unlike the FromMarker starts.
			MyIsoNs.MyMaster.GetLink.MyCpu.MyMarker.AddMarker(null,null);
			MyIsoNs.MyMaster.GetLink.MyCpu.LineGoBlock = Nlinea;
			MyIsoNs.GoProgram();
		}
		Boolean RunIsOk()
		{
			// A running program refuses a new start unless it is paused, so a paused program can
			// be started again.
			if(MyIsoNs.StatusCn.IsStatusRun && !MyIsoNs.StatusCn.IsStatusPause)
				return false;

			if(MyIsoNs.MyMaster.PreviusRun) //condizione che si verifica se si lancia la prova su un programma non iso
				return false;
			return true;
		}
		public void ExucuteProg(Int32 Nlinea, out Boolean RunOk)
		{
			if(!RunIsOk())
			{
				RunOk = false;
				return;
			}
			// RunIsOk is checked again inside; the check above only decides RunOk.
			ExucuteProg(Nlinea);
			RunOk = true;
		}
		public void ExucuteProgFromMarker(Int32[] AddrMarker, Double[] ValMarker, out Boolean RunOk)
		{
			if(!RunIsOk())
			{
				RunOk = false;
				return;
			}
			ExucuteProgFromMarker(AddrMarker, ValMarker);
			RunOk = true;
		}
		public void ExucuteProgFromMarker(Int32[] AddrMarker, Double[] ValMarker)
		{
			if(!RunIsOk())
				return;

			// Addresses and values pair up by index, so the lengths must match; a null array
			// throws when Length is read.
			if(AddrMarker.Length != ValMarker.Length)
				throw (new System.Exception("Incongruity from AddrMarker and ValMarker"));

			MyIsoNs.MyMaster.GetLink.MyCpu.MyCpuCore.DemoMode = false;
			MyIsoNs.MyMaster.GetLink.MyCpu.MyCpuCore.Retrace  = false;

			MyIsoNs.MyMaster.GetLink.MyCpu.LineGoBlock = 0;//per evitare errori aggiuntivi
			MyIsoNs.MyMaster.GetLink.MyCpu.MyMarker.AddMarker(AddrMarker, ValMarker);

			MyIsoNs.GoProgram();
		}
		public void ExucuteProgFromMarkerAndLine(Int32[] AddrMarker, Double[] ValMarker, Int32 LineNumber)
		{
			if(!RunIsOk())
				return;

			if(AddrMarker.Length != ValMarker.Length)
				throw (new System.Exception("Incongruenza tra AddrMarker e ValMarker..."));

			MyIsoNs.MyMaster.GetLink.MyCpu.MyCpuCore.DemoMode = false;
			MyIsoNs.MyMaster.GetLink.MyCpu.MyCpuCore.Retrace  = false;

			// Unlike ExucuteProg, a LineNumber of 0 is passed through as is.
			MyIsoNs.MyMaster.GetLink.MyCpu.LineGoBlock = LineNumber;
			MyIsoNs.MyMaster.GetLink.MyCpu.MyMarker.AddMarker(AddrMarker, ValMarker);

			MyIsoNs.GoProgram();
		}
		public void ExucuteProgFromMarkerAndLine(Int32[] AddrMarker, Double[] ValMarker, Int32 LineNumber, out Boolean RunOk)
		{
			if(!RunIsOk())
			{
				RunOk = false;
				return;
			}
			ExucuteProgFromMarkerAndLine(AddrMarker, ValMarker, LineNumber);
			RunOk = true;
		}
		public Double Feed
		{
			// Actual feed divided by the feed resolution, e.g. ActFeed 1500 with ResFeed 10 gives
			// 150.0; since the division is in Double, a ResFeed of 0 yields infinity or NaN rather
			// than an exception.
			get{return ((Double)MyIsoNs.MyMaster.GetLink.MyCpu.ActFeed/(Double)MyIsoNs.MyMaster.GetLink.MyCpu.ResFeed);}
			set{MyIsoNs.MyMaster.GetLink.MyCpu.MyGestGcode.SetFeed(value);}
		}
		public void PauseProg()
		{
			if(MyIsoNs.StatusCn.IsStatusPause)	//per mantenere il pause impostato sul CN
				return;
			if(!MyIsoNs.StatusCn.IsStatusRun)		//per dal blocco programma
			{
				// With nothing running, a pause request turns into a stop.
				StopProg();
				return;
			}
			MyIsoNs.MyMaster.GetCommand.PauseProg();
		}
		public void StopProg()
		{
			MyIsoNs.MyMaster.GetCommand.StopProg();
		}
		public Int32 ReadLineaReal()
		{
			return MyIsoNs.MyMaster.GetCommand.ReadLineaReal();
		}
		public Boolean StepMode
		{
			get{return(MyIsoNs.StatusCn.IsStatusStepMode);}
			set{MyIsoNs.MyMaster.GetCommand.EnableStepProg = value;}
		}
		public Boolean ExecuteScript(String Code, out IsoNs.ErrorCompiler[] Error)
		{
			Error = null;
			if(!RunIsOk())
				return(false);

			// Compiler parameters are saved before SetOptScript changes them, and restored on both
			// the error and the success path.
			MyIsoNs.SaveParCompiler();

			// If Code does not end with a newline, END_PROGRAM is joined to its last line.
			Code += "END_PROGRAM\n";
			MyIsoNs.SetOptScript();
			Error = MyIsoNs.CompileFileIso_script(Code);
			if(Error != null)
			{
				MyIsoNs.RestoreParCompiler();
				return false;
			}
			// The compiled output is loaded before the compiler settings are restored.
			MyIsoNs.MyMaster.LoadCode(MyIsoNs.NewComp.CodeOut, 1);

			MyIsoNs.RestoreParCompiler();//Automaticamente vengono reimpostati i valori originari

			ParamRun NewPar = new ParamRun();
			// Execution starts at address 0 with every other event address set to -1.
			NewPar.AddrStart = 0;
			NewPar.AddrMstop = -1;
			NewPar.AddrMgoBlock = -1;
			NewPar.AddrMerror = -1;
			NewPar.AddrMpause = -1;
			NewPar.AddrMgoPause = -1;
			NewPar.AddrMgoRetrace = -1;
			NewPar.AddrMgoStart = -1;
			NewPar.AddrMgoEnd = -1;
			MyIsoNs.MyMaster.GetLink.RunProg(NewPar, 1);
			return true;
		}
	}
}

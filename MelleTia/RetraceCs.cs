/*
 * Forwards retrace commands to the CPU's retrace component. InitRetrace takes the core out of demo
 * mode, turns retrace on and starts the program, after which GoLine and the jog calls move through
 * it. ExecuteProg copies the current retrace line into the CPU's LineGoRetrace and then starts the
 * program through RunCs with line -1.
 */
using System;

namespace MelleTia
{
	public class RetraceCs
	{
		private IsoNs MyIsoNs;

		public RetraceCs(IsoNs Is)
		{MyIsoNs = Is;}

		public void InitRetrace()
		{
			MyIsoNs.MyMaster.GetLink.MyCpu.MyCpuCore.DemoMode = false;
			MyIsoNs.MyMaster.GetLink.MyCpu.MyCpuCore.Retrace = true;
			MyIsoNs.GoProgram();
		}
		public void GoLine(int Nlinea)
		{
			MyIsoNs.MyMaster.GetLink.MyCpu.MyRetrace.GoLine(Nlinea);
		}
		public Boolean GetPosAxisAtLine(out int PosX, out int Posy, int Nline)
		{
			return(MyIsoNs.MyMaster.GetLink.MyCpu.MyRetrace.GetPosAxisAtLine(out PosX, out Posy, Nline));
		}
		public void JogUp()
		{
			MyIsoNs.MyMaster.GetLink.MyCpu.MyRetrace.JogUp();
		}
		public void JogDown()
		{
			MyIsoNs.MyMaster.GetLink.MyCpu.MyRetrace.JogDown();
		}
		public void StopJog()
		{
			MyIsoNs.MyMaster.GetLink.MyCpu.MyRetrace.StopJog();
		}
		public Int32 LineRetrace
		{
			get{return(MyIsoNs.MyMaster.GetLink.MyCpu.MyRetrace.GetLineRetrace);}
		}
		public void ExecuteProg()
		{
			MyIsoNs.MyMaster.GetLink.MyCpu.LineGoRetrace = MyIsoNs.MyMaster.GetLink.MyCpu.MyRetrace.GetLineRetrace;
			MyIsoNs.ProgramRun.ExucuteProg(-1);
		}
	}
}

namespace MelleTia
{
	public class SimulCs
	{
		private IsoNs MyIsoNs;
		public SimulCs(IsoNs Is)
		{ MyIsoNs = Is;}

		public void StartSimul()
		{
			// A paused run does not return here, so it can be restarted as a simulation.
			if(MyIsoNs.StatusCn.IsStatusRun && !MyIsoNs.StatusCn.IsStatusPause)
				return;
			if(MyIsoNs.MyMaster.PreviusRun) //condizione che si verifica se si lancia la prova su un programma non iso
				return;

			MyIsoNs.MyMaster.GetLink.MyCpu.MyCpuCore.DemoMode = true;
			MyIsoNs.GoProgram();
		}
	}
}

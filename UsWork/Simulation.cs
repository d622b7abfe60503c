namespace UsWork
{
    /// <summary>
    /// Classe per la gestione della simulazione
    /// </summary>
	public class UsSimulationCs
    {
        private IsoUs MyIsoUs;
        public UsSimulationCs(IsoUs _MyIsoUs)
        {
            MyIsoUs = _MyIsoUs;
        }

        /// <summary>
        /// Metodo che Simula il Programma corrente
        /// </summary>
		public bool ExecuteSimulation()
        {
            // A paused program does not block simulation. Only running and not paused does.
            if (MyIsoUs.MyIsoNs.StatusCn.IsStatusRun && !MyIsoUs.MyIsoNs.StatusCn.IsStatusPause) return false;
            // Either refusal returns false without calling StartSimul.
            if (MyIsoUs.MyIsoNs.MyMaster.PreviusRun) return false;
            MyIsoUs.MyIsoNs.Simula.StartSimul();
            return true;
        }

    }



}

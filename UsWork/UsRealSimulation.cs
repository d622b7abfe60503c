namespace UsWork
{
    /// <summary>
    /// Classe per la simulazione con i tempi reali del programma caricato
    /// </summary>
    public class UsRealSimulation
    {
        IsoUs MyIsoUs;
        public UsRealSimulation(IsoUs _MyIsoUs)
        {
            MyIsoUs = _MyIsoUs;
        }

        /// <summary>
        /// Avvia la simulazione reale (velocità: MyUsTimeCalc.SpeedRealSimulation)
        /// </summary>
        public bool ExecuteRealSimulation()
        {
            // Same run checks as calc time: returns false while a program runs unpaused or
            // PreviusRun is set.
            return MyIsoUs.UsCalcTime._RunTime(true);
        }

        /// <summary>
        /// Ferma subito la simulazione reale
        /// </summary>
        public void StopRealSimulation()
        {
            MyIsoUs.MyMaster.GetLink.MyCpu.MyUsTimeCalc.StopCalcAndRealSimulation();
        }
    }
}

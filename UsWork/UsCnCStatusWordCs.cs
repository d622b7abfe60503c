namespace UsWork
{
    /// <summary>
    /// Classe per la lettura della status word della CnC
    /// </summary>
    public class UsCnCStatusWordCs
    {
        IsoUs MyIsoUs;
        public UsCnCStatusWordCs(IsoUs _MyIsoUs)
        {
            MyIsoUs = _MyIsoUs;
        }

        /// <summary>
        /// Each flag is read from StatusCn on every access, not cached here.
        /// </summary>
        public bool IsStatusRun
        {
            get { return MyIsoUs.MyIsoNs.StatusCn.IsStatusRun; }
        }

        public bool IsStatusPause
        {
            get { return MyIsoUs.MyIsoNs.StatusCn.IsStatusPause; }
        }

        public bool IsStatusError
        {
            get { return MyIsoUs.MyIsoNs.StatusCn.IsStatusError; }
        }

        public bool IsStatusStepMode
        {
            get { return MyIsoUs.MyIsoNs.StatusCn.IsStatusStepMode; }
        }

        /// <summary>
        /// Stato abilitazione per asse
        /// </summary>
        public bool[] IsStatusEnableAxes
        {
            // Indexed by axis; AllAxesReady reads it from 0 to NumberOfAxes - 1.
            get { return MyIsoUs.MyIsoNs.StatusCn.IsStatusEnableAxis; }
        }

        /// <summary>
        /// Stato homing per asse
        /// </summary>
        public bool[] IsStatusHomingAxes
        {
            get { return MyIsoUs.MyIsoNs.StatusCn.IsStatusHomeAxis; }
        }
    }
}

namespace UsWork
{
    /// <summary>
    /// Classe per gli ingressi e le uscite digitali della CnC
    /// </summary>
    public class UsInputOutputCs
    {
        IsoUs MyIsoUs;
        public UsInputOutputCs(IsoUs _MyIsoUs)
        {
            MyIsoUs = _MyIsoUs;
        }

        /// <summary>
        /// Legge un gruppo di 8 ingressi digitali
        /// </summary>
        public int ReadGroupDigitalInputs(int Group)
        {
            // The group index is passed through unchecked; each group packs 8 signals into one
            // int.
            return MyIsoUs.MyIsoNs.CnIO.ReadGroupInputDig(Group);
        }

        /// <summary>
        /// Legge un gruppo di 8 uscite digitali
        /// </summary>
        public int ReadGroupDigitalOutputs(int Group)
        {
            return MyIsoUs.MyIsoNs.CnIO.ReadGroupOutDig(Group);
        }

        public bool ReadDigitalInput(int Input)
        {
            // Any nonzero reading counts as set.
            return MyIsoUs.MyIsoNs.CnIO.ReadDigitalInput(Input) != 0;
        }

        /// <summary>
        /// Set / reset di una uscita digitale
        /// </summary>
        public void WriteDigitalOutput(int Output, bool State)
        {
            // true is sent as 1 and false as 0.
            MyIsoUs.MyIsoNs.CnIO.SetResDigitalOut(Output, State ? 1 : 0);
        }
    }
}

namespace UsWork
{
    /// <summary>
    /// Classe per lo stato dei posizionatori
    /// </summary>
    public class UsPositionerCs
    {
        IsoUs MyIsoUs;
        public UsPositionerCs(IsoUs _MyIsoUs)
        {
            MyIsoUs = _MyIsoUs;
        }

        /// <summary>
        /// Numero dei posizionatori configurati
        /// </summary>
        public int NumberOfPositioners
        {
            get { return MyIsoUs.MyMaster.GetLink.MyCpu.MyFuncPosiz.NumberOfPosit; }
        }

        /// <summary>
        /// Legge se il posizionatore è abilitato
        /// </summary>
        /// <returns>false se l'indice è fuori range</returns>
        public bool IsEnabled(int PositionerIndex, out bool Enabled)
        {
            Enabled = false;
            // The count is re-read on each call. An out-of-range index returns false and leaves
            // Enabled false.
            if (PositionerIndex < 0 || PositionerIndex >= NumberOfPositioners)
                return false;
            Enabled = MyIsoUs.MyMaster.GetLink.MyCpu.MyFuncPosiz.PosIsEnable(PositionerIndex);
            return true;
        }

        /// <summary>
        /// Legge se il posizionatore ha eseguito l'homing
        /// </summary>
        /// <returns>false se l'indice è fuori range</returns>
        public bool IsHoming(int PositionerIndex, out bool Homing)
        {
            Homing = false;
            // Same bound as IsEnabled; a false return means the index was invalid, not that homing
            // is missing.
            if (PositionerIndex < 0 || PositionerIndex >= NumberOfPositioners)
                return false;
            Homing = MyIsoUs.MyMaster.GetLink.MyCpu.MyFuncPosiz.PosIsHoming(PositionerIndex);
            return true;
        }
    }
}

namespace UsWork
{
    /// <summary>
    /// Classe per la lettura della memoria della CnC
    /// </summary>
    public class UsCnCMemoryCs
    {
        IsoUs MyIsoUs;
        /// <summary>
        /// Only stores the owning IsoUs; the class exposes no other members.
        /// </summary>
        public UsCnCMemoryCs(IsoUs _MyIsoUs)
        {
            MyIsoUs = _MyIsoUs;
        }
    }
}

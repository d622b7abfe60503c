namespace UsWork
{
    /// <summary>
    /// Classe per le funzioni M della CnC (esecuzione notificata da IsoUs.M_CnC_ExecuteChanged)
    /// </summary>
    public class UsCncMFunctionsCs
    {
        IsoUs MyIsoUs;
        /// <summary>
        /// Only stores the owning IsoUs; the class exposes no other members.
        /// </summary>
        public UsCncMFunctionsCs(IsoUs _MyIsoUs)
        {
            MyIsoUs = _MyIsoUs;
        }
    }
}

namespace UsWork
{
    /// <summary>
    /// Classe per la gestione dei secondi limiti (attivazione notificata da IsoUs.Us2ndLimitsChanged)
    /// </summary>
    public class Us2ndLimitsManager
    {
        IsoUs MyIsoUs;
        /// <summary>
        /// Only stores the owning IsoUs; the class exposes no other members.
        /// </summary>
        public Us2ndLimitsManager(IsoUs _MyIsoUs)
        {
            MyIsoUs = _MyIsoUs;
        }
    }
}

namespace UsWork
{
    /// <summary>
    /// Classe per la lettura degli allarmi attivi della CnC
    /// </summary>
    public class UsCnCErrorsCs
    {
        IsoUs MyIsoUs;
        public UsCnCErrorsCs(IsoUs _MyIsoUs)
        {
            MyIsoUs = _MyIsoUs;
        }

        /// <summary>
        /// Legge gli allarmi CnC attivi: ID = codice tra parentesi (es. "(E01)"), Descr = descrizione
        /// </summary>
        /// <returns>true se c'è almeno un allarme</returns>
        public bool GetErrors(out string[] ID, out string[] Descr)
        {
            string[] CnError, NsError;
            ID = null;
            Descr = null;
            MyIsoUs.MyIsoNs.CnError.GetCnNsError(out CnError, out NsError);
            // A null list returns false with both outputs null. An empty list still returns true,
            // with empty arrays.
            if (CnError == null) return false;

            ID = new string[CnError.Length];
            Descr = new string[CnError.Length];
            for (int i = 0; i < CnError.Length; i++)
            {
                // Splits at the first ')': "(E01) Overtemp" gives ID "(E01)" and Descr "Overtemp".
                // Without a ')', both hold the whole text.
                int n = CnError[i].IndexOf(')');
                ID[i] = n < 0 ? CnError[i] : CnError[i].Substring(0, n + 1);
                Descr[i] = n < 0 ? CnError[i] : CnError[i].Substring(n + 1).Trim();
            }
            return true;
        }
    }
}

namespace UsWork
{
    /// <summary>
    /// Classe per la gestione Probe Sensor
    /// </summary>
	public class UsProbeCs
    {
        private IsoUs MyIsoUs;
        public UsProbeCs(IsoUs _MyIsoUs)
        {
            MyIsoUs = _MyIsoUs;
        }

		public double[] GetAxesValue {
            get
            {
                // Each read calls GetQuoteSens again, because nothing is cached here.
                return MyIsoUs.MyIsoNs.AcqSens.GetQuoteSens();
            }

		}


		/// <summary>
        /// Metodo che effettua il probing con la quota passata
        /// </summary>
        /// <param name="AxesValue">Quota di rilevamento</param>
        /// <returns></returns>
		public bool StartProbeAcquisition(double[] AxesValue)
        {
            // AxesValue is passed on unchecked, and the result of StartAcqSens is returned
            // unchanged.
            return MyIsoUs.MyIsoNs.AcqSens.StartAcqSens(AxesValue);
        }

    }



}

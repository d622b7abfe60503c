namespace UsWork
{
    /// <summary>
    /// Classe per le posizioni degli assi e le risoluzioni della CnC
    /// </summary>
    public class UsAxesValueCs
    {
        IsoUs MyIsoUs;
        public UsAxesValueCs(IsoUs _MyIsoUs)
        {
            MyIsoUs = _MyIsoUs;
        }

        /// <summary>
        /// Risoluzione quote (parametro RESQUOTE: unità interne per unità reale)
        /// </summary>
        public int AxesResolution
        {
            // Internal units per real unit: with ResQuote 1000, an internal value of 12500 is 12.5
            // real units.
            get { return MyIsoUs.MyMaster.GetLink.MyCpu.ResQuote; }
        }

        /// <summary>
        /// Risoluzione feed (parametro FEEDRES)
        /// </summary>
        public int FeedResolution
        {
            get { return MyIsoUs.MyMaster.GetLink.MyCpu.ResFeed; }
        }

        /// <summary>
        /// Tempo di campionamento della CnC (ms)
        /// </summary>
        public double CncTaskTime
        {
            get { return MyIsoUs.MyMaster.GetLink.MyCpu.TauMicro; }
        }

        /// <summary>
        /// Quota teorica dell'asse in unità reali
        /// </summary>
        public double ReadDemandPosition(int AxisIndex)
        {
            // The result is in real units, not internal units; the axis index is passed through
            // unchecked.
            return MyIsoUs.MyIsoNs.CnIO.ReadQuotaTeor(AxisIndex);
        }
    }
}

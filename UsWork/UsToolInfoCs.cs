namespace UsWork
{
    public class UsToolInfoCs
    {
        IsoUs MyIsoUs;

        public UsToolInfoCs(IsoUs _MyIsoUs)
        {
            MyIsoUs = _MyIsoUs;
        }

        /// <summary>
        /// Verify if tool lenght is activated'
        /// </summary>
        public bool IsToolLengthActivated
        {
            get
            {
                // Either G43 correction or L correction being active counts as tool length
                // activated.
                if (MyIsoUs.MyMaster.GetLink.MyCpu.AttivaCorrG43 || MyIsoUs.MyMaster.GetLink.MyCpu.AttivaCorrL) return true;
                else return false;
            }
        }

        /// <summary>
        ///  Get tool diameter set in GDesk tool dialog
        /// </summary>
        public double GetToolDiameterSet
        {
            get
            {
                // Stored as a radius and doubled here: for example a RaggioUt of 3.0 gives a
                // diameter of 6.0.
                return MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].CompensaUt.RaggioUt * 2.0;
            }
        }

        /// <summary>
        /// Get tool lenght set in GDesk tool dialog
        /// </summary>
        public double GetToolLengthSet
        {
            get
            {
                // Like the other tool properties, this reads only entry 0 of VarCpu.
                return MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].CorrettoreLungh.Lunghezza;
            }
        }

        /// <summary>
        /// Get index of axisl enghegth activated in GDesk tool dialog
        /// </summary>
        public int GetIndexAxisLengthEnabled
        {
            get
            {
                // Axis index as stored in CorrettoreLungh.QualeAsse, passed through unchanged.
                return MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].CorrettoreLungh.QualeAsse;
            }
        }

        /// <summary>
        /// Get tool type set in GDesk tool dialog
        /// true if is a turning tool
        /// </summary>
        public bool GetToolDirection
        {
            get
            {
                return MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].CorrettoreLungh.Senso;
            }
        }

    }
}

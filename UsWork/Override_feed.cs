//Descrizione: Modulo per la gestione dell'override della velocità di avanzamento
using System;

namespace UsWork
{
    /// <summary>
    /// Classe per la gestione dell'override per fare pulsanti o slider da trasferire nell'uscita
    /// </summary>
	public class UsOverrideFeedCs
    {
        private IsoUs MyIsoUs;

        public UsOverrideFeedCs(IsoUs _MyIsoUs)
        {
            MyIsoUs = _MyIsoUs;
        }

		/// <summary>
		/// Pure pass-through to JogAxis.ExtOverride. This class keeps no copy, so a read always
		/// reflects the jog state.
		/// </summary>
		public bool ExternalOverrideFeed {
            get{
                return MyIsoUs.MyIsoNs.JogAxis.ExtOverride;
            }
            set{
                MyIsoUs.MyIsoNs.JogAxis.ExtOverride = value;
            }
		}


        /// <summary>
        /// Propetà per il Valore della percentuale per il rallentamento da 0-100%
        /// </summary>
		public int OverrideFeedAxes {
            get
            {
                return MyIsoUs.MyIsoNs.JogAxis.FeedAxis;
            }
            set
            {
                // Bounds are inclusive. An out-of-range value throws before FeedAxis is written,
                // so the previous percentage stays in place.
                if (value < 0 || value > 100) throw new Exception("Value out of range (0-100%)");
                MyIsoUs.MyIsoNs.JogAxis.FeedAxis = value;
            }
		}

    }



}

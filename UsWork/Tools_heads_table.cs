//Descrizione: Modulo per la gestione degli Utensili e delle teste
using GalmeNex;

namespace UsWork
{
    /// <summary>
    /// Selection and reads go through ParTabUtHd, while writes go through GetLoadConfig and saving
    /// goes through MyIsoUs.MyMaster.
    /// </summary>
    public class UsToolsHeadsTableCs
    {
        private IsoUs MyIsoUs;

        public UsToolsHeadsTableCs(IsoUs _MyIsoUs)
        {
            MyIsoUs = _MyIsoUs;
        }

        /// <summary>
        /// Ritorna il numero totale di tabelle utensili disponibili
        /// </summary>
		public int GetNumberOfToolTables
        {
            get
            {
                return MyIsoUs.MyIsoNs.Config.NsConfig.GetNtab;
            }
        }

        /// <summary>
        /// Ritorna il numero totale di tabelle testa disponibili
        /// </summary>
		public int GetNumberOfHeads
        {
            get
            {
                return MyIsoUs.MyIsoNs.Config.NsConfig.GetNhead;
            }
        }

        /// <summary>
        /// Restituisce la tabella utensile  associata[0-(NNtabUT-1)]
        /// </summary>
        public int SelectToolTable
        {
            get
            {
                return MyIsoUs.MyIsoNs.ParTabUtHd.SelectTabUt;
            }
            set
            {
                // There is no range check against GetNumberOfToolTables; the value is passed
                // straight on.
                MyIsoUs.MyIsoNs.ParTabUtHd.SelectTabUt = value;

            }
        }



        /// <summary>
        /// Proprietà per impostare o leggere la testa attiva
        /// </summary>
        /// <returns>ritorna la testa attiva</returns>
        public int SelectHead
        {
            get
            {
                return MyIsoUs.MyIsoNs.ParTabUtHd.SelectHd;
            }
            set
            {
                // Likewise, this is not checked against GetNumberOfHeads.
                MyIsoUs.MyIsoNs.ParTabUtHd.SelectHd = value;
            }
        }






        /// <summary>
        /// Metodo che permette di salvare la tabella utensile caricata
        /// </summary>
		public void SaveToolTabelParameters()
        {
            // The write methods never call this, so saving is a separate step left to the caller.
            MyIsoUs.MyMaster.GetLoadConfig.SaveTabUt();
        }

        /// <summary>
        /// Metodo che permette di scrivere dei valori attrverso un indice
        /// </summary>
        /// <param name="Value">valore parametro da scrivere</param>
        /// <param name="TableIndex">Indice della tabella</param>
        /// <param name="ParameterIndex">Indice del parametro da scrivere[0-12]</param>
		public void WriteToolParameter(double Value, int TableIndex, int ParameterIndex)
        {
            MyIsoUs.MyIsoNs.MyMaster.GetLoadConfig.WriteParTab(Value, TableIndex, ParameterIndex);
        }


        /// <summary>
        /// Metodo che permette di scrivere dei valori attrverso un indice
        /// </summary>
        /// <param name="Value">valore parametro da scrivere</param>
        /// <param name="HeadIndex">Indice della testa</param>
        /// <param name="ParameterIndex">Indice del parametro da scrivere[0-11]</param>
        public void WriteHeadParameter(double Value, int HeadIndex, int ParameterIndex)
        {
            // WriteParTHead takes the index arguments first and Value last, the reverse of
            // WriteParTab above. Keep each order when editing.
            MyIsoUs.MyIsoNs.MyMaster.GetLoadConfig.WriteParTHead(HeadIndex, ParameterIndex, Value);
        }

        /// <summary>
        /// Metodo che restituisce i parametri della tabella utensile corrente 
        /// </summary>
        /// <param name="ParameterIndex">Indice da leggere[0-12]</param>
        /// <returns></returns>
		public double GetToolParameter(int ParameterIndex)
        {
            // No table index is taken, so the result depends on the table ParTabUtHd currently
            // holds, not on any TableIndex used for writing.
            return MyIsoUs.MyIsoNs.ParTabUtHd.GetParTab(ParameterIndex);
        }


        /// <summary>
        /// Metodo che restituisce i parametri della testa corrente
        /// </summary>
        /// <param name="ParameterIndex">Indice da leggere[0-11]</param>
        /// <returns></returns>
		public double GetHeadParameter(int ParameterIndex)
		{
			return MyIsoUs.MyIsoNs.ParTabUtHd.GetParHd(ParameterIndex);
		}

    }



}

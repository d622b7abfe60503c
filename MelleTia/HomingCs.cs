using System;
using GalmeNex.Gest;

namespace MelleTia
{
    /// <summary>
    /// Homing commands for the CN selected by IsoNs.SetCn. MyIsoNs.MyMaster must exist before any
    /// member is used.
    /// </summary>
    public class HomingCs
    {
        private IsoNs MyIsoNs;
        public HomingCs(IsoNs Is)
        {
            MyIsoNs = Is;
        }

        //interface
        /// <summary>
        /// Restituisce una copia (ma potrebbe anche essere il riferimento diretto) all'array
        /// già calcolato dal CN, che indica la sequenza di accenzazzione degli assi di home.
        /// </summary>
        public int[] GetSeqHoming
        {
            get{return MyIsoNs.MyMaster.GetLoadConfig.GetSeqHoming;}
        }

        //interface
        /// <summary>
        /// Restituisce una copia (ma potrebbe anche essere il riferimento diretto) all'array 
        /// che contiene il nome delle variabili dei vari assi.
        /// </summary>
        public string[] GetNomiAssi
        {
            get { return MyIsoNs.MyMaster.GetLoadConfig.NomiAssi; }
        }

        
        //interface
        /// <summary>
        /// In caso di assi assoluti, usando preset assoluti, setta il contatore per tenerlo in memoria, significa che
        /// quella specifica posizione del motore significa la quota impostata nelle variabili SME e SMF
        /// </summary>
        /// <param name="Naxis">Numero asse da preimpostare</param>
        public void PresetAbsEnc(int Naxis)
        {
            // Valid axes are 0 to Nassi-1. With Nassi 4, a Naxis of 4 throws before any command
            // reaches the CN.
            if (Naxis < 0 || Naxis >= MyIsoNs.MyMaster.GetLoadConfig.Nassi)
                throw new Exception("No Axis");

            MyIsoNs.MyMaster.GetCommand.PreserAbsoluteEnc(Naxis);
        }
        //interface
        /// <summary>
        /// Ritorna il valore dello sfasamento tacche (gia' scalato di 1/10) relativo ad un determinato asse
        /// </summary>
        /// <param name="Naxis">Numero ordinato degli assi, vedi NomiAssi</param>
        /// <returns>ritorna 0 se non e' assegnato ad un asse. Valore con una divisione di 10. 2345 valore ritornato significa 234.5 tacche</returns>
       
        public int ReadSfasaTacca(int Naxis)
        {
            // Checked before reading, so an out-of-range axis throws instead of returning a value.
            if (Naxis < 0 || Naxis >= MyIsoNs.MyMaster.GetLoadConfig.Nassi)
                throw new Exception("No Axis");
            return MyIsoNs.MyMaster.GetCommand.ReadSfasaTacca(Naxis);

        }

        //interface
        /// <summary>
        /// Indica che quello specifico asse e' stato gia' fatto l'home (l'azzeramento della quota)
        /// </summary>
        /// <param name="Axis">array di 16 boolean, se trovato dato setta la condizione.</param>
        public void ResetBitHoming(Boolean[] Axis)
        {
            // The CN is told first and the local flags follow. Axis must not be null. No true
            // entry may sit at an index of Nassi or more, because m_HomeAxis is sized to Nassi in
            // IsoNs.InstanzClass. False entries leave the local flag as it is.
            MyIsoNs.MyMaster.GetCommand.ResetBitHoming(Axis);
            for (int i = 0; i < Axis.Length; i++)
            {
                if (Axis[i])
                    MyIsoNs.StatusCn.m_HomeAxis[i] = false;
            }
        }


        //interface (parte con abilitazione automatica)
        /// <summary>
        /// Inizio di un home asse (polarita, accelerazione, inversione...) in caso di ripartenza avviene automaticamente l'inversione.
        /// </summary>
        /// <param name="Naxis">Numero di asse</param>
        public void StartHoming(int Naxis)
        {
            // Naxis is passed on as given, without the bound check used by PresetAbsEnc.
            MyIsoNs.MyMaster.GetCommand.StartHome(Naxis);
        }
        //Interface
        public void StopHoming()
        {
            // Homing is stopped through the same command used to stop jogging.
            MyIsoNs.MyMaster.GetCommand.StopJog();
        }

        //interface
        /// <summary>
        /// Disabilita/Abilita asse, setta come vuole le polarita, accelerazione...usa i precedenti parametri e in piu' disabilita/abilita asse
        /// </summary>
        /// <param name="Naxis">Numero di asse</param>
        public void EnableAxis(int Naxis, Boolean Stato)
        {
            MyIsoNs.MyMaster.GetCommand.EnableAxis(Naxis, Stato);
        }
    }
}

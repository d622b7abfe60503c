using System;

namespace MelleTia
{
    public class AcqCs
    {
        /*
         * Comando eseguito dall'utente (ISO)
         * spedisce a Iso i dati prelevati dal client
         * Iso spedisce il comando a CN
         * CN riceve comando e copia su sharedmemory
         * il dlg sendmt invia il comando a Cpu e toglie dalla sharedmemory
         * Cpu esegue il comando e setta il bit di esecuazione del comando
         * Dlg sendmt legge bit esecuzione comando e lo comunica a CN (se ha finito)
         * CN mette il bit corrispondente nel struttura comuni (condivisa con Iso)
         * Iso comunica che il comando e' finito (dopo checkcmd e bit cmd == false) 
         */
        private IsoNs MyIsoNs;
        public AcqCs(IsoNs Is)
        {
            MyIsoNs = Is;
        }

        void ResetBitAcq()
        {
            MyIsoNs.MyMaster.GetCommand.ResetBitAcq();
        }

        //iterface
        public double[] GetQuoteSens()
        {
            // Holds one entry per configured axis (Nassi); entry i is the value read for axis i.
            double[] Riscolo = new double[MyIsoNs.MyMaster.GetLoadConfig.Nassi];

            for (int i = 0; i < MyIsoNs.MyMaster.GetLoadConfig.Nassi; i++)
            {
                Riscolo[i] = MyIsoNs.CnIO.ReadQuotaTeor(i);
            }
            return Riscolo;
        }
        //iterface
        public Boolean StartAcqSens(Double[] QuoteAssi)
        {
            // The array must hold exactly Nassi values, or nothing is sent and the method returns
            // false. A null array throws.
            if (QuoteAssi.Length != MyIsoNs.MyMaster.GetLoadConfig.Nassi)
                return false;

            // Blocks the calling thread, polling every 50 ms until the axes stop moving. There is
            // no timeout.
            while (MyIsoNs.StatusCn.IsStatusMove)
                System.Threading.Thread.Sleep(50);

            // The acquisition bit is reset before the start command. Doing it afterwards could
            // clear a bit already set by this acquisition.
            ResetBitAcq();

            MyIsoNs.MyMaster.GetCommand.StartAcqSens(QuoteAssi);
            
            return true;
        }

    }
}

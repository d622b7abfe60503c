/*
 * Reads controller alarms from a block of Int32 words starting at AddrAllarmi. Word 8 holds an
 * error code and word 7 a program line index, and that error is checked first. Then the Cpu is
 * made to refresh the CN alarms, and words 0 up to GruppiAllarm are translated into messages by
 * GetCnError. GetError returns only the first kind it finds, while GetCnNsError reports both kinds
 * through its out parameters.
 */
using System;

namespace MelleTia
{
    public class CnErrorCs
    {
        private IsoNs MyIsoNs;
        public CnErrorCs(IsoNs Is)
        {
            MyIsoNs = Is;
        }

        //vedi RunApplication vedi ParseRX
        private void ForceReadCnC()
        {
            // Sets the flag and polls every 10 ms until other code clears it; there is no timeout,
            // so the call blocks for as long as the flag stays set.
            MyIsoNs.MyMaster.GetLink.MyCpu.ForceReadCnAllarm = true;
            do
            {
                System.Threading.Thread.Sleep(10);
            } while (MyIsoNs.MyMaster.GetLink.MyCpu.ForceReadCnAllarm);
        }

        /// <summary>
        /// Ritorna l'elenco eventuali (anche zero elementi, 0 se va tutto bene) degli allarmi attivi di Cpu.
        /// </summary>
        /// <returns>array di stringhe degli errori</returns>
        public string[] GetError()
        {
            // A nonzero word 8 takes priority, and the CN alarm groups are then not read.
            int er = MyIsoNs.MyMaster.GetLink.ReadInt32.Invoke(MyIsoNs.MyMaster.GetFixedVar.AddrAllarmi + 8);
            if (er != 0)
            {
                string[] Messaggi = new string[1];
                int RigaIp;
                RigaIp = MyIsoNs.MyMaster.GetLink.ReadInt32.Invoke(MyIsoNs.MyMaster.GetFixedVar.AddrAllarmi + 7);
                // For example er=1005 with RigaIp=41 gives "Linea :42 " plus GetInternalError(5),
                // and er=3 gives GetDefineError(2).
                if (er >= 1000)
                {
                    Messaggi[0] = "Linea :" + (RigaIp + 1).ToString() + " " + MyIsoNs.MyMaster.GetLoadConfig.GetInternalError(er - 1000); ;
                }
                else
                {
                    Messaggi[0] = MyIsoNs.MyMaster.GetLoadConfig.GetDefineError(er - 1);
                }
                return Messaggi;
            }

            // The refresh runs before the status test, so the alarm words and the status are both
            // read after the Cpu update.
            ForceReadCnC();

            // The array has 8 slots, so GruppiAllarm above 8 makes the loop below throw
            // IndexOutOfRangeException.
            int[] CodErr = new int[8];
 
            if (!MyIsoNs.StatusCn.IsStatusError)
                return null;

            for (int i = 0; i < MyIsoNs.MyMaster.GetLoadConfig.GruppiAllarm; i++)
            {
                CodErr[i] = MyIsoNs.MyMaster.GetLink.ReadInt32.Invoke(MyIsoNs.MyMaster.GetFixedVar.AddrAllarmi + i);
            }
            string[] TestoErr = MyIsoNs.MyMaster.GetLoadConfig.GetCnError(CodErr);
            // Both a null and an empty translation are reported as null, meaning no alarms.
            if (TestoErr == null) 
                return null;
                if (TestoErr.Length == 0) 
                    return null;
                return TestoErr;
        }

        /// <summary>
        /// Ritorna l'elenco eventuali (anche zero elementi, 0 se va tutto bene) degli allarmi attivi di Cpu.
        /// </summary>
        /// <returns>array di stringhe con elenco errori</returns>
        public Boolean GetCnNsError(out string[] CnError, out string[] NsError)
        {
            int er;
            Boolean esito = false;

            NsError = null;
            CnError = null;

            // Unlike GetError, this does not return early, so NsError and CnError can both be
            // filled in the same call.
            er = MyIsoNs.MyMaster.GetLink.ReadInt32.Invoke(MyIsoNs.MyMaster.GetFixedVar.AddrAllarmi + 8);
            if (er != 0)
            {
                NsError = new string[1];
 
                int RigaIp = MyIsoNs.MyMaster.GetLink.ReadInt32.Invoke(MyIsoNs.MyMaster.GetFixedVar.AddrAllarmi + 7);
                if (er >= 1000)
                {
                    NsError[0] = "Linea :" + (RigaIp + 1).ToString() + " " + MyIsoNs.MyMaster.GetLoadConfig.GetInternalError(er - 1000); ;
                }
                else
                {
                    NsError[0] = MyIsoNs.MyMaster.GetLoadConfig.GetDefineError(er - 1);
                }
                esito = true;
            }

            ForceReadCnC();
 
            int[] CodErr = new int[8];

            for (int i = 0; i < MyIsoNs.MyMaster.GetLoadConfig.GruppiAllarm; i++)
            {
                CodErr[i] = MyIsoNs.MyMaster.GetLink.ReadInt32.Invoke(MyIsoNs.MyMaster.GetFixedVar.AddrAllarmi + i);
            }

            CnError = MyIsoNs.MyMaster.GetLoadConfig.GetCnError(CodErr);
            // An empty result becomes null, so esito turns true only when there are real CN
            // messages.
            if (CnError != null && CnError.Length == 0)  CnError = null;
            if (CnError != null)
                esito = true;
            // True when either array holds at least one message.
            return esito;
        }
 
     

        public void ResetAllarmCn()
        {
            MyIsoNs.MyMaster.GetCommand.ResetAllarm();
        }

     }

}

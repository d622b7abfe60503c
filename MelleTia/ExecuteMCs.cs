using System;

namespace MelleTia
{
    /// <summary>
    /// Thin wrapper over the CN command layer. Every call goes through MyIsoNs.MyMaster, which
    /// exists only after IsoNs.SetCn.
    /// </summary>
    public class ExecuteMcs
    {
        private IsoNs MyIsoNs;
        public ExecuteMcs(IsoNs Is)
        {
            MyIsoNs = Is;
        }

        //Iterface
        public Int32 ReadParM(Int32 Npar)
        {
            return MyIsoNs.MyMaster.GetCommand.ReadParM(Npar);
        }
        //iterface
        public Boolean WriteParM(Int32 Npar, Int32 Val)
        {
            return MyIsoNs.MyMaster.GetCommand.WriteParM(Npar, Val);
        }

        /// <summary>
        /// Attesa sincronizza di fine lavoro. Fa partire una M, incrementa il tempo di attesa
        /// </summary>
        /// <param name="ParM">5 parametri da copiare su pars[1..5]; se null non copia</param>
        /// <param name="CodeM">Codice della M da far eseguire</param>
        /// <returns></returns>
        public Boolean GoMtoCn(int CodeM, int[] ParM)
        {
 
            // Each ParM[i] is written to parameter i, starting at 0, for the whole array. The
            // writes happen before the M starts so that the M reads them. With a null ParM the M
            // starts on the parameters as they already are.
            if (ParM != null)
            {
                for (int i = 0; i < ParM.Length; i++)
                {
                    MyIsoNs.MyMaster.GetCommand.WriteParM(i, ParM[i]);
 
                }
                 
            }
            // Only the result of GoMtoCN is returned. The WriteParM results above are not checked.
            return MyIsoNs.MyMaster.GetCommand.GoMtoCN(CodeM);
        }

        public void StopMtoCn()
        {
            MyIsoNs.MyMaster.GetCommand.StopCnMacro();
        }
    }
}

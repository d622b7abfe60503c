using System.IO;
using System.Windows.Forms;

namespace MelleTia
{
    /// <summary>
    /// M,HM user compiler link
    /// </summary>
    public class MhMCs
    {
        private IsoNs MyIsoNs;

        /// <summary>
        /// Costruttore
        /// </summary>
        /// <param name="Is">Instanza di IsoNs</param>
        public MhMCs(IsoNs Is)
        {
            MyIsoNs= Is;
        }

        /// <summary>
        /// Genera una funzione M
        /// </summary>
        /// <param name="Nm">Get numero funzione M [-1] disable</param>
        /// <param name="Code">Codice sorgente per M</param>
        /// <param name="Error">Ritorna elenco errori</param>
        /// <returns>Ritorna true se genera</returns>
        public bool GenerateM(int Nm, string Code, out IsoNs.ErrorCompiler[] Error)
        {
            Error = null;
            if (File.Exists(MyIsoNs.MyMaster.GetLoadConfig.GetPathIsoNs + "\\Data_M\\M_" + Nm.ToString() + ".isx"))
            {
                // Declining returns false while Error is still null. A caller must rely on the
                // return value, not Error, to tell a cancel from success.
                if (MessageBox.Show("Sostituisco M [" + Nm.ToString() + "] ???", "ATTENZIONE !!!", MessageBoxButtons.YesNo) == DialogResult.No) 
                    return false;
            }
            // Only one target is active at a time: FuncHM is set to -1 while an M function is
            // generated.
            MyIsoNs.NewComp.FuncM = Nm; //Set function M
            MyIsoNs.NewComp.FuncHM = -1;
            MyIsoNs.NewComp.InsertNlinea = false;
            Error = MyIsoNs.CompileFileIso(Code);
            // This runs after every compile that returns, whether or not errors were reported.
            MyIsoNs.SetOptCompiler(); //Set new compiler option
            // Success means a null error array. An empty array still counts as failure.
            if (Error == null) return true;
            else return false;

        }

        /// <summary>
        /// Genera una funzione HM
        /// </summary>
        /// <param name="Nm">Get numero funzione HM [-1] disable</param>
        /// <param name="Code">Codice sorgente per HM </param>
        /// <param name="Error">Ritorna elenco errori</param>
        /// <returns>Ritorna true se generato</returns>
        public bool GenerateHM(int Nm, string Code, out IsoNs.ErrorCompiler[] Error)
        {
            Error = null;

            if (File.Exists(MyIsoNs.MyMaster.GetLoadConfig.GetPathIsoNs + "\\Data_HM\\HM_" + Nm.ToString() + ".isx"))
            {
                if (MessageBox.Show("Sostituisco HM [" + Nm.ToString() + "] ???", "ATTENZIONE !!!", MessageBoxButtons.YesNo) == DialogResult.No)
                    return false;
            }

            // FuncM is set to -1 so this compile targets only the HM function.
            MyIsoNs.NewComp.FuncM = -1;
            MyIsoNs.NewComp.FuncHM = Nm;//Set Funzione HM
            MyIsoNs.NewComp.InsertNlinea = false; //In HM non viene messo numero di linea
            
            Error = MyIsoNs.CompileFileIso(Code);
            MyIsoNs.SetOptCompiler(); //Set new compiler option
            if (Error == null) return true;
            else return false;
        }
    }
}

/*
 * Compiles G-code text into numbered M or HM functions through the compiler held by the shared
 * IsoUs object. The public Generate methods call the private pair, which ask before overwriting an
 * existing .isx file. The pair then set the compiler's target fields, compile, and call
 * SetOptCompiler afterwards. The compiler's errors are then converted for the caller, and the
 * compiled output of M 60000 is also written to a binary file.
 */
using System.IO;


namespace UsWork
{
    public class UsMHMfunctionsCs
    {
        /// <summary>
        /// The owning IsoUs instance, through which every compiler, configuration and file-path
        /// access in this class goes.
        /// </summary>
        private IsoUs MyIsoUs;

        public UsMHMfunctionsCs(IsoUs _MyIsoUs)
        {
            MyIsoUs = _MyIsoUs;
        }



        /// <summary>
        /// Metodo Per Generare una functione M
        /// </summary>
        /// <param name="Nm">Numero associato alla funzione M</param>
        /// <param name="Code">Codice della funzione</param>
        /// <param name="Error">Error di compilazione</param>
        /// <returns>errore se si verifica</returns>
		private bool GenerateM(int Nm, string Code, out  MelleTia.IsoNs.ErrorCompiler[] Error)
        {
            Error = null;
            string Path = MyIsoUs.MyIsoNs.MyMaster.GetLoadConfig.GetPathIsoNs;
            // For example, Nm = 12 gives "<GetPathIsoNs>\Data_M\M_12.isx".
            Path += "\\Data_M\\M_" + Nm.ToString() + ".isx";
            // If the user answers No, the method returns false with Error still null, so false
            // with no errors means the replacement was declined.
            if (File.Exists(Path))
            {
                string Messa = StyleProp.Locale.Instance["@_REPLACE M"] + Nm.ToString() + "] ?";
                string Capt = StyleProp.Locale.Instance["@_WARNING"];
                System.Windows.MessageBoxResult Result = System.Windows.MessageBox.Show(Messa, Capt, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Error);
                if (Result == System.Windows.MessageBoxResult.No) return false;
            }
            // FuncHM is set to -1 so that only the M target is set before compiling.
            MyIsoUs.MyIsoNs.NewComp.FuncM = Nm;
            MyIsoUs.MyIsoNs.NewComp.FuncHM = -1;
            MyIsoUs.MyIsoNs.NewComp.InsertNlinea = false;
            Error = MyIsoUs.MyIsoNs.CompileFileIso(Code);
            // This runs after every compile, whether or not it produced errors.
            MyIsoUs.MyIsoNs.SetOptCompiler();
            // Success depends only on the compiler returning no error array.
            if (Error == null) return true;
            else return false;
        }

		private bool GenerateHM(int Nm, string Code, out  MelleTia.IsoNs.ErrorCompiler[] Error)
        {
            Error = null;
            string Path = MyIsoUs.MyIsoNs.MyMaster.GetLoadConfig.GetPathIsoNs;
            // For example, Nm = 7 gives "<GetPathIsoNs>\Data_HM\HM_7.isx".
            Path += "\\Data_HM\\HM_" + Nm.ToString() + ".isx";
            if (File.Exists(Path))
            {
                string Messa = StyleProp.Locale.Instance["@_REPLACE HM"] + Nm.ToString() + "] ?";
                string Capt = StyleProp.Locale.Instance["@_WARNING"];
                System.Windows.MessageBoxResult Result = System.Windows.MessageBox.Show(Messa, Capt, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Error);
                if (Result == System.Windows.MessageBoxResult.No) return false;
            }
            // This mirrors GenerateM with the roles swapped, so FuncM is set to -1 and only the HM
            // target is set.
            MyIsoUs.MyIsoNs.NewComp.FuncM = -1;
            MyIsoUs.MyIsoNs.NewComp.FuncHM = Nm;
            MyIsoUs.MyIsoNs.NewComp.InsertNlinea = false;
            Error = MyIsoUs.MyIsoNs.CompileFileIso(Code);
            MyIsoUs.MyIsoNs.SetOptCompiler();
            if (Error == null) return true;
            else return false;
        }





        /// <summary>
        /// Metodo per generare una funzione M, ed associarla
        /// </summary>
        /// <param name="MfunctionNumber">Funzione M</param>
        /// <param name="GCode">Codice Associato alla funzione M</param>
        /// <param name="Errors">Ritorna eventuali errori di compilazione</param>
        /// <returns></returns>
		public bool GenerateMFunction(int MfunctionNumber, string GCode, out  IsoUs.UsErrorCompiler[] Errors)
        {
            Errors = null;

            MelleTia.IsoNs.ErrorCompiler[] IsoErrors;

            bool Esito = GenerateM(MfunctionNumber, GCode, out IsoErrors);

            // The conversion also runs when the user declined the replacement, in which case
            // IsoErrors is null.
            Errors = MyIsoUs.GetErrorCompile(IsoErrors);

            // Only M 60000 gets this step, and only after a successful compile with no converted
            // errors.
            if (MfunctionNumber == 60000 && Errors == null && Esito)
            {
                string PathM = MyIsoUs.MyIsoNs.MyMaster.GetLoadConfig.GetPathIsoNs;
                PathM += "\\Data_M\\M_60000.bin";
                // File.Create overwrites any existing M_60000.bin.
                Stream MS = System.IO.File.Create(PathM);
                BinaryWriter bw = new BinaryWriter(MS);
                // Each element of CodeOut is written in order, as left by the compile that just
                // ran.
                for (int i = 0; i < MyIsoUs.UsCompiler.UsCodeCompiler.CodeOut.Count; i++) bw.Write(MyIsoUs.UsCompiler.UsCodeCompiler.CodeOut[i]);
                bw.Close();
                MS.Close();
            }


            return Esito;
        }

        /// <summary>
        /// Metodo per generare una funzione M, ed associarla
        /// </summary>
        /// <param name="HMfunctionNumber">Funzione HM</param>
        /// <param name="GCode">Codice Associato alla funzione M</param>
        /// <param name="Errors">Ritorna eventuali errori di compilazione</param>
        /// <returns></returns>
		public bool GenerateHMFunction(int HMfunctionNumber, string GCode, out  IsoUs.UsErrorCompiler[] Errors)
        {
            Errors = null;

            MelleTia.IsoNs.ErrorCompiler[] IsoErrors;

            bool Esito = GenerateHM(HMfunctionNumber, GCode, out IsoErrors);

            Errors = MyIsoUs.GetErrorCompile(IsoErrors);


            // Unlike the M path, this method writes no binary output file.
            return Esito;
        }


    }
}

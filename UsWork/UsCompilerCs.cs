using System.Collections.Generic;
using Compiler;

namespace UsWork
{
    /// <summary>
    /// Classe per la compilazione del gcode con il compilatore IsoNs
    /// </summary>
    public class UsCompilerCs
    {
        IsoUs MyIsoUs;
        public UsCompilerCs(IsoUs _MyIsoUs)
        {
            MyIsoUs = _MyIsoUs;
        }

        /// <summary>
        /// Compilatore IsoNs (codice compilato, indirizzi macro, variabili)
        /// </summary>
        public CodeIsoNs UsCodeCompiler
        {
            get { return MyIsoUs.MyIsoNs.NewComp; }
        }

        /// <summary>
        /// Numero di linee dell'ultimo codice caricato nella CnC (0 = nessun codice caricato)
        /// </summary>
        public int LastTotalCodeLoaded { get; private set; }

        /// <summary>
        /// Marker dell'ultimo programma compilato
        /// </summary>
        public List<MarkerCs> GetMarker
        {
            get { return MyIsoUs.MyIsoNs.GetMarker; }
        }

        /// <summary>
        /// Nomi delle variabili dichiarate nell'ultimo programma compilato
        /// </summary>
        public IList<string> GetUsVariables
        {
            get { return MyIsoUs.MyIsoNs.VarIsoNs.AllVarIso; }
        }

        /// <summary>
        /// Compila il gcode in memoria
        /// </summary>
        /// <param name="Gcode">Testo gcode</param>
        /// <param name="LoadInCnC">Se true e non ci sono errori carica il codice nella CnC</param>
        /// <param name="TotalLines">Linee compilate</param>
        /// <returns>null se ok, altrimenti gli errori con le linee</returns>
        public IsoUs.UsErrorCompiler[] CompileGcode(string Gcode, bool LoadInCnC, out int TotalLines)
        {
            // All three compile methods go through _Result, so the loading rules are the same for
            // each.
            return _Result(MyIsoUs.MyIsoNs.CompileFileIso(Gcode, out TotalLines), LoadInCnC);
        }

        /// <summary>
        /// Compila il gcode dal file
        /// </summary>
        public IsoUs.UsErrorCompiler[] CompileGcodeFromFile(string PathFile, bool LoadInCnC, out int TotalLines)
        {
            return _Result(MyIsoUs.MyIsoNs.CompileFromFile(PathFile, out TotalLines), LoadInCnC);
        }

        /// <summary>
        /// Compila il gcode dal file a blocchi
        /// </summary>
        public IsoUs.UsErrorCompiler[] CompileGcodeFromBlock(string PathFile, bool LoadInCnC, out int TotalLines)
        {
            return _Result(MyIsoUs.MyIsoNs.CompileFromBlock(PathFile, out TotalLines), LoadInCnC);
        }

        /// <summary>
        /// Carica nella CnC l'ultimo codice compilato senza errori
        /// </summary>
        public bool LoadCode()
        {
            if (!MyIsoUs.MyIsoNs.LoadCode()) return false;
            // Taken from the compiler after the load, so it matches the code just loaded.
            LastTotalCodeLoaded = UsCodeCompiler.TotalCodeLine;
            return true;
        }

        /// <summary>
        /// Loading happens only when there are no errors and LoadInCnC is true. The LoadCode result
        /// is not returned, so a null return does not prove the code reached the CNC.
        /// </summary>
        IsoUs.UsErrorCompiler[] _Result(MelleTia.IsoNs.ErrorCompiler[] _Err, bool LoadInCnC)
        {
            IsoUs.UsErrorCompiler[] _UsErr = MyIsoUs.GetErrorCompile(_Err);
            if (_UsErr == null && LoadInCnC) LoadCode();
            return _UsErr;
        }
    }
}

/*
 * Keeps a list of controller processes and loads a G-code file into one of them by index.
 * GcodeLoadFromFile first checks the index, the file and that the process is not running. It then
 * either passes the path to an editor callback or compiles the file directly.
 */
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using GalmeNex;
using StyleProp;

namespace UsWork
{
    /// <summary>
    /// Describe all the processes running in the system.
    /// </summary>
    public class UsMultiProcess
    {
        private IsoUs MyIsoUs = null;
        public DLoadGcodeFromFile ExtLoadGcodeFromFile = null;
        public UsMultiProcess(IsoUs _MyIsoUs)
        {
            MyIsoUs = _MyIsoUs;
            ActiveProcess = new List<IsoUs>();
        }

        private MProcessResult _CheckLoadFile(int ProcessNumber, string GcodePath)
        {
            // The list starts empty, so every index returns MprocessNumberError until entries are
            // added. The first failed check is returned.
            if (ProcessNumber >= ActiveProcess.Count || ProcessNumber < 0)
                return MProcessResult.MprocessNumberError;
            if (!File.Exists(GcodePath))
                return MProcessResult.MprocessFileNotFound;
            if (ActiveProcess[ProcessNumber].UsCnCStatusWord.IsStatusRun)
                return MProcessResult.MprocessCNCinRun;
            return MProcessResult.MprocessOk;
        }

        public MProcessResult GcodeLoadFromFile(int ProcessNumber, string GcodePath, bool LoadInEditor)
        {
            MProcessResult _Result = _CheckLoadFile(ProcessNumber, GcodePath);
            if(_Result != MProcessResult.MprocessOk)
                return _Result;
            if (LoadInEditor)
            {
                // The callback is read from the target process's own MultiProcess, not from this
                // object. A false return from it is reported as a compile error.
                if (ActiveProcess[ProcessNumber].MultiProcess.ExtLoadGcodeFromFile == null)
                    return MProcessResult.MprocessUsEditorNotFound;
                if (false == ActiveProcess[ProcessNumber].MultiProcess.ExtLoadGcodeFromFile(GcodePath))
                    return MProcessResult.MprocessGcodeCompileError;
            }
            else
            {
                int Result;
                IsoUs.UsErrorCompiler[] str =  ActiveProcess[ProcessNumber].UsCompiler.CompileGcodeFromFile(GcodePath, true, out Result);
                // A non-null error array means compilation failed.
                if (str != null)
                    return MProcessResult.MprocessGcodeCompileError;
            }                
            return MProcessResult.MprocessOk;
        }
        public enum MProcessResult
        {
            MprocessOk,
            MprocessNumberError,
            MprocessFileNotFound,
            MprocessCNCinRun,
            MprocessGcodeCompileError,
            MprocessUsEditorNotFound
        }
        public delegate bool DLoadGcodeFromFile(string GcodePath);
        /// <summary>
        /// list of the process active
        /// </summary>
        public List<IsoUs> ActiveProcess;
    }
}

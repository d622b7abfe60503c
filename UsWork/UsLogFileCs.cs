using System;
using System.IO;

namespace UsWork
{
    /// <summary>
    /// Classe per il file di log IsoUs (una riga per evento; oltre UsLogDimension il log passa in .Bak)
    /// </summary>
    public class UsLogFileCs
    {
        IsoUs MyIsoUs;
        object _Locker = new object();

        public UsLogFileCs(IsoUs _MyIsoUs)
        {
            MyIsoUs = _MyIsoUs;
        }

        /// <summary>
        /// Percorso del file di log della CnC
        /// </summary>
        public string PathUsLog
        {
            // One log per CNC index; for example, index 2 writes UsLog_2.log.
            get { return MyIsoUs.GetPathIsoUs + "\\UsLog_" + MyIsoUs.GetIndexCnC.ToString() + ".log"; }
        }

        /// <summary>
        /// Aggiunge al log una riga con data e ora
        /// </summary>
        public string AppendUsLog
        {
            set
            {
                // The lock serialises writes through this instance. Any I/O error is swallowed, so
                // appending to the log never throws to the caller.
                lock (_Locker)
                {
                    try
                    {
                        FileInfo _Info = new FileInfo(PathUsLog);
                        // Only one .Bak is kept: it is overwritten each time the log grows past
                        // UsLogDimension bytes.
                        if (_Info.Exists && _Info.Length > MyIsoUs.MyMaster.GetLoadConfig.UsLogDimension)
                        {
                            File.Copy(PathUsLog, PathUsLog + ".Bak", true);
                            File.Delete(PathUsLog);
                        }
                        File.AppendAllText(PathUsLog, DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " " + value + Environment.NewLine);
                    }
                    catch { }
                }
            }
        }
    }
}

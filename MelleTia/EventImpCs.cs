using System;
using GalmeNex;

namespace MelleTia
{
    /// <summary>
    /// Import evento
    /// </summary>
    public class EventImport : EventArgs
    {
        /// <summary>
        /// Both values are stored exactly as passed, with no null or empty check, and are only
        /// exposed read-only through NomeFile and ImportFile.
        /// </summary>
        private string m_ImportFile;
        private string m_NomeFile;

        /// <summary>
        /// Importazione file
        /// </summary>
        /// <param name="importfile">Import file</param>
        /// <param name="nomefile">Nome file</param>
        public EventImport(string importfile, string nomefile)
        {
            m_ImportFile = importfile;
            m_NomeFile = nomefile;
        } 

        /// <summary>
        /// Get nome del file
        /// </summary>
        public string NomeFile
        {
            get { return m_NomeFile; }
        }

        /// <summary>
        /// Get import file
        /// </summary>
        public string ImportFile
        {
            get { return m_ImportFile; }
        }
    }
}

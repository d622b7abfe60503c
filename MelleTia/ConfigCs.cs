using GalmeNex.Gest;

namespace MelleTia
{
    /// <summary>
    /// Each property reads through MyIsoNs.MyMaster on every get; nothing is cached.
    /// </summary>
    public class ConfigCs
    {
        private IsoNs MyIsoNs;
        public ConfigCs(IsoNs Is)
        {
            MyIsoNs = Is;
        }


        /// <summary>
        /// Accesso alla configurazione del sistema.
        /// </summary>
        /// <returns>Restituisce ulteriore classe di interfaccia alle funzioni della macchina.</returns>
        public LoadConfig NsConfig
        {
            get { return MyIsoNs.MyMaster.GetLoadConfig; }
        }
        /// <summary>
        /// Versione delle fonti del CN (Cpu)
        /// </summary>
        public string GetCncVersion
        {
            get { return MyIsoNs.MyMaster.GetLink.MyCpu.GetMyFixed.CncVersion; }
        }
    }
}

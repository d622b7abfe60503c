using System.Collections.Generic;
using GalmeNex;

namespace MelleTia
{
    /// <summary>
    /// Link to remote client
    /// </summary>
    public class RemoteCs
    {
        private IsoNs MyIsoNs;

        /// <summary>
        /// Costruttore
        /// </summary>
        /// <param name="Is"></param>
        public RemoteCs(IsoNs Is)
        {
            MyIsoNs = Is;
        }

        /// <summary>
        /// Get Client connected
        /// </summary>
        public List<ClientCs> GetClients
        {
            get { return MyIsoNs.MyMaster.MyClient; }
        }

        /// <summary>
        /// Get Remote functions
        /// </summary>
        public GalmeNex.RemoteCs GetRemoteSubFunctions
        {
            // The type is fully qualified because this class is itself named RemoteCs. Inside
            // MelleTia, the bare name would resolve to this class.
            get { return MyIsoNs.MyMaster.GetLink.MyCpu.MyCpuCore.MyRemote; }
        }
 
    }
}

using GalmeNex;
using System.Collections.Generic;

namespace UsWork
{
    /// <summary>
    /// Thin wrapper over IsoUs; each property walks the object chain on every access, so nothing is
    /// cached here.
    /// </summary>
    public class UsRemoteControlCs
    {
        IsoUs MyIsoUs;
        /// <summary>
        /// The reference is stored without a null check, so a null fails only on first property
        /// use.
        /// </summary>
        public UsRemoteControlCs(IsoUs _MyIsoUs)
        {
            MyIsoUs = _MyIsoUs;
        }

        /// <summary>
        /// List all visual client found in memory
        /// </summary>
        public List<ClientCs> GetClients { get { return MyIsoUs.MyIsoNs.MyMaster.MyClient; } }

        /// <summary>
        /// Acess to remote control subfunctions 
        /// </summary>
        public RemoteCs GetRemoteSubFunctions { get { return MyIsoUs.MyIsoNs.MyMaster.GetLink.MyCpu.MyCpuCore.MyRemote; } }

    }
}

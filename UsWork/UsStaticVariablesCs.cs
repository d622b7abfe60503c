using System.Collections.Generic;

namespace UsWork
{
    public class UsStaticVariablesCs
    {

        IsoUs MyIsoUs;
        public UsStaticVariablesCs(IsoUs _MyIsoUs)
        {
            MyIsoUs = _MyIsoUs;
        }

        /// <summary>
        /// Return list of all static variables 
        /// </summary>
        public IList<double> GetStaticVariables { get { return MyIsoUs.MyIsoNs.MyMaster.MySaveVar.VarSave; } }

        /// <summary>
        /// Return string witch contain the path where static variables are saved
        /// This information is not alwais available so verify value before action
        /// </summary>
        public string GetPathStaticFile { get { return MyIsoUs.MyIsoNs.MyMaster.MySaveVar.PatVarPerm; } }

        /// <summary>
        /// Save all static variables  in a file identificated by parameter
        /// </summary>
        /// <param name="StaticFileName">file name (string)</param>
        public void SaveStaticFile(string StaticFileName)
        {
            // Nothing is returned, so this method cannot report a failed save, unlike
            // LoadStaticFile.
            MyIsoUs.MyIsoNs.MyMaster.MySaveVar.SaveVar(StaticFileName);
        }

        /// <summary>
        /// Load all static variables from a file identificated by parameter
        /// </summary>
        /// <param name="StaticFileName">file name (string)</param>
        public bool LoadStaticFile(string StaticFileName)
        {
            // Returns LoadVar's result unchanged.
            return MyIsoUs.MyIsoNs.MyMaster.MySaveVar.LoadVar(StaticFileName);
        }

    }
}

namespace UsWork
{
    public class UsUserCnCVariablesCs
    {
        IsoUs MyIsoUs;
        public UsUserCnCVariablesCs(IsoUs _MyIsoUs)
        {
            MyIsoUs = _MyIsoUs;
        }

        /// <summary>
        /// Read user variable value from CnC memory
        /// </summary>
        /// <param name="UserAddress">Read address</param>
        /// <returns>Current value of selected variable address</returns>
        public int ReadUserCnCVariable(int UserAddress)
        {
            // The address is passed unchanged with no bounds check here, and values are int only.
            return MyIsoUs.MyIsoNs.ParamUserGeneric.ReadParamUser(UserAddress);
        }

        /// <summary>
        /// Write user variable value from CnC memory
        /// </summary>
        public void WriteUserCnCVariable(int UserAddress, int UserValue)
        {
            // Writes go through the same ParamUserGeneric object that reads use.
            MyIsoUs.MyIsoNs.ParamUserGeneric.WriteParamUser(UserAddress, UserValue);
        }
    }
}

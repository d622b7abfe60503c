/*
 * Reads gcode variable values by numeric address or by name, delegating to the IsoNs variable
 * store. Each lookup has an overload that discards the success flag.
 */
namespace UsWork
{
    /// <summary>
    /// Classe per leggere e scrivere le variabili gcode (ISO) per nome o indirizzo
    /// </summary>
    public class UsGcodeVariablesCs
    {
        IsoUs MyIsoUs;
        public UsGcodeVariablesCs(IsoUs _MyIsoUs)
        {
            MyIsoUs = _MyIsoUs;
        }

        /// <summary>
        /// Ok is discarded, so a failed read cannot be told apart from a real value; callers
        /// needing that distinction should use the overload with Ok.
        /// </summary>
        public double ReadVariableByAddress(int Address)
        {
            bool Ok;
            return ReadVariableByAddress(Address, out Ok);
        }

        public double ReadVariableByAddress(int Address, out bool Ok)
        {
            double Value;
            Ok = MyIsoUs.MyIsoNs.VarIsoNs.ReadVarIsoNs(Address, out Value);
            return Value;
        }

        public double ReadVariableByName(string Name)
        {
            bool Ok;
            return ReadVariableByName(Name, out Ok);
        }

        public double ReadVariableByName(string Name, out bool Ok)
        {
            double Value;
            Ok = MyIsoUs.MyIsoNs.VarIsoNs.ReadVarIsoNs(Name, out Value);
            return Value;
        }
    }
}

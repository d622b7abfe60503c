namespace UsWork
{
    /// <summary>
    /// Unlike most wrappers here, members go through MyIsoUs.MyMaster rather than
    /// MyIsoUs.MyIsoNs.MyMaster.
    /// </summary>
    public class UsSpindleManager
    {
        IsoUs MyIsoUs;

        public UsSpindleManager(IsoUs _MyIsoUs)
        {
            MyIsoUs = _MyIsoUs;
        }

        /// <summary>
        /// Write spindle speed value
        /// </summary>
        /// <param name="_Val">Potenziometer value from 0 to 100</param>
        public void WriteSpindleSpeed(int _Val)
        {
            // The value is passed unchanged; this method does no range check or clamping to
            // 0..100.
            MyIsoUs.MyMaster.GetCommand.WriteSpindleVal(_Val);
        }

        /// <summary>
        /// Read spindle speed value
        /// </summary>
        /// <returns>Potenziometer value from 0 to 100</returns>
        public int ReadSpindleSpeed()
        {
            return MyIsoUs.MyMaster.GetCommand.ReadSpindleVal();
        }

        /// <summary>
        /// Write spindle speed value Ow
        /// </summary> 
        /// <param name="_Val">Potenziometer value from 0 to 100</param>
        public void WriteSpindleOw(int _Val)
        {
            MyIsoUs.MyMaster.GetCommand.WriteSpindleOw(_Val);
        }

        /// <summary>
        ///  Read spindle speed value Ow
        /// </summary>
        /// <returns>Potenziometer value from 0 to 100</returns>
        public int ReadSpindleOw()
        {
            return MyIsoUs.MyMaster.GetCommand.ReadSpindleOw();
        }

        /// <summary>
        /// Read value of active spindle override state
        /// </summary>             
        public int SpindleOwState { get { return MyIsoUs.MyMaster.GetLoadConfig.SpindleEnableOw; } }

        /// <summary>
        /// Read value of analog resolution of the spindle speed (bit)
        /// </summary>
        public int SpindleAnalogBitRes { get { return MyIsoUs.MyMaster.GetLoadConfig.SpindleAnalogBitRes; } }

    }
}

/*
 * Tracks whether one canned cycle is enabled or suspended and mirrors that into CannedIsRun on the
 * InterruptMcode given to the constructor. The reference must not be null, because the Reset call
 * in the constructor already writes through it.
 */
namespace GalmeNex
{
    public class MCannedCycles
    {
        #region Private Property
        private InterruptMcode MyInt; 
        #endregion

        #region Constructor
        public MCannedCycles(InterruptMcode _MyInt)
        {
            MyInt = _MyInt;
            Reset();
        }
        #endregion

        #region Private Field
        private bool _IsEnabled;
        private bool _IsSuspended; 
        #endregion

        #region Public Method
        public void Reset()
        {
            IsEnabled = false;
            ProgramCounter = -1;
            IsSuspended = false;
        }
        #endregion

        #region Public Property
        public int ProgramCounter { get; set; }

        /// <summary>
        /// A suspend change touches CannedIsRun only while enabled: true clears it and false sets
        /// it again. While disabled, the flag is left alone.
        /// </summary>
        public bool IsSuspended
        {
            get { return _IsSuspended; }
            set
            {
                _IsSuspended = value;
                if (value && IsEnabled)
                {
                    MyInt.CannedIsRun = false;
                }
                if (!value && IsEnabled)
                {
                    MyInt.CannedIsRun = true;
                }
            }
        }


        public bool IsEnabled
        {
            get { return _IsEnabled; }
            set
            {
                _IsEnabled = value;
                MyInt.CannedIsRun = value;
            }
        } 
        #endregion
    }
}

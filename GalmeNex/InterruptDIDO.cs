/*
 * Holds the state of one interrupt slot as plain settable properties. The constructor calls Reset,
 * so a new instance starts disabled and not suspended, with ProgramCounter -1 and DelayTimer 300.
 */
namespace GalmeNex
{
    public class InterruptDIDO
    {
        #region Constructor
        public InterruptDIDO()
        {
            Reset();
        }
        #endregion

        #region Public Method
        /// <summary>
        /// DI_DO and CurrentTimer are not touched here, so on a new instance they keep the int
        /// default of 0.
        /// </summary>
        public void Reset()
        {
            IsEnabled = false;
            CurrentState = false;
            DelayTimer = 300;
            ProgramCounter = -1;
            IsSuspended = false;
        } 
        #endregion

        #region Public Property
        public int ProgramCounter { get; set; }

        public bool IsSuspended { get; set; }

        public bool IsEnabled { get; set; }

        public int DI_DO { get; set; }

        public bool CurrentState { get; set; }

        public int CurrentTimer { get; set; }

        public int DelayTimer { get; set; } 
        #endregion
    }
}

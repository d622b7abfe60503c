/*
 * InterruptMcode groups five interrupt descriptors (InterruptTime, InterruptDI, InterruptDO,
 * M50003, M50004) with the flags EnableAllInterrupt, CannedIsRun and SaveFeed. None of these
 * classes holds logic; they are plain property holders. Every descriptor starts disabled and not
 * suspended, with ProgramCounter at -1. Only InterruptDI and InterruptDO carry a DelayTimer, and
 * only InterruptTime carries TimerSetted.
 */
namespace GalmeNex
{
    public class InterruptMcode
    {
        public InterruptTime MyInterruptTime;
        public InterruptDI MyInterruptDI;
        public InterruptDO MyInterruptDO;
        public M50003 MyM50003;
        public M50004 MyM50004;

        /// <summary>
        /// EnableAllInterrupt is set to false explicitly. CannedIsRun and SaveFeed keep their
        /// defaults, false and 0. Each descriptor is created once here, and its public field can
        /// later be reassigned.
        /// </summary>
        public InterruptMcode()
        {
            EnableAllInterrupt = false;
            MyInterruptTime = new InterruptTime();
            MyInterruptDI = new InterruptDI();
            MyInterruptDO = new InterruptDO();
            MyM50003 = new M50003();
            MyM50004 = new M50004();
            
        }
        public bool EnableAllInterrupt
        {
            get;
            set;
        }
        public bool CannedIsRun { get; set; }
        public double  SaveFeed
        {
            get;
            set;
        }

    }
    public class InterruptDO
    {
        /// <summary>
        /// DelayTimer starts at 300, while CurrentTimer and DO are not set and stay 0.
        /// </summary>
        public InterruptDO()
        {
            IsEnabled = false;
            CurrentState = false; 
            DelayTimer = 300;
            ProgramCounter = -1;
            IsSuspended = false;
        }
        public int ProgramCounter
        {
            get;
            set;
        }
        public bool IsSuspended
        {
            get;
            set;
        }
        public bool IsEnabled
        {
            get;
            set;
        }
        public int DO
        {
            get;
            set;
        }
        public bool CurrentState
        {
            get;
            set;
        }
        public int  CurrentTimer
        {
            get;
            set;
        }
        public int DelayTimer
        {
            get;
            set;
        }

    }
    public class InterruptDI
    {
        /// <summary>
        /// Same starting values as InterruptDO: DelayTimer 300, with CurrentTimer and DI left at 0.
        /// </summary>
        public InterruptDI()
        {
            IsEnabled = false;
            CurrentState = false;
            DelayTimer = 300;
            ProgramCounter = -1;
            IsSuspended = false;
        }
        public  int ProgramCounter
        {
            get;
            set;
        }
        public  bool IsSuspended
        {
            get;
            set;
        }
        public bool IsEnabled
        {
            get;
            set;
        }
        public int DI
        {
            get;
            set;
        }
        public bool CurrentState
        {
            get;
            set;
        }
        public int  CurrentTimer
        {
            get;
            set;
        }
        public int DelayTimer
        {
            get;
            set;
        }

    }
    public class InterruptTime
    {
        /// <summary>
        /// Both TimerSetted and CurrentTimer start at 0. The class has no DelayTimer or
        /// CurrentState, unlike InterruptDI and InterruptDO.
        /// </summary>
        public InterruptTime()
        {
            IsEnabled = false;
            TimerSetted = 0;
            CurrentTimer = 0;
            ProgramCounter = -1;
            IsSuspended = false;
        }
        public int ProgramCounter
        {
            get;
            set;
        }
        public bool IsSuspended
        {
            get;
            set;
        }
        public bool IsEnabled
        {
            get;
            set;
        }
        public int  TimerSetted
        {
            get;
            set;
        }
        public int CurrentTimer
        {
            get;
            set;
        }

    }
    public class M50003
    {
        /// <summary>
        /// M50003 and M50004 have the same three properties and the same starting values, and
        /// neither sets anything beyond them.
        /// </summary>
        public M50003()
        {
            IsEnabled = false;
            ProgramCounter = -1;
            IsSuspended = false;
        }
        public int ProgramCounter
        {
            get;
            set;
        }
        public bool IsSuspended
        {
            get;
            set;
        }
        public bool IsEnabled
        {
            get;
            set;
        }
    }
    public class M50004
    {
        public M50004()
        {
            IsEnabled = false;
            ProgramCounter = -1;
            IsSuspended = false;
        }
        public int ProgramCounter
        {
            get;
            set;
        }
        public bool IsSuspended
        {
            get;
            set;
        }
        public bool IsEnabled
        {
            get;
            set;
        }
    }

}

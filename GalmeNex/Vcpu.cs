/*
 * Runs a virtual processor that executes compiled G-code bytecode for a machine controller and
 * turns its motion blocks into interpolation calls. A dedicated thread (MainRun) loops
 * continuously: it applies a pending process switch, publishes runtime errors, updates timers and
 * dispatches commands read from a shared address. When idle it refreshes data from the controller;
 * while the run bit is set it handles stop, pause, end of program, step, breakpoints and M-code
 * interrupts before fetching the next opcode from CodeMem. VarCpu holds two process states: index
 * 0 runs the main program and index 1 runs service routines such as the stop, pause and error
 * macros and the M60000 file. Motion blocks queue in BufferMov, move to the look-ahead list LhK,
 * and PutTratti sends the head of LhK through the InterpolaG0/G1/G2G3 delegates, which the
 * SetMoveTo methods switch between machine, simulation, time calculation, retrace and go-block
 * handlers.
 */
using MelleTia;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
namespace GalmeNex
{
	public class Vcpu
	{
		/// <summary>
		/// Captured once in the constructor; VisuaSimula posts the canvas re-centring through it,
		/// so the Vcpu is expected to be built on a thread that has a current synchronization
		/// context.
		/// </summary>
		private SynchronizationContext mContext;

		public Compensazione MyComp;

		public NewComp MyNewComp;

		public Retrace MyRetrace;

		private SmussiArchi MySmussiArchi;

		public SglpReduction MySglpReduction;

		public NsSmoothing MyNsSmoothing;

		public MoveSimula Gsimula;

		internal MoveGoBlock GgoBlock;

		internal bool ForceSetPiano;

		private MoveGoRetrace GgoRetrace;

		public GestInterpola MyInterpola;

		public ComandVcpu MyCommand;

		public FixedCpuVirtual MyFixed;

		internal Master MyMaster;

		public Marker MyMarker = new Marker();

		public VcpuCore MyCpuCore;

		public VcpuGestIO MyGestIO;

		public VcpuGestGcode MyGestGcode;

		public VcpuGestIstr MyGestIstr;

		public NsLibCs MyNsLib;

		/// <summary>
		/// PutTratti keeps sending blocks in one call while more than 20 remain in LhK, the same
		/// value as this constant.
		/// </summary>
		public const int MIN_LHK_COUNT = 20;

		public bool UseDrg = false;

		public bool ForceArcRel = false;

		/// <summary>
		/// Per-axis ratio and centre arrays sized by MAX_AXIS rather than by the configured axis
		/// count; they start at zero and ResetRatio sets ratios to 1.0 and centres to 0.0.
		/// </summary>
		public double[] AxesRatio = new double[MAX_AXIS];

		public double[] AxesRatioCenter = new double[MAX_AXIS];

		/// <summary>
		/// MyPutTratti and MyClearLhk are bound in the constructor. MyPx_Move and the three
		/// Interpola delegates stay null until a SetMoveTo method runs, and only SetMoveToCpu and
		/// SetMoveToTimeCalc assign MyPx_Move, so the other SetMoveTo methods keep whichever
		/// position query was set before them.
		/// </summary>
		public Vcpu.DPutTratti MyPutTratti;

		public Vcpu.DClearLhk MyClearLhk;

		public Vcpu.DPx_Move MyPx_Move;

		public Vcpu.DEsguiG0 InterpolaG0;

		public Vcpu.DEsguiG1 InterpolaG1;

		public Vcpu.DEsguiG2G3 InterpolaG2G3;

		/// <summary>
		/// Set by CmdInRun to the last value it read; while it is true, the next CmdInRun in normal
		/// run type first refreshes the local status word from the controller through GetStatus.
		/// </summary>
		internal bool _ForceReadStatus = false;

		public Vcpu.DPreviewReadPar MyPreviewReadPar = null;

		public Vcpu.DPreviewWritePar MyPreviewWritePar = null;

		/// <summary>
		/// Set by the _SelectHd setter in normal run type so that the SelectHd setter re-seeds the
		/// counters at once; otherwise SelectHd sets _InvokeUpdateCount and GestCpuNoRun does the
		/// re-seeding on its next idle pass.
		/// </summary>
		private bool _UpdateCount = false;

		private bool _InvokeUpdateCount = false;

		/// <summary>
		/// While set, PutTratti stops sending new blocks until LhK is empty and the interpolator
		/// reports no movement, then clears it.
		/// </summary>
		internal bool ForceOutNewComp = false;

		/// <summary>
		/// Runtime error codes stored in RunTimeError; on the next MainRun pass GetError copies the
		/// code and the current line into the alarm area and resets RunTimeError to 0.
		/// </summary>
		public const int ERROR_N_TIMER = 1000;

		public const int ERROR_N_VAR = 1001;

		public const int ERROR_N_FIXED = 1002;

		public const int ERROR_N_OUT = 1003;

		public const int ERROR_N_OUT_A = 1004;

		public const int ERROR_TIMEOUT = 1005;

		public const int ERROR_PAR_MAC = 1006;

		public const int ERROR_RETURN = 1007;

		public const int ERROR_N_INP = 1008;

		public const int ERROR_N_INP_A = 1009;

		public const int ERROR_N_CH_ENC = 1010;

		public const int ERROR_SDO_DL = 1011;

		public const int ERROR_SDO_UL = 1012;

		public const int ERROR_PAR_M = 1013;

		public const int ERROR_M_NOT_FOUND = 1014;

		public const int ERROR_PAR_UT = 1015;

		public const int ERROR_NTAB_UT = 1016;

		public const int ERROR_ARCO = 1017;

		public const int ERROR_NO_AXIS = 1018;

		public const int ERROR_NO_VECTOR_ZERI = 1019;

		public const int ERROR_NO_VECTOR_OFFSET = 1020;

		public const int ERROR_ASSE_CORR_LUNGH = 1021;

		public const int ERROR_COMP_ARCO = 1022;

		public const int ERROR_COMP_LINEA = 1023;

		public const int ERROR_NTAB_HD = 1024;

		public const int ERROR_FILE_VAR_NOT_FOUND = 1025;

		public const int ERROR_VAR_SAVE_NOT_FOUND = 1026;

		public const int ERROR_DIM_VAR = 1027;

		public const int ERROR_MAX_VAR_USER = 1028;

		public const int ERROR_DIV_BY_ZERO = 1062;

		public const int ERROR_PARSE = 1063;

		/// <summary>
		/// The limit codes are laid out one per axis in the X, Y, Z, A, B, C, U, V, W order so
		/// CrLimit can add the axis index: axis 2 below its negative limit gives 1064 + 2 = 1066.
		/// </summary>
		public const int ERROR_PREVIUS_LIMIT_N_X = 1064;

		public const int ERROR_PREVIUS_LIMIT_N_Y = 1065;

		public const int ERROR_PREVIUS_LIMIT_N_Z = 1066;

		public const int ERROR_PREVIUS_LIMIT_N_A = 1067;

		public const int ERROR_PREVIUS_LIMIT_N_B = 1068;

		public const int ERROR_PREVIUS_LIMIT_N_C = 1069;

		public const int ERROR_PREVIUS_LIMIT_N_U = 1070;

		public const int ERROR_PREVIUS_LIMIT_N_V = 1071;

		public const int ERROR_PREVIUS_LIMIT_N_W = 1072;

		public const int ERROR_PREVIUS_LIMIT_P_X = 1073;

		public const int ERROR_PREVIUS_LIMIT_P_Y = 1074;

		public const int ERROR_PREVIUS_LIMIT_P_Z = 1075;

		public const int ERROR_PREVIUS_LIMIT_P_A = 1076;

		public const int ERROR_PREVIUS_LIMIT_P_B = 1077;

		public const int ERROR_PREVIUS_LIMIT_P_C = 1078;

		public const int ERROR_PREVIUS_LIMIT_P_U = 1079;

		public const int ERROR_PREVIUS_LIMIT_P_V = 1080;

		public const int ERROR_PREVIUS_LIMIT_P_W = 1081;

		public const int ERROR_REMOTE_NO_CNC = 1082;

		public const int ERROR_REMOTE_FAILED = 1083;

		public const int ERROR_REMOTE_COMPILER = 1084;

		public const int ERROR_REMOTE_RUN_FAILED = 1085;

		public const int ERROR_REMOTE_NO_FILE = 1086;

		public const int ERROR_REMOTE_AXIS_NOT_READY = 1087;

		public const int ERROR_REMOTE_PROGRAM_IN_RUN = 1088;

		public const int ERROR_REMOTE_NR_ASSI = 1089;

		public const int ERROR_REMOTE_VAR_NOT_FOUND = 1090;

		public const int ERROR_COMMAND_SYNK = 1091;

		public const int ERROR_END_IMPORT = 1092;

		public const int ERROR_PROP = 1101;

		public const int ERROR_M_GOBLOCK = 1102;

		public const int ERROR_FUNC_NOT_AVAILABLE = 1103;

		public const int ERROR_STACK = 1104;

		public const int ERROR_G41G42_END = 1105;

		public const int ERROR_COMP_ARC_REMOVED = 1106;

		public const int ERROR_COMP_LINE_REMOVED = 1107;

		public const int ERROR_COMP_FEW_SEGMENTS = 1108;

		public const int ERROR_COMP_FIRST_SEG_LINE = 1109;

		public const int ERROR_FILE_ZERI_CORRUPT = 1110;

		/// <summary>
		/// Command dispatch table indexed by the number read from the shared command address;
		/// GetCommand passes that number to WriteCommand. Slots left null have no handler and throw
		/// NullReferenceException when invoked, and any number of 74 or more is outside the array.
		/// </summary>
		public Vcpu.DGestCommand[] GestCommand = new Vcpu.DGestCommand[MAX_COMMAND];

		/// <summary>
		/// Line numbers holding breakpoints; InsertBreakPoint toggles an entry and TestBreakPoint
		/// compares them with NlineaEsec.
		/// </summary>
		private IList<int> ListBreakPoint = new List<int>();

		/// <summary>
		/// -1 means no breakpoint is holding the program, -2 disables breakpoint checks altogether,
		/// and any other value is the line where TestBreakPoint paused, which keeps TestBreakPoint
		/// returning true until it is reset.
		/// </summary>
		public int BreakAt = -1;

		internal bool MacroStopInUse = false;

		public bool AttivaCorrG43 = false;

		public int MyMNotFound = -1;

		/// <summary>
		/// -1 means not captured yet; GestStop, GetError and GestErrorCn read the controller's real
		/// line only once per run, and MainRun resets it to -1 when the start macro is handled.
		/// </summary>
		public int SaveLastLineReal = -1;

		private int m_CpuLoad = 0;

		public int RunTimeError = 0;

		/// <summary>
		/// Copy of the shared status word taken by SaveActStatus when switching to process 1 and
		/// written back by RestoreActStatus when that process ends.
		/// </summary>
		private int m_ActStatus;

		/// <summary>
		/// Status bits are numbered from 1; SetBitStatus and ReadBitStatus build the mask as 1
		/// &lt;&lt; (Nbit - 1), so BIT_STATUS_PAUSE = 4 is mask 8.
		/// </summary>
		public const int BIT_STATUS_RUN = 1;

		public const int BIT_STATUS_ERROR = 2;

		public const int BIT_STATUS_MOVE = 3;

		public const int BIT_STATUS_PAUSE = 4;

		public const int BIT_STATUS_EXTRUN = 5;

		public const int BIT_STATUS_POTVPER = 6;

		public const int BIT_STATUS_STEP_MODE = 7;

		public const int BIT_STATUS_ABSREL = 8;

		public const int BIT_STATUS_M_INCORSO = 9;

		public const int BIT_STATUS_CMD_INCORSO = 10;

		public const int BIT_STATUS_EXTSTOP = 11;

		public const int BIT_STATUS_EXTPAUSE = 13;

		public const int BIT_STATUS_ACQ_OK = 14;

		public const int BIT_STATUS_HOME_X = 15;

		public const int BIT_STATUS_HOME_Y = 16;

		public const int BIT_STATUS_HOME_Z = 17;

		public const int BIT_STATUS_HOME_A = 18;

		public const int BIT_STATUS_HOME_B = 19;

		public const int BIT_STATUS_HOME_C = 20;

		public const int BIT_STATUS_HOME_U = 21;

		public const int BIT_STATUS_HOME_V = 22;

		public const int BIT_STATUS_HOME_W = 23;

		public const int BIT_STATUS_ENABLE_X = 24;

		public const int BIT_STATUS_ENABLE_Y = 25;

		public const int BIT_STATUS_ENABLE_Z = 26;

		public const int BIT_STATUS_ENABLE_A = 27;

		public const int BIT_STATUS_ENABLE_B = 28;

		public const int BIT_STATUS_ENABLE_C = 29;

		public const int BIT_STATUS_ENABLE_U = 30;

		public const int BIT_STATUS_ENABLE_V = 31;

		public const int BIT_STATUS_ENABLE_W = 32;

		/// <summary>
		/// Masks for the same bits in the controller's own status word, computed in the constructor
		/// as 1 shifted by bit number minus one (EXTPAUSE, bit 13, is 1 &lt;&lt; 12); GetStatus
		/// tests the controller word with them.
		/// </summary>
		public int BIT_STATUS_RUN_SH;

		public int BIT_STATUS_ERROR_SH;

		public int BIT_STATUS_MOVE_SH;

		public int BIT_STATUS_PAUSE_SH;

		public int BIT_STATUS_EXTRUN_SH;

		public int BIT_STATUS_POTVPER_SH;

		public int BIT_STATUS_STEP_MODE_SH;

		public int BIT_STATUS_ABSREL_SH;

		public int BIT_STATUS_M_INCORSO_SH;

		public int BIT_STATUS_CMD_INCORSO_SH;

		public int BIT_STATUS_EXTSTOP_SH;

		public int BIT_STATUS_EXTPAUSE_SH;

		public int BIT_STATUS_ACQ_OK_SH;

		internal const byte LIB_MESSAGE = 1;

		internal const byte LIB_SHOWFORM = 2;

		internal const byte LIB_FORMPROP = 3;

		internal const byte LIB_FORMTEXT = 4;

		internal const byte LIB_ADDLABEL = 5;

		internal const byte LIB_LABELPROP = 6;

		internal const byte LIB_CLOSEFORM = 7;

		internal const byte LIB_LABELTEXT = 8;

		internal const byte LIB_LABELPRINT = 9;

		internal const byte LIB_ADDBUTTON = 10;

		internal const byte LIB_BUTTONPROP = 11;

		internal const byte LIB_BUTTONTEXT = 12;

		internal const byte LIB_BUTTONPRINT = 13;

		internal const byte LIB_ADDINPUT = 14;

		internal const byte LIB_INPUTPROP = 15;

		internal const byte LIB_INPUTSETVALUE = 16;

		internal const byte HMESSAGE = 17;

		internal const byte REMOTE_LOAD = 1;

		internal const byte REMOTE_RUN = 2;

		internal const byte REMOTE_STOP = 3;

		internal const byte REMOTE_PAUSE = 4;

		internal const byte REMOTE_STATUS = 5;

		internal const byte REMOTE_MOVE = 6;

		internal const byte REMOTE_INFO = 7;

		internal const byte REMOTE_AXIS = 8;

		internal const byte REMOTE_GROUP = 9;

		internal const byte REMOTE_READISOVAR = 10;

		internal const byte REMOTE_WRITEISOVAR = 11;

		internal const byte REMOTE_READCNVAR = 12;

		internal const byte REMOTE_WRITECNVAR = 13;

		internal const byte REMOTE_READINPUT = 14;

		internal const byte REMOTE_READOUT = 15;

		internal const byte REMOTE_WRITEOUT = 16;

		internal const byte REMOTE_READVARNAME = 17;

		internal const byte REMOTE_WRITEVARNAME = 18;

		internal const byte REMOTE_CMD = 19;

		internal const byte REMOTE_NRAXIS = 20;

		internal const byte REMOTE_GETALLARM = 21;

		internal const byte REMOTE_OFFSET = 22;

		private const double VAL_MODULO = 360.0;

		public const int MAX_ZERI = 256;

		/// <summary>
		/// Equal to double.MaxValue and used as the "not given" marker for arc I, J and R values in
		/// ConvCentro and GetVelRadius.
		/// </summary>
		public const double NULL_INS = 1.7976931348623157E+308;

		public const int MAX_DIGITAL_OUT = 256;

		public const int MAX_DIGITAL_INPUT = 256;

		public const int MAX_ANALOG_OUT = 16;

		public const int MAX_CH_ENCODER = 16;

		public const int MAX_ANALOG_INPUT = 8;

		public const int MAX_VAR_FIXED = 256;

		public const int MAX_PAR_MAC = 256;

		public const int MAX_VAR_INT32 = 2000;

		public const int MAX_VAR_ISO_NS = 32768;

		public const int MAX_TIMER = 10;

		public const int MAX_AXIS = 9;

		public const int MAX_VAR_USER = 30;

		public const int MAX_COMMAND = 74;

		/// <summary>
		/// Addresses written into the first VarInt32 slots by SetFixedAddr.
		/// </summary>
		private const int PT_STATUS = 256;

		private const int PT_INGVRT = 258;

		private const int PT_OUTVRT = 266;

		private const int PT_QUOTET = 274;

		private const int PT_QUOTER = 283;

		private const int PT_ZERI = 293;

		private const int PT_OFFSET = 303;

		private const int PT_GENERIC = 312;

		private const int PT_ALLARMI = 343;

		private const int PT_PARMAC = 1150;

		private const int PT_VPER = 351;

		private const int PT_TESTE = 352;

		/// <summary>
		/// Ring buffer of run (1) and stop (0) event codes. Equal read and write indices mean
		/// empty, so at most 19 codes can be pending before the writer catches up with the reader.
		/// </summary>
		internal const int EVENTS_PUMP_BUFFER = 20;

		internal int[] EventsPump = new int[EVENTS_PUMP_BUFFER];

		internal int _PuntReadEventsPump;

		internal int _PuntWriteEventsPump;

		/// <summary>
		/// Timeouts in milliseconds filled by GetCmdTimeOut; each has a floor of 1000.
		/// </summary>
		internal int TimeOutCmd_Gest;

		internal int TimeOutCmd_Command;

		internal int TimeOutM;

		internal int SaveProgramCounter;

		/// <summary>
		/// Scratch array reassigned by the Get methods in ReadData with whatever block they read
		/// from the controller; its length changes with each read.
		/// </summary>
		private int[] TempQuote;

		internal int[] _QuoteTeor;

		/// <summary>
		/// Edge flags for the event buffer: each transition between idle and running pushes exactly
		/// one event code, because _WriteBufferEvents sets one flag and clears the other.
		/// </summary>
		private bool _StopSampled;

		private bool _RunSampled;

		public int MonCnC = -1;

		public bool ForceReadCnAllarm = false;

		private bool m_WriteSpeedUser9;

		internal int m_MaxFeed;

		internal int m_MinFeed;

		internal int m_ResFeed;

		/// <summary>
		/// Controller cycle value read in InitThread, divided by 1000 and forced to 1.0 when zero;
		/// feeds are multiplied by TauMicro / 60 to reach the controller's velocity scale. It is 0
		/// during construction.
		/// </summary>
		public double TauMicro;

		private int m_MaxSpeed;

		private int m_MinSpeed;

		private int m_ActSpeed;

		/// <summary>
		/// G4 dwell state: ActivePause 1 means armed with a duration in Tempo_G4, 2 means Tempo_G4
		/// has become an absolute deadline in TotalMillisec, 0 means no dwell.
		/// </summary>
		public Vcpu.Paus PaueseG4;

		public Vcpu.WaitI TimerWait;

		internal int LastLinesCompiled;

		public int CodeGExt;

		public int SaveG49;

		/// <summary>
		/// Second and first travel limits per axis, read by GetSecondLimit; int.MinValue in the
		/// second limits marks them as not configured.
		/// </summary>
		internal int[] SecondLimitN;

		internal int[] SecondLimitP;

		internal int[] FirstLimitN;

		internal int[] FirstLimitP;

		/// <summary>
		/// Shared integer memory; SetFixedAddr writes the PT_ addresses into slots 0 to 8, 14, 16
		/// and 19, and the constructor zeroes every slot before that.
		/// </summary>
		public int[] VarInt32 = new int[MAX_VAR_INT32];

		/// <summary>
		/// Millisecond countdown timers; GestTimer subtracts the elapsed time from each non-zero
		/// timer and stops them at 0.
		/// </summary>
		public int[] TimerIsoNs = new int[MAX_TIMER];

		/// <summary>
		/// Blocks the M60000 error routine from starting again. MainRun sets it at thread start and
		/// clears it only on an idle pass with no error, so the routine runs once per error that
		/// appears after an error-free idle pass.
		/// </summary>
		private bool _Trigger60000 = false;

		/// <summary>
		/// Marks that process 1 was started for the M60000 code; MainRun clears it and resets
		/// NewProcess to 0 when that process is switched in.
		/// </summary>
		internal bool _RunFlagM60000 = false;

		internal int SaveUt;

		public bool SynkExtCmd = false;

		public bool ScambioLimitiNegativi = false;

		public bool ScambioLimitiPositivi = false;

		public bool Metriche = true;

		/// <summary>
		/// Parallel lists of parameter values and their indices; RestoreParMac writes each value
		/// back to the parameter at the same position and then clears both lists.
		/// </summary>
		internal List<int> ValParMacSave = new List<int>();

		internal List<int> AddrParMacSave = new List<int>();

		internal int PauseMode;

		internal int StopMode;

		/// <summary>
		/// Limit-check mode read from CR_LIMIT and clamped to 0..3; GestEndProgram treats a value
		/// above 10 as a request to rerun the program, subtracting 10 before the rerun.
		/// </summary>
		private int m_PreviusLimit = 0;

		/// <summary>
		/// Last unwrapped angle used by CalcAng and CalcModule so successive angles stay continuous
		/// rather than jumping at 0/360.
		/// </summary>
		internal double LastAng = 0.0;

		internal int CountPushStop;

		internal double SglR;

		internal bool CommandPotVper = false;

		public string PathZeri;

		public string PathBck;

		public const int PX_LINETO = 0;

		public const int PX_MOVETO = 1;

		public const int PX_MOVETO_3D = 2;

		public const int PX_MOVETO_2D_3D = 3;

		internal int SaveCodeG;

		private int ToggleRead = 0;

		/// <summary>
		/// Number format with '.' as decimal separator, used to read and write the zero-point files
		/// independently of the current culture.
		/// </summary>
		internal NumberFormatInfo NewProvider = new NumberFormatInfo();

		internal List<FileZeri> MyFileZeri = new List<FileZeri>();

		private double OldFeed;

		public int NblockCompiled = 0;

		/// <summary>
		/// Index of the tangential axis, or -1 when none; -1 disables SetLastAng and NewAngTang and
		/// excludes no axis in CalcolaVelG1.
		/// </summary>
		public int AxisTang = -1;

		public int StatoPotVper;

		public int TipoInterpLine = 0;

		public bool UsaPxLinetoOnly = false;

		internal bool CalcTime;

		internal bool StopG101 = false;

		internal bool StopPause = false;

		private bool m_EnableExtJog = false;

		private bool ToggleVp = false;

		/// <summary>
		/// Mode drives CalcModule: 1 and 4 take the shortest rotation, 2 always turns positive, 3
		/// always turns negative; mode 4 with CodeG above 1 passes the angle through unchanged.
		/// </summary>
		public Vcpu.Vmodulo ModuloAsse;

		private int m_NlineaRealEsec = 0;

		private int TempoOld;

		private int TempoOldData;

		/// <summary>
		/// RunThread runs MainRun and is started by ConnectThread; RunThreadBlock runs CpBlock and
		/// is recreated by CkModeBlock once it has stopped.
		/// </summary>
		internal Thread RunThread;

		internal Thread RunThreadBlock;

		/// <summary>
		/// Set after the start macro has been considered once for the current run; GestCpuNoRun and
		/// the rerun path clear it.
		/// </summary>
		private bool RunSartM = false;

		internal bool RunEndM = false;

		private int m_Nlinea;

		public int LineGoBlock;

		public int LineGoRetrace;

		/// <summary>
		/// Target position in integer counts built by ConvAssi from user coordinates plus all
		/// active translations; the interpolation calls send this array.
		/// </summary>
		public int[] AxisReal;

		internal int[] SaveAxisReal;

		private int[] m_LimitiN;

		private int[] m_LimitiP;

		/// <summary>
		/// Stored in counts, not in user units: ConvAssi sets it from a length times ResQuote, and
		/// DeleteLung divides by ResQuote before folding it back into the counters.
		/// </summary>
		public double CorrezzioneLunghezza = 0.0;

		/// <summary>
		/// Override behaviour during G0 after GetDisableOverride has removed the hundreds: 0 sets
		/// PotVper to 2, 2 sets it to 3, any other value leaves it.
		/// </summary>
		internal int DisableOwG0 = 0;

		internal bool G0SetInCnc = false;

		private double[] VelMaxAxis;

		internal int[] IVelMaxAxis;

		private double VmaxG0;

		internal double AccG0;

		internal double AccLav;

		internal int AccRadiusMax;

		/// <summary>
		/// Zero disables the per-axis speed limit applied to G1 blocks by CalcolaVelG1.
		/// </summary>
		internal int Rfg = 0;

		private int m_ResQuote;

		internal bool GoComputeComp = false;

		public bool UseCountRel = false;

		internal bool G0inUse = false;

		internal bool AggiornaCount = false;

		internal bool AttesaAcq = false;

		public List<int> StackGosub;

		/// <summary>
		/// -1 means no code pending; otherwise TestPause and ActivatePause write this value as the
		/// pause code instead of PAUSE_FROM_USER, then reset it to -1.
		/// </summary>
		internal int PauseFromG80 = -1;

		/// <summary>
		/// Request flag set by the ActiveProcess setter and consumed by MainRun, which then makes
		/// NewProcess the active process.
		/// </summary>
		private bool ChangeProcess = false;

		internal int NewProcess = 0;

		public bool SimulaIso = false;

		internal bool IsRunTimeError = false;

		internal bool StopTread = false;

		private int m_ActFeed;

		public FuncPosiz MyFuncPosiz;

		private int TimerPrevius = 0;

		private int _TimerCalc = 0;

		public int ModeStep = 0;

		private int OldVper = -1;

		internal bool ForceAttMove = false;

		/// <summary>
		/// Commands attached to program lines; TestPutG100 sends each one once a block from a later
		/// line is about to be output, and removes it.
		/// </summary>
		internal List<G100> MyG100 = new List<G100>();

		public double[] ParzVar = new double[30];

		private bool MerrorInUse = false;

		internal double SystemAcc;

		internal NsNoise MyNoise;

		internal NsNurbs MyNurbs;

		internal NsRls MyRls;

		internal NsAfc MyAfc;

		internal UsAfc MyUsAfc;

		internal NsVarTang MyVarTang;

		private int TabUtSelect = -1;

		private int TabHdSelect = -1;

		public int[] PuntZeroPezzo = new int[MAX_AXIS];

		internal List<Posiz> MyPosiz = new List<Posiz>();

		public PxInterp MyPxInterp;

		public UsTimeCalc MyUsTimeCalc;

		public int HomeInCorso = -1;

		public int EnableInProgress = -1;

		/// <summary>
		/// Two process states: index 0 for the main program and index 1 for service routines and
		/// loaded auxiliary code. Being an array of structs, fields are updated in place through
		/// VarCpu[i].Field; copying an element to a local would detach it.
		/// </summary>
		public Vcpu.VarCp[] VarCpu = new Vcpu.VarCp[2];

		public int ActualCpu = 0;

		public int ActualProcess = 0;

		public bool RunCn = false;

		public bool PauseCn = false;

		public InterruptMcode MyInterruptMcode = new InterruptMcode();

		private bool SaveStatoVper;

		internal int[] ScambioAssi = new int[MAX_AXIS];

		internal int StatoCompileBl = 0;

		internal bool IsG104 = false;

		public bool IsM6Tn
		{
			get;
			set;
		}

		internal int DemoProfLhk
		{
			get;
			set;
		}

		internal bool GoM50003_4
		{
			get;
			set;
		}

		private bool m_StartCommTh = false;

		/// <summary>
		/// Builds all subsystems against the master's configuration, so GetLoadConfig must already
		/// be loaded. AllocDelegateCommand runs before InitInternalPara because InitAccSystem
		/// converts accelerations through MyCommand, and MySglpReduction is created before it
		/// because GetSglpRed writes into it. MyPosiz is still empty here, so GetLimPosiz sets
		/// nothing yet. The worker thread is created but only started by ConnectThread.
		/// </summary>
		public Vcpu(Master My)
		{
			this._StopSampled = (this._RunSampled = false);
			this._PuntReadEventsPump = (this._PuntWriteEventsPump = 0);
			this.MyPutTratti = new Vcpu.DPutTratti(this.PutTratti);
			this.MyClearLhk = new Vcpu.DClearLhk(this.ClearLhk);
			this.NewProvider.NumberDecimalSeparator = ".";
			this.NewProvider.NumberGroupSeparator = ",";
			int bit = 1;
			this.MyMaster = My;
			this.MyNoise = new NsNoise(this.MyMaster);
			this.MyNurbs = new NsNurbs(this.MyMaster);
			this.MyRls = new NsRls(this.MyMaster);
			this.MyAfc = new NsAfc(this.MyMaster);
			this.MyUsAfc = new UsAfc(this.MyMaster);
			this.MyPxInterp = new PxInterp(this.MyMaster);
			this.MyUsTimeCalc = new UsTimeCalc(this.MyMaster);
			this.MyVarTang = new NsVarTang(this.MyMaster);
			for (int i = 0; i < this.ScambioAssi.Length; i++)
			{
				this.ScambioAssi[i] = -1;
			}
			this.Gsimula = new MoveSimula(this.MyMaster, this);
			this.GgoBlock = new MoveGoBlock(this.MyMaster, this);
			this.GgoRetrace = new MoveGoRetrace(this.MyMaster, this);
			this.LineGoBlock = -1;
			this.LineGoRetrace = -1;
			// May be null when the constructor runs on a thread without a synchronization context.
			this.mContext = SynchronizationContext.Current;
			this.VarCpu[0].CountAxis = new Axisc();
			this.VarCpu[1].CountAxis = new Axisc();
			this.VarCpu[0].LastCounter = new Axisc();
			this.VarCpu[1].LastCounter = new Axisc();
			// Look-ahead depth 1 means blocks are sent one at a time with no path analysis;
			// AnalizzaLhk returns at once at this depth.
			this.VarCpu[0].ProfLhk = 1;
			this.VarCpu[1].ProfLhk = 1;
			this.VarCpu[0].SaveProfLhk = 1;
			this.VarCpu[1].SaveProfLhk = 1;
			this.VarCpu[0].BufferMov = new List<Axisc>();
			this.VarCpu[1].BufferMov = new List<Axisc>();
			this.VarCpu[0].LhK = new List<Axisc>();
			this.VarCpu[1].LhK = new List<Axisc>();
			this.VarCpu[0].AttMov = true;
			this.VarCpu[1].AttMov = true;
			this.VarCpu[0].InsArco = false;
			this.VarCpu[1].InsArco = false;
			this.VarCpu[0].CompensaUt.TipoG = 0;
			this.VarCpu[0].CompensaUt.RaggioUt = 0.0;
			this.VarCpu[1].CompensaUt.TipoG = 0;
			this.VarCpu[1].CompensaUt.RaggioUt = 0.0;
			this.VarCpu[0].InterpolaVeloce = false;
			this.VarCpu[1].InterpolaVeloce = false;
			// Working plane as two axis indices; 0 and 1 select the first two configured axes.
			this.VarCpu[0].PianoLav = new int[2];
			this.VarCpu[1].PianoLav = new int[2];
			this.VarCpu[0].PianoLav[0] = 0;
			this.VarCpu[0].PianoLav[1] = 1;
			this.VarCpu[1].PianoLav[0] = 0;
			this.VarCpu[1].PianoLav[1] = 1;
			this.VarCpu[0].Assoluto = true;
			this.VarCpu[1].Assoluto = true;
			this.VarCpu[0].m_AbilitaZeri = false;
			this.VarCpu[1].m_AbilitaZeri = false;
			this.VarCpu[0].m_SospendiZeri = false;
			this.VarCpu[1].m_SospendiZeri = false;
			this.VarCpu[0].m_AbilitaOffset = false;
			this.VarCpu[1].m_AbilitaOffset = false;
			this.VarCpu[0].m_SospendiOffset = false;
			this.VarCpu[1].m_SospendiOffset = false;
			this.VarCpu[0].m_SospendiOffsetTesta = false;
			this.VarCpu[1].m_SospendiOffsetTesta = false;
			this.VarCpu[0].SpeculaAsseX = false;
			this.VarCpu[1].SpeculaAsseX = false;
			this.VarCpu[0].SpeculaAsseY = false;
			this.VarCpu[1].SpeculaAsseY = false;
			this.VarCpu[0].ScambioXY = false;
			this.VarCpu[1].ScambioXY = false;
			this.VarCpu[0].ScambioAssi = false;
			this.VarCpu[1].ScambioAssi = false;
			this.AttivaG45 = false;
			this.AttivaCorrL = false;
			this.SospendiCorrL = false;
			// MAX_ZERI slots of work zeros and offsets per process; each slot's Count array is
			// sized by the configured axis count in the loop below.
			this.VarCpu[0].AxisZeri = new Vcpu.OffsZeri[MAX_ZERI];
			this.VarCpu[1].AxisZeri = new Vcpu.OffsZeri[MAX_ZERI];
			this.VarCpu[0].AxisOffset = new Vcpu.OffsZeri[MAX_ZERI];
			this.VarCpu[1].AxisOffset = new Vcpu.OffsZeri[MAX_ZERI];
			this.VarCpu[0].PuntOffset = 0;
			this.VarCpu[1].PuntOffset = 0;
			this.VarCpu[0].AttivaRotPlane = false;
			this.VarCpu[1].AttivaRotPlane = false;
			this.VarCpu[0].SospRotPlane = false;
			this.VarCpu[1].SospRotPlane = false;
			// Process 0 starts without code memory while process 1 gets 100000 bytes; fetching
			// from process 0 before a buffer is assigned throws.
			this.VarCpu[0].CodeMem = null;
			this.VarCpu[1].CodeMem = new byte[100000];
			this.VarCpu[0].VarIsoNs = new double[MAX_VAR_ISO_NS];
			this.VarCpu[1].VarIsoNs = new double[MAX_VAR_ISO_NS];
			// Bit 12 has no mask here: EXTPAUSE uses shift 12 (bit number 13) and ACQ_OK uses
			// shift 13.
			this.BIT_STATUS_RUN_SH = bit;
			this.BIT_STATUS_ERROR_SH = bit << 1;
			this.BIT_STATUS_MOVE_SH = bit << 2;
			this.BIT_STATUS_PAUSE_SH = bit << 3;
			this.BIT_STATUS_EXTRUN_SH = bit << 4;
			this.BIT_STATUS_POTVPER_SH = bit << 5;
			this.BIT_STATUS_STEP_MODE_SH = bit << 6;
			this.BIT_STATUS_ABSREL_SH = bit << 7;
			this.BIT_STATUS_M_INCORSO_SH = bit << 8;
			this.BIT_STATUS_CMD_INCORSO_SH = bit << 9;
			this.BIT_STATUS_EXTSTOP_SH = bit << 10;
			this.BIT_STATUS_EXTPAUSE_SH = bit << 12;
			this.BIT_STATUS_ACQ_OK_SH = bit << 13;
			this.TimerWait.Enable = false;
			this.TimerWait.PrimaVolta = false;
			// These arrays follow the configured axis count, while AxesRatio and PuntZeroPezzo use
			// MAX_AXIS; the configured count is expected not to exceed 9.
			this.TempQuote = new int[this.MyMaster.GetLoadConfig.Nassi];
			this._QuoteTeor = new int[this.MyMaster.GetLoadConfig.Nassi];
			this.VelMaxAxis = new double[this.MyMaster.GetLoadConfig.Nassi];
			this.IVelMaxAxis = new int[this.MyMaster.GetLoadConfig.Nassi];
			for (int j = 0; j < MAX_ZERI; j++)
			{
				this.VarCpu[0].AxisZeri[j].Count = new double[this.MyMaster.GetLoadConfig.Nassi];
				this.VarCpu[1].AxisZeri[j].Count = new double[this.MyMaster.GetLoadConfig.Nassi];
				this.VarCpu[0].AxisOffset[j].Count = new double[this.MyMaster.GetLoadConfig.Nassi];
				this.VarCpu[1].AxisOffset[j].Count = new double[this.MyMaster.GetLoadConfig.Nassi];
				for (int k = 0; k < this.MyMaster.GetLoadConfig.Nassi; k++)
				{
					this.VarCpu[0].AxisZeri[j].Count[k] = 0.0;
					this.VarCpu[1].AxisZeri[j].Count[k] = 0.0;
					this.VarCpu[0].AxisOffset[j].Count[k] = 0.0;
					this.VarCpu[1].AxisOffset[j].Count[k] = 0.0;
				}
			}
			this.SecondLimitN = new int[this.MyMaster.GetLoadConfig.Nassi];
			this.SecondLimitP = new int[this.MyMaster.GetLoadConfig.Nassi];
			this.FirstLimitN = new int[this.MyMaster.GetLoadConfig.Nassi];
			this.FirstLimitP = new int[this.MyMaster.GetLoadConfig.Nassi];
			// With the new origin files each controller index gets its own pair of files, for
			// example Origins_0.val and Origins_0.bck; otherwise every instance shares zeri.val
			// and zeri.bck.
			if (!this.MyMaster.GetLoadConfig.UseNewFileOrigins)
			{
				this.PathZeri = this.MyMaster.GetLoadConfig.GetPathIsoNs + "\\zeri.val";
				this.PathBck = this.MyMaster.GetLoadConfig.GetPathIsoNs + "\\zeri.bck";
			}
			else
			{
				string fileOrigins = "\\Origins_" + this.MyMaster.IndexCn.ToString();
				this.PathZeri = this.MyMaster.GetLoadConfig.GetPathIsoNs + fileOrigins + ".val";
				this.PathBck = this.MyMaster.GetLoadConfig.GetPathIsoNs + fileOrigins + ".bck";
			}
			// Only the main file is created; the backup appears the first time SaveZeri writes to
			// the main path.
			if (!File.Exists(this.PathZeri))
			{
				this.CreateFileZeri();
			}
			this.PaueseG4.ActivePause = 0;
			this.AxisReal = new int[this.MyMaster.GetLoadConfig.Nassi];
			this.SaveAxisReal = new int[this.MyMaster.GetLoadConfig.Nassi];
			this.VarCpu[0].CountAxis.AxisCounter = new double[this.MyMaster.GetLoadConfig.Nassi];
			this.VarCpu[1].CountAxis.AxisCounter = new double[this.MyMaster.GetLoadConfig.Nassi];
			this.VarCpu[0].LastCounter.AxisCounter = new double[this.MyMaster.GetLoadConfig.Nassi];
			this.VarCpu[1].LastCounter.AxisCounter = new double[this.MyMaster.GetLoadConfig.Nassi];
			for (int l = 0; l < this.MyMaster.GetLoadConfig.Nassi; l++)
			{
				this.VarCpu[0].CountAxis.AxisCounter[l] = 0.0;
				this.VarCpu[0].LastCounter.AxisCounter[l] = 0.0;
				this.VarCpu[1].CountAxis.AxisCounter[l] = 0.0;
				this.VarCpu[1].LastCounter.AxisCounter[l] = 0.0;
				this.PuntZeroPezzo[l] = 0;
				// int.MinValue marks the second limits as not configured until GetSecondLimit
				// reads real values.
				this.SecondLimitN[l] = int.MinValue;
				this.SecondLimitP[l] = int.MinValue;
			}
			this.VarCpu[this.ActualCpu].CountAxis.m_CodeG = 0;
			for (int m = 0; m < MAX_VAR_INT32; m++)
			{
				this.VarInt32[m] = 0;
			}
			this.VarCpu[this.ActualCpu].ProgramCounter = 0;
			// Creates MyCommand and the dispatch table; InitInternalPara, which runs later,
			// depends on MyCommand.
			this.AllocDelegateCommand();
			this.SetFixedAddr();
			this.MyFixed = new FixedCpuVirtual(My, this);
			this.MyGestIO = new VcpuGestIO(this.MyMaster, this);
			this.MyGestGcode = new VcpuGestGcode(this.MyMaster, this);
			this.MyGestIstr = new VcpuGestIstr(this.MyMaster, this);
			this.MyInterpola = new GestInterpola(this.MyMaster);
			this.MyNsLib = new NsLibCs(this.MyMaster, this);
			this.MyCpuCore = new VcpuCore(this.MyMaster, this);
			this.MyFuncPosiz = new FuncPosiz(this.MyMaster);
			this.MySglpReduction = new SglpReduction(this);
			this.MyNsSmoothing = new NsSmoothing(this.MyMaster);
			this.InitInternalPara();
			// Must follow InitInternalPara, because the ActSpeed setter clamps to MinSpeed and
			// MaxSpeed read there.
			this.ActSpeed = this.MyMaster.GetLoadConfig.GetValueParByName("SPEEDDEF");
			this.StackGosub = new List<int>();
			this.MyComp = new Compensazione(this.MyMaster, this);
			this.MyNewComp = new NewComp(this.MyMaster, this);
			this.MySmussiArchi = new SmussiArchi(this);
			this.MyRetrace = new Retrace(this.MyMaster, this);
			this.RunThread = new Thread(new ThreadStart(this.MainRun));
			this.RunThreadBlock = new Thread(new ThreadStart(this.CpBlock));
			this.ModuloAsse.Mode = 0;
			this.ModuloAsse.QualeAsse = -1;
			// Needs the tool table count from the configuration, since SelectTab rejects values
			// outside it.
			this.LoadLastUt();
			// Replaces the limit arrays with fresh ones filled from LIMITE_N_ and LIMITE_P_
			// parameters.
			this.SetLimit();
		}

		/// <summary>
		/// Restores the identity scaling: every ratio 1.0 and every centre 0.0.
		/// </summary>
		internal void ResetRatio()
		{
			for (int i = 0; i < this.AxesRatio.Length; i++)
			{
				this.AxesRatio[i] = 1.0;
				this.AxesRatioCenter[i] = 0.0;
			}
		}

		/// <summary>
		/// Reads as 0 while retrace, go-block or go-retrace is active, so CrLimit and the rerun
		/// request in GestEndProgram are off in those modes; the stored value is kept for when they
		/// end.
		/// </summary>
		internal int PreviusLimit
		{
			get
			{
				if (this.MyCpuCore.Retrace)
				{
					return 0;
				}
				if (this.LineGoBlock != -1)
				{
					return 0;
				}
				if (this.LineGoRetrace != -1)
				{
					return 0;
				}
				return this.m_PreviusLimit;
			}
			set
			{
				this.m_PreviusLimit = value;
			}
		}

		/// <summary>
		/// Restores the last selected tool table from a file holding one double, truncated to int
		/// and validated by the SelectTab setter. A missing file leaves TabUtSelect at -1, and any
		/// read error is swallowed after closing the reader and stream.
		/// </summary>
		private void LoadLastUt()
		{
			string path = this.MyMaster.MySaveVar.PatVarPerm + "\\UTENSILE.INF";
			if (!File.Exists(path))
			{
				return;
			}
			BinaryReader binaryReader = null;
			Stream stream = null;
			try
			{
				stream = File.OpenRead(path);
				binaryReader = new BinaryReader(stream);
				this.SelectTab = (int)binaryReader.ReadDouble();
				binaryReader.Close();
				stream.Close();
			}
			catch
			{
				if (binaryReader != null)
				{
					binaryReader.Close();
				}
				if (stream != null)
				{
					stream.Close();
				}
			}
		}

		/// <summary>
		/// DemoProfLhk holds a look-ahead depth put aside elsewhere; -1 means there is nothing to
		/// restore.
		/// </summary>
		internal void RestoreG69()
		{
			if (this.DemoProfLhk != -1)
			{
				this.ProfLhk = this.DemoProfLhk;
				this.DemoProfLhk = -1;
			}
		}

		internal int DefAxisProf = -1;

		/// <summary>
		/// Always reads and writes process 0's depth, whatever process is active.
		/// </summary>
		public int ProfLhk
		{
			get
			{
				return this.VarCpu[0].ProfLhk;
			}
			set
			{
				this.VarCpu[0].ProfLhk = value;
			}
		}

		public bool Scaling
		{
			get;
			set;
		}

		public bool Is1051
		{
			get;
			set;
		}

		public bool EnableExtJog
		{
			get
			{
				return this.m_EnableExtJog;
			}
			set
			{
				this.m_EnableExtJog = value;
			}
		}

		public bool SospendiCorrL
		{
			get;
			set;
		}

		/// <summary>
		/// Turning the correction off folds the stored length back into the counters through
		/// DisableCountCorr; turning it on also lifts any suspension.
		/// </summary>
		public bool AttivaCorrL
		{
			get
			{
				return this.VarCpu[0].m_AttivaCorrL;
			}
			set
			{
				this.VarCpu[0].m_AttivaCorrL = value;
				if (!value)
				{
					this.DisableCountCorr();
					return;
				}
				this.SospendiCorrL = false;
			}
		}

		/// <summary>
		/// Turning G45 off folds CorrezzioneLunghezza back into the G45 axis counter, converted
		/// from counts to user units.
		/// </summary>
		public bool AttivaG45
		{
			get
			{
				return this.VarCpu[0].m_AttivaG45;
			}
			set
			{
				this.VarCpu[0].m_AttivaG45 = value;
				if (!value)
				{
					int qualeAsse = this.VarCpu[0].ParG45.QualeAsse;
					double val = this.CorrezzioneLunghezza;
					val /= (double)this.ResQuote;
					this.DeleteLung(val, qualeAsse);
				}
			}
		}

		/// <summary>
		/// Uses the axis of the length corrector and converts the stored correction from counts to
		/// user units before DeleteLung.
		/// </summary>
		private void DisableCountCorr()
		{
			int qualeAsse = this.VarCpu[0].CorrettoreLungh.QualeAsse;
			double val = this.CorrezzioneLunghezza;
			val /= (double)this.ResQuote;
			this.DeleteLung(val, qualeAsse);
		}

		/// <summary>
		/// Adds the length to the chosen axis of the current counter and of every queued block,
		/// then clears the stored correction. With CorrezzioneLunghezza = -5000 and ResQuote 1000
		/// the caller passes -5.0, so each counter on that axis drops by 5. Blocks already in LhK
		/// are left unchanged.
		/// </summary>
		private void DeleteLung(double Lung, int QualeAsse)
		{
			if (this.VarCpu[0].CountAxis.AxisCounter == null)
			{
				return;
			}
			this.VarCpu[0].CountAxis.AxisCounter[QualeAsse] += Lung;
			for (int i = 0; i < this.VarCpu[0].BufferMov.Count; i++)
			{
				this.VarCpu[0].BufferMov[i].AxisCounter[QualeAsse] += Lung;
			}
			this.CorrezzioneLunghezza = 0.0;
		}

		/// <summary>
		/// Updates every look-ahead entry whose line and sub-line both match; no match changes
		/// nothing.
		/// </summary>
		public void UpdateVefInLhk(int _Nline, int _SubNline, int _Vef)
		{
			for (int i = 0; i < this.VarCpu[0].LhK.Count; i++)
			{
				if (this.VarCpu[0].LhK[i].Nlinea == _Nline && this.VarCpu[0].LhK[i].SubNline == _SubNline)
				{
					this.VarCpu[0].LhK[i].Vef = _Vef;
				}
			}
		}

		/// <summary>
		/// Writes the zero slot for both processes and enables zeros with suspension cleared. The
		/// array must have one value per configured axis. The controller is asked to resynchronise
		/// counts only while no program runs; the displayed positions are reset in every case.
		/// </summary>
		public void ZeroPezzo(double[] Val, int Index)
		{
			if (Val.Length != this.MyMaster.GetLoadConfig.Nassi)
			{
				throw new Exception("Numero Assi Non Configurato");
			}
			for (int i = 0; i < this.MyMaster.GetLoadConfig.Nassi; i++)
			{
				this.VarCpu[0].AxisZeri[Index].Count[i] = Val[i];
				this.VarCpu[1].AxisZeri[Index].Count[i] = Val[i];
			}
			this.VarCpu[0].m_AbilitaZeri = true;
			this.VarCpu[1].m_AbilitaZeri = true;
			this.VarCpu[0].m_SospendiZeri = false;
			this.VarCpu[1].m_SospendiZeri = false;
			if (!this.ProgInRun)
			{
				this.MyMaster.GetCommand.SynkSetCount();
			}
			this.MyMaster.ResetOnlyQuote();
		}

		/// <summary>
		/// Same as ZeroPezzo for the offset table: both processes get the values and offsets become
		/// enabled and unsuspended.
		/// </summary>
		public void SetOffsetPezzo(double[] Val, int Index)
		{
			if (Val.Length != this.MyMaster.GetLoadConfig.Nassi)
			{
				throw new Exception("Numero Assi Non Configurato");
			}
			for (int i = 0; i < this.MyMaster.GetLoadConfig.Nassi; i++)
			{
				this.VarCpu[0].AxisOffset[Index].Count[i] = Val[i];
				this.VarCpu[1].AxisOffset[Index].Count[i] = Val[i];
			}
			this.VarCpu[0].m_AbilitaOffset = true;
			this.VarCpu[1].m_AbilitaOffset = true;
			this.VarCpu[0].m_SospendiOffset = false;
			this.VarCpu[1].m_SospendiOffset = false;
			if (!this.ProgInRun)
			{
				this.MyMaster.GetCommand.SynkSetCount();
			}
			this.MyMaster.ResetOnlyQuote();
		}

		/// <summary>
		/// Zero of one axis in counts, taken from the slot selected for that axis. Convert.ToInt32
		/// rounds to the nearest integer: 12.3456 with ResQuote 1000 gives 12346.
		/// </summary>
		internal int ZeriAsse(int Index)
		{
			return Convert.ToInt32(this.VarCpu[0].AxisZeri[this.PuntZeroPezzo[Index]].Count[Index] * (double)this.ResQuote);
		}

		/// <summary>
		/// Work zeros in user units, one per axis, each from the slot that axis currently selects.
		/// </summary>
		public double[] GetZeriAssi()
		{
			double[] zeri = new double[this.MyMaster.GetLoadConfig.Nassi];
			for (int i = 0; i < this.MyMaster.GetLoadConfig.Nassi; i++)
			{
				zeri[i] = this.VarCpu[0].AxisZeri[this.PuntZeroPezzo[i]].Count[i];
			}
			return zeri;
		}

		/// <summary>
		/// Active offset in user units for each axis, plus any total offset added by the master's
		/// extension.
		/// </summary>
		public double[] GetOffsetAssi()
		{
			double[] offset = new double[this.MyMaster.GetLoadConfig.Nassi];
			for (int i = 0; i < this.MyMaster.GetLoadConfig.Nassi; i++)
			{
				offset[i] = this.VarCpu[0].AxisOffset[this.VarCpu[0].PuntOffset].Count[i];
				if (this.MyMaster.MyExtension != null)
				{
					offset[i] += this.MyMaster.MyExtension.GetTotalOffset(i);
				}
			}
			return offset;
		}

		/// <summary>
		/// Single-axis form of GetOffsetAssi, returned in counts.
		/// </summary>
		public int OffsetAsse(int Index)
		{
			double offset = this.VarCpu[0].AxisOffset[this.VarCpu[0].PuntOffset].Count[Index];
			if (this.MyMaster.MyExtension != null)
			{
				offset += this.MyMaster.MyExtension.GetTotalOffset(Index);
			}
			return Convert.ToInt32(offset * (double)this.ResQuote);
		}

		/// <summary>
		/// Tool length in counts for the G43 axis only; any other axis, or G43 off or suspended,
		/// gives 0.
		/// </summary>
		public int GetLenUtG43(int Index)
		{
			if (!this.AttivaCorrG43 || this.SospendiCorrL)
			{
				return 0;
			}
			if (Index != this.VarCpu[0].CorrettoreLungh.QualeAsse)
			{
				return 0;
			}
			double lunghezza = this.VarCpu[0].CorrettoreLungh.Lunghezza;
			if (this.MyMaster.MyExtension != null)
			{
				lunghezza += this.MyMaster.MyExtension.GetTotalOffset(Index);
			}
			return Convert.ToInt32(lunghezza * (double)this.ResQuote);
		}

		/// <summary>
		/// Changing the flag re-seeds the active process's counters from the theoretical positions
		/// so logical coordinates immediately reflect the zeros being added or removed.
		/// </summary>
		public bool AbilitaZeri
		{
			get
			{
				return this.VarCpu[0].m_AbilitaZeri;
			}
			set
			{
				this.VarCpu[0].m_AbilitaZeri = value;
				this.VarCpu[1].m_AbilitaZeri = value;
				for (int i = 0; i < this.MyMaster.GetLoadConfig.Nassi; i++)
				{
					double val = this.MyGestIO.ReadQuotaTeor(i);
					this.SetInitCnt(val, i, this.ActualCpu);
				}
			}
		}

		/// <summary>
		/// The public suspend setters ask the controller to resynchronise counts, while the Interno
		/// variants recompute the counters locally from the theoretical positions; both write the
		/// flag for both processes.
		/// </summary>
		public bool SospendiOffsetTesta
		{
			get
			{
				return this.VarCpu[0].m_SospendiOffsetTesta;
			}
			set
			{
				this.SpH(value);
				this.MyMaster.GetCommand.SynkSetCount();
			}
		}

		/// <summary>
		/// In simulation with a head selected, sends G87 with zeros when the flag is cleared and
		/// with the head values in counts when it is set.
		/// </summary>
		private void SpH(bool value)
		{
			this.VarCpu[0].m_SospendiOffsetTesta = value;
			this.VarCpu[1].m_SospendiOffsetTesta = value;
			if (this.SimulaIso && this.SelectHd != -1)
			{
				int[] offsetTesta = new int[this.MyMaster.GetLoadConfig.Nassi];
				for (int i = 0; i < this.MyMaster.GetLoadConfig.Nassi; i++)
				{
					if (!value)
					{
						offsetTesta[i] = 0;
					}
					else
					{
						offsetTesta[i] = (int)(this.GetParHd(i) * (double)this.ResQuote);
					}
				}
				this.Gsimula.G87(offsetTesta, this.NlineaEsec);
			}
		}

		public bool SospendiOffsetTestaInterno
		{
			get
			{
				return this.VarCpu[0].m_SospendiOffsetTesta;
			}
			set
			{
				this.SpH(value);
				for (int i = 0; i < this.MyMaster.GetLoadConfig.Nassi; i++)
				{
					double val = this.MyGestIO.ReadQuotaTeor(i);
					this.SetInitCnt(val, i, this.ActualCpu);
				}
			}
		}

		public bool SospendiZeri
		{
			get
			{
				return this.VarCpu[0].m_SospendiZeri;
			}
			set
			{
				this.VarCpu[0].m_SospendiZeri = value;
				this.VarCpu[1].m_SospendiZeri = value;
				this.MyMaster.GetCommand.SynkSetCount();
			}
		}

		public bool SospendiZeriInterno
		{
			get
			{
				return this.VarCpu[0].m_SospendiZeri;
			}
			set
			{
				this.VarCpu[0].m_SospendiZeri = value;
				this.VarCpu[1].m_SospendiZeri = value;
				for (int i = 0; i < this.MyMaster.GetLoadConfig.Nassi; i++)
				{
					double val = this.MyGestIO.ReadQuotaTeor(i);
					this.SetInitCnt(val, i, this.ActualCpu);
				}
			}
		}

		public bool AbilitaOffset
		{
			get
			{
				return this.VarCpu[0].m_AbilitaOffset;
			}
			set
			{
				this.VarCpu[0].m_AbilitaOffset = value;
				this.VarCpu[1].m_AbilitaOffset = value;
				for (int i = 0; i < this.MyMaster.GetLoadConfig.Nassi; i++)
				{
					double val = this.MyGestIO.ReadQuotaTeor(i);
					this.SetInitCnt(val, i, this.ActualCpu);
				}
			}
		}

		public bool SospendiOffset
		{
			get
			{
				return this.VarCpu[0].m_SospendiOffset;
			}
			set
			{
				this.VarCpu[0].m_SospendiOffset = value;
				this.VarCpu[1].m_SospendiOffset = value;
				this.MyMaster.GetCommand.SynkSetCount();
			}
		}

		public bool SospendiOffsetInterno
		{
			get
			{
				return this.VarCpu[0].m_SospendiOffset;
			}
			set
			{
				this.VarCpu[0].m_SospendiOffset = value;
				this.VarCpu[1].m_SospendiOffset = value;
				for (int i = 0; i < this.MyMaster.GetLoadConfig.Nassi; i++)
				{
					double val = this.MyGestIO.ReadQuotaTeor(i);
					this.SetInitCnt(val, i, this.ActualCpu);
				}
			}
		}

		/// <summary>
		/// Setting a slot applies it to every axis and resets the displayed positions; the getter
		/// reports only axis 0's slot. Values outside 0..255 throw.
		/// </summary>
		public int IndexZero
		{
			get
			{
				return this.PuntZeroPezzo[0];
			}
			set
			{
				if (value < 0 || value >= MAX_ZERI)
				{
					throw new Exception("Value : " + value.ToString() + " Incorrect..");
				}
				for (int i = 0; i < this.MyMaster.GetLoadConfig.Nassi; i++)
				{
					this.PuntZeroPezzo[i] = value;
				}
				this.MyMaster.ResetQuote();
			}
		}

		/// <summary>
		/// Parses a zero-point file made of blocks, each an INDEX line followed by one value per
		/// axis. The result is true only when at least 254 blocks were read. A missing file gives
		/// false, and a value before the first INDEX or more values in a block than Axis can hold
		/// throws and is reported as false. A file from CreateFileZeri has 256 blocks.
		/// </summary>
		private bool LdZ(string Path)
		{
			bool result;
			try
			{
				if (!File.Exists(Path))
				{
					result = false;
				}
				else
				{
					this.MyFileZeri.Clear();
					FileZeri fileZeri = null;
					string[] righe = File.ReadAllLines(Path);
					int nAsse = 0;
					for (int i = 0; i < righe.Length; i++)
					{
						if (righe[i] == "INDEX")
						{
							if (fileZeri != null)
							{
								nAsse = 0;
								this.MyFileZeri.Add(fileZeri);
							}
							fileZeri = new FileZeri();
						}
						else
						{
							fileZeri.Axis[nAsse++] = righe[i];
						}
					}
					this.MyFileZeri.Add(fileZeri);
					if (this.MyFileZeri.Count < 254)
					{
						result = false;
					}
					else
					{
						result = true;
					}
				}
			}
			catch
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Tries the main file, then the backup. When only the backup loads, the main file is
		/// rewritten from it, with slot 0 replaced by the in-memory zeros because SvZeri always
		/// refreshes the slot it writes.
		/// </summary>
		private bool LoadDefZ()
		{
			if (!this.LdZ(this.PathZeri))
			{
				if (!this.LdZ(this.PathBck))
				{
					return false;
				}
				this.SvZeri(this.PathZeri, 0);
			}
			return true;
		}

		/// <summary>
		/// Returns null when neither file can be loaded; values are parsed with the '.' decimal
		/// separator, and an Index beyond the loaded blocks throws.
		/// </summary>
		public double[] GetZeriByFile(int Index)
		{
			double[] zeri = new double[this.MyMaster.GetLoadConfig.Nassi];
			if (!this.LoadDefZ())
			{
				return null;
			}
			for (int i = 0; i < this.MyMaster.GetLoadConfig.Nassi; i++)
			{
				zeri[i] = double.Parse(this.MyFileZeri[Index].Axis[i], this.NewProvider);
			}
			return zeri;
		}

		internal double[] GetZeriByFileInternal(int Index)
		{
			double[] zeri = new double[this.MyMaster.GetLoadConfig.Nassi];
			if (!this.LoadDefZ())
			{
				return null;
			}
			for (int i = 0; i < this.MyMaster.GetLoadConfig.Nassi; i++)
			{
				zeri[i] = double.Parse(this.MyFileZeri[Index].Axis[i], this.NewProvider);
			}
			return zeri;
		}

		/// <summary>
		/// Active only in mode 3. Checks each configured axis in order and stops at the first one
		/// outside its limits, setting that axis's error code; for example axis 1 above its
		/// positive limit gives 1074.
		/// </summary>
		internal bool CrLimit(int[] AxisReal)
		{
			if (this.PreviusLimit == 3)
			{
				for (int i = 0; i < this.MyMaster.GetLoadConfig.Nassi; i++)
				{
					if (AxisReal[i] < this.LimitN[i])
					{
						this.RunTimeError = ERROR_PREVIUS_LIMIT_N_X + i;
						return false;
					}
					if (AxisReal[i] > this.LimitP[i])
					{
						this.RunTimeError = ERROR_PREVIUS_LIMIT_P_X + i;
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// First copies the in-memory zeros of one slot into the file model, then rewrites the
		/// whole file with MAX_AXIS values per block whatever the configured axis count, so each
		/// FileZeri must hold nine values.
		/// </summary>
		private void SvZeri(string Path, int Index)
		{
			double[] count = this.VarCpu[0].AxisZeri[Index].Count;
			for (int i = 0; i < count.Length; i++)
			{
				this.MyFileZeri[Index].Axis[i] = count[i].ToString(this.NewProvider);
			}
			TextWriter textWriter = File.CreateText(Path);
			for (int j = 0; j < this.MyFileZeri.Count; j++)
			{
				textWriter.WriteLine("INDEX");
				for (int k = 0; k < MAX_AXIS; k++)
				{
					textWriter.WriteLine(this.MyFileZeri[j].Axis[k]);
				}
			}
			textWriter.Close();
		}

		/// <summary>
		/// A null path selects the main file, and writing the main file also writes the backup so
		/// the two stay equal. The file model is reloaded first so the other slots keep their
		/// stored values.
		/// </summary>
		public void SaveZeri(string Path, int Index)
		{
			if (Path == null)
			{
				Path = this.PathZeri;
			}
			this.LoadDefZ();
			this.SvZeri(Path, Index);
			if (Path == this.PathZeri)
			{
				this.SvZeri(this.PathBck, Index);
			}
		}

		/// <summary>
		/// Reloads from disk on every read and returns the live list, so a caller holding it sees
		/// later reloads.
		/// </summary>
		public List<FileZeri> GetFileZeri
		{
			get
			{
				this.LoadDefZ();
				return this.MyFileZeri;
			}
		}

		/// <summary>
		/// Clears a zero slot in both processes but leaves zeros enabled and unsuspended, then
		/// resynchronises and resets positions.
		/// </summary>
		public void DisableZeroPezzo(int Index)
		{
			for (int i = 0; i < this.MyMaster.GetLoadConfig.Nassi; i++)
			{
				this.VarCpu[0].AxisZeri[Index].Count[i] = 0.0;
				this.VarCpu[1].AxisZeri[Index].Count[i] = 0.0;
			}
			this.VarCpu[0].m_AbilitaZeri = true;
			this.VarCpu[1].m_AbilitaZeri = true;
			this.VarCpu[0].m_SospendiZeri = false;
			this.VarCpu[1].m_SospendiZeri = false;
			this.MyMaster.GetCommand.SynkSetCount();
			this.MyMaster.ResetQuote();
		}

		public void DisableOffsetPezzo(int Index)
		{
			for (int i = 0; i < this.MyMaster.GetLoadConfig.Nassi; i++)
			{
				this.VarCpu[0].AxisOffset[Index].Count[i] = 0.0;
				this.VarCpu[1].AxisOffset[Index].Count[i] = 0.0;
			}
			this.VarCpu[0].m_AbilitaOffset = true;
			this.VarCpu[1].m_AbilitaOffset = true;
			this.VarCpu[0].m_SospendiOffset = false;
			this.VarCpu[1].m_SospendiOffset = false;
			this.MyMaster.GetCommand.SynkSetCount();
			this.MyMaster.ResetQuote();
		}

		public int OffsetG30G33
		{
			get
			{
				return 10000000;
			}
		}

		/// <summary>
		/// Parameters with Transform 2 are converted by MyCommand; all others are used as read.
		/// </summary>
		private double CvAcc(double Acc, int Index)
		{
			double result;
			if (this.MyMaster.GetLoadConfig.GetParMac[Index].Transform != 2)
			{
				result = Acc;
			}
			else
			{
				result = this.MyCommand.ConvAcc((int)Acc);
			}
			return result;
		}

		/// <summary>
		/// Runs at construction and again in InitThread, so both accelerations are converted with
		/// whatever MyCommand state exists at each point.
		/// </summary>
		private void InitAccSystem()
		{
			int index;
			this.AccG0 = this.MyMaster.GetLoadConfig.GetValueParByName("ACC_G0", out index);
			this.AccG0 = this.CvAcc(this.AccG0, index);
			this.AccLav = this.MyMaster.GetLoadConfig.GetValueParByName("ACC_LAV", out index);
			this.AccLav = this.CvAcc(this.AccLav, index);
		}

		/// <summary>
		/// Unlike the other Get methods these reads have no fallback. ResQuote and ResFeed set here
		/// are used by GetVelSingleAxis and most conversions, so this runs first in
		/// InitInternalPara.
		/// </summary>
		private void GetDefPara()
		{
			this.MaxFeed = this.MyMaster.GetLoadConfig.GetValueParByName("FEEDMAX");
			this.MinFeed = this.MyMaster.GetLoadConfig.GetValueParByName("FEEDMIN");
			this.ResFeed = this.MyMaster.GetLoadConfig.GetValueParByName("FEEDRES");
			this.MaxSpeed = this.MyMaster.GetLoadConfig.GetValueParByName("SPEEDMAX");
			this.MinSpeed = this.MyMaster.GetLoadConfig.GetValueParByName("SPEEDMIN");
			this.ResQuote = this.MyMaster.GetLoadConfig.GetValueParByName("RESQUOTE");
			this.VmaxG0 = this.MyMaster.GetLoadConfig.GetValueParByName("VMAXG0");
			this.AccRadiusMax = this.MyMaster.GetLoadConfig.GetValueParByName("ACC_RAGGIO_MAX");
			this._CheckFeed();
		}

		/// <summary>
		/// Raises MinFeed so that the minimum feed gives at least 1 on the controller scale. With
		/// TauMicro 1.0 and MinFeed 30, 30 * 1 / 60 truncates to 0, so MinFeed becomes 60. It
		/// returns at once while TauMicro is 0, which is why InitThread calls it again.
		/// </summary>
		private void _CheckFeed()
		{
			if (this.TauMicro == 0.0)
			{
				return;
			}
			if ((int)((double)this.MinFeed * this.TauMicro / 60.0) <= 0)
			{
				this.MinFeed = (int)(60.0 / this.TauMicro);
			}
		}

		/// <summary>
		/// Values of 100 or more also enable setting G0 mode in the controller: 102 gives
		/// G0SetInCnc true and DisableOwG0 2. A failed read leaves the override untouched.
		/// </summary>
		private void GetDisableOverride()
		{
			try
			{
				this.DisableOwG0 = this.MyMaster.GetLoadConfig.GetValueParByName("ENABLE_OW_G0");
				this.G0SetInCnc = false;
				if (this.DisableOwG0 >= 100)
				{
					this.G0SetInCnc = true;
					this.DisableOwG0 -= 100;
				}
			}
			catch
			{
				this.DisableOwG0 = 0;
			}
		}

		/// <summary>
		/// Defaults are 5000 ms for commands and 15000 ms for M codes, both with a floor of 1000.
		/// The handler timeout is 1.25 times the command timeout: 5000 gives 6250.
		/// </summary>
		private void GetCmdTimeOut()
		{
			try
			{
				this.TimeOutCmd_Command = this.MyMaster.GetLoadConfig.GetValueParByName("TIME_OUT_CMD");
			}
			catch
			{
				this.TimeOutCmd_Command = 5000;
			}
			if (this.TimeOutCmd_Command < 1000)
			{
				this.TimeOutCmd_Command = 1000;
			}
			this.TimeOutCmd_Gest = this.TimeOutCmd_Command + this.TimeOutCmd_Command / 4;
			try
			{
				this.TimeOutM = this.MyMaster.GetLoadConfig.GetValueParByName("TIME_OUT_M");
			}
			catch
			{
				this.TimeOutM = 15000;
			}
			if (this.TimeOutM < 1000)
			{
				this.TimeOutM = 1000;
			}
		}

		private void GetRfg()
		{
			try
			{
				this.Rfg = this.MyMaster.GetLoadConfig.GetValueParByName("RFG");
			}
			catch
			{
				this.Rfg = 0;
			}
		}

		private void GetWriteSpeedUser9()
		{
			try
			{
				if (this.MyMaster.GetLoadConfig.GetValueParByName("WR_SPD9") == 0)
				{
					this.WriteSpeedUser9 = false;
				}
				else
				{
					this.WriteSpeedUser9 = true;
				}
			}
			catch
			{
				this.WriteSpeedUser9 = false;
			}
		}

		/// <summary>
		/// IVelMaxAxis holds each VMAX scaled by TauMicro / 60 and truncated, while VelMaxAxis
		/// keeps VMAX divided by ResFeed. Because TauMicro is still 0 when the constructor runs
		/// this, IVelMaxAxis stays zero until InitInternalPara is called again after InitThread.
		/// </summary>
		private void GetVelSingleAxis()
		{
			string[] nomiAssi = this.MyMaster.GetLoadConfig.NomiAssi;
			for (int i = 0; i < this.MyMaster.GetLoadConfig.Nassi; i++)
			{
				this.VelMaxAxis[i] = this.MyMaster.GetLoadConfig.GetValueParByName("VMAX_" + nomiAssi[i]);
				double velTau = this.VelMaxAxis[i];
				velTau *= this.TauMicro / 60.0;
				this.IVelMaxAxis[i] = (int)velTau;
				this.VelMaxAxis[i] /= (double)this.ResFeed;
			}
		}

		/// <summary>
		/// Writes through the PreviusLimit property, clamping to 0..3; a missing parameter gives 0.
		/// </summary>
		private void GetPreviusLimit()
		{
			try
			{
				this.PreviusLimit = this.MyMaster.GetLoadConfig.GetValueParByName("CR_LIMIT");
				if (this.PreviusLimit < 0)
				{
					this.PreviusLimit = 0;
				}
				if (this.PreviusLimit > 3)
				{
					this.PreviusLimit = 3;
				}
			}
			catch
			{
				this.PreviusLimit = 0;
			}
		}

		/// <summary>
		/// The setter copies element by element into the existing array, so callers keep the same
		/// reference and the source must have at least Nassi elements.
		/// </summary>
		internal int[] LimitN
		{
			get
			{
				return this.m_LimitiN;
			}
			set
			{
				for (int i = 0; i < this.m_LimitiN.Length; i++)
				{
					this.m_LimitiN[i] = value[i];
				}
			}
		}

		internal int[] LimitP
		{
			get
			{
				return this.m_LimitiP;
			}
			set
			{
				for (int i = 0; i < this.m_LimitiP.Length; i++)
				{
					this.m_LimitiP[i] = value[i];
				}
			}
		}

		/// <summary>
		/// Allocates new arrays, so references previously taken from LimitN or LimitP stop tracking
		/// the current limits.
		/// </summary>
		internal void SetLimit()
		{
			int nassi = this.MyMaster.GetLoadConfig.Nassi;
			this.m_LimitiN = new int[nassi];
			this.m_LimitiP = new int[nassi];
			string[] nomiAssi = this.MyMaster.GetLoadConfig.NomiAssi;
			for (int i = 0; i < nassi; i++)
			{
				this.m_LimitiN[i] = this.MyMaster.GetLoadConfig.GetValueParByName("LIMITE_N_" + nomiAssi[i]);
				this.m_LimitiP[i] = this.MyMaster.GetLoadConfig.GetValueParByName("LIMITE_P_" + nomiAssi[i]);
			}
		}

		/// <summary>
		/// SglpRed must lie in 0..99 and below SGLP, otherwise it becomes 0. MaxRed is clamped so 0
		/// or less becomes 5 and 100 or more becomes 95, with 80 when the parameter is missing.
		/// </summary>
		internal void GetSglpRed()
		{
			try
			{
				this.MySglpReduction.SglpRed = this.MyMaster.GetLoadConfig.GetValueParByName("SGLP_RED");
				if (this.MySglpReduction.SglpRed < 0)
				{
					this.MySglpReduction.SglpRed = 0;
				}
				if (this.MySglpReduction.SglpRed >= 100)
				{
					this.MySglpReduction.SglpRed = 0;
				}
				this.MySglpReduction.SglpFerma = this.MyMaster.GetLoadConfig.GetValueParByName("SGLP");
				if (this.MySglpReduction.SglpFerma <= this.MySglpReduction.SglpRed)
				{
					this.MySglpReduction.SglpRed = 0;
				}
				try
				{
					this.MySglpReduction.MaxRed = this.MyMaster.GetLoadConfig.GetValueParByName("MAX_RED");
					if (this.MySglpReduction.MaxRed <= 0)
					{
						this.MySglpReduction.MaxRed = 5;
					}
					if (this.MySglpReduction.MaxRed >= 100)
					{
						this.MySglpReduction.MaxRed = 95;
					}
				}
				catch
				{
					this.MySglpReduction.MaxRed = 80;
				}
			}
			catch
			{
				this.MySglpReduction.SglpRed = 0;
			}
		}

		private void GetArcRel()
		{
			try
			{
				if (this.MyMaster.GetLoadConfig.GetValueParByName("ARC_REL") == 0)
				{
					this.ForceArcRel = false;
				}
				else
				{
					this.ForceArcRel = true;
				}
			}
			catch
			{
				this.ForceArcRel = false;
			}
		}

		/// <summary>
		/// Can only turn fast interpolation on for process 0; a zero or missing parameter leaves
		/// the current value.
		/// </summary>
		internal void GetG60Run()
		{
			try
			{
				if (this.MyMaster.GetLoadConfig.GetValueParByName("USE_G60") > 0)
				{
					this.VarCpu[0].InterpolaVeloce = true;
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Per positioner defaults: positive limit 9999999, negative limit 0 and Vmax 1000 when the
		/// matching parameter is missing.
		/// </summary>
		private void GetLimPosiz()
		{
			for (int i = 0; i < this.MyPosiz.Count; i++)
			{
				string nomePar = "LIMITE_P_P" + i.ToString();
				try
				{
					int limiteP = this.MyMaster.GetLoadConfig.GetValueParByName(nomePar);
					this.MyPosiz[i].LimiteP = limiteP;
				}
				catch
				{
					this.MyPosiz[i].LimiteP = 9999999;
				}
				nomePar = "LIMITE_N_P" + i.ToString();
				try
				{
					int limiteN = this.MyMaster.GetLoadConfig.GetValueParByName(nomePar);
					this.MyPosiz[i].LimiteN = limiteN;
				}
				catch
				{
					this.MyPosiz[i].LimiteN = 0;
				}
				nomePar = "VMAX_P" + i.ToString();
				try
				{
					int vmax = this.MyMaster.GetLoadConfig.GetValueParByName(nomePar);
					this.MyPosiz[i].Vmax = vmax;
				}
				catch
				{
					this.MyPosiz[i].Vmax = 1000;
				}
			}
		}

		/// <summary>
		/// A missing parameter for any axis resets every second limit to int.MinValue, while first
		/// limits already read stay as read.
		/// </summary>
		private void GetSecondLimit()
		{
			try
			{
				for (int i = 0; i < this.MyMaster.GetLoadConfig.Nassi; i++)
				{
					this.SecondLimitP[i] = this.MyMaster.GetLoadConfig.GetValueParByName("2ND_LIMITE_P_" + this.MyMaster.GetLoadConfig.NomiAssi[i]);
					this.SecondLimitN[i] = this.MyMaster.GetLoadConfig.GetValueParByName("2ND_LIMITE_N_" + this.MyMaster.GetLoadConfig.NomiAssi[i]);
					this.FirstLimitP[i] = this.MyMaster.GetLoadConfig.GetValueParByName("LIMITE_P_" + this.MyMaster.GetLoadConfig.NomiAssi[i]);
					this.FirstLimitN[i] = this.MyMaster.GetLoadConfig.GetValueParByName("LIMITE_N_" + this.MyMaster.GetLoadConfig.NomiAssi[i]);
				}
			}
			catch
			{
				for (int j = 0; j < this.MyMaster.GetLoadConfig.Nassi; j++)
				{
					this.SecondLimitN[j] = int.MinValue;
					this.SecondLimitP[j] = int.MinValue;
				}
			}
		}

		/// <summary>
		/// Reloads every machine parameter the processor uses, then asks the configuration and the
		/// RTCP module to validate and prepare their own derived settings.
		/// </summary>
		internal void InitInternalPara()
		{
			this.GetDefPara();
			this.InitAccSystem();
			this.GetDisableOverride();
			this.GetRfg();
			this.GetWriteSpeedUser9();
			this.GetVelSingleAxis();
			this.GetPreviusLimit();
			this.GetArcRel();
			this.GetG60Run();
			this.GetLimPosiz();
			this.GetSecondLimit();
			this.GetCmdTimeOut();
			this.GetSglpRed();
			this.MyMaster.GetLoadConfig.CheckAccG0_1();
			this.MyMaster.GetLoadConfig.CheckSpindlePar();
			this.MyMaster.GetLoadConfig.CheckG62ToG40();
			this.MyMaster.GetLoadConfig.CheckUseLimitToG41G42();
			this.MyMaster.GetLoadConfig.CheckInvertG2G3();
			this.MyMaster.GetLoadConfig.CheckStandardIJ();
			this.MyMaster.GetLoadConfig.CheckEnNewG41G42();
			this.MyMaster.GetLoadConfig.CheckOffsetJoint();
			this.MyMaster.GetLoadConfig.CheckThInsArc();
			this.MyMaster.MyUsRtcp.InitParaRtcp();
		}

		/// <summary>
		/// Fills fixed VarInt32 slots with the PT_ addresses; other slots keep their values.
		/// </summary>
		private void SetFixedAddr()
		{
			this.VarInt32[0] = PT_STATUS;
			this.VarInt32[1] = PT_INGVRT;
			this.VarInt32[2] = PT_OUTVRT;
			this.VarInt32[3] = PT_QUOTET;
			this.VarInt32[4] = PT_QUOTER;
			this.VarInt32[5] = PT_ZERI;
			this.VarInt32[6] = PT_OFFSET;
			this.VarInt32[7] = PT_GENERIC;
			this.VarInt32[8] = PT_ALLARMI;
			this.VarInt32[14] = PT_PARMAC;
			this.VarInt32[16] = PT_VPER;
			this.VarInt32[19] = PT_TESTE;
		}

		/// <summary>
		/// Slot numbers are command codes; each non-null slot forwards to the ComandVcpu method
		/// with the same role, and null slots mark codes with no handler.
		/// </summary>
		private void AllocDelegateCommand()
		{
			this.MyCommand = new ComandVcpu(this.MyMaster, this);
			this.GestCommand[0] = null;
			this.GestCommand[1] = new Vcpu.DGestCommand(this.MyCommand.PresetAbsEnc);
			this.GestCommand[2] = new Vcpu.DGestCommand(this.MyCommand.RunProg);
			this.GestCommand[3] = new Vcpu.DGestCommand(this.MyCommand.JogAsse);
			this.GestCommand[4] = new Vcpu.DGestCommand(this.MyCommand.StopProg);
			this.GestCommand[5] = new Vcpu.DGestCommand(this.MyCommand.PauseProg);
			this.GestCommand[6] = new Vcpu.DGestCommand(this.MyCommand.SelectAxisForJog);
			this.GestCommand[7] = new Vcpu.DGestCommand(this.MyCommand.EnablePotVper);
			this.GestCommand[8] = new Vcpu.DGestCommand(this.MyCommand.EnableStepMode);
			this.GestCommand[9] = new Vcpu.DGestCommand(this.MyCommand.MoveAxis);
			this.GestCommand[10] = new Vcpu.DGestCommand(this.MyCommand.MovManualAbsRel);
			this.GestCommand[11] = new Vcpu.DGestCommand(this.MyCommand.GestDigOut);
			this.GestCommand[12] = new Vcpu.DGestCommand(this.MyCommand.GestAnalogOut);
			this.GestCommand[13] = new Vcpu.DGestCommand(this.MyCommand.SaveParaMacchina);
			this.GestCommand[14] = new Vcpu.DGestCommand(this.MyCommand.GestAnalogInput);
			this.GestCommand[15] = new Vcpu.DGestCommand(this.MyCommand.GestInputEncoder);
			this.GestCommand[16] = null;
			this.GestCommand[17] = null;
			this.GestCommand[18] = new Vcpu.DGestCommand(this.MyCommand.ResetAllarm);
			this.GestCommand[19] = new Vcpu.DGestCommand(this.MyCommand.ReadQuotaT);
			this.GestCommand[20] = new Vcpu.DGestCommand(this.MyCommand.ReadQuotaR);
			this.GestCommand[21] = new Vcpu.DGestCommand(this.MyCommand.ReadVarFixed);
			this.GestCommand[22] = new Vcpu.DGestCommand(this.MyCommand.ReadDigitalInput);
			this.GestCommand[23] = new Vcpu.DGestCommand(this.MyCommand.ReadDigitalOut);
			this.GestCommand[24] = new Vcpu.DGestCommand(this.MyCommand.WriteFixed);
			this.GestCommand[25] = new Vcpu.DGestCommand(this.MyCommand.ReadAnalogOut);
			this.GestCommand[26] = new Vcpu.DGestCommand(this.MyCommand.ReadTimer);
			this.GestCommand[27] = new Vcpu.DGestCommand(this.MyCommand.WriteTimer);
			this.GestCommand[28] = new Vcpu.DGestCommand(this.MyCommand.ReadParMac);
			this.GestCommand[29] = new Vcpu.DGestCommand(this.MyCommand.ReadParUt);
			this.GestCommand[30] = new Vcpu.DGestCommand(this.MyCommand.StopJog);
			this.GestCommand[31] = new Vcpu.DGestCommand(this.MyCommand.EnableAxis);
			this.GestCommand[32] = new Vcpu.DGestCommand(this.MyCommand.StartHome);
			this.GestCommand[33] = new Vcpu.DGestCommand(this.MyCommand.WriteSinglePara);
			this.GestCommand[34] = new Vcpu.DGestCommand(this.MyCommand.WriteAllPara);
			this.GestCommand[35] = new Vcpu.DGestCommand(this.MyCommand.UpdatePara);
			this.GestCommand[36] = new Vcpu.DGestCommand(this.MyCommand.WriteUserGeneric);
			this.GestCommand[37] = new Vcpu.DGestCommand(this.MyCommand.ReadUserGeneric);
			this.GestCommand[38] = new Vcpu.DGestCommand(this.MyCommand.GoMtoCn);
			this.GestCommand[39] = new Vcpu.DGestCommand(this.MyCommand.WriteParM);
			this.GestCommand[40] = new Vcpu.DGestCommand(this.MyCommand.ReadGroupInput);
			this.GestCommand[41] = new Vcpu.DGestCommand(this.MyCommand.ReadGroupOut);
			this.GestCommand[42] = new Vcpu.DGestCommand(this.MyCommand.ReadParM);
			this.GestCommand[43] = new Vcpu.DGestCommand(this.MyCommand.ResetAcq);
			this.GestCommand[44] = new Vcpu.DGestCommand(this.MyCommand.StartAcq);
			this.GestCommand[45] = new Vcpu.DGestCommand(this.MyCommand.StopCnMacro);
			this.GestCommand[46] = null;
			this.GestCommand[47] = null;
			this.GestCommand[48] = null;
			this.GestCommand[49] = new Vcpu.DGestCommand(this.MyCommand.ReadSfasa);
			this.GestCommand[50] = new Vcpu.DGestCommand(this.MyCommand.ReadRLine);
			this.GestCommand[51] = new Vcpu.DGestCommand(this.MyCommand.SynkSetCountT);
			this.GestCommand[52] = new Vcpu.DGestCommand(this.MyCommand.ResetHoming);
			this.GestCommand[53] = new Vcpu.DGestCommand(this.MyCommand.ReadCncMem);
			this.GestCommand[54] = new Vcpu.DGestCommand(this.MyCommand.WriteCncMem);
			this.GestCommand[55] = null;
			this.GestCommand[56] = new Vcpu.DGestCommand(this.MyCommand.ShiftAxis);
			this.GestCommand[57] = new Vcpu.DGestCommand(this.MyCommand.SetInternalMachMap);
			this.GestCommand[58] = new Vcpu.DGestCommand(this.MyCommand.GestInternalSyncPos);
			this.GestCommand[59] = new Vcpu.DGestCommand(this.MyCommand.GestInternalIoMask);
			this.GestCommand[60] = null;
			this.GestCommand[61] = null;
			this.GestCommand[62] = null;
			this.GestCommand[63] = null;
			this.GestCommand[64] = null;
			this.GestCommand[65] = new Vcpu.DGestCommand(this.MyCommand.WriteSpindle);
			this.GestCommand[66] = new Vcpu.DGestCommand(this.MyCommand.WriteSpindleOw);
			this.GestCommand[67] = new Vcpu.DGestCommand(this.MyCommand.ReadSpindleOw);
			this.GestCommand[68] = null;
			this.GestCommand[69] = null;
			this.GestCommand[70] = null;
			this.GestCommand[71] = new Vcpu.DGestCommand(this.MyCommand.IsoG43);
			this.GestCommand[72] = new Vcpu.DGestCommand(this.MyCommand.IsoG44);
			this.GestCommand[73] = new Vcpu.DGestCommand(this.MyCommand.IsoG81);
		}

		/// <summary>
		/// Rebuilds a double from its two 32-bit halves. Casting through uint stops the low word's
		/// sign bit from spreading into the high half: Vh 0x3FF00000 and Vl 0 give 1.0.
		/// </summary>
		private double Int2Double(int Vh, int Vl)
		{
			long bits = (long)((ulong)((uint)Vh));
			bits <<= 32;
			bits += (long)((ulong)((uint)Vl));
			return BitConverter.Int64BitsToDouble(bits);
		}

		public FixedCpuVirtual GetMyFixed
		{
			get
			{
				return this.MyFixed;
			}
		}

		/// <summary>
		/// Index errors are rethrown as a generic Exception, so callers cannot tell the cause from
		/// the exception type.
		/// </summary>
		public int ReadInt32(int Addr)
		{
			int result;
			try
			{
				result = this.VarInt32[Addr];
			}
			catch
			{
				throw new Exception("No Int32 memory...");
			}
			return result;
		}

		/// <summary>
		/// Reads the variables of ActualProcess, which can differ from ActualCpu during a switch.
		/// </summary>
		public double ReadDouble(int Addr)
		{
			double result;
			try
			{
				result = this.VarCpu[this.ActualProcess].VarIsoNs[Addr];
			}
			catch
			{
				throw new Exception("No double memory...");
			}
			return result;
		}

		public void WriteDouble(int Addr, double Val)
		{
			try
			{
				this.VarCpu[this.ActualProcess].VarIsoNs[Addr] = Val;
			}
			catch
			{
				throw new Exception("No double memory...");
			}
		}

		public void WriteInt32(int AddrVar, int Val)
		{
			try
			{
				this.VarInt32[AddrVar] = Val;
			}
			catch
			{
				throw new Exception("No Int32 memory...");
			}
		}

		/// <summary>
		/// Reads from the active process's code memory, while WriteCharMemory writes into the
		/// process chosen with SetCpuLoad.
		/// </summary>
		public byte[] ReadCharMemory(int Addr, int LenData)
		{
			byte[] result;
			try
			{
				byte[] buffer = new byte[LenData];
				Array.Copy(this.VarCpu[this.ActualProcess].CodeMem, Addr, buffer, 0, LenData);
				result = buffer;
			}
			catch
			{
				throw new Exception("No Code memory...");
			}
			return result;
		}

		public int SetCpuLoad
		{
			set
			{
				this.m_CpuLoad = value;
			}
		}

		/// <summary>
		/// SetCpuLoad must select the target process first; m_CpuLoad starts at 0, whose code
		/// memory is null until a buffer is assigned.
		/// </summary>
		public void WriteCharMemory(int Addr, int LenData, byte[] BuffTx)
		{
			try
			{
				Array.Copy(BuffTx, 0, this.VarCpu[this.m_CpuLoad].CodeMem, Addr, LenData);
			}
			catch
			{
				throw new Exception("No Code memory...");
			}
		}

		public byte ReadByte(int AddrVar)
		{
			byte result;
			try
			{
				result = this.VarCpu[this.ActualProcess].CodeMem[AddrVar];
			}
			catch
			{
				throw new Exception("No Code memory...");
			}
			return result;
		}

		public int[] ReadInt32Memory(int Addr, int LenData)
		{
			int[] result;
			try
			{
				int[] buffer = new int[LenData];
				Array.Copy(this.VarInt32, Addr, buffer, 0, LenData);
				result = buffer;
			}
			catch
			{
				throw new Exception("No Int32 memory...");
			}
			return result;
		}

		/// <summary>
		/// Returns a parameter of the selected tool table. With no table selected or an index out
		/// of range it sets a runtime error and returns 0.0, so callers receive a number either
		/// way.
		/// </summary>
		public double GetParTab(int Index)
		{
			double result;
			if (this.TabUtSelect == -1)
			{
				this.RunTimeError = ERROR_NTAB_UT;
				result = 0.0;
			}
			else
			{
				double[] parTab = this.MyMaster.GetLoadConfig.GetParTab(this.TabUtSelect);
				if (Index >= parTab.Length || Index < 0)
				{
					this.RunTimeError = ERROR_PAR_UT;
					result = 0.0;
				}
				else
				{
					result = parTab[Index];
				}
			}
			return result;
		}

		/// <summary>
		/// Same pattern for the head table; an index out of range reports ERROR_PAR_UT rather than
		/// ERROR_NTAB_HD.
		/// </summary>
		public double GetParHd(int Index)
		{
			double result;
			if (this.TabHdSelect == -1)
			{
				this.RunTimeError = ERROR_NTAB_HD;
				result = 0.0;
			}
			else
			{
				double[] parTHead = this.MyMaster.GetLoadConfig.GetParTHead(this.TabHdSelect);
				if (Index >= parTHead.Length || Index < 0)
				{
					this.RunTimeError = ERROR_PAR_UT;
					result = 0.0;
				}
				else
				{
					result = parTHead[Index];
				}
			}
			return result;
		}

		/// <summary>
		/// Writes 256 blocks of INDEX plus nine zeros, 2560 lines in all, which is enough for LdZ
		/// to accept the file.
		/// </summary>
		private void CreateFileZeri()
		{
			List<string> righe = new List<string>();
			for (int i = 0; i < MAX_ZERI; i++)
			{
				righe.Add("INDEX");
				for (int j = 0; j < MAX_AXIS; j++)
				{
					righe.Add("0");
				}
			}
			string[] arrayRighe = new string[righe.Count];
			for (int k = 0; k < righe.Count; k++)
			{
				arrayRighe[k] = righe[k];
			}
			File.WriteAllLines(this.PathZeri, arrayRighe);
		}

		public void WriteCommand(int Value)
		{
			this.GestCommand[Value]();
		}

		private void SaveActStatus()
		{
			this.m_ActStatus = this.MyMaster.GetLink.ReadInt32(this.MyMaster.GetFixedVar.AddrStatus);
		}

		private void RestoreActStatus()
		{
			this.MyMaster.GetLink.WriteInt32(this.MyMaster.GetFixedVar.AddrStatus, this.m_ActStatus);
		}

		/// <summary>
		/// Read-modify-write of the shared status word: Nbit 4 gives mask 8, and setting ORs it in
		/// while clearing ANDs with its complement, leaving the other bits unchanged.
		/// </summary>
		public void SetBitStatus(int Nbit, bool Value)
		{
			int mask = 1;
			mask <<= Nbit - 1;
			int status = this.MyMaster.GetLink.ReadInt32(this.MyMaster.GetFixedVar.AddrStatus);
			if (Value)
			{
				status |= mask;
			}
			else
			{
				status &= ~mask;
			}
			this.MyMaster.GetLink.WriteInt32(this.MyMaster.GetFixedVar.AddrStatus, status);
		}

		/// <summary>
		/// Re-seeds both processes from the theoretical positions and zeroes TempoOldData so the
		/// next ReadData call is not held back by the scanner period.
		/// </summary>
		public void SetInitialCount()
		{
			for (int i = 0; i < this.MyMaster.GetLoadConfig.Nassi; i++)
			{
				double val = this.MyGestIO.ReadQuotaTeor(i);
				this.SetInitCnt(val, i, 0);
				this.SetInitCnt(val, i, 1);
			}
			this.TempoOldData = 0;
		}

		/// <summary>
		/// LastCounter keeps the raw theoretical value while CountAxis gets the logical coordinate:
		/// the value minus the active zero, offset, G43 length on its axis and head offset.
		/// Theoretical 100.0 with zero 20.0 and offset 5.0 gives a counter of 75.0. The extension
		/// is then told of the same value.
		/// </summary>
		public void SetInitCnt(double Val, int Axis, int Cpu)
		{
			this.VarCpu[Cpu].CountAxis.AxisCounter[Axis] = Val;
			this.VarCpu[Cpu].LastCounter.AxisCounter[Axis] = Val;
			if (this.AbilitaZeri && !this.SospendiZeriInterno)
			{
				this.VarCpu[Cpu].CountAxis.AxisCounter[Axis] -= this.VarCpu[Cpu].AxisZeri[this.PuntZeroPezzo[Axis]].Count[Axis];
			}
			if (this.AbilitaOffset && !this.SospendiOffsetInterno)
			{
				this.VarCpu[Cpu].CountAxis.AxisCounter[Axis] -= this.VarCpu[Cpu].AxisOffset[this.VarCpu[Cpu].PuntOffset].Count[Axis];
			}
			if (this.AttivaCorrG43 && Axis == this.VarCpu[0].CorrettoreLungh.QualeAsse && !this.SospendiCorrL)
			{
				this.VarCpu[Cpu].CountAxis.AxisCounter[Axis] -= this.VarCpu[0].CorrettoreLungh.Lunghezza;
			}
			if (this.SelectHd != -1 && !this.SospendiOffsetTestaInterno)
			{
				this.VarCpu[Cpu].CountAxis.AxisCounter[Axis] -= this.GetParHd(Axis);
			}
			if (this.MyMaster.MyExtension != null)
			{
				this.MyMaster.MyExtension.SetInitCnt(Val, Axis, Cpu);
			}
		}

		public void SetInitialCountCpu1()
		{
			for (int i = 0; i < this.MyMaster.GetLoadConfig.Nassi; i++)
			{
				this.SetInitCnt(this.MyGestIO.ReadQuotaTeor(i), i, 1);
			}
			this.TempoOldData = 0;
		}

		/// <summary>
		/// Returns the list position of the line's breakpoint, or -1; duplicate lines cannot occur
		/// because InsertBreakPoint toggles.
		/// </summary>
		public int IsBreakPointInsert(int Nlinea)
		{
			for (int i = 0; i < this.ListBreakPoint.Count; i++)
			{
				if (this.ListBreakPoint[i] == Nlinea)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Inserting a line that already has a breakpoint removes it instead.
		/// </summary>
		public void InsertBreakPoint(int Nlinea)
		{
			if (this.IsBreakPointInsert(Nlinea) != -1)
			{
				this.RemoveBreakPoint(Nlinea);
				return;
			}
			this.ListBreakPoint.Add(Nlinea);
		}

		public void RemoveBreakPoint(int Nlinea)
		{
			int index = this.IsBreakPointInsert(Nlinea);
			if (index == -1)
			{
				return;
			}
			this.ListBreakPoint.RemoveAt(index);
		}

		/// <summary>
		/// Tests the controller's own status word, while ReadBitStatus tests the local shared copy
		/// that GetStatus maintains.
		/// </summary>
		private bool ReadBitStatusCn(int Nbit)
		{
			int mask = 1;
			mask <<= Nbit - 1;
			return (this.MyMaster.GetLink.GetVeryLink.ReadInt32(this.MyFixed.GetAddrStatus1) & mask) == mask;
		}

		internal bool ReadBitStatus(int Nbit)
		{
			int mask = 1;
			mask <<= Nbit - 1;
			return (this.MyMaster.GetLink.ReadInt32(this.MyMaster.GetFixedVar.AddrStatus) & mask) == mask;
		}

		public bool ProgInRun
		{
			get
			{
				return this.ReadBitStatus(BIT_STATUS_RUN);
			}
		}

		public bool ProgInPause
		{
			get
			{
				return this.ReadBitStatus(BIT_STATUS_PAUSE);
			}
		}

		public bool StatusError
		{
			get
			{
				return this.ReadBitStatus(BIT_STATUS_ERROR);
			}
		}

		public bool PxMove
		{
			get
			{
				return this.MyPx_Move() == 1;
			}
		}

		public bool MacroInRun
		{
			get
			{
				return this.ReadBitStatus(BIT_STATUS_M_INCORSO);
			}
		}

		/// <summary>
		/// Refreshes the status from the controller only while the previous read saw a command
		/// running, keeping link traffic down when idle.
		/// </summary>
		public bool CmdInRun
		{
			get
			{
				if (this.MyCpuCore.TypeRun == VcpuCore.TYPE_RUN_NORMAL && this._ForceReadStatus)
				{
					this.GetStatus();
				}
				bool cmdInRun = this.ReadBitStatus(BIT_STATUS_CMD_INCORSO);
				this._ForceReadStatus = cmdInRun;
				return cmdInRun;
			}
		}

		/// <summary>
		/// Ignored while a program runs unpaused; values outside 0..1 become 1. The switch is only
		/// requested here and applied at the top of the next MainRun pass.
		/// </summary>
		public int ActiveProcess
		{
			get
			{
				return this.ActualCpu;
			}
			set
			{
				if (this.ProgInRun && !this.ProgInPause)
				{
					return;
				}
				if (value < 0 || value > 1)
				{
					value = 1;
				}
				this.NewProcess = value;
				this.ChangeProcess = true;
			}
		}

		public bool StartComm
		{
			get
			{
				return this.m_StartCommTh;
			}
			set
			{
				this.m_StartCommTh = value;
			}
		}

		/// <summary>
		/// Setting false asks MainRun to exit and waits up to 300 polls of 10 ms before aborting
		/// the thread, then closes the link and stops the timing thread. Setting true starts
		/// RunThread; a Thread object can only be started once.
		/// </summary>
		public bool ConnectThread
		{
			get
			{
				return this.RunThread.IsAlive;
			}
			set
			{
				if (!value)
				{
					int attese = 0;
					this.StopTread = true;
					while (this.StopTread)
					{
						Thread.Sleep(10);
						attese++;
						if (attese == 300)
						{
							this.RunThread.Abort();
							break;
						}
					}
					this.MyMaster.GetLink.Close();
					this.MyMaster.TimeThread.Abort();
					while (this.MyMaster.TimeThread.IsAlive)
					{
						Thread.Sleep(10);
					}
				}
				else
				{
					DateTime now = DateTime.Now;
					this.TempoOld = 0;
					this.RunThread.Start();
				}
			}
		}

		/// <summary>
		/// Values outside the configured table count set ERROR_NTAB_UT and keep the previous
		/// selection.
		/// </summary>
		public int SelectTab
		{
			get
			{
				return this.TabUtSelect;
			}
			set
			{
				if (value < 0 || value >= this.MyMaster.GetLoadConfig.GetNtab)
				{
					this.RunTimeError = ERROR_NTAB_UT;
				}
				else
				{
					this.TabUtSelect = value;
				}
			}
		}

		/// <summary>
		/// Marks that counters must be re-seeded immediately in normal run type, then applies the
		/// head through SelectHd.
		/// </summary>
		internal int _SelectHd
		{
			set
			{
				if (this.MyCpuCore.TypeRun == VcpuCore.TYPE_RUN_NORMAL)
				{
					this._UpdateCount = true;
				}
				this.SelectHd = value;
			}
		}

		/// <summary>
		/// -1 clears the head offsets in the controller; a valid index writes each axis offset in
		/// counts. Out-of-range values set ERROR_NTAB_HD and change nothing. Counters are then
		/// re-seeded now or on the next idle pass, depending on _UpdateCount.
		/// </summary>
		public int SelectHd
		{
			get
			{
				return this.TabHdSelect;
			}
			set
			{
				int[] offsetTesta = null;
				if (value < -1 || value >= this.MyMaster.GetLoadConfig.GetNhead)
				{
					this.RunTimeError = ERROR_NTAB_HD;
				}
				else
				{
					this.TabHdSelect = value;
					if (this.SimulaIso)
					{
						offsetTesta = new int[this.MyMaster.GetLoadConfig.Nassi];
					}
					for (int i = 0; i < this.MyMaster.GetLoadConfig.Nassi; i++)
					{
						if (value == -1)
						{
							this.MyMaster.GetLink.WriteInt32(this.MyMaster.GetFixedVar.AddrOffsetTesta + i, 0);
							if (this.SimulaIso)
							{
								offsetTesta[i] = 0;
							}
						}
						else
						{
							this.MyMaster.GetLink.WriteInt32(this.MyMaster.GetFixedVar.AddrOffsetTesta + i, (int)(this.GetParHd(i) * (double)this.ResQuote));
							if (this.SimulaIso)
							{
								offsetTesta[i] = (int)(this.GetParHd(i) * (double)this.ResQuote);
							}
						}
					}
					if (this.SimulaIso)
					{
						this.Gsimula.SelectHn(offsetTesta, this.NlineaEsec);
					}
					if (this._UpdateCount)
					{
						this._UpdateCount = false;
						this.SetInitialCount();
					}
					else
					{
						this._InvokeUpdateCount = true;
					}
				}
			}
		}

		public int CodeG
		{
			get
			{
				return this.VarCpu[this.ActualCpu].CountAxis.m_CodeG;
			}
			set
			{
				this.VarCpu[this.ActualCpu].CountAxis.m_CodeG = value;
			}
		}

		/// <summary>
		/// Reference point for relative arc centres: the last queued block if any, else the last
		/// look-ahead entry with the plane zero added (Ref picks the first or second plane axis),
		/// else the last executed position.
		/// </summary>
		private double GetRel(int Index, bool Ref)
		{
			double zeroX;
			double zeroY;
			this.TotalZeri(out zeroX, out zeroY);
			double result;
			if (this.VarCpu[this.ActualCpu].BufferMov.Count > 0)
			{
				result = this.VarCpu[this.ActualCpu].BufferMov[this.VarCpu[this.ActualCpu].BufferMov.Count - 1].AxisCounter[Index];
			}
			else if (this.VarCpu[this.ActualCpu].LhK.Count > 0)
			{
				if (Ref)
				{
					result = this.VarCpu[this.ActualCpu].LhK[this.VarCpu[this.ActualCpu].LhK.Count - 1].AxisCounter[Index] + zeroX;
				}
				else
				{
					result = this.VarCpu[this.ActualCpu].LhK[this.VarCpu[this.ActualCpu].LhK.Count - 1].AxisCounter[Index] + zeroY;
				}
			}
			else
			{
				result = this.VarCpu[this.ActualCpu].LastCounter.AxisCounter[Index];
			}
			return result;
		}

		public double Count_I
		{
			get
			{
				return this.VarCpu[this.ActualCpu].CountAxis.m_Count_I;
			}
			set
			{
				this.VarCpu[this.ActualCpu].CountAxis.LongWay = false;
				if (!this.VarCpu[this.ActualCpu].Assoluto || this.ForceArcRel)
				{
					value += this.GetRel(this.VarCpu[this.ActualCpu].PianoLav[0], true);
				}
				this.VarCpu[this.ActualCpu].CountAxis.m_Count_I = value;
			}
		}

		public double Count_J
		{
			get
			{
				return this.VarCpu[this.ActualCpu].CountAxis.m_Count_J;
			}
			set
			{
				this.VarCpu[this.ActualCpu].CountAxis.LongWay = false;
				if (!this.VarCpu[this.ActualCpu].Assoluto || this.ForceArcRel)
				{
					value += this.GetRel(this.VarCpu[this.ActualCpu].PianoLav[1], false);
				}
				this.VarCpu[this.ActualCpu].CountAxis.m_Count_J = value;
			}
		}

		public int NlineaEsec
		{
			get
			{
				return this.m_Nlinea;
			}
			set
			{
				if (!this.SimulaIso && !this.MyCpuCore.Retrace)
				{
					this.MyMaster.GetLink.WriteInt32(this.MyMaster.GetFixedVar.AddrNumLinea, value);
				}
				this.m_Nlinea = value;
			}
		}

		public int NlineaRealEsec
		{
			get
			{
				return this.m_NlineaRealEsec;
			}
		}

		/// <summary>
		/// A negative radius selects the long arc: the value is stored positive and LongWay is set.
		/// </summary>
		public double Count_R
		{
			get
			{
				return this.VarCpu[this.ActualCpu].CountAxis.m_Count_R;
			}
			set
			{
				if (value < 0.0)
				{
					value = -value;
					this.VarCpu[this.ActualCpu].CountAxis.LongWay = true;
				}
				else
				{
					this.VarCpu[this.ActualCpu].CountAxis.LongWay = false;
				}
				this.VarCpu[this.ActualCpu].CountAxis.m_Count_R = value;
			}
		}

		public bool WriteSpeedUser9
		{
			get
			{
				return this.m_WriteSpeedUser9;
			}
			set
			{
				this.m_WriteSpeedUser9 = value;
			}
		}

		public int MaxFeed
		{
			get
			{
				return this.m_MaxFeed;
			}
			set
			{
				this.m_MaxFeed = value;
			}
		}

		public int MinFeed
		{
			get
			{
				return this.m_MinFeed;
			}
			set
			{
				this.m_MinFeed = value;
			}
		}

		/// <summary>
		/// Clamps the feed to MinFeed..MaxFeed, then converts it to the controller scale for the
		/// active counter. Feed 6000 with TauMicro 1.0 gives Vel 100.
		/// </summary>
		public int ActFeed
		{
			get
			{
				return this.m_ActFeed;
			}
			set
			{
				this.m_ActFeed = value;
				if (this.m_ActFeed < this.m_MinFeed)
				{
					this.m_ActFeed = this.m_MinFeed;
				}
				if (this.m_ActFeed > this.m_MaxFeed)
				{
					this.m_ActFeed = this.m_MaxFeed;
				}
				double vel = this.m_ActFeed;
				vel = vel * this.TauMicro / 60.0;
				this.VarCpu[this.ActualCpu].CountAxis.Vel = (int)vel;
			}
		}

		public int ResFeed
		{
			get
			{
				return this.m_ResFeed;
			}
			set
			{
				this.m_ResFeed = value;
			}
		}

		public int MaxSpeed
		{
			get
			{
				return this.m_MaxSpeed;
			}
			set
			{
				this.m_MaxSpeed = value;
			}
		}

		public int MinSpeed
		{
			get
			{
				return this.m_MinSpeed;
			}
			set
			{
				this.m_MinSpeed = value;
			}
		}

		public int ActSpeed
		{
			get
			{
				return this.m_ActSpeed;
			}
			set
			{
				this.m_ActSpeed = value;
				if (this.m_ActSpeed < this.m_MinSpeed)
				{
					this.m_ActSpeed = this.m_MinSpeed;
				}
				if (this.m_ActSpeed > this.m_MaxSpeed)
				{
					this.m_ActSpeed = this.m_MaxSpeed;
				}
			}
		}

		public int ResQuote
		{
			get
			{
				return this.m_ResQuote;
			}
			set
			{
				this.m_ResQuote = value;
			}
		}

		/// <summary>
		/// Each fetch reads at the active process's program counter and advances it by the bytes
		/// consumed.
		/// </summary>
		public byte FetchByte
		{
			get
			{
				return this.VarCpu[this.ActualProcess].CodeMem[this.VarCpu[this.ActualProcess].ProgramCounter++];
			}
		}

		/// <summary>
		/// Little-endian: bytes 0x34 then 0x12 give 0x1234.
		/// </summary>
		public ushort FetchUint
		{
			get
			{
				ushort valore = this.VarCpu[this.ActualProcess].CodeMem[this.VarCpu[this.ActualProcess].ProgramCounter + 1];
				valore = (ushort)((uint)valore << 8);
				valore += (ushort)this.VarCpu[this.ActualProcess].CodeMem[this.VarCpu[this.ActualProcess].ProgramCounter];
				this.VarCpu[this.ActualProcess].ProgramCounter += 2;
				return valore;
			}
		}

		/// <summary>
		/// Little-endian 32-bit read: the byte at the highest address becomes the top byte of the
		/// result.
		/// </summary>
		public int FetchInt32
		{
			get
			{
				int valore = this.VarCpu[this.ActualProcess].CodeMem[this.VarCpu[this.ActualProcess].ProgramCounter + 3];
				valore <<= 8;
				valore += (int)this.VarCpu[this.ActualProcess].CodeMem[this.VarCpu[this.ActualProcess].ProgramCounter + 2];
				valore <<= 8;
				valore += (int)this.VarCpu[this.ActualProcess].CodeMem[this.VarCpu[this.ActualProcess].ProgramCounter + 1];
				valore <<= 8;
				valore += (int)this.VarCpu[this.ActualProcess].CodeMem[this.VarCpu[this.ActualProcess].ProgramCounter];
				this.VarCpu[this.ActualProcess].ProgramCounter += 4;
				return valore;
			}
		}

		/// <summary>
		/// The low word comes first in code memory, so it is fetched first and passed as the second
		/// argument.
		/// </summary>
		public double FetchDouble
		{
			get
			{
				int vl = this.FetchInt32;
				int vh = this.FetchInt32;
				return this.Int2Double(vh, vl);
			}
		}

		/// <summary>
		/// Runs once on the worker thread before its loop. Reads the cycle value, redoes the
		/// accelerations and feed that depend on it, puts the controller in stop, and sets the
		/// first plane axis to -1 before IsoG17 is applied.
		/// </summary>
		private void InitThread()
		{
			this.TauMicro = this.MyMaster.GetLink.GetVeryLink.ReadInt32(this.MyFixed.TauMicro);
			this.TauMicro /= 1000.0;
			if (this.TauMicro == 0.0)
			{
				this.TauMicro = 1.0;
			}
			this.InitAccSystem();
			double feedDef = this.MyMaster.GetLoadConfig.GetValueParByName("FEEDDEF");
			feedDef /= (double)this.ResFeed;
			this.ActFeed = this.MyMaster.GetLoadConfig.GetValueParByName("FEEDDEF");
			this.VarCpu[1].CountAxis.Vel = this.ActFeed;
			this.SetAcc(this.AccLav);
			this.MyCommand.CnInStop(true);
			this.VarCpu[0].PianoLav[0] = -1;
			this.MyGestGcode.IsoG17();
			this._CheckFeed();
		}

		/// <summary>
		/// Stores the feed in user units so RestoreValProcess can hand it back to SetFeed when
		/// returning from a service process.
		/// </summary>
		public void SaveValProcess()
		{
			this.OldFeed = this.ActFeed;
			this.OldFeed /= (double)this.ResFeed;
		}

		public void RestoreValProcess()
		{
			this.MyGestGcode.SetFeed(this.OldFeed);
		}

		/// <summary>
		/// Reinstates the normal limits after a program switched to the second limit set; each side
		/// is handled only when its exchange flag is set.
		/// </summary>
		private void CrSecondLimit()
		{
			if (!this.ScambioLimitiNegativi && !this.ScambioLimitiPositivi)
			{
				return;
			}
			if (this.ScambioLimitiNegativi)
			{
				this.MyGestGcode.ReimpostaNegLim();
			}
			if (this.ScambioLimitiPositivi)
			{
				this.MyGestGcode.ReimpostaPosLim();
			}
		}

		/// <summary>
		/// Idle housekeeping on every pass while no program runs: emits one stop event, applies a
		/// deferred counter update, closes library forms, restores limits, acceleration and any G0
		/// override state, and clears per-run flags. The controller data read is limited to once
		/// per TimerScanner milliseconds.
		/// </summary>
		private void GestCpuNoRun()
		{
			this.MyGestGcode._ResetAllaChange();
			if (!this._StopSampled)
			{
				this._WriteBufferEvents(0);
			}
			if (this._InvokeUpdateCount)
			{
				this.SetInitialCount();
				this._InvokeUpdateCount = false;
			}
			this.MacroStopInUse = false;
			if (this.MyMaster.MyIsoNsLib != null)
			{
				this.MyNsLib.CloseAll();
			}
			this.CrSecondLimit();
			this.SetAcc(this.AccLav);
			if (this.G0inUse)
			{
				this.G0inUse = false;
				if (this.G0SetInCnc)
				{
					this.MyCommand.SetG0ModeInCnc(0);
				}
				this.ResumeOverride();
				this.ResumeG49();
			}
			this.VarCpu[this.ActualCpu].EndProgram = 0;
			this.RunSartM = false;
			this.RunEndM = false;
			this.MerrorInUse = false;
			Thread.Sleep(1);
			if (this.MyMaster.TotalMillisec - this.TempoOldData < this.MyMaster.GetLoadConfig.TimerScanner)
			{
				return;
			}
			this.TempoOldData = this.MyMaster.TotalMillisec;
			this.ReadData();
			if (!this.SimulaIso)
			{
				this.MyRetrace.GestRetrace();
			}
		}

		/// <summary>
		/// Body of the background compile thread. StatoCompileBl becomes 1 when a block compiled, 2
		/// when compilation ended without error, and stays 0 with a parse error set when the
		/// compiler reports errors.
		/// </summary>
		private void CpBlock()
		{
			if (!this.MyMaster.MyInterface.NewComp.CompileBlock())
			{
				Compiler.CodeIsoNs.Error[] error = this.MyMaster.MyInterface.NewComp.GetError();
				if (error == null)
				{
					if (this.NblockCompiled == 0 && this.MyMaster.MyInterface.NewComp.TotalBlLine > this.MyMaster.MyInterface.NewComp.NblockCompiler)
					{
						this.NblockCompiled++;
					}
					this.StatoCompileBl = 2;
				}
				else
				{
					this.NlineaEsec = error[0].Nlinea - 1;
					this.RunTimeError = ERROR_PARSE;
					this.StatoCompileBl = 0;
				}
			}
			else
			{
				this.NblockCompiled++;
				this.StatoCompileBl = 1;
			}
		}

		/// <summary>
		/// In thread mode it only starts a background compile when state is 0 and no compile thread
		/// is alive, recreating the Thread once it has stopped because a finished thread cannot be
		/// restarted. Inline mode compiles here; true is returned only on a parse error so MainRun
		/// skips the rest of the pass.
		/// </summary>
		private bool CkModeBlock()
		{
			if (this.MyMaster.GetLoadConfig.ModeThread)
			{
				if (this.StatoCompileBl == 0 && !this.RunThreadBlock.IsAlive)
				{
					if (this.RunThreadBlock.ThreadState == ThreadState.Stopped)
					{
						this.RunThreadBlock = new Thread(new ThreadStart(this.CpBlock));
					}
					this.RunThreadBlock.Start();
				}
				return false;
			}
			if (this.StatoCompileBl == 0)
			{
				if (!this.MyMaster.MyInterface.NewComp.CompileBlock())
				{
					Compiler.CodeIsoNs.Error[] error = this.MyMaster.MyInterface.NewComp.GetError();
					if (error == null)
					{
						this.StatoCompileBl = 2;
					}
					else
					{
						this.NlineaEsec = error[0].Nlinea - 1;
						this.RunTimeError = ERROR_PARSE;
						this.StatoCompileBl = 0;
						return true;
					}
				}
				else
				{
					this.StatoCompileBl = 1;
				}
			}
			return false;
		}

		/// <summary>
		/// Reads the whole file byte by byte; the end of the stream is detected by ReadByte
		/// throwing, which also closes the reader and stream.
		/// </summary>
		private IList<byte> _LoadCodeM60000(string _Path)
		{
			IList<byte> code = new List<byte>();
			Stream stream = File.OpenRead(_Path);
			BinaryReader binaryReader = new BinaryReader(stream);
			IList<byte> result;
			while (true)
			{
				try
				{
					code.Add(binaryReader.ReadByte());
				}
				catch
				{
					binaryReader.Close();
					stream.Close();
					result = code;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Runs the M60000 routine only when not blocked, when the file exists, is not empty and
		/// the active alarms are not just warnings. MerrorInUse then keeps GestErrorCn from
		/// handling the same error.
		/// </summary>
		private void _GestMacro60000()
		{
			if (this._Trigger60000 || this.MyMaster.ForceEndEvent)
			{
				return;
			}
			string pathM60000 = this.MyMaster.GetLoadConfig.GetPathIsoNs;
			pathM60000 += "\\Data_M\\M_60000.bin";
			if (!File.Exists(pathM60000))
			{
				return;
			}
			if (this._IsWarning())
			{
				return;
			}
			IList<byte> code = this._LoadCodeM60000(pathM60000);
			if (code.Count == 0)
			{
				return;
			}
			this._Trigger60000 = true;
			this._RunM60000(code);
			this.MerrorInUse = true;
		}

		/// <summary>
		/// Copies the alarm groups into an 8-slot array, so GruppiAllarm must not exceed 8.
		/// </summary>
		private bool _IsWarning()
		{
			int[] allarmi = new int[8];
			for (int i = 0; i < this.MyMaster.GetLoadConfig.GruppiAllarm; i++)
			{
				allarmi[i] = this.MyMaster.GetLink.ReadInt32(this.MyMaster.GetFixedVar.AddrAllarmi + i);
			}
			bool result;
			this.MyMaster.GetLoadConfig.GetCnError(allarmi, out result);
			return result;
		}

		/// <summary>
		/// Loads the routine into process 1 and runs it from address 0 with every stop, pause,
		/// error and go macro disabled, so none of them can be entered from it.
		/// </summary>
		private void _RunM60000(IList<byte> _Code)
		{
			this.MyMaster.LoadCode(_Code, 1);
			Vcpu.ParamRun paramRun = default(Vcpu.ParamRun);
			paramRun.AddrStart = 0;
			paramRun.AddrMstop = -1;
			paramRun.AddrMgoBlock = -1;
			paramRun.AddrMerror = -1;
			paramRun.AddrMpause = -1;
			paramRun.AddrMgoPause = -1;
			paramRun.AddrMgoRetrace = -1;
			paramRun.AddrMgoStart = -1;
			paramRun.AddrMgoEnd = -1;
			this._RunFlagM60000 = true;
			this.MyMaster.GetLink.RunProg(paramRun, 1);
		}

		/// <summary>
		/// Worker loop of the processor; it exits only when StopTread is set and clears the flag to
		/// acknowledge.
		/// </summary>
		private void MainRun()
		{
			this.InitThread();
			this._Trigger60000 = true;
			while (true)
			{
				if (this.StopTread)
				{
					this.StopTread = false;
					return;
				}
				// Process switch requested by ActiveProcess: counters for process 1 are re-seeded,
				// queues cleared, execution restarts at address 0, and status and feed are saved
				// for the return. If nothing was running, the run bit is set so the new process
				// starts executing.
				if (this.ChangeProcess)
				{
					this.ChangeProcess = false;
					this.ActualCpu = this.NewProcess;
					this.ActualProcess = this.NewProcess;
					if (this.NewProcess == 1)
					{
						this.SetInitialCountCpu1();
					}
					this.ResetAllFlag();
					this.VarCpu[this.ActualProcess].ProgramCounter = 0;
					this.SaveActStatus();
					this.SaveValProcess();
					if (!this.ProgInRun)
					{
						this.MyCpuCore.DemoMode = false;
						this.MyCpuCore.Retrace = false;
						this.MyCpuCore.ModeCalcTime = false;
						this.SetBitStatus(BIT_STATUS_RUN, true);
						if (this._RunFlagM60000)
						{
							this._RunFlagM60000 = false;
							this.NewProcess = 0;
						}
					}
				}
				// Any runtime error raised during the previous pass is published and handled
				// before anything else runs.
				if (this.RunTimeError > 0)
				{
					this.GetError();
				}
				this.GestTimer();
				this.GetCommand();
				// Idle path: without StartComm the loop repeats with no sleep and no controller
				// reads.
				if (!this.ProgInRun)
				{
					if (!this.StartComm)
					{
						continue;
					}
					this.GestCpuNoRun();
					if (this.StatusError)
					{
						this._GestMacro60000();
					}
					else
					{
						this._Trigger60000 = false;
					}
				}
				else
				{
					// Running path; the checks below are ordered so stop, acquisition wait, pause,
					// end of program and motion waits all come before any new instruction is
					// fetched.
					this.GestTimerData();
					if (this.StatusError && !this._Trigger60000)
					{
						this.GestErrorCn();
					}
					this._GestCpuInRun();
					if (this.MyMaster.MyInterface.NewComp.CompileBlockActive && this.CkModeBlock())
					{
						continue;
					}
					if (this.VarCpu[this.ActualCpu].StopProg == 1)
					{
						this.GestStop();
					}
					if (this.AttesaAcq && this.GestAcqSens())
					{
						continue;
					}
					// While paused, a finished service process with end code 5 hands control back
					// to process 0 and restores its look-ahead depth.
					if (this.TestPause())
					{
						if (this.VarCpu[1].EndProgram == 5)
						{
							this.ActualCpu = 0;
							this.VarCpu[1].EndProgram = 0;
							this.VarCpu[1].ProfLhk = 1;
						}
						Thread.Sleep(10);
					}
					else
					{
						if (this.VarCpu[this.ActualCpu].EndProgram > 0 && this.GestEndProgram())
						{
							continue;
						}
						if (this.StopG101)
						{
							if (this.MyPx_Move() == 1)
							{
								Thread.Sleep(10);
								continue;
							}
							this.StopG101 = false;
							this.SetInitialCount();
						}
						if (this.StopPause)
						{
							if (this.MyPx_Move() == 1)
							{
								Thread.Sleep(10);
								continue;
							}
							this.StopPause = false;
							this.SetInitialCountCpu1();
						}
						// A running M macro holds execution unless a stop is pending.
						if (this.MacroInRun && this.VarCpu[this.ActualCpu].StopProg == 0)
						{
							Thread.Sleep(1);
						}
						else
						{
							if (this.AggiornaCount)
							{
								this.AggiornaCount = false;
								this.SetInitialCountActual();
							}
							// A running command holds execution unless a stop is pending or homing
							// is in progress.
							if (this.CmdInRun && this.VarCpu[this.ActualCpu].StopProg == 0)
							{
								if (this.HomeInCorso == -1)
								{
									Thread.Sleep(1);
									continue;
								}
							}
							else
							{
								this.CommandPotVper = false;
							}
							if (this.TestPauseG4())
							{
								Thread.Sleep(5);
							}
							else if (this.TestStep())
							{
								Thread.Sleep(50);
							}
							else if (this.TestBreakPoint())
							{
								Thread.Sleep(50);
							}
							else
							{
								if (this.MyFixed.NumberPosiz > 0 && this.TestFineMovPosiz())
								{
									continue;
								}
								if (this.SynkExtCmd)
								{
									if (!this.MyMaster.MyExtCommand.Synk())
									{
										this.SynkExtCmd = false;
									}
									else
									{
										Thread.Sleep(50);
										continue;
									}
								}
								// False means motion output must wait, so no instruction is
								// fetched on this pass.
								if (!this.MyPutTratti())
								{
									continue;
								}
								if (this.ForceOutNewComp)
								{
									if (this.VarCpu[0].LhK.Count > 0)
									{
										continue;
									}
									if (this.MyPx_Move() == 1)
									{
										continue;
									}
									this.ForceOutNewComp = false;
								}
								// The start macro is called once per run and only from process 0.
								if (!this.RunSartM)
								{
									this.SaveLastLineReal = -1;
									this.RunSartM = true;
									if (this.VarCpu[0].AddrMgoStart != -1 && this.ActualCpu == 0)
									{
										this.MyGestIstr.IstrGosub(this.VarCpu[0].AddrMgoStart);
									}
								}
								if (this.VarCpu[this.ActualCpu].EndProgram == 0)
								{
									this.CheckInterruptM();
									// Fetches the opcode byte, advances the program counter and
									// calls the handler at that opcode's slot in the core's
									// instruction table.
									this.MyCpuCore.EseguiIstr[this.VarCpu[this.ActualProcess].CodeMem[this.VarCpu[this.ActualProcess].ProgramCounter++]]();
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Writes the code and advances the write index with wraparound at 20; code 1 marks
		/// running, any other code marks stopped.
		/// </summary>
		private void _WriteBufferEvents(int _Code)
		{
			this.EventsPump[this._PuntWriteEventsPump] = _Code;
			this._PuntWriteEventsPump++;
			if (this._PuntWriteEventsPump == EVENTS_PUMP_BUFFER)
			{
				this._PuntWriteEventsPump = 0;
			}
			if (_Code == 1)
			{
				this._StopSampled = false;
				this._RunSampled = true;
				return;
			}
			this._StopSampled = true;
			this._RunSampled = false;
		}

		/// <summary>
		/// Returns -1 when the buffer is empty, otherwise the oldest code, advancing the read index
		/// with wraparound.
		/// </summary>
		internal int _ReadBufferEvents()
		{
			if (this._PuntReadEventsPump == this._PuntWriteEventsPump)
			{
				return -1;
			}
			int result = this.EventsPump[this._PuntReadEventsPump];
			this._PuntReadEventsPump++;
			if (this._PuntReadEventsPump == EVENTS_PUMP_BUFFER)
			{
				this._PuntReadEventsPump = 0;
			}
			return result;
		}

		private void _GestCpuInRun()
		{
			if (!this._RunSampled)
			{
				this._WriteBufferEvents(1);
			}
		}

		/// <summary>
		/// Tries at most one interrupt per call in fixed priority: M50003, M50004, then, only while
		/// all interrupts are enabled, time, digital input and digital output.
		/// </summary>
		private bool CheckInterruptM()
		{
			bool result;
			if (this.Check50003())
			{
				result = true;
			}
			else if (this.Check50004())
			{
				result = true;
			}
			else if (!this.MyInterruptMcode.EnableAllInterrupt)
			{
				result = false;
			}
			else if (this.CheckTimeInterrupt())
			{
				result = true;
			}
			else if (this.CheckDiInterrupt())
			{
				result = true;
			}
			else if (this.CheckDoInterrupt())
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Both M50003 and M50004 fire on the shared GoM50003_4 request and clear it, so M50003
		/// wins when both are enabled. The current program counter and feed are saved before the
		/// routine is called.
		/// </summary>
		private bool Check50003()
		{
			bool result;
			if (!this.MyInterruptMcode.MyM50003.IsEnabled || this.MyInterruptMcode.MyM50003.IsSuspended)
			{
				result = false;
			}
			else if (!this.GoM50003_4)
			{
				result = false;
			}
			else
			{
				this.MyInterruptMcode.MyM50003.ProgramCounter = this.VarCpu[0].ProgramCounter;
				this.MyInterruptMcode.SaveFeed = this.MyGestGcode.LastFeedUsed;
				this.MyGestIstr.IstrGosub(this.VarCpu[0].AddrM50003);
				this.GoM50003_4 = false;
				result = true;
			}
			return result;
		}

		private bool Check50004()
		{
			bool result;
			if (!this.MyInterruptMcode.MyM50004.IsEnabled || this.MyInterruptMcode.MyM50004.IsSuspended)
			{
				result = false;
			}
			else if (!this.GoM50003_4)
			{
				result = false;
			}
			else
			{
				this.MyInterruptMcode.MyM50004.ProgramCounter = this.VarCpu[0].ProgramCounter;
				this.MyInterruptMcode.SaveFeed = this.MyGestGcode.LastFeedUsed;
				this.MyGestIstr.IstrGosub(this.VarCpu[0].AddrM50004);
				this.GoM50003_4 = false;
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Elapsed time allows for TotalMillisec wrapping: with CurrentTimer = int.MaxValue - 10
		/// and TotalMillisec 5 the difference is negative and becomes 10 + 5 = 15. Firing suspends
		/// the interrupt and restarts its timer.
		/// </summary>
		private bool CheckTimeInterrupt()
		{
			bool result;
			if (!this.MyInterruptMcode.MyInterruptTime.IsEnabled || this.MyInterruptMcode.MyInterruptTime.IsSuspended)
			{
				result = false;
			}
			else
			{
				int trascorso = this.MyMaster.TotalMillisec - this.MyInterruptMcode.MyInterruptTime.CurrentTimer;
				if (trascorso < 0)
				{
					trascorso = int.MaxValue - this.MyInterruptMcode.MyInterruptTime.CurrentTimer + this.MyMaster.TotalMillisec;
				}
				if (trascorso >= this.MyInterruptMcode.MyInterruptTime.TimerSetted)
				{
					this.MyInterruptMcode.MyInterruptTime.IsSuspended = true;
					this.MyInterruptMcode.MyInterruptTime.ProgramCounter = this.VarCpu[0].ProgramCounter;
					this.MyGestIstr.IstrGosub(this.VarCpu[0].AddrMInterruptTime);
					this.MyInterruptMcode.MyInterruptTime.CurrentTimer = this.MyMaster.TotalMillisec;
					this.MyInterruptMcode.SaveFeed = this.MyGestGcode.LastFeedUsed;
					result = true;
				}
				else
				{
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// Samples the input at most once per DelayTimer milliseconds and fires only on a change to
		/// the on state; a change to off just updates the stored state.
		/// </summary>
		private bool CheckDiInterrupt()
		{
			bool result;
			if (!this.MyInterruptMcode.MyInterruptDI.IsEnabled || this.MyInterruptMcode.MyInterruptDI.IsSuspended)
			{
				result = false;
			}
			else
			{
				int trascorso = this.MyMaster.TotalMillisec - this.MyInterruptMcode.MyInterruptDI.CurrentTimer;
				if (trascorso < 0)
				{
					trascorso = int.MaxValue - this.MyInterruptMcode.MyInterruptDI.CurrentTimer + this.MyMaster.TotalMillisec;
				}
				if (trascorso >= this.MyInterruptMcode.MyInterruptDI.DelayTimer)
				{
					this.MyInterruptMcode.MyInterruptDI.CurrentTimer = this.MyMaster.TotalMillisec;
					bool currentState = false;
					if (this.MyGestIO.ReadDigitalInput(this.MyInterruptMcode.MyInterruptDI.DI) == 1.0)
					{
						currentState = true;
					}
					if (this.MyInterruptMcode.MyInterruptDI.CurrentState != currentState)
					{
						this.MyInterruptMcode.MyInterruptDI.CurrentState = currentState;
						if (this.MyInterruptMcode.MyInterruptDI.CurrentState)
						{
							this.MyInterruptMcode.MyInterruptDI.IsSuspended = true;
							this.MyInterruptMcode.MyInterruptDI.ProgramCounter = this.VarCpu[0].ProgramCounter;
							this.MyGestIstr.IstrGosub(this.VarCpu[0].AddrMInterruptDI);
							this.MyInterruptMcode.SaveFeed = this.MyGestGcode.LastFeedUsed;
							return true;
						}
					}
				}
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Same edge detection as CheckDiInterrupt, applied to a digital output.
		/// </summary>
		private bool CheckDoInterrupt()
		{
			bool result;
			if (!this.MyInterruptMcode.MyInterruptDO.IsEnabled || this.MyInterruptMcode.MyInterruptDO.IsSuspended)
			{
				result = false;
			}
			else
			{
				int trascorso = this.MyMaster.TotalMillisec - this.MyInterruptMcode.MyInterruptDO.CurrentTimer;
				if (trascorso < 0)
				{
					trascorso = int.MaxValue - this.MyInterruptMcode.MyInterruptDO.CurrentTimer + this.MyMaster.TotalMillisec;
				}
				if (trascorso >= this.MyInterruptMcode.MyInterruptDO.DelayTimer)
				{
					this.MyInterruptMcode.MyInterruptDO.CurrentTimer = this.MyMaster.TotalMillisec;
					bool currentState = false;
					if (this.MyGestIO.ReadDigitalOut(this.MyInterruptMcode.MyInterruptDO.DO) == 1.0)
					{
						currentState = true;
					}
					if (this.MyInterruptMcode.MyInterruptDO.CurrentState != currentState)
					{
						this.MyInterruptMcode.MyInterruptDO.CurrentState = currentState;
						if (this.MyInterruptMcode.MyInterruptDO.CurrentState)
						{
							this.MyInterruptMcode.MyInterruptDO.IsSuspended = true;
							this.MyInterruptMcode.MyInterruptDO.ProgramCounter = this.VarCpu[0].ProgramCounter;
							this.MyGestIstr.IstrGosub(this.VarCpu[0].AddrMInterruptDO);
							this.MyInterruptMcode.SaveFeed = this.MyGestGcode.LastFeedUsed;
							return true;
						}
					}
				}
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Re-seeds only the active process's counters and forces the next data read.
		/// </summary>
		private void SetInitialCountActual()
		{
			for (int i = 0; i < this.MyMaster.GetLoadConfig.Nassi; i++)
			{
				this.SetInitCnt(this.MyGestIO.ReadQuotaTeor(i), i, this.ActualCpu);
			}
			this.TempoOldData = 0;
		}

		/// <summary>
		/// Holds execution while any positioner flagged as finishing is still moving; a stopped one
		/// has its flag cleared.
		/// </summary>
		private bool TestFineMovPosiz()
		{
			for (int i = 0; i < this.MyPosiz.Count; i++)
			{
				if (this.MyPosiz[i].FineMov == 1)
				{
					if (this.MyFuncPosiz.IsMove(i))
					{
						return true;
					}
					this.MyPosiz[i].FineMov = 0;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns true to keep waiting until the controller reports acquisition done; then
		/// counters are re-seeded unless plane rotation is active.
		/// </summary>
		private bool GestAcqSens()
		{
			bool result;
			if (!this.ReadBitStatus(BIT_STATUS_ACQ_OK))
			{
				result = true;
			}
			else
			{
				this.AttesaAcq = false;
				if (!this.VarCpu[0].AttivaRotPlane)
				{
					this.SetInitialCount();
				}
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Runs a final analysis over the whole look-ahead list, then drops the depth to 1, saving
		/// the previous depth so program end can restore it.
		/// </summary>
		private void ClearLhk()
		{
			if (this.VarCpu[0].LhK.Count > 1)
			{
				this.AnalizzaLhk(true);
			}
			if (this.VarCpu[this.ActualCpu].ProfLhk == 1)
			{
				return;
			}
			this.VarCpu[this.ActualCpu].SaveProfLhk = this.VarCpu[this.ActualCpu].ProfLhk;
			this.VarCpu[this.ActualCpu].ProfLhk = 1;
		}

		internal void RestoreParMac()
		{
			if (this.AddrParMacSave.Count > 0)
			{
				for (int i = 0; i < this.AddrParMacSave.Count; i++)
				{
					this.MyMaster.GetLoadConfig.ParametriM[this.AddrParMacSave[i]].Valore = this.ValParMacSave[i];
				}
				this.AddrParMacSave.Clear();
				this.ValParMacSave.Clear();
			}
		}

		/// <summary>
		/// End-of-program state machine. Code 5 ends a service process at once. Code 1 flushes the
		/// look-ahead and becomes 2, which waits until nothing moves. Then either control returns
		/// from process 1 to process 0, or for process 0 the run ends, restarts for a pending rerun
		/// (PreviusLimit above 10), closes a time calculation or finishes a simulation. True tells
		/// MainRun to skip the rest of the pass.
		/// </summary>
		private bool GestEndProgram()
		{
			bool result;
			if (this.VarCpu[this.ActualCpu].EndProgram == 5)
			{
				this.ActualCpu = 0;
				this.ClearLhk();
				this.SetBitStatus(BIT_STATUS_RUN, false);
				this.SetBitStatus(BIT_STATUS_PAUSE, false);
				this.MyCommand.CnInStop(true);
				this.VarCpu[this.ActualCpu].EndProgram = 0;
				this.VarCpu[this.ActualCpu].ProfLhk = this.VarCpu[this.ActualCpu].SaveProfLhk;
				result = true;
			}
			else
			{
				if (this.VarCpu[this.ActualCpu].EndProgram == 1)
				{
					this.ClearLhk();
					this.VarCpu[this.ActualCpu].EndProgram = 2;
					this.VarCpu[this.ActualCpu].InsSmusso = false;
					this.VarCpu[this.ActualCpu].InsArco = false;
				}
				Thread.Sleep(5);
				if (this.TestMove())
				{
					result = false;
				}
				else
				{
					this.MyUsAfc.CloseAfc();
					this.MyCommand.SetMildMode(0);
					this.VarCpu[this.ActualCpu].EndProgram = 0;
					this.VarCpu[this.ActualCpu].ProfLhk = this.VarCpu[this.ActualCpu].SaveProfLhk;
					// Returning from a service process restores the main feed; the status word is
					// restored only when the service process ran its own code.
					if (this.ActualCpu > 0)
					{
						if (this.ActualProcess == 1)
						{
							if (!this._Trigger60000)
							{
								this.MyMaster.MyInterface.GoEventRunScript(0);
							}
							for (int i = 0; i < this.MyMaster.GetLoadConfig.Nassi; i++)
							{
								this.VarCpu[0].LastCounter.AxisCounter[i] = this.MyGestIO.ReadQuotaTeor(i);
							}
							this.RestoreActStatus();
						}
						this.ActualCpu = 0;
						this.ActualProcess = 0;
						this.RestoreValProcess();
						if (!this.ProgInRun)
						{
							this.MyCommand.CnInStop(true);
						}
						result = true;
					}
					else
					{
						this.SetBitStatus(BIT_STATUS_RUN, false);
						this.SetBitStatus(BIT_STATUS_PAUSE, false);
						if (this.MyCpuCore.Retrace)
						{
							this.MyRetrace.SetFirstLine();
						}
						// Rerun request: the code is recompiled if block compilation is on, the
						// limit mode loses its +10, tool and parameters are restored, and the
						// program starts again from address 0 with the run bit set.
						if (this.PreviusLimit > 10)
						{
							if (this.MyMaster.MyInterface.NewComp.CompileBlockActive)
							{
								int nerr;
								this.MyMaster.MyInterface.CompileFromBlock(this.MyMaster.MyInterface.LastFileCompiled, out nerr);
								this.MyMaster.MyInterface.LoadCode();
							}
							this.PreviusLimit -= 10;
							this.TabUtSelect = this.SaveUt;
							this.RestoreParMac();
							this.VarCpu[0].ProgramCounter = 0;
							this.MyMaster.GetLink.InitVarRun();
							this.RunSartM = false;
							this.RunEndM = false;
							this.SetBitStatus(BIT_STATUS_RUN, true);
							this.SetBitStatus(BIT_STATUS_PAUSE, false);
							this.MyCpuCore.DemoMode = false;
							this.SimulaIso = false;
							this.VarCpu[this.ActualCpu].EndProgram = 0;
							this.SetInitialCount();
							this.MyCommand.RunProg();
							result = false;
						}
						else if (this.CalcTime)
						{
							this.RestoreParMac();
							this.TabUtSelect = this.SaveUt;
							if (this.MyCpuCore.ModeRealSimulation)
							{
								this.MyMaster.ResetQuote();
							}
							this.CalcTime = false;
							this.MyCpuCore.ModeCalcTime = false;
							this.MyUsTimeCalc.End();
							result = true;
						}
						else if (this.SimulaIso)
						{
							// With compensation active the simulation makes a second pass:
							// variables are cleared, the saved position is restored and the
							// program restarts using the compensation delegates.
							if (this.MyCpuCore.IsCompActive)
							{
								Array.Clear(this.VarCpu[0].VarIsoNs, 0, this.VarCpu[0].VarIsoNs.Length);
								this.SaveAxisReal.CopyTo(this.AxisReal, 0);
								this.MyCpuCore.SetDelegateToComp();
								this.VarCpu[0].ProgramCounter = 0;
								this.SetBitStatus(BIT_STATUS_RUN, true);
								this.SetBitStatus(BIT_STATUS_PAUSE, false);
								this.MyMaster.MySimula.MyPiano.DrawCompensa();
								result = false;
							}
							else
							{
								this.VisuaSimula();
								this.RestoreParMac();
								this.TabUtSelect = this.SaveUt;
								this.SimulaIso = false;
								this.MyCpuCore.DemoMode = false;
								result = true;
							}
						}
						else
						{
							this.MyCommand.CnInStop(true);
							result = true;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Moves queued blocks towards the interpolator. After a block that had to finish (AttMov),
		/// it waits for motion to stop and restores G0 state first. Once LhK holds ProfLhk entries,
		/// or compensation has just produced output, it analyses LhK and sends its head. Otherwise
		/// it moves BufferMov into LhK, inserting fillets (G33), chamfers (G30) and tool
		/// compensation. False means "wait, fetch no instruction".
		/// </summary>
		private bool PutTratti()
		{
			if (this.VarCpu[this.ActualCpu].AttMov)
			{
				if (this.CheckInterruptM())
				{
					return true;
				}
				if (this.VarCpu[0].LhK.Count > 1)
				{
					this.AnalizzaLhk(false);
				}
				if (this.MyPx_Move() == 1)
				{
					Thread.Sleep(5);
					return false;
				}
				if (this.G0inUse)
				{
					this.SetAcc(this.AccLav);
					this.G0inUse = false;
					if (this.G0SetInCnc)
					{
						this.MyCommand.SetG0ModeInCnc(0);
					}
				}
				if (this.MyCommand.PotVper >= 2)
				{
					this.ResumeOverride();
				}
				this.VarCpu[this.ActualCpu].AttMov = false;
			}
			bool forcePreUse = false;
			for (;;)
			{
				if (this.VarCpu[this.ActualCpu].LhK.Count >= this.VarCpu[this.ActualCpu].ProfLhk || forcePreUse)
				{
					this.AnalizzaLhk(false);
					while (true)
					{
						if (!this.GoElement())
						{
							return false;
						}
						// LhK[0] now holds the machine-frame target written by GoElement, so
						// LastCounter becomes the position just commanded.
						this.VarCpu[this.ActualCpu].LhK[0].AxisCounter.CopyTo(this.VarCpu[this.ActualCpu].LastCounter.AxisCounter, 0);
						this.VarCpu[this.ActualCpu].LastCounter.m_CodeG = this.VarCpu[this.ActualCpu].LhK[0].m_CodeG;
						this.VarCpu[this.ActualCpu].LastCounter.m_Count_I = this.VarCpu[this.ActualCpu].LhK[0].m_Count_I;
						this.VarCpu[this.ActualCpu].LastCounter.m_Count_J = this.VarCpu[this.ActualCpu].LhK[0].m_Count_J;
						this.VarCpu[this.ActualCpu].LastCounter.m_Count_R = this.VarCpu[this.ActualCpu].LhK[0].m_Count_R;
						this.VarCpu[this.ActualCpu].LastCounter.Vel = this.VarCpu[this.ActualCpu].LhK[0].Vel;
						this.VarCpu[this.ActualCpu].LastCounter.Nlinea = this.VarCpu[this.ActualCpu].LhK[0].Nlinea;
						// A pending compensation computation is run and the head block is left in
						// LhK for the next call.
						if (this.GoComputeComp)
						{
							this.GoComputeComp = false;
							this.MyNewComp.GoCompute();
							return true;
						}
						this.VarCpu[this.ActualCpu].LhK.RemoveAt(0);
						// Keeps sending while more than 20 entries remain and no wait is needed,
						// so a long list drains faster than one block per pass.
						if (this.VarCpu[this.ActualCpu].LhK.Count > 20 && !this.VarCpu[this.ActualCpu].AttMov)
						{
							continue;
						}
						break;
					}
					if (this.VarCpu[this.ActualCpu].AttMov)
					{
						return false;
					}
					return true;
				}
				else
				{
					if (this.VarCpu[this.ActualCpu].BufferMov.Count == 0)
					{
						break;
					}
					// TestG33 and TestG30 return 0 when they need more blocks (PutTratti returns
					// true so more instructions are fetched), 1 when a fillet or chamfer was
					// handled, and other values when nothing applies.
					int esito = this.MySmussiArchi.TestG33();
					if (esito == 0)
					{
						return true;
					}
					if (esito == 1)
					{
						if (this.VarCpu[this.ActualCpu].CompensaUt.TipoG == 0)
						{
							continue;
						}
					}
					else
					{
						esito = this.MySmussiArchi.TestG30();
						if (esito == 0)
						{
							return true;
						}
						if (esito == 1)
						{
							if (this.VarCpu[this.ActualCpu].CompensaUt.TipoG == 0)
							{
								continue;
							}
						}
						else if (this.VarCpu[this.ActualCpu].CompensaUt.TipoG == 0)
						{
							this.SvuotaElem(this.VarCpu[this.ActualCpu].BufferMov.Count);
							continue;
						}
					}
					// Bit 1 of EnNewG41G42 selects the newer compensation, which receives the raw
					// blocks; otherwise Compensa transforms them here, and false from it means
					// wait.
					if ((this.MyMaster.GetLoadConfig.EnNewG41G42 & 1) == 1)
					{
						this.SvuotaElem(this.VarCpu[this.ActualCpu].BufferMov.Count);
					}
					else
					{
						if (!this.MyComp.Compensa())
						{
							return false;
						}
						if (!(this.VarCpu[this.ActualCpu].LhK.Count > 0))
						{
							break;
						}
						forcePreUse = true;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Sums the translations of the two plane axes: work zero, offset, head offset and any
		/// extension offset, each only while enabled and not suspended. Arc and rotation code adds
		/// these to user coordinates to get the machine frame.
		/// </summary>
		public void TotalZeri(out double X1, out double Y1)
		{
			X1 = 0.0;
			Y1 = 0.0;
			if (this.AbilitaZeri && !this.SospendiZeriInterno)
			{
				X1 += this.VarCpu[this.ActualProcess].AxisZeri[this.PuntZeroPezzo[this.VarCpu[0].PianoLav[0]]].Count[this.VarCpu[this.ActualCpu].PianoLav[0]];
				Y1 += this.VarCpu[this.ActualProcess].AxisZeri[this.PuntZeroPezzo[this.VarCpu[0].PianoLav[1]]].Count[this.VarCpu[this.ActualCpu].PianoLav[1]];
			}
			if (this.AbilitaOffset && !this.SospendiOffsetInterno)
			{
				X1 += this.VarCpu[this.ActualProcess].AxisOffset[this.VarCpu[this.ActualProcess].PuntOffset].Count[this.VarCpu[this.ActualCpu].PianoLav[0]];
				Y1 += this.VarCpu[this.ActualProcess].AxisOffset[this.VarCpu[this.ActualProcess].PuntOffset].Count[this.VarCpu[this.ActualCpu].PianoLav[1]];
			}
			if (this.SelectHd != -1 && !this.SospendiOffsetTestaInterno)
			{
				X1 += this.GetParHd(this.VarCpu[this.ActualCpu].PianoLav[0]);
				Y1 += this.GetParHd(this.VarCpu[this.ActualCpu].PianoLav[1]);
			}
			if (this.MyMaster.MyExtension != null)
			{
				this.MyMaster.MyExtension.TotalZeri(ref X1, ref Y1);
			}
		}

		/// <summary>
		/// Moves Nelem blocks from the front of BufferMov to the end of LhK, recording the last
		/// plane coordinates inserted for the fillet and chamfer logic; Nelem larger than the queue
		/// throws.
		/// </summary>
		public void SvuotaElem(int Nelem)
		{
			for (int i = 0; i < Nelem; i++)
			{
				this.VarCpu[this.ActualCpu].LhK.Add(this.VarCpu[this.ActualCpu].BufferMov[0]);
				this.VarCpu[this.ActualCpu].LastXIns = this.VarCpu[this.ActualCpu].BufferMov[0].AxisCounter[this.VarCpu[0].PianoLav[0]];
				this.VarCpu[this.ActualCpu].LastYIns = this.VarCpu[this.ActualCpu].BufferMov[0].AxisCounter[this.VarCpu[0].PianoLav[1]];
				this.VarCpu[this.ActualCpu].BufferMov.RemoveAt(0);
			}
		}

		/// <summary>
		/// Starts fillet and chamfer tracking from the last executed position expressed back in
		/// user coordinates.
		/// </summary>
		public void InitG30G33()
		{
			double zeroX;
			double zeroY;
			this.TotalZeri(out zeroX, out zeroY);
			this.VarCpu[this.ActualCpu].LastXIns = this.VarCpu[this.ActualCpu].LastCounter.AxisCounter[this.VarCpu[0].PianoLav[0]] - zeroX;
			this.VarCpu[this.ActualCpu].LastYIns = this.VarCpu[this.ActualCpu].LastCounter.AxisCounter[this.VarCpu[0].PianoLav[1]] - zeroY;
		}

		/// <summary>
		/// Sends every queued command whose line is earlier than the block about to move, stepping
		/// the index back after each removal so no entry is skipped.
		/// </summary>
		private void TestPutG100(int NlineaOut)
		{
			if (this.MyG100.Count == 0)
			{
				return;
			}
			for (int i = 0; i < this.MyG100.Count; i++)
			{
				if (this.MyG100[i].Nlinea < NlineaOut)
				{
					this.MyInterpola.Px_Cmd(this.MyG100[i].Cmd);
					this.MyG100.RemoveAt(i);
					i--;
				}
			}
		}

		/// <summary>
		/// Dispatches the head of LhK by its G code, 102 being an acquisition move. On success
		/// LhK[0] is replaced by the real target in user units (AxisReal divided by ResQuote) with
		/// the arc centre shifted by the plane zeros, so the copy PutTratti makes into LastCounter
		/// is in the machine frame.
		/// </summary>
		private bool GoElement()
		{
			Axisc tratto = new Axisc();
			bool eseguito = false;
			tratto = this.VarCpu[this.ActualCpu].LhK[0];
			this.TestPutG100(tratto.Nlinea);
			if (tratto.m_CodeG == 0)
			{
				eseguito = this.InterpolaG0(tratto);
			}
			if (tratto.m_CodeG == 1)
			{
				eseguito = this.InterpolaG1(tratto);
			}
			if (tratto.m_CodeG == 2)
			{
				eseguito = this.InterpolaG2G3(tratto, 2);
			}
			if (tratto.m_CodeG == 3)
			{
				eseguito = this.InterpolaG2G3(tratto, 3);
			}
			if (tratto.m_CodeG == 102)
			{
				eseguito = this.InterpolaAcq(tratto);
				this.CodeG = this.SaveCodeG;
			}
			bool result;
			if (!eseguito)
			{
				Thread.Sleep(1);
				result = false;
			}
			else
			{
				if (this.ForceAttMove)
				{
					this.ForceAttMove = false;
					this.VarCpu[this.ActualCpu].AttMov = true;
				}
				double centroI = this.VarCpu[this.ActualCpu].LhK[0].m_Count_I;
				double centroJ = this.VarCpu[this.ActualCpu].LhK[0].m_Count_J;
				double zeroX;
				double zeroY;
				this.TotalZeri(out zeroX, out zeroY);
				centroI += zeroX;
				centroJ += zeroY;
				Axisc trattoReale = new Axisc();
				trattoReale.AxisCounter = new double[this.MyMaster.GetLoadConfig.Nassi];
				for (int i = 0; i < this.MyMaster.GetLoadConfig.Nassi; i++)
				{
					trattoReale.AxisCounter[i] = this.AxisReal[i];
					trattoReale.AxisCounter[i] /= (double)this.ResQuote;
				}
				trattoReale.m_Count_I = centroI;
				trattoReale.m_Count_J = centroJ;
				trattoReale.m_Count_R = this.VarCpu[this.ActualCpu].LhK[0].m_Count_R;
				trattoReale.IsScarto = this.VarCpu[this.ActualCpu].LhK[0].IsScarto;
				trattoReale.LongWay = this.VarCpu[this.ActualCpu].LhK[0].LongWay;
				trattoReale.m_CodeG = this.VarCpu[this.ActualCpu].LhK[0].m_CodeG;
				trattoReale.m_Count_R = this.VarCpu[this.ActualCpu].LhK[0].m_Count_R;
				trattoReale.Nlinea = this.VarCpu[this.ActualCpu].LhK[0].Nlinea;
				trattoReale.Vel = this.VarCpu[this.ActualCpu].LhK[0].Vel;
				this.VarCpu[this.ActualCpu].LhK[0] = trattoReale;
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Inverse of the translations in ConvAssi: returns a new Axisc with zero, offset, G43
		/// length and head offsets removed, then lets the extension adjust it. The input is not
		/// modified.
		/// </summary>
		public Axisc NormalizeQuote(Axisc Count)
		{
			Axisc quoteNorm = new Axisc();
			quoteNorm.AxisCounter = new double[Count.AxisCounter.Length];
			Count.AxisCounter.CopyTo(quoteNorm.AxisCounter, 0);
			quoteNorm.AfcAnalize = Count.AfcAnalize;
			quoteNorm.AfcFerma = Count.AfcFerma;
			quoteNorm.LongWay = Count.LongWay;
			quoteNorm.m_CodeG = Count.m_CodeG;
			quoteNorm.m_Count_I = Count.m_Count_I;
			quoteNorm.m_Count_J = Count.m_Count_J;
			quoteNorm.m_Count_R = Count.m_Count_R;
			quoteNorm.Nlinea = Count.Nlinea;
			quoteNorm.SpaceFrena = Count.SpaceFrena;
			quoteNorm.Vel = Count.Vel;
			if (this.AbilitaZeri && !this.SospendiZeriInterno)
			{
				for (int i = 0; i < Count.AxisCounter.Length; i++)
				{
					quoteNorm.AxisCounter[i] -= this.VarCpu[this.ActualProcess].AxisZeri[this.PuntZeroPezzo[i]].Count[i];
				}
			}
			if (this.AbilitaOffset && !this.SospendiOffsetInterno)
			{
				for (int j = 0; j < Count.AxisCounter.Length; j++)
				{
					quoteNorm.AxisCounter[j] -= this.VarCpu[this.ActualProcess].AxisOffset[this.VarCpu[this.ActualProcess].PuntOffset].Count[j];
				}
			}
			if (this.AttivaCorrG43 && !this.SospendiCorrL)
			{
				quoteNorm.AxisCounter[this.VarCpu[0].CorrettoreLungh.QualeAsse] -= this.VarCpu[0].CorrettoreLungh.Lunghezza;
			}
			if (this.SelectHd != -1 && !this.SospendiOffsetTestaInterno)
			{
				for (int k = 0; k < Count.AxisCounter.Length; k++)
				{
					quoteNorm.AxisCounter[k] -= this.GetParHd(k);
				}
			}
			if (this.MyMaster.MyExtension != null)
			{
				quoteNorm = this.MyMaster.MyExtension.NormalizeQuote(quoteNorm);
			}
			return quoteNorm;
		}

		/// <summary>
		/// Builds AxisReal in counts: the coordinate scaled by ResQuote plus, in order, zero,
		/// offset, G43 length, extension, head offset, G45 correction, plane rotation and length
		/// correction. A value too large for Int32 makes Convert.ToInt32 throw; the method then
		/// returns with no translations applied.
		/// </summary>
		public void ConvAssi(Axisc Count)
		{
			try
			{
				for (int i = 0; i < Count.AxisCounter.Length; i++)
				{
					this.AxisReal[i] = Convert.ToInt32(Count.AxisCounter[i] * (double)this.ResQuote);
				}
			}
			catch
			{
				return;
			}
			if (this.AbilitaZeri && !this.SospendiZeriInterno)
			{
				for (int j = 0; j < Count.AxisCounter.Length; j++)
				{
					this.AxisReal[j] += Convert.ToInt32(this.VarCpu[this.ActualProcess].AxisZeri[this.PuntZeroPezzo[j]].Count[j] * (double)this.ResQuote);
				}
			}
			if (this.AbilitaOffset && !this.SospendiOffsetInterno)
			{
				for (int k = 0; k < Count.AxisCounter.Length; k++)
				{
					this.AxisReal[k] += Convert.ToInt32(this.VarCpu[this.ActualProcess].AxisOffset[this.VarCpu[this.ActualProcess].PuntOffset].Count[k] * (double)this.ResQuote);
				}
			}
			if (this.AttivaCorrG43 && !this.SospendiCorrL)
			{
				this.AxisReal[this.VarCpu[0].CorrettoreLungh.QualeAsse] += Convert.ToInt32(this.VarCpu[0].CorrettoreLungh.Lunghezza * (double)this.ResQuote);
			}
			if (this.MyMaster.MyExtension != null)
			{
				this.MyMaster.MyExtension.ConvAssi();
			}
			if (this.SelectHd != -1 && !this.SospendiOffsetTestaInterno)
			{
				for (int l = 0; l < Count.AxisCounter.Length; l++)
				{
					this.AxisReal[l] += Convert.ToInt32(this.GetParHd(l) * (double)this.ResQuote);
				}
			}
			if (this.SelectTab != -1)
			{
				// G45 applies tool parameter 1 in counts only when the axis moves in the direction
				// chosen by Senso; with ResQuote 1000 and a parameter of 5.0 the correction is
				// 5000 counts. The value stays in CorrezzioneLunghezza and is added to the axis
				// even when no new direction matches.
				if (this.AttivaG45)
				{
					double deltaG45 = Count.AxisCounter[this.VarCpu[this.ActualCpu].ParG45.QualeAsse] - this.VarCpu[this.ActualCpu].LastCounter.AxisCounter[this.VarCpu[this.ActualCpu].ParG45.QualeAsse];
					double parTab = this.GetParTab(1) * (double)this.ResQuote;
					if (deltaG45 > 0.0)
					{
						if (this.VarCpu[this.ActualCpu].ParG45.Senso)
						{
							this.CorrezzioneLunghezza = -parTab;
						}
					}
					if (deltaG45 < 0.0)
					{
						if (!this.VarCpu[this.ActualCpu].ParG45.Senso)
						{
							this.CorrezzioneLunghezza = parTab;
						}
					}
					this.AxisReal[this.VarCpu[this.ActualCpu].ParG45.QualeAsse] += Convert.ToInt32(this.CorrezzioneLunghezza);
				}
			}
			if (this.VarCpu[this.ActualCpu].AttivaRotPlane && !this.VarCpu[this.ActualCpu].SospRotPlane)
			{
				this.RuotaPunti(this.AxisReal[this.VarCpu[this.ActualCpu].PianoLav[0]], this.AxisReal[this.VarCpu[this.ActualCpu].PianoLav[1]], out this.AxisReal[this.VarCpu[this.ActualCpu].PianoLav[0]], out this.AxisReal[this.VarCpu[this.ActualCpu].PianoLav[1]]);
			}
			// Length correction is applied after rotation and records the signed correction in
			// counts so it can be folded back later through DeleteLung.
			if (this.AttivaCorrL && !this.SospendiCorrL)
			{
				double deltaCorrL = Count.AxisCounter[this.VarCpu[this.ActualCpu].CorrettoreLungh.QualeAsse] - this.VarCpu[this.ActualCpu].LastCounter.AxisCounter[this.VarCpu[this.ActualCpu].CorrettoreLungh.QualeAsse];
				if (deltaCorrL > 0.0 && this.VarCpu[this.ActualCpu].CorrettoreLungh.Senso)
				{
					this.AxisReal[this.VarCpu[this.ActualCpu].CorrettoreLungh.QualeAsse] -= Convert.ToInt32(this.VarCpu[this.ActualCpu].CorrettoreLungh.Lunghezza * (double)this.ResQuote);
					this.CorrezzioneLunghezza = -(this.VarCpu[this.ActualCpu].CorrettoreLungh.Lunghezza * (double)this.ResQuote);
				}
				if (deltaCorrL < 0.0 && !this.VarCpu[this.ActualCpu].CorrettoreLungh.Senso)
				{
					this.AxisReal[this.VarCpu[this.ActualCpu].CorrettoreLungh.QualeAsse] += Convert.ToInt32(this.VarCpu[this.ActualCpu].CorrettoreLungh.Lunghezza * (double)this.ResQuote);
					this.CorrezzioneLunghezza = this.VarCpu[this.ActualCpu].CorrettoreLungh.Lunghezza * (double)this.ResQuote;
				}
			}
		}

		/// <summary>
		/// Rotates a point in counts about the plane rotation centre, shifted by the plane zeros,
		/// and rounds back to counts. A 90 degree rotation about the origin takes (10, 0) to (0,
		/// 10).
		/// </summary>
		public void RuotaPunti(int Xi, int Yi, out int Xp, out int Yp)
		{
			double x = Xi;
			x /= (double)this.ResQuote;
			double y = Yi;
			y /= (double)this.ResQuote;
			double angolo = this.VarCpu[this.ActualCpu].RotPlane.Gradi * Math.PI / 180.0;
			double centroX = this.VarCpu[this.ActualCpu].RotPlane.CentroX;
			double centroY = this.VarCpu[this.ActualCpu].RotPlane.CentroY;
			double zeroX;
			double zeroY;
			this.TotalZeri(out zeroX, out zeroY);
			centroX += zeroX;
			centroY += zeroY;
			double ruotatoX = centroX + (x - centroX) * Math.Cos(angolo) - (y - centroY) * Math.Sin(angolo);
			double ruotatoY = centroY + (y - centroY) * Math.Cos(angolo) + (x - centroX) * Math.Sin(angolo);
			ruotatoX *= (double)this.ResQuote;
			ruotatoY *= (double)this.ResQuote;
			Xp = Convert.ToInt32(ruotatoX);
			Yp = Convert.ToInt32(ruotatoY);
		}

		/// <summary>
		/// Same rotation in user units without scaling or rounding.
		/// </summary>
		public void RuotaPunti(double Xi, double Yi, out double Xp, out double Yp)
		{
			double angolo = this.VarCpu[this.ActualCpu].RotPlane.Gradi * Math.PI / 180.0;
			double centroX = this.VarCpu[this.ActualCpu].RotPlane.CentroX;
			double centroY = this.VarCpu[this.ActualCpu].RotPlane.CentroY;
			double zeroX;
			double zeroY;
			this.TotalZeri(out zeroX, out zeroY);
			centroX += zeroX;
			centroY += zeroY;
			Xp = centroX + (Xi - centroX) * Math.Cos(angolo) - (Yi - centroY) * Math.Sin(angolo);
			Yp = centroY + (Yi - centroY) * Math.Cos(angolo) + (Xi - centroX) * Math.Sin(angolo);
		}

		public bool ConvCentro(Axisc Count, out int Centrox, out int Centroy, int CodeG)
		{
			Centrox = 0;
			Centroy = 0;
			double fineX = Count.AxisCounter[this.VarCpu[this.ActualCpu].PianoLav[0]];
			double fineY = Count.AxisCounter[this.VarCpu[this.ActualCpu].PianoLav[1]];
			double zeroX;
			double zeroY;
			this.TotalZeri(out zeroX, out zeroY);
			fineX += zeroX;
			fineY += zeroY;
			// With ForceArcRel and an I/J arc the zeros are not added here, because the Count_I
			// and Count_J setters have already added a reference position.
			if (!this.ForceArcRel || (Count.m_Count_R != NULL_INS && Count.m_Count_I != NULL_INS))
			{
				Centrox += Convert.ToInt32(zeroX * (double)this.ResQuote);
				Centroy += Convert.ToInt32(zeroY * (double)this.ResQuote);
			}
			this.ConvAssi(Count);
			if (Count.m_Count_R == NULL_INS)
			{
				try
				{
					Centrox += Convert.ToInt32(Count.m_Count_I * (double)this.ResQuote);
					Centroy += Convert.ToInt32(Count.m_Count_J * (double)this.ResQuote);
				}
				catch
				{
					return false;
				}
				// In fast Ethernet mode the start and end radii are checked against each other
				// before the arc is sent.
				if (this.MyMaster.EthFastMode)
				{
					double realeX = this.AxisReal[this.VarCpu[this.ActualCpu].PianoLav[0]];
					double realeY = this.AxisReal[this.VarCpu[this.ActualCpu].PianoLav[1]];
					realeX /= (double)this.ResQuote;
					realeY /= (double)this.ResQuote;
					double centroMmX = Centrox;
					centroMmX /= (double)this.ResQuote;
					double centroMmY = Centroy;
					centroMmY /= (double)this.ResQuote;
					double raggio;
					if (!this.GetRadius(centroMmX, centroMmY, this.VarCpu[this.ActualCpu].LastCounter.AxisCounter[this.VarCpu[this.ActualCpu].PianoLav[0]], this.VarCpu[this.ActualCpu].LastCounter.AxisCounter[this.VarCpu[this.ActualCpu].PianoLav[1]], fineX, fineY, out raggio))
					{
						this.RunTimeError = ERROR_ARCO;
						return false;
					}
				}
			}
			else
			{
				if (Count.m_Count_I == NULL_INS)
				{
					double ax = this.VarCpu[this.ActualCpu].LastCounter.AxisCounter[this.VarCpu[this.ActualCpu].PianoLav[0]];
					double ay = this.VarCpu[this.ActualCpu].LastCounter.AxisCounter[this.VarCpu[this.ActualCpu].PianoLav[1]];
					if (this.VarCpu[this.ActualCpu].AttivaRotPlane && !this.VarCpu[this.ActualCpu].SospRotPlane)
					{
						this.RuotaPunti(fineX, fineY, out fineX, out fineY);
					}
					double centroMmX;
					double centroMmY;
					if (!this.GetCenter(ax, ay, fineX, fineY, Count.m_Count_R, CodeG, Count.LongWay, out centroMmX, out centroMmY))
					{
						this.RunTimeError = ERROR_ARCO;
						return false;
					}
					Centrox = Convert.ToInt32(centroMmX * (double)this.ResQuote);
					Centroy = Convert.ToInt32(centroMmY * (double)this.ResQuote);
					return true;
				}
				else
				{
					Centrox += Convert.ToInt32(Count.m_Count_I * (double)this.ResQuote);
					Centroy += Convert.ToInt32(Count.m_Count_J * (double)this.ResQuote);
				}
			}
			if (this.VarCpu[this.ActualCpu].AttivaRotPlane && !this.VarCpu[this.ActualCpu].SospRotPlane)
			{
				this.RuotaPunti(Centrox, Centroy, out Centrox, out Centroy);
			}
			return true;
		}

		/// <summary>
		/// Sends one arc; the interpolator returns 0 for busy (retry later), 1 for accepted and any
		/// other value for failure. An accepted arc sets AttMov unless fast interpolation is on.
		/// </summary>
		private bool EseguiG2G3(Axisc Count, int CodeG)
		{
			this.ResumeG49();
			int centrox;
			int centroy;
			if (!this.ConvCentro(Count, out centrox, out centroy, CodeG))
			{
				this.RunTimeError = ERROR_ARCO;
				return false;
			}
			int velRadius = this.GetVelRadius(Count);
			byte esito = this.MyInterpola.GetFunc.Px_ArcTo(velRadius, (byte)CodeG, this.AxisReal, centrox, centroy, Count.Nlinea);
			bool result;
			if (esito == 0)
			{
				result = false;
			}
			else if (esito == 1)
			{
				if (!this.VarCpu[this.ActualCpu].InterpolaVeloce)
				{
					this.VarCpu[this.ActualCpu].AttMov = true;
				}
				else
				{
					this.VarCpu[this.ActualCpu].AttMov = false;
				}
				result = true;
			}
			else
			{
				this.RunTimeError = ERROR_ARCO;
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Limits arc feed so centripetal acceleration v*v/r stays within AccRadiusMax. Values up
		/// to 100 are used directly in integer arithmetic: Vel 100 on radius 100 counts gives 100,
		/// above 50, so speed becomes sqrt(50*100) = 71. Values above 100 give a fractional limit
		/// (AccRadiusMax - 100) / 10, so 125 means 2.5. The result is never below 1.
		/// </summary>
		public int GetVelRadius(Axisc Count)
		{
			int result;
			if (this.AccRadiusMax <= 0)
			{
				result = Count.Vel;
			}
			else
			{
				int vel = Count.Vel;
				int raggio;
				if (Count.m_Count_R == NULL_INS)
				{
					double ax = this.VarCpu[0].LastCounter.AxisCounter[this.VarCpu[0].PianoLav[0]];
					double ay = this.VarCpu[0].LastCounter.AxisCounter[this.VarCpu[0].PianoLav[1]];
					double fineX = Count.AxisCounter[this.VarCpu[0].PianoLav[0]];
					double fineY = Count.AxisCounter[this.VarCpu[0].PianoLav[1]];
					double zeroX;
					double zeroY;
					this.TotalZeri(out zeroX, out zeroY);
					fineX += zeroX;
					fineY += zeroY;
					int centrox;
					int centroy;
					// ConvCentro also rewrites AxisReal from this block as a side effect.
					if (!this.ConvCentro(Count, out centrox, out centroy, this.CodeG))
					{
						result = Count.Vel;
						return result;
					}
					double x = centrox;
					x /= (double)this.ResQuote;
					double y = centroy;
					y /= (double)this.ResQuote;
					if (this.VarCpu[0].AttivaRotPlane && !this.VarCpu[0].SospRotPlane)
					{
						this.RuotaPunti(fineX, fineY, out fineX, out fineY);
					}
					double raggioMm;
					this.GetRadius(x, y, ax, ay, fineX, fineY, out raggioMm);
					// A NaN radius comes from cl_lenv when the centre coincides with the end
					// point; the feed is then left unchanged.
					if (double.IsNaN(raggioMm))
					{
						result = Count.Vel;
						return result;
					}
					raggio = Convert.ToInt32(raggioMm * (double)this.ResQuote);
				}
				else
				{
					raggio = Convert.ToInt32(Count.m_Count_R * (double)this.ResQuote);
				}
				if (raggio == 0)
				{
					result = Count.Vel;
				}
				else
				{
					if (this.AccRadiusMax > 100)
					{
						double accMax = this.AccRadiusMax - 100;
						accMax /= 10.0;
						double velD = Count.Vel;
						double raggioD = raggio;
						double accCentr = velD * velD / raggioD;
						if (accCentr > accMax)
						{
							velD = Math.Sqrt(accMax * raggioD);
							vel = Convert.ToInt32(velD);
						}
					}
					else
					{
						int accCentr = Count.Vel * Count.Vel / raggio;
						if (accCentr > this.AccRadiusMax)
						{
							vel = Convert.ToInt32(Math.Sqrt((double)this.AccRadiusMax * (double)raggio));
						}
					}
					if (vel < 1)
					{
						vel = 1;
					}
					result = vel;
				}
			}
			return result;
		}

		/// <summary>
		/// Each SetMoveTo method swaps the three motion delegates to one backend: the real
		/// interpolator here, and elsewhere time calculation, new compensation, simulation, limit
		/// pre-check simulation, retrace, go-block or go-retrace. Only this method and
		/// SetMoveToTimeCalc also change MyPx_Move and CalcTime's true state.
		/// </summary>
		public void SetMoveToCpu()
		{
			this.InterpolaG0 = new Vcpu.DEsguiG0(this.EseguiG0);
			this.InterpolaG1 = new Vcpu.DEsguiG1(this.EseguiG1);
			this.InterpolaG2G3 = new Vcpu.DEsguiG2G3(this.EseguiG2G3);
			this.MyPx_Move = new Vcpu.DPx_Move(this.MyInterpola.Px_Move);
			this.CalcTime = false;
		}

		internal void SetMoveToTimeCalc()
		{
			this.InterpolaG0 = new Vcpu.DEsguiG0(this.MyUsTimeCalc.EseguiG0);
			this.InterpolaG1 = new Vcpu.DEsguiG1(this.MyUsTimeCalc.EseguiG1);
			this.InterpolaG2G3 = new Vcpu.DEsguiG2G3(this.MyUsTimeCalc.EseguiG2G3);
			this.MyPx_Move = new Vcpu.DPx_Move(this.MyUsTimeCalc.Px_Move);
			this.MyUsTimeCalc.Init();
			this.CalcTime = true;
		}

		public void SetMoveToNewComp()
		{
			this.InterpolaG0 = new Vcpu.DEsguiG0(this.MyNewComp.EseguiG0);
			this.InterpolaG1 = new Vcpu.DEsguiG1(this.MyNewComp.EseguiG1);
			this.InterpolaG2G3 = new Vcpu.DEsguiG2G3(this.MyNewComp.EseguiG2G3);
			this.CalcTime = false;
		}

		public void SetMoveToSimula()
		{
			this.InterpolaG0 = new Vcpu.DEsguiG0(this.Gsimula.EseguiG0);
			if (this.Gsimula.UseOldG1)
			{
				this.InterpolaG1 = new Vcpu.DEsguiG1(this.Gsimula.EseguiG1);
			}
			else
			{
				this.InterpolaG1 = new Vcpu.DEsguiG1(this.Gsimula.EseguiG1New);
			}
			this.InterpolaG2G3 = new Vcpu.DEsguiG2G3(this.Gsimula.EseguiG2G3);
			this.CalcTime = false;
		}

		internal void SetMoveToPreviusSimula()
		{
			this.InterpolaG0 = new Vcpu.DEsguiG0(this.Gsimula.EseguiG1G0CrLimit);
			this.InterpolaG1 = new Vcpu.DEsguiG1(this.Gsimula.EseguiG1G0CrLimit);
			this.InterpolaG2G3 = new Vcpu.DEsguiG2G3(this.Gsimula.EseguiG2G3CrLimit);
			this.CalcTime = false;
		}

		public void SetMoveToRetrace()
		{
			this.InterpolaG0 = new Vcpu.DEsguiG0(this.MyRetrace.EseguiG0);
			this.InterpolaG1 = new Vcpu.DEsguiG1(this.MyRetrace.EseguiG1);
			this.InterpolaG2G3 = new Vcpu.DEsguiG2G3(this.MyRetrace.EseguiG2G3);
			this.CalcTime = false;
		}

		public void SetMoveToGoBlock()
		{
			this.InterpolaG0 = new Vcpu.DEsguiG0(this.GgoBlock.EseguiG0);
			this.InterpolaG1 = new Vcpu.DEsguiG1(this.GgoBlock.EseguiG1);
			this.InterpolaG2G3 = new Vcpu.DEsguiG2G3(this.GgoBlock.EseguiG2G3);
			this.CalcTime = false;
		}

		public void SetMoveToGoRetrace()
		{
			this.InterpolaG0 = new Vcpu.DEsguiG0(this.GgoRetrace.EseguiG0);
			this.InterpolaG1 = new Vcpu.DEsguiG1(this.GgoRetrace.EseguiG1);
			this.InterpolaG2G3 = new Vcpu.DEsguiG2G3(this.GgoRetrace.EseguiG2G3);
			this.CalcTime = false;
		}

		/// <summary>
		/// The controller receives the acceleration truncated to an integer.
		/// </summary>
		private void SetAcc(double Val)
		{
			this.MyMaster.GetLink.GetVeryLink.WriteInt32(this.MyFixed.SystemAcc, (int)Val);
		}

		/// <summary>
		/// Restores the override state saved at the start of the last G0: 1 if it was active, 0 if
		/// not.
		/// </summary>
		private void ResumeOverride()
		{
			if (!this.SaveStatoVper)
			{
				this.MyCommand.PotVper = 0;
				return;
			}
			this.MyCommand.PotVper = 1;
		}

		/// <summary>
		/// ResumeG49 restores the axes saved by TestG49 and clears the saved value; TestG49 saves
		/// them once per rapid sequence and switches the mode off while G0 moves run.
		/// </summary>
		private void ResumeG49()
		{
			if (this.SaveG49 != 0)
			{
				this.MyCommand.SetMildMode(this.SaveG49);
			}
			this.SaveG49 = 0;
		}

		private void TestG49()
		{
			if (this.SaveG49 == 0)
			{
				this.SaveG49 = this.MyGestGcode.G49Axes;
				if (this.SaveG49 != 0)
				{
					this.MyCommand.SetMildMode(0);
				}
			}
		}

		/// <summary>
		/// Chooses the rapid acceleration from the first axis whose target differs from the last
		/// position; a block that moves nothing uses the global AccG0.
		/// </summary>
		private void _GetSingleAcc(Axisc Count)
		{
			int asse = -1;
			for (int i = 0; i < Count.AxisCounter.Length; i++)
			{
				if (Count.AxisCounter[i] != this.VarCpu[this.ActualCpu].LastCounter.AxisCounter[i])
				{
					asse = i;
					break;
				}
			}
			if (asse == -1)
			{
				this.SetAcc(this.AccG0);
			}
			else
			{
				this.SetAcc(this.MyMaster.GetLoadConfig.AccG0_1[asse]);
			}
		}

		/// <summary>
		/// Waits until the interpolator is idle, then sets rapid feed, override, G49 and
		/// acceleration state before sending the move. A busy reply (0) undoes that state so the
		/// retry starts clean; acceptance sets AttMov so the next block waits for the rapid to
		/// finish.
		/// </summary>
		private bool EseguiG0(Axisc Count)
		{
			bool result;
			if (this.MyPx_Move() == 1)
			{
				Thread.Sleep(5);
				result = false;
			}
			else
			{
				int vel = this.CalcolaVelG0(Count);
				this.ConvAssi(Count);
				this.SaveStatoVper = this.MyMaster.MyInterface.StatusCn.IsStatusPotVper;
				if (this.G0SetInCnc)
				{
					this.MyCommand.SetG0ModeInCnc(1);
				}
				if (this.DisableOwG0 == 0)
				{
					this.MyCommand.PotVper = 2;
				}
				if (this.DisableOwG0 == 2)
				{
					this.MyCommand.PotVper = 3;
				}
				this.TestG49();
				this.G0inUse = true;
				int codeGExt = this.MyGestGcode.GetCodeGExt();
				if (codeGExt == 1)
				{
					codeGExt = -1;
					this._GetSingleAcc(Count);
				}
				else
				{
					this.SetAcc(this.AccG0);
				}
				byte esito = this.MyInterpola.GetFunc.Px_MoveTo(vel, 1, this.AxisReal, Count.Nlinea);
				if (esito == 0)
				{
					this.SetAcc(this.AccLav);
					if (this.G0SetInCnc)
					{
						this.MyCommand.SetG0ModeInCnc(0);
					}
					this.ResumeOverride();
					this.ResumeG49();
					this.G0inUse = false;
					result = false;
				}
				else if (esito == 1)
				{
					this.VarCpu[this.ActualCpu].AttMov = true;
					result = true;
				}
				else
				{
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// Computes the end point through ConvAssi and then restores AxisReal. Path speed is the
		/// smallest of length / |delta| * axis max: deltas (3, 4), length 5 and both maxima 100
		/// give 166.7 and 125, so 125. An axis that does not move divides by zero, giving infinity,
		/// so it never limits. The result is scaled to the controller, by VmaxG0 percent, and falls
		/// back to _VelMin when zero or negative.
		/// </summary>
		internal int CalcolaVelG0(Axisc ActualPos)
		{
			double[] array = new double[this.MyMaster.GetLoadConfig.Nassi];
			double[] delta = new double[this.MyMaster.GetLoadConfig.Nassi];
			double[] velAsse = new double[this.MyMaster.GetLoadConfig.Nassi];
			double lunghezza = 0.0;
			double velMin = double.MaxValue;
			int[] saveAxisReal = new int[this.AxisReal.Length];
			double[] quoteFine = new double[this.AxisReal.Length];
			this.AxisReal.CopyTo(saveAxisReal, 0);
			this.ConvAssi(ActualPos);
			for (int i = 0; i < this.AxisReal.Length; i++)
			{
				quoteFine[i] = this.AxisReal[i];
				quoteFine[i] /= (double)this.ResQuote;
			}
			saveAxisReal.CopyTo(this.AxisReal, 0);
			for (int i = 0; i < this.MyMaster.GetLoadConfig.Nassi; i++)
			{
				delta[i] = quoteFine[i] - this.VarCpu[this.ActualCpu].LastCounter.AxisCounter[i];
				lunghezza += delta[i] * delta[i];
			}
			if (lunghezza == 0.0)
			{
				return (int)this._VelMin();
			}
			lunghezza = Math.Sqrt(lunghezza);
			for (int i = 0; i < this.MyMaster.GetLoadConfig.Nassi; i++)
			{
				velAsse[i] = Math.Abs(lunghezza / delta[i] * this.VelMaxAxis[i]);
				if (velAsse[i] < velMin)
				{
					velMin = velAsse[i];
				}
			}
			double val = velMin;
			val *= this.TauMicro / 60.0;
			val *= (double)this.ResFeed;
			val = val * this.VmaxG0 / 100.0;
			if (val <= 0.0)
			{
				val = this._VelMin();
			}
			return (int)val;
		}

		/// <summary>
		/// Slowest single-axis maximum, scaled like CalcolaVelG0's result; used when the block has
		/// no length.
		/// </summary>
		private double _VelMin()
		{
			double velMin = double.MaxValue;
			for (int i = 0; i < this.MyMaster.GetLoadConfig.Nassi; i++)
			{
				if (velMin > this.VelMaxAxis[i])
				{
					velMin = this.VelMaxAxis[i];
				}
			}
			velMin *= this.TauMicro / 60.0;
			velMin *= (double)this.ResFeed;
			return velMin * this.VmaxG0 / 100.0;
		}

		/// <summary>
		/// True when any axis outside the working plane changes from the last position;
		/// UsaPxLinetoOnly forces false so every line stays a plane move.
		/// </summary>
		internal bool CrFuoriPiano(Axisc Count)
		{
			bool result;
			if (this.UsaPxLinetoOnly)
			{
				result = false;
			}
			else
			{
				double[] quote = new double[Count.AxisCounter.Length];
				this.ConvAssi(Count);
				int asse1 = this.VarCpu[0].PianoLav[0];
				int asse2 = this.VarCpu[0].PianoLav[1];
				for (int i = 0; i < Count.AxisCounter.Length; i++)
				{
					quote[i] = this.AxisReal[i];
					quote[i] /= (double)this.ResQuote;
					if (i != asse1 && i != asse2 && quote[i] != this.VarCpu[0].LastCounter.AxisCounter[i])
					{
						return true;
					}
				}
				result = false;
			}
			return result;
		}

		/// <summary>
		/// True when either plane axis changes; only the first plane axis is checked when it
		/// already differs.
		/// </summary>
		internal bool CrInPiano(Axisc Count)
		{
			double[] quote = new double[Count.AxisCounter.Length];
			this.ConvAssi(Count);
			int asse1 = this.VarCpu[0].PianoLav[0];
			int asse2 = this.VarCpu[0].PianoLav[1];
			quote[asse1] = this.AxisReal[asse1];
			quote[asse1] /= (double)this.ResQuote;
			bool result;
			if (quote[asse1] != this.VarCpu[0].LastCounter.AxisCounter[asse1])
			{
				result = true;
			}
			else
			{
				quote[asse2] = this.AxisReal[asse2];
				quote[asse2] /= (double)this.ResQuote;
				if (quote[asse2] != this.VarCpu[0].LastCounter.AxisCounter[asse2])
				{
					result = true;
				}
				else
				{
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// Only master axes (AxisGantry[i] == i) count, and the tangential axis is skipped in the
		/// limit check. Each axis speed at the current override is compared with its maximum times
		/// VmaxG0 percent; if the worst axis runs at 150 percent, feed is scaled by 100 / 150. Rfg
		/// 0, a zero-length block or an override of 0 leave the feed unchanged.
		/// </summary>
		internal int CalcolaVelG1(Axisc ActualPos)
		{
			int result;
			if (this.Rfg == 0)
			{
				result = ActualPos.Vel;
			}
			else
			{
				double[] array = new double[this.MyMaster.GetLoadConfig.Nassi];
				double[] delta = new double[this.MyMaster.GetLoadConfig.Nassi];
				double[] array3 = new double[this.MyMaster.GetLoadConfig.Nassi];
				double lunghezza = 0.0;
				int[] saveAxisReal = new int[this.AxisReal.Length];
				double[] quoteFine = new double[this.AxisReal.Length];
				double[] velAsse = new double[this.AxisReal.Length];
				this.AxisReal.CopyTo(saveAxisReal, 0);
				this.ConvAssi(ActualPos);
				for (int i = 0; i < this.AxisReal.Length; i++)
				{
					quoteFine[i] = this.AxisReal[i];
					quoteFine[i] /= (double)this.ResQuote;
				}
				saveAxisReal.CopyTo(this.AxisReal, 0);
				int[] axisGantry = this.MyMaster.GetLoadConfig.AxisGantry;
				for (int i = 0; i < this.MyMaster.GetLoadConfig.Nassi; i++)
				{
					if (axisGantry[i] == i)
					{
						delta[i] = quoteFine[i] - this.VarCpu[this.ActualCpu].LastCounter.AxisCounter[i];
						lunghezza += delta[i] * delta[i];
					}
				}
				if (lunghezza == 0.0)
				{
					result = ActualPos.Vel;
				}
				else
				{
					lunghezza = Math.Sqrt(lunghezza);
					double velTratto = ActualPos.Vel;
					velTratto /= (double)this.ResFeed;
					int vper = this.MyMaster.GetLink.ReadInt32(this.MyMaster.GetFixedVar.AddrVper);
					if (vper <= 0)
					{
						result = ActualPos.Vel;
					}
					else
					{
						double fattoreVper = vper;
						fattoreVper /= (double)this.MyMaster.GetLoadConfig.MaxVper;
						double percMax = 0.0;
						for (int i = 0; i < this.MyMaster.GetLoadConfig.Nassi; i++)
						{
							if (i != this.AxisTang && axisGantry[i] == i)
							{
								velAsse[i] = Math.Abs(delta[i] / lunghezza * velTratto);
								velAsse[i] *= 60.0 / this.TauMicro;
								velAsse[i] *= fattoreVper;
								double velMaxAsse = this.VelMaxAxis[i] * this.VmaxG0 / 100.0;
								if (velAsse[i] > velMaxAsse)
								{
									double perc = velAsse[i] / velMaxAsse;
									perc *= 100.0;
									if (perc > percMax)
									{
										percMax = perc;
									}
								}
							}
						}
						if (percMax > 0.0)
						{
							double vel = ActualPos.Vel;
							vel = vel * 100.0 / percMax;
							result = (int)vel;
						}
						else
						{
							result = ActualPos.Vel;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Chooses the interpolator call by process and line mode. Process 1 and mode 1 use fixed
		/// move types; the two ParamRoSpi modes separate plane from out-of-plane moves. The default
		/// mode uses a plain move for out-of-plane or stationary blocks, move type 3 for G65 or
		/// disabled tangential speed, and a line otherwise. A 255 reply retries as move type 1.
		/// </summary>
		private bool EseguiG1(Axisc Count)
		{
			this.ResumeG49();
			Count.Vel = this.CalcolaVelG1(Count);
			this.ConvAssi(Count);
			int vel = Count.Vel;
			bool result;
			if (this.ActualCpu == 1)
			{
				this.VarCpu[this.ActualCpu].AttMov = true;
				byte esito = this.MyInterpola.GetFunc.Px_MoveTo(vel, 1, this.AxisReal, Count.Nlinea);
				if (esito == 0)
				{
					result = false;
				}
				else if (esito == 1)
				{
					result = true;
				}
				else
				{
					result = false;
				}
			}
			else if (this.TipoInterpLine == 1)
			{
				this.VarCpu[0].AttMov = false;
				byte esito = this.MyInterpola.GetFunc.Px_MoveTo(vel, 0, this.AxisReal, Count.Nlinea);
				if (esito == 0)
				{
					result = false;
				}
				else if (esito == 1)
				{
					result = true;
				}
				else
				{
					result = false;
				}
			}
			else if (this.TipoInterpLine == ParamRoSpi.Up_Only_Xy)
			{
				this.VarCpu[0].AttMov = false;
				byte esito = this.MyInterpola.GetFunc.Px_MoveTo(vel, 2, this.AxisReal, Count.Nlinea);
				if (esito == 0)
				{
					result = false;
				}
				else if (esito == 1)
				{
					result = true;
				}
				else
				{
					result = false;
				}
			}
			else if (this.TipoInterpLine == ParamRoSpi.Up_Down_Xy)
			{
				byte esito;
				if (!this.CrFuoriPiano(Count))
				{
					esito = this.MyInterpola.GetFunc.Px_LineTo(vel, this.AxisReal, Count.Nlinea);
				}
				else
				{
					esito = this.MyInterpola.GetFunc.Px_MoveTo(vel, 2, this.AxisReal, Count.Nlinea);
				}
				if (esito == 255)
				{
					esito = this.MyInterpola.GetFunc.Px_MoveTo(vel, 1, this.AxisReal, Count.Nlinea);
				}
				if (esito == 1)
				{
					result = true;
				}
				else
				{
					result = false;
				}
			}
			else
			{
				byte esito;
				if (this.CrFuoriPiano(Count))
				{
					esito = this.MyInterpola.GetFunc.Px_MoveTo(vel, 1, this.AxisReal, Count.Nlinea);
				}
				else if (!this.CrInPiano(Count))
				{
					esito = this.MyInterpola.GetFunc.Px_MoveTo(vel, 1, this.AxisReal, Count.Nlinea);
				}
				else if (Count.ForceG65)
				{
					esito = this.MyInterpola.GetFunc.Px_MoveTo(vel, 3, this.AxisReal, Count.Nlinea);
				}
				else if (this.MyVarTang.Fvartang.VelTang == -1.0)
				{
					esito = this.MyInterpola.GetFunc.Px_MoveTo(vel, 3, this.AxisReal, Count.Nlinea);
				}
				else
				{
					esito = this.MyInterpola.GetFunc.Px_LineTo(vel, this.AxisReal, Count.Nlinea);
				}
				if (esito == 255)
				{
					esito = this.MyInterpola.GetFunc.Px_MoveTo(vel, 1, this.AxisReal, Count.Nlinea);
				}
				if (esito == 0)
				{
					result = false;
				}
				else if (esito == 1)
				{
					if (!this.VarCpu[this.ActualCpu].InterpolaVeloce)
					{
						this.VarCpu[this.ActualCpu].AttMov = true;
					}
					else
					{
						this.VarCpu[this.ActualCpu].AttMov = false;
					}
					result = true;
				}
				else
				{
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// Sends an acquisition move and sets AttesaAcq so MainRun waits in GestAcqSens until the
		/// controller reports completion.
		/// </summary>
		internal bool InterpolaAcq(Axisc Count)
		{
			this.MyCommand.ResetAcqI();
			this.ConvAssi(Count);
			this.AttesaAcq = true;
			this.MyInterpola.GetFunc.Px_Acq(this.AxisReal);
			return true;
		}

		/// <summary>
		/// Accepts the arc when start and end radii differ by no more than SglR and returns the end
		/// radius; otherwise Radius stays 0.
		/// </summary>
		public bool GetRadius(double Ci, double Cj, double StartX, double StartY, double EndX, double EndY, out double Radius)
		{
			Radius = 0.0;
			double raggioFine = this.cl_lenv(Ci - EndX, Cj - EndY);
			double raggioInizio = this.cl_lenv(Ci - StartX, Cj - StartY);
			bool result;
			if (Math.Abs(raggioInizio - raggioFine) > this.SglR)
			{
				result = false;
			}
			else
			{
				Radius = raggioFine;
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Finds the centre of an arc of given radius from start and end points. Identical points,
		/// or a half chord longer than the radius by more than SglR, fail. LongWay negates the
		/// radius, putting the centre on the other side of the chord. The sine is clamped to [-1,
		/// 1] so a chord slightly longer than the diameter still gives a centre.
		/// </summary>
		public bool GetCenter(double StartX, double StartY, double EndX, double EndY, double Radius, int TypeG, bool LongWay, out double CentroX, out double CentroY)
		{
			CentroX = 0.0;
			CentroY = 0.0;
			double dx = StartX - EndX;
			double dy = StartY - EndY;
			if (dx == 0.0 && dy == 0.0)
			{
				return false;
			}
			if (LongWay)
			{
				Radius = -Radius;
			}
			double semiCorda = Math.Sqrt(dx * dx + dy * dy);
			semiCorda /= 2.0;
			double alfa;
			double ang;
			double angCorda;
			double yCentro;
			double xCentro;
			double scarto = semiCorda - Math.Abs(Radius);
			if (scarto > this.SglR)
			{
				return false;
			}
			double sinAlfa = semiCorda / Radius;
			if (sinAlfa > 1.0)
			{
				sinAlfa = 1.0;
			}
			if (sinAlfa < -1.0)
			{
				sinAlfa = -1.0;
			}
			alfa = Math.Asin(sinAlfa);
			angCorda = Math.Atan2(dx, dy);
			if (TypeG == 2)
			{
				ang = alfa - angCorda;
				xCentro = StartX - Radius * Math.Cos(ang);
				yCentro = StartY - Radius * Math.Sin(ang);
			}
			else
			{
				ang = alfa + angCorda;
				xCentro = StartX + Radius * Math.Cos(ang);
				yCentro = StartY - Radius * Math.Sin(ang);
			}
			// With the axes exchanged the computed centre is swapped to match.
			if (this.VarCpu[this.ActualCpu].ScambioXY)
			{
				dx = xCentro;
				xCentro = yCentro;
				yCentro = dx;
			}
			CentroX = xCentro;
			CentroY = yCentro;
			return true;
		}

		/// <summary>
		/// Vector length through the angle: dividing by the sine or cosine, whichever is larger,
		/// keeps precision. A zero vector gives 0 / 0, which is NaN.
		/// </summary>
		private double cl_lenv(double ddx, double ddy)
		{
			double ang = Math.Atan2(ddy, ddx);
			double result;
			if (Math.Abs(ddx) <= Math.Abs(ddy))
			{
				result = Math.Abs(ddy / Math.Sin(ang));
			}
			else
			{
				result = Math.Abs(ddx / Math.Cos(ang));
			}
			return result;
		}

		/// <summary>
		/// Remainder that is never negative: -90 with 360 gives 270.
		/// </summary>
		private double Modulo(double V, double M)
		{
			double resto = V % M;
			if (resto < 0.0)
			{
				resto += M;
			}
			return resto;
		}

		/// <summary>
		/// Returns the direction from start to end as an angle kept continuous with LastAng by
		/// taking the shortest turn: last 350 and new 10 gives a delta of -340, corrected to +20,
		/// so 370. LastAng is updated.
		/// </summary>
		internal double CalcAng(double StartX, double StartY, double EndX, double EndY)
		{
			double ang = Math.Atan2(EndY - StartY, EndX - StartX);
			ang = ang * 180.0 / Math.PI;
			ang = this.Modulo(ang, VAL_MODULO);
			double delta = ang - this.Modulo(this.LastAng, VAL_MODULO);
			double nuovoAng = ang;
			if (delta > 180.0)
			{
				delta -= 360.0;
			}
			if (delta < -180.0)
			{
				delta += 360.0;
			}
			nuovoAng = this.LastAng + delta;
			this.LastAng = nuovoAng;
			return nuovoAng;
		}

		/// <summary>
		/// Unwraps an angle according to ModuloAsse.Mode and updates LastAng: with last 350 and new
		/// 10, mode 2 gives 370 and mode 3 gives 10.
		/// </summary>
		internal double CalcModule(double Ang)
		{
			double result;
			if (this.CodeG > 1 && this.ModuloAsse.Mode == 4)
			{
				result = Ang;
			}
			else
			{
				Ang = this.Modulo(Ang, VAL_MODULO);
				double delta = Ang - this.Modulo(this.LastAng, VAL_MODULO);
				double lastAng = Ang;
				if (this.ModuloAsse.Mode == 1 || this.ModuloAsse.Mode == 4)
				{
					if (delta > 180.0)
					{
						delta -= 360.0;
					}
					if (delta < -180.0)
					{
						delta += 360.0;
					}
				}
				if (this.ModuloAsse.Mode == 2)
				{
					if (delta < 0.0)
					{
						delta += 360.0;
					}
				}
				if (this.ModuloAsse.Mode == 3)
				{
					if (delta > 0.0)
					{
						delta -= 360.0;
					}
				}
				lastAng = this.LastAng + delta;
				this.LastAng = lastAng;
				result = lastAng;
			}
			return result;
		}

		/// <summary>
		/// Seeds angle tracking from the tangential axis value of a block; does nothing without a
		/// tangential axis.
		/// </summary>
		internal void SetLastAng(Axisc Cnt)
		{
			if (this.AxisTang == -1)
			{
				return;
			}
			this.LastAng = Cnt.AxisCounter[this.AxisTang];
		}

		/// <summary>
		/// Sets the tangential axis of Tmp[Index] to the direction of travel into it, starting from
		/// the given old point for index 0 or from the previous element otherwise. An index past
		/// the end is moved to the last element after the start point has been taken.
		/// </summary>
		internal void NewAngTang(ref IList<Axisc> Tmp, int Index, double Oldx, double Oldy)
		{
			if (this.AxisTang == -1)
			{
				return;
			}
			int i = this.VarCpu[0].PianoLav[0];
			int j = this.VarCpu[0].PianoLav[1];
			double startX;
			double startY;
			if (Index == 0)
			{
				startX = Oldx;
				startY = Oldy;
			}
			else
			{
				startX = Tmp[Index - 1].AxisCounter[i];
				startY = Tmp[Index - 1].AxisCounter[j];
				this.LastAng = Tmp[Index - 1].AxisCounter[this.AxisTang];
			}
			if (Index >= Tmp.Count)
			{
				Index = Tmp.Count - 1;
			}
			double endX = Tmp[Index].AxisCounter[i];
			double endY = Tmp[Index].AxisCounter[j];
			double ang = this.CalcAng(startX, startY, endX, endY);
			Tmp[Index].AxisCounter[this.AxisTang] = ang;
		}

		/// <summary>
		/// Axis normal to the working plane: 2 for plane 0-1, 0 for 1-2, 1 for 0-2, overridden by
		/// DefAxisProf. -1 when fewer than three axes exist or when that axis is the tangential
		/// one.
		/// </summary>
		public int GetAsseZ
		{
			get
			{
				int result;
				if (this.MyMaster.GetLoadConfig.Nassi < 3)
				{
					result = -1;
				}
				else if (this.DefAxisProf != -1)
				{
					result = this.DefAxisProf;
				}
				else
				{
					int asseZ = 2;
					if (this.VarCpu[0].PianoLav[0] == 0 && this.VarCpu[0].PianoLav[1] == 1)
					{
						asseZ = 2;
					}
					if (this.VarCpu[0].PianoLav[0] == 1 && this.VarCpu[0].PianoLav[1] == 2)
					{
						asseZ = 0;
					}
					if (this.VarCpu[0].PianoLav[0] == 0 && this.VarCpu[0].PianoLav[1] == 2)
					{
						asseZ = 1;
					}
					if (this.AxisTang == asseZ)
					{
						result = -1;
					}
					else
					{
						result = asseZ;
					}
				}
				return result;
			}
		}

		/// <summary>
		/// Look-ahead pipeline for process 0 only: depth 1 does nothing and depth 2 applies speed
		/// reduction alone. Deeper lists go through noise filtering, reduction, smoothing, NURBS,
		/// an optional final noise pass, tangential speed and both feed-control analyses. LastAng
		/// is saved and restored because these steps move it.
		/// </summary>
		private void AnalizzaLhk(bool _FreePxInterp)
		{
			if (this.ActualCpu == 1 || this.VarCpu[0].ProfLhk == 1)
			{
				return;
			}
			if (this.VarCpu[0].ProfLhk == 2)
			{
				this.MySglpReduction.PerformSglpVel();
				return;
			}
			double lastAng = this.LastAng;
			this.MyNoise.Noise();
			this.VarCpu[0].LhK = this.MyRls.Rls();
			this.MyNsSmoothing.PerformingSmoothing();
			this.MyNurbs.Nurbs();
			if (this.MyNoise.Fnoise.FineNoise)
			{
				bool useNoise = this.MyNoise.Fnoise.UseNoise;
				this.MyNoise.Fnoise.UseNoise = true;
				this.MyNoise.Noise();
				this.MyNoise.Fnoise.UseNoise = useNoise;
			}
			this.MyVarTang.VarTang();
			this.MyAfc.AfcAnalize();
			this.MyUsAfc.AfcAnalize(_FreePxInterp);
			this.LastAng = lastAng;
		}

		/// <summary>
		/// Straight-line distance in three dimensions between two points.
		/// </summary>
		internal double GetLenTratto(double StartX, double StartY, double StartZ, double Oldx, double Oldy, double Oldz)
		{
			double dx = StartX - Oldx;
			double dy = StartY - Oldy;
			double dz = StartZ - Oldz;
			return Math.Sqrt(dx * dx + dy * dy + dz * dz);
		}

		/// <summary>
		/// Clears the queues and the per-run pause, step, stop, end and wait flags of the active
		/// process; breakpoint list and zero points are kept.
		/// </summary>
		public void ResetAllFlag()
		{
			this.VarCpu[this.ActualCpu].BufferMov.Clear();
			this.VarCpu[this.ActualCpu].LhK.Clear();
			this.BreakAt = -1;
			this.VarCpu[this.ActualCpu].PauseFromUser = 0;
			this.ModeStep = 0;
			this.PaueseG4.ActivePause = 0;
			this.VarCpu[this.ActualCpu].StopProg = 0;
			this.VarCpu[this.ActualCpu].EndProgram = 0;
			this.VarCpu[this.ActualCpu].AttMov = false;
			this.AttesaAcq = false;
			for (int i = 0; i < this.MyPosiz.Count; i++)
			{
				this.MyPosiz[i].FineMov = 0;
			}
		}

		/// <summary>
		/// Forces process 0 into the end-of-program flush (code 1) and clears run and pause bits so
		/// the controller is stopped.
		/// </summary>
		public void StopAllProcess()
		{
			this.ModeStep = 0;
			this.BreakAt = -1;
			this.VarCpu[0].EndProgram = 1;
			this.VarCpu[0].StopProg = 0;
			this.ActualCpu = 0;
			this.ActualProcess = 0;
			this.SetBitStatus(BIT_STATUS_RUN, false);
			this.SetBitStatus(BIT_STATUS_PAUSE, false);
			this.MyCommand.CnInStop(true);
			this.AttesaAcq = false;
		}

		/// <summary>
		/// Breaks off all interpolation and ends a running service process. If a stop macro exists
		/// and none is running, it switches to process 1 to run the macro; otherwise it stops the
		/// controller and ends the program.
		/// </summary>
		private void GestStop()
		{
			this.SimulaIso = false;
			this.ResetAllFlag();
			if (this.SaveLastLineReal == -1)
			{
				this.SaveLastLineReal = this.MyMaster.GetLink.GetVeryLink.ReadInt32(this.MyFixed.AddrNlineaReal);
			}
			this.MyPxInterp.BreakAll();
			this.MyUsTimeCalc.CalcPxInterp.BreakAll();
			this.CkProcessOne();
			this.TimerWait.PrimaVolta = false;
			if (this.VarCpu[0].AddrMStop != -1 && !this.MacroStopInUse && this.NewProcess == 0)
			{
				this.ActualCpu = 1;
				this.SetInitialCountCpu1();
				this.ResetAllFlag();
				this.SaveValProcess();
				this.MyGestIstr.IstrGosub(this.VarCpu[0].AddrMStop);
				this.VarCpu[0].PauseFromUser = 0;
				this.MyCommand.StopCnMacroI();
				this.MacroStopInUse = true;
				return;
			}
			this.NewProcess = 0;
			this.MyInterpola.Px_Stop1();
			this.MyCommand.StopCnMacroI();
			this.MyCpuCore.EndProgram(true);
		}

		/// <summary>
		/// Subtracts the time elapsed since the last call from every running timer, saturating at
		/// 0; the wait timer keeps its own reference time.
		/// </summary>
		private void GestTimer()
		{
			int trascorso = this.MyMaster.TotalMillisec - this.TempoOld;
			if (trascorso == 0)
			{
				return;
			}
			for (int i = 0; i < MAX_TIMER; i++)
			{
				if (this.TimerIsoNs[i] != 0)
				{
					this.TimerIsoNs[i] -= trascorso;
				}
				if (this.TimerIsoNs[i] < 0)
				{
					this.TimerIsoNs[i] = 0;
				}
			}
			if (this.TimerWait.Enable)
			{
				trascorso = this.MyMaster.TotalMillisec - this.TimerWait.TempoOld;
				if (this.TimerWait.Tempo > 0)
				{
					this.TimerWait.Tempo -= trascorso;
				}
				if (this.TimerWait.Tempo < 0)
				{
					this.TimerWait.Tempo = 0;
				}
				this.TimerWait.TempoOld = this.MyMaster.TotalMillisec;
			}
			this.TempoOld = this.MyMaster.TotalMillisec;
		}

		/// <summary>
		/// Reads controller data once per TimerScanner milliseconds, and on every pass while an M
		/// macro runs.
		/// </summary>
		private void GestTimerData()
		{
			int trascorso = this.MyMaster.TotalMillisec - this.TempoOldData;
			if (this.MacroInRun)
			{
				trascorso = this.MyMaster.GetLoadConfig.TimerScanner;
			}
			if (trascorso < this.MyMaster.GetLoadConfig.TimerScanner)
			{
				return;
			}
			this.ReadData();
			this.TempoOldData = this.MyMaster.TotalMillisec;
		}

		/// <summary>
		/// Holds execution at a breakpoint line: the pause code and bit are written once, and
		/// BreakAt then keeps returning true until it is cleared. No check is made after end of
		/// program.
		/// </summary>
		private bool TestBreakPoint()
		{
			bool result;
			if (this.BreakAt == -2)
			{
				result = false;
			}
			else if (this.BreakAt != -1)
			{
				result = true;
			}
			else if (this.ListBreakPoint.Count == 0)
			{
				result = false;
			}
			else if (this.VarCpu[this.ActualCpu].EndProgram != 0)
			{
				result = false;
			}
			else
			{
				for (int i = 0; i < this.ListBreakPoint.Count; i++)
				{
					if (this.NlineaEsec == this.ListBreakPoint[i])
					{
						this.BreakAt = this.NlineaEsec;
						this.MyMaster.GetLink.WriteInt32(this.MyMaster.GetFixedVar.AddrCodePause, Master.PAUSE_FROM_BREAK);
						this.SetBitStatus(BIT_STATUS_PAUSE, true);
						if (this.SimulaIso)
						{
							this.VisuaSimula();
						}
						return true;
					}
				}
				result = false;
			}
			return result;
		}

		/// <summary>
		/// PauseFromUser 0 is no pause, 1 a new request, 2 paused and 3 resuming. A request runs
		/// the pause macro in process 1 when one exists and PauseMode is 0 or 2; otherwise it
		/// writes the pause code and bit. Any non-zero state holds instruction fetch except a
		/// request that enters the macro.
		/// </summary>
		private bool TestPause()
		{
			bool result;
			if (this.VarCpu[this.ActualProcess].PauseFromUser == 0)
			{
				result = false;
			}
			else
			{
				int addrMpause = this.VarCpu[0].AddrMpause;
				if (this.PauseMode == 1 || this.PauseMode > 2)
				{
					addrMpause = -1;
				}
				if (this.VarCpu[0].PauseFromUser == 1 && addrMpause == -1)
				{
					if (this.PauseFromG80 != -1)
					{
						this.MyMaster.GetLink.WriteInt32(this.MyMaster.GetFixedVar.AddrCodePause, this.PauseFromG80);
					}
					else
					{
						this.MyMaster.GetLink.WriteInt32(this.MyMaster.GetFixedVar.AddrCodePause, Master.PAUSE_FROM_USER);
					}
					this.PauseFromG80 = -1;
					this.SetBitStatus(BIT_STATUS_PAUSE, true);
					this.VarCpu[0].PauseFromUser = 2;
					this.SaveValProcess();
					result = true;
				}
				else if (this.VarCpu[0].PauseFromUser == 1 && addrMpause != -1)
				{
					this.ActualCpu = 1;
					this.SetInitialCountCpu1();
					this.ResetAllFlag();
					this.SaveValProcess();
					this.StopPause = true;
					this.MyGestIstr.IstrGosub(addrMpause);
					this.VarCpu[0].PauseFromUser = 0;
					result = false;
				}
				else
				{
					if (this.VarCpu[this.ActualProcess].PauseFromUser == 3)
					{
						this.SetInitialCountCpu1();
						this.VarCpu[0].PauseFromUser = 0;
					}
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Puts process 0 straight into the paused state with the appropriate pause code and makes
		/// it the active process.
		/// </summary>
		public void ActivatePause()
		{
			if (this.PauseFromG80 != -1)
			{
				this.MyMaster.GetLink.WriteInt32(this.MyMaster.GetFixedVar.AddrCodePause, this.PauseFromG80);
			}
			else
			{
				this.MyMaster.GetLink.WriteInt32(this.MyMaster.GetFixedVar.AddrCodePause, Master.PAUSE_FROM_USER);
			}
			this.PauseFromG80 = -1;
			this.SetBitStatus(BIT_STATUS_PAUSE, true);
			this.VarCpu[0].PauseFromUser = 2;
			this.ActualCpu = 0;
		}

		public void RestoreProcess()
		{
			this.ActualCpu = 0;
			this.RestoreValProcess();
			this.MyCommand.RiprendiProcess();
		}

		/// <summary>
		/// A command value of 0 means nothing to do; any other value is dispatched through the
		/// command table.
		/// </summary>
		internal void GetCommand()
		{
			int comando = this.MyMaster.GetLink.ReadInt32(this.MyMaster.GetFixedVar.AddrCmd);
			if (comando == 0)
			{
				return;
			}
			this.WriteCommand(comando);
		}

		/// <summary>
		/// When the error or stop arrives while process 1 was requested, its motion is stopped and
		/// ActualProcess returns to 0.
		/// </summary>
		private void CkProcessOne()
		{
			if (this.NewProcess != 1)
			{
				return;
			}
			this.MyInterpola.Px_Stop1();
			this.ActualProcess = 0;
		}

		/// <summary>
		/// Writes the error code to alarm slot 8 and the line to slot 7, then clears RunTimeError.
		/// Demo, retrace and time modes just end. A real run jumps to the error macro in process 1
		/// when one exists and otherwise ends the program.
		/// </summary>
		private void GetError()
		{
			this.MyMaster.GetLink.WriteInt32(this.MyMaster.GetFixedVar.AddrAllarmi + 8, this.RunTimeError);
			this.MyMaster.GetLink.WriteInt32(this.MyMaster.GetFixedVar.AddrAllarmi + 7, this.NlineaEsec);
			this.IsRunTimeError = true;
			this.RunTimeError = 0;
			this.MyCpuCore.MyImport.Clear();
			if (!this.ProgInRun)
			{
				return;
			}
			if (this.MyCpuCore.DemoMode || this.MyCpuCore.Retrace || this.MyCpuCore.ModeCalcTime || this.MyCpuCore.ModeRealSimulation)
			{
				this.MyCpuCore.EndProgram(true);
				this.SetBitStatus(BIT_STATUS_RUN, false);
				return;
			}
			if (this.SaveLastLineReal == -1)
			{
				this.SaveLastLineReal = this.MyMaster.GetLink.GetVeryLink.ReadInt32(this.MyFixed.AddrNlineaReal);
			}
			this.CkProcessOne();
			if (this.VarCpu[0].AddrMerror != -1 && this.NewProcess == 0)
			{
				this.ActualCpu = 1;
				this.SetInitialCountCpu1();
				this.ResetAllFlag();
				this.SaveValProcess();
				this.MyGestIstr.IstrGoto(this.VarCpu[0].AddrMerror);
				this.VarCpu[0].PauseFromUser = 0;
				return;
			}
			this.NewProcess = 0;
			this.ResetAllFlag();
			this.MyCpuCore.EndProgram(true);
		}

		/// <summary>
		/// Reacts to controller alarms during a run unless an error routine is already active.
		/// Warnings only release an acquisition wait. Real alarms are acknowledged and, when the
		/// configuration returns messages for them, send execution to the error macro or stop the
		/// machine and end the program.
		/// </summary>
		private void GestErrorCn()
		{
			if (!this.ProgInRun)
			{
				return;
			}
			if (this.MerrorInUse)
			{
				return;
			}
			int[] allarmi = new int[8];
			for (int i = 0; i < this.MyMaster.GetLoadConfig.GruppiAllarm; i++)
			{
				allarmi[i] = this.MyMaster.GetLink.ReadInt32(this.MyMaster.GetFixedVar.AddrAllarmi + i);
			}
			bool isWarning;
			string[] cnError = this.MyMaster.GetLoadConfig.GetCnError(allarmi, out isWarning);
			if (isWarning)
			{
				if (this.AttesaAcq)
				{
					this.AttesaAcq = false;
					if (!this.VarCpu[0].AttivaRotPlane)
					{
						this.SetInitialCount();
					}
				}
			}
			else
			{
				if (this.SaveLastLineReal == -1)
				{
					this.SaveLastLineReal = this.MyMaster.GetLink.GetVeryLink.ReadInt32(this.MyFixed.AddrNlineaReal);
				}
				this.MyCommand.AckAlarm();
				if (cnError != null)
				{
					if (cnError.Length != 0)
					{
						this.CkProcessOne();
						this.ResetAllFlag();
						if (this.VarCpu[0].AddrMerror != -1 && this.NewProcess == 0)
						{
							this.ActualCpu = 1;
							this.SetInitialCountCpu1();
							this.ResetAllFlag();
							this.SaveValProcess();
							this.MyGestIstr.IstrGoto(this.VarCpu[0].AddrMerror);
							this.VarCpu[0].PauseFromUser = 0;
							this.MerrorInUse = true;
							this._Trigger60000 = true;
						}
						else
						{
							this.NewProcess = 0;
							this.MyInterpola.Px_Stop1();
							this.MyCommand.StopJogI();
							this.MyCpuCore.EndProgram(true);
						}
					}
				}
			}
		}

		/// <summary>
		/// ModeStep 1 and 3 hold execution, 2 lets one pass through and returns to 0; in simulation
		/// the first hold also re-centres the view.
		/// </summary>
		private bool TestStep()
		{
			bool result;
			if (this.ModeStep == 0)
			{
				result = false;
			}
			else if (this.ModeStep == 1 || this.ModeStep == 3)
			{
				if (this.ModeStep == 1 && this.SimulaIso)
				{
					this.ModeStep = 3;
					this.VisuaSimula();
				}
				result = true;
			}
			else
			{
				if (this.ModeStep == 2)
				{
					this.ModeStep = 0;
				}
				result = false;
			}
			return result;
		}

		/// <summary>
		/// The view is updated on the captured context's thread, and the simulation flag is cleared
		/// immediately.
		/// </summary>
		private void VisuaSimula()
		{
			this.mContext.Post(delegate(object o)
			{
				this.MyMaster.MySimula.MyPiano.CentraInCanvas();
			}, null);
			this.SimulaIso = false;
		}

		/// <summary>
		/// Waits for motion to stop before timing the dwell, then turns the duration into a
		/// deadline: 500 ms at TotalMillisec 10000 holds until 10500.
		/// </summary>
		private bool TestPauseG4()
		{
			bool result;
			if (this.PaueseG4.ActivePause == 0)
			{
				result = false;
			}
			else if (this.TestMove())
			{
				result = true;
			}
			else
			{
				if (this.PaueseG4.ActivePause == 1)
				{
					this.PaueseG4.Tempo_G4 += this.MyMaster.TotalMillisec;
					this.PaueseG4.ActivePause = 2;
				}
				this.PaueseG4.ActualVal = this.MyMaster.TotalMillisec;
				if (this.PaueseG4.ActualVal >= this.PaueseG4.Tempo_G4)
				{
					this.PaueseG4.ActivePause = 0;
					result = false;
				}
				else
				{
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// True while the interpolator moves or any block is queued; AFC analysis also runs while
		/// busy so it keeps up with the motion.
		/// </summary>
		public bool TestMove()
		{
			bool result;
			if (!this.PxMove && this.VarCpu[this.ActualCpu].LhK.Count == 0 && this.VarCpu[this.ActualCpu].BufferMov.Count == 0)
			{
				result = false;
			}
			else
			{
				if (this.MyUsAfc.AfcOn)
				{
					this.MyUsAfc.AfcAnalize(true);
				}
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Writes the override to the controller only when it has changed.
		/// </summary>
		private void TestVper()
		{
			if (this.MyMaster.WriteVper != this.OldVper)
			{
				this.MyMaster.GetLink.GetVeryLink.WriteInt32(this.MyFixed.GetVper, this.MyMaster.WriteVper);
				this.OldVper = this.MyMaster.WriteVper;
			}
		}

		/// <summary>
		/// Maps each axis to the value of its gantry master, so slave axes follow their master's
		/// position.
		/// </summary>
		internal int[] CopyGantry(int[] Quote)
		{
			int[] quoteGantry = new int[Quote.Length];
			int[] axisGantry = this.MyMaster.GetLoadConfig.AxisGantry;
			for (int i = 0; i < Quote.Length; i++)
			{
				quoteGantry[i] = Quote[axisGantry[i]];
			}
			return quoteGantry;
		}

		private void GetQuoteTeorForCalcTime()
		{
			this._QuoteTeor = this.MyMaster.GetLink.GetVeryLink.ReadInt32Memory(this.MyFixed.GetQuoteTeor, this.MyMaster.GetLoadConfig.Nassi);
		}

		/// <summary>
		/// While idle, every third call reads the theoretical positions into _QuoteTeor instead of
		/// publishing them; otherwise the block before GetQuoteTeor is read and copied to the
		/// shared area.
		/// </summary>
		private void GetTquote()
		{
			if (!this.ProgInRun)
			{
				this._TimerCalc++;
				if (this._TimerCalc == 3)
				{
					this.GetQuoteTeorForCalcTime();
					this._TimerCalc = 0;
					return;
				}
			}
			this.TempQuote = this.MyMaster.GetLink.GetVeryLink.ReadInt32Memory(this.MyFixed.GetQuoteTeor - this.MyMaster.GetLoadConfig.Nassi * 4, this.MyMaster.GetLoadConfig.Nassi);
			for (int i = 0; i < this.MyMaster.GetLoadConfig.Nassi; i++)
			{
				this.MyMaster.GetLink.WriteInt32(this.MyMaster.GetFixedVar.AddrQuoteTeoriche + i, this.TempQuote[i]);
			}
		}

		private void GetRquote()
		{
			if (this.MyMaster.GetLoadConfig.VisuaReal != 1)
			{
				return;
			}
			this.TempQuote = this.MyMaster.GetLink.GetVeryLink.ReadInt32Memory(this.MyFixed.GetQuoteReal, this.MyMaster.GetLoadConfig.Nassi);
			for (int i = 0; i < this.MyMaster.GetLoadConfig.Nassi; i++)
			{
				this.MyMaster.GetLink.WriteInt32(this.MyMaster.GetFixedVar.AddrQuoteReali + i, this.TempQuote[i]);
			}
		}

		private void GetErrSpace()
		{
			if (this.MyMaster.GetLoadConfig.VisuaReal != 2)
			{
				return;
			}
			this.TempQuote = this.MyMaster.GetLink.GetVeryLink.ReadInt32Memory(this.MyFixed.GetErrorSpace, this.MyMaster.GetLoadConfig.Nassi);
			for (int i = 0; i < this.MyMaster.GetLoadConfig.Nassi; i++)
			{
				this.MyMaster.GetLink.WriteInt32(this.MyMaster.GetFixedVar.AddrQuoteReali + i, this.TempQuote[i]);
			}
		}

		private void GetRealLine()
		{
			this.m_NlineaRealEsec = this.MyMaster.GetLink.GetVeryLink.ReadInt32(this.MyFixed.AddrNlineaReal);
		}

		private void GetUserGeneric()
		{
			if (this.MyMaster.GetLoadConfig.UserGeneric == 0)
			{
				return;
			}
			this.TempQuote = this.MyMaster.GetLink.GetVeryLink.ReadInt32Memory(this.MyFixed.GetUserGeneric, this.MyMaster.GetLoadConfig.UserGeneric);
			for (int i = 0; i < this.MyMaster.GetLoadConfig.UserGeneric; i++)
			{
				this.MyMaster.GetLink.WriteInt32(this.MyMaster.GetFixedVar.AddrGeneric + i, this.TempQuote[i]);
			}
		}

		private void GetInpVirt()
		{
			if (this.MyMaster.GetLoadConfig.GruppiInput <= 0)
			{
				return;
			}
			int[] ingressi = this.MyMaster.GetLink.GetVeryLink.ReadInt32Memory(this.MyFixed.GetIngVrt, this.MyMaster.GetLoadConfig.GruppiInput);
			for (int i = 0; i < this.MyMaster.GetLoadConfig.GruppiInput; i++)
			{
				this.MyMaster.GetLink.WriteInt32(this.MyMaster.GetFixedVar.AddrIngVrt + i, ingressi[i]);
			}
		}

		private void CopyZeriOffset()
		{
			for (int i = 0; i < this.MyMaster.GetLoadConfig.Nassi; i++)
			{
				this.WriteInt32(this.MyMaster.GetFixedVar.AddrZeri + i, Convert.ToInt32(this.VarCpu[this.ActualProcess].AxisZeri[this.PuntZeroPezzo[i]].Count[i] * (double)this.ResQuote));
				this.WriteInt32(this.MyMaster.GetFixedVar.AddrOffset + i, Convert.ToInt32(this.VarCpu[this.ActualProcess].AxisOffset[this.VarCpu[this.ActualProcess].PuntOffset].Count[i] * (double)this.ResQuote));
			}
			if (this.MyMaster.MyExtension != null)
			{
				this.MyMaster.MyExtension.CopyZeriOffset();
			}
		}

		/// <summary>
		/// With external jog on, calls alternate between reading the override and the axis-select
		/// register. The low 16 bits give the axis, less 256 when 256 or more; the high 16 bits
		/// give the multiplier, so 0x00050102 gives axis 2 and multiplier 5.
		/// </summary>
		private void GetVper()
		{
			int valore;
			if (!this.EnableExtJog)
			{
				valore = this.MyMaster.GetLink.GetVeryLink.ReadInt32(this.MyFixed.GetVper);
				this.MyMaster.GetLink.WriteInt32(this.MyMaster.GetFixedVar.AddrVper, valore);
			}
			else
			{
				if (!this.ToggleVp)
				{
					valore = this.MyMaster.GetLink.GetVeryLink.ReadInt32(this.MyFixed.GetVper);
					this.MyMaster.GetLink.WriteInt32(this.MyMaster.GetFixedVar.AddrVper, valore);
				}
				else
				{
					int regAxisSelect = this.MyMaster.GetLink.GetVeryLink.ReadInt32(this.MyFixed.AddrAxisSelect);
					valore = (regAxisSelect & 65535);
					if (valore >= 256)
					{
						valore -= 256;
					}
					this.MyMaster.AxisSelect = valore;
					valore = regAxisSelect >> 16;
					this.MyMaster.MoltVol = valore;
				}
				this.ToggleVp = !this.ToggleVp;
			}
		}

		/// <summary>
		/// Converts the controller's real feed to units per minute: 10 with TauMicro 1.0 and
		/// ResQuote 1000 gives 600.
		/// </summary>
		private void GetRFeed()
		{
			if (!this.MyMaster.GetLoadConfig.EnableRealFeed)
			{
				return;
			}
			double feed = this.MyMaster.GetLink.GetVeryLink.ReadInt32(this.MyFixed.FixedRealFeed);
			feed *= 60.0 / this.TauMicro;
			feed /= (double)this.ResQuote / 1000.0;
			this.MyMaster.TempRFeed = Convert.ToInt32(feed);
		}

		/// <summary>
		/// Mirrors each controller status bit into the local status word, then merges the words:
		/// the local low 14 bits (mask 16383) are kept and the controller's higher bits (mask
		/// 4294950912) replace the rest. RunCn and PauseCn copy the run and pause bits.
		/// </summary>
		internal void GetStatus()
		{
			int statusCn;
			if (this.MyFixed.StringHmessage == 0)
			{
				statusCn = this.MyMaster.GetLink.GetVeryLink.ReadInt32(this.MyFixed.GetAddrStatus1);
			}
			else
			{
				int[] statusWords = new int[3];
				statusWords = this.MyMaster.GetLink.GetVeryLink.ReadInt32Memory(this.MyFixed.GetAddrStatus1, 3);
				statusCn = statusWords[0];
				this.MyMaster.ExtStatusWord = statusWords[2];
			}
			if ((statusCn & this.BIT_STATUS_RUN_SH) == this.BIT_STATUS_RUN_SH)
			{
				this.RunCn = true;
			}
			else
			{
				this.RunCn = false;
			}
			if ((statusCn & this.BIT_STATUS_PAUSE_SH) == this.BIT_STATUS_PAUSE_SH)
			{
				this.PauseCn = true;
			}
			else
			{
				this.PauseCn = false;
			}
			if ((statusCn & this.BIT_STATUS_ERROR_SH) == this.BIT_STATUS_ERROR_SH)
			{
				this.SetBitStatus(BIT_STATUS_ERROR, true);
			}
			else
			{
				this.SetBitStatus(BIT_STATUS_ERROR, false);
			}
			if ((statusCn & this.BIT_STATUS_MOVE_SH) == this.BIT_STATUS_MOVE_SH)
			{
				this.SetBitStatus(BIT_STATUS_MOVE, true);
			}
			else
			{
				this.SetBitStatus(BIT_STATUS_MOVE, false);
			}
			if ((statusCn & this.BIT_STATUS_EXTRUN_SH) == this.BIT_STATUS_EXTRUN_SH)
			{
				this.SetBitStatus(BIT_STATUS_EXTRUN, true);
			}
			else
			{
				this.SetBitStatus(BIT_STATUS_EXTRUN, false);
			}
			if ((statusCn & this.BIT_STATUS_EXTSTOP_SH) == this.BIT_STATUS_EXTSTOP_SH)
			{
				this.SetBitStatus(BIT_STATUS_EXTSTOP, true);
			}
			else
			{
				this.SetBitStatus(BIT_STATUS_EXTSTOP, false);
			}
			if ((statusCn & this.BIT_STATUS_EXTPAUSE_SH) == this.BIT_STATUS_EXTPAUSE_SH)
			{
				this.SetBitStatus(BIT_STATUS_EXTPAUSE, true);
			}
			else
			{
				this.SetBitStatus(BIT_STATUS_EXTPAUSE, false);
			}
			if ((statusCn & this.BIT_STATUS_ACQ_OK_SH) == this.BIT_STATUS_ACQ_OK_SH)
			{
				this.SetBitStatus(BIT_STATUS_ACQ_OK, true);
			}
			else
			{
				this.SetBitStatus(BIT_STATUS_ACQ_OK, false);
			}
			if ((statusCn & this.BIT_STATUS_POTVPER_SH) == this.BIT_STATUS_POTVPER_SH)
			{
				this.SetBitStatus(BIT_STATUS_POTVPER, true);
			}
			else
			{
				this.SetBitStatus(BIT_STATUS_POTVPER, false);
			}
			if ((statusCn & this.BIT_STATUS_M_INCORSO_SH) == this.BIT_STATUS_M_INCORSO_SH)
			{
				this.SetBitStatus(BIT_STATUS_M_INCORSO, true);
			}
			else
			{
				this.SetBitStatus(BIT_STATUS_M_INCORSO, false);
			}
			if ((statusCn & this.BIT_STATUS_CMD_INCORSO_SH) == this.BIT_STATUS_CMD_INCORSO_SH)
			{
				this.SetBitStatus(BIT_STATUS_CMD_INCORSO, true);
			}
			else
			{
				this.SetBitStatus(BIT_STATUS_CMD_INCORSO, false);
			}
			if ((statusCn & this.BIT_STATUS_ABSREL_SH) == this.BIT_STATUS_ABSREL_SH)
			{
				this.SetBitStatus(BIT_STATUS_ABSREL, true);
			}
			else
			{
				this.SetBitStatus(BIT_STATUS_ABSREL, false);
			}
			int status = this.MyMaster.GetLink.ReadInt32(this.MyMaster.GetFixedVar.AddrStatus);
			status &= 16383;
			uint bitsCn = (uint)statusCn;
			bitsCn &= 4294950912u;
			statusCn = (int)bitsCn;
			status |= statusCn;
			this.MyMaster.GetLink.WriteInt32(this.MyMaster.GetFixedVar.AddrStatus, status);
		}

		/// <summary>
		/// Copies the controller alarm groups to the shared area only while the error bit is set.
		/// </summary>
		private void GetAllarmCn()
		{
			if (!this.StatusError)
			{
				return;
			}
			this.TempQuote = this.MyMaster.GetLink.GetVeryLink.ReadInt32Memory(this.MyFixed.GetAddrAllarmi, 8);
			for (int i = 0; i < this.MyMaster.GetLoadConfig.GruppiAllarm; i++)
			{
				this.MyMaster.GetLink.WriteInt32(this.MyMaster.GetFixedVar.AddrAllarmi + i, this.TempQuote[i]);
			}
		}

		/// <summary>
		/// Fast data is read on every call; zero points, override, alarms and real feed only on
		/// every third call, as ToggleRead counts 0, 1, 2. A pending PreviusRun flag is cleared
		/// after three reads.
		/// </summary>
		private void ReadData()
		{
			if (this.ForceReadCnAllarm)
			{
				this.GetAllarmCn();
				this.ForceReadCnAllarm = false;
			}
			if (!this.m_StartCommTh)
			{
				return;
			}
			this.TestVper();
			this.GetTquote();
			this.GetRquote();
			this.GetErrSpace();
			this.GetRealLine();
			this.GetUserGeneric();
			this.GetInpVirt();
			this.GetStatus();
			if (this.ToggleRead == 2)
			{
				this.CopyZeriOffset();
				this.GetVper();
				this.GetAllarmCn();
				this.GetRFeed();
				this.ToggleRead = 0;
			}
			else
			{
				this.ToggleRead++;
			}
			if (this.MyMaster.PreviusRun)
			{
				this.TimerPrevius++;
				if (this.TimerPrevius >= 3)
				{
					this.MyMaster.PreviusRun = false;
				}
			}
			else
			{
				this.TimerPrevius = 0;
			}
		}

		/// <summary>
		/// Tool radius with the sign chosen by the compensation side: TipoG 1 gives the negative
		/// value.
		/// </summary>
		public double GetRut
		{
			get
			{
				double result;
				if (this.VarCpu[0].CompensaUt.TipoG == 1)
				{
					result = -this.VarCpu[0].CompensaUt.RaggioUt;
				}
				else
				{
					result = this.VarCpu[0].CompensaUt.RaggioUt;
				}
				return result;
			}
		}

		/// <summary>
		/// Entry addresses for a program start; -1 disables a macro.
		/// </summary>
		public struct ParamRun
		{
			public int AddrStart;

			public int AddrMstop;

			public int AddrMgoBlock;

			public int AddrMerror;

			public int AddrMpause;

			public int AddrMgoPause;

			public int AddrMgoRetrace;

			public int AddrMgoStart;

			public int AddrMgoEnd;

			public int AddrMInterruptTime;

			public int AddrMInterruptDI;

			public int AddrMInterruptDO;

			public int AddrM50003;

			public int AddrM50004;
		}

		/// <summary>
		/// Complete state of one process: macro addresses, counters, queues, modal flags, zero and
		/// offset tables, plane settings, program counter, code memory and ISO variables.
		/// </summary>
		public struct VarCp
		{
			public int AddrMStop;

			public int AddrMgoBlock;

			public int AddrMerror;

			public int AddrMpause;

			public int AddrMgoPause;

			public int AddrMgoRetrace;

			public int AddrMgoStart;

			public int AddrMgoEnd;

			public int AddrMInterruptTime;

			public int AddrMInterruptDI;

			public int AddrMInterruptDO;

			public int AddrM50003;

			public int AddrM50004;

			public Axisc CountAxis;

			public Axisc LastCounter;

			public Vcpu.Racc ParG30;

			public Vcpu.Smuss ParG33;

			public double LastXIns;

			public double LastYIns;

			public bool m_SospendiOffsetTesta;

			public int EndProgram;

			public int StopProg;

			public int ProfLhk;

			public int SaveProfLhk;

			public int PauseFromUser;

			public bool AttMov;

			public IList<Axisc> LhK;

			public IList<Axisc> BufferMov;

			public bool InsArco;

			public bool SospInsArco;

			public bool InsSmusso;

			public bool SospInsSmusso;

			public Vcpu.CompUt CompensaUt;

			public bool InterpolaVeloce;

			public int[] PianoLav;

			public bool Assoluto;

			public bool m_AbilitaZeri;

			public bool m_SospendiZeri;

			public bool m_AbilitaOffset;

			public bool m_SospendiOffset;

			public bool SpeculaAsseX;

			public bool SpeculaAsseY;

			public bool ScambioXY;

			public bool ScambioAssi;

			public Vcpu.CorG45 ParG45;

			public bool m_AttivaG45;

			public Vcpu.CorL CorrettoreLungh;

			public bool m_AttivaCorrL;

			public Vcpu.OffsZeri[] AxisZeri;

			public Vcpu.OffsZeri[] AxisOffset;

			public int PuntOffset;

			public Vcpu.RotPl RotPlane;

			public bool AttivaRotPlane;

			public bool SospRotPlane;

			public int ProgramCounter;

			public byte[] CodeMem;

			public double[] VarIsoNs;
		}

		public struct CompUt
		{
			public double RaggioUt;

			public int TipoG;
		}

		public struct CorG45
		{
			public bool Senso;

			public int QualeAsse;
		}

		public struct CorL
		{
			public double Lunghezza;

			public bool Senso;

			public int QualeAsse;
		}

		public struct OffsZeri
		{
			public double[] Count;
		}

		public struct RotPl
		{
			public double CentroX;

			public double CentroY;

			public double Gradi;
		}

		public struct Vmodulo
		{
			public int Mode;

			public int QualeAsse;
		}

		public struct Racc
		{
			public double Radius;

			public double Angle;
		}

		/// <summary>
		/// Dwell state used by TestPauseG4; Tempo_G4 is a duration while ActivePause is 1 and an
		/// absolute time once it is 2.
		/// </summary>
		public struct Paus
		{
			public int Tempo_G4;

			public int ActualVal;

			public int ActivePause;
		}

		public struct WaitI
		{
			public bool PrimaVolta;

			public bool Enable;

			public int Tempo;

			public int TempoOld;

			public int Stato;

			public int CodeAllarm;

			public int Input;
		}

		public struct Smuss
		{
			public double Len;

			public double Angle;
		}

		public delegate void DPreviewWritePar(int Npar, double Value);

		public delegate double DPreviewReadPar(int Npar);

		public delegate bool DPutTratti();

		public delegate void DGestCommand();

		public delegate void DClearLhk();

		public delegate byte DPx_Move();

		/// <summary>
		/// Motion backends return true when the block was accepted and false to be called again on
		/// a later pass.
		/// </summary>
		public delegate bool DEsguiG0(Axisc Count);

		public delegate bool DEsguiG1(Axisc Count);

		public delegate bool DEsguiG2G3(Axisc Count, int CodeG);
	}
}

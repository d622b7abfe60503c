/*
 * Drives one numerical-control system from the host side and turns its memory into change events.
 * The constructor builds the connection director, command handler, configuration and per-axis
 * buffers, connects, writes parameters and loads optional assemblies from the startup folder. A
 * System.Timers.Timer then calls Polling, which stops the timer, reads zeros, offsets, positions,
 * user words, inputs, tool data, line, feed, speed and status through MyLink, compares each with
 * an Old* copy and calls the matching MyInterface.GoEvent* method only on a difference. Setting
 * the Old* copies to sentinel values makes the next poll report everything again. Enabled,
 * ReqLoadCode and QueryClose stop the timer between polls rather than during one.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using System.Timers;
using GalmeNex;
using System.IO;
using System.Runtime.Remoting;
using GalmeNex.Gest;
using Simulation;
using MelleTia;
using System.Diagnostics;

namespace GalmeNex
{
    /// <summary>
    /// Owns the polling state for the system numbered by IndexCn; each Read* method keeps its own
    /// previous value and is called only from Polling, except ReadStatus, which is public.
    /// </summary>
    public class Master
    {
        #region INIZIALIZZAZIONE

        //static
        internal const int MAX_MASTER_SLAVE = 4;
        private const int MAXASSI = 9;
        public const int PAUSE_FROM_STEP = 1;
        public const int PAUSE_FROM_BREAK = 2;
        public const int PAUSE_FROM_USER = 3;
        /// <summary>
        /// Single-bit masks into the status word read from AddrStatus. ProcessStatus compares each
        /// masked bit of the new word with the same bit of OldStatus. BIT_RUNSTOP is 1, so
        /// ActualStatus &amp; BIT_RUNSTOP is 0 or 1 and that value goes straight to GoEventRunStop.
        /// </summary>
        internal const int BIT_RUNSTOP = 1;
        internal const int BIT_ERROR = 2;
        private const int BIT_MOVE = 4;
        private const int BIT_PAUSE = 8;
        private const int BIT_EXTRUN = 16;
        private const int BIT_POTVPER = 32;
        private const int BIT_STEPMODE = 64;
        private const int BIT_ABSREL = 128;
        private const int BIT_M_IN_CORSO = 256;
        private const int BIT_EXTSTOP = 1024;
        private const int BIT_HOMERUN = 2048;
        private const int BIT_EXTPAUSE = 4096;
        private const int BIT_ACQOK = 8192;
        /// <summary>
        /// First of a run of per-axis home bits: HomeAxis shifts it left once per axis, so axis 0
        /// tests 16384, axis 1 tests 32768 and axis 2 tests 65536.
        /// </summary>
        internal const int BIT_HOMEX = 16384;
        /// <summary>
        /// First of a run of per-axis enable bits (2 to the 23rd); with nine axes the last one
        /// tested is bit 31, which is why EnabledAxis works in uint.
        /// </summary>
        internal const int BIT_ENABLEX = 8388608;
        /// <summary>
        /// Function-key masks tested only against ExtStatusWord, not the status word, so their
        /// values may coincide with per-axis home bits without conflict; F1 to F4 are reported to
        /// MyKeyHFPress as key numbers 1 to 4.
        /// </summary>
        private const int BIT_KEY_F1 = 65536;
        private const int BIT_KEY_F2 = 131072;
        private const int BIT_KEY_F3 = 524288;
        private const int BIT_KEY_F4 = 32768;

        //class

        public IExtensionVcpu MyExtension;

        public GalmeNex.UsRtcp MyUsRtcp;
        public SaveVarCs MySaveVar;
        public MelleTia.IsoNs MyInterface;
        public Simulation.SimulIso MySimula;
        /// <summary>
        /// Connection director: its ReadInt32, ReadInt32Memory and WriteInt32 delegates carry every
        /// controller read and write in this class.
        /// </summary>
        private GalmeNex.Gest.Director MyLink;
        internal GalmeNex.Gest.FixedVar MyFixedVar;
        private GalmeNex.Gest.LoadConfig MyConfig;
        internal GalmeNex.Gest.GestCommand MyCommand;
        public event EventHandler<ReqLoad> ReqLoadToExternaCn;
        public event EventHandler<NsFatalErr> NsFatalError;
        /// <summary>
        /// Starts at -1 while AxisSelect starts at 0, so the first ReadExtJog reports the selected
        /// axis.
        /// </summary>
        private int OldAxisSelect = -1;
        public int AxisSelect = 0;
        public int MoltVol = 1;
        /// <summary>
        /// Starts at -1 while MoltVol starts at 1, so the first ReadMoltVol reports the multiplier.
        /// </summary>
        private int OldMoltVol = -1;
        private int OldNlineaReal = -1;
        /// <summary>
        /// Suspension flags seen on the previous poll; a change in one makes ReadZeri, ReadOffset
        /// or ReadOffsetTesta re-send every axis, not only those whose value changed.
        /// </summary>
        private bool OldSospZeri = false;
        private bool OldSospOffset = false;
        private bool OldSospTesta = false;
        /// <summary>
        /// Optional host callbacks; ReadRFeed, ReadG43State and Read2ndLimits return without
        /// reporting while theirs is null.
        /// </summary>
        public DGoEventRealFeed GoEventRealFeed;
        public DGoEventG43 GoEventG43;
        internal int OldTabUt = -1;
        /// <summary>
        /// Tool diameter and length last reported; ResetEvent does not touch them, so they are
        /// re-sent only when the controller value changes.
        /// </summary>
        private int OldDiam = -1;
        private int OldLenUt = -1;
        public DGoEvent2ndLimitsActivate GoEvent2ndLimitsActivate;
        /// <summary>
        /// Host-set flag that Read2ndLimits ORs with the CPU's negative and positive limit-swap
        /// flags.
        /// </summary>
        public bool _ExtLimits = false;

        public DPutNotify PutNotify;

        //F1 F2 F3 F4
        public DGoEventF1 MyKeyHFPress;
        /// <summary>
        /// Runs MainTimer, which only accumulates TotalMillisec.
        /// </summary>
        public Thread TimeThread;
        /// <summary>
        /// Captured from the constructing thread; MessageError and RaiseEventReqLoad use Send on it
        /// to raise host events there, while Polling runs on the timer's thread.
        /// </summary>
        internal System.Threading.SynchronizationContext mContext;
        //Memorie di appoggio
        internal int OldRFeed;  
        /// <summary>
        /// Compared against OldRFeed by ReadRFeed and reported through GoEventRealFeed when it
        /// differs.
        /// </summary>
        internal int TempRFeed;
        /// <summary>
        /// Per-axis copies of the last values read, sized to MyConfig.Nassi by DimBufferQuote;
        /// Int32.MaxValue in an entry forces the next read of that axis to count as a change.
        /// </summary>
        private int[] OldQuoteTeoriche;
        private int[] OldQuoteReali;
        private int[] OldUserGeneric;
        private int[] OldIngVrt;
        private int[] TempIngVrt;
        private int[] OldZeri;
        private int[] OldOffset;
        private int[] OldOffsetTesta;
        /// <summary>
        /// Output buffers reused on every poll: MaskQ holds absolute and MaskQ1 relative positions,
        /// both filled by ReadQuoteT and then overwritten by ReadQuoteR; MaskQu holds user words.
        /// </summary>
        private int[] MaskQ = null;
        private int[] MaskQ1 = null;
        private int[] MaskQu = null;
        /// <summary>
        /// Last reported program line; -2 marks "not running" so the first line of the next run
        /// always differs.
        /// </summary>
        private int OldLine;
        private int OldFeed;
        private int OldSpeed;
        internal int OldVper;
        private int OldPiano;
        /// <summary>
        /// Status word from the previous poll; ProcessStatus, HomeAxis and EnabledAxis compare
        /// against it before ReadStatus stores the new word.
        /// </summary>
        internal int OldStatus;
        public bool ReqLoadEsucuz = false;
        /// <summary>
        /// Set by GetValRet: 1 outside fast Ethernet mode, otherwise one less than the value
        /// received, kept at least 1.
        /// </summary>
        internal int _BufferCnc = 1;
        internal double[] QuoteAssiAcq = null;  //if NsFastMode

        //Utilita
        public bool EthFastMode = false;
        public bool RS232_Hispeed = true;
        internal bool UseAckAlarm = false;
        /// <summary>
        /// When true, _InitMasterSlaves sends a master/slave command for each configured axis
        /// during construction.
        /// </summary>
        internal bool UseG108_0 = false;
        private int[] TempQuote;
        private int[] TempGeneric;

        //Polling
        private System.Timers.Timer TimerScanner;
        /// <summary>
        /// System number passed to the constructor, exposed as IndexCn and used to find this
        /// system's section in ClientNs.cfg.
        /// </summary>
        private int IndexSystem;
        /// <summary>
        /// Set by ResetOnlyQuote and consumed at the start of the next Polling, so the position
        /// reset runs on the polling thread between reads.
        /// </summary>
        private bool m_ResetOnlyQ = false;
        /// <summary>
        /// Incremented once per completed poll; a poll that ends early or fails does not count.
        /// </summary>
        internal int CountTempo = 0;  //Wp4
        /// <summary>
        /// Milliseconds accumulated by MainTimer since construction.
        /// </summary>
        public int TotalMillisec = 0;
        public int NumberOfBytesCode = 0;  //lunghezza del codice caricato nel cpu 0 (LoadCode)
        /// <summary>
        /// Handshake between Enabled and Polling: set by Enabled when stopping, cleared by Polling,
        /// which then leaves the timer disabled.
        /// </summary>
        private bool ReqLoadCode = false;
        /// <summary>
        /// Set by the WriteVper setter and cleared by TestVperWrite once the value has been
        /// written.
        /// </summary>
        private bool m_WriteVper;
        private int m_ValueVper;

        //import reference
        internal GalmeNex.Iimport MyImportDll;

        //IsoNsLibrary Reference
        internal GalmeNex.IIsoNsLib MyIsoNsLib;
        private int m_NsLibDialog = 0;
        internal int LastButtonLibMessage = 0;
        /// <summary>
        /// Cleared at the start of ProcessStatus; nothing else in this class reads it.
        /// </summary>
        internal bool ForceRunEvent;
        /// <summary>
        /// Only acted on when UseNewEventsRunStop is false: ProcessStatus then clears the run bit
        /// in the controller and in OldStatus and reports a stop.
        /// </summary>
        internal bool ForceEndEvent;
        /// <summary>
        /// Secondary status word compared with _OldExtStatusWord by ReadExtStatus to detect
        /// function-key changes.
        /// </summary>
        internal int ExtStatusWord;
        internal int _OldExtStatusWord;

        //back event
        public delegate void DGoEventRealFeed(int Value);

        //back event
        public delegate void DGoEventG43(bool State);

        //back event
        public delegate void DGoEvent2ndLimitsActivate(bool State);

        private byte[] Tb = new byte[4];
        /// <summary>
        /// Set by CloseCom; the next Polling calls GoEventOnCloseCom instead of reading and leaves
        /// the timer off.
        /// </summary>
        private bool QueryClose = false;
        /// <summary>
        /// True once Enabled has started the timer, so Enabled = false waits for the poll handshake
        /// only if polling was actually started.
        /// </summary>
        private bool m_PrimaV = false;
        //ETH
        public System.Collections.Generic.List<GalmeNex.ClientCs> MyClient = new List<ClientCs>();
        //MultiCN
        public delegate void DPutNotify(string NotifyText);
        public delegate void DGoEventF1(bool Value,int Key);    //F1 On/Off
        /// <summary>
        /// Always MAX_MASTER_SLAVE entries after ResetMasterSlave, each with Master = -1 until set.
        /// </summary>
        public List<UsMasterSlave> MyMasterSlave = new List<UsMasterSlave>();
        public UsMasterSlave MyChangeAxes = new UsMasterSlave();
        private IExtCommand m_MyExtCommand = null;
        /// <summary>
        /// Polls counted since the last rising run bit; the old run/stop logic uses it to hold back
        /// a stop that arrives fewer than five samples after a start.
        /// </summary>
        private int _CountSample;
        /// <summary>
        /// Cleared whenever a run/stop event is raised.
        /// </summary>
        public bool PreviusRun = false;
        /// <summary>
        /// Marks a stop held back by ProcessStatus; ReadStatus releases it once _CountSample
        /// exceeds 5.
        /// </summary>
        private bool _DelayStop;
        /// <summary>
        /// Chooses run/stop reporting: true takes events from the CPU's event buffer in
        /// ReadNewStartStop, false derives them from BIT_RUNSTOP edges in ProcessStatus. The
        /// constructor sets it to true.
        /// </summary>
        public bool UseNewEventsRunStop;
        #endregion

        //constructor
        public Master(MelleTia.IsoNs Mf, int Index)
        {
            //Reset Single Event
            UseNewEventsRunStop = true;
            // The four optional callbacks are null until the host assigns them, so the Read*
            // methods that check them skip those events.
            _ResetExternalEvents();
            //Reference Kernel
            MyInterface = Mf;
            //Time Thread
            TimeThread = new Thread(new ThreadStart(MainTimer));
            // Started before any other setup; MainTimer loops for the life of the process.
            TimeThread.Start();

            // Stored before AllocClientsEth, which builds its section name from IndexCn.
            IndexSystem = Index;

            // SynchronizationContext.Current is that of the thread creating this object; it is
            // kept for later Send calls from other threads.
            mContext = System.Threading.SynchronizationContext.Current;

            //Istanzia Gestore connessione
            MyLink = new GalmeNex.Gest.Director(this);
            //Istanzia Comandi CN
            MyCommand = new GalmeNex.Gest.GestCommand(this);
            //UsRtcp
            
            TimerScanner = new System.Timers.Timer();
            // Polling is attached here but the timer is not enabled; polling starts only when the
            // host sets Enabled = true.
            TimerScanner.Elapsed += new System.Timers.ElapsedEventHandler(Polling);
            //Classe Gestione UsRtcp PermottendoPolling dal controllo
            MyUsRtcp = new UsRtcp(this);

            //Istanzia Gestore Loading Configura
            MyConfig = new GalmeNex.Gest.LoadConfig(this);

            //Apply Config Ethernet Settings
            MyLink.IpAddr = MyConfig.IpAddr;
            // Ethernet settings must be copied from the configuration before Connect below.
            MyLink.IPPort = MyConfig.Port;
            MyLink.EthernetTimeOut = MyConfig.TimeOut;

            //buffer quote
            DimBufferQuote();

            //Scelta del tipo di connessione
            TypeCom = MyConfig.GetComType;
            // TypeCom above already chose the port type and EthFastMode from the configuration
            // string; the RS232 settings are copied regardless of the chosen type.
            MyLink.BaudRate = MyConfig.GetBaudrateRs232;
            MyLink.TimeOutRs232 = MyConfig.GetTimeOutRs232;
            MyLink.NumComRs232 = MyConfig.GetNumComRs232;


            //Salvataggio Status External Cn
            MySaveVar = new SaveVarCs(this);

            // Must run before Connect, which is reached through MyLink.
            MyLink.SetDelegateToVirtual();

            //Condizionamento polling
            TimerScanner.Interval = MyConfig.TimerScanner;

            //Connessione del dispositivo....
            Connect();

            //Reset Handler Dynamic
            MyFixedVar = new GalmeNex.Gest.FixedVar(this);

            //Define Memory Handler
            MyLink.MyCpu.MyFixed.AllocAddr();

            // Memory addresses are allocated before the interpolation buffer is set up and before
            // SetNAxis queries the axis count.
            MyLink.MyCpu.MyInterpola.GetFunc.SetInitBuffer();

            //Check Numero assi...
            int n = MyCommand.SetNAxis();

            // Needs MyConfig.Nassi and MyCommand, both created above.
            _InitMasterSlaves();

            //Pronti a ricevere..
            MyLink.StartThread();

            //Cancella Codice emulatore
            try
            {

                // The setter allocates CPU 0's code memory with MaxCodeMemory bytes; LoadCode
                // copies into this array later.
                AllocMem = MyConfig.MaxCodeMemory;

                // Demo mode has no board, so the axis count from SetNAxis is only checked against
                // Nassi when not in demo.
                if (MyLink.IsDemoVersion == false)
                {
                    // A mismatch goes to MessageError, which catches its own exception, so
                    // construction carries on.
                    if (n != MyConfig.Nassi)
                        MessageError("Assi Non Configurati con applicazione");
                }

                // Sets all previous values to sentinels so the first poll reports every value.
                ResetEvent();

                //Scrive Costanti
                if (!MyConfig.DebugMode)
                {
                    // Parameters are written and updated only outside debug mode; a failure here
                    // goes to MessageError and construction continues.
                    MyCommand.WriteAllPara();
                    MyCommand.UpdatePara();
                }




            }
            catch (Exception e)
            {
                // Any exception from the steps above is reported and then ignored.
                MessageError(e.Message);
            }

            // Set after parameters are written.
            MyLink.MyCpu.StartComm = true;

            //Gestore Import Dinamico
            //---------------------------------------------------------------------
            InstallImport();

            //Interrogazione POSIZIONATORE (dimensione..)
            for (int k1 = 0; k1 < MyLink.MyCpu.MyFixed.NumberPosiz; k1++)
                MyLink.MyCpu.MyPosiz.Add(new Posiz(this));

            //ETH
            AllocClientsEth();

            //TEST CARICA DLL EXTENSION
            InstallExtension();

            // The three optional assemblies are each loaded only if their file exists in the
            // startup folder; a missing file leaves the reference null.
            InstallaLib();

            // -1 is the initial NsLibDialog value set after the library is installed.
            NsLibDialog = -1;

            //FAST MODE
            if (EthFastMode)
                this.GetLink.MyCpu.MyCommand.SetEthModeFast();
         
        }

        /// <summary>
        /// Sets the four optional callbacks to null; it does not touch the .NET events
        /// ReqLoadToExternaCn and NsFatalError.
        /// </summary>
        private void _ResetExternalEvents()
        {
            PutNotify = null;
            GoEventRealFeed = null;
            GoEventG43 = null;
            GoEvent2ndLimitsActivate = null;
        }

        /// <summary>
        /// When UseG108_0 is set, rebuilds the list, then for each configured axis k writes k as
        /// Master of entry 0 and sends CommandSetMasterSlaves(false, 0). In every case the list is
        /// rebuilt at the end, so each entry leaves with Master = -1.
        /// </summary>
        private void _InitMasterSlaves()
        {
            if (UseG108_0)
            {
                //Redim List
                ResetMasterSlave();
                ResetChangeAxes();
                for (int k1 = 0; k1 < MyConfig.Nassi; k1++)
                {
                    MyMasterSlave[0].Master = k1;
                    //Use udp..
                    this.GetLink.MyCpu.MyCommand.CommandSetMasterSlaves(false, 0);
                }
            }
            //Redim List
            ResetMasterSlave();
        }

        /// <summary>
        /// Replaces the change-axes entry with a new one whose Master is -1.
        /// </summary>
        private void ResetChangeAxes()
        {
            MyChangeAxes = new UsMasterSlave();
            MyChangeAxes.Master = -1;
        }

        /// <summary>
        /// Creates a new list rather than clearing the old one, so any reference held to the
        /// previous list keeps its entries; the new list has four entries with Master = -1.
        /// </summary>
        internal void ResetMasterSlave()
        {
            //Redim List
            MyMasterSlave = new List<UsMasterSlave>();
            for (int k = 0; k < MAX_MASTER_SLAVE; k++)
            {
                UsMasterSlave B0 = new UsMasterSlave();
                B0.Master = -1;
                MyMasterSlave.Add(B0);
            }
        }

        /// <summary>
        /// Interprets a byte returned by the link. In demo mode the result is always 1. Without
        /// fast Ethernet the byte is returned unchanged and _BufferCnc becomes 1. In fast mode any
        /// positive byte returns 1 and _BufferCnc becomes that byte minus one, kept at least 1: 5
        /// gives 1 and 4, 1 gives 1 and 1, and 0 gives 0 and 1.
        /// </summary>
        internal byte GetValRet(byte RetVal)
        {
            if (MyLink.IsDemoVersion) return 1; // demo: nessuna scheda, il Link prende il tratto (nessuna risposta)
            if (this.EthFastMode == false)
            {
                _BufferCnc = 1;
                return RetVal;
            }
            else
            {
                _BufferCnc = RetVal;
                byte NuseD;

                if (RetVal > 0)
                {
                    NuseD = 1;
                    _BufferCnc--;
                    if (_BufferCnc <= 0)
                        _BufferCnc = 1;
                }
                else
                {
                    NuseD = RetVal;
                    _BufferCnc = 1;
                }


                return NuseD;
            }
        }

        /// <summary>
        /// True when any handler is subscribed to NsFatalError.
        /// </summary>
        public bool IsFatalErr()
        {
            if (NsFatalError == null)
                return false;
            else
                return true;

        }

        /// <summary>
        /// Clears the demo flag first. With no NsFatalError subscriber it shows ErrorForm modally
        /// and throws, but the throw lands in the empty catch below, so the caller continues. With
        /// a subscriber it raises NsFatalError synchronously through mContext; an exception from
        /// the handler is also swallowed.
        /// </summary>
        internal void MessageError(string ErrMess)
        {
            try
            {
                MyLink.IsDemoVersion = false;
                if (NsFatalError == null)
                {
                    ErrorForm Err = new ErrorForm(ErrMess);
                    Err.ShowDialog();
                    throw new Exception(ErrMess);
                }
                mContext.Send((o) => { NsFatalError(this, new NsFatalErr(ErrMess)); }, null);
            }
            catch
            { }
        }

        public int NsLibDialog
        {
            get { return m_NsLibDialog; }
            set { m_NsLibDialog = value; }
        }

        public IExtCommand MyExtCommand
        {
            get { return m_MyExtCommand; }
            set { m_MyExtCommand = value; }
        }

        /// <summary>
        /// Creates NsVcpuExtension.GestNsVcpuExtension from the DLL in the startup folder by type
        /// name, unwraps it as IExtensionVcpu and activates it with this instance.
        /// </summary>
        private void InstallExtension()
        {
            string VcpuExtension = System.Windows.Forms.Application.StartupPath + "\\NsVcpuExtension.dll";

            //Check esistenza file DLLImport
            if (!System.IO.File.Exists(VcpuExtension))
            {
                MyExtension = null;
            }
            else
            {
                System.Runtime.Remoting.ObjectHandle OH = Activator.CreateInstanceFrom(VcpuExtension, "NsVcpuExtension.GestNsVcpuExtension");

                MyExtension = OH.Unwrap() as IExtensionVcpu;
                MyExtension.Activate(this);
            }
        }


        /// <summary>
        /// Reads ClientNs.cfg from the startup folder and creates one ClientCs per line of this
        /// system's section; a missing file leaves MyClient empty.
        /// </summary>
        private void AllocClientsEth()
        {

            string FilePath = System.Windows.Forms.Application.StartupPath + "\\ClientNs.cfg";
            if (!File.Exists(FilePath))
                return;

            string[] Conf = System.IO.File.ReadAllLines(FilePath);

            // Section header for this system, for example "[USER_CN 0]" when IndexCn is 0; the
            // comparison below is exact, including spacing and case.
            string UserParam = "[USER_CN " + IndexCn + "]";

            for (int k = 0; k < Conf.Length; k++)
            {
                if (Conf[k] == (UserParam))
                {
                    //Cerca IP/PORT
                    for (int k1 = k + 1; k1 < Conf.Length; k1++)
                    {
                        // Each entry after the header has the form name=host,port; a line without
                        // '=', such as a blank line or the next section header, ends the section.
                        string[] Data = Conf[k1].Split('=');
                        if (Data == null)
                            break;
                        if (Data.Length < 2)
                            break;

                        // The part after the first '=' is split on ','; "A=host,5000" creates
                        // ClientCs(this, "host", 5000). A port that is not a number makes
                        // int.Parse throw.
                        string[] Ipport = Data[1].Split(',');
                        MyClient.Add(new ClientCs(this, Ipport[0], int.Parse(Ipport[1])));


                    }

                }
            }


        }

        /// <summary>
        /// Marks that a load request was raised, then invokes ReqLoadToExternaCn synchronously on
        /// the captured context with the path and target system number.
        /// </summary>
        internal void RaiseEventReqLoad(string Path, int Cn)
        {
            ReqLoadEsucuz = true;
            mContext.Send((o) => { ReqLoadToExternaCn(this, new ReqLoad(Path, Cn)); }, null);
        }

        /// <summary>
        /// Creates NsImportFile.GestNsImportFile from the DLL in the startup folder and keeps it as
        /// Iimport; unlike the other two loaders it calls no Activate method.
        /// </summary>
        private void InstallImport()
        {
            string ImportDll = System.Windows.Forms.Application.StartupPath + "\\NsImportFile.dll";

            //Check esistenza file DLLImport
            if (!System.IO.File.Exists(ImportDll))
            {
                MyImportDll = null;
            }
            else
            {
                System.Runtime.Remoting.ObjectHandle OH = Activator.CreateInstanceFrom(ImportDll, "NsImportFile.GestNsImportFile");

                MyImportDll = OH.Unwrap() as Iimport;

            }

        }
        //Carica NsLib
        private void InstallaLib()
        {
            // Creates IsoNsLib.GestIsoNsLib from the DLL in the startup folder, keeps it as
            // IIsoNsLib and activates it with this instance.
            string NsIsoLibrary = System.Windows.Forms.Application.StartupPath + "\\IsoNsLib.dll";

            //Check esistenza file DLLImport
            if (!System.IO.File.Exists(NsIsoLibrary))
            {
                MyIsoNsLib = null;
            }
            else
            {
                System.Runtime.Remoting.ObjectHandle OH = Activator.CreateInstanceFrom(NsIsoLibrary, "IsoNsLib.GestIsoNsLib");
  
                MyIsoNsLib = OH.Unwrap() as IIsoNsLib;
                MyIsoNsLib.Activate(this);

            }
        }

        /// <summary>
        /// The getter reads the program size stored at AddrDimProg in the controller; the setter
        /// only sizes CPU 0's local code array, so reading does not return the value last set.
        /// </summary>
        public int AllocMem
        {
            get
            {
                return GetLink.ReadInt32.Invoke(GetFixedVar.AddrDimProg);
            }
            set
            {
                MyLink.MyCpu.VarCpu[0].CodeMem = new byte[value];
            }
        }
        /// <summary>
        /// Reads each axis's theoretical position through MyGestIO and scales it by ResQuote.
        /// Convert.ToInt32 rounds to the nearest integer, with halves going to the even value:
        /// 12.3456 at ResQuote 1000 gives 12345.6 and then 12346.
        /// </summary>
        public int[] GetQuoteNoSynk
        {
            get
            {
                int[] R = new int[MyConfig.Nassi];

                for (int k1 = 0; k1 < MyConfig.Nassi; k1++)
                {
                    Double D1 = MyLink.MyCpu.MyGestIO.ReadQuotaTeor(k1);
                    D1 *= MyLink.MyCpu.ResQuote;
                    R[k1] = Convert.ToInt32(D1);

                }
                return R;
            }
        }

        /// <summary>
        /// Same scaling and rounding as GetQuoteNoSynk, but each axis is read through
        /// MyCommand.ReadQuotaTeor.
        /// </summary>
        public int[] GetQuote
        {
            get
            {
                int[] R = new int[MyConfig.Nassi];

                for (int k1 = 0; k1 < MyConfig.Nassi; k1++)
                {
                    Double D1 = MyCommand.ReadQuotaTeor(k1);
                    D1 *= MyLink.MyCpu.ResQuote;
                    R[k1] = Convert.ToInt32(D1);
                }
                return R;
            }
        }

        /// <summary>
        /// Sizes all per-axis buffers to Nassi. The user-word and input arrays are created only
        /// when their configured counts are positive and stay null otherwise; ReadUserGeneric and
        /// ReadIngVrt return before using them when the count is 0.
        /// </summary>
        private void DimBufferQuote()
        {
            TempQuote = new int[MyConfig.Nassi];

            OldQuoteTeoriche = new int[MyConfig.Nassi];
            OldQuoteReali = new int[MyConfig.Nassi];

            OldZeri = new int[MyConfig.Nassi];
            OldOffset = new int[MyConfig.Nassi];
            OldOffsetTesta = new int[MyConfig.Nassi];

            MaskQ = new int[MyConfig.Nassi];
            MaskQ1 = new int[MyConfig.Nassi];
            if (MyConfig.UserGeneric > 0)
            {
                OldUserGeneric = new int[MyConfig.UserGeneric];
                TempGeneric = new int[MyConfig.UserGeneric];
                MaskQu = new int[MyConfig.UserGeneric];
            }
            if (MyConfig.GruppiInput > 0)
            {
                OldIngVrt = new int[MyConfig.GruppiInput];
                TempIngVrt = new int[MyConfig.GruppiInput];
            }
        }

        /// <summary>
        /// Zeroes the previous input words, so the next ReadIngVrt reports every configured input
        /// that is currently 1; inputs at 0 still match and are not reported.
        /// </summary>
        public void ResetInputEvent()
        {
            if (OldIngVrt == null)
                return;
            for (int k = 0; k < OldIngVrt.Length; k++)
                OldIngVrt[k] = 0;
        }

        public void SetClassSimula(Simulation.SimulIso Ms)
        {
            MySimula = Ms;
        }

        /// <summary>
        /// Each pass sleeps 10 ms and adds the measured elapsed time, truncated to whole
        /// milliseconds, so a sleep that actually takes 15.6 ms adds 15.
        /// </summary>
        private void MainTimer()
        {
            while (true)
            {
                DateTime d = DateTime.Now;
                Thread.Sleep(10);
                TimeSpan T = DateTime.Now - d;
                double tot = T.TotalMilliseconds;
                TotalMillisec += (int)tot;
            }
        }

        /// <summary>
        /// Resets every cached position, zero, offset and user word immediately on the caller's
        /// thread, unlike ResetOnlyQuote, which defers the work to the next poll.
        /// </summary>
        public void ResetQuote()
        {
            M_ResetAllQuote();
        }

        public void ResetOnlyQuote()
        {
            m_ResetOnlyQ = true;
        }

        /// <summary>
        /// Resets only the theoretical and real positions, so the next poll reports every axis
        /// position while zeros and offsets are reported only if they change.
        /// </summary>
        private void M_ResetQuote()
        {
            for (int k = 0; k < MyConfig.Nassi; k++)
            {
                OldQuoteTeoriche[k] = Int32.MaxValue;
                OldQuoteReali[k] = Int32.MaxValue;
            }
        }
        /// <summary>
        /// Int32.MaxValue acts as "unknown": a real value differs from it unless it is exactly
        /// Int32.MaxValue.
        /// </summary>
        private void M_ResetAllQuote()
        {
            for (int k = 0; k < MyConfig.Nassi; k++)
            {
                OldQuoteTeoriche[k] = Int32.MaxValue;
                OldQuoteReali[k] = Int32.MaxValue;

                OldZeri[k] = Int32.MaxValue;
                OldOffset[k] = Int32.MaxValue;
                OldOffsetTesta[k] = Int32.MaxValue;


            }

            for (int k1 = 0; k1 < MyConfig.UserGeneric; k1++)
                OldUserGeneric[k1] = Int32.MaxValue;

        }

        /// <summary>
        /// Resets every cached value to a sentinel. OldLine -2 matches the not-running value;
        /// OldStatus 0 means every bit set in the next status word is reported as a rising edge;
        /// the -1 values for the G43 and limits states differ from both possible states 0 and 1.
        /// </summary>
        public void ResetEvent()
        {
            //Reset Vecchie Quote
            M_ResetAllQuote();
            OldLine = -2;
            OldFeed = Int32.MinValue;
            OldSpeed = Int32.MinValue;
            OldVper = Int32.MinValue;

            OldPiano = Int32.MinValue;

            OldStatus = 0;  //aggiunto
            _OldExtStatusWord = 0;

            OldNlineaReal = -1;

            OldTabUt = -1;  //aggiunto
            OldRFeed = -1;
            _G43OldState = -1;
            _UsLimitsChanged = -1;

        }

        public GalmeNex.Gest.GestCommand GetCommand
        {
            get
            {
                return MyCommand;
            }
        }

        public GalmeNex.Gest.Director GetLink
        {
            get
            {
                return MyLink;
            }
        }
        public GalmeNex.Gest.FixedVar GetFixedVar
        {
            get
            {
                return MyFixedVar;
            }
        }
        public GalmeNex.Gest.LoadConfig GetLoadConfig
        {
            get
            {
                return MyConfig;
            }
        }

        /// <summary>
        /// Starting sets the timer and m_PrimaV. Stopping after a start raises ReqLoadCode and
        /// waits while pumping the message loop with Application.DoEvents, until Polling clears the
        /// flag or the timer is found disabled. Polling then returns without re-enabling the timer,
        /// so no poll is cut off halfway.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return TimerScanner.Enabled;
            }
            set
            {
                //true==run
                if (value == false)
                {
                    // The timer was never started through this setter, so it is simply disabled
                    // without waiting.
                    if (m_PrimaV == false)
                    {
                        TimerScanner.Enabled = false;
                        return;
                    }
                    ReqLoadCode = true;
                    while (ReqLoadCode)
                    {
                        if (!TimerScanner.Enabled)
                        {
                            break;
                        }
                        Application.DoEvents();
                    }
                    m_PrimaV = false;
                }
                else
                {
                    TimerScanner.Enabled = true;
                    m_PrimaV = true;
                }
            }
        }

        #region Button pannel events axis

        /// <summary>
        /// Returns the configured names of the axes whose enable status is false, in axis order, or
        /// null when every axis is enabled. The array grows by one for each hit: axes 1 and 3
        /// disabled give {NomiAssi[1], NomiAssi[3]}.
        /// </summary>
        public string[] GetAxisDisable
        {
            get
            {
                string[] AxisDisable;
                string[] AxisDisableTemp = null;
                AxisDisable = null;


                for (int k1 = 0; k1 < MyInterface.StatusCn.IsStatusEnableAxis.Length; k1++)
                {
                    //Se non abilitato...
                    if (!MyInterface.StatusCn.IsStatusEnableAxis[k1])
                    {
                        if (AxisDisable == null)
                        {
                            AxisDisable = new string[1];
                            AxisDisable[0] = GetLoadConfig.NomiAssi[k1];
                        }
                        else
                        {
                            AxisDisableTemp = (string[])AxisDisable.Clone();
                            AxisDisable = new string[AxisDisable.Length + 1];
                            AxisDisableTemp.CopyTo(AxisDisable, 0);
                            AxisDisable[AxisDisable.Length - 1] = GetLoadConfig.NomiAssi[k1];
                        }
                    }
                }
                return AxisDisable;
            }
        }

        /// <summary>
        /// Setting only queues the value; TestVperWrite writes it at the start of the next poll.
        /// The getter returns the last queued value, not the controller's.
        /// </summary>
        public int WriteVper
        {
            get { return m_ValueVper; }
            set
            {
                m_ValueVper = value;
                m_WriteVper = true;
            }
        }

        /// <summary>
        /// Same building pattern as GetAxisDisable, using the home status: names of the axes not
        /// yet homed, or null when all are homed.
        /// </summary>
        public string[] GetAxisNonHome
        {
            get
            {
                string[] AxisHome;
                string[] AxisHomeTemp = null;
                AxisHome = null;


                for (int k1 = 0; k1 < MyInterface.StatusCn.IsStatusHomeAxis.Length; k1++)
                {
                    //Se non in home...
                    if (!MyInterface.StatusCn.IsStatusHomeAxis[k1])
                    {
                        if (AxisHome == null)
                        {
                            AxisHome = new string[1];
                            AxisHome[0] = GetLoadConfig.NomiAssi[k1];
                        }
                        else
                        {
                            AxisHomeTemp = (string[])AxisHome.Clone();
                            AxisHome = new string[AxisHome.Length + 1];
                            AxisHomeTemp.CopyTo(AxisHome, 0);
                            AxisHome[AxisHome.Length - 1] = GetLoadConfig.NomiAssi[k1];
                        }
                    }
                }
                return AxisHome;
            }
        }

        #endregion


        /// <summary>
        /// Deferred: the next Polling calls GoEventOnCloseCom and returns without re-enabling the
        /// timer, so polling stops.
        /// </summary>
        public void CloseCom()
        {
            QueryClose = true;
        }

        /// <summary>
        /// Writes the queued value to AddrVper once; ReadVper in the same poll then reads it back
        /// and reports it if it differs.
        /// </summary>
        private void TestVperWrite()
        {
            if (!m_WriteVper)
                return;
            MyLink.WriteInt32.Invoke(MyFixedVar.AddrVper, m_ValueVper);
            m_WriteVper = false;
        }

        //POLLING STATUS
        //--------------------------------
        private void Polling(object sender, EventArgs e)
        {
            // The timer is disabled on entry so ticks cannot overlap while the reads run; only the
            // normal end of a poll, or a failure in demo mode, turns it back on.
            TimerScanner.Enabled = false;
            // Counted on every tick, including ticks that only close or stop.
            _CountSample++;

            if (QueryClose)
            {
                QueryClose = false;
                MyInterface.GoEventOnCloseCom();
            }
            else
            {
                //Reset Solo quote cambio Pezzo
                if (m_ResetOnlyQ)
                {
                    m_ResetOnlyQ = false;
                    M_ResetQuote();
                }

                // Stop request from Enabled arrived before this poll: the request is cleared and
                // the timer stays off.
                if (ReqLoadCode)
                {
                    ReqLoadCode = false;
                }
                else
                {
                    try
                    {
                        TestVperWrite();

                        // Zeros and offsets are read first; ReadOffsetTesta refreshes
                        // OldOffsetTesta, which GetRealValue adds into the relative positions
                        // computed by ReadQuoteT and ReadQuoteR.
                        ReadZeri();
                        ReadOffset();
                        ReadOffsetTesta();

                        ReadQuoteT();
                        ReadQuoteR();
                        ReadUserGeneric();
                        ReadIngVrt();


                        ReadDut();
                        ReadLut();

                        ReadNline();
                        ReadNlineReal();
                        ReadFeed();
                        ReadSpeed();
                        ReadVper();
                        ReadPiano();
                        // Status is read before ReadNewStartStop; with the old run/stop logic
                        // ReadStatus both raises run/stop edges and releases a delayed stop.
                        ReadStatus();
                        //New Callback
                        if (UseNewEventsRunStop)
                            ReadNewStartStop();
                        ReadTabUt();
                        ReadRFeed();
                        ReadG43State();
                        Read2ndLimits();
                        // The jog axis and multiplier are reported only when external jog is
                        // enabled in the CPU.
                        if (MyLink.MyCpu.EnableExtJog)
                        {
                            ReadExtJog();
                            ReadMoltVol();
                        }

                        // Enabled = false was called during this poll: the request is cleared and
                        // the timer stays off.
                        if (ReqLoadCode)
                        {
                            ReqLoadCode = false;
                            return;
                        }

                        CountTempo++;  //WP 3
                        TimerScanner.Enabled = true;

                    }
                    catch (Exception e1)
                    {
                        // In demo mode a failed read is ignored and polling continues.
                        if (MyLink.IsDemoVersion)
                        {
                            TimerScanner.Enabled = true;
                            return;
                        }

                        // Outside demo mode a failure is shown to the user and the link is closed;
                        // the timer stays disabled.
                        MessageBox.Show(e1.Message + "\nCHIUSURA APPLICAZIONE FORZATA\nE' COMUNQUE POSSIBILE SALVARE IL LAVORO PRIMA DI PREMERE IL PULSANTE OK..",
                            "FATAL ERROR !!!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        MyLink.Close();
                    }

                }
            }
        }

        //gestione in loaded
        private void ReadTabUt()
        {
            // Reports the selected tool table whenever the CPU's selection differs from the last
            // reported one; -1 from ResetEvent forces a report.
            if (OldTabUt != MyLink.MyCpu.SelectTab)
            {
                OldTabUt = MyLink.MyCpu.SelectTab;
                MyInterface.GoEventTabUtChanged(OldTabUt);
            }
        }
        private void ReadNline()
        {
            // Outside a run the cached line is set to -2 and nothing is read, so the first line of
            // the next run is always reported.
            if (MyInterface.StatusCn.IsStatusRun == false)
            {
                OldLine = -2;
                return;
            }

            // In real-simulation mode the line comes from the CPU's executing-line counter instead
            // of controller memory.
            int Nline;
            if (!GetLink.MyCpu.MyCpuCore.ModeRealSimulation)  //PR 2.6.64
                Nline = MyLink.ReadInt32.Invoke(MyFixedVar.AddrNumLinea);
            else
                Nline = MyLink.MyCpu.NlineaEsec;
            if (OldLine != Nline)
            {
                OldLine = Nline;
                // The line event is raised only when the CPU is not simulating ISO, or when real
                // simulation was requested.
                if (!MyLink.MyCpu.SimulaIso || MyLink.MyCpu.MyCpuCore.ModeRealSimulation)  //iso o richiesta emulazione iso
                    MyInterface.GoEventNlinea(Nline);

            }
        }
        private void ReadNlineReal()
        {
            // In real-simulation mode the interpolator's output line is reported on every poll
            // without comparing with the previous value.
            if (GetLink.MyCpu.MyCpuCore.ModeRealSimulation == true)
            {
                OldNlineaReal = MyLink.MyCpu.MyUsTimeCalc.CalcPxInterp._NlineOut;
                MyInterface.GoEventNlineaReal(OldNlineaReal);
                return;
            }

            if (MyInterface.StatusCn.IsStatusRun == false)
            {
                OldNlineaReal = -2;
                return;
            }
            // Otherwise reported only on a change, so -2 set while stopped forces the first report
            // of a run.
            if (OldNlineaReal != MyLink.MyCpu.NlineaRealEsec)
            {
                OldNlineaReal = MyLink.MyCpu.NlineaRealEsec;
                MyInterface.GoEventNlineaReal(OldNlineaReal);
            }
        }

        private void ReadDut()
        {
            // Reads the tool diameter and reports it only when it differs from the last value
            // sent; ReadLut, ReadFeed, ReadSpeed, ReadVper and ReadPiano follow the same pattern
            // with their own addresses and events.
            int Temp = MyLink.ReadInt32.Invoke(MyFixedVar.DiametroUtensile);
            if (OldDiam != Temp)
            {
                OldDiam = Temp;
                MyInterface.GoEventDiamUt(Temp);
            }
        }
        private void ReadLut()
        {
            int Temp = MyLink.ReadInt32.Invoke(MyFixedVar.LungezzaUtensile);
            if (OldLenUt != Temp)
            {
                OldLenUt = Temp;
                MyInterface.GoEventLenUt(Temp);
            }
        }

        private void ReadFeed()
        {
            int Temp = MyLink.ReadInt32.Invoke(MyFixedVar.AddrFeed);
            if (OldFeed != Temp)
            {
                OldFeed = Temp;
                MyInterface.GoEventFeed(Temp);
            }
        }

        private void ReadSpeed()
        {
            int Temp = MyLink.ReadInt32.Invoke(MyFixedVar.AddrSpeed);
            if (OldSpeed != Temp)
            {
                OldSpeed = Temp;
                MyInterface.GoEventSpeed(Temp);
            }
        }
        private void ReadVper()
        {
            int Temp = MyLink.ReadInt32.Invoke(MyFixedVar.AddrVper);
            if (OldVper != Temp)
            {
                OldVper = Temp;
                MyInterface.GoEventVper(Temp);
            }
        }

        private void ReadExtJog()
        {
            // The previous value is updated before the range check, so an out-of-range selection
            // is ignored once and not retried until AxisSelect changes again.
            if (OldAxisSelect != AxisSelect)
            {
                OldAxisSelect = AxisSelect;
                if (AxisSelect >= GetLoadConfig.Nassi || AxisSelect < 0)
                    return;
                MyInterface.GoEventAxisJogChanged(AxisSelect);
            }
        }

        private void ReadMoltVol()
        {
            if (OldMoltVol != MoltVol)
            {
                OldMoltVol = MoltVol;
                MyInterface.GoEventMoltVolChanged(MoltVol);
            }
        }


        private void ReadPiano()
        {
            int Temp = MyLink.ReadInt32.Invoke(MyFixedVar.AddrPianoLav);
            if (OldPiano != Temp)
            {
                OldPiano = Temp;
                MyInterface.GoEventPiano(Temp);
            }
        }

        /// <summary>
        /// -1 is neither 0 nor 1, so the first call with a subscriber always reports.
        /// </summary>
        private int _UsLimitsChanged = -1;
        /// <summary>
        /// The state is 1 when the host flag or either limit-swap flag is set. Without a subscriber
        /// the state is not tracked, so assigning the callback later reports the current state
        /// once.
        /// </summary>
        private void Read2ndLimits()
        {
            if (GoEvent2ndLimitsActivate == null)
                return;
            int NewState = 0;
            if (_ExtLimits || GetLink.MyCpu.ScambioLimitiNegativi ||
            GetLink.MyCpu.ScambioLimitiPositivi)
            {
                NewState = 1;
            }
            if (_UsLimitsChanged != NewState)
            {
                bool State = false;
                if (NewState == 1)
                    State = true;
                GoEvent2ndLimitsActivate(State);
                _UsLimitsChanged = NewState;
            }
        }
        private int _G43OldState = -1;
        /// <summary>
        /// Tracks G43 correction as 0 or 1 and passes the CPU flag itself to the callback only when
        /// it changes.
        /// </summary>
        private void ReadG43State()
        {
            if (GoEventG43 == null)
                return;
            int NewState = 0;
            if (GetLink.MyCpu.AttivaCorrG43)
                NewState = 1;
            if (_G43OldState != NewState)
            {
                GoEventG43(GetLink.MyCpu.AttivaCorrG43);
                _G43OldState = NewState;
            }
        }

        /// <summary>
        /// Real feed is reported only when enabled in the configuration and a callback is assigned;
        /// while either is missing OldRFeed keeps its value.
        /// </summary>
        private void ReadRFeed()
        {
            if (!GetLoadConfig.EnableRealFeed)
                return;

            if (GoEventRealFeed != null)
            {
                if (OldRFeed != TempRFeed)
                {
                    GoEventRealFeed(TempRFeed);
                    OldRFeed = TempRFeed;
                }
            }

        }

        /// <summary>
        /// Public, but Polling also calls it on every tick.
        /// </summary>
        public void ReadStatus()
        {
            if (!UseNewEventsRunStop)
            {
                //PR 2.4.3 TEST
                if (_DelayStop)
                {
                    // With the old run/stop logic a stop held back by ProcessStatus is released
                    // here. Example: run rises and _CountSample is reset to 0, the stop is seen
                    // when the count is 3, so it is delayed; it is reported on the poll where the
                    // count reaches 6.
                    if (_CountSample > 5)
                    {
                        _DelayStop = false;
                        PreviusRun = false;
                        MyInterface.GoEventRunStop(0, MyLink.MyCpu.ActualCpu);
                        if (MyLink.MyCpu.ActualCpu == 0)
                            OldLine = -2;
                    }
                }
            }

            try
            {
                // ProcessStatus runs with OldStatus still holding the previous word, and OldStatus
                // is replaced only afterwards.
                int status = MyLink.ReadInt32.Invoke(MyFixedVar.AddrStatus);
                if (OldStatus != status)
                {
                    ProcessStatus(status);
                    OldStatus = status;
                }
                // A runtime error flagged by the CPU is consumed here and reported as error 1,
                // whether or not the status word changed.
                if (MyLink.MyCpu.IsRunTimeError)
                {
                    MyLink.MyCpu.IsRunTimeError = false;
                    MyInterface.GoEventError(1);
                }
            }
            catch
            {
            }
            // Runs even when reading the status word failed, since that failure is swallowed
            // above.
            ReadExtStatus();
        }

        private void ReadExtStatus()
        {
            // A zero StringHmessage value in the CPU's fixed memory turns off function-key
            // reporting.
            if (GetLink.MyCpu.MyFixed.StringHmessage == 0)
                return;

            if (_OldExtStatusWord != ExtStatusWord)
            {
                _ProcessExtStatus();
                _OldExtStatusWord = ExtStatusWord;
            }
        }

        /// <summary>
        /// For each of the four key bits, a difference between the new and old word calls
        /// MyKeyHFPress with true when the bit is now set and false when cleared, plus the key
        /// number 1 to 4.
        /// </summary>
        private void _ProcessExtStatus()
        {
            int Mask = ExtStatusWord & BIT_KEY_F1;
            int Mask1 = _OldExtStatusWord & BIT_KEY_F1;

            if (Mask != Mask1)
            {
                bool Value = false;
                if (Mask != 0)
                    Value = true;
                if (MyKeyHFPress != null)
                    MyKeyHFPress(Value, 1);
            }

            Mask = ExtStatusWord & BIT_KEY_F2;
            Mask1 = _OldExtStatusWord & BIT_KEY_F2;


            if (Mask != Mask1)
            {
                bool Value = false;
                if (Mask != 0)
                    Value = true;
                if (MyKeyHFPress != null)
                    MyKeyHFPress(Value, 2);
            }

            Mask = ExtStatusWord & BIT_KEY_F3;
            Mask1 = _OldExtStatusWord & BIT_KEY_F3;

            if (Mask != Mask1)
            {
                bool Value = false;
                if (Mask != 0)
                    Value = true;
                if (MyKeyHFPress != null)
                    MyKeyHFPress(Value, 3);
            }

            Mask = ExtStatusWord & BIT_KEY_F4;
            Mask1 = _OldExtStatusWord & BIT_KEY_F4;

            if (Mask != Mask1)
            {
                bool Value = false;
                if (Mask != 0)
                    Value = true;
                if (MyKeyHFPress != null)
                    MyKeyHFPress(Value, 4);
            }


        }


        /// <summary>
        /// Sets or clears bit Nbit, counted from 1, in a copy of the given word and returns it;
        /// BIT_RUNSTOP (1) as Nbit gives mask 1 &lt;&lt; 0 = 1, the run bit itself.
        /// </summary>
        private int SetBitOldStatus(int Nbit, bool Value, int _OldStatus)
        {
            int Bit;
            Bit = 1;
            Bit = Bit << (Nbit - 1);
            int Dword;
            Dword = _OldStatus;

            if (Value)
                Dword = Dword | Bit;
            else
                Dword = Dword & (~Bit);

            _OldStatus = Dword;
            return _OldStatus;
        }

        private void ReadNewStartStop()
        {
            // -1 means the CPU's event buffer is empty; at most one queued event is reported per
            // poll.
            int Evento = MyLink.MyCpu._ReadBufferEvents();
            if (Evento != -1)
            {
                PreviusRun = false;
                MyInterface.GoEventRunStop(Evento, MyLink.MyCpu.ActualCpu);
                if (MyLink.MyCpu.ActualCpu == 0)
                    OldLine = -2;
            }
        }

        /// <summary>
        /// Edge detection: each masked bit of the new word is compared with the same bit of
        /// OldStatus and the masked value, 0 or the bit itself, is passed to its event.
        /// </summary>
        private void ProcessStatus(int ActualStatus)
        {
            int Mask, Mask1;

            if (ForceRunEvent)
                ForceRunEvent = false;


            if (!UseNewEventsRunStop)
            {
                // Forced stop: the run bit is cleared in the controller, the word is read again
                // and the run bit cleared in OldStatus, so the edge check below sees no further
                // run change for it.
                if (ForceEndEvent)
                {
                    GetLink.MyCpu.SetBitStatus(BIT_RUNSTOP, false);
                    ActualStatus = MyLink.ReadInt32.Invoke(MyFixedVar.AddrStatus);
                    OldStatus = SetBitOldStatus(BIT_RUNSTOP, false, OldStatus);
                    PreviusRun = false;
                    MyInterface.GoEventRunStop(0, MyLink.MyCpu.ActualCpu);
                    if (MyLink.MyCpu.ActualCpu == 0)
                        OldLine = -2;
                    ForceEndEvent = false;
                }

                // A rising run bit resets the sample count. A falling bit fewer than five samples
                // after it is held in _DelayStop for ReadStatus to report later; a fall at count 5
                // or later is reported at once.
                Mask = ActualStatus & BIT_RUNSTOP;
                Mask1 = OldStatus & BIT_RUNSTOP;


                //PR 2.4.3 TEST
                if (Mask != Mask1)
                {
                    bool EvoData = true;
                    if (Mask == BIT_RUNSTOP)
                    {
                        _CountSample = 0;
                        _DelayStop = false;
                    }
                    else
                    {
                        if (_CountSample < 5)
                        {
                            EvoData = false;
                            _DelayStop = true;
                        }
                    }

                    if (EvoData)
                    {
                        PreviusRun = false;
                        MyInterface.GoEventRunStop(Mask, MyLink.MyCpu.ActualCpu);
                        if (MyLink.MyCpu.ActualCpu == 0)
                            OldLine = -2;
                    }
                }
            }

            Mask = ActualStatus & BIT_ERROR;
            Mask1 = OldStatus & BIT_ERROR;

            if (Mask != Mask1)
                MyInterface.GoEventError(Mask);

            Mask = ActualStatus & BIT_MOVE;
            Mask1 = OldStatus & BIT_MOVE;

            if (Mask != Mask1)
                MyInterface.GoEventMove(Mask);

            Mask = ActualStatus & BIT_PAUSE;
            Mask1 = OldStatus & BIT_PAUSE;

            // The pause event also carries the pause code and the current line number, both read
            // from the controller at the moment of the edge.
            if (Mask != Mask1)
                MyInterface.GoEventPause(Mask, MyLink.ReadInt32.Invoke(MyFixedVar.AddrCodePause), MyLink.ReadInt32.Invoke(MyFixedVar.AddrNumLinea));


            Mask = ActualStatus & BIT_EXTRUN;
            Mask1 = OldStatus & BIT_EXTRUN;

            if (Mask != Mask1)
                MyInterface.GoEventExtRun(Mask);

            Mask = ActualStatus & BIT_POTVPER;
            Mask1 = OldStatus & BIT_POTVPER;

            if (Mask != Mask1)
                MyInterface.GoEventPotVper(Mask);

            Mask = ActualStatus & BIT_STEPMODE;
            Mask1 = OldStatus & BIT_STEPMODE;

            if (Mask != Mask1)
                MyInterface.GoEventStepMode(Mask);

            Mask = ActualStatus & BIT_ABSREL;
            Mask1 = OldStatus & BIT_ABSREL;

            if (Mask != Mask1)
                MyInterface.GoEventAbsRel(Mask);

            Mask = ActualStatus & BIT_M_IN_CORSO;
            Mask1 = OldStatus & BIT_M_IN_CORSO;

            if (Mask != Mask1)
                MyInterface.GoEventMexecute(Mask);

            Mask = ActualStatus & BIT_EXTSTOP;
            Mask1 = OldStatus & BIT_EXTSTOP;

            if (Mask != Mask1)
                MyInterface.GoEventExtStop(Mask);

            Mask = ActualStatus & BIT_EXTPAUSE;
            Mask1 = OldStatus & BIT_EXTPAUSE;

            if (Mask != Mask1)
                MyInterface.GoEventExtPause(Mask);

            Mask = ActualStatus & BIT_ACQOK;
            Mask1 = OldStatus & BIT_ACQOK;

            if (Mask != Mask1)
                MyInterface.GoEventAcqOk(Mask);




            // Per-axis home and enable bits are checked last, still against the previous status
            // word.
            HomeAxis(ActualStatus);

            EnabledAxis(ActualStatus);




        }

        /// <summary>
        /// Walks one bit per configured axis starting at BIT_HOMEX: with three axes it tests 16384,
        /// 32768 and 65536 and reports each axis whose bit changed.
        /// </summary>
        private void HomeAxis(int ActualStatus)
        {
            uint mask, mask1;
            uint Bit = (uint)BIT_HOMEX;

            for (int k1 = 0; k1 < MyConfig.Nassi; k1++)
            {
                mask = (uint)ActualStatus & Bit;
                mask1 = (uint)OldStatus & Bit;

                if (mask != mask1)
                    MyInterface.GoEventHome(mask, k1);

                Bit <<= 1;
            }
        }

        /// <summary>
        /// Same walk from BIT_ENABLEX; the uint cast keeps bit 31, reached by the ninth axis, from
        /// being treated as a sign.
        /// </summary>
        private void EnabledAxis(int ActualStatus)
        {
            uint mask, mask1;
            uint Bit = (uint)BIT_ENABLEX;

            for (int k1 = 0; k1 < MyConfig.Nassi; k1++)
            {
                mask = (uint)ActualStatus & Bit;
                mask1 = (uint)OldStatus & Bit;

                if (mask != mask1)
                    MyInterface.GoEventEnabled(mask, k1);

                Bit <<= 1;
            }
        }

        /// <summary>
        /// Reads theoretical or real positions and returns both in user units. Rel subtracts the
        /// axis zero, the cached head offset and the axis offset before scaling. Example with
        /// ResQuote 1000: raw 125000, zero 20000, head offset 0, offset 5000 gives Abs 125.0 and
        /// Rel 100.0.
        /// </summary>
        public void GetQuoteAxis(out double[] Abs, out double[] Rel, bool Teoric)
        {
            int[] Temp;
            if (Teoric)
                Temp = MyLink.ReadInt32Memory.Invoke(MyFixedVar.AddrQuoteTeoriche, MyConfig.Nassi);
            else
                Temp = MyLink.ReadInt32Memory.Invoke(MyFixedVar.AddrQuoteReali, MyConfig.Nassi);

            Abs = new double[Temp.Length];
            Rel = new double[Temp.Length];

            for (int k1 = 0; k1 < MyConfig.Nassi; k1++)
            {
                Abs[k1] = RotativeAdapt(Temp[k1], k1);
                Abs[k1] /= (double)GetLink.MyCpu.ResQuote;
                Rel[k1] = RotativeAdapt(Temp[k1] - GetLink.MyCpu.ZeriAsse(k1) - this.OldOffsetTesta[k1] -
                    GetLink.MyCpu.OffsetAsse(k1), k1);
                Rel[k1] /= (double)GetLink.MyCpu.ResQuote;
            }

        }

        /// <summary>
        /// Sum removed from a raw position to get the relative one: the G43 tool length, plus the
        /// axis zero and offset each only when enabled and not suspended, plus the cached head
        /// offset only when a head is selected (SelectHd not -1) and not suspended.
        /// </summary>
        private int GetRealValue(int Index)
        {
            int Rt;
            Rt = GetLink.MyCpu.GetLenUtG43(Index);

            if (GetLink.MyCpu.AbilitaZeri && !GetLink.MyCpu.SospendiZeriInterno)
            {
                Rt += GetLink.MyCpu.ZeriAsse(Index);
            }
            if (GetLink.MyCpu.AbilitaOffset && !GetLink.MyCpu.SospendiOffsetInterno)
            {
                Rt += GetLink.MyCpu.OffsetAsse(Index);
            }
            if (GetLink.MyCpu.SelectHd != -1 && !GetLink.MyCpu.SospendiOffsetTestaInterno)
            {
                Rt += this.OldOffsetTesta[Index];
            }
            return Rt;
        }

        /// <summary>
        /// Builds a change mask with one bit per axis: bit k is set when axis k's raw theoretical
        /// position differs from the cached one, so changes on axes 0 and 2 give mask 5. All axes
        /// are still passed in MaskQ and MaskQ1, and the event is raised only when some bit is set.
        /// Any exception is swallowed.
        /// </summary>
        private void ReadQuoteT()
        {
            try
            {
                int Mask = 1;
                int TempMask = 0;

                // In real-simulation mode positions come from the time calculator instead of
                // controller memory.
                if (!GetLink.MyCpu.MyCpuCore.ModeRealSimulation)  //PR2.6.64
                    TempQuote = MyLink.ReadInt32Memory.Invoke(MyFixedVar.AddrQuoteTeoriche, MyConfig.Nassi);
                else
                    TempQuote = MyLink.MyCpu.MyUsTimeCalc.ReadQuote(MyConfig.Nassi);


                for (int k1 = 0; k1 < MyConfig.Nassi; k1++)
                {
                    MaskQ[k1] = RotativeAdapt(TempQuote[k1], k1);
                    MaskQ1[k1] = RotativeAdapt((TempQuote[k1] - GetRealValue(k1)), k1);

                    if (OldQuoteTeoriche[k1] != TempQuote[k1])
                    {
                        OldQuoteTeoriche[k1] = TempQuote[k1];
                        TempMask |= Mask;
                    }
                    Mask <<= 1;

                }

                if (TempMask != 0)
                    MyInterface.GoEventQuotaT(MaskQ, MaskQ1, TempMask, OldQuoteReali);

            }
            catch { }

        }

        /// <summary>
        /// Non-rotary axes are returned unchanged. Rotary positions are converted to units, reduced
        /// by CalcMod360 and scaled back; the int cast truncates toward zero, so a product of
        /// 10000.9 becomes 10000.
        /// </summary>
        private int RotativeAdapt(int Quota, int IndexAxis)
        {
            if (MyConfig.GetAssiRotativi[IndexAxis] == 0)
                return Quota;

            double QuotaTemp = Quota;
            QuotaTemp /= (double)MyLink.MyCpu.ResQuote;
            QuotaTemp = MyLink.MyCpu.MyGestGcode.CalcMod360(QuotaTemp);
            QuotaTemp *= (double)MyLink.MyCpu.ResQuote;

            return (int)QuotaTemp;
        }

        /// <summary>
        /// MaskQu receives only the changed words, so entries for unchanged words keep values from
        /// earlier polls; the change mask tells which entries are new.
        /// </summary>
        private void ReadUserGeneric()
        {
            int Mask = 1;
            int TempMask = 0;
            if (MyConfig.UserGeneric == 0)
                return;
            TempGeneric = MyLink.ReadInt32Memory.Invoke(MyFixedVar.AddrGeneric, MyConfig.UserGeneric);


            for (int k1 = 0; k1 < MyConfig.UserGeneric; k1++)
            {
                if (OldUserGeneric[k1] != TempGeneric[k1])
                {
                    OldUserGeneric[k1] = TempGeneric[k1];
                    TempMask |= Mask;
                    MaskQu[k1] = TempGeneric[k1];
                }
                Mask <<= 1;

            }

            if (TempMask != 0)
                MyInterface.GoEventUser(MaskQu, TempMask);
        }

        /// <summary>
        /// Same change mask as ReadQuoteT for real positions; MaskQ and MaskQ1 are the same arrays
        /// ReadQuoteT filled, so their contents are replaced here.
        /// </summary>
        private void ReadQuoteR()
        {
            try
            {
                int Mask = 1;
                int TempMask = 0;

                // A zero address means real positions are not configured, and the read is skipped.
                if (MyFixedVar.AddrQuoteReali == 0)  //euristica x evitare il blocco se c'è un errore di configurazione
                    return;

                TempQuote = MyLink.ReadInt32Memory.Invoke(MyFixedVar.AddrQuoteReali, MyConfig.Nassi);
                for (int k1 = 0; k1 < MyConfig.Nassi; k1++)
                {
                    MaskQ[k1] = RotativeAdapt(TempQuote[k1], k1);
                    MaskQ1[k1] = RotativeAdapt((TempQuote[k1] - GetRealValue(k1)), k1);
                    if (OldQuoteReali[k1] != TempQuote[k1])
                    {
                        OldQuoteReali[k1] = TempQuote[k1];
                        TempMask |= Mask;
                    }
                    Mask <<= 1;
                }
                if (TempMask != 0)
                    MyInterface.GoEventQuotaR(MaskQ, MaskQ1, TempMask, OldQuoteReali);
            }
            catch { }

        }

        /// <summary>
        /// Reads the input words and reports only the configured inputs, numbered from 1, whose bit
        /// changed, together with their new states.
        /// </summary>
        private void ReadIngVrt()
        {
            if (MyConfig.GruppiInput == 0)
                return;

            int Idx, TempMask, i1;
            int[] Index = null;
            int[] Idx1;
            bool[] Status = null;

            TempIngVrt = MyLink.ReadInt32Memory.Invoke(MyFixedVar.AddrIngVrt, MyConfig.GruppiInput);
            try
            {
                for (int K1 = 0; K1 < MyConfig.ReadInput.Length; K1++)
                {
                    // Input n lives in word (n-1)/32 at bit ((n-1) mod 32): input 40 gives word 1
                    // and mask 1 << 7 = 128; input 32 gives word 0 and mask 1 << 31.
                    Idx = (MyConfig.ReadInput[K1] - 1) / 32;
                    TempMask = 1;
                    i1 = MyConfig.ReadInput[K1];
                    while (true)
                    {
                        if (i1 <= 32)
                            break;

                        i1 -= 32;
                    }

                    TempMask <<= (i1 - 1);
                    if ((TempIngVrt[Idx] & TempMask) != (OldIngVrt[Idx] & TempMask))
                    {
                        if (Index == null)
                        {
                            Index = new int[1];
                            Status = new bool[1];
                        }
                        else
                        {
                            // Both result arrays grow by one for each changed input, keeping the
                            // inputs in configuration order.
                            Idx1 = new Int32[Index.Length];   //riallocazione vettore+1
                            Index.CopyTo(Idx1, 0);
                            Index = new Int32[Index.Length + 1];
                            Idx1.CopyTo(Index, 0);
                            bool[] B1 = new bool[Status.Length];
                            Status.CopyTo(B1, 0);
                            Status = new bool[Status.Length + 1];
                            B1.CopyTo(Status, 0);
                        }
                        Index[Index.Length - 1] = MyConfig.ReadInput[K1];
                        if ((TempIngVrt[Idx] & TempMask) == 0)
                            Status[Index.Length - 1] = false;
                        else
                            Status[Index.Length - 1] = true;
                    }
                }

                // The copy covers every group, not only the configured inputs, and happens after
                // the scan so all comparisons in this poll use the same previous words.
                for (int k1 = 0; k1 < MyConfig.GruppiInput; k1++)
                    OldIngVrt[k1] = TempIngVrt[k1];

                if (Index != null)
                    MyInterface.GoEventInput(Index, Status);
            }
            catch { }
        }

        /// <summary>
        /// An axis is re-sent when its zero changed or when the suspension flag changed since the
        /// last poll; while suspended the value sent is 0. The flag is saved after the loop so
        /// every axis sees the same transition. ReadOffset and ReadOffsetTesta work the same way.
        /// </summary>
        private void ReadZeri()
        {
            TempQuote = MyLink.ReadInt32Memory.Invoke(MyFixedVar.AddrZeri, MyConfig.Nassi);
            for (int k1 = 0; k1 < MyConfig.Nassi; k1++)
            {
                if ((OldZeri[k1] != TempQuote[k1]) || (OldSospZeri != MyLink.MyCpu.SospendiZeriInterno))
                {
                    OldZeri[k1] = TempQuote[k1];
                    if (MyLink.MyCpu.SospendiZeriInterno)
                        MyInterface.GoEventZeri(0, k1);
                    else
                        MyInterface.GoEventZeri(TempQuote[k1], k1);
                }
            }
            OldSospZeri = MyLink.MyCpu.SospendiZeriInterno;
        }

        private void ReadOffset()
        {
            TempQuote = MyLink.ReadInt32Memory.Invoke(MyFixedVar.AddrOffset, MyConfig.Nassi);
            for (int k1 = 0; k1 < MyConfig.Nassi; k1++)
            {
                if ((OldOffset[k1] != TempQuote[k1]) || (OldSospOffset != MyLink.MyCpu.SospendiOffsetInterno))
                {
                    OldOffset[k1] = TempQuote[k1];
                    if (MyLink.MyCpu.SospendiOffsetInterno)
                        MyInterface.GoEventOffset(0, k1);
                    else
                        MyInterface.GoEventOffset(TempQuote[k1], k1);
                }
            }
            OldSospOffset = MyLink.MyCpu.SospendiOffsetInterno;
        }

        private void ReadOffsetTesta()
        {
            TempQuote = MyLink.ReadInt32Memory.Invoke(MyFixedVar.AddrOffsetTesta, MyConfig.Nassi);
            for (int k1 = 0; k1 < MyConfig.Nassi; k1++)
            {
                if ((OldOffsetTesta[k1] != TempQuote[k1]) || (OldSospTesta != MyLink.MyCpu.SospendiOffsetTestaInterno))
                {
                    OldOffsetTesta[k1] = TempQuote[k1];
                    if (MyLink.MyCpu.SospendiOffsetTestaInterno)
                        MyInterface.GoEventOffsetTesta(0, k1);
                    else
                        MyInterface.GoEventOffsetTesta(TempQuote[k1], k1);
                }
            }
            OldSospTesta = MyLink.MyCpu.SospendiOffsetTestaInterno;
        }

        public int IndexCn
        {
            get
            {
                return IndexSystem;
            }
        }

        /// <summary>
        /// The getter returns the configured string, not the last value set. "ETH" and "ETHFAST"
        /// select Ethernet with fast mode off and on; "RS232" selects serial; any other string
        /// changes nothing.
        /// </summary>
        public string TypeCom
        {
            get
            {
                return MyConfig.GetComType;
            }
            set
            {
                switch (value)
                {
                    case "ETH":
                        MyLink.PortType = Link.TpcCon.ETHERNET;
                        EthFastMode = false;
                        break;
                    case "ETHFAST":
                        MyLink.PortType = Link.TpcCon.ETHERNET;
                        EthFastMode = true;
                        break;
                    case "RS232":
                        MyLink.PortType = Link.TpcCon.RS232;
                        EthFastMode = false;
                        break;
                }
            }
        }

        /// <summary>
        /// Any connection failure is rethrown as a new Exception carrying only the original
        /// message.
        /// </summary>
        public void Connect()
        {
            try
            {
                MyLink.Connect();

            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Resets the program address and selects the target CPU, then copies the code into that
        /// CPU's preallocated CodeMem. Only CPU 0 records its code size in NumberOfBytesCode.
        /// </summary>
        public void LoadCode(IList<byte> CodeOut, int Process)
        {

            MyFixedVar.AddrProg = 0;
            MyLink.MyCpu.SetCpuLoad = Process;  //Indica il CPU da riferimento



            try
            {
                CodeOut.CopyTo(MyLink.MyCpu.VarCpu[Process].CodeMem, 0);
                if (Process == 0) NumberOfBytesCode = CodeOut.Count;
            }
            catch
            {
                // Raised when the code does not fit or the target array is missing; the message
                // reports the requested byte count and loading continues without the code.
                MessageError("No Memory configured... Request " + CodeOut.Count.ToString());
            }

        }

    }

}

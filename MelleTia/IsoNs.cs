/*
 * Wraps one numerical control: the constructor creates a set of helper objects, each given a back
 * reference to this instance. SetCn then builds the Master connection and the ISO code compiler
 * for the chosen controller; MyMaster and NewComp stay null until that call, so compiling, loading
 * and running must come after it. The compile methods first copy macro addresses from the loaded
 * configuration into the compiler, compile, and turn the compiler's errors into ErrorCompiler
 * values. LoadCode hands the compiled bytes to the Master, and GoProgram starts them from address
 * 0. Status changes arrive through the public GoEventX methods: they update StatusCn flags, then
 * call a replaceable delegate whose default raises the matching event on the thread captured at
 * construction.
 */
using Compiler;
using GalmeNex;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using System.ComponentModel;

namespace MelleTia
{
    /// <summary>
    /// Owns every helper object and the event surface for one controller; the helpers reach the
    /// Master, the compiler and the status flags through the properties of this instance.
    /// </summary>
    public class IsoNs : Component
    {


        /// <summary>
        /// Written only by CompileFromBlock or by a caller through LastFileCompiled; CompileFileIso
        /// and CompileFromFile leave it as it was.
        /// </summary>
        private string m_LastFileCompiled;
        // Funzioni di configurazione
        public LanguageCs MyLanguage;
        /// <summary>
        /// Configuration helper, built in the constructor before SetCn, so it exists even when no
        /// controller has been chosen.
        /// </summary>
        private ConfigCs m_Config;
        /// <summary>
        /// Created in the constructor and exposed read-only through SaveVar.
        /// </summary>
        private SaveVarCs m_SaveVar;

        /// <summary>
        /// Holds the volatile flags (m_Run, m_Error, m_Move, m_Pause and others) that the GoEventX
        /// methods write just before their event goes out. Its per-axis arrays are sized in
        /// InstanzClass.
        /// </summary>
        private StatusCnCs m_StatusCn;

        /// <summary>
        /// Created once in the constructor and returned by VarIsoNs.
        /// </summary>
        private VariabiliCs m_VarIsoNs;

        /// <summary>
        /// Created once in the constructor and returned by CnError.
        /// </summary>
        private CnErrorCs m_CnError;

        /// <summary>
        /// Created once in the constructor and returned by ZeroPezzo.
        /// </summary>
        private ZeroPezzoCs m_ZeroPezzo;

        //IL MASTER
        private Master m_MyMaster;
        // Compilatore di codice ISO
        private CodeIsoNs m_NewComp;

        // salvo parametri macro
        private int msave_AddrMendProgram;
        /// <summary>
        /// These fields, together with msave_AddrMendProgram, hold a snapshot of the compiler's
        /// eight macro addresses. SaveParCompiler fills them and RestoreParCompiler writes them
        /// back. Only msave_CodeOut is cleared after a restore, so these keep their last values.
        /// </summary>
        private int msave_AddrMerror;
        /// <summary>
        /// Saved copy of NewComp.AddrMgoBlock.
        /// </summary>
        private int msave_AddrMgoBlock;
        /// <summary>
        /// Saved copy of NewComp.AddrMgoPause.
        /// </summary>
        private int msave_AddrMgoPause;
        /// <summary>
        /// Saved copy of NewComp.AddrMgoRetrace.
        /// </summary>
        private int msave_AddrMgoRetrace;
        /// <summary>
        /// Saved copy of NewComp.AddrMpause.
        /// </summary>
        private int msave_AddrMpause;
        /// <summary>
        /// Saved copy of NewComp.AddrMstartProgram.
        /// </summary>
        private int msave_AddrMstartProgram;
        /// <summary>
        /// Saved copy of NewComp.AddrMstop.
        /// </summary>
        private int msave_AddrMstop;

        /// <summary>
        /// The snapshot stores the same string[] references the compiler holds, not copies of the
        /// arrays. Changing an element of one of those arrays in the compiler therefore also
        /// changes the snapshot.
        /// </summary>
        private List<string[]> msave_ListDefine = new List<string[]>();
        /// <summary>
        /// Snapshot of NewComp.VarDeclare. It is cleared and refilled on each SaveParCompiler, so
        /// it never accumulates entries from earlier saves.
        /// </summary>
        private IList<string> msave_VarDeclare = new List<string>();
        /// <summary>
        /// Snapshot of NewComp.VarDeclareSpec, kept the same way as msave_VarDeclare.
        /// </summary>
        private IList<string> msave_VarDeclareSpec = new List<string>();
        /// <summary>
        /// Null means there is nothing to restore. RestoreParCompiler checks this field first and
        /// sets it back to null after use, so one save allows one restore. A save made while the
        /// compiler has no output leaves an earlier snapshot's bytes here.
        /// </summary>
        private byte[] msave_CodeOut;

        // Funzioni di run programma
        private RetraceCs m_Retrace;
        /// <summary>
        /// Program-run helper, created in the constructor with a back reference and returned by
        /// ProgramRun.
        /// </summary>
        private RunCs m_ProgramRun;
        /// <summary>
        /// Simulation helper, returned by Simula.
        /// </summary>
        private SimulCs m_Simula;

        /// <summary>
        /// Returned by GestFunzMHM.
        /// </summary>
        private MhMCs m_GestFunzMHM;

        /// <summary>
        /// Jog helper; SetCn writes its FeedAxis after building the Master.
        /// </summary>
        private JogCs m_JogAxis;
        /// <summary>
        /// Returned by BreakPoint.
        /// </summary>
        private BreakPointCs m_BreakPoint;
        /// <summary>
        /// Returned by Homing.
        /// </summary>
        private HomingCs m_Homing;
        /// <summary>
        /// Returned by Param.
        /// </summary>
        private ParamCs m_Parametri;
        /// <summary>
        /// Returned by ParamUserGeneric, a property whose name differs from this field's.
        /// </summary>
        private UserGenericCs m_UserGneric;
        /// <summary>
        /// Returned by CnIO.
        /// </summary>
        private IOcs m_CnIO;

        /// <summary>
        /// Created last among the helpers, just before the delegate defaults are set.
        /// </summary>
        private RemoteCs m_Remote;

        // Classe Esegui Mto
        private ExecuteMcs m_ExecuteMtoCn;

        // Classe Esegui Acquisisci Sensore
        private AcqCs m_AcqSens;

        //Quote Diam Len NLINEA FEED SPEED VPER PIANO
        private ParTabUtHdCs m_ParTabUtHd;

        // Gestione della Sincronizzazione Context 
        private SynchronizationContext mContext;

        /// <summary>
        /// Construct this on the thread that should receive events, because every default event
        /// delegate posts to the context captured here. If SynchronizationContext.Current is null,
        /// for example on a thread with no message loop, the first event sent through it throws
        /// NullReferenceException. The helpers get this reference while MyMaster and NewComp are
        /// still null.
        /// </summary>
        public IsoNs()
        {
            // Cattura il Thread Chiamante
            mContext = SynchronizationContext.Current;
            // Crea le istanze delle classi utente

            m_Retrace = new RetraceCs(this);

            // The helpers are all built from the same back reference; their construction order is
            // the order of the lines below.
            m_ProgramRun = new RunCs(this);

            m_Simula = new SimulCs(this);
     
            m_GestFunzMHM = new MhMCs(this);

            m_JogAxis = new JogCs(this);

            m_BreakPoint = new BreakPointCs(this);

            m_Homing = new HomingCs(this);

            m_ZeroPezzo = new ZeroPezzoCs(this);

            m_Parametri = new ParamCs(this);

            m_UserGneric = new UserGenericCs(this);

            m_CnIO = new IOcs(this);



            m_ExecuteMtoCn = new ExecuteMcs(this);

            m_CnError = new CnErrorCs(this);

            m_Config = new ConfigCs(this);

            m_VarIsoNs = new VariabiliCs(this);

            m_StatusCn = new StatusCnCs(this);

            m_AcqSens = new AcqCs(this);

            m_SaveVar = new SaveVarCs(this);

            m_ParTabUtHd = new ParTabUtHdCs(this);
            // The language helper is the only one built without a back reference, and its field is
            // public rather than behind a getter.
            MyLanguage = new LanguageCs();

            m_Remote = new RemoteCs(this);

            // The delegate fields start out null, and every GoEventX method calls one without a
            // null check, so this must run before any event can arrive.
            SetDelagateDefault();
        }

        /// <summary>
        /// Points each public MyGoEventX delegate, and MyMarkLine and MyRemoveMarkLine, at its
        /// private marshalling method. Because the fields are public, callers may replace a
        /// delegate to intercept or filter an event. Setting one to null makes the matching public
        /// method throw NullReferenceException.
        /// </summary>
        private void SetDelagateDefault()
        {
            MyGoEventAbsRel = new DGoEventAbsRel(_GoEventAbsRel);
            MyGoEventAcqOk = new DGoEventAcqOk(_GoEventAcqOk);
            MyGoEventAxisJogChanged = new DGoEventAxisJogChanged(_GoEventAxisJogChanged);
            MyGoEventDiamUt = new DGoEventDiamUt(_GoEventDiamUt);
            MyGoEventEnabled = new DGoEventEnabled(_GoEventEnabled);
            MyGoEventEndImport = new DGoEventEndImport(_GoEventEndImport);
            MyGoEventError = new DGoEventError(_GoEventError);
            MyGoEventExtPause = new DGoEventExtPause(_GoEventExtPause);
            MyGoEventExtRun = new DGoEventExtRun(_GoEventExtRun);
            MyGoEventExtStop = new DGoEventExtStop(_GoEventExtStop);
            MyGoEventFeed = new DGoEventFeed(_GoEventFeed);
            MyGoEventHome = new DGoEventHome(_GoEventHome);
            MyGoEventInput = new DGoEventInput(_GoEventInput);
            MyGoEventLenUt = new DGoEventLenUt(_GoEventLenUt);
            MyGoEventMexecute = new DGoEventMexecute(_GoEventMexecute);
            MyGoEventMoltVolChanged = new DGoEventMoltVolChanged(_GoEventMoltVolChanged);
            MyGoEventMove = new DGoEventMove(_GoEventMove);
            MyGoEventNlinea = new DGoEventNlinea(_GoEventNlinea);
            MyGoEventNlineaReal = new DGoEventNlineaReal(_GoEventNlineaReal);
            MyGoEventOffset = new DGoEventOffset(_GoEventOffset);
            MyGoEventOffsetTesta = new DGoEventOffsetTesta(_GoEventOffsetTesta);
            MyGoEventOnCloseCom = new DGoEventOnCloseCom(_GoEventOnCloseCom);
            MyGoEventPause = new DGoEventPause(_GoEventPause);
            MyGoEventPiano = new DGoEventPiano(_GoEventPiano);
            MyGoEventPotVper = new DGoEventPotVper(_GoEventPotVper);
            MyGoEventQuotaR = new DGoEventQuotaR(_GoEventQuotaR);
            MyGoEventQuotaT = new DGoEventQuotaT(_GoEventQuotaT);
            MyGoEventRunScript = new DGoEventRunScript(_GoEventRunScript);
            MyGoEventRunStop = new DGoEventRunStop(_GoEventRunStop);
            MyGoEventSpeed = new DGoEventSpeed(_GoEventSpeed);
            MyGoEventStartImport = new DGoEventStartImport(_GoEventStartImport);
            MyGoEventStepMode = new DGoEventStepMode(_GoEventStepMode);
            MyGoEventTabUtChanged = new DGoEventTabUtChanged(_GoEventTabUtChanged);
            MyGoEventUser = new DGoEventUser(_GoEventUser);
            MyGoEventVper = new DGoEventVper(_GoEventVper);
            MyGoEventZeri = new DGoEventZeri(_GoEventZeri);
            MyRemoveMarkLine = new DRemoveMarkLine(_RemoveMarkLine);
            MyMarkLine = new DMarkLine(_MarkLine);
        }

        /// <summary>
        /// Auto-property with no logic; it stores whatever object a caller assigns.
        /// </summary>
        public object MainObject { get; set; }

        /// <summary>
        /// Selects controller IndexCn, which must be 0 through 8 inclusive. For example, 9 or -1
        /// throws with the message "NO CN : 9" or "NO CN : -1". The non-short-circuit | still
        /// evaluates both comparisons, and the result is the same. Each call builds a new Master
        /// and compiler through InstanzClass, replacing those held before. It then enables the
        /// Master and sets the jog feed to 100.
        /// </summary>
        public void SetCn(int IndexCn)
        {
            // controllo se Numero CONTROLLO VALIDO
            if (IndexCn < 0 | IndexCn > 8)
            {
                // The check runs before InstanzClass, so a bad index leaves the current Master and
                // compiler untouched.
                throw new Exception("NO CN : " + IndexCn.ToString());
            }
            // aggiorna con il nuovo controllo  !!!!!!!!!
            InstanzClass(IndexCn);

            // Enabled can only be set after InstanzClass, because MyMaster is null until that
            // call.
            MyMaster.Enabled = true;

            // listino step pertanto configuro per poter muovere in step(forzo)
            JogAxis.FeedAxis = 100;
        }

        /// <summary>
        /// Shuts communication down in two stages. CloseCom runs first, then a 500 ms pause lets
        /// pending exchanges finish, then the link thread is stopped, then another 500 ms pause
        /// follows. The calling thread is blocked about one second. SetCn must have run, or
        /// MyMaster is null and this throws.
        /// </summary>
        public void EndSession()
        {
            //ferma gestione quote
            MyMaster.CloseCom();
            // aspetta che completino le comunicazioni
            Thread.Sleep(500);
            // termina thread gestione comunicazioni
            MyMaster.GetLink.StopThread();
            // aspetta terminazione
            Thread.Sleep(500);
        }

        public ParTabUtHdCs ParTabUtHd
        {
            // DebuggerHidden stops the debugger from stepping into or breaking inside this
            // accessor; the other helper getters use it the same way.
            [System.Diagnostics.DebuggerHidden()]
            get { return m_ParTabUtHd; }
        }
        // Variabili di Configurazione
        public ConfigCs Config
        {
            [System.Diagnostics.DebuggerHidden()]
            get { return m_Config; }
        }


        public SaveVarCs SaveVar
        {
            [System.Diagnostics.DebuggerHidden()]
            get { return m_SaveVar; }
        }


        public AcqCs AcqSens
        {
            [System.Diagnostics.DebuggerHidden()]
            get { return m_AcqSens; }
        }


        public StatusCnCs StatusCn
        {
            [System.Diagnostics.DebuggerHidden()]
            get { return m_StatusCn; }
        }




        public VariabiliCs VarIsoNs
        {
            [System.Diagnostics.DebuggerHidden()]
            get { return m_VarIsoNs; }
        }


        public ExecuteMcs ExecuteMtoCn
        {
            [System.Diagnostics.DebuggerHidden()]
            get { return m_ExecuteMtoCn; }
        }


        public CnErrorCs CnError
        {
            [System.Diagnostics.DebuggerHidden()]
            get { return m_CnError; }
        }

        public RemoteCs Remote
        {
            [System.Diagnostics.DebuggerHidden()]
            get { return m_Remote; }
        }

        public IOcs CnIO
        {
            [System.Diagnostics.DebuggerHidden()]
            get { return m_CnIO; }
        }



        public ZeroPezzoCs ZeroPezzo
        {
            [System.Diagnostics.DebuggerHidden()]
            get { return m_ZeroPezzo; }
        }


        /// <summary>
        /// Null until SetCn; every method that touches configuration or communication goes through
        /// this property.
        /// </summary>
        public Master MyMaster
        {
            [System.Diagnostics.DebuggerHidden()]
            get { return m_MyMaster; }
        }



        /// <summary>
        /// Null until SetCn. It is the same object as m_NewComp, which some methods use directly.
        /// </summary>
        public CodeIsoNs NewComp
        {
            [System.Diagnostics.DebuggerHidden()]
            get { return m_NewComp; }
        }

        /// <summary>
        /// Snapshots the compiler state so RestoreParCompiler can put it back later. The output
        /// bytes are copied into a new array, so later compiles do not change the snapshot. For
        /// example, 3 output bytes give a 3-element msave_CodeOut. Macro addresses are copied as
        /// values. Each list is cleared and refilled, and a null compiler list leaves its snapshot
        /// empty. NewComp must exist, so SetCn must run first.
        /// </summary>
        internal void SaveParCompiler()
        {

            // The bytes are copied only when CodeOut exists and is non-empty; otherwise
            // msave_CodeOut keeps whatever it held before.
            if (NewComp.CodeOut != null)
            {
                if (NewComp.CodeOut.Count > 0)
                {
                    msave_CodeOut = new byte[NewComp.CodeOut.Count];
                    // List<byte>.CopyTo fills the new array from index 0, giving an independent
                    // copy of the compiled program.
                    NewComp.CodeOut.CopyTo(msave_CodeOut, 0);
                }
            }

            // The addresses are saved whether or not any bytes were copied above.
            msave_AddrMendProgram = m_NewComp.AddrMendProgram;


            msave_AddrMerror = m_NewComp.AddrMerror;
            msave_AddrMgoBlock = m_NewComp.AddrMgoBlock;
            msave_AddrMgoPause = m_NewComp.AddrMgoPause;
            msave_AddrMgoRetrace = m_NewComp.AddrMgoRetrace;
            msave_AddrMpause = m_NewComp.AddrMpause;
            msave_AddrMstartProgram = m_NewComp.AddrMstartProgram;
            msave_AddrMstop = m_NewComp.AddrMstop;

            // Clearing first makes the snapshot equal to the current compiler list, not an append
            // onto an older snapshot.
            msave_ListDefine.Clear();

            if ((m_NewComp.ListDefine != null))
            {
                for (int i = 0; i < m_NewComp.ListDefine.Count; i++)
                {
                    msave_ListDefine.Add(m_NewComp.ListDefine[i]);
                }
            }

            // Same clear-then-copy pattern for the variable declarations.
            msave_VarDeclare.Clear();

            if ((m_NewComp.VarDeclare != null))
            {
                for (int i = 0; i < m_NewComp.VarDeclare.Count; i++)
                {
                    msave_VarDeclare.Add(m_NewComp.VarDeclare[i]);
                }
            }

            // Same clear-then-copy pattern for the special declarations.
            msave_VarDeclareSpec.Clear();

            if ((m_NewComp.VarDeclareSpec != null))
            {
                for (int i = 0; i < m_NewComp.VarDeclareSpec.Count; i++)
                {
                    msave_VarDeclareSpec.Add(m_NewComp.VarDeclareSpec[i]);
                }
            }


        }



        /// <summary>
        /// Puts back a snapshot taken by SaveParCompiler. If no bytes were saved it returns at
        /// once, so addresses and lists are not restored either. A fresh List&lt;byte&gt; replaces
        /// NewComp.CodeOut, so references to the old list still see the old content. Unlike the
        /// save, the compiler lists are cleared without a null check, so they must exist.
        /// </summary>
        internal void RestoreParCompiler()
        {

            // Without saved bytes nothing else is restored, not even addresses and lists saved by
            // the same SaveParCompiler call.
            if (msave_CodeOut == null) return;

            NewComp.CodeOut = new System.Collections.Generic.List<byte>();
            for (int i = 0; i < msave_CodeOut.Length; i++)
            {
                NewComp.CodeOut.Add(msave_CodeOut[i]);
            }

            // Consumes the snapshot, so a second restore without a new save returns at the guard
            // above.
            msave_CodeOut = null;


            // The eight macro addresses go back exactly as saved, replacing any that
            // PrepareNewcomp or SetOptScript wrote in between.
            m_NewComp.AddrMendProgram = msave_AddrMendProgram;
            m_NewComp.AddrMerror = msave_AddrMerror;
            m_NewComp.AddrMgoBlock = msave_AddrMgoBlock;
            m_NewComp.AddrMgoPause = msave_AddrMgoPause;
            m_NewComp.AddrMgoRetrace = msave_AddrMgoRetrace;
            m_NewComp.AddrMpause = msave_AddrMpause;
            m_NewComp.AddrMstartProgram = msave_AddrMstartProgram;
            m_NewComp.AddrMstop = msave_AddrMstop;

            // Clearing first makes the compiler list exactly the saved one. The entries are the
            // same string[] references that were saved.
            m_NewComp.ListDefine.Clear();

            for (int i = 0; i < msave_ListDefine.Count; i++)
            {
                m_NewComp.ListDefine.Add(msave_ListDefine[i]);
            }

            // Same clear-then-copy restore for the variable declarations.
            m_NewComp.VarDeclare.Clear();

            for (int i = 0; i < msave_VarDeclare.Count; i++)
            {
                m_NewComp.VarDeclare.Add(msave_VarDeclare[i]);
            }

            // Same clear-then-copy restore for the special declarations.
            m_NewComp.VarDeclareSpec.Clear();

            for (int i = 0; i < msave_VarDeclareSpec.Count; i++)
            {
                m_NewComp.VarDeclareSpec.Add(msave_VarDeclareSpec[i]);
            }


        }

        /// <summary>
        /// Returns the retrace helper built in the constructor; it is available before SetCn.
        /// </summary>
        public RetraceCs Retrace
        {
            [System.Diagnostics.DebuggerHidden()]
            get { return m_Retrace; }
        }

        /// <summary>
        /// Returns the run helper.
        /// </summary>
        public RunCs ProgramRun
        {
            [System.Diagnostics.DebuggerHidden()]
            get { return m_ProgramRun; }
        }

        /// <summary>
        /// Returns the simulation helper.
        /// </summary>
        public SimulCs Simula
        {
            [System.Diagnostics.DebuggerHidden()]
            get { return m_Simula; }
        }

        /// <summary>
        /// Returns m_GestFunzMHM.
        /// </summary>
        public MhMCs GestFunzMHM
        {
            [System.Diagnostics.DebuggerHidden()]
            get { return m_GestFunzMHM; }
        }

        /// <summary>
        /// Returns the jog helper that SetCn configures.
        /// </summary>
        public JogCs JogAxis
        {
            [System.Diagnostics.DebuggerHidden()]
            get { return m_JogAxis; }
        }

        /// <summary>
        /// Returns the breakpoint helper.
        /// </summary>
        public BreakPointCs BreakPoint
        {
            [System.Diagnostics.DebuggerHidden()]
            get { return m_BreakPoint; }
        }

        /// <summary>
        /// The property name differs from its backing field m_UserGneric, but they are the same
        /// object.
        /// </summary>
        public UserGenericCs ParamUserGeneric
        {
            [System.Diagnostics.DebuggerHidden()]
            get { return m_UserGneric; }
        }


        /// <summary>
        /// Returns the homing helper.
        /// </summary>
        public HomingCs Homing
        {
            [System.Diagnostics.DebuggerHidden()]
            get { return m_Homing; }
        }

        /// <summary>
        /// Returns m_Parametri under the shorter name Param.
        /// </summary>
        public ParamCs Param
        {
            [System.Diagnostics.DebuggerHidden()]
            get { return m_Parametri; }
        }

        /// <summary>
        /// Builds the Master for IndexCn and a fresh compiler, then configures the compiler.
        /// SetOptCompiler loads every option from configuration. Some are then overwritten here:
        /// InsertNlinea becomes true and Gottimizzate becomes false whatever the configuration
        /// says. The axis count is also used to recreate the per-axis status arrays. A failure
        /// writing the compiler switch to the CPU is ignored, so SetCn still finishes.
        /// </summary>
        private void InstanzClass(int IndexCn)
        {
            // Crea l'istanza del Master 

            m_MyMaster = new Master(this, IndexCn);

            // Crea istanza compilatore
            m_NewComp = new CodeIsoNs();
            // imposta le opzioni del compilatore
            SetOptCompiler();
            // Overrides the configuration value SetOptCompiler has just written. A later call to
            // SetOptCompiler or SetOptScript brings the configured value back.
            NewComp.InsertNlinea = true;
            // assi CNC
            NewComp.Naxis = MyMaster.GetLoadConfig.Nassi;
            // Naxis and NomeAssi repeat what SetOptCompiler already set; Define is set only here,
            // not in SetOptCompiler or SetOptScript.
            NewComp.NomeAssi = MyMaster.GetLoadConfig.NomiAssi;
            // legge i defines
            NewComp.Define = MyMaster.GetLoadConfig.GetDefine;
            // azzero funzioni M
            NewComp.FuncM = -1;
            // Both M-function fields get -1, as in SetOptCompiler and SetOptScript.
            NewComp.FuncHM = -1;
            // Forced false here, although SetOptCompiler copied the configured value just above.
            NewComp.Gottimizzate = false;
            // The block size comes from configuration, the same value SetOptCompiler wrote.
            NewComp.NblockCompiler = MyMaster.GetLoadConfig.BlockCode;
            // disasseblatore non usato
            NewComp.PathDisassembler = "";
            // carica i flags statici
            StatusCn.m_HomeAxis = new bool[MyMaster.GetLoadConfig.Nassi];

            // Both flag arrays are newly created, so every axis starts false, with one slot per
            // configured axis. GoEventHome and GoEventEnabled index these arrays, so their Index
            // must be 0 to Nassi-1. For example, with 3 axes an Index of 3 throws
            // IndexOutOfRangeException.
            StatusCn.m_EnableAxis = new bool[MyMaster.GetLoadConfig.Nassi];

            try
            {
                // The empty catch swallows any exception from this write, so a failed switch write
                // does not undo the Master and compiler created above.
                m_MyMaster.GetLink.MyCpu.MyCommand.WriteCompilerSwitch();
            }
            catch
            {
            }

        }

        /// <summary>
        /// Passes the request straight to MyMaster.ResetQuote; SetCn must have run first.
        /// </summary>
        public void ForceEventQuote()
        {
            MyMaster.ResetQuote();
        }

        /// <summary>
        /// Exposes the marker list of the current compiler; it reflects the last compile and throws
        /// before SetCn.
        /// </summary>
        public List<MarkerCs> GetMarker
        {
            [System.Diagnostics.DebuggerHidden()]
            get { return NewComp.GetMarker; }
        }


        /// <summary>
        /// Same as the single-argument overload, and also reports the compiler's line count.
        /// TotalLine is read after compiling, so it is set even when the return is null.
        /// </summary>
        public ErrorCompiler[] CompileFileIso(string IsoCode, out int TotalLine)
        {
            ErrorCompiler[] retval = CompileFileIso(IsoCode);

            TotalLine = NewComp.TotalCodeLine;

            return retval;
        }

        /// <summary>
        /// Compiles ISO text held in memory. PrepareNewcomp first reloads the macro addresses from
        /// configuration, undoing the -1 values SetOptScript writes. A null from GetError returns
        /// null. LoadCode treats a non-null GetError as failure, so null is the success case here.
        /// An empty error array gives an empty result, not null.
        /// </summary>
        public ErrorCompiler[] CompileFileIso(string IsoCode)
        {
            PrepareNewcomp();

            NewComp.CompileFromMemory(IsoCode);
            Compiler.CodeIsoNs.Error[] lista = null;

            lista = NewComp.GetError();
            // A null error list comes back as null, not as an empty array; callers should test for
            // null.
            if (lista == null) return null;

            // converte errori compilatore in errori iso
            ErrorCompiler[] retval = new ErrorCompiler[lista.Length];

            // For an array of structs, retval[i].Field writes into the array element itself. With
            // a zero-length list the bound is -1 and the loop body never runs.
            for (int i = 0; i <= lista.Length - 1; i++)
            {
                retval[i].Nlinea = lista[i].Nlinea;
                retval[i].TipoErr = lista[i].TipoErr;
                retval[i].Token = lista[i].Token;
            }
            // restituisce errori
            return retval;

        }

        /// <summary>
        /// Copies the eight macro addresses from the loaded configuration into the compiler. The
        /// public compile methods call this first, so they compile with configured addresses even
        /// after SetOptScript set them to -1. CompileFileIso_script does not call it.
        /// </summary>
        private void PrepareNewcomp()
        {

            NewComp.AddrMstartProgram = MyMaster.GetLoadConfig.GetMacroGoStart;
            NewComp.AddrMendProgram = MyMaster.GetLoadConfig.GetMacroGoEnd;

            NewComp.AddrMerror = MyMaster.GetLoadConfig.GetMacroError;
            NewComp.AddrMgoBlock = MyMaster.GetLoadConfig.GetMacroGoBlock;
            NewComp.AddrMstop = MyMaster.GetLoadConfig.GetMacroStop;
            NewComp.AddrMpause = MyMaster.GetLoadConfig.GetMacroPause;
            NewComp.AddrMgoPause = MyMaster.GetLoadConfig.GetMacroGoPause;
            NewComp.AddrMgoRetrace = MyMaster.GetLoadConfig.GetMacroGoRetrace;
        }

        /// <summary>
        /// Compiles the file at PathFile after PrepareNewcomp. TotalLine is read before the error
        /// check, so it is valid even when the method returns null for no errors. Unlike
        /// CompileFromBlock, it does not update LastFileCompiled.
        /// </summary>
        public ErrorCompiler[] CompileFromFile(string PathFile, out int TotalLine)
        {
            PrepareNewcomp();

            NewComp.CompileFromFile(PathFile);

            TotalLine = NewComp.TotalCodeLine;

            Compiler.CodeIsoNs.Error[] lista = null;

            lista = NewComp.GetError();
            if (lista == null) return null;

            // converte errori compilatore in errori iso
            ErrorCompiler[] retval = new ErrorCompiler[lista.Length];

            // Each compiler error becomes an ErrorCompiler with the same line, error type and
            // token; the order of the list is kept.
            for (int i = 0; i <= lista.Length - 1; i++)
            {
                retval[i].Nlinea = lista[i].Nlinea;
                retval[i].TipoErr = lista[i].TipoErr;
                retval[i].Token = lista[i].Token;
            }

            // restituisce errori
            return retval;

        }

        /// <summary>
        /// Plain get/set over m_LastFileCompiled; callers may overwrite the value CompileFromBlock
        /// records.
        /// </summary>
        public string LastFileCompiled
        {
            get { return m_LastFileCompiled; }
            set { m_LastFileCompiled = value; }
        }

        /// <summary>
        /// Records PathFile as LastFileCompiled before compiling, so the path is stored even when
        /// the compile reports errors. It then compiles through NewComp.CompileFromBlock with the
        /// configured macro addresses and converts errors the same way as the other compile
        /// methods.
        /// </summary>
        public ErrorCompiler[] CompileFromBlock(string PathFile, out int TotalLine)
        {
            LastFileCompiled = PathFile;

            PrepareNewcomp();

            NewComp.CompileFromBlock(PathFile);

            TotalLine = NewComp.TotalCodeLine;

            Compiler.CodeIsoNs.Error[] lista = null;

            lista = NewComp.GetError();
            // Returns null here, the same way as CompileFileIso, while TotalLine has already been
            // written.
            if (lista == null) return null;

            // converte errori compilatore in errori iso
            ErrorCompiler[] retval = new ErrorCompiler[lista.Length];

            for (int i = 0; i <= lista.Length - 1; i++)
            {
                retval[i].Nlinea = lista[i].Nlinea;
                retval[i].TipoErr = lista[i].TipoErr;
                retval[i].Token = lista[i].Token;
            }

            // restituisce errori
            return retval;

        }
        /// <summary>
        /// Compiles in-memory text without PrepareNewcomp. The compiler keeps whatever options are
        /// already set, such as the -1 addresses from SetOptScript or values put back by
        /// RestoreParCompiler. Error conversion and the null return match CompileFileIso.
        /// </summary>
        internal ErrorCompiler[] CompileFileIso_script(string IsoCode)
        {
            NewComp.CompileFromMemory(IsoCode);
            Compiler.CodeIsoNs.Error[] lista = null;

            lista = NewComp.GetError();
            if (lista == null) return null;

            // converte errori compilatore in errori iso
            ErrorCompiler[] retval = new ErrorCompiler[lista.Length];

            for (int i = 0; i <= lista.Length - 1; i++)
            {
                retval[i].Nlinea = lista[i].Nlinea;
                retval[i].TipoErr = lista[i].TipoErr;
                retval[i].Token = lista[i].Token;
            }

            // restituisce errori
            return retval;

        }

        /// <summary>
        /// Sends the compiled bytes to the Master only when output exists, is non-empty and
        /// GetError returns null. Any other case returns false without contacting the Master. True
        /// means the bytes were handed to MyMaster.LoadCode; that call's result is not checked
        /// here.
        /// </summary>
        public bool LoadCode()
        {
            if (NewComp.CodeOut == null)
                return false;

            if (NewComp.CodeOut.Count == 0)
                return false;

            // GetError is called again here, not cached from the compile, so it reflects the
            // compiler's current error state.
            if (NewComp.GetError() != null)
                return false;

            // solo se non ci sono errori 
            MyMaster.LoadCode(NewComp.CodeOut, 0);
            return true;
        }

        /// <summary>
        /// Applies the same configured options as SetOptCompiler, except that all eight macro
        /// addresses are set to -1 instead of being read from configuration. A following
        /// CompileFileIso_script keeps these -1 values. A public compile method replaces them
        /// through PrepareNewcomp.
        /// </summary>
        internal void SetOptScript()
        {

            // Imposta il flag di compilazione
            NewComp.InsertNlinea = MyMaster.GetLoadConfig.GetInsertNlinea;


            // assi CNC
            NewComp.Naxis = MyMaster.GetLoadConfig.Nassi;
            // Axis count and names come from configuration, the same as in SetOptCompiler.
            NewComp.NomeAssi = MyMaster.GetLoadConfig.NomiAssi;
            // legge numero di variabili M riservate
            NewComp.NreservedVarm = MyMaster.GetLoadConfig.GetNvarM;

            // azzero funzioni M
            NewComp.FuncM = -1;
            NewComp.FuncHM = -1;
            // imposta compilazione veloce
            NewComp.Gottimizzate = MyMaster.GetLoadConfig.GetGottimizzate;
            // Block size comes from configuration, as in SetOptCompiler.
            NewComp.NblockCompiler = MyMaster.GetLoadConfig.BlockCode;
            // disasseblatore non usato
            NewComp.PathDisassembler = "";
            // opzioni di compilatore per compilazioni
            // esterne
            NewComp.AddrMerror = -1;
            // The eight addresses set here are the same eight that SaveParCompiler and
            // RestoreParCompiler carry.
            NewComp.AddrMgoBlock = -1;
            NewComp.AddrMgoRetrace = -1;
            // aggiuntive 
            NewComp.AddrMstop = -1;
            NewComp.AddrMpause = -1;
            NewComp.AddrMgoPause = -1;
            // With the start and end addresses at -1, a later GoProgram passes -1 in AddrMgoStart
            // and AddrMgoEnd unless the addresses are reloaded first.
            NewComp.AddrMstartProgram = -1;
            NewComp.AddrMendProgram = -1;

        }

        // imposta parametri del compilatore
        public void SetOptCompiler()
        {
            // Imposta il flag di compilazione
            NewComp.InsertNlinea = MyMaster.GetLoadConfig.GetInsertNlinea;

            // assi CNC
            NewComp.Naxis = MyMaster.GetLoadConfig.Nassi;
            // Naxis and NomeAssi come from the same configuration object, so the names and the
            // axis count match.
            NewComp.NomeAssi = MyMaster.GetLoadConfig.NomiAssi;
            // legge numero di variabili M riservate
            NewComp.NreservedVarm = MyMaster.GetLoadConfig.GetNvarM;

            // azzero funzioni M
            NewComp.FuncM = -1;
            // FuncHM is reset together with FuncM.
            NewComp.FuncHM = -1;

            // imposta compilazione veloce
            NewComp.Gottimizzate = MyMaster.GetLoadConfig.GetGottimizzate;
            // Gottimizzate and NblockCompiler both come from configuration here.
            NewComp.NblockCompiler = MyMaster.GetLoadConfig.BlockCode;
            // disasseblatore non usato
            NewComp.PathDisassembler = "";

            // opzioni di compilatore per compilazioni
            // esterne
            NewComp.AddrMerror = MyMaster.GetLoadConfig.GetMacroError;
            // These addresses match the ones PrepareNewcomp loads before each public compile.
            NewComp.AddrMgoBlock = MyMaster.GetLoadConfig.GetMacroGoBlock;
            NewComp.AddrMgoRetrace = MyMaster.GetLoadConfig.GetMacroGoRetrace;
            // aggiuntive 
            NewComp.AddrMstop = MyMaster.GetLoadConfig.GetMacroStop;
            NewComp.AddrMpause = MyMaster.GetLoadConfig.GetMacroPause;
            NewComp.AddrMgoPause = MyMaster.GetLoadConfig.GetMacroGoPause;
            NewComp.AddrMstartProgram = MyMaster.GetLoadConfig.GetMacroGoStart;
            // The last two addresses are the same ones PrepareNewcomp writes to AddrMstartProgram
            // and AddrMendProgram.
            NewComp.AddrMendProgram = MyMaster.GetLoadConfig.GetMacroGoEnd;

        }

        /// <summary>
        /// Starts the loaded program at address 0, passing the compiler's current macro addresses
        /// to the CPU. Two fields are renamed on the way: AddrMstartProgram becomes AddrMgoStart
        /// and AddrMendProgram becomes AddrMgoEnd. Run it after LoadCode. The addresses are
        /// whatever the last compile, SetOptScript or RestoreParCompiler left in NewComp.
        /// </summary>
        public void GoProgram()
        {
            GalmeNex.Vcpu.ParamRun param = new GalmeNex.Vcpu.ParamRun();
            param.AddrStart = 0;

            param.AddrMstop = NewComp.AddrMstop;
            param.AddrMgoBlock = NewComp.AddrMgoBlock;
            param.AddrMerror = NewComp.AddrMerror;
            param.AddrMpause = NewComp.AddrMpause;
            param.AddrMgoRetrace = NewComp.AddrMgoRetrace;
            param.AddrMgoPause = NewComp.AddrMgoPause;
            param.AddrMgoStart = NewComp.AddrMstartProgram;
            param.AddrMgoEnd = NewComp.AddrMendProgram;
            // The second argument 0 is fixed here, the same as the 0 passed to MyMaster.LoadCode.
            MyMaster.GetLink.RunProg(param, 0);
        }

        #region " GESTIONE SINGLOLI EVENTI
        /// <summary>
        /// Unlike most marshallers, this uses Post, so the caller returns at once. The handlers run
        /// later on the captured thread, with the two strings held by the closure.
        /// </summary>
        private void _GoEventStartImport(string ImportFile, string NomeFile)
        {
            if (StartImport != null)
            {
                mContext.Post(o => { StartImport(this, new EventImport(ImportFile, NomeFile)); }, null);
            }
        }

        /// <summary>
        /// Public entry point for the event source; it goes through the replaceable delegate, so an
        /// overriding delegate decides whether the default Post still happens.
        /// </summary>
        public void GoEventStartImport(string ImportFile, string NomeFile)
        {
            MyGoEventStartImport(ImportFile, NomeFile);
        }

        /// <summary>
        /// Also uses Post, so the start and end import notices are queued in order on the captured
        /// thread without blocking the caller.
        /// </summary>
        private void _GoEventEndImport(string ImportFile, string NomeFile)
        {
            if (EndImport != null)
            {
                mContext.Post(o => { EndImport(this, new EventImport(ImportFile, NomeFile)); }, null);
            }
        }

        public void GoEventEndImport(string ImportFile, string NomeFile)
        {
            MyGoEventEndImport(ImportFile, NomeFile);
        }

        /// <summary>
        /// Send blocks the caller until every QuotaTChanged handler has run on the captured thread.
        /// The QuoteArgs is built inside the lambda, on that thread, from the given arrays plus the
        /// decimal, unit and zero-display settings in configuration.
        /// </summary>
        private void _GoEventQuotaT(int[] RealValue, int[] Value, int Mask, int[] OldQuoteReali)
        {
            if (QuotaTChanged != null)
            {
                mContext.Send(o => { QuotaTChanged(this, new QuoteArgs(RealValue, Value, Mask, MyMaster.GetLoadConfig.NdecimalQuote, MyMaster.GetLoadConfig.NunitaQuote, MyMaster.GetLoadConfig.VisuaZeri, OldQuoteReali)); }, null);
            }
        }

        public void GoEventQuotaT(int[] RealValue, int[] Value, int Mask, int[] OldQuoteReali)
        {
            MyGoEventQuotaT(RealValue, Value, Mask, OldQuoteReali);
        }

        /// <summary>
        /// Same shape as _GoEventQuotaT but raises QuotaRChanged.
        /// </summary>
        private void _GoEventQuotaR(int[] RealValue, int[] Value, int Mask, int[] OldQuoteReali)
        {
            if (QuotaRChanged != null)
            {
                mContext.Send(o => { QuotaRChanged(this, new QuoteArgs(RealValue, Value, Mask, MyMaster.GetLoadConfig.NdecimalQuote, MyMaster.GetLoadConfig.NunitaQuote, MyMaster.GetLoadConfig.VisuaZeri, OldQuoteReali)); }, null);
            }
        }

        public void GoEventQuotaR(int[] RealValue, int[] Value, int Mask, int[] OldQuoteReali)
        {
            MyGoEventQuotaR(RealValue, Value, Mask, OldQuoteReali);
        }

        /// <summary>
        /// Sends the user values and mask to UserChanged handlers, blocking the caller until they
        /// return.
        /// </summary>
        private void _GoEventUser(int[] Value, int Mask)
        {
            if (UserChanged != null)
            {
                mContext.Send(o => { UserChanged(this, new UserGeneric(Value, Mask)); }, null);
            }
        }

        public void GoEventUser(int[] Value, int Mask)
        {
            MyGoEventUser(Value, Mask);
        }

        /// <summary>
        /// Index selects one entry from the configured decimals and units arrays. Those lookups run
        /// inside the lambda, on the captured thread, so an out-of-range Index throws there during
        /// Send.
        /// </summary>
        private void _GoEventZeri(int Value, int Index)
        {
            if (QuotaZeriChanged != null)
            {
                mContext.Send(o => { QuotaZeriChanged(this, new ZeriArgs(Value, Index, MyMaster.GetLoadConfig.NdecimalQuote[Index], MyMaster.GetLoadConfig.NunitaQuote[Index], MyMaster.GetLoadConfig.VisuaZeri)); }, null);
            }
        }

        public void GoEventZeri(int Value, int Index)
        {
            MyGoEventZeri(Value, Index);
        }

        /// <summary>
        /// Passes both arrays through unchanged as a DigitalInputArgs.
        /// </summary>
        private void _GoEventInput(int[] Input, bool[] Stato)
        {
            if (DigitalInputChanged != null)
            {
                mContext.Send(o => { DigitalInputChanged(this, new DigitalInputArgs(Input, Stato)); }, null);
            }
        }

        public void GoEventInput(int[] Input, bool[] Stato)
        {
            MyGoEventInput(Input, Stato);
        }

        /// <summary>
        /// Same construction as _GoEventZeri, with the same Index rule, but raises
        /// QuotaOffsetChanged.
        /// </summary>
        private void _GoEventOffset(int Value, int Index)
        {
            if (QuotaOffsetChanged != null)
            {
                mContext.Send(o => { QuotaOffsetChanged(this, new ZeriArgs(Value, Index, MyMaster.GetLoadConfig.NdecimalQuote[Index], MyMaster.GetLoadConfig.NunitaQuote[Index], MyMaster.GetLoadConfig.VisuaZeri)); }, null);
            }
        }

        public void GoEventOffset(int Value, int Index)
        {
            MyGoEventOffset(Value, Index);
        }

        /// <summary>
        /// Same ZeriArgs construction for QuotaOffsetTestaChanged.
        /// </summary>
        private void _GoEventOffsetTesta(int Value, int Index)
        {
            if (QuotaOffsetTestaChanged != null)
            {
                mContext.Send(o => { QuotaOffsetTestaChanged(this, new ZeriArgs(Value, Index, MyMaster.GetLoadConfig.NdecimalQuote[Index], MyMaster.GetLoadConfig.NunitaQuote[Index], MyMaster.GetLoadConfig.VisuaZeri)); }, null);
            }
        }

        public void GoEventOffsetTesta(int Value, int Index)
        {
            MyGoEventOffsetTesta(Value, Index);
        }

        /// <summary>
        /// The try/catch swallows any exception from Send, including one thrown by a handler, so
        /// line-number updates never fail back to the caller. Only this, NlineaReal, MarkLine and
        /// Pause are wrapped this way; the other marshallers let exceptions reach the GoEventX
        /// caller.
        /// </summary>
        private void _GoEventNlinea(int Value)
        {
            if (NlineaChanged != null)
            {
                try
                {
                    mContext.Send(o => { NlineaChanged(this, new GenArgs(Value)); }, null);
                }
                catch
                {

                }
            }
        }

        public void GoEventNlinea(int Value)
        {
            MyGoEventNlinea(Value);
        }

        /// <summary>
        /// Sends the value as GenArgs to AxisJogChanged handlers, blocking until they finish.
        /// </summary>
        private void _GoEventAxisJogChanged(int Value)
        {
            if (AxisJogChanged != null)
            {
                mContext.Send(o => { AxisJogChanged(this, new GenArgs(Value)); }, null);
            }
        }

        public void GoEventAxisJogChanged(int Value)
        {
            MyGoEventAxisJogChanged(Value);
        }

        /// <summary>
        /// Same GenArgs pattern for TabUtChanged.
        /// </summary>
        private void _GoEventTabUtChanged(int Value)
        {
            if (TabUtChanged != null)
            {
                mContext.Send(o => { TabUtChanged(this, new GenArgs(Value)); }, null);
            }
        }

        public void GoEventTabUtChanged(int Value)
        {
            MyGoEventTabUtChanged(Value);
        }

        /// <summary>
        /// Same GenArgs pattern for MoltVolChanged.
        /// </summary>
        private void _GoEventMoltVolChanged(int Value)
        {
            if (MoltVolChanged != null)
            {
                mContext.Send(o => { MoltVolChanged(this, new GenArgs(Value)); }, null);
            }
        }

        public void GoEventMoltVolChanged(int Value)
        {
            MyGoEventMoltVolChanged(Value);
        }

        /// <summary>
        /// Same swallowed-exception form as _GoEventNlinea, raising NlineaRealChanged.
        /// </summary>
        private void _GoEventNlineaReal(int Value)
        {
            if (NlineaRealChanged != null)
            {
                try
                {
                    mContext.Send(o => { NlineaRealChanged(this, new GenArgs(Value)); }, null);
                }
                catch
                {

                }
            }
        }

        public void GoEventNlineaReal(int Value)
        {
            MyGoEventNlineaReal(Value);
        }

        /// <summary>
        /// Asks handlers to mark line Nlinea; exceptions during Send are swallowed, as in
        /// _GoEventNlinea.
        /// </summary>
        private void _MarkLine(int Nlinea)
        {
            if (ReqMarkLine != null)
            {
                try
                {
                    mContext.Send(o => { ReqMarkLine(this, new GenArgs(Nlinea)); }, null);
                }
                catch
                {

                }
            }
        }

        public void MarkLine(int Nlinea)
        {
            MyMarkLine(Nlinea);
        }

        /// <summary>
        /// There is no value to carry, so GenArgs(0) is sent; handlers should not read meaning from
        /// that 0.
        /// </summary>
        private void _RemoveMarkLine()
        {
            if (RemoveMark != null)
            {
                mContext.Send(o => { RemoveMark(this, new GenArgs(0)); }, null);
            }
        }

        public void RemoveMarkLine()
        {
            MyRemoveMarkLine();
        }

        /// <summary>
        /// Sends the value as GenArgs to DiamChanged handlers.
        /// </summary>
        private void _GoEventDiamUt(int Value)
        {
            if (DiamChanged != null)
            {
                mContext.Send(o => { DiamChanged(this, new GenArgs(Value)); }, null);
            }
        }

        public void GoEventDiamUt(int Value)
        {
            MyGoEventDiamUt(Value);
        }


        /// <summary>
        /// Sends the value as GenArgs to LenUtChanged handlers.
        /// </summary>
        private void _GoEventLenUt(int Value)
        {
            if (LenUtChanged != null)
            {
                mContext.Send(o => { LenUtChanged(this, new GenArgs(Value)); }, null);
            }
        }

        public void GoEventLenUt(int Value)
        {
            MyGoEventLenUt(Value);
        }

        /// <summary>
        /// FeedArgs gets the raw value plus the feed decimals, units, maximum and zero-display
        /// setting from configuration.
        /// </summary>
        private void _GoEventFeed(int Value)
        {
            if (FeedChanged != null)
            {
                mContext.Send(o => { FeedChanged(this, new FeedArgs(Value, MyMaster.GetLoadConfig.NdecimalFeed, MyMaster.GetLoadConfig.NunitaFeed, MyMaster.GetLoadConfig.MaxFeed, MyMaster.GetLoadConfig.VisuaZeri)); }, null);
            }
        }

        public void GoEventFeed(int Value)
        {
            MyGoEventFeed(Value);
        }

        /// <summary>
        /// Same FeedArgs type as feed, but filled with the speed settings and MaxSpeed.
        /// </summary>
        private void _GoEventSpeed(int Value)
        {
            if (SpeedChanged != null)
            {
                mContext.Send(o => { SpeedChanged(this, new FeedArgs(Value, MyMaster.GetLoadConfig.NdecimalSpeed, MyMaster.GetLoadConfig.NunitaSpeed, MyMaster.GetLoadConfig.MaxSpeed, MyMaster.GetLoadConfig.VisuaZeri)); }, null);
            }
        }

        public void GoEventSpeed(int Value)
        {
            MyGoEventSpeed(Value);
        }

        /// <summary>
        /// VperArgs carries the value and the configured MaxVper.
        /// </summary>
        private void _GoEventVper(int Value)
        {
            if (VperChanged != null)
            {
                mContext.Send(o => { VperChanged(this, new VperArgs(Value, MyMaster.GetLoadConfig.MaxVper)); }, null);
            }
        }

        public void GoEventVper(int Value)
        {
            MyGoEventVper(Value);
        }

        /// <summary>
        /// PianoArgs gets the value together with the configured axis names.
        /// </summary>
        private void _GoEventPiano(int Value)
        {
            if (PianoChanged != null)
            {
                mContext.Send(o => { PianoChanged(this, new PianoArgs(Value, MyMaster.GetLoadConfig.NomiAssi)); }, null);
            }
        }

        public void GoEventPiano(int Value)
        {
            MyGoEventPiano(Value);
        }

        /// <summary>
        /// ActualCpu is not used when building the event; only Value reaches BoolArgs.
        /// </summary>
        private void _GoEventRunStop(int Value, int ActualCpu)
        {
            if (RunStopChanged != null)
            {
                mContext.Send(o => { RunStopChanged(this, new BoolArgs(Value)); }, null);
            }
        }

        /// <summary>
        /// Only CPU 0 is reported. Any other ActualCpu returns before the flag or the event
        /// changes. For example, (1, 2) is ignored, while (1, 0) sets m_Run to true and raises
        /// RunStopChanged. Any nonzero Value counts as running.
        /// </summary>
        public void GoEventRunStop(int Value, int ActualCpu)
        {
            // aggiorna var pubblica flag
            if (ActualCpu != 0) return;
            if (Value == 0)
            {
                StatusCn.m_Run = false;
            }
            else
            {
                StatusCn.m_Run = true;
            }

            MyGoEventRunStop(Value, ActualCpu);
        }

        /// <summary>
        /// Raises ScriptChanged with BoolArgs; no StatusCn flag is updated for scripts.
        /// </summary>
        private void _GoEventRunScript(int Value)
        {
            if (ScriptChanged != null)
            {
                mContext.Send(o => { ScriptChanged(this, new BoolArgs(Value)); }, null);
            }
        }

        public void GoEventRunScript(int Value)
        {
            MyGoEventRunScript(Value);
        }

        /// <summary>
        /// Raises ExtRunChanged; like the other external-input events, it updates no status flag.
        /// </summary>
        private void _GoEventExtRun(int Value)
        {
            if (ExtRunChanged != null)
            {
                mContext.Send(o => { ExtRunChanged(this, new BoolArgs(Value)); }, null);
            }
        }

        public void GoEventExtRun(int Value)
        {
            MyGoEventExtRun(Value);
        }

        /// <summary>
        /// Raises ExtPauseChanged with BoolArgs built from the raw value.
        /// </summary>
        private void _GoEventExtPause(int Value)
        {
            if (ExtPauseChanged != null)
            {
                mContext.Send(o => { ExtPauseChanged(this, new BoolArgs(Value)); }, null);
            }
        }

        public void GoEventExtPause(int Value)
        {
            MyGoEventExtPause(Value);
        }

        /// <summary>
        /// Raises ExtStopChanged with BoolArgs built from the raw value.
        /// </summary>
        private void _GoEventExtStop(int Value)
        {
            if (ExtStopChanged != null)
            {
                mContext.Send(o => { ExtStopChanged(this, new BoolArgs(Value)); }, null);
            }
        }

        public void GoEventExtStop(int Value)
        {
            MyGoEventExtStop(Value);
        }

        /// <summary>
        /// ErrorArgs receives the raw value, not just a true/false flag.
        /// </summary>
        private void _GoEventError(int Value)
        {
            if (ErrorChanged != null)
            {
                mContext.Send(o => { ErrorChanged(this, new ErrorArgs(Value)); }, null);
            }
        }

        /// <summary>
        /// Any nonzero Value sets m_Error to true; for example 5 gives true, and 0 gives false. The
        /// flag is written before the delegate call, so handlers reading StatusCn already see the
        /// new state.
        /// </summary>
        public void GoEventError(int Value)
        {
            // aggiorna var flag volatili
            if (Value == 0)
            {
                StatusCn.m_Error = false;
            }
            else
            {
                StatusCn.m_Error = true;
            }

            MyGoEventError(Value);
        }

        /// <summary>
        /// Raises MoveChanged with BoolArgs built from the raw value.
        /// </summary>
        private void _GoEventMove(int Value)
        {
            if (MoveChanged != null)
            {
                mContext.Send(o => { MoveChanged(this, new BoolArgs(Value)); }, null);
            }
        }

        /// <summary>
        /// Same flag-then-event order as GoEventError, writing m_Move.
        /// </summary>
        public void GoEventMove(int Value)
        {
            // aggiorna var flag volatili
            if (Value == 0)
            {
                StatusCn.m_Move = false;
            }
            else
            {
                StatusCn.m_Move = true;
            }

            MyGoEventMove(Value);
        }

        /// <summary>
        /// Raises PotVperChanged with BoolArgs built from the raw value.
        /// </summary>
        private void _GoEventPotVper(int Value)
        {
            if (PotVperChanged != null)
            {
                mContext.Send(o => { PotVperChanged(this, new BoolArgs(Value)); }, null);
            }
        }

        /// <summary>
        /// Writes m_PotVper (nonzero means true) before the event is raised.
        /// </summary>
        public void GoEventPotVper(int Value)
        {
            // aggiorna var flag volatili
            if (Value == 0)
            {
                StatusCn.m_PotVper = false;
            }
            else
            {
                StatusCn.m_PotVper = true;
            }

            MyGoEventPotVper(Value);
        }

        /// <summary>
        /// Raises StepModeChanged with BoolArgs built from the raw value.
        /// </summary>
        private void _GoEventStepMode(int Value)
        {
            if (StepModeChanged != null)
            {
                mContext.Send(o => { StepModeChanged(this, new BoolArgs(Value)); }, null);
            }
        }

        /// <summary>
        /// Writes m_StepMode before the event, so handlers see the new mode.
        /// </summary>
        public void GoEventStepMode(int Value)
        {
            // aggiorna var flag volatili
            if (Value == 0)
            {
                StatusCn.m_StepMode = false;
            }
            else
            {
                StatusCn.m_StepMode = true;
            }
            MyGoEventStepMode(Value);
        }

        /// <summary>
        /// Raises AbsRelChanged with BoolArgs built from the raw value.
        /// </summary>
        private void _GoEventAbsRel(int Value)
        {
            if (AbsRelChanged != null)
            {
                mContext.Send(o => { AbsRelChanged(this, new BoolArgs(Value)); }, null);
            }
        }

        /// <summary>
        /// Writes m_AbsRel (nonzero means true) before the event is raised.
        /// </summary>
        public void GoEventAbsRel(int Value)
        {
            // aggiorna var flag volatili
            if (Value == 0)
            {
                StatusCn.m_AbsRel = false;
            }
            else
            {
                StatusCn.m_AbsRel = true;
            }

            MyGoEventAbsRel(Value);
        }

        /// <summary>
        /// Raises the AcqExecute event, whose name does not follow the Changed pattern.
        /// </summary>
        private void _GoEventAcqOk(int Value)
        {
            if (AcqExecute != null)
            {
                mContext.Send(o => { AcqExecute(this, new BoolArgs(Value)); }, null);
            }
        }

        /// <summary>
        /// Writes m_Acq before raising AcqExecute.
        /// </summary>
        public void GoEventAcqOk(int Value)
        {
            // aggiorna var flag volatili
            if (Value == 0)
            {
                StatusCn.m_Acq = false;
            }
            else
            {
                StatusCn.m_Acq = true;
            }

            MyGoEventAcqOk(Value);
        }

        /// <summary>
        /// Raises MexecuteChanged with BoolArgs built from the raw value.
        /// </summary>
        private void _GoEventMexecute(int Value)
        {
            if (MexecuteChanged != null)
            {
                mContext.Send(o => { MexecuteChanged(this, new BoolArgs(Value)); }, null);
            }
        }

        /// <summary>
        /// Writes m_Mexecute (nonzero means true) before the event is raised.
        /// </summary>
        public void GoEventMexecute(int Value)
        {
            // aggiorna var flag volatili
            if (Value == 0)
            {
                StatusCn.m_Mexecute = false;
            }
            else
            {
                StatusCn.m_Mexecute = true;
            }

            MyGoEventMexecute(Value);
        }

        /// <summary>
        /// Exceptions from Send are swallowed here, as in _GoEventNlinea; the pause code and line
        /// number pass unchanged into PauseArgs.
        /// </summary>
        private void _GoEventPause(int Value, int CodePause, int Nlinea)
        {
            if (PauseChanged != null)
            {
                try
                {
                    mContext.Send(o => { PauseChanged(this, new PauseArgs(Value, CodePause, Nlinea)); }, null);
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Writes m_Pause from Value only; CodePause and Nlinea go to the event alone, not to
        /// StatusCn.
        /// </summary>
        public void GoEventPause(int Value, int CodePause, int Nlinea)
        {
            // aggiorna var flag volatili
            if (Value == 0)
            {
                StatusCn.m_Pause = false;
            }
            else
            {
                StatusCn.m_Pause = true;
            }

            MyGoEventPause(Value, CodePause, Nlinea);
        }

        /// <summary>
        /// The uint value is cast to int in the default unchecked context, so values above
        /// int.MaxValue wrap to negative; for example 0x80000000 becomes -2147483648. The axis name
        /// is looked up by Index in configuration.
        /// </summary>
        private void _GoEventHome(uint Value, int Index)
        {
            if (HomeChanged != null)
            {
                mContext.Send(o => { HomeChanged(this, new HEArgs((int)Value, Index, MyMaster.GetLoadConfig.NomiAssi[Index])); }, null);
            }
        }

        /// <summary>
        /// Index addresses the m_HomeAxis array created in InstanzClass, so it must be below the
        /// configured axis count, or this throws before any event.
        /// </summary>
        public void GoEventHome(uint Value, int Index)
        {
            // aggiorna var flag HOME volatili
            if (Value == 0)
            {
                StatusCn.m_HomeAxis[Index] = false;
            }
            else
            {
                StatusCn.m_HomeAxis[Index] = true;
            }

            MyGoEventHome(Value, Index);
        }

        /// <summary>
        /// Same HEArgs construction and uint-to-int cast as _GoEventHome, for EnabledChanged.
        /// </summary>
        private void _GoEventEnabled(uint Value, int Index)
        {
            if (EnabledChanged != null)
            {
                mContext.Send(o => { EnabledChanged(this, new HEArgs((int)Value, Index, MyMaster.GetLoadConfig.NomiAssi[Index])); }, null);
            }
        }

        /// <summary>
        /// Writes m_EnableAxis[Index] with the same index rule as GoEventHome.
        /// </summary>
        public void GoEventEnabled(uint Value, int Index)
        {
            // aggiorna var flag volatili
            if (Value == 0)
            {
                StatusCn.m_EnableAxis[Index] = false;
            }
            else
            {
                StatusCn.m_EnableAxis[Index] = true;
            }

            MyGoEventEnabled(Value, Index);
        }

        /// <summary>
        /// CloseComArgs carries no data; the event only signals that communication closed.
        /// </summary>
        private void _GoEventOnCloseCom()
        {
            if (OnCloseCom != null)
            {
                mContext.Send(o => { OnCloseCom(this, new CloseComArgs()); }, null);
            }
        }

        /// <summary>
        /// Goes through MyGoEventOnCloseCom, so a replaced delegate can suppress the OnCloseCom
        /// event.
        /// </summary>
        public void GoEventOnCloseCom()
        {
            MyGoEventOnCloseCom();
        }
        #endregion

      

        /// <summary>
        /// A value type, so copies are independent. The string fields are null until CompileFileIso
        /// or a sibling method fills them from the compiler's errors.
        /// </summary>
        public struct ErrorCompiler
        {
            /// <summary>
            /// The line number comes unchanged from the compiler error.
            /// </summary>
            public int Nlinea;
            /// <summary>
            /// The token is copied from the compiler error without changes.
            /// </summary>
            public string Token;
            /// <summary>
            /// The error type string is copied from the compiler error without changes.
            /// </summary>
            public string TipoErr;
        }


        // Passa al Thread Principale tutti gli eventi del CN dal thread Link
        public delegate void DGoEventAbsRel(int Value);
            /// <summary>
            /// These delegate fields are public, not events, so any code can replace or call them.
            /// SetDelagateDefault gives each one a default that marshals to the captured thread.
            /// </summary>
            public DGoEventAbsRel MyGoEventAbsRel;

            public delegate void DGoEventAcqOk(int Value);
            /// <summary>
            /// Default target is _GoEventAcqOk.
            /// </summary>
            public DGoEventAcqOk MyGoEventAcqOk;

            public delegate void DGoEventAxisJogChanged(int Value);
            public DGoEventAxisJogChanged MyGoEventAxisJogChanged;

            public delegate void DGoEventDiamUt(int Value);
            public DGoEventDiamUt MyGoEventDiamUt;

            public delegate void DGoEventEnabled(uint Value, int Index);
            /// <summary>
            /// Takes a uint value and an axis index, like the home delegate.
            /// </summary>
            public DGoEventEnabled MyGoEventEnabled;

            public delegate void DGoEventEndImport(string ImportFile, string NomeFile);
            /// <summary>
            /// Paired with the start-import delegate; both defaults use Post rather than Send.
            /// </summary>
            public DGoEventEndImport MyGoEventEndImport;

            public delegate void DGoEventError(int Value);
            public DGoEventError MyGoEventError;

            public delegate void DGoEventExtPause(int Value);
            public DGoEventExtPause MyGoEventExtPause;

            public delegate void DGoEventExtRun(int Value);
            public DGoEventExtRun MyGoEventExtRun;

            public delegate void DGoEventExtStop(int Value);
            public DGoEventExtStop MyGoEventExtStop;

            public delegate void DGoEventFeed(int Value);
            public DGoEventFeed MyGoEventFeed;

            public delegate void DGoEventHome(uint Value, int Index);
            /// <summary>
            /// Value is uint here, not int; the marshaller casts it when building HEArgs.
            /// </summary>
            public DGoEventHome MyGoEventHome;

            public delegate void DGoEventInput(int[] Input, bool[] Stato);
            public DGoEventInput MyGoEventInput;

            public delegate void DGoEventLenUt(int Value);
            public DGoEventLenUt MyGoEventLenUt;

            public delegate void DGoEventMexecute(int Value);
            public DGoEventMexecute MyGoEventMexecute;

            public delegate void DGoEventMoltVolChanged(int Value);
            public DGoEventMoltVolChanged MyGoEventMoltVolChanged;

            public delegate void DGoEventMove(int Value);
            public DGoEventMove MyGoEventMove;

            public delegate void DGoEventNlinea(int Value);
            public DGoEventNlinea MyGoEventNlinea;

            public delegate void DGoEventNlineaReal(int Value);
            public DGoEventNlineaReal MyGoEventNlineaReal;

            public delegate void DGoEventOffset(int Value, int Index);
            public DGoEventOffset MyGoEventOffset;

            public delegate void DGoEventOffsetTesta(int Value, int Index);
            public DGoEventOffsetTesta MyGoEventOffsetTesta;

            public delegate void DGoEventOnCloseCom();
            public DGoEventOnCloseCom MyGoEventOnCloseCom;

            public delegate void DGoEventPause(int Value, int CodePause, int Nlinea);
            /// <summary>
            /// The only delegate with three parameters.
            /// </summary>
            public DGoEventPause MyGoEventPause;

            public delegate void DGoEventPiano(int Value);
            public DGoEventPiano MyGoEventPiano;

            public delegate void DGoEventPotVper(int Value);
            public DGoEventPotVper MyGoEventPotVper;

            public delegate void DGoEventQuotaR(int[] RealValue, int[] Value, int Mask, int[] OldQuoteReali);
            public DGoEventQuotaR MyGoEventQuotaR;

            public delegate void DGoEventQuotaT(int[] RealValue, int[] Value, int Mask, int[] OldQuoteReali);
            public DGoEventQuotaT MyGoEventQuotaT;

            public delegate void DGoEventRunScript(int Value);
            public DGoEventRunScript MyGoEventRunScript;

            public delegate void DGoEventRunStop(int Value, int ActualCpu);
            /// <summary>
            /// ActualCpu reaches this delegate only when it is 0, because GoEventRunStop filters
            /// other CPUs first.
            /// </summary>
            public DGoEventRunStop MyGoEventRunStop;

            public delegate void DGoEventSpeed(int Value);
            public DGoEventSpeed MyGoEventSpeed;

            public delegate void DGoEventStartImport(string ImportFile, string NomeFile);
            public DGoEventStartImport MyGoEventStartImport;

            public delegate void DGoEventStepMode(int Value);
            public DGoEventStepMode MyGoEventStepMode;

            public delegate void DGoEventTabUtChanged(int Value);
            public DGoEventTabUtChanged MyGoEventTabUtChanged;

            public delegate void DGoEventUser(int[] Value, int Mask);
            public DGoEventUser MyGoEventUser;

            public delegate void DGoEventVper(int Value);
            public DGoEventVper MyGoEventVper;

            public delegate void DGoEventZeri(int Value, int Index);
            public DGoEventZeri MyGoEventZeri;

            public delegate void DRemoveMarkLine();
            /// <summary>
            /// Takes no arguments; its default sends GenArgs(0).
            /// </summary>
            public DRemoveMarkLine MyRemoveMarkLine;

            public delegate void DMarkLine(int Nlinea);
            public DMarkLine MyMarkLine;

            // Eventi pubblici del CN
            public event EventHandler<EventImport> StartImport;
            /// <summary>
            /// Handlers for these events run on the thread captured in the constructor. Each one is
            /// raised only if at least one handler is attached when its marshaller checks.
            /// </summary>
            public event EventHandler<EventImport> EndImport;
            public event EventHandler<GenArgs> TabUtChanged;
            public event EventHandler<GenArgs> MoltVolChanged;
            public event EventHandler<GenArgs> AxisJogChanged;
            public event EventHandler<GenArgs> RemoveMark;
            /// <summary>
            /// Raised by MarkLine with the requested line number in GenArgs.
            /// </summary>
            public event EventHandler<GenArgs> ReqMarkLine;
            public event EventHandler<QuoteArgs> QuotaTChanged;
            public event EventHandler<QuoteArgs> QuotaRChanged;
            public event EventHandler<UserGeneric> UserChanged;
            public event EventHandler<ZeriArgs> QuotaZeriChanged;
            public event EventHandler<ZeriArgs> QuotaOffsetChanged;
            public event EventHandler<ZeriArgs> QuotaOffsetTestaChanged;
            /// <summary>
            /// Raised with exceptions swallowed, so a failing handler does not affect the caller.
            /// </summary>
            public event EventHandler<GenArgs> NlineaChanged;
            public event EventHandler<GenArgs> NlineaRealChanged;
            public event EventHandler<GenArgs> DiamChanged;
            public event EventHandler<GenArgs> LenUtChanged;
            public event EventHandler<FeedArgs> FeedChanged;
            public event EventHandler<FeedArgs> SpeedChanged;
            public event EventHandler<VperArgs> VperChanged;
            public event EventHandler<PianoArgs> PianoChanged;
            /// <summary>
            /// Raised only for CPU 0 changes, after StatusCn.m_Run is updated.
            /// </summary>
            public event EventHandler<BoolArgs> RunStopChanged;
            public event EventHandler<BoolArgs> ScriptChanged;
            public event EventHandler<BoolArgs> ExtRunChanged;
            public event EventHandler<BoolArgs> ExtPauseChanged;
            public event EventHandler<BoolArgs> ExtStopChanged;
            public event EventHandler<ErrorArgs> ErrorChanged;
            public event EventHandler<BoolArgs> MoveChanged;
            public event EventHandler<BoolArgs> PotVperChanged;
            public event EventHandler<BoolArgs> StepModeChanged;
            public event EventHandler<BoolArgs> AbsRelChanged;
            public event EventHandler<BoolArgs> MexecuteChanged;
            /// <summary>
            /// Raised after StatusCn.m_Acq is updated.
            /// </summary>
            public event EventHandler<BoolArgs> AcqExecute;
            public event EventHandler<PauseArgs> PauseChanged;
            /// <summary>
            /// HEArgs carries the value, the axis index and that axis's configured name.
            /// </summary>
            public event EventHandler<HEArgs> HomeChanged;
            public event EventHandler<HEArgs> EnabledChanged;
            /// <summary>
            /// Raised through Send with an empty CloseComArgs.
            /// </summary>
            public event EventHandler<CloseComArgs> OnCloseCom;
            /// <summary>
            /// Carries the input and state arrays exactly as passed to GoEventInput.
            /// </summary>
            public event EventHandler<DigitalInputArgs> DigitalInputChanged;
        }// End Class
} // End Namespace

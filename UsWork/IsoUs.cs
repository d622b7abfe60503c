namespace UsWork
{
    using MelleTia;
    using StyleProp;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Threading;
    using System.Windows.Forms;
    

    /// <summary>
    /// Class contenitore librerie UsWork
    /// </summary>
    public class IsoUs
    {
        #region /* ISO Environment */
        //Chiave cartella di installazione ISO AxRemPlus/32
        const string KeyNameUs = @"HKEY_CURRENT_USER\" + "Software\\Velrazo\\ISONS\\InstallPathUs";

        //Chiave cartella di installazione ISO AxRemPlus
        const string KeyName = @"HKEY_CURRENT_USER\" + "Software\\Velrazo\\ISONS\\InstallPath";

        //Chiave Nome Configurazione ISONS
        const string NomeConf = @"HKEY_CURRENT_USER\" + "Software\\Velrazo\\ISONS\\NomeConfig";

        

        //Chiave Password livello 1 IsoNet
        internal const string KeyNamePsw_Level1 = @"HKEY_CURRENT_USER\" + "Software\\Velrazo\\ISONS\\PasswordLevel1";
        //Chiave Password livello 2 IsoNet
        internal const string KeyNamePsw_Level2 = @"HKEY_CURRENT_USER\" + "Software\\Velrazo\\ISONS\\PasswordLevel2";
        //Chiave Password livello 3 IsoNet
        internal const string KeyNamePsw_Level3 = @"HKEY_CURRENT_USER\" + "Software\\Velrazo\\ISONS\\PasswordLevel3";
        #endregion /* ISO Environment */

        #region /* Variabili */
        internal IsoNs MyIsoNs;
        UsProbeCs m_UsProbeCs;
        UsToolsHeadsTableCs m_ToolsHeadsTable;
        UsRetraceCs m_Retrace;
        UsGcodeRunCs m_GcodeRun;
        UsSimulationCs m_Simulation;
        UsCalcTimeCs m_UsCalcTime;
        UsRealSimulation m_UsRealSimulation;
        UsMHMfunctionsCs m_MHMfunctions;
        UsAxesManualJogCs m_AxesManualJog;
        UsOverrideFeedCs m_OverrideFeed;
        UsBreakPointsCs m_BreakPoints;
        UsAxesHomingEnableCs m_AxesHomingEnable;
        UsOffsetAndOriginsCs m_OffsetAndOrigins;
        UsConfigCs m_UsConfig;
        UsMachineParametersCs m_MachineParameters;
        UsUserCnCVariablesCs m_UserCnCVariables;
        UsInputOutputCs m_InputOutput;
        UsAxesValueCs m_AxesValue;
        UsCnCMemoryCs m_CnCMemory;
        UsCncMFunctionsCs m_CncMFunctions;
        UsCnCErrorsCs m_CnCErrors;
        UsGcodeVariablesCs m_GcodeVariables;
        UsCnCStatusWordCs m_CnCStatusWord;
        UsStaticVariablesCs m_StaticVariables;
        UsRemoteControlCs m_RemoteControl;
        UsCompilerCs m_Compiler;
        UsToolInfoCs m_ToolInfo;
        UsPassWordManagementCs m_PassWordManagement;
        UsPositionerCs m_Positioner;
        UsSpindleManager m_SpindleManager;
        Us2ndLimitsManager m_Us2ndLimits;

        UsUtilityCs m_Utility;
        UsLogFileCs m_UsLogFile;
        UsMultiProcess m_MultiProcess;
        UsCmdManagerCs m_CmdManager;

        /// <summary>
        /// Index of the CNC opened by SetIsoUsCnC. Environment values are stored and read per
        /// index.
        /// </summary>
        int _CnCIndex;
        
        List<Object> _UsFrameworkComponents;

        SynchronizationContext mContext;
		#endregion /* Variabili */

        /// <summary>
        /// Inizializzazione OGGETTO UsWork.IsoUs
        /// </summary>
        public IsoUs()
        {
            // NewProvider formats numbers with '.' for decimals and ',' for grouping regardless of
            // the machine culture. For example, 1234.5 with format N1 gives 1,234.5.
            NewProvider.NumberDecimalSeparator = ".";
            NewProvider.NumberGroupSeparator = ",";
            // Captured here so every Send and Post in the notify methods runs on the constructing
            // thread. Build this object on the UI thread: where no SynchronizationContext exists,
            // Current is null and the first notification throws.
            mContext = SynchronizationContext.Current;

            // MyIsoNs must exist before SetUsDelagate assigns its delegates and before the
            // components receive this.
            MyIsoNs = new IsoNs();
            SetUsDelagate();

            SetClass();
            // Created after SetClass, so component constructors see UsFrameworkComponents as null.
            _UsFrameworkComponents = new List<object>();
        }

        /// <summary>
        /// Called only for CNC index 0. Creates the data folders under the startup path when they
        /// are absent.
        /// </summary>
        void CreateDefault()
        {
            if (!Directory.Exists((Application.StartupPath + "\\Data_M")))
                Directory.CreateDirectory((Application.StartupPath + "\\Data_M"));

            if (!Directory.Exists((Application.StartupPath + "\\Data_HM")))
                Directory.CreateDirectory((Application.StartupPath + "\\Data_HM"));
        }
        /// <summary>
        /// Each component receives this and reaches shared state through it. The log file is not
        /// created here; it appears only in SetIsoUsCnC.
        /// </summary>
        void SetClass()
        {
            m_UsProbeCs=new UsProbeCs(this);
            m_ToolsHeadsTable = new UsToolsHeadsTableCs(this);
            m_Retrace = new UsRetraceCs(this);
            m_GcodeRun = new UsGcodeRunCs(this);
            m_Simulation = new UsSimulationCs(this);
            m_UsCalcTime = new UsCalcTimeCs(this);
            m_UsRealSimulation = new UsRealSimulation(this);
            m_MHMfunctions = new UsMHMfunctionsCs(this);
            m_AxesManualJog = new UsAxesManualJogCs(this);
            m_OverrideFeed = new UsOverrideFeedCs(this);
            m_BreakPoints = new UsBreakPointsCs(this);
            m_AxesHomingEnable = new UsAxesHomingEnableCs(this);
            m_OffsetAndOrigins = new UsOffsetAndOriginsCs(this);
            m_UsConfig = new UsConfigCs(this);
            m_MachineParameters = new UsMachineParametersCs(this);
            m_UserCnCVariables = new UsUserCnCVariablesCs(this);
            m_InputOutput = new UsInputOutputCs(this);
            m_AxesValue = new UsAxesValueCs(this);
            m_CnCMemory = new UsCnCMemoryCs(this);
            m_CncMFunctions = new UsCncMFunctionsCs(this);
            m_CnCErrors = new UsCnCErrorsCs(this);
            m_GcodeVariables = new UsGcodeVariablesCs(this);
            m_CnCStatusWord = new UsCnCStatusWordCs(this);
            m_StaticVariables = new UsStaticVariablesCs(this);
            m_RemoteControl = new UsRemoteControlCs(this);
            m_Compiler = new UsCompilerCs(this);
            m_ToolInfo = new UsToolInfoCs(this);
            m_PassWordManagement = new UsPassWordManagementCs(this);
            m_Positioner = new UsPositionerCs(this);
            m_Utility = new UsUtilityCs(this);
            m_SpindleManager = new UsSpindleManager(this);
            m_Us2ndLimits = new Us2ndLimitsManager(this);
            m_MultiProcess = new UsMultiProcess(this);
            m_CmdManager = new UsCmdManagerCs(this);
        }

        void InitEnvironmentVar()
        {
            try
            {
                // bool.Parse accepts only true or false in any letter case, which matches what
                // SaveEv writes with bool.ToString(). Any other text, or any other failure, turns
                // off external jog and external override together.
                bool UsingExternalJog = bool.Parse(StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("EnableExternalJog" ,"false",GetIndexCnC));
                bool UsingExternalFeedOverride = bool.Parse(UsStyles.Instance.MyUsEnvironment.GetValue("EnableExternalOverride","false",GetIndexCnC));
                UsAxesManualJog.ExternalJogActivated = UsingExternalJog;
                UsOverrideFeed.ExternalOverrideFeed = UsingExternalFeedOverride;
            }
            catch
            {
                UsAxesManualJog.ExternalJogActivated=false;
                UsOverrideFeed.ExternalOverrideFeed=false;
            }

        }

        /// <summary>
        /// Inizializzazione livelli di testo compiler
        /// </summary>
        /// <param name="_err">Livelli errori</param>
        /// <returns></returns>
        internal UsErrorCompiler[] GetErrorCompile(IsoNs.ErrorCompiler[] _err)
        {
            // Null input gives null. Otherwise the output has one entry per input, in the same
            // order.
            if (_err == null)
                return null;

            UsErrorCompiler[] tempUsErr = new UsErrorCompiler[_err.Length];

            for (int i = 0; i < _err.Length; i++)
            {
                // Elements of a struct array are variables, so their fields are set in place
                // without creating new instances.
                tempUsErr[i].Nline = _err[i].Nlinea;
                tempUsErr[i].Token = _err[i].Token;
                tempUsErr[i].ErrorType = _err[i].TipoErr;
            }
            return tempUsErr;
        }

        /// <summary>
        /// Metodo per terminare la sessione IsoUS
        /// </summary>
        public void EndSession()
        {
            // Order: log the end of the session, store the jog and override settings, then close
            // the core session.
            AppendUsLogFile(UsNotifyType.UsInfo, "@_END SESSION", null);
            SaveEv();
            MyIsoNs.EndSession();
        }

        /// <summary>
        /// Metodo per la diagnostica
        /// </summary>
        public void PutNotify(string NotifyText)
        {
            // UsLogFile is null until SetIsoUsCnC creates it.
            UsLogFile.AppendUsLog = "UsDebug --> " + NotifyText;
        }

        /// <summary>
        /// Metodo per salvare le variabili d'ambiente Home Jog
        /// </summary>
        void SaveEv()
        {
            // Stored per CNC index. EnableExternalJog and EnableExternalOverride are read back by
            // InitEnvironmentVar on the next SetIsoUsCnC.
            UsStyles.Instance.MyUsEnvironment.SetValue("Vper", UsOverrideFeed.OverrideFeedAxes.ToString(), GetIndexCnC);
            UsStyles.Instance.MyUsEnvironment.SetValue("LastAxisJog", UsAxesManualJog.SelectAxisForJog.ToString(), GetIndexCnC);
            UsStyles.Instance.MyUsEnvironment.SetValue("EnableExternalJog", UsAxesManualJog.ExternalJogActivated.ToString(), GetIndexCnC);
            UsStyles.Instance.MyUsEnvironment.SetValue("EnableExternalOverride", UsOverrideFeed.ExternalOverrideFeed.ToString(), GetIndexCnC);
            UsStyles.Instance.MyUsEnvironment.SetValue("MultHandweel", UsAxesManualJog.HandWheelMultiplier.ToString(), GetIndexCnC);
            UsStyles.Instance.MyUsEnvironment.SaveUsEnvironment();
        }

        #region /* Forza eventi */
        
        /// <summary>
        /// Metodo per forzare lettura posizioni assi
        /// </summary>
        public void ForceEventAxesValue()
        {
            MyMaster.ResetQuote();
        }

        /// <summary>
        /// Metodo per trasferire le coordinate assi
        /// </summary>
        /// <param name="UsAxisValue"></param>
        /// <returns></returns>
        public double AxisValueToDoubleUs(int UsAxisValue)
        {
            // The value is widened to double before dividing, so fractions are kept. For example,
            // 12345 with AxesResolution 1000 gives 12.345.
            double i = UsAxisValue;
            i /= UsAxesValue.AxesResolution;
            return i;
        }

        #endregion /* Forza eventi */

        #region /* Delegate event external */
        public delegate Boolean ExternalLoadGcode(string InputPath, out string OutputPath);
        public ExternalLoadGcode MyExternalLoadGcode = null;

        #endregion /* Delegate event external */

        #region /* Delegate Us */
        void SetUsDelagate()
        {

            // Each delegate routes an IsoNs notification to its Go method, which marshals to the
            // context thread through mContext.
            MyIsoNs.MyGoEventAbsRel = new IsoNs.DGoEventAbsRel(GoEventAbsRel);

            MyIsoNs.MyGoEventAcqOk = new IsoNs.DGoEventAcqOk(GoAcquisitionExecuteChanged);

            MyIsoNs.MyGoEventAxisJogChanged = new IsoNs.DGoEventAxisJogChanged(GoSelectAxisJogChanged);

            MyIsoNs.MyGoEventDiamUt = new IsoNs.DGoEventDiamUt(GoToolDiameterChanged);

            MyIsoNs.MyGoEventEnabled = new IsoNs.DGoEventEnabled(GoAxisEnabledChanged);

            MyIsoNs.MyGoEventEndImport = new IsoNs.DGoEventEndImport(GoEndImportChanged);

            MyIsoNs.MyGoEventError = new IsoNs.DGoEventError(GoErrorChanged);

            MyIsoNs.MyGoEventExtPause = new IsoNs.DGoEventExtPause(GoExtPauseRequestChanged);

            MyIsoNs.MyGoEventExtRun = new IsoNs.DGoEventExtRun(GoExtRunRequestChanged);

            MyIsoNs.MyGoEventExtStop = new IsoNs.DGoEventExtStop(GoExtStopRequestChanged);

            MyIsoNs.MyGoEventFeed = new IsoNs.DGoEventFeed(GoFeedAxesChanged);

            MyIsoNs.MyGoEventHome = new IsoNs.DGoEventHome(GoAxisHomeChanged);

            MyIsoNs.MyGoEventInput = new IsoNs.DGoEventInput(GoDigitalInputChanged);

            MyIsoNs.MyGoEventLenUt = new IsoNs.DGoEventLenUt(GoToolLengthChanged);

            MyIsoNs.MyGoEventMexecute = new IsoNs.DGoEventMexecute(Go_M_CnC_ExecuteChanged);

            MyIsoNs.MyGoEventMoltVolChanged = new IsoNs.DGoEventMoltVolChanged(GoMultHandWeelChanged);

            MyIsoNs.MyGoEventMove = new IsoNs.DGoEventMove(GoAxesMoveChanged);

            MyIsoNs.MyGoEventNlinea = new IsoNs.DGoEventNlinea(GoWorklineDemandChanged);

            MyIsoNs.MyGoEventNlineaReal = new IsoNs.DGoEventNlineaReal(GoWorklineRealChanged);

            MyIsoNs.MyGoEventOffset = new IsoNs.DGoEventOffset(GoAxesOffsetValueChanged);

            MyIsoNs.MyGoEventOffsetTesta = new IsoNs.DGoEventOffsetTesta(GoHeadOffsetValueChanged);

            MyIsoNs.MyGoEventOnCloseCom = new IsoNs.DGoEventOnCloseCom(GoOnCloseComRequest);

            MyIsoNs.MyGoEventPause = new IsoNs.DGoEventPause(GoPauseChanged);

            MyIsoNs.MyGoEventPiano = new IsoNs.DGoEventPiano(GoWorkPlaneSetChanged);

            MyIsoNs.MyGoEventPotVper = new IsoNs.DGoEventPotVper(GoEnableExtOverrideChanged);

            MyIsoNs.MyGoEventVper = new IsoNs.DGoEventVper(GoOverrideValueChanged);

            MyIsoNs.MyGoEventQuotaR = new IsoNs.DGoEventQuotaR(GoAxesRealValueChanged);

            MyIsoNs.MyGoEventQuotaT = new IsoNs.DGoEventQuotaT(GoAxesDemandValueChanged);

            MyIsoNs.MyGoEventRunScript = new IsoNs.DGoEventRunScript(GoScriptChanged);

            MyIsoNs.MyGoEventRunStop = new IsoNs.DGoEventRunStop(GoRunStopChanged);

            MyIsoNs.MyGoEventSpeed = new IsoNs.DGoEventSpeed(GoSpeedSpindleChanged);

            MyIsoNs.MyGoEventStartImport = new IsoNs.DGoEventStartImport(GoStartImportChanged);

            MyIsoNs.MyGoEventStepMode = new IsoNs.DGoEventStepMode(GoStepModeChanged);

            MyIsoNs.MyGoEventTabUtChanged = new IsoNs.DGoEventTabUtChanged(GoTabToolChanged);

            MyIsoNs.MyGoEventUser = new IsoNs.DGoEventUser(GoVariableUserChanged);

            MyIsoNs.MyGoEventZeri = new IsoNs.DGoEventZeri(GoAxesOriginsValueChanged);

            MyIsoNs.MyRemoveMarkLine = new IsoNs.DRemoveMarkLine(GoRemoveMarkerLineChanged);

            MyIsoNs.MyMarkLine = new IsoNs.DMarkLine(GoRequestMarkerLineChanged);
        }
        #endregion /* Delegate Us */

        /// <summary>
        /// Notify stato G43
        /// </summary>
        /// <param name="_Value"></param>
        void GoG43Changed(bool _Value)
        {
            if (G43Changed != null)
            {
                // Send blocks the calling thread until the handler returns on the context thread.
                // The same holds for every notification below that uses Send.
                mContext.Send(new SendOrPostCallback(o =>
                {
                    G43Changed(this, _Value);
                }), null);
            }
        }

        /// <summary>
        /// Notify stato attivazione 2ndLimits
        /// </summary>
        /// <param name="_Value"></param>
        void Go2ndLimitsChanged(bool _Value)
        {
            if (Us2ndLimitsChanged != null)
            {
                mContext.Send(new SendOrPostCallback(o =>
                    {
                        Us2ndLimitsChanged(this, _Value);
                    }), null);
            }
        }
        
        /// <summary>
        /// Notify feed reale
        /// </summary>
        /// <param name="_Value"></param>
        void GoEventRealFeed(int _Value)
        {
            if (RealFeedAxesChanged != null)
            {
                mContext.Send(new SendOrPostCallback(o =>
                {
                    // Feed configuration values are read when the callback runs on the context
                    // thread.
                    RealFeedAxesChanged(this, new FeedArgs(_Value, MyMaster.GetLoadConfig.NdecimalFeed, MyMaster.GetLoadConfig.NunitaFeed, MyMaster.GetLoadConfig.MaxFeed, MyMaster.GetLoadConfig.VisuaZeri));
                }), null);
            }
        }

        /// <summary>
        /// Notify Hardware Key
        /// </summary>
        /// <param name="_Val">Stato</param>
        /// <param name="Key">Numero Key</param>
        void GoHwPress(bool _Val, int Key)
        {
            // BoolArgs takes an int, so the pressed state is passed as 1 or 0. Key values other
            // than 1 to 4 raise nothing.
            int _Value = 0;

            if (_Val) _Value = 1;

            if (Key == 1)
            {
                if (HwKey1Press != null)
                {
                    mContext.Send(new SendOrPostCallback(o =>
                    {
                        HwKey1Press(this, new BoolArgs(_Value));
                    }), null);
                }
            }

            if (Key == 2)
            {
                if (HwKey2Press != null)
                {
                    mContext.Send(new SendOrPostCallback(o =>
                    {
                        HwKey2Press(this, new BoolArgs(_Value));
                    }), null);
                }
            }

            if (Key == 3)
            {
                if (HwKey3Press != null)
                {
                    mContext.Send(new SendOrPostCallback(o =>
                    {
                        HwKey3Press(this, new BoolArgs(_Value));
                    }), null);
                }
            }

            if (Key == 4)
            {
                if (HwKey4Press != null)
                {
                    mContext.Send(new SendOrPostCallback(o =>
                    {
                        HwKey4Press(this, new BoolArgs(_Value));
                    }), null);
                }
            }
        }

        /// <summary>
        /// Notify stato parametri aggiornati
        /// </summary>
        internal void GoMachineParametersUpdates()
        {
            if (MachineParamatersUpdates != null)
            {
                mContext.Send(new SendOrPostCallback(o =>
                {
                    MachineParamatersUpdates(this, new BoolArgs(1));
                }), null);
            }
        }

        /// <summary>
        /// Notify chiusura per errore core
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MyMaster_NsFatalError(object sender, GalmeNex.NsFatalErr e)
        {
            if (UsFatalError != null)
            {
                mContext.Send(new SendOrPostCallback(o =>
                {
                    // Carries the CNC index so a host with several CNCs can tell which one failed.
                    UsFatalError(this, new UsFatalErr(e.FatalError, GetIndexCnC));
                }), null);
            }
        }

        /// <summary>
        /// Notifica richiesta attivazione marker 3D
        /// </summary>
        /// <param name="Nline">Linea richiesta marker</param>
        public void GoRequestMarkerLineChanged(int Nline)
        {
            if (RequestMarkerLineChanged != null)
            {
                // Exceptions from the handler come back through Send. They are discarded here so
                // the calling thread keeps running.
                try
                {
                    mContext.Send(new SendOrPostCallback(o =>
                    {
                        RequestMarkerLineChanged(this, new GenArgs(Nline));
                    }), null);
                }
                catch { }
            }
        }

        /// <summary>
        /// Notifica richiesta rimozione marker 3D
        /// </summary>
        public void GoRemoveMarkerLineChanged()
        {
            if (RemoveMarkerLineChanged != null)
            {
                mContext.Send(new SendOrPostCallback(o => { RemoveMarkerLineChanged(this, new GenArgs(0)); }), null);
            }
        }

        /// <summary>
        /// Notifica zeri macchina
        /// </summary>
        /// <param name="Value">Valore espresso in numero intero</param>
        /// <param name="AxisIndex">Numero asse</param>
        public void GoAxesOriginsValueChanged(Int32 Value, int AxisIndex)
        {
            if (AxesOriginsValueChanged != null)
            {
                mContext.Send(new SendOrPostCallback(o =>
                {
                    // AxisIndex must be a valid index into NdecimalQuote and NunitaQuote.
                    AxesOriginsValueChanged(this, new OffsetArgs(Value, AxisIndex, MyMaster.GetLoadConfig.NdecimalQuote[AxisIndex], MyMaster.GetLoadConfig.NunitaQuote[AxisIndex], MyMaster.GetLoadConfig.VisuaZeri));
                }), null);
            }
        }

        /// <summary>
        /// Notifica attivazione Ver esterno
        /// </summary>
        /// <param name="Value">1 O 0</param>
        public void GoEnableExtOverrideChanged(Int32 Value)
        {
            if (EnableExtOverrideChanged != null)
            {
                mContext.Send(new SendOrPostCallback(o =>
                {
                    EnableExtOverrideChanged(this, new BoolArgs(Value));
                }), null);
            }
        }

        /// <summary>
        /// Notifica Override feed attivo
        /// </summary>
        /// <param name="Value">Valore espresso in numero intero</param>
        public void GoOverrideValueChanged(Int32 Value)
        {
            if (OverrideValueChanged != null)
            {
                mContext.Send(new SendOrPostCallback(o =>
                {
                    OverrideValueChanged(this, new OverrideArgs(Value, MyMaster.GetLoadConfig.MaxVper));
                }), null);
            }
        }

        /// <summary>
        /// Notifica variabili utente Generiche
        /// </summary>
        /// <param name="Value">Valore a 32 bit</param>
        public void GoVariableUserChanged(Int32[] Value, Int32 Mask)
        {
            if (VariableUserChanged != null)
            {
                mContext.Send(new SendOrPostCallback(o =>
                    {
                        VariableUserChanged(this, new UserGeneric(Value, Mask));
                    }), null);
            }
        }

        /// <summary>
        /// Notifica tabella archivio utensile
        /// </summary>
        /// <param name="Value">1 -> attivata / 0 -> disattivata</param>
        public void GoTabToolChanged(int Value)
        {
            if (TabToolChanged != null)
            {
                mContext.Send(new SendOrPostCallback(o =>
                    {
                        TabToolChanged(this, new GenArgs(Value));
                    }), null);
            }
        }

        /// <summary>
        /// Notifica cambio mOde Step
        /// </summary>
        /// <param name="Value"></param>
        public void GoStepModeChanged(int Value)
        {
            if (StepModeChanged != null)
            {
                mContext.Send(new SendOrPostCallback(o =>
                    {
                        StepModeChanged(this, new BoolArgs(Value));
                    }), null);
            }
        }

        /// <summary>
        /// Notifica Start Import
        /// </summary>
        public void GoStartImportChanged(string ImportFilePath, string FileName)
        {
            if (StartImportChanged != null)
            {
                // Post queues the callback and returns at once, so import notifications never
                // block the caller. Only strings are captured, so delayed delivery sees the same
                // values.
                mContext.Post(new SendOrPostCallback(o =>
                    {
                        StartImportChanged(this, new EventImport(ImportFilePath, FileName));
                    }), null);
            }
        }

        /// <summary>
        /// Notifica velocità mandrino
        /// </summary>
        /// <param name="Value">Valore espresso in numero intero</param>
        public void GoSpeedSpindleChanged(Int32 Value)
        {
            if (SpeedSpindleChanged != null)
            {
                mContext.Send(new SendOrPostCallback(o =>
                {
                    SpeedSpindleChanged(this, new FeedArgs(Value, MyMaster.GetLoadConfig.NdecimalSpeed, MyMaster.GetLoadConfig.NunitaSpeed, MyMaster.GetLoadConfig.MaxSpeed, MyMaster.GetLoadConfig.VisuaZeri));
                }), null);
            }
        }

        /// <summary>
        /// Notifica Run Stop
        /// </summary>
        /// <param name="Value">1 = Run 0 = Stop</param>
        public void GoRunStopChanged(Int32 Value, int ActualCpu)
        {
            // RunStopChangedWithType is raised before RunStopChanged. TypeRun is read when the
            // callback runs, not when the core reports the change.
            if (RunStopChangedWithType != null)
            {
                mContext.Send(new SendOrPostCallback(o =>
                {
                    RunStopChangedWithType(this, new TypeRunArgs(Value, MyIsoNs.MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun));
                }), null);
            }

            if (RunStopChanged != null)
            {
                mContext.Send(new SendOrPostCallback(o =>
                {
                    RunStopChanged(this, new BoolArgs(Value));
                }), null);
            }
        }

        /// <summary>
        /// Notifica Script In Run
        /// </summary>
        /// <param name="Value">1 = Run 0 = Stop</param>
        public void GoScriptChanged(Int32 Value)
        {
            if (ScriptChanged != null)
            {
                mContext.Send(new SendOrPostCallback(o =>
                {
                    ScriptChanged(this, new BoolArgs(Value));
                }), null);
            }
        }

        /// <summary>
        /// Aggiorna quota teorica
        /// </summary>
        public void GoAxesDemandValueChanged(Int32[] RealValue, Int32[] Value, int Mask, Int32[] OldAXesValueReal)
        {
            if (AxesDemandValueChanged != null)
            {
                mContext.Send(new SendOrPostCallback(o =>
                {
                    // Because Send waits for the handler, the arrays are read before the caller
                    // can overwrite them.
                    AxesDemandValueChanged(this, new AxesValueArg(RealValue, Value, Mask, MyMaster.GetLoadConfig.NdecimalQuote, MyMaster.GetLoadConfig.NunitaQuote, MyMaster.GetLoadConfig.VisuaZeri, OldAXesValueReal, UsAxesValue.AxesResolution));
                }), null);
            }
        }

        /// <summary>
        /// Aggiorna quota reale
        /// </summary>
        public void GoAxesRealValueChanged(Int32[] RealValue, Int32[] Value, int Mask, Int32[] OldAXesValueReal)
        {
            if (AxesRealValueChanged != null)
            {
                mContext.Send(new SendOrPostCallback(o =>
                {
                    AxesRealValueChanged(this, new AxesValueArg(RealValue, Value, Mask, MyMaster.GetLoadConfig.NdecimalQuote, MyMaster.GetLoadConfig.NunitaQuote, MyMaster.GetLoadConfig.VisuaZeri, OldAXesValueReal, UsAxesValue.AxesResolution));
                }), null);
            }
        }

        /// <summary>
        /// Notifica piano di lavoro
        /// </summary>
        /// <param name="Value">Dato espresso in numero intero</param>
        public void GoWorkPlaneSetChanged(Int32 Value)
        {
            if (WorkPlaneSetChanged != null)
            {
                mContext.Send(new SendOrPostCallback(o =>
                {
                    WorkPlaneSetChanged(this, new WorkPlaneArgs(Value, MyMaster.GetLoadConfig.NomiAssi));
                }), null);
            }
        }

        /// <summary>
        /// Notifica accensione segnale pausa
        /// </summary>
        /// <param name="Value">Valore pausa</param>
        public void GoPauseChanged(Int32 Value, int CodePause, int Nline)
        {
            if (PauseChanged != null)
            {
                // Handler exceptions are discarded, as for marker requests.
                try
                {
                    mContext.Send(new SendOrPostCallback(o =>
                    {
                        PauseChanged(this, new PauseArgs(Value, CodePause, Nline));
                    }), null);
                }
                catch { }
            }
        }

        /// <summary>
        /// Notifica On Close COM Request
        /// </summary>
        public void GoOnCloseComRequest()
        {
            if (OnCloseComRequest != null)
            {
                mContext.Send(new SendOrPostCallback(o =>
                    {
                        OnCloseComRequest(this, new CloseComArgs());
                    }), null);
            }
        }

        /// <summary>
        /// Notifica Offset Testa
        /// </summary>
        /// <param name="Value">Valore espresso in numero intero</param>
        /// <param name="AxisIndex">Numero Asse</param>
        public void GoHeadOffsetValueChanged(Int32 Value, int AxisIndex)
        {
            if (HeadOffsetValueChanged != null)
            {
                mContext.Send(new SendOrPostCallback(o =>
                {
                    HeadOffsetValueChanged(this, new OffsetArgs(Value, AxisIndex, MyMaster.GetLoadConfig.NdecimalQuote[AxisIndex], MyMaster.GetLoadConfig.NunitaQuote[AxisIndex], MyMaster.GetLoadConfig.VisuaZeri));
                }), null);
            }
        }

        /// <summary>
        /// Notifica Offset Assi
        /// </summary>
        /// <param name="Value">Valore espresso in numero intero</param>
        /// <param name="AxisIndex">Numero Asse</param>
        public void GoAxesOffsetValueChanged(Int32 Value, int AxisIndex)
        {
            if (AxesOffsetValueChanged != null)
            {
                mContext.Send(new SendOrPostCallback(o =>
                {
                    AxesOffsetValueChanged(this, new OffsetArgs(Value, AxisIndex, MyMaster.GetLoadConfig.NdecimalQuote[AxisIndex], MyMaster.GetLoadConfig.NunitaQuote[AxisIndex], MyMaster.GetLoadConfig.VisuaZeri));
                }), null);
            }
        }

        /// <summary>
        /// Aggiorna linea GCODE Really
        /// </summary>
        /// <param name="Value">Dato espresso in numero intero</param>
        public void GoWorklineRealChanged(Int32 Value)
        {
            if (WorklineRealChanged != null)
            {
                // Handler exceptions are discarded so line updates never stop the caller.
                try
                {
                    mContext.Send(new SendOrPostCallback(o =>
                    {
                        WorklineRealChanged(this, new GenArgs(Value));
                    }), null);
                }
                catch { }
            }

        }

        /// <summary>
        /// Aggiorna linea GCODE ISO
        /// </summary>
        /// <param name="Value">Dato espresso in numero intero</param>
        public void GoWorklineDemandChanged(Int32 Value)
        {
            if (WorklineDemandChanged != null)
            {
                try
                {
                    mContext.Send(new SendOrPostCallback(o =>
                    {
                        WorklineDemandChanged(this, new GenArgs(Value));
                    }), null);
                }
                catch { }
            }

        }

        /// <summary>
        /// Aggiorna stato assi in movimento
        /// </summary>
        /// <param name="Value">0 = NO / 1 = SI</param>
        public void GoAxesMoveChanged(Int32 Value)
        {
            if (AxesMoveChanged != null)
            {
                mContext.Send(new SendOrPostCallback(o =>
                    {
                        AxesMoveChanged(this, new BoolArgs(Value));
                    }), null);
            }
        }

        /// <summary>
        /// Notifica Moltiplicatore Handweel
        /// </summary>
        /// <param name="Value">Dato espresso in numero intero</param>
        public void GoMultHandWeelChanged(Int32 Value)
        {
            if (MultHandWeelChanged != null)
            {
                mContext.Send(new SendOrPostCallback(o =>
                {
                    MultHandWeelChanged(this, new GenArgs(Value));
                }), null);
            }
        }

        /// <summary>
        /// Evento cambio tema
        /// </summary>
        /// <param name="NameStyle"></param>
        public void GoUsSetStyle(string NameStyle)
        {
            // Raised directly on the calling thread, unlike the other notifications, which go
            // through mContext.
            if(UsSetStyle!=null)
            UsSetStyle(this, new StyleArgs(NameStyle));
        }

        /// <summary>
        /// Notifica esecuzione funzione CNC
        /// </summary>
        /// <param name="Value">OPERATORI DI CONTROLLO / FUNZIONI MISCELLANEE ESEGUITI</param>
        public void Go_M_CnC_ExecuteChanged(Int32 Value)
        {
            if (M_CnC_ExecuteChanged != null)
            {
                mContext.Send(new SendOrPostCallback(o =>
                {
                    // MonCnC is read when the callback runs.
                    M_CnC_ExecuteChanged(this, new Mcnc(MyMaster.GetLink.MyCpu.MonCnC, Value));
                }), null);
            }
        }

        /// <summary>
        /// Notifica Lunghezza Utensile Attiva (G43)
        /// </summary>
        /// <param name="Value">Dato espresso in numero intero</param>
        public void GoToolLengthChanged(Int32 Value)
        {
            if (ToolLengthChanged != null)
            {
                mContext.Send(new SendOrPostCallback(o =>
                    {
                        ToolLengthChanged(this, new GenArgs(Value));
                    }), null);
            }
        }

        /// <summary>
        /// Notifica evento cambiamento ingressi digitali
        /// </summary>
        /// <param name="Input">Ingressi</param>
        /// <param name="State">Stato ingressi</param>
        public void GoDigitalInputChanged(Int32[] Input, bool[] State)
        {
            if (DigitalInputChanged != null)
            {
                mContext.Send(new SendOrPostCallback(o =>
                {
                    DigitalInputChanged(this, new DigitalInputArgs(Input, State));
                }), null);
            }
        }

        /// <summary>
        /// Notifica Homing Asse
        /// </summary>
        /// <param name="Value">1 = Homing eseguito / 0 = Homing perso</param>
        /// <param name="AxisIndex">Numero Asse</param>
        public void GoAxisHomeChanged(UInt32 Value, int AxisIndex)
        {
            if (AxisHomeChanged != null)
            {
                mContext.Send(new SendOrPostCallback(o =>
                {
                    // AxisIndex must be a valid index into NomiAssi, both here and in the log call
                    // below.
                    AxisHomeChanged(this, new HomingEnableArgs(((int)Value), AxisIndex, MyMaster.GetLoadConfig.NomiAssi[AxisIndex]));
                }), null);
            }

            // Order: subscribers see the new state, then the log entry is written, then the
            // all-axes check runs and may raise AllAxesReadyChanged.
            if (Value == 0)
                GoNotifyChanged(UsNotifyType.UsInfo, "@_AXIS HOMING LOST", MyMaster.GetLoadConfig.NomiAssi[AxisIndex]);
            else
                GoNotifyChanged(UsNotifyType.UsInfo, "@_AXIS HOMING PERFORMED", MyMaster.GetLoadConfig.NomiAssi[AxisIndex]);


            TestAllAxesReadyEvent();
        }

        /// <summary>
        /// Notifica valore feed assi
        /// </summary>
        /// <param name="Value">Valore espresso in numero intero</param>
        public void GoFeedAxesChanged(Int32 Value)
        {
            if (FeedAxesChanged != null)
            {
                mContext.Send(new SendOrPostCallback(o =>
                    {
                        FeedAxesChanged(this, new FeedArgs(Value, MyMaster.GetLoadConfig.NdecimalFeed, MyMaster.GetLoadConfig.NunitaFeed, MyMaster.GetLoadConfig.MaxFeed, MyMaster.GetLoadConfig.VisuaZeri));
                    }), null);
            }
        }

        /// <summary>
        /// Notifica richiesta esterna Stop
        /// </summary>
        /// <param name="Value">Valore esterna Stop attivata 0 = NO / 1 = SI</param>
        public void GoExtStopRequestChanged(Int32 Value)
        {
            if (ExtStopRequestChanged != null)
            {
                mContext.Send(new SendOrPostCallback(o =>
                    {
                        ExtStopRequestChanged(this, new BoolArgs(Value));
                    }), null);
            }
        }

        /// <summary>
        /// Notifica richiesta esterna Run
        /// </summary>
        /// <param name="Value">Valore esterna Run attivata 0 = NO / 1 = SI</param>
        public void GoExtRunRequestChanged(Int32 Value)
        {
            if (ExtRunRequestChanged != null)
            {
                mContext.Send(new SendOrPostCallback(o =>
                    {
                        ExtRunRequestChanged(this, new BoolArgs(Value));
                    }), null);
            }
        }

        /// <summary>
        /// Notifica richiesta esterna Pause
        /// </summary>
        /// <param name="Value">Valore esterna Pause attivata 0 = NO / 1 = SI</param>
        public void GoExtPauseRequestChanged(Int32 Value)
        {
            if (ExtPauseRequestChanged != null)
            {
                mContext.Send(new SendOrPostCallback(o =>
                    {
                        ExtPauseRequestChanged(this, new BoolArgs(Value));
                    }), null);
            }
        }

        /// <summary>
        /// Notifica allarme e Recupera informazioni
        /// </summary>
        /// <param name="Value">0 = Reset allarmi / altro = Allarme presente</param>
        public void GoErrorChanged(Int32 Value)
        {
            // Zero clears the first GruppiAllarm alarm words starting at AddrAllarmi. Any other
            // value reads and reports the alarm.
            if (Value == 0)
            {
                for (int i = 0; i < MyMaster.GetLoadConfig.GruppiAllarm; i++)
                    MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrAllarmi + i, 0);
            }
            else
                GetError(Value);

        }

        /// <summary>
        /// The error type is read from AddrAllarmi+8 and the G-code line from AddrAllarmi+7. A type
        /// of zero skips the G-code notification, and only the CNC alarm check runs.
        /// </summary>
        void GetError(int Value)
        {

            //READ ERROR TYPE.
            int TypeError = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrAllarmi + 8);

            //IF = FALSE. IS A CINC ERROR.
            if (TypeError != 0)
            {
                int nLine = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrAllarmi + 7);

                UsNotifyType nType;
                string Txt = "";
                string Tag;

                if (TypeError < 1000)
                {
                    nType = UsNotifyType.UsGcodeDefineError;
                    Txt = " : " + MyMaster.GetLoadConfig.GetDefineError(TypeError - 1);
                    Tag = "@_USER DEFINE ERROR";
                }
                else
                {
                    nType = UsNotifyType.UsGcodeError;
                    Txt = " : " + (nLine + 1).ToString() + " " + MyMaster.GetLoadConfig.GetInternalError(TypeError - 1000);
                    Tag = "@_GCODE ERROR AT LINE";
                }

                GoNotifyChanged(nType, Tag, Txt);
            }


            //READ CN CNC ERROR MASK.
            MyMaster.GetLink.MyCpu.ForceReadCnAllarm = true;

            // Sets the flag, then polls every 10 ms until the CPU side clears it, so CncIsError
            // reads fresh alarm words. There is no time limit, and the calling thread waits as
            // long as the flag stays set.
            while (true)
            {
                Thread.Sleep(10);
                if (!MyMaster.GetLink.MyCpu.ForceReadCnAllarm)
                {
                    break;
                }
            }

            int CNCErrorLevel = CncIsError();
            // Zero means GetCnError returned null, and no CNC notification is raised.
            if (CNCErrorLevel == 0) return;

            UsNotifyType nTypeC;
            string TagC;


            if (CNCErrorLevel == 2)
            {
                nTypeC = UsNotifyType.UsCncWarning;
                TagC = "@_CNC WARNING";
            }
            else
            {
                nTypeC = UsNotifyType.UsCncAlarm;
                TagC = "@_CNC ALARM";
            }

            GoNotifyChanged(nTypeC, TagC, null);

        }
        int CncIsError()
        {
            int[] CnAllarm = new int[8];

            for (int i = 0; i < MyMaster.GetLoadConfig.GruppiAllarm; i++)
                CnAllarm[i] = MyMaster.GetLink.ReadInt32(MyMaster.GetFixedVar.AddrAllarmi + i);

            string[] sError = MyMaster.GetLoadConfig.GetCnError(CnAllarm, out bool IsAlarm);


            //CHEK IF OK.
            if (sError == null)
                return 0;

            if (IsAlarm)
                return 2;

            return 1;
        }


       /// <summary>
       /// Notify Registrazione Componenti
       /// </summary>
        public void GoUsRegisterComponents()
        {
            if (UsRegisterComponents != null)
            {

                mContext.Send(new SendOrPostCallback(o =>
                    {
                        UsRegisterComponents(this,new GenArgs(1));
                    }), null);

            }
        }

        /// <summary>
        /// Notifica Nofiche IsoRun
        /// </summary>
        /// <param name="NotifyType"></param>
        /// <param name="NotifyDescription"></param>
        /// <param name="Tag"></param>
        public void GoNotifyChanged(UsNotifyType NotifyType, string NotifyDescription, Object Tag)
        {

            // Logging also produces the translation, and the event carries that translated text.
            // Before SetIsoUsCnC creates the log, the translation is empty.
            string NotifyTranslate= AppendUsLogFile(NotifyType, NotifyDescription, Tag);

            if (UsNotifyChanged != null)
            {
                mContext.Send(new SendOrPostCallback(o =>
                {
                    UsNotifyChanged(this, new UsNotify(NotifyType, NotifyTranslate, Tag));
                }), null);
            }
        }

        string AppendUsLogFile(UsNotifyType NotifyType, string NotifyDescription, Object Tag)
        {
            // The log is null until SetIsoUsCnC creates it. Until then this logs nothing and
            // returns an empty translation.
            if (UsLogFile == null) return "";

            // Locale.Instance maps keys such as @_START SESSION to display text.
            string NotifyTranslate = Locale.Instance[NotifyDescription];
            String _Tag = "";

            // Only a string Tag is written to the log line. Any other type leaves the tag empty.
            if (Tag != null)
            {
                Type myT = Tag.GetType();
                if (myT == typeof(string))
                    _Tag = Tag.ToString();
            }

            if (_Tag != null)
                UsLogFile.AppendUsLog = NotifyType.ToString() + " --> " + NotifyTranslate + " : " + _Tag;
            else
                UsLogFile.AppendUsLog = NotifyType.ToString() + " --> " + NotifyTranslate;

            return NotifyTranslate;
        }

        /// <summary>
        /// Notifica End Import
        /// </summary>
        public void GoEndImportChanged(string ImportFilePath, string FileName)
        {
            if (EndImportChanged != null)
            {
                mContext.Post(new SendOrPostCallback(o =>
                    {
                        EndImportChanged(this, new EventImport(ImportFilePath, FileName));
                    }), null);
            }
        }
        /// <summary>
        /// -1 matches neither 0 nor 1, so the first check always raises AllAxesReadyChanged. After
        /// that, only a change of state raises it.
        /// </summary>
        int _FlagAllAxesReady = -1;
        void TestAllAxesReadyEvent()
        {

            int _TestEvent;

            if (!UsAxesHomingEnable.AllAxesReady) _TestEvent = 0; else _TestEvent = 1;

            if (_TestEvent != _FlagAllAxesReady)
            {
                _FlagAllAxesReady = _TestEvent;

                if (AllAxesReadyChanged != null)
                {
                    mContext.Send(new SendOrPostCallback(o =>
                    {
                        AllAxesReadyChanged(this, new BoolArgs(_TestEvent));
                    }), null);
                }

            }

        }


        /// <summary>
        /// Notifica stato abilitazione asse
        /// </summary>
        /// <param name="Value">1 = Abilitato / 0 = Disabilitato</param>
        public void GoAxisEnabledChanged(UInt32 Value, int AxisIndex)
        {
            if (AxisEnabledChanged != null)
            {
                mContext.Send(new SendOrPostCallback(o =>
                {
                    AxisEnabledChanged(this, new HomingEnableArgs(((int)Value), AxisIndex, MyMaster.GetLoadConfig.NomiAssi[AxisIndex]));
                }), null);
            }

            // Same order as homing: event, log entry, all-axes check.
            if (Value == 0)
                GoNotifyChanged(UsNotifyType.UsInfo, "@_AXIS DISABLED", MyMaster.GetLoadConfig.NomiAssi[AxisIndex]);
            else
                GoNotifyChanged(UsNotifyType.UsInfo, "@_AXIS ENABLED", MyMaster.GetLoadConfig.NomiAssi[AxisIndex]);

            TestAllAxesReadyEvent();
        }

       

        /// <summary>
        /// Notifica Diametro Tool
        /// </summary>
        /// <param name="Value">Dato espresso in numero intero</param>
        public void GoToolDiameterChanged(Int32 Value)
        {
            if (ToolDiameterChanged != null)
            {
                mContext.Send(new SendOrPostCallback(o =>
                {
                    ToolDiameterChanged(this, new GenArgs(Value));
                }), null);
            }
        }

        /// <summary>
        /// Notifica SelectAxisJogChanged
        /// </summary>
        /// <param name="Value">Dato espresso in numero intero</param>
        public void GoSelectAxisJogChanged(Int32 Value)
        {
            if (SelectAxisJogChanged != null)
            {
                mContext.Send(new SendOrPostCallback(o =>
                    {
                        SelectAxisJogChanged(this, new GenArgs(Value));
                    }), null);
            }
        }

        /// <summary>
        /// Notifica Comando Acquisizione Position
        /// </summary>
        /// <param name="Value">0 = Default / 1 = Acquisizione</param>
        public void GoAcquisitionExecuteChanged(Int32 Value)
        {
            if (AcquisitionExecuteChanged != null)
            {
                mContext.Send(new SendOrPostCallback(o =>
                    {
                        AcquisitionExecuteChanged(this, new BoolArgs(Value));
                    }), null);
            }
        }

        /// <summary>
        /// Notifica Abs Rel
        /// </summary>
        /// <param name="Value">0 = Relativo / 1 = Assoluto</param>
        public void GoEventAbsRel(Int32 Value)
        {
            if (AbsRelChanged != null)
            {
                mContext.Send(new SendOrPostCallback(o =>
                    {
                        AbsRelChanged(this, new BoolArgs(Value));
                    }), null);
            }
        }

        #region /* Us property */

        /// <summary>
        /// Piano di lavoro attivo
        /// </summary>
        public int[] WorkPlaneSet
        {
            // Returns the live array for CPU 0. Changing its elements writes controller data
            // directly.
            get { return MyMaster.GetLink.MyCpu.VarCpu[0].PianoLav; }
            set
            {
                // Arrays of any length other than 2 are ignored without error. Elements are copied
                // into the existing array, so references taken from the getter see the change.
                if (value.Length != 2) return;
                for (int i = 0; i < value.Length; i++)
                    MyMaster.GetLink.MyCpu.VarCpu[0].PianoLav[i] = value[i];
            }
        }

        /// <summary>
        /// Oggetto registrazione componenti UsWork
        /// </summary>
        public List<Object> UsFrameworkComponents
        {
            // Returns the same list instance every time, so additions by callers are shared.
            get
            {
                return _UsFrameworkComponents;
            }
        }

        /// <summary>
        /// Cartella di installazione IsoNs
        /// </summary>
        public string GetPathIsoUs
        {
            get { return MyIsoNs.Config.NsConfig.GetPathIsoNs; }
        }

        /// <summary>
        /// Nome configurazione IsoNs
        /// </summary>
        public String GetNameConfigIsoUs
        {
            get { return MyIsoNs.Config.NsConfig.GetNameConfig; }
        }

        /// <summary>
        /// Determina se la pagina è in esecuzione in modo IsoUs
        /// </summary>
        public Boolean IsoUsModeRun
        {
            // True unless the link reports a demo version.
            get { return !MyMaster.GetLink.IsDemoVersion; }
        }

        public UsCompilerCs UsCompiler
        {
            get { return m_Compiler; }
        }

        public UsMultiProcess MultiProcess
        {
            get { return m_MultiProcess; }
        }

        public UsCmdManagerCs UsCmdManager
        {
            get { return m_CmdManager; }
        }

        public UsToolInfoCs UsToolInfo
        {
            get { return m_ToolInfo; }
        }
        public UsPositionerCs UsPositioners
        {
            get { return m_Positioner; }
        }
        public UsSpindleManager SpindleManager
        {
            get { return m_SpindleManager; }
        }


        /// <summary>
        /// Property istanza 2nd Limits
        /// </summary>
        public Us2ndLimitsManager Us2ndLimits
        {
            get { return m_Us2ndLimits; }
        }

        /// <summary>
        /// Eventi applicativo
        /// </summary>
        public UsLogFileCs UsLogFile
        {
            get
            {
                return m_UsLogFile;
            }
        }

        

        public UsUtilityCs UsUtility
        {
            get { return m_Utility; }
        }

        public UsPassWordManagementCs UsPassWordManagement
        {
            get { return m_PassWordManagement; }
        }

        /// <summary>
        /// Movimentazione manuale e comandi HomeJog
        /// </summary>
        public UsAxesManualJogCs UsAxesManualJog
        {
            get
            {
                return m_AxesManualJog;
            }
        }

        public UsRemoteControlCs UsRemoteControl
        {
            get { return m_RemoteControl; }
        }

        /// <summary>
        /// Variabili controller statiche
        /// </summary>
        public UsStaticVariablesCs UsStaticVariables
        {
            get { return m_StaticVariables; }
        }

        /// <summary>
        /// Property per CNCStatusWord
        /// </summary>
        public UsCnCStatusWordCs UsCnCStatusWord
        {
            get { return m_CnCStatusWord; }
        }

        /// <summary>
        /// Property per GCODE Variables
        /// </summary>
        public UsGcodeVariablesCs UsGcodeVariables
        {
            get { return m_GcodeVariables; }
        }

        /// <summary>
        /// Property per CNCErrors
        /// </summary>
        public UsCnCErrorsCs UsCnCErrors
        {
            get { return m_CnCErrors; }
        }

        /// <summary>
        /// Property per CNC M functions
        /// </summary>
        public UsCncMFunctionsCs UsCncMFunctions
        {
            get { return m_CncMFunctions; }
        }

        /// <summary>
        /// Property per CNC Memory
        /// </summary>
        public UsCnCMemoryCs UsCnCMemory
        {
            get { return m_CnCMemory; }
        }

        /// <summary>
        /// Property per AxesValue
        /// </summary>
        public UsAxesValueCs UsAxesValue
        {
            get { return m_AxesValue; }
        }

        /// <summary>
        /// Property per InputOutput
        /// </summary>
        public UsInputOutputCs UsInputOutput
        {
            get { return m_InputOutput; }
        }

        /// <summary>
        /// Property per UserCnCVariables
        /// </summary>
        public UsUserCnCVariablesCs UsUserGenericVariables
        {
            get { return m_UserCnCVariables; }
        }

        /// <summary>
        /// Property per Machine Parameters
        /// </summary>
        public UsMachineParametersCs UsMachineParameters
        {
            get { return m_MachineParameters; }
        }

        /// <summary>
        /// Property per Config
        /// </summary>
        public UsConfigCs UsConfig
        {
            get { return m_UsConfig; }
        }

        /// <summary>
        /// Property per Offset And Origins
        /// </summary>
        public UsOffsetAndOriginsCs UsOffsetAndOrigins
        {
            get { return m_OffsetAndOrigins; }
        }

        /// <summary>
        /// Property per Axes Homing Enable
        /// </summary>
        public UsAxesHomingEnableCs UsAxesHomingEnable
        {
            get { return m_AxesHomingEnable; }
        }

        /// <summary>
        /// Property per BreakPoints
        /// </summary>
        public UsBreakPointsCs UsBreakPoints
        {
            get { return m_BreakPoints; }
        }

        /// <summary>
        /// Property per OverrideFeed
        /// </summary>
        public UsOverrideFeedCs UsOverrideFeed
        {
            get { return m_OverrideFeed; }
        }

        /// <summary>
        /// Property per M Functions
        /// </summary>
        public UsMHMfunctionsCs UsMHMfunctions
        {
            get { return m_MHMfunctions; }
        }

        /// <summary>
        /// Property per Simulatione IsoUs
        /// </summary>
        public UsSimulationCs UsSimulation
        {
            get { return m_Simulation; }
        }


        public UsCalcTimeCs UsCalcTime
        {
            get
            {
                return this.m_UsCalcTime;
            }
        }

        /// <summary>
        /// Property per simulazione Reale
        /// </summary>
        public UsRealSimulation UsRealSimulation
        {
            get { return m_UsRealSimulation; }
        }

        /// <summary>
        /// Property per Run GCode IsoUs
        /// </summary>
        public UsGcodeRunCs UsGcodeRun
        {
            get { return m_GcodeRun; }
        }

        /// <summary>
        /// Property per ReTrace IsoUs
        /// </summary>
        public UsRetraceCs UsRetrace
        {
            get { return m_Retrace; }
        }

        /// <summary>
        /// Property ToolsHeadsTable IsoUs
        /// </summary>
        public UsToolsHeadsTableCs UsToolsHeadsTable
        {
            get { return m_ToolsHeadsTable; }
        }

        /// <summary>
        /// Property per Probe IsoUs
        /// </summary>
        public UsProbeCs UsProbe
        {
            get { return m_UsProbeCs; }
        }

        #endregion

        /// <summary>
        /// Metodo per aprire la libreria IsoNs
        /// </summary>
        /// <param name="CnCIndex">CnC definito nella configurazione</param>
        /// <param name="CfgName">Nome configurazione ISONS</param>
        public void SetIsoUsCnC(int CnCIndex, string CfgName)
        {
            _CnCIndex = CnCIndex;

            // Only CNC 0 records the install path and configuration name in the registry,
            // including the InstallPathUs key that UsUpdate reads. Only CNC 0 creates the default
            // data folders.
            if (CnCIndex == 0)
            {
                Microsoft.Win32.Registry.SetValue(KeyNameUs, "ISONS", Application.StartupPath);
                Microsoft.Win32.Registry.SetValue(KeyName, "ISONS", Application.StartupPath);
                Microsoft.Win32.Registry.SetValue(NomeConf, "ISONS", CfgName);

                CreateDefault();
            }
            // Core failures reach the caller as a plain Exception carrying only the original
            // message. The fatal-error handler is attached only after SetCn and DownLoadParameters
            // succeed.
            try
            {
                MyIsoNs.SetCn(CnCIndex);
                UsMachineParameters.DownLoadParameters();
                MyIsoNs.MyMaster.NsFatalError += new EventHandler<GalmeNex.NsFatalErr>(MyMaster_NsFatalError);
            }
            catch (Exception Ex)
            {
                throw new Exception(Ex.Message);
            }

            // The log exists only from here. Notifications raised earlier translate to empty text
            // and are not logged.
            m_UsLogFile = new UsLogFileCs(this);
            AppendUsLogFile(UsNotifyType.UsInfo, "@_START SESSION", null);

            // Needs the CNC index set above, because both external options are read from this
            // CNC's environment values.
            InitEnvironmentVar();
            //ASSEGNO DELEGATI MASTER PER NOTIFICA EVENTI
            MyMaster.MyKeyHFPress = new GalmeNex.Master.DGoEventF1(GoHwPress);
            // PutNotify writes to UsLogFile, so it is handed to the master only after the log
            // exists.
            MyMaster.PutNotify = new GalmeNex.Master.DPutNotify(PutNotify);
            MyMaster.GoEventRealFeed = new GalmeNex.Master.DGoEventRealFeed(GoEventRealFeed);
            MyMaster.GoEventG43 = new GalmeNex.Master.DGoEventG43(GoG43Changed);
            MyMaster.GoEvent2ndLimitsActivate = new GalmeNex.Master.DGoEvent2ndLimitsActivate(Go2ndLimitsChanged);

            //IMPOSTO ZOOM 3D IN FUNZIONE MODELLO CINEMATICA.
            UsUtility._CheckToolBarConfig();

        }

        /// <summary>
        /// Property per contenitore CnCIndex
        /// </summary>
        public int GetIndexCnC
        {
            // Stays 0 until SetIsoUsCnC assigns it.
            get { return _CnCIndex; }
        }

        #region /* Object User */
        /// <summary>
        /// Variabile oggetto utente
        /// </summary>
        public Object UserObject { get; set; }

        /// <summary>
        /// Proprietà oggetto utente (ObjectTag)
        /// </summary>
        public object Tag { get; set; }
        #endregion /* Object User */

        /// <summary>
        /// Proprietà master IsoUs
        /// </summary>
        public GalmeNex.Master MyMaster
        {
            // Read through MyIsoNs on every access.
            get { return MyIsoNs.MyMaster; }
        }

        /// <summary>
        /// Costruttore oggetto dati per lingua slaghati
        /// </summary>
        public System.Globalization.NumberFormatInfo NewProvider = new System.Globalization.NumberFormatInfo();

        #region /* Eventi IsoUs */
        /// <summary>
        /// Evento cambio tema
        /// </summary>
        public event EventHandler<StyleArgs> UsSetStyle;

        /// <summary>
        /// Evento cambio CnC visualizzata
        /// </summary>
        public event EventHandler<int> UsInterfaceViewChanged;

        /// <summary>
        /// Evento errore fatale core
        /// </summary>
        public event EventHandler<UsFatalErr> UsFatalError;

        /// <summary>
        /// Evento Start Import
        /// </summary>
        public event EventHandler<EventImport> StartImportChanged;

        /// <summary>
        /// Evento End Import
        /// </summary>
        public event EventHandler<EventImport> EndImportChanged;

        /// <summary>
        /// Modifica tabella utensili
        /// </summary>
        public event EventHandler<GenArgs> TabToolChanged;

        /// <summary>
        /// Modifica moltiplicatore Handweel
        /// </summary>
        public event EventHandler<GenArgs> MultHandWeelChanged;

        /// <summary>
        /// Modifica Asse Jog
        /// </summary>
        public event EventHandler<GenArgs> SelectAxisJogChanged;

        /// <summary>
        /// Rimozione marker 3d
        /// </summary>
        public event EventHandler<GenArgs> RemoveMarkerLineChanged;

        /// <summary>
        /// Richiesta attivazione 3D
        /// </summary>
        public event EventHandler<GenArgs> RequestMarkerLineChanged;

        /// <summary>
        /// Modifica quota teorica IsoNet
        /// </summary>
        public event EventHandler<AxesValueArg> AxesDemandValueChanged;

        /// <summary>
        /// Modifica quota reale IsoNet
        /// </summary>
        public event EventHandler<AxesValueArg> AxesRealValueChanged;

        /// <summary>
        /// Modifica valore variabili utente generiche a 32 bit
        /// </summary>
        public event EventHandler<UserGeneric> VariableUserChanged;

        /// <summary>
        /// Modifica Zeri Assi
        /// </summary>
        public event EventHandler<OffsetArgs> AxesOriginsValueChanged;

        /// <summary>
        /// Modifica Offset Assi
        /// </summary>
        public event EventHandler<OffsetArgs> AxesOffsetValueChanged;

        /// <summary>
        /// Modifica Offset Testa
        /// </summary>
        public event EventHandler<OffsetArgs> HeadOffsetValueChanged;

        
        /// <summary>
        /// Modifica linea G-CODE
        /// </summary>
        public event EventHandler<GenArgs> WorklineDemandChanged;

        /// <summary>
        /// Modifica linea G-CODE
        /// </summary>
        public event EventHandler<GenArgs> WorklineRealChanged;

        /// <summary>
        /// Evento cambio diametro utensile
        /// </summary>
        public event EventHandler<GenArgs> ToolDiameterChanged;

        /// <summary>
        /// Evento cambio lunghezza utensile attiva (G43)
        /// </summary>
        public event EventHandler<GenArgs> ToolLengthChanged;

        /// <summary>
        /// Evento variazione feed
        /// </summary>
        public event EventHandler<FeedArgs> FeedAxesChanged;


        /// <summary>
        /// Evento variazione feed Causa Ad / De Acc  Jog o Movimento Programma
        /// </summary>
        public event EventHandler<FeedArgs> RealFeedAxesChanged;


        /// <summary>
        /// Evento velocità mandrino
        /// </summary>
        public event EventHandler<FeedArgs> SpeedSpindleChanged;

        /// <summary>
        /// Evento valore override feed
        /// </summary>
        public event EventHandler<OverrideArgs> OverrideValueChanged;

        /// <summary>
        /// Evento piano di lavoro
        /// </summary>
        public event EventHandler<WorkPlaneArgs> WorkPlaneSetChanged;

        /// <summary>
        /// Evento Run Stop
        /// </summary>
        public event EventHandler<BoolArgs> RunStopChanged;

        /// <summary>
        /// Evento Run Stop Information
        /// </summary>
        public event EventHandler<TypeRunArgs> RunStopChangedWithType;


        /// <summary>
        /// Evento Script In Run
        /// </summary>
        public event EventHandler<BoolArgs> ScriptChanged;

        

        /// <summary>
        /// Evento Ext Run Request
        /// </summary>
        public event EventHandler<BoolArgs> ExtRunRequestChanged;

        /// <summary>
        /// Evento Ext Pause Request
        /// </summary>
        public event EventHandler<BoolArgs> ExtPauseRequestChanged;

        /// <summary>
        /// Evento Ext Stop Request
        /// </summary>
        public event EventHandler<BoolArgs> ExtStopRequestChanged;

        /// <summary>
        /// Evento assi in movimento
        /// </summary>
        public event EventHandler<BoolArgs> AxesMoveChanged;

        /// <summary>
        /// Evento abilitazione override feed esterno
        /// </summary>
        public event EventHandler<BoolArgs> EnableExtOverrideChanged;

        /// <summary>
        /// Modo Step
        /// </summary>
        public event EventHandler<BoolArgs> StepModeChanged;

        /// <summary>
        /// Modo Quote assolute Vs Relative
        /// </summary>
        public event EventHandler<BoolArgs> AbsRelChanged;


        /// <summary>
        /// Esegui M CNC
        /// </summary>
        public event EventHandler<Mcnc> M_CnC_ExecuteChanged;

        /// <summary>
        /// Esegui Acquisizione punto
        /// </summary>
        public event EventHandler<BoolArgs> AcquisitionExecuteChanged;


        /// <summary>
        /// Attiva pausa
        /// </summary>
        public event EventHandler<PauseArgs> PauseChanged;

        /// <summary>
        /// Evento cambio stato Home asse
        /// </summary>
        public event EventHandler<HomingEnableArgs> AxisHomeChanged;

        /// <summary>
        /// Evento cambio stato abilitazione asse
        /// </summary>
        public event EventHandler<HomingEnableArgs> AxisEnabledChanged;

        /// <summary>
        /// Evento On Close COM Request
        /// </summary>
        public event EventHandler<CloseComArgs> OnCloseComRequest;



        /// <summary>
        /// Evento cambio ingressi digitali
        /// </summary>
        public event EventHandler<DigitalInputArgs> DigitalInputChanged;

        /// <summary>
        /// Evento Notify
        /// </summary>
        public event EventHandler<UsNotify> UsNotifyChanged;

        /// <summary>
        /// Evento registrazione componenti
        /// </summary>
        public event EventHandler<GenArgs> UsRegisterComponents;

        /// <summary>
        /// Evento all axes ready
        /// </summary>
        public event EventHandler<BoolArgs> AllAxesReadyChanged;

        /// <summary>
        /// Evento Hardware Key VideoCore 1
        /// </summary>
        public event EventHandler<BoolArgs> HwKey1Press;

        /// <summary>
        /// Evento Hardware Key VideoCore 2
        /// </summary>
        public event EventHandler<BoolArgs> HwKey2Press;

        /// <summary>
        /// Evento Hardware Key VideoCore 3
        /// </summary>
        public event EventHandler<BoolArgs> HwKey3Press;

        /// <summary>
        /// Evento Hardware Key VideoCore 4
        /// </summary>
        public event EventHandler<BoolArgs> HwKey4Press;

        /// <summary>
        /// Evento Machine parameters update
        /// </summary>
        public event EventHandler<BoolArgs> MachineParamatersUpdates;

        /// <summary>
        /// Evento variazione stato G43
        /// </summary>
        public event EventHandler<bool> G43Changed;

        /// <summary>
        /// Evento variazione stato 2ndLimits
        /// </summary>
        public event EventHandler<bool> Us2ndLimitsChanged;

        #endregion /* Eventi IsoUs */

        #region /* Struct */
        /// <summary>
        /// Struttura Usita per Error
        /// </summary>
        public struct UsErrorCompiler
        {
            /// <summary>
            /// Numero Linea
            /// </summary>
            public int Nline;

            /// <summary>
            /// Token
            /// </summary>
            public string Token;

            /// <summary>
            /// Descrizione errore
            /// </summary>
            public string ErrorType;
        }

        #endregion /* Struct */

        /// <summary>
        /// Tipi di notifica
        /// </summary>
        public enum UsNotifyType { UsCncAlarm, UsCncWarning, UsGcodeError, UsGcodeDefineError, UsInfo, Error, Warning, Info, Interferences, ArcError, Home, UPDATE, EmergencyUnlocking, ReadyReset, ReadyProductionSafe }
    }
}

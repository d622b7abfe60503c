/*
 * Director owns a Link built from the Master and forwards connection settings, Connect and Close
 * to it. SetDelegateToVirtual creates a Vcpu and exposes its memory read and write methods through
 * the public delegate fields. PausaProg, StopProg and RunProg drive program execution by setting
 * flags and addresses in the Vcpu's per-CPU state, where VarCpu[0] is the main program and
 * VarCpu[1] the secondary one. RunProg calls InitVarRun and InitInterrupt to reset run state
 * before a full start. MyCpu is null until SetDelegateToVirtual runs, so the thread, pause, stop
 * and run members need that call first.
 */
namespace GalmeNex.Gest
{
    public class Director
    {
        /// <summary>
        /// Created once in the constructor, and every connection property below reads and writes
        /// through it.
        /// </summary>
        private Link MyLink;
        /// <summary>
        /// Stays null until SetDelegateToVirtual runs, and that method replaces it with a new Vcpu
        /// each time it is called.
        /// </summary>
        public Vcpu MyCpu;
        /// <summary>
        /// This field and the delegate fields after it stay null until SetDelegateToVirtual binds
        /// them to the matching Vcpu methods.
        /// </summary>
        public DReadDouble ReadDouble;
        public DReadInt32 ReadInt32;
        public DWriteDouble WriteDouble;
        public DWriteInt32 WriteInt32;
        public DReadCharMemory ReadCharMemory;
        public DWriteCharMemory WriteCharMemory;
        public DReadByte ReadByte;
        public DReadInt32Memory ReadInt32Memory;
        public DWriteCommand WriteCommand;
        private Master MyMaster;

        public Director(Master My)
        {
            MyLink = new Link(My);
            MyMaster = My;
        }

        public Link GetVeryLink => MyLink;

        /// <summary>
        /// Builds a new Vcpu for the Master and binds every delegate field to that instance.
        /// Delegates captured by callers before a second call keep pointing at the earlier Vcpu.
        /// </summary>
        internal void SetDelegateToVirtual()
        {
            MyCpu = new Vcpu(MyMaster);
            ReadDouble = new DReadDouble(MyCpu.ReadDouble);
            ReadInt32 = new DReadInt32(MyCpu.ReadInt32);
            WriteInt32 = new DWriteInt32(MyCpu.WriteInt32);
            WriteDouble = new DWriteDouble(MyCpu.WriteDouble);
            ReadCharMemory = new DReadCharMemory(MyCpu.ReadCharMemory);
            WriteCharMemory = new DWriteCharMemory(MyCpu.WriteCharMemory);
            ReadByte = new DReadByte(MyCpu.ReadByte);
            ReadInt32Memory = new DReadInt32Memory(MyCpu.ReadInt32Memory);
            // WriteCommand is bound to the same Vcpu.WriteInt32 as WriteInt32, which is possible
            // because DWriteCommand takes the same (int, int) parameters.
            WriteCommand = new DWriteCommand(MyCpu.WriteInt32);
        }

        public Link.TpcCon PortType
        {
            get => MyLink.PortType;
            set => MyLink.PortType = value;
        }

        public string IpAddr
        {
            get => MyLink.IpAddr;
            set => MyLink.IpAddr = value;
        }

        public int IPPort
        {
            get => MyLink.IPPort;
            set => MyLink.IPPort = value;
        }

        public int NumComRs232
        {
            // Exposes the Link's ComPort under the name NumComRs232.
            get => MyLink.ComPort;
            set => MyLink.ComPort = value;
        }

        public int EthernetTimeOut
        {
            get => MyLink.EthernetTimeOut;
            set => MyLink.EthernetTimeOut = value;
        }

        public int BaudRate
        {
            get => MyLink.BaudRate;
            set => MyLink.BaudRate = value;
        }

        public int TimeOutRs232
        {
            get => MyLink.RS232TimeOut;
            set => MyLink.RS232TimeOut = value;
        }

        public void Connect() => MyLink.Connect();

        /// <summary>
        /// Only toggles ConnectThread on the Vcpu; how the thread reacts to that flag is decided
        /// inside Vcpu.
        /// </summary>
        public void StartThread() => MyCpu.ConnectThread = true;

        public void StopThread() => MyCpu.ConnectThread = false;

        /// <summary>
        /// Requests a pause of the main program only. The request is dropped while ActualCpu is 1,
        /// and the flag moves only from 0 to 1, so a pause already pending, or one being resumed
        /// (RunProg sets 3), is not overwritten.
        /// </summary>
        public void PausaProg()
        {
            if (MyCpu.ActualCpu == 1) return;
            if (MyCpu.VarCpu[0].PauseFromUser == 0)
                MyCpu.VarCpu[0].PauseFromUser = 1;
        }

        public void StopProg()
        {
            // With a stop macro in use, StopMode 1 ignores the stop request entirely. StopMode 2
            // needs two requests: the first raises CountPushStop to 1 and returns, and the second
            // raises it to 2 and falls through. InitVarRun resets both values to 0 on each full
            // start.
            if (MyCpu.MacroStopInUse & (MyCpu.StopMode == 1)) return;

            if (MyCpu.MacroStopInUse & (MyCpu.StopMode == 2))
            {
                ++MyCpu.CountPushStop;
                if (MyCpu.CountPushStop < 2) return;
            }

            // The stop flag is raised on whichever CPU is currently executing, and only from 0, so
            // repeated requests leave it at 1.
            if (MyCpu.VarCpu[MyCpu.ActualCpu].StopProg == 0)
                MyCpu.VarCpu[MyCpu.ActualCpu].StopProg = 1;
        }

        /// <summary>
        /// Starts, resumes or single-steps a program. Cpu 1 loads the secondary CPU and returns.
        /// Otherwise the method resumes from a user pause or a break point, or, with ModeStep 0,
        /// resets the run state and loads Par into the active process before handing control to the
        /// command layer.
        /// </summary>
        public void RunProg(Vcpu.ParamRun Par, int Cpu)
        {
            MyCpu.GgoBlock.IsGoBlock = false;
            MyMaster._BufferCnc = 1;
            MyCpu.MyAfc.ClearPrecVel();

            // Clears nine words starting at AddrAllarmi, which is the alarm area plus the error
            // code at offset 8. The write goes through the Master's link rather than through the
            // Vcpu delegates.
            for (int i = 0; i < 9; i++) // +8: the run-time error code of the last run
                MyMaster.GetLink.WriteInt32(MyMaster.GetFixedVar.AddrAllarmi + i, 0);

            MyMaster.MyInterface.GoEventError(0);
            // ANDing with -3 (binary ...11111101) clears only bit 1, the value 2, of OldStatus;
            // for example 7 becomes 5.
            MyMaster.OldStatus = MyMaster.OldStatus & -3;

            // PreviusLimit is raised by 10 further down when a previous-limit simulation is armed.
            // Subtracting 10 here restores the base value, for example 11 back to 1, so this run
            // can arm it again.
            if (MyCpu.PreviusLimit > 10)
                MyCpu.PreviusLimit -= 10;

            MyCpu.RestoreParMac();

            // Status bit 13 is treated as an external pause. When it is set, the run is refused,
            // but only after the alarm area and the error state above have already been cleared.
            bool externalPause = MyCpu.ReadBitStatus(13);
            if (externalPause)
            {
                System.Windows.Forms.MessageBox.Show(
                    "External Pause Activated...",
                    "WARNING !!!",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Hand);
                return;
            }

            // The wait timer's PrimaVolta is reset only when no user pause is pending, so resuming
            // from a pause keeps its timer state.
            if (MyCpu.VarCpu[0].PauseFromUser == 0)
                MyCpu.TimerWait.PrimaVolta = false;

            // A zero start or end macro address is turned into -1, the value that the pause branch
            // below tests for to mean that no macro is set.
            if (Par.AddrMgoStart == 0) Par.AddrMgoStart = -1;
            if (Par.AddrMgoEnd == 0) Par.AddrMgoEnd = -1;

            // The secondary CPU receives the start address and macro addresses directly; neither
            // InitVarRun nor InitInterrupt runs on this path.
            if (Cpu == 1)
            {
                // Secondary CPU
                MyCpu.VarCpu[1].ProgramCounter = Par.AddrStart;
                MyCpu.VarCpu[1].AddrMStop = Par.AddrMstop;
                MyCpu.VarCpu[1].AddrMgoBlock = Par.AddrMgoBlock;
                MyCpu.VarCpu[1].AddrMerror = Par.AddrMerror;
                MyCpu.VarCpu[1].AddrMpause = Par.AddrMpause;
                MyCpu.VarCpu[1].AddrMgoPause = Par.AddrMgoPause;
                MyCpu.VarCpu[1].AddrMgoRetrace = Par.AddrMgoRetrace;
                MyCpu.VarCpu[1].AddrMgoStart = Par.AddrMgoStart;
                MyCpu.VarCpu[1].AddrMgoEnd = Par.AddrMgoEnd;
                MyCpu.ActiveProcess = 1;

                // The run-script event is raised only when the M60000 run flag is clear.
                if (!MyCpu._RunFlagM60000)
                    MyMaster.MyInterface.GoEventRunScript(1);
            }
            else
            {
                // Main-CPU path: clears the new-process marker and any stop request left on the
                // executing CPU.
                MyCpu.NewProcess = 0;
                MyCpu.VarCpu[MyCpu.ActualCpu].StopProg = 0;

                if (MyCpu.VarCpu[0].PauseFromUser != 0)
                {
                    // Resume from pause
                    MyCpu.VarCpu[0].PauseFromUser = 3;

                    int pauseAddr = MyCpu.VarCpu[0].AddrMgoPause;
                    // A PauseMode above 1 skips the pause macro even when one is configured.
                    if (MyCpu.PauseMode > 1) pauseAddr = -1;

                    // With a pause macro, execution jumps to it as a subroutine and control moves
                    // to CPU 1 with process 0. Without one, status bit 4 is cleared, bit 1 is set,
                    // and the command layer resumes directly.
                    if (pauseAddr != -1)
                    {
                        MyCpu.MyGestIstr.IstrGosub(pauseAddr);
                        MyCpu.ActualProcess = 0;
                        MyCpu.ActualCpu = 1;
                    }
                    else
                    {
                        MyCpu.SetBitStatus(4, false);
                        MyCpu.SetBitStatus(1, true);
                        MyMaster.GetCommand.RunProg();
                    }
                }
                else if (MyCpu.BreakAt != -1)
                {
                    // Resume from break point
                    MyCpu.BreakAt = -2;
                    MyMaster.GetCommand.RunProg();
                }
                else
                {
                    // ModeStep 0 is a full start. ModeStep 1 or 3 skips all initialisation and is
                    // only switched to 2 further down; with ModeStep 2 neither block runs.
                    if (MyCpu.ModeStep == 0)
                    {
                        // Time calculation and demo mode only save the current tool table
                        // selection, and demo mode also clears and restarts the simulation scene.
                        // A real run may instead switch itself into a previous-limit simulation.
                        if (MyCpu.MyCpuCore.ModeCalcTime)
                            MyCpu.SaveUt = MyCpu.SelectTab;
                        else if (MyCpu.MyCpuCore.DemoMode)
                        {
                            MyMaster.MySimula.MyPiano.ClearListAll();
                            MyMaster.MySimula.MyPiano.BeginScene();
                            MyCpu.SaveUt = MyCpu.SelectTab;
                        }
                        else
                        {
                            if (MyCpu.PreviusLimit > 0)
                                MyCpu.SetLimit();

                            // PreviusLimit 1 or 2, outside retrace, turns the run into a demo-mode
                            // simulation of type TYPE_RUN_PREVIOUS_LIMIT. Adding 10 (for example 1
                            // becomes 11) records that the simulation is armed, and the next
                            // RunProg subtracts it again.
                            if ((MyCpu.PreviusLimit == 1 || MyCpu.PreviusLimit == 2) && !MyCpu.MyCpuCore.Retrace)
                            {
                                MyCpu.MyCpuCore.DemoMode = true;
                                // Compensation is switched to real only when the UseLimitToG41G42
                                // configuration flag is set.
                                if (MyMaster.GetLoadConfig.UseLimitToG41G42)
                                    MyCpu.MyCpuCore.SetCompToReal();

                                MyCpu.SetMoveToPreviusSimula();
                                MyCpu.MyCpuCore.TypeRun = VcpuCore.TYPE_RUN_PREVIOUS_LIMIT;
                                MyCpu.PreviusLimit += 10;
                                MyCpu.SaveUt = MyCpu.SelectTab;
                            }
                        }

                        // The retrace, go-block and go-retrace setup all happen before InitVarRun
                        // resets the run variables.
                        if (MyCpu.MyCpuCore.Retrace)
                            MyCpu.MyRetrace.InitRetrace();

                        if (MyCpu.LineGoBlock != -1)
                            MyCpu.MyCpuCore.GoBlock();

                        if (MyCpu.LineGoRetrace != -1)
                            MyCpu.MyCpuCore.GoRetrace();

                        // InitVarRun sets ActualCpu to ActualProcess, so the addresses below are
                        // stored on the CPU that will execute.
                        InitVarRun();

                        MyCpu.VarCpu[MyCpu.ActualProcess].ProgramCounter = Par.AddrStart;
                        MyCpu.VarCpu[MyCpu.ActualProcess].AddrMStop = Par.AddrMstop;
                        MyCpu.VarCpu[MyCpu.ActualProcess].AddrMgoBlock = Par.AddrMgoBlock;
                        MyCpu.VarCpu[MyCpu.ActualProcess].AddrMerror = Par.AddrMerror;
                        MyCpu.VarCpu[MyCpu.ActualProcess].AddrMpause = Par.AddrMpause;
                        MyCpu.VarCpu[MyCpu.ActualProcess].AddrMgoPause = Par.AddrMgoPause;
                        MyCpu.VarCpu[MyCpu.ActualProcess].AddrMgoRetrace = Par.AddrMgoRetrace;
                        MyCpu.VarCpu[MyCpu.ActualProcess].AddrMgoStart = Par.AddrMgoStart;
                        MyCpu.VarCpu[MyCpu.ActualProcess].AddrMgoEnd = Par.AddrMgoEnd;

                        // Must follow InitVarRun, leaving every interrupt disabled at the start of
                        // the run.
                        InitInterrupt();
                    }

                    // These two values are set on every path that is neither a pause resume nor a
                    // break resume, including the step modes.
                    MyMaster.CountTempo = 0;
                    MyMaster.PreviusRun = true;

                    if (MyCpu.ModeStep == 0)
                        MyMaster.GetCommand.RunProg();

                    // Step modes 1 and 3 clear status bit 4 and become 2, without calling the
                    // command layer here.
                    if (MyCpu.ModeStep == 1 || MyCpu.ModeStep == 3)
                    {
                        MyCpu.SetBitStatus(4, false);
                        MyCpu.ModeStep = 2;
                    }
                }
            }
        }

        /// <summary>
        /// Copies the compiled time, DI, DO, M50003 and M50004 macro addresses into VarCpu[0] only.
        /// It then clears the global enable, disables each interrupt and sets each program counter
        /// to -1, so none of them fires until the program enables it. Only the time, DI and DO
        /// interrupts also have IsSuspended cleared.
        /// </summary>
        private void InitInterrupt()
        {
            MyCpu.VarCpu[0].AddrMInterruptTime = MyMaster.MyInterface.NewComp.AddrMTime;
            MyCpu.VarCpu[0].AddrMInterruptDI = MyMaster.MyInterface.NewComp.AddrMInterruptDI;
            MyCpu.VarCpu[0].AddrMInterruptDO = MyMaster.MyInterface.NewComp.AddrMInterruptDO;
            MyCpu.VarCpu[0].AddrM50003 = MyMaster.MyInterface.NewComp.AddrM50003;
            MyCpu.VarCpu[0].AddrM50004 = MyMaster.MyInterface.NewComp.AddrM50004;
            MyCpu.MyInterruptMcode.EnableAllInterrupt = false;
            MyCpu.MyInterruptMcode.MyInterruptTime.IsEnabled = false;
            MyCpu.MyInterruptMcode.MyInterruptDI.IsEnabled = false;
            MyCpu.MyInterruptMcode.MyInterruptDO.IsEnabled = false;
            MyCpu.MyInterruptMcode.MyM50003.IsEnabled = false;
            MyCpu.MyInterruptMcode.MyM50004.IsEnabled = false;
            MyCpu.MyInterruptMcode.MyInterruptTime.IsSuspended = false;
            MyCpu.MyInterruptMcode.MyInterruptDI.IsSuspended = false;
            MyCpu.MyInterruptMcode.MyInterruptDO.IsSuspended = false;
            MyCpu.MyInterruptMcode.MyInterruptTime.ProgramCounter = -1;
            MyCpu.MyInterruptMcode.MyInterruptDI.ProgramCounter = -1;
            MyCpu.MyInterruptMcode.MyInterruptDO.ProgramCounter = -1;
            MyCpu.MyInterruptMcode.MyM50003.ProgramCounter = -1;
            MyCpu.MyInterruptMcode.MyM50004.ProgramCounter = -1;
            MyCpu.MyGestGcode._SaveG107 = false;
            MyCpu.GoM50003_4 = false;
        }

        /// <summary>
        /// Resets per-run state on the Vcpu and on both VarCpu entries, and reloads several
        /// thresholds from the machine configuration. RunProg calls it on a full start, after the
        /// retrace and go-block setup and before the start address is loaded.
        /// </summary>
        internal void InitVarRun()
        {
            MyCpu.MyCpuCore.MyStack.PuntStack = 0;
            MyCpu.MyUsAfc.MyPxInterp.ForceStop = false;
            MyCpu.MyUsTimeCalc.CalcPxInterp.ForceStop = false;
            MyCpu.MyMaster.MyUsRtcp.IsoG105();
            MyCpu.ForceSetPiano = true;
            MyCpu.MyGestGcode.InsertI = false;
            MyCpu.MyGestGcode.InsertJ = false;
            MyCpu.MyGestGcode.InsertR = false;
            MyCpu.MyNewComp.SetLastMove = false;
            MyCpu.MyNewComp.MyAxisCount.Clear();
            // Records the line count of the most recent compile.
            MyCpu.LastLinesCompiled = MyMaster.MyInterface.NewComp.TotalCodeLine;
            MyCpu.ProfLhk = 1;
            MyCpu.MyCpuCore.SaveFIlterMode = 1;
            MyCpu.VarCpu[0].SaveProfLhk = 1;
            MyCpu.VarCpu[1].SaveProfLhk = 1;
            MyCpu.DemoProfLhk = -1;
            MyCpu.StopMode = 0;
            MyCpu.CountPushStop = 0;
            MyCpu.Scaling = false;
            MyCpu.ResetRatio();
            MyCpu.SaveG49 = 0;
            MyCpu.MyG100.Clear();
            MyCpu.MySglpReduction.InitSglpRed();
            MyCpu.MyNsSmoothing.InitSmoothing();

            // StatoPotVper mirrors the IsStatusPotVper flag as 1 or 0.
            if (!MyMaster.MyInterface.StatusCn.IsStatusPotVper)
                MyCpu.StatoPotVper = 0;
            else
                MyCpu.StatoPotVper = 1;

            MyCpu.SaveProgramCounter = -1;
            MyCpu.SynkExtCmd = false;
            MyCpu.MyCpuCore.MyImport.Clear();
            MyCpu.LastAng = 0.0;
            MyCpu.PauseMode = 0;
            MyCpu.CorrezzioneLunghezza = 0.0;
            MyCpu.HomeInCorso = -1;
            MyCpu.UseDrg = false;
            MyCpu.VarCpu[0].AttivaRotPlane = false;
            MyCpu.VarCpu[1].AttivaRotPlane = false;
            MyCpu.VarCpu[0].InsArco = false;
            MyCpu.VarCpu[0].SospInsArco = false;
            MyCpu.VarCpu[1].InsArco = false;
            MyCpu.VarCpu[1].SospInsArco = false;
            MyCpu.VarCpu[0].InsSmusso = false;
            MyCpu.VarCpu[0].SospInsSmusso = false;
            MyCpu.VarCpu[1].InsSmusso = false;
            MyCpu.VarCpu[1].SospInsSmusso = false;
            MyCpu.DefAxisProf = -1;
            MyCpu.VarCpu[0].SospRotPlane = false;
            MyCpu.VarCpu[1].SospRotPlane = false;
            MyCpu.VarCpu[0].ScambioAssi = false;
            MyCpu.VarCpu[1].ScambioAssi = false;
            MyCpu.VarCpu[0].CompensaUt.TipoG = 0;
            MyCpu.VarCpu[1].CompensaUt.TipoG = 0;
            MyCpu.MyComp.InitComp();
            MyCpu.NlineaEsec = 0;
            MyCpu.RunTimeError = 0;
            // The executing CPU is reset to the active process, which RunProg then uses to index
            // VarCpu.
            MyCpu.ActualCpu = MyCpu.ActualProcess;
            MyCpu.VarCpu[0].LhK.Clear();
            MyCpu.VarCpu[0].BufferMov.Clear();
            MyCpu.VarCpu[1].LhK.Clear();
            MyCpu.StatoCompileBl = 0;
            MyCpu.NblockCompiled = 0;
            MyCpu.VarCpu[1].BufferMov.Clear();
            MyCpu.SetBitStatus(2, false);
            MyCpu.SetBitStatus(4, false);

            for (int i = 0; i < MyCpu.ScambioAssi.Length; i++)
                MyCpu.ScambioAssi[i] = -1;

            // Unlike the per-axis reads below, a failing lookup here is not caught, and the
            // exception leaves InitVarRun.
            MyCpu.SystemAcc = MyMaster.GetLoadConfig.GetValueParByName("ACC_LAV");

            // One letter per axis: entry i of each threshold array uses letter i, so for example i
            // = 2 reads SGL3D_Z.
            string axisNames = "XYZABCUVW";

            // Configuration values are in thousandths, so 1500 becomes 1.5. Any failing lookup
            // leaves 0.0 for that axis.
            for (int i = 0; i < MyCpu.MyAfc.SglSpigolo.Length; i++)
            {
                string parName = "SGL3D_" + axisNames[i];
                try
                {
                    int val = MyMaster.GetLoadConfig.GetValueParByName(parName);
                    MyCpu.MyAfc.SglSpigolo[i] = val / 1000.0;
                }
                catch
                {
                    MyCpu.MyAfc.SglSpigolo[i] = 0.0;
                }
            }

            // Same per-axis read, but in hundredths: 250 becomes 2.5.
            for (int i = 0; i < MyCpu.MyAfc.SglAfc.Length; i++)
            {
                string parName = "SGLAFC_" + axisNames[i];
                try
                {
                    int val = MyMaster.GetLoadConfig.GetValueParByName(parName);
                    MyCpu.MyAfc.SglAfc[i] = val / 100.0;
                }
                catch
                {
                    MyCpu.MyAfc.SglAfc[i] = 0.0;
                }
            }

            // SGLP is stored in tenths, so 35 becomes 3.5. A failing lookup here is not caught.
            MyCpu.MyAfc.Sglp = MyMaster.GetLoadConfig.GetValueParByName("SGLP");
            MyCpu.MyAfc.Sglp /= 10.0;

            // This test uses SglpRed as set by InitSglpRed above, so that call must stay before
            // it.
            if (MyCpu.MySglpReduction.SglpRed > 0)
                MyCpu.ProfLhk = 2;
            else
                MyCpu.ProfLhk = 1;

            MyCpu.AxisTang = -1;
            MyCpu.MyAfc.AfcOn = false;
            MyCpu.MyUsAfc.AfcOn = false;
            MyCpu.MyNurbs.Fnurbs.UseNurbs = false;
            MyCpu.MyNoise.Fnoise.UseNoise = false;
            MyCpu.MyNoise.Fnoise.FineNoise = false;
            MyCpu.MyRls.Frls.UseRls = false;

            // SGLR is divided by ResQuote; if anything in this block throws, 0.01 is used instead.
            try
            {
                MyCpu.SglR = MyMaster.GetLoadConfig.GetValueParByName("SGLR");
                MyCpu.SglR /= MyCpu.ResQuote;
            }
            catch
            {
                MyCpu.SglR = 0.01f;
            }

            MyCpu.CodeGExt = -1;
        }

        public bool IsDemoVersion
        {
            // Forwarded to the Link, like the other connection settings.
            get => MyLink.IsDemoVersion;
            set => MyLink.IsDemoVersion = value;
        }

        public void Close() => MyLink.Close();

        // ------------------------------------------------------------------
        // Delegate type definitions
        // ------------------------------------------------------------------

        public delegate byte DReadByte(int AddrVar);
        public delegate byte[] DReadCharMemory(int Addr, int LenData);
        public delegate double DReadDouble(int Addr);
        public delegate int DReadInt32(int Addr);
        public delegate int[] DReadInt32Memory(int Addr, int LenData);
        public delegate void DWriteCharMemory(int Addr, int LenData, byte[] BuffTx);
        /// <summary>
        /// DWriteCommand has the same parameters as DWriteInt32, which is what lets
        /// SetDelegateToVirtual bind it to Vcpu.WriteInt32.
        /// </summary>
        public delegate void DWriteCommand(int Addr, int Value);
        public delegate void DWriteDouble(int AddrVar, double Val);
        public delegate void DWriteInt32(int AddrVar, int Val);
    }
}

/*
 * Tests the machine jobs of the shared fixture CNC, which runs without a board: jog, homing,
 * origins and offsets, parameters, tool tables, M and HM macros, variables, I/O, break points,
 * GoBlock, retrace and alarms. A job sent to the virtual CPU is checked through Command, which
 * waits for the fixed command word to fall back to 0 and returns the two parameter words. Saved
 * data is checked by opening a second session on the same install folder. Most tests put back what
 * they changed in finally blocks, since the fixture and its files are shared across the "Cnc"
 * collection. The last tests cover refusals and alarms.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using GalmeNex.Gest;
using MelleTia;
using Xunit;

namespace IsoUs.Tests
{
    /// <summary>
    /// The CNC's machine jobs through MelleTia.IsoNs with the shipped IsoUs.cfg and no board (Link in demo mode).
    /// What the board would answer comes back as zero: there a job ends at the command the virtual CPU hands on,
    /// read back from the VCPU fixed addresses it was written to.
    /// </summary>
    [Collection("Cnc")]
    public class MachineJobsTests
    {
        private readonly CncFixture Cn;
        private readonly IsoNs Cnc;
        private readonly FixedVar Fx;
        public MachineJobsTests(CncFixture fixture)
        {
            // Fx holds the fixed addresses of the command word and its two parameters, used by Mem
            // and Command.
            Cn = fixture; Cnc = fixture.Cnc; Fx = Cnc.MyMaster.GetFixedVar;
            // the compiler finds Data_M/Data_HM through the install path, which other sessions may have moved
            CncFixture.SetInstall(Cn.InstallPath);
        }

        /// <summary>
        /// Reads one 32-bit word of the link memory at a fixed address.
        /// </summary>
        private int Mem(int Addr) { return Cnc.MyMaster.GetLink.ReadInt32(Addr); }

        /// <summary>Runs a command and waits until the virtual CPU took it (command word back to 0); returns Par1, Par2.</summary>
        private int[] Command(Action Act)
        {
            // The action writes the command; polling every 5 ms for up to 3 seconds waits for the
            // CPU to clear it. For example, SelectAxisAndMolt(1, 3) reads back {1, 3}.
            Act();
            DateTime start = DateTime.Now;
            while (Mem(Fx.AddrCmd) != 0 && (DateTime.Now - start).TotalMilliseconds < 3000) Thread.Sleep(5);
            // Fails if the command word is still set after the wait; the parameter words are read
            // only after this check.
            Assert.Equal(0, Mem(Fx.AddrCmd));
            return new[] { Mem(Fx.AddrCmdPar1), Mem(Fx.AddrCmdPar2) };
        }

        /// <summary>A second session on the same install folder, as a new start of the program makes it.</summary>
        private IsoNs NewSession()
        {
            // The install path is reset first, so the new session reads the files the fixture's
            // session saved; the caller must call EndSession on it.
            CncFixture.SetInstall(Cn.InstallPath);
            IsoNs Session = new IsoNs();
            Session.SetCn(0);
            return Session;
        }

        private static int NextMark(System.Collections.Concurrent.ConcurrentQueue<int> Marks)
        {
            // Fails after 5 seconds with no line marked.
            int n;
            DateTime start = DateTime.Now;
            while (!Marks.TryDequeue(out n))
            {
                Assert.True((DateTime.Now - start).TotalSeconds < 5, "no line marked");
                Thread.Sleep(10);
            }
            Thread.Sleep(100); // the retrace hands the move to the board right after marking the line
            return n;
        }

        [Fact]
        public void JogMoveAndStopReachTheVirtualCpu()
        {
            // The board link must be in demo mode for the zero-answer expectations below.
            Assert.True(Cnc.MyMaster.GetLink.GetVeryLink.IsDemoVersion);
            Assert.Equal(new[] { 1, 3 }, Command(() => Cnc.JogAxis.SelectAxisAndMolt(1, 3)));
            Assert.Equal(1, Cnc.JogAxis.SelectAxisForJog);
            Assert.Equal(1, Command(() => Cnc.JogAxis.Jog(true))[0]);
            Assert.Equal(0, Command(() => Cnc.JogAxis.Jog(false))[0]);
            // 12.5 reaches Par1 as 12500, that is, in thousandths; Par2 carries the 1.
            Assert.Equal(new[] { 12500, 1 }, Command(() => Cnc.JogAxis.MoveAxis(12.5, 1)));
            Command(() => Cnc.JogAxis.StopMove());
            Cnc.JogAxis.FeedAxis = 50;
            // FeedAxis is a percentage: 50% of a MaxOverride of 120 gives 60.
            Assert.Equal(60, Cnc.MyMaster.WriteVper); // 50% of MaxOverride 120
            // Feed 100% and axis 0 with multiplier 1 are put back for the tests that follow.
            Cnc.JogAxis.FeedAxis = 100;
            Assert.Equal(new[] { 0, 1 }, Command(() => Cnc.JogAxis.SelectAxisAndMolt(0, 1)));
        }

        [Fact]
        public void EnableAndHomingReachTheVirtualCpu()
        {
            // EnableAxis gives {axis, 0} when disabling and {axis, 1} when enabling.
            Assert.Equal(new[] { 2, 0 }, Command(() => Cnc.Homing.EnableAxis(2, false)));
            Assert.Equal(new[] { 2, 1 }, Command(() => Cnc.Homing.EnableAxis(2, true)));
            Assert.Equal(new[] { 0, 1, 2 }, Cnc.Homing.GetSeqHoming);
            // StartHoming(1) is expected to put 1 in Par1; StopHoming is only checked for being
            // taken by the CPU.
            Assert.Equal(1, Command(() => Cnc.Homing.StartHoming(1))[0]);
            Command(() => Cnc.Homing.StopHoming());
        }

        [Fact]
        public void OriginsAndOffsetsAreSavedAndReadBackByANewSession()
        {
            ZeroPezzoCs Z = Cnc.ZeroPezzo;
            Z.SetToPosition(new[] { 10.5, -20.0, 3.25 }, 7);
            // Only axis 1 of origin 7 changes, from -20 to 4.0; the other two keep 10.5 and 3.25.
            Z.SetZeroSingleAxisToPosition(4.0, 7, 1);
            Assert.Equal(new[] { 10.5, 4.0, 3.25 }, Z.GetZeroPosition(7));
            // The theoretical position of axis 2 read through CnIO must match the CPU's counter,
            // so SetZeroSingleAxisActualPosition is expected to store this value.
            double Actual = Cnc.CnIO.ReadQuotaTeor(2);
            Assert.Equal(Cnc.MyMaster.GetLink.MyCpu.MyGestIstr.GetCounterAxis(2), Actual);
            Z.SetZeroSingleAxisActualPosition(7, 2);
            Assert.Equal(new[] { 10.5, 4.0, Actual }, Z.GetZeroPosition(7));
            Z.SetOffsetToPosition(new[] { 1.0, 2.0, 3.0 }, 5);
            Assert.Equal(new[] { 1.0, 2.0, 3.0 }, Z.GetOffsetPosition(5));
            Z.OffsetDisable(5);
            // OffsetDisable leaves all three offset values at zero.
            Assert.Equal(new double[3], Z.GetOffsetPosition(5));

            string[] File7 = File.ReadAllLines(Path.Combine(Cn.InstallPath, "zeri.val")).Skip(7 * 10).Take(4).ToArray();
            Assert.Equal(new[] { "INDEX", "10.5", "4", Actual.ToString(System.Globalization.CultureInfo.InvariantCulture) }, File7);
            IsoNs Next = NewSession();
            try { Assert.Equal(new[] { 10.5, 4.0, Actual }, Next.ZeroPezzo.GetZeriByFile(7)); }
            finally { Next.EndSession(); }

            // Disable clears origin 7 in memory; writing zeros and reading the file back leaves
            // the file clean for later tests.
            Z.Disable(7);
            Assert.Equal(new double[3], Z.GetZeroPosition(7));
            Z.SetToPosition(new double[3], 7);
            Assert.Equal(new double[3], Z.GetZeriByFile(7));
        }

        [Fact]
        public void ZeroAndOffsetOnThePositionReachTheFixedMemory()
        {
            // G82 / G85: the origin / offset of the named axis is its present position, in the fixed memory as in the VCPU
            try
            {
                // After G0 X12 Y7, G82 X makes origin X 12, stored as 12000 at AddrZeri (axis 0).
                // G85 Y makes offset Y 7, stored as 7000 at AddrOffset + 1.
                Cn.Run("G90 G0 X12 Y7\nG82 X\nG85 Y\nEND_PROGRAM\n");
                Assert.Equal(12000, Mem(Fx.AddrZeri));
                Assert.Equal(7000, Mem(Fx.AddrOffset + 1));
            }
            finally { Cn.Run("G94 X0\nG93 Y0\nEND_PROGRAM\n"); }
        }

        [Fact]
        public void MachineParametersByNameReachTheVirtualCpu()
        {
            LoadConfig Cfg = Cnc.MyMaster.GetLoadConfig;
            // DownLoadPara is called before GetPar; GetPar then reports FEEDMAX as 10000000 with
            // the description "Max feed".
            Cnc.Param.DownLoadPara();
            int Index, Value, Address; string Descr, Group;
            Assert.True(Cnc.Param.GetPar("FEEDMAX", out Index, out Descr, out Group, out Value, out Address));
            Assert.Equal(10000000, Value);
            Assert.Equal("Max feed", Descr);
            Assert.Equal(Value, Cfg.GetValueParByName("FEEDMAX"));
            try
            {
                // WritePara changes the configured value at once, but MaxFeed in the CPU only
                // follows after UpdatePara has been taken as a command.
                Assert.True(Cnc.Param.WritePara("FEEDMAX", 8000000, true));
                Assert.Equal(8000000, Cfg.GetValueParByName("FEEDMAX"));
                Command(() => Cnc.Param.UpdatePara());
                Assert.Equal(8000000, Cnc.MyMaster.GetLink.MyCpu.MaxFeed);
            }
            finally
            {
                // The finally block restores 10000000 and sends it again, so MaxFeed is back even
                // when an assertion fails.
                Cnc.Param.WritePara("FEEDMAX", 10000000, true);
                Command(() => Cnc.Param.UpdatePara());
            }
            Assert.Equal(10000000, Cnc.MyMaster.GetLink.MyCpu.MaxFeed);
        }

        [Fact]
        public void SpindlePanelParametersAndM3M4M5Macros()
        {
            // 010 SpindleManager reads these by name, then runs "M3\n" / "M4\n" / "M5\n" when Data_M/M_n.isx exists
            Cnc.Param.DownLoadPara();
            // The test expects the three spindle parameters from the shipped configuration by
            // name: 24000, 10 and 120.
            int Index, Value, Address; string Descr, Group;
            string[] Names = { "SPEEDMAXSPINDLE", "SPEED_OW_MIN", "SPEED_OW_MAX" };
            int[] Values = { 24000, 10, 120 };
            for (int i = 0; i < Names.Length; i++)
            {
                Assert.True(Cnc.Param.GetPar(Names[i], out Index, out Descr, out Group, out Value, out Address), Names[i]);
                Assert.Equal(Values[i], Value);
            }
            IsoNs.ErrorCompiler[] Err;
            // M[1] is the digit after "M": "M3 S12000" needs Data_M/M_3.isx, and likewise M_4 and
            // M_5.
            foreach (string M in new[] { "M3 S12000\n", "M4\n", "M5\n" })
            {
                Assert.True(File.Exists(Path.Combine(Cn.InstallPath, "Data_M", "M_" + M[1] + ".isx")), M);
                Assert.True(Cnc.ProgramRun.ExecuteScript(M, out Err), M);
                Cn.WaitEnd();
            }
            // After M3 S12000, M4 and M5, the test expects the CPU's speed to still be 12000.
            Assert.Equal(12000, Cnc.MyMaster.GetLink.MyCpu.ActSpeed);
            // and in a program compiled from its file, the last token block calls the macros
            string Prog = Path.Combine(Cn.InstallPath, "spindle.iso");
            // Compiling from a file takes a different path from CompileFileIso; the speed of 8000
            // shows M3 S8000 ran there too.
            File.WriteAllText(Prog, "M3 S8000\nM5\nEND_PROGRAM\n");
            Assert.Null(Cnc.CompileFromFile(Prog, out Index));
            Assert.True(Cnc.LoadCode());
            Cnc.ProgramRun.ExucuteProg(0);
            Cn.WaitEnd();
            Assert.Equal(8000, Cnc.MyMaster.GetLink.MyCpu.ActSpeed);
            Assert.Null(Cnc.CnError.GetError());
        }

        [Fact]
        public void ToolAndHeadTablesAreChangedSavedAndReadBack()
        {
            ParTabUtHdCs T = Cnc.ParTabUtHd;
            LoadConfig Cfg = Cnc.MyMaster.GetLoadConfig;
            T.SelectTabUt = 0;
            T.SelectHd = 0;
            try
            {
                // Parameters 0 and 1 of tool table 0 and parameter 2 of head 0 are set, then read
                // back in memory and after SaveTabUt by a new session.
                T.WriteParTab(6.35, 0, 0);
                T.WriteParTab(42.5, 0, 1);
                T.WriteParTHead(0, 2, -1.5);
                Assert.Equal(6.35, T.GetParTab(0));
                Assert.Equal(42.5, T.GetParTab(1));
                Assert.Equal(-1.5, T.GetParHd(2));
                Cfg.SaveTabUt();
                IsoNs Next = NewSession();
                try
                {
                    Next.ParTabUtHd.SelectTabUt = 0;
                    Assert.Equal(6.35, Next.ParTabUtHd.GetParTab(0));
                    Assert.Equal(42.5, Next.ParTabUtHd.GetParTab(1));
                    Assert.Equal("T0", Next.MyMaster.GetLoadConfig.TabellaUtensile[0].Name);
                }
                finally { Next.EndSession(); }
            }
            finally
            {
                // The finally block writes zeros back, saves them and deselects the head with -1,
                // so the shared tables are left clean.
                T.WriteParTab(0, 0, 0);
                T.WriteParTab(0, 0, 1);
                T.WriteParTHead(0, 2, 0);
                Cfg.SaveTabUt();
                T.SelectHd = -1;
            }
        }

        [Fact]
        public void GeneratedMAndHMMacrosAreCalledByAProgram()
        {
            string M = Path.Combine(Cn.InstallPath, "Data_M", "M_123.isx");
            string HM = Path.Combine(Cn.InstallPath, "Data_HM", "HM_7.isx");
            // Any macro left by an earlier run is deleted, so File.Exists below proves GenerateM
            // and GenerateHM wrote the files.
            File.Delete(M);
            File.Delete(HM);
            try
            {
                IsoNs.ErrorCompiler[] Err;
                // GLOBAL $MV makes both macros work on the program's $MV. Starting from 1, M123
                // adds 40 (41) and HM7 doubles it (82). FuncM is expected to stay -1 after the
                // macros are generated.
                Assert.True(Cnc.GestFunzMHM.GenerateM(123, "GLOBAL $MV\n$MV=$MV+40\n", out Err), "M");
                Assert.True(File.Exists(M));
                Assert.True(Cnc.GestFunzMHM.GenerateHM(7, "GLOBAL $MV\n$MV=$MV*2\n", out Err), "HM");
                Assert.True(File.Exists(HM));
                Assert.Equal(-1, Cnc.NewComp.FuncM);
                Cn.Run("$MV=1\nM123\nHM7\n$R=$MV\nEND_PROGRAM\n");
                Assert.Equal(82, Cn.Var("R"));
            }
            finally
            {
                File.Delete(M);
                File.Delete(HM);
            }
        }

        [Fact]
        public void VariablesByNameAndAddressAndPersistentVariables()
        {
            string Saved = Path.Combine(Cnc.SaveVar.PatVarPerm, "PEZZI.DAT");
            File.Delete(Saved);
            try
            {
                // $A=1.5 and $B=3. ADD_VAR takes expressions, so $B+1 stores 4, and PEZZI.DAT
                // holds 1.5 and 4.0 as two 8-byte doubles.
                Cn.Run("$A=1.5\n$B=$A*2\nCLEAR_VAR\nADD_VAR $A\nADD_VAR $B+1\nSAVE_VAR PEZZI.DAT\nEND_PROGRAM\n");
                VariabiliCs V = Cnc.VarIsoNs;
                // The name is given in lower case and still found; GetNomerVar returns it as "B".
                int AddrB = V.GetAddrVar("b");
                Assert.Equal("B", V.GetNomerVar(AddrB));
                double Val;
                Assert.True(V.ReadVarIsoNs(AddrB, out Val));
                Assert.Equal(3.0, Val);
                Assert.True(V.WriteVarIsoNs("A", 7.25));
                Assert.True(V.ReadVarIsoNs(V.GetAddrVar("A"), out Val));
                Assert.Equal(7.25, Val);
                Assert.True(V.WriteVarIsoNs(AddrB, -2));
                Assert.Equal(-2, Cn.Var("B"));

                byte[] Bytes = File.ReadAllBytes(Saved);
                Assert.Equal(new[] { 1.5, 4.0 }, new[] { BitConverter.ToDouble(Bytes, 0), BitConverter.ToDouble(Bytes, 8) });
                // The list is emptied first, so the values after LoadFile can only have come from
                // the file.
                Cnc.SaveVar.VarSave.Clear();
                Assert.True(Cnc.SaveVar.LoadFile("PEZZI.DAT"));
                Assert.Equal(new[] { 1.5, 4.0 }, Cnc.SaveVar.VarSave);
                Cnc.SaveVar.VarSave[1] = 9.5;
                Cnc.SaveVar.SaveFile("PEZZI.DAT");
                // After 9.5 is saved as the second entry, LOAD_VAR counts 2 entries and GET_VAR $C
                // 1 reads the second one, 9.5.
                Cn.Run("CLEAR_VAR\nLOAD_VAR PEZZI.DAT\nCOUNT_VAR $N\nGET_VAR $C 1\nEND_PROGRAM\n");
                Assert.Equal(2, Cn.Var("N"));
                Assert.Equal(9.5, Cn.Var("C"));

                // The user parameter write reaches the CPU as {12, 345}, but reading it back gives
                // 0 with no board.
                Assert.Equal(new[] { 12, 345 }, Command(() => Cnc.ParamUserGeneric.WriteParamUser(12, 345)));
                Assert.Equal(0, Cnc.ParamUserGeneric.ReadParamUser(12));
            }
            finally
            {
                File.Delete(Saved);
                Cnc.SaveVar.VarSave.Clear();
            }
        }

        [Fact]
        public void InputsOutputsAndBreakPoints()
        {
            // Outputs reach the CPU as {channel, value}; every read of an input or output gives 0
            // without a board.
            Assert.Equal(new[] { 5, 1 }, Command(() => Cnc.CnIO.SetResDigitalOut(5, 1)));
            Assert.Equal(new[] { 2, 512 }, Command(() => Cnc.CnIO.WriteAnalogOut(2, 512)));
            Assert.Equal(0, Cnc.CnIO.ReadDigitalInput(5));
            Assert.Equal(0, Cnc.CnIO.ReadGroupInputDig(1));
            Assert.Equal(0, Cnc.CnIO.ReadAnalogInput(3));
            Assert.Equal(0, Cnc.CnIO.ReadDigitalOut(5));

            LoadConfig Cfg = Cnc.MyMaster.GetLoadConfig;
            // Break points take effect only with FullDebug, as BreakPointsNeedTheDebugMode checks.
            Cfg.FullDebug = true;
            try
            {
                Assert.Null(Cn.Compile("$A=1\n$A=2\n$A=3\n$A=4\nEND_PROGRAM\n"));
                Assert.True(Cnc.LoadCode());
                // With a break point at 2, the run is expected to hold with $A=2. After the point
                // is removed, ExucuteProg(0) is expected to carry the run to the end, where $A is
                // 4.
                Cnc.BreakPoint.InsertBreakPoint(2);
                Assert.Equal(new[] { 2 }, Cnc.BreakPoint.GetAllBreakPoint());
                Cnc.ProgramRun.ExucuteProg(0);
                Thread.Sleep(500);
                Assert.True(Cnc.MyMaster.GetLink.MyCpu.ProgInRun); // held at the break point, before line 3 ($A=3)
                Assert.Equal(2, Cn.Var("A"));
                Cnc.BreakPoint.RemoveAllBreakPoint();
                Cnc.ProgramRun.ExucuteProg(0);
                Cn.WaitEnd();
                Assert.Equal(4, Cn.Var("A"));
            }
            finally
            {
                Cnc.BreakPoint.RemoveAllBreakPoint();
                Cfg.FullDebug = false;
                // A run still held at the break point is stopped, so the shared session is not
                // left running.
                if (Cnc.StatusCn.IsStatusRun) { Cnc.ProgramRun.StopProg(); Cn.WaitEnd(); }
            }
        }

        [Fact]
        public void GoBlockRunsWithoutMovingUpToTheLineThenGoesOn()
        {
            // The shipped configuration names M500 as the GoBlock macro.
            Assert.Equal(500, Cnc.MyMaster.GetLoadConfig.GetMacroGoBlock);
            Assert.Null(Cn.Compile("$A=1\nG90 G1 X10 Y0 F1000\n$A=2\nG1 X20 Y5\n$B=$A+1\nEND_PROGRAM\n"));
            Assert.True(Cnc.LoadCode());
            // lines 0-3 run without sending their moves (sent to no board, they would never end), then the M GoBlock
            // macro (M_500) and line 4 on
            Cnc.ProgramRun.ExucuteProg(4);
            Cn.WaitEnd();
            Assert.Equal(3, Cn.Var("B"));
            Assert.Equal(20, Cnc.MyMaster.GetLink.MyCpu.MyGestIstr.GetCounterAxis(0));
            Assert.Equal(5, Cnc.MyMaster.GetLink.MyCpu.MyGestIstr.GetCounterAxis(1));
            Assert.Null(Cnc.CnError.GetError());
        }

        [Fact]
        public void RetraceGoesBackAndForthAlongTheExecutedPath()
        {
            // a session made on a thread with a synchronization context, as the program's window makes it
            IsoNs S = NewSession();
            // The session runs through EndSession even if an assertion fails.
            try
            {
                var Marks = new System.Collections.Concurrent.ConcurrentQueue<int>();
                // Each line the retrace marks is queued, so NextMark can take them in order from
                // the test thread.
                S.MyMarkLine = n => Marks.Enqueue(n);
                // the path ends at X0 Y0, where line 3 (G1 X0 Y10) starts: without a board the axes stay there (demo mode),
                // so the jogs step from it; the editor marks lines from 1 (line 3 is marked 4)
                Assert.Null(S.CompileFileIso("G90\nG1 X10 Y0 F1000\nG1 X0 Y0\nG1 X0 Y10\nG1 X0 Y0\nEND_PROGRAM\n"));
                Assert.True(S.LoadCode());
                // InitRetrace runs the program and records its path; WaitStop waits for that run
                // to end before positions are asked for.
                S.Retrace.InitRetrace(); // runs the program recording its path, without moving
                StartupFolderSession.WaitStop(S);
                int X, Y;
                Assert.True(S.Retrace.GetPosAxisAtLine(out X, out Y, 2));
                Assert.Equal(new[] { 10000, 0 }, new[] { X, Y });
                Assert.True(S.Retrace.GetPosAxisAtLine(out X, out Y, 3));
                Assert.Equal(new[] { 0, 0 }, new[] { X, Y });
                Assert.True(S.Retrace.GetPosAxisAtLine(out X, out Y, 4));
                Assert.Equal(new[] { 0, 10000 }, new[] { X, Y });
                Assert.False(S.Retrace.GetPosAxisAtLine(out X, out Y, 5));

                // GoLine(3) marks 4, JogDown steps back and marks 3, and JogUp moves forward and
                // marks 4 again. After the last stop the current retrace line is 3.
                S.Retrace.GoLine(3);
                Assert.Equal(4, NextMark(Marks));
                S.Retrace.JogDown();
                Assert.Equal(3, NextMark(Marks));
                S.Retrace.StopJog();
                S.Retrace.JogUp();
                Assert.Equal(4, NextMark(Marks));
                S.Retrace.StopJog();
                Assert.Equal(3, S.Retrace.LineRetrace);
            }
            finally { S.EndSession(); }
        }

    
        [Fact]
        public void RunTimeAlarmTextsComeFromTheConfiguration()
        {
            Cn.Run("$Z=0\n$A=1/$Z\n$B=1\nEND_PROGRAM\n");
            Assert.True(Cnc.StatusCn.IsStatusError);
            Assert.Equal(new[] { "Linea :2 (1062) Division by zero" }, Cnc.CnError.GetError());
            string[] CnAlarms, NsAlarms;
            Assert.True(Cnc.CnError.GetCnNsError(out CnAlarms, out NsAlarms));
            Assert.Equal(new[] { "Linea :2 (1062) Division by zero" }, NsAlarms);
            Assert.Null(CnAlarms);
            // A clean run clears both the error status and the alarm list.
            Cn.Run("$B=2\nEND_PROGRAM\n");
            Assert.False(Cnc.StatusCn.IsStatusError);
            Assert.Null(Cnc.CnError.GetError());
        }

        [Fact]
        public void UserAlarmTextsAndTheLinesOfLaterAlarms()
        {
            // ERROR n below 1000: the text n of <DefineAlarms>, as UsWork.IsoUs reads it, not the core's own alarm n
            Cnc.MyMaster.GetLoadConfig.DefineError.Add("(E0) Door open");
            try
            {
                Cn.Run("ERROR 1\n$B=1\nEND_PROGRAM\n");
                Assert.Equal(new[] { "(E0) Door open" }, Cnc.CnError.GetError());
                string[] CnAlarms, NsAlarms;
                Assert.True(Cnc.CnError.GetCnNsError(out CnAlarms, out NsAlarms));
                Assert.Equal(new[] { "(E0) Door open" }, NsAlarms);
            }
            finally { Cnc.MyMaster.GetLoadConfig.DefineError.RemoveAt(0); }
            // LIB.CLOSEFORM and G108.4/.7/.9 keep the line count: the alarm is at the RETURN's own line
            Cn.Run("$A=1\nLIB.CLOSEFORM\nG108.4 X\nG108.7 XY\nG108.9\nRETURN\nEND_PROGRAM\n");
            Assert.Equal(new[] { "Linea :6 (1007) RETURN without GOSUB" }, Cnc.CnError.GetError());
        }

        // ---- the rules and error paths the jobs rest on ----

        [Fact]
        public void ValuesOutOfRangeAreRefused()
        {
            // Each refused call throws Exception with its own text. The refused 101% feed leaves
            // FeedAxis at 100.
            Assert.Equal("Axis [3] Not configured", Assert.Throws<Exception>(() => Cnc.JogAxis.MoveAxis(1, 3)).Message);
            Assert.Equal("Feed [101] Not Correct", Assert.Throws<Exception>(() => Cnc.JogAxis.FeedAxis = 101).Message);
            Assert.Equal("No Axis", Assert.Throws<Exception>(() => Cnc.Homing.PresetAbsEnc(3)).Message);
            Assert.Equal("Index zero out of range", Assert.Throws<Exception>(() => Cnc.ZeroPezzo.SetToPosition(new double[3], 256)).Message);
            Assert.Equal("Numero Assi Non Configurato", Assert.Throws<Exception>(() => Cnc.ZeroPezzo.SetToPosition(new double[2], 1)).Message);
            Assert.Equal("Tool Table Number not available", Assert.Throws<Exception>(() => Cnc.ParTabUtHd.SelectTabUt = 4).Message);
            Assert.Equal("Head not available", Assert.Throws<Exception>(() => Cnc.ParTabUtHd.WriteParTHead(1, 0, 1)).Message);
            Assert.Equal(100, Cnc.JogAxis.FeedAxis);
        }

        [Fact]
        public void UnknownParametersAndVariablesAreNotFound()
        {
            Cnc.Param.DownLoadPara();
            // Writes are refused for an unknown name and for index Npar, one past the last
            // parameter; reading an unknown name by value throws.
            Assert.False(Cnc.Param.WritePara("NO_SUCH_PAR", 1, true));
            Assert.False(Cnc.Param.WritePara(Cnc.Param.Npar, 1, true));
            Assert.Equal("Parameter :NO_SUCH_PAR not found", Assert.Throws<Exception>(() => Cnc.MyMaster.GetLoadConfig.GetValueParByName("NO_SUCH_PAR")).Message);
            // A run first defines $A, so the variable table is filled before the lookups of an
            // unknown name.
            Cn.Run("$A=1\nEND_PROGRAM\n");
            double Val;
            Assert.Equal(-1, Cnc.VarIsoNs.GetAddrVar("NOSUCH"));
            Assert.False(Cnc.VarIsoNs.ReadVarIsoNs("NOSUCH", out Val));
            Assert.False(Cnc.VarIsoNs.WriteVarIsoNs("NOSUCH", 1));
            // An address equal to the variable count is one past the end, and the name lookup
            // gives null.
            Assert.Null(Cnc.VarIsoNs.GetNomerVar(Cnc.VarIsoNs.AllVarIso.Count));
        }

        [Fact]
        public void OriginsFileIsRestoredFromItsBackup()
        {
            string Val = Path.Combine(Cn.InstallPath, "zeri.val");
            // Saving origin 9 also writes zeri.bck; with zeri.val deleted, reading origin 9 still
            // gives 1, 2, 3 and zeri.val is written again.
            Cnc.ZeroPezzo.SetToPosition(new[] { 1.0, 2.0, 3.0 }, 9);
            Assert.True(File.Exists(Path.Combine(Cn.InstallPath, "zeri.bck")));
            File.Delete(Val);
            Assert.Equal(new[] { 1.0, 2.0, 3.0 }, Cnc.ZeroPezzo.GetZeriByFile(9));
            Assert.True(File.Exists(Val));
            Cnc.ZeroPezzo.SetToPosition(new double[3], 9);
        }

        [Fact]
        public void NewOriginsParameterGivesEachCncItsOriginsFile()
        {
            string Install = Path.Combine(Path.GetTempPath(), "IsoUsNewOrigins");
            if (Directory.Exists(Install)) Directory.Delete(Install, true);
            Directory.CreateDirectory(Install);
            string Cfg = File.ReadAllText(Path.Combine(Cn.InstallPath, "IsoUs.cfg"));
            // The check that the default of 0 is present makes sure the Replace below changes the
            // configuration rather than doing nothing.
            Assert.Contains("<ParMac Name=\"NEW_ORIGINS\" DefaultValue=\"0\"", Cfg);
            File.WriteAllText(Path.Combine(Install, "IsoUs.cfg"), Cfg.Replace("<ParMac Name=\"NEW_ORIGINS\" DefaultValue=\"0\"", "<ParMac Name=\"NEW_ORIGINS\" DefaultValue=\"1\""));
            File.Copy(Path.Combine(Cn.InstallPath, "Simulation.dll"), Path.Combine(Install, "Simulation.dll"));
            CncFixture.SetInstall(Install);
            IsoNs S = new IsoNs();
            try
            {
                // With NEW_ORIGINS set to 1, CNC 0 is expected to save origins in Origins_0.val
                // with its Origins_0.bck and never create zeri.val.
                S.SetCn(0);
                S.ZeroPezzo.SetToPosition(new[] { 5.0, 6.0, 7.0 }, 4);
                Assert.Equal(new[] { 5.0, 6.0, 7.0 }, S.ZeroPezzo.GetZeriByFile(4));
                Assert.True(File.Exists(Path.Combine(Install, "Origins_0.val")));
                Assert.True(File.Exists(Path.Combine(Install, "Origins_0.bck")));
                Assert.False(File.Exists(Path.Combine(Install, "zeri.val")));
            }
            finally
            {
                // MyMaster is checked before EndSession, so a failure inside SetCn does not cause
                // a second exception in finally.
                if (S.MyMaster != null) S.EndSession();
                CncFixture.SetInstall(Cn.InstallPath);
                Directory.Delete(Install, true);
            }
        }

        [Fact]
        public void MacroWithErrorsIsNotGenerated()
        {
            string M = Path.Combine(Cn.InstallPath, "Data_M", "M_124.isx");
            File.Delete(M);
            IsoNs.ErrorCompiler[] Err;
            Assert.False(Cnc.GestFunzMHM.GenerateM(124, "$A=1\nFOO 3\n", out Err));
            Assert.Equal(2, Err[0].Nlinea);
            Assert.False(File.Exists(M));
            Assert.Equal(-1, Cnc.NewComp.FuncM);
        }

        [Fact]
        public void LoadingAMissingVariableFileStopsWithItsAlarm()
        {
            File.Delete(Path.Combine(Cnc.SaveVar.PatVarPerm, "NOFILE.DAT"));
            Cn.Run("$R=0\nLOAD_VAR NOFILE.DAT\n$R=1\nEND_PROGRAM\n");
            Assert.Equal(new[] { "Linea :2 (1025) Variable file not found" }, Cnc.CnError.GetError());
            Assert.Equal(0, Cn.Var("R"));
        }

        [Fact]
        public void BreakPointsNeedTheDebugMode()
        {
            Assert.False(Cnc.MyMaster.GetLoadConfig.FullDebug);
            // CheckInsertBreakPoint gives 2 even with FullDebug off, but InsertBreakPoint keeps
            // nothing, so the run goes to $A=3.
            Assert.Equal(2, Cnc.BreakPoint.CheckInsertBreakPoint(2));
            Cnc.BreakPoint.InsertBreakPoint(2);
            Assert.Null(Cnc.BreakPoint.GetAllBreakPoint());
            Cn.Run("$A=1\n$A=2\n$A=3\nEND_PROGRAM\n");
            Assert.Equal(3, Cn.Var("A"));
        }

        [Fact]
        public void GoBlockWithoutItsMacroStopsWithItsAlarm()
        {
            string M = Path.Combine(Cn.InstallPath, "Data_M", "M_500.isx");
            // The GoBlock macro M_500 is moved aside and put back in finally, so other tests still
            // find it.
            File.Move(M, M + ".off");
            try
            {
                Assert.Null(Cn.Compile("$A=1\nG90 G1 X10 Y0 F1000\n$B=2\nEND_PROGRAM\n"));
                Assert.True(Cnc.LoadCode());
                Cnc.ProgramRun.ExucuteProg(2);
                Cn.WaitEnd();
                Assert.Equal(new[] { "Linea :3 (1102) M GOBLOCK Not Found" }, Cnc.CnError.GetError());
            }
            finally { File.Move(M + ".off", M); }
        }
    }
}

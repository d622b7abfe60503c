using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Simulation;
using Xunit;

namespace IsoUs.Tests
{
    /// <summary>
    /// The CNC core's jobs through MelleTia.IsoNs as the program joins it: compile, load and run on the virtual CPU
    /// with no board (Link in demo mode), simulation through Simulation.Piano, cycle time.
    /// </summary>
    [Collection("Cnc")]
    public class CoreJobsTests
    {
        private readonly CncFixture Cn;
        public CoreJobsTests(CncFixture fixture) { Cn = fixture; }

        /// <summary>
        /// After a job that ended before the status polling saw it: waits for the polling to report its run and its end
        /// (one run/stop event per polling cycle), so that the next job does not find the CNC still "running".
        /// </summary>
        void WaitRunReported()
        {
            DateTime Start = DateTime.Now;
            while (!Cn.Cnc.StatusCn.IsStatusRun && (DateTime.Now - Start).TotalMilliseconds < 1000) Thread.Sleep(10);
            Cn.WaitEnd();
        }

        const string Moves = "G90\nG0 X0 Y0 Z10\nG1 X10 Y0 F1000\nG1 X10 Y10\nG2 X0 Y10 I-5 J0\nG91\nG1 X5 Y-5\nG90\nEND_PROGRAM\n";

        [Fact]
        public void CompilesFromFileMemoryAndBlocks()
        {
            string file = Path.Combine(Cn.InstallPath, "job1.iso");
            File.WriteAllText(file, Moves);
            int lines;
            Assert.Null(Cn.Cnc.CompileFromFile(file, out lines));
            int fromFile = Cn.Cnc.NewComp.CodeOut.Count;
            Assert.True(fromFile > 0);

            Assert.Null(Cn.Compile(Moves));
            Assert.Equal(fromFile, Cn.Cnc.NewComp.CodeOut.Count);

            Assert.Null(Cn.Cnc.CompileFromBlock(file, out lines));
            Assert.True(Cn.Cnc.NewComp.CodeOut.Count > 0);
        }

        [Fact]
        public void CompileErrorReportsItsLine()
        {
            var err = Cn.Compile("$A=1\nG1 X10\nFOO 3\n$B=2\nEND_PROGRAM\n");
            Assert.NotNull(err);
            Assert.Equal(3, err[0].Nlinea);
            Assert.Equal("FOO", err[0].Token);
            Assert.False(Cn.Cnc.LoadCode());
        }

        [Fact]
        public void ScannerErrorOfAProgramWithCrLfLineEndsReportsItsLine()
        {
            Cn.Cnc.SetOptCompiler();
            var err = Cn.Cnc.CompileFileIso("$A=1\r\n$B=$A\r\n$C=$B\r\n$D=#\r\nEND_PROGRAM\r\n");
            Assert.NotNull(err);
            Assert.Equal("ILLEGAL TOKEN", err[0].TipoErr);
            Assert.Equal(4, err[0].Nlinea);
        }

        [Fact]
        public void ProgramRunsOnVirtualCpu()
        {
            Cn.Run("$A=1+2*3\n$B=($A-1)/2\n$C=$B^2+SQR(16)\nEND_PROGRAM\n");
            Assert.Equal(7, Cn.Var("A"));
            Assert.Equal(3, Cn.Var("B"));
            Assert.Equal(13, Cn.Var("C"));
        }

        [Fact]
        public void NormalRunWithMovesEndsInDemoMode()
        {
            Cn.WaitEnd();
            Assert.True(Cn.Cnc.MyMaster.GetLink.IsDemoVersion);
            // Normal run (ExucuteProg): the moves go to the Link, which in demo mode takes them without a board
            Cn.Run("G90\nG0 X0 Y0 Z5\nG1 Z0 F500\nG1 X12 Y0 F1000\nG1 X12 Y7\nG0 Z20\n$D=42\nEND_PROGRAM\n");
            Assert.Equal(42, Cn.Var("D"));
            // In demo mode the commanded position is the one the last move handed to the Link
            Assert.Equal(12, Cn.Cnc.CnIO.ReadQuotaTeor(0));
            Assert.Equal(7, Cn.Cnc.CnIO.ReadQuotaTeor(1));
            Assert.Equal(20, Cn.Cnc.CnIO.ReadQuotaTeor(2));
        }

        // The language's rules, each checked by the values the program leaves in its variables
        [Theory]
        [InlineData("$A=2+3*4-6/2\n$B=(2+3)*4\n$C=2^3+ABS(0-5)\nEND_PROGRAM\n", "A", 11)]
        [InlineData("$A=5\nIF $A > 3 && $A < 10\n$B=1\nELSE\n$B=2\nEND_IF\n$A=$B\nEND_PROGRAM\n", "A", 1)]
        [InlineData("$A=1\nIF $A == 2\n$B=1\nELSE\n$B=2\nEND_IF\n$A=$B\nEND_PROGRAM\n", "A", 2)]
        [InlineData("$N=0\n@LAB1\n$N=$N+1\nIF $N < 10\nGOTO LAB1\nEND_IF\nEND_PROGRAM\n", "N", 10)]
        [InlineData("$C=0\nGOSUB SUB1\nGOSUB SUB1\nEND_PROGRAM\n@SUB1\n$C=$C+1\nRETURN\n", "C", 2)]
        [InlineData("$S=0\nLOOP 5\n$S=$S+2\nEND_LOOP\n$CNT=3\nLOOP $CNT\n$S=$S+1\nEND_LOOP\nEND_PROGRAM\n", "S", 13)]
        [InlineData("DIM $ARR 3\n$I=2\n$ARR[$I]=7\n$B=$ARR[2]\nEND_PROGRAM\n", "B", 7)]
        public void LanguageRules(string code, string name, double expected)
        {
            Cn.Run(code);
            Assert.Equal(expected, Cn.Var(name));
        }

        [Theory]
        [InlineData("$A=1\nGOTO NOWHERE\nEND_PROGRAM\n", 2, "LABEL NOT FOUND")]
        [InlineData("$A=1\nIF $A == 1\n$B=2\nEND_PROGRAM\n", 0, "IF WITHOUT END_IF")]
        [InlineData("LOOP 3\n$B=2\nEND_PROGRAM\n", 0, "LOOP WITHOUT END_LOOP")]
        [InlineData("$A=\nEND_PROGRAM\n", 1, "PARAMETERS ERROR")]
        public void CompileErrors(string code, int line, string error)
        {
            var err = Cn.Compile(code);
            Assert.NotNull(err);
            // a block left open is found at the end of the program
            if (line == 0) Assert.True(err[0].Nlinea > code.Split('\n').Length - 1, "line " + err[0].Nlinea);
            else Assert.Equal(line, err[0].Nlinea);
            Assert.Equal(error, err[0].TipoErr);
        }

        [Fact]
        public void StopAndPauseAct()
        {
            Assert.Null(Cn.Compile("$N=0\n@L\n$N=$N+1\nGOTO L\nEND_PROGRAM\n"));
            Assert.True(Cn.Cnc.LoadCode());
            int workLine = -1;
            Cn.Cnc.MyGoEventNlinea = v => workLine = v;
            Cn.Cnc.ProgramRun.ExucuteProg(0);
            Thread.Sleep(300);
            Assert.True(Cn.Cnc.StatusCn.IsStatusRun);
            Assert.InRange(workLine, 1, 3);
            Cn.Cnc.ProgramRun.PauseProg();
            Thread.Sleep(200);
            Assert.True(Cn.Cnc.StatusCn.IsStatusPause);
            double n1 = Cn.Var("N");
            Thread.Sleep(200);
            Assert.Equal(n1, Cn.Var("N"));
            Cn.Cnc.ProgramRun.StopProg();
            Cn.WaitEnd();
        }

        [Fact]
        public void SimulationDrawsTheProgrammedMoves()
        {
            var moves = new List<string>();
            var sim = new SimulIso();
            Piano p = sim.MyPiano;
            p.MyClearListAll = () => moves.Clear();
            p.MySetWorkPlane = plane => { };
            p.MyBeginScene = () => { };
            p.MyEndScene = () => { };
            p.MyAddToolOffsetError = line => { };
            p.MyDrawCompensa = () => { };
            var Shown = new ManualResetEvent(false);
            p.MyShowList = () => Shown.Set();
            p.MySelectH = (pt, line) => { };
            p.MySetAxisZ = axis => { };
            p.MyToolDiameter = d => { };
            p.MyMoveTo = (pt, line, vel) => moves.Add("G0 " + pt[0] + " " + pt[1] + " " + pt[2]);
            p.MyLineTo = (pt, line, vel, type) => moves.Add("G1 " + pt[0] + " " + pt[1] + " " + pt[2]);
            p.MyLineTo_1 = (pt, line, vel) => moves.Add("G1 " + pt[0] + " " + pt[1] + " " + pt[2]);
            p.MyArcTo = (pt, sense, i, j, r, line, vel) => moves.Add("G" + sense + " " + pt[0] + " " + pt[1] + " " + i + " " + j);
            Cn.Cnc.MyMaster.SetClassSimula(sim);


            Cn.WaitEnd();
            Assert.Null(Cn.Compile(Moves));
            Assert.True(Cn.Cnc.LoadCode());
            Cn.Cnc.Simula.StartSimul();
            Assert.True(Shown.WaitOne(10000), "simulation not ended");
            WaitRunReported();
            Assert.False(Cn.Cnc.StatusCn.IsStatusError);
            // Points in internal units (RESQUOTE 1000 per mm); the arc's centre in mm, I/J incremental (ARC_REL 1)
            Assert.Equal(new[] { "G0 0 0 10000", "G1 10000 0 10000", "G1 10000 10000 10000", "G2 0 10000 5 10", "G1 5000 5000 10000" },
                         moves.ToArray());
        }

        /// <summary>Calculates the cycle time of a program and returns it, in seconds.</summary>
        double CycleTime(string code)
        {
            Cn.WaitEnd();
            Assert.Null(Cn.Compile(code));
            Assert.True(Cn.Cnc.LoadCode());
            // As UsWork.UsCalcTimeCs._RunTime: time mode on, then GoProgram (ExucuteProg would reset the mode to a real run)
            GalmeNex.Vcpu Cpu = Cn.Cnc.MyMaster.GetLink.MyCpu;
            Cpu.MyCpuCore.ModeCalcTime = true;
            Cn.Cnc.GoProgram();
            DateTime Start = DateTime.Now;
            while (Cpu.MyCpuCore.ModeCalcTime && (DateTime.Now - Start).TotalMilliseconds < 10000) Thread.Sleep(20);
            Assert.False(Cpu.MyCpuCore.ModeCalcTime, "cycle time still in progress");
            WaitRunReported();
            return Cpu.MyUsTimeCalc.TotalTime;
        }

        [Fact]
        public void CycleTimeOfTheProgram()
        {
            // TotalTime in seconds (samples * TauMicro ms / 1000): 100 mm at F1000 mm/min = 6 s, plus acceleration
            Assert.InRange(CycleTime("G90\nG1 X0 Y0 F1000\nG1 X100 Y0\nEND_PROGRAM\n"), 6, 7);
        }

        [Fact]
        public void DemoRunsTakeTheSpindle()
        {
            // simulation, time, GoBlock and retrace runs assign as the demo: the spindle's operand too
            CycleTime("$B=0\n$SPINDLE_2=100\n$B=1\nEND_PROGRAM\n");
            Assert.Equal(1, Cn.Var("B"));
        }

        [Fact]
        public void GCodeExtensionsReachTheirHandlers()
        {
            // G106.n: the extension is the axis whose smoothing G106 sets
            Cn.Run("G106.1 X1\n$B=1\nEND_PROGRAM\n");
            Assert.Equal(1, Cn.Var("B"));
            // G108 without extension is G108.0: master X with slave Y on pair 0, then released by G108 0
            Cn.Run("G108 X Y\nEND_PROGRAM\n");
            GalmeNex.UsMasterSlave Pair = Cn.Cnc.MyMaster.MyMasterSlave[0];
            Assert.Equal(0, Pair.Master);
            Assert.Equal(new[] { 101 }, Pair.Slaves);
            Cn.Run("G108 0\nEND_PROGRAM\n");
            Assert.Equal(-1, Pair.Master);
        }

        // The look-ahead filters (G69 depth): denoise G73 with a short first move, short-segment removal G74 with a short last move
        [Theory]
        [InlineData("G73 X1\nG69 X10\nG1 X0.1 Y0.1 F1000\nG1 X10 Y0\nG1 X10 Y10\n", 10, 10)]
        [InlineData("G74 X1 Y0.5\nG69 X10\nG1 X10 Y0 F1000\nG1 X10 Y10\nG1 X10.1 Y10.1\n", 10.1, 10.1)]
        public void LookAheadFiltersReachTheProgramEnd(string moves, double x, double y)
        {
            Cn.Run("G90\nG0 X0 Y0 Z0\n" + moves + "$B=1\nEND_PROGRAM\n");
            Assert.Equal(1, Cn.Var("B"));
            Assert.Equal(x, Cn.Cnc.CnIO.ReadQuotaTeor(0));
            Assert.Equal(y, Cn.Cnc.CnIO.ReadQuotaTeor(1));
        }

        // G33 chamfer and G30 fillet between the G1 moves of an MDI script, which runs on cpu 1
        [Theory]
        [InlineData("G33 R2 A10\n")]
        [InlineData("G30 R2 A10\n")]
        public void ScriptWithACornerRunsToItsLastMove(string corner)
        {
            Cn.Run("G90\nG0 X0 Y0 Z0\nEND_PROGRAM\n");
            MelleTia.IsoNs.ErrorCompiler[] err;
            Assert.True(Cn.Cnc.ProgramRun.ExecuteScript("G90\n" + corner + "G1 X10 Y0 F1000\nG1 X10 Y10\nG1 X0 Y10\n", out err));
            WaitRunReported();
            Assert.Null(Cn.Cnc.CnError.GetError());
            Assert.Equal(0, Cn.Cnc.CnIO.ReadQuotaTeor(0));
            Assert.Equal(10, Cn.Cnc.CnIO.ReadQuotaTeor(1));
        }

        [Fact]
        public void SmoothingActsOnEveryEnabledAxis()
        {
            // G106.0 and G106.1: the same filter on X and Y keeps a diagonal path on the diagonal
            Cn.Run("G90\nG0 X0 Y0 Z0\nG106.0 X1 A0.5\nG106.1 X1 A0.5\nG69 X10\nG1 X1 Y1 F1000\nG1 X3 Y3\nG1 X4 Y4\nG1 X7 Y7\nEND_PROGRAM\n");
            Assert.True(Cn.Cnc.CnIO.ReadQuotaTeor(0) > 1);
            Assert.Equal(Cn.Cnc.CnIO.ReadQuotaTeor(0), Cn.Cnc.CnIO.ReadQuotaTeor(1));
        }

        [Fact]
        public void AxesChangeIsUndoneByG108_8()
        {
            // G108.7 XY changes X and Y, G108.8 XY undoes that change
            Cn.Run("$B=0\nG108.7 XY\nG108.8 XY\n$B=1\nEND_PROGRAM\n");
            Assert.Null(Cn.Cnc.CnError.GetError());
            Assert.Equal(1, Cn.Var("B"));
        }

        [Fact]
        public void PreviewParameterWithoutPreviewReadsZero()
        {
            Cn.Run("$A=5\n$A=$PREVIEW_1+2\n$B=1\nEND_PROGRAM\n");
            Assert.Null(Cn.Cnc.CnError.GetError());
            Assert.Equal(2, Cn.Var("A"));
            Assert.Equal(1, Cn.Var("B"));
        }

        /// <summary>
        /// Master.NumberOfBytesCode, what UsWork.UsCmdManagerCs saves as a command and backs up around one, is the length
        /// of the program loaded on cpu 0, not of the code memory; a script loaded on cpu 1 (shorter) leaves it.
        /// </summary>
        [Fact]
        public void LoadedCodeLengthIsTheProgramOnCpu0()
        {
            Cn.WaitEnd();
            Assert.Null(Cn.Compile(Moves));
            Assert.True(Cn.Cnc.LoadCode());
            int len = Cn.Cnc.NewComp.CodeOut.Count;
            Assert.Equal(len, Cn.Cnc.MyMaster.NumberOfBytesCode);
            MelleTia.IsoNs.ErrorCompiler[] err;
            Assert.True(Cn.Cnc.ProgramRun.ExecuteScript("$S=1\n", out err));
            Assert.Equal(len, Cn.Cnc.MyMaster.NumberOfBytesCode);
            WaitRunReported();
        }
    }
}

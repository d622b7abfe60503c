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
        public void ProgramRunsOnVirtualCpu()
        {
            Cn.Run("$A=1+2*3\n$B=($A-1)/2\n$C=$B^2+SQR(16)\nEND_PROGRAM\n");
            Assert.Equal(7, Cn.Var("A"));
            Assert.Equal(3, Cn.Var("B"));
            Assert.Equal(13, Cn.Var("C"));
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
            p.MyClearListAll = () => { moves.Clear(); moves.Add("CLR"); };
            p.MySetWorkPlane = plane => moves.Add("PLANE");
            p.MyBeginScene = () => moves.Add("BEGIN");
            p.MyEndScene = () => { };
            p.MyAddToolOffsetError = line => { };
            p.MyDrawCompensa = () => { };
            p.MyShowList = () => moves.Add("SHOW");
            p.MySelectH = (pt, line) => { };
            p.MySetAxisZ = axis => { };
            p.MyToolDiameter = d => { };
            p.MyMoveTo = (pt, line, vel) => moves.Add("G0 " + pt[0] + " " + pt[1] + " " + pt[2]);
            p.MyLineTo = (pt, line, vel, type) => moves.Add("G1 " + pt[0] + " " + pt[1] + " " + pt[2]);
            p.MyLineTo_1 = (pt, line, vel) => moves.Add("G1 " + pt[0] + " " + pt[1] + " " + pt[2]);
            p.MyArcTo = (pt, sense, i, j, r, line, vel) => moves.Add("G" + sense + " " + pt[0] + " " + pt[1] + " " + i + " " + j);
            Cn.Cnc.MyMaster.SetClassSimula(sim);

            Assert.Null(Cn.Compile(Moves));
            Assert.True(Cn.Cnc.LoadCode());
            Cn.Cnc.Simula.StartSimul();
            Cn.WaitEnd();
            Assert.Equal(new[] { "?" + Cn.Cnc.StatusCn.IsStatusError + " " + string.Join("|", Cn.Cnc.CnError.GetError() ?? new string[0]) }, moves.ToArray());
        }

        [Fact]
        public void CycleTimeOfTheProgram()
        {
            Assert.Null(Cn.Compile("G90\nG1 X0 Y0 F1000\nG1 X100 Y0\nEND_PROGRAM\n"));
            Assert.True(Cn.Cnc.LoadCode());
            Cn.Cnc.MyMaster.GetLink.MyCpu.MyCpuCore.ModeCalcTime = true;
            Cn.Cnc.ProgramRun.ExucuteProg(0);
            Cn.WaitEnd();
            Assert.Equal(-1, Cn.Cnc.MyMaster.GetLink.MyCpu.MyUsTimeCalc.TotalTime);
        }
    }
}

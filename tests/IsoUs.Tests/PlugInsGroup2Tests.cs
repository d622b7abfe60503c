using System;
using System.IO;
using System.Threading;
using GalmeNex;
using MelleTia;
using Xunit;

namespace IsoUs.Tests
{
    /// <summary>
    /// Plug-ins UsGoBlock, UsRecovery, UsWorkOrigins: their classes hold WPF types, so what
    /// is run here are the MelleTia.IsoNs calls their buttons reach (through UsWork.IsoUs) and the files they write.
    /// 025's _Functions.cfg and 035's _Rline1/2_&lt;cnc&gt;.lnt are read and written only by WPF-typed classes.
    /// </summary>
    [Collection("Cnc")]
    public class PlugInsGroup2Tests
    {
        private readonly CncFixture Cn;
        private readonly IsoNs Cnc;
        public PlugInsGroup2Tests(CncFixture fixture) { Cn = fixture; Cnc = fixture.Cnc; }

        /// <summary>
        /// A macro n compiled as UsMHMfunctions.GenerateMFunction / GenerateHMFunction do (NewComp.FuncM/FuncHM, InsertNlinea off).
        /// </summary>
        private void GenerateMacro(int M, int HM, string Code)
        {
            Cnc.NewComp.FuncM = M;
            Cnc.NewComp.FuncHM = HM;
            Cnc.NewComp.InsertNlinea = false;
            Assert.Null(Cnc.CompileFileIso(Code));
            Cnc.SetOptCompiler();
        }

        /// <summary>Loads the program and starts it with the idle CPU; waits for the run to start (a go-block run waits
        /// for the run status), to end, and for the CPU to settle.</summary>
        private void Run(string Prog, Action Start)
        {
            Cn.WaitEnd();
            Assert.Null(Cn.Compile(Prog));
            Assert.True(Cnc.LoadCode());
            Start();
            DateTime start = DateTime.Now;
            while (!Cnc.StatusCn.IsStatusRun && (DateTime.Now - start).TotalMilliseconds < 3000) Thread.Sleep(5);
            Cn.WaitEnd();
            Thread.Sleep(300);
        }

        /// <summary>
        /// UsGoBlock (through UsCommandsBar.RunProgram -> UsGcodeRun) and UsRecovery (markers written to the
        /// .lnt buffers): the program's MARKER list; a run from a line, from a marker value, from both. The go-block
        /// macro runs once when the chosen block has been executed (it records $A there), then the program goes on.
        /// </summary>
        [Fact]
        public void GoBlockRunsFromLineAndMarker()
        {
            // Each run of the macro adds $A+1000 to $GB, so after one go-block $GB is 1000 plus $A
            // at that block.
            GenerateMacro(96, -1, "GLOBAL $GB\nGLOBAL $A\n$GB=$GB+$A+1000\n");
            // $A is 1, 11 and 111 after the three $P steps; a full run ends with $A=111 and $P=3.
            const string Prog = "OPT MGOBLOCK 96\nMARKER $P PIECE\nGLOBAL $GB\nGLOBAL $A\n$GB=0\n$A=0\n"
                              + "$P=1\n$A=$A+1\n$P=2\n$A=$A+10\n$P=3\n$A=$A+100\nEND_PROGRAM\n";

            Assert.Null(Cn.Compile(Prog));
            Assert.Single(Cnc.GetMarker);
            Compiler.MarkerCs Marker = Cnc.GetMarker[0];
            Assert.Equal("P", Marker.NomeVar);
            Assert.Equal("PIECE", Marker.DescrizioneVar);
            // The marker calls take addresses and values as parallel arrays, here one marker.
            int[] Addr = { Marker.AddrVar };

            // ExecuteGcode(0): normal run, no go-block macro; the marker value is read by address as 035 does
            Run(Prog, () => Cnc.ProgramRun.ExucuteProg(0));
            // $GB stays 0 because no go-block was asked for.
            Assert.Equal(0, Cn.Var("GB"));
            Assert.Equal(111, Cn.Var("A"));
            double Val;
            Assert.True(Cnc.VarIsoNs.ReadVarIsoNs(Marker.AddrVar, out Val));
            Assert.Equal(3, Val);

            // 1001 means the macro ran when $A was 1 (block after $P=2); 1011 means it ran when $A
            // was 11. $A=111 in each case shows the whole program still ran.
            Tuple<Action, double>[] Runs =
            {
                Tuple.Create<Action, double>(() => Cnc.ProgramRun.ExucuteProg(9), 1001),                                        // ExecuteGcode(line)
                Tuple.Create<Action, double>(() => Cnc.ProgramRun.ExucuteProgFromMarker(Addr, new[] { 2.0 }), 1001),            // ExecuteGcodeFromMarker
                Tuple.Create<Action, double>(() => Cnc.ProgramRun.ExucuteProgFromMarkerAndLine(Addr, new[] { 2.0 }, 10), 1011), // ExecuteGcodeFromMarkerAndLine
            };
            foreach (Tuple<Action, double> Start in Runs)
            {
                Run(Prog, Start.Item1);
                Assert.False(Cnc.StatusCn.IsStatusError);
                Assert.Equal(Start.Item2, Cn.Var("GB"));
                Assert.Equal(111, Cn.Var("A"));
                // LineGoBlock must be back at -1 so the next run does not carry a pending
                // go-block.
                Assert.Equal(-1, Cnc.MyMaster.GetLink.MyCpu.LineGoBlock);
            }
        }

        /// <summary>
        /// UsWorkOrigins: an origin set from a value (ZeroPezzo + SaveZeri when the password allows), saved as a
        /// *.uswo copy of the origins file, overwritten, then loaded back (copy + ActivateOriginFile = GetFileZeri).
        /// </summary>
        [Fact]
        public void WorkOriginsFileSavedAndLoaded()
        {
            Vcpu Cpu = Cnc.MyMaster.GetLink.MyCpu;
            string Folder = Path.Combine(Cn.InstallPath, "_UsPlugInData", "_UsWorksOrigins");
            Directory.CreateDirectory(Folder);
            string Uswo = Path.Combine(Folder, "piece.uswo");
            try
            {
                Cpu.ZeroPezzo(new[] { 12.5, -3.25, 7.0 }, 9);
                Cpu.SaveZeri(null, 9);
                Assert.Equal(new[] { 12.5, -3.25, 7.0 }, Cnc.ZeroPezzo.GetZeriByFile(9));

                File.Copy(Cpu.PathZeri, Uswo, true);
                string[] Lines = File.ReadAllLines(Uswo);
                Assert.Equal(Cpu.GetFileZeri.Count * 10, Lines.Length);
                Assert.Equal(new[] { "INDEX", "12.5", "-3.25", "7" }, new[] { Lines[90], Lines[91], Lines[92], Lines[93] });

                Cpu.ZeroPezzo(new[] { 1.0, 2.0, 3.0 }, 9);
                Cpu.SaveZeri(null, 9);
                Assert.Equal(new[] { 1.0, 2.0, 3.0 }, Cnc.ZeroPezzo.GetZeriByFile(9));

                // Copying the file back is enough: GetFileZeri and GetZeriByFile read the restored
                // values without another load.
                File.Copy(Uswo, Cpu.PathZeri, true);
                string[] Axis = Cpu.GetFileZeri[9].Axis;
                Assert.Equal(new[] { "12.5", "-3.25", "7" }, new[] { Axis[0], Axis[1], Axis[2] });
                Assert.Equal(new[] { 12.5, -3.25, 7.0 }, Cnc.ZeroPezzo.GetZeriByFile(9));
            }
            finally
            {
                // Origin 9 is reset to zeros and saved so other tests in the Cnc collection start
                // from a zero origin.
                Cpu.ZeroPezzo(new double[3], 9);
                Cpu.SaveZeri(null, 9);
                File.Delete(Uswo);
            }
        }
    }
}

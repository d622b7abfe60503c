using System;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace IsoUs.Tests
{
    /// <summary>
    /// Plug-ins 004, 013, 014, 016, 017, 018, 020 are WPF (their classes hold WPF-typed fields) and do not load here.
    /// What is tested is the core path of the 004 command buttons: UsCmd -> IsoUs.UsCmdManager.RunCmd (CPU 0), which
    /// backs up the code of CPU 0, copies the command file &lt;PathIsoNs&gt;\_CmdBinary\&lt;name&gt;.Usb into
    /// VarCpu[0].CodeMem, runs it with Director.RunProg(ParamRun, 0) and restores the code at the end of the run.
    /// </summary>
    [Collection("Cnc")]
    public class PlugInsGroup1Tests
    {
        private readonly CncFixture Cn;
        public PlugInsGroup1Tests(CncFixture fixture) { Cn = fixture; }

        [Fact]
        public void CmdBinaryRunsOnCpu0AndTheProgramComesBack()
        {
            GalmeNex.Vcpu cpu = Cn.Cnc.MyMaster.GetLink.MyCpu;

            // the command, saved as UsCmdManagerCs.SaveCmdCode writes it: the bytes of the compiled code
            Assert.Null(Cn.Compile("$CMDR=40+2\nEND_PROGRAM\n"));
            string dir = Cn.Cnc.MyMaster.GetLoadConfig.GetPathIsoNs + @"\_CmdBinary";
            Directory.CreateDirectory(dir);
            string cmdFile = dir + "\\" + "TESTCMD" + ".Usb";
            File.WriteAllBytes(cmdFile, Cn.Cnc.NewComp.CodeOut.ToArray());

            // the operator's program, loaded on CPU 0 (same first variable, so the same address)
            Assert.Null(Cn.Compile("$CMDR=7\nEND_PROGRAM\n"));
            Assert.True(Cn.Cnc.LoadCode());
            byte[] program = Cn.Cnc.NewComp.CodeOut.ToArray();

            // RunCmd, CPU 0: BackUpCode, LoadCmdCode, RunProg
            byte[] saveCode = new byte[cpu.VarCpu[0].CodeMem.Length];
            Array.Copy(cpu.VarCpu[0].CodeMem, saveCode, saveCode.Length);
            File.ReadAllBytes(cmdFile).CopyTo(cpu.VarCpu[0].CodeMem, 0);
            GalmeNex.Vcpu.ParamRun par = new GalmeNex.Vcpu.ParamRun();
            par.AddrStart = 0;
            par.AddrMstop = -1;
            par.AddrMgoBlock = -1;
            par.AddrMerror = -1;
            par.AddrMpause = -1;
            par.AddrMgoPause = -1;
            par.AddrMgoRetrace = -1;
            par.AddrMgoStart = -1;
            par.AddrMgoEnd = -1;
            Cn.Cnc.MyMaster.GetLink.RunProg(par, 0);
            WaitValue("CMDR", 42);

            // end of run (TestAfterRun -> RestoreCode): the operator's program is back and runs again
            Array.Copy(saveCode, cpu.VarCpu[0].CodeMem, saveCode.Length);
            Assert.Equal(program, cpu.VarCpu[0].CodeMem.Take(program.Length).ToArray());
            bool runOk;
            Cn.Cnc.ProgramRun.ExucuteProg(0, out runOk);
            Assert.True(runOk);
            WaitValue("CMDR", 7);
        }

        private void WaitValue(string name, double expected)
        {
            DateTime start = DateTime.Now;
            while (Cn.Var(name) != expected && (DateTime.Now - start).TotalMilliseconds < 10000) Thread.Sleep(20);
            Assert.Equal(expected, Cn.Var(name));
            // the scanner of Master has seen the end of the run (not in run, PreviusRun false): a new run is accepted
            int idle = 0;
            while (idle < 10 && (DateTime.Now - start).TotalMilliseconds < 10000)
            {
                Thread.Sleep(50);
                idle = (Cn.Cnc.StatusCn.IsStatusRun || Cn.Cnc.MyMaster.PreviusRun) ? 0 : idle + 1;
            }
            Assert.Equal(10, idle);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;
using System.Windows.Forms;
using MelleTia;
using Xunit;

namespace IsoUs.Tests
{
    /// <summary>
    /// Jobs whose data the core reads beside the program (Application.StartupPath): ClientNs.cfg (remote CNCs) and
    /// IsNsMsg.lng (translation of WinForms texts). Under the test host StartupPath is the host's own folder, so these
    /// run in a session started, like the program, from its own folder (<see cref="StartupFolderSession"/>), on the
    /// same install folder as the fixture's CNC.
    /// </summary>
    [Collection("Cnc")]
    public class MachineJobsStartupTests
    {
        /// <summary>
        /// The constructor and the finally blocks reset the static install path, which is shared by
        /// every session in this process.
        /// </summary>
        private readonly CncFixture Cn;
        public MachineJobsStartupTests(CncFixture fixture)
        {
            Cn = fixture;
            CncFixture.SetInstall(Cn.InstallPath);
        }

        /// <summary>Starts StartupFolderSession.Main(job) from an executable placed in Folder; returns its output lines.</summary>
        private string[] RunFromFolder(string Folder, string Job, string Program = "")
        {
            // Because the executable is saved in Folder, Folder becomes the child's startup
            // folder.
            string Exe = Path.Combine(Folder, "IsoUsSession.exe");
            // Save access lets the dynamic assembly be written to disk in Folder rather than only
            // used in memory.
            AssemblyBuilder Ab = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("IsoUsSession"), AssemblyBuilderAccess.Save, Folder);
            ModuleBuilder Mb = Ab.DefineDynamicModule("IsoUsSession", "IsoUsSession.exe");
            TypeBuilder Tb = Mb.DefineType("Program", TypeAttributes.Public | TypeAttributes.Class);
            MethodBuilder Main = Tb.DefineMethod("Main", MethodAttributes.Public | MethodAttributes.Static, typeof(int), new[] { typeof(string[]) });
            ILGenerator Il = Main.GetILGenerator();
            // Main(string[]) just loads its argument array, calls StartupFolderSession.Main with
            // it and returns that method's int as the exit code.
            Il.Emit(OpCodes.Ldarg_0);
            Il.Emit(OpCodes.Call, typeof(StartupFolderSession).GetMethod("Main"));
            Il.Emit(OpCodes.Ret);
            Tb.CreateType();
            Ab.SetEntryPoint(Main, PEFileKinds.ConsoleApplication);
            Ab.Save("IsoUsSession.exe");

            // The child gets the job, the install path and the program path (empty when none),
            // each quoted. In StartupFolderSession.Main they arrive as Args[0], Args[1] and
            // Args[2].
            ProcessStartInfo Psi = new ProcessStartInfo(Process.GetCurrentProcess().MainModule.FileName,
                "--debug \"" + Exe + "\" " + Job + " \"" + Cn.InstallPath + "\" \"" + Program + "\"");
            Psi.UseShellExecute = false;
            Psi.RedirectStandardOutput = true;
            Psi.RedirectStandardError = true;
            // MONO_PATH lets the child resolve the test's own assemblies, which do not sit beside
            // the generated executable.
            Psi.EnvironmentVariables["MONO_PATH"] = AppDomain.CurrentDomain.BaseDirectory; // the test's assemblies
            using (Process P = Process.Start(Psi))
            {
                // Both pipes are drained asynchronously before waiting, so a full stdout or stderr
                // buffer cannot stall the child.
                var Err = P.StandardError.ReadToEndAsync();
                var Out = P.StandardOutput.ReadToEndAsync();
                // After 60 seconds the child is killed and the test fails with whatever it
                // printed.
                if (!P.WaitForExit(60000)) { P.Kill(); Assert.True(false, "session did not end: " + Out.Result + Err.Result); }
                Assert.True(P.ExitCode == 0, "exit " + P.ExitCode + ": " + Out.Result + Err.Result);
                // Carriage returns and trailing newlines are removed before splitting, so the
                // array holds exactly the printed lines.
                return Out.Result.Replace("\r", "").TrimEnd('\n').Split('\n');
            }
        }

        private static string NewFolder(string Name)
        {
            string Folder = Path.Combine(Path.GetTempPath(), Name);
            // A leftover folder from an earlier run is removed, so each test starts from an empty
            // folder.
            if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
            Directory.CreateDirectory(Folder);
            return Folder;
        }

        /// <summary>A new folder whose ClientNs.cfg names, as CNC 1 of CNC 0, a free port of this machine.</summary>
        private static string ClientFolder(string Name, out int Port)
        {
            // FreePort gives a port on this machine where nothing is listening yet.
            Port = CncFixture.FreePort();
            string Folder = NewFolder(Name);
            File.WriteAllLines(Path.Combine(Folder, "ClientNs.cfg"), new[] { "[USER_CN 0]", "CN1=127.0.0.1," + Port, "" });
            return Folder;
        }

        [Fact]
        public void RemoteStatementCompletesOnAClientInDemoMode()
        {
            // a port on this machine where nothing listens
            int Port;
            string Folder = ClientFolder("IsoUsRemote", out Port);
            try
            {
                string[] Out = RunFromFolder(Folder, "remote");
                Assert.Equal(new[]
                {
                    "clients 1 127.0.0.1:" + Port,
                    "run 1: Linea :2 (1083) Remote CNC not connected; client connected True",
                    "run 2: no alarm; S=0 R=1"
                }, Out);
            }
            finally
            {
                // The install path is reset before the folder is deleted, so later tests in this
                // process use the fixture's folder again.
                CncFixture.SetInstall(Cn.InstallPath);
                Directory.Delete(Folder, true);
            }
        }

        [Fact]
        public void RemoteStatementsReachTheRemoteCncStandIn()
        {
            int Port;
            string Folder = ClientFolder("IsoUsRemoteCnc", out Port);
            // The program writes $A=7 by name and to output 3, reads both back into $C and $D,
            // then runs the remote CNC and reads its status into $S.
            File.WriteAllText(Path.Combine(Folder, "remote.iso"), "$A=7\nREMOTE.WRITEVARNAME 0 $A NAME\nREMOTE.READVARNAME 0 $C NAME\n" +
                "REMOTE.WRITEOUT 0 3 $A\nREMOTE.READOUT 0 3 $D\nREMOTE.RUN 0\nREMOTE.STATUS 0 $S\n$R=1\nEND_PROGRAM\n");
            using (Process Remote = CncFixture.StartStandIn("RemoteCnc.exe", Port))
            {
                try
                {
                    // what is written reads back; STATUS after RUN has the run bit (Master.BIT_RUNSTOP)
                    Assert.Equal("run 1: no alarm; A=7 C=7 D=7 S=1 R=1", RunFromFolder(Folder, "remote", Path.Combine(Folder, "remote.iso"))[1]);
                }
                finally
                {
                    Remote.Kill();
                    CncFixture.SetInstall(Cn.InstallPath);
                    Directory.Delete(Folder, true);
                }
            }
        }

        [Fact]
        public void RemoteCncConnectsAgainAfterADisconnect()
        {
            int Port = CncFixture.FreePort();
            // Both are the fixture CNC's own objects, so the client added below is the one
            // Connect(0) addresses when the list starts empty.
            List<GalmeNex.ClientCs> Clients = Cn.Cnc.Remote.GetClients;
            GalmeNex.RemoteCs Sub = Cn.Cnc.Remote.GetRemoteSubFunctions;
            using (Process Remote = CncFixture.StartStandIn("RemoteCnc.exe", Port))
            {
                Clients.Add(new GalmeNex.ClientCs(Cn.Cnc.MyMaster, "127.0.0.1", Port));
                try
                {
                    bool Resp;
                    double Val;
                    // Connect, Disconnect and Connect again: the variable round trip after the
                    // second Connect shows the link works once re-established.
                    Assert.True(Sub.Connect(0));
                    Assert.True(Sub.Disconnect(0));
                    Assert.True(Sub.Connect(0));
                    // 0 as the return value with Resp true is what a completed remote write is
                    // expected to give; reading NAME back must give the 5 just written.
                    Assert.Equal(0, Sub.RemoteWriteVarName(0, "NAME", 5, out Resp));
                    Assert.True(Resp);
                    Assert.Equal(0, Sub.RemoteReadVarName(0, "NAME", out Val, out Resp));
                    Assert.Equal(5, Val);
                    Sub.Disconnect(0);
                }
                finally
                {
                    // Emptying the list restores the state the test without ClientNs.cfg expects
                    // (no clients).
                    Clients.Clear();
                    Remote.Kill();
                }
            }
        }

        [Fact]
        public void WinFormsTextsAreTranslatedFromIsNsMsg()
        {
            string Folder = NewFolder("IsoUsLanguage");
            // Only the language file is placed in the folder; this job builds its session without
            // SetCn or an install path.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "IsNsMsg.lng"), Path.Combine(Folder, "IsNsMsg.lng"));
            try
            {
                // Expected output: the form and the nested button are translated, the grid header
                // is translated in part, a label whose text is not in the table stays as it is,
                // and the "\n" ending a message survives translation.
                Assert.Equal(new[]
                {
                    "form WARNING !!! | button ERROR !!! | column Replace M [ | label Not in the table",
                    "partial Replace M [5] ???",
                    "escaped The following error occurred\\n",
                    "other context ATTENZIONE !!!"
                }, RunFromFolder(Folder, "language"));
            }
            finally { Directory.Delete(Folder, true); }
        }

        [Fact]
        public void WithoutClientNsCfgARemoteStatementStopsWithItsAlarm()
        {
            // The fixture's CNC has no clients, because its startup folder has no ClientNs.cfg.
            Assert.Empty(Cn.Cnc.Remote.GetClients);
            Assert.Null(Cn.Compile("$R=0\nREMOTE.RUN 0\n$R=1\nEND_PROGRAM\n"));
            Assert.True(Cn.Cnc.LoadCode());
            Cn.Cnc.ProgramRun.ExucuteProg(0);
            StartupFolderSession.WaitStop(Cn.Cnc);
            Assert.Equal(new[] { "Linea :2 (1082) Remote CNC not configured" }, Cn.Cnc.CnError.GetError());
            Assert.Equal(0, Cn.Var("R"));
        }

        [Fact]
        public void WithoutIsNsMsgTextsStayAsTheyAre()
        {
            // The host's startup folder has no IsNsMsg.lng, so both lookups are expected to return
            // their input text unchanged.
            Assert.False(File.Exists(Path.Combine(Application.StartupPath, "IsNsMsg.lng")));
            Assert.Equal("ATTENZIONE !!!", Cn.Cnc.MyLanguage.GetMessage("IsoNs", "ATTENZIONE !!!"));
            Assert.Equal("Sostituisco M [5] ???", Cn.Cnc.MyLanguage.GetParzMessage("IsoNs", "Sostituisco M [5] ???"));
        }
    }

    /// <summary>
    /// A CNC session of a program started from its own folder: Main(job, install folder) writes what the job gives
    /// back, one line each. Used by <see cref="MachineJobsStartupTests"/> through a small executable placed in that folder.
    /// </summary>
    public static class StartupFolderSession
    {
        /// <summary>
        /// Args[0] picks the job; any other value returns 1, which RunFromFolder reports as a
        /// failed exit.
        /// </summary>
        public static int Main(string[] Args)
        {
            if (Args[0] == "language")
            {
                IsoNs S = new IsoNs(); // IsoNs loads its LanguageCs from Application.StartupPath\IsNsMsg.lng
                Form F = new Form { Text = "ATTENZIONE !!!" };
                Panel P = new Panel();
                Button B = new Button { Text = "ERRORE !!!" };
                P.Controls.Add(B);
                F.Controls.Add(P);
                DataGridView G = new DataGridView();
                G.Columns.Add("M", "Sostituisco M [");
                F.Controls.Add(G);
                System.Windows.Forms.Label L = new System.Windows.Forms.Label { Text = "Not in the table" };
                F.Controls.Add(L);
                // Only the form is passed to SetTranslate; the expected output shows the button
                // inside the panel and the grid column header changed too.
                S.MyLanguage.SetTranslate(F, "IsoNs");
                Console.WriteLine("form " + F.Text + " | button " + B.Text + " | column " + G.Columns[0].HeaderText + " | label " + L.Text);
                Console.WriteLine("partial " + S.MyLanguage.GetParzMessage("IsoNs", "Sostituisco M [5] ???"));
                // Newlines are printed as the two characters \n, so the translated text stays on
                // one output line.
                Console.WriteLine("escaped " + S.MyLanguage.GetMessage("IsoNs", "Si e' verificato il seguente errore\n").Replace("\n", "\\n"));
                Console.WriteLine("other context " + S.MyLanguage.GetMessage("Jog", "ATTENZIONE !!!"));
                return 0;
            }
            if (Args[0] == "remote")
            {
                // Args[1] is the install folder the parent test uses, so the child's CNC reads the
                // same configuration.
                CncFixture.SetInstall(Args[1]);
                IsoNs S = new IsoNs();
                S.SetCn(0); // Master reads Application.StartupPath\ClientNs.cfg
                List<GalmeNex.ClientCs> Clients = S.Remote.GetClients;
                Console.WriteLine("clients " + Clients.Count + (Clients.Count > 0 ? " " + Clients[0].IpAddr + ":" + Clients[0].Port : ""));
                // An empty Args[2] selects the built-in program, which sets $S to -1 before
                // REMOTE.STATUS so any value written there shows.
                string Code = Args[2] != "" ? File.ReadAllText(Args[2]) : "$S=-1\nREMOTE.STATUS 0 $S\n$R=1\nEND_PROGRAM\n";
                for (int Run = 1; Run <= 2; Run++)
                {
                    S.SetOptCompiler();
                    // A non-null result from CompileFileIso means compile errors; the job then
                    // prints one line and stops both runs.
                    if (S.CompileFileIso(Code) != null || !S.LoadCode()) { Console.WriteLine("compile error"); break; }
                    S.ProgramRun.ExucuteProg(0);
                    WaitStop(S);
                    string[] Alarm = S.CnError.GetError();
                    double Val;
                    // With an alarm, the line shows the alarm texts and the first client's
                    // connection state; otherwise it lists every variable except VAR_M_ ones, with
                    // NaN where a read fails.
                    if (Alarm != null)
                        Console.WriteLine("run " + Run + ": " + string.Join("|", Alarm) + "; client connected " + Clients[0].IsConnect);
                    else
                        Console.WriteLine("run " + Run + ": no alarm; " + string.Join(" ", S.VarIsoNs.AllVarIso.Where(v => !v.StartsWith("VAR_M_"))
                            .Select(v => v + "=" + (S.VarIsoNs.ReadVarIsoNs(v, out Val) ? Val : double.NaN))));
                }
                S.EndSession();
                // Environment.Exit ends the process with code 0 whatever threads the session
                // leaves running.
                Environment.Exit(0);
            }
            return 1;
        }

        /// <summary>Waits until the virtual CPU has left the run and the session is ready for the next start.</summary>
        public static void WaitStop(IsoNs S)
        {
            // Waits while the CPU is in a program, the status says run, or the previous-run flag
            // is still set. After 10 seconds it returns without error.
            DateTime Start = DateTime.Now;
            while ((S.MyMaster.GetLink.MyCpu.ProgInRun || S.StatusCn.IsStatusRun || S.MyMaster.PreviusRun) && (DateTime.Now - Start).TotalMilliseconds < 10000)
                Thread.Sleep(20);
        }
    }
}

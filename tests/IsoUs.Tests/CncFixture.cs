using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using MelleTia;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IsoUs.Tests
{
    /// <summary>
    /// One CNC for the whole test run, joined as UsWork.IsoUs.SetIsoUsCnC joins it: the install-path registry
    /// values, then IsoNs.SetCn (Master + compiler) with the shipped IsoUs.cfg (board link in demo mode).
    /// </summary>
    public class CncFixture : IDisposable
    {
        /// <summary>
        /// Ends with a backslash because SetInstall and ConfigRoundTripTests.Read append a subkey
        /// name to it. Each setting is then the value named ISONS of its own subkey.
        /// </summary>
        public const string KeyName = @"HKEY_CURRENT_USER\Software\Velrazo\ISONS\";
        public readonly string InstallPath;
        public readonly IsoNs Cnc;

        /// <summary>
        /// BaseDirectory ends with a separator, which is trimmed so the install path is stored as
        /// the bare folder.
        /// </summary>
        public CncFixture() : this(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\')) { }

        protected CncFixture(string installPath)
        {
            InstallPath = installPath;
            SetInstall(InstallPath);
            // Both folders are made before SetCn runs against this install path.
            Directory.CreateDirectory(Path.Combine(InstallPath, "Data_M"));
            Directory.CreateDirectory(Path.Combine(InstallPath, "Data_HM"));
            // The program makes the CNC on its UI thread: IsoNs and the VCPU post their notifications to that context
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            Cnc = new IsoNs();
            Cnc.SetCn(0);
        }

        /// <summary>Registry values written by IsoUs.SetIsoUsCnC for CNC 0.</summary>
        public static void SetInstall(string path)
        {
            Microsoft.Win32.Registry.SetValue(KeyName + "InstallPathUs", "ISONS", path);
            Microsoft.Win32.Registry.SetValue(KeyName + "InstallPath", "ISONS", path);
            Microsoft.Win32.Registry.SetValue(KeyName + "NomeConfig", "ISONS", "IsoUs.cfg");
        }

        /// <summary>Compiles from memory with the options IsoNs sets for a program, and returns the errors.</summary>
        public IsoNs.ErrorCompiler[] Compile(string code)
        {
            Cnc.SetOptCompiler();
            // Line ends become \n, so a test source gives the same text to the compiler whether it
            // was written with CRLF or LF.
            return Cnc.CompileFileIso(code.Replace("\r\n", "\n"));
        }

        /// <summary>Compiles, loads and runs a program on the virtual CPU, waiting for its end.</summary>
        public void Run(string code)
        {
            // No errors comes back as null. A compile error fails the test before anything is
            // loaded.
            Assert.Null(Compile(code));
            Assert.True(Cnc.LoadCode());
            Cnc.ProgramRun.ExucuteProg(0);
            WaitEnd();
        }

        /// <summary>Waits until the virtual CPU has left the run and the session is ready for the next start.</summary>
        public void WaitEnd()
        {
            // ExucuteProg only starts the run. The pause comes between that start and the wait for
            // its end.
            Thread.Sleep(50);
            StartupFolderSession.WaitStop(Cnc);
            // Both the CPU flag and the CNC status must have dropped, so the next Run starts from
            // a stopped session.
            Assert.False(Cnc.MyMaster.GetLink.MyCpu.ProgInRun, "program still running");
            Assert.False(Cnc.StatusCn.IsStatusRun, "status still running");
        }

        /// <summary>A port of this machine where nothing listens now.</summary>
        public static int FreePort()
        {
            TcpListener Free = new TcpListener(IPAddress.Loopback, 0);
            Free.Start();
            int Port = ((IPEndPoint)Free.LocalEndpoint).Port;
            Free.Stop();
            return Port;
        }

        /// <summary>Starts a stand-in of stubs/ (MotionBoard.exe, RemoteCnc.exe) as its own process on Port, once it listens.</summary>
        public static Process StartStandIn(string Exe, int Port)
        {
            ProcessStartInfo Psi = new ProcessStartInfo(Process.GetCurrentProcess().MainModule.FileName,
                "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Exe) + "\" " + Port);
            Psi.UseShellExecute = false;
            Psi.RedirectStandardOutput = true;
            Process StandIn = Process.Start(Psi);
            StandIn.StandardOutput.ReadLine(); // listening
            return StandIn;
        }

        public double Var(string name)
        {
            double val;
            Assert.True(Cnc.VarIsoNs.ReadVarIsoNs(name, out val), "variable " + name);
            return val;
        }

        public virtual void Dispose()
        {
            Cnc.EndSession();
        }
    }

    /// <summary>
    /// Every test in this collection shares one CncFixture, built before the first test and
    /// disposed after the last. Parallel runs are off for the whole assembly because the fixture's
    /// CNC and ConfigRoundTripTests both use the same registry keys.
    /// </summary>
    [CollectionDefinition("Cnc")]
    public class CncCollection : ICollectionFixture<CncFixture> { }
}

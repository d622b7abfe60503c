using System;
using System.IO;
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
        public const string KeyName = @"HKEY_CURRENT_USER\Software\Velrazo\ISONS\";
        public readonly string InstallPath;
        public readonly IsoNs Cnc;

        public CncFixture() : this(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\')) { }

        protected CncFixture(string installPath)
        {
            InstallPath = installPath;
            SetInstall(InstallPath);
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
            return Cnc.CompileFileIso(code.Replace("\r\n", "\n"));
        }

        /// <summary>Compiles, loads and runs a program on the virtual CPU, waiting for its end.</summary>
        public void Run(string code)
        {
            Assert.Null(Compile(code));
            Assert.True(Cnc.LoadCode());
            Cnc.ProgramRun.ExucuteProg(0);
            WaitEnd();
        }

        /// <summary>Waits until the virtual CPU has left the run and the session is ready for the next start.</summary>
        public void WaitEnd()
        {
            Thread.Sleep(50);
            StartupFolderSession.WaitStop(Cnc);
            Assert.False(Cnc.MyMaster.GetLink.MyCpu.ProgInRun, "program still running");
            Assert.False(Cnc.StatusCn.IsStatusRun, "status still running");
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

    [CollectionDefinition("Cnc")]
    public class CncCollection : ICollectionFixture<CncFixture> { }
}

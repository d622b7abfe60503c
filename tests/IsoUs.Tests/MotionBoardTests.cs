/*
 * BoardFixture builds a temporary install folder, copies Simulation.dll into it and writes
 * IsoUs.cfg with port 6000 replaced by a free port. It then starts MotionBoard.exe on that port
 * and hands the folder to CncFixture. Dispose undoes these steps in reverse. Through
 * IClassFixture, all three tests share one fixture, so they drive the same CNC and board process.
 * Each test works through Cn.Cnc and reads back positions, axis status or outputs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace IsoUs.Tests
{
    /// <summary>
    /// A CNC whose link reaches a board: the motion-board stand-in (stubs/MotionBoard) runs as its own process on a free
    /// port of this machine, and the install folder holds the shipped IsoUs.cfg with its link pointed at that port.
    /// </summary>
    public class BoardFixture : CncFixture
    {
        /// <summary>
        /// The field is static because StartBoard runs inside the base(...) argument, before any
        /// instance member exists.
        /// </summary>
        private static Process Board;

        public BoardFixture() : base(StartBoard()) { }

        private static string StartBoard()
        {
            int Port = FreePort();
            string Here = AppDomain.CurrentDomain.BaseDirectory;
            string Folder = Path.Combine(Path.GetTempPath(), "IsoUsBoard");
            Directory.CreateDirectory(Folder);
            File.Copy(Path.Combine(Here, "Simulation.dll"), Path.Combine(Folder, "Simulation.dll"), true); // MoveSimula reads its version
            File.WriteAllText(Path.Combine(Folder, "IsoUs.cfg"),
                File.ReadAllText(Path.Combine(Here, "IsoUs.cfg")).Replace("Port=\"6000\"", "Port=\"" + Port + "\""));
            Board = StartStandIn("MotionBoard.exe", Port);
            return Folder;
        }

        /// <summary>
        /// The CNC is disposed first, while the board is still running. The install path then
        /// returns to the base directory before the temporary folder is deleted recursively.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            Board.Kill();
            SetInstall(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\'));
            Directory.Delete(InstallPath, true);
        }
    }

    /// <summary>Machine jobs that only a board completes, through MelleTia.IsoNs as UsWork.IsoUs joins it.</summary>
    public class MotionBoardTests : IClassFixture<BoardFixture>
    {
        private readonly BoardFixture Cn;
        public MotionBoardTests(BoardFixture fixture) { Cn = fixture; }

        private static void WaitFor(Func<bool> Condition)
        {
            // Polls at most 100 times, 50 ms apart (about 5 s). It returns silently on timeout and
            // leaves the verdict to the caller's asserts.
            for (int i = 0; i < 100 && !Condition(); i++) Thread.Sleep(50);
        }

        [Fact]
        public void RunEndsWithTheAxesAtItsLastPoint()
        {
            Assert.False(Cn.Cnc.MyMaster.GetLink.IsDemoVersion);
            // Trace: G90 is absolute. G0 moves to (10,5,2) and G1 to X30. G2 with I0 J10 has its
            // centre at (30,15) and ends at (40,15). G1 Z-1 then leaves (40,15,-1), as asserted
            // below.
            Cn.Run("G90\nG0 X10 Y5 Z2\nG1 X30 Y5 F1000\nG2 X40 Y15 I0 J10\nG1 Z-1\nEND_PROGRAM\n");
            Assert.Null(Cn.Cnc.CnError.GetError());
            Assert.Equal(new[] { 40.0, 15.0, -1.0 }, new[] { Cn.Cnc.CnIO.ReadQuotaTeor(0), Cn.Cnc.CnIO.ReadQuotaTeor(1), Cn.Cnc.CnIO.ReadQuotaTeor(2) });
        }

        [Fact]
        public void EnableAndHomingLeaveEveryAxisReady()
        {
            for (int i = 0; i < 3; i++)
            {
                Cn.Cnc.Homing.EnableAxis(i, true);
                Cn.Cnc.Homing.StartHoming(i);
            }
            // Waits until both status arrays are all true, not just the last axis started.
            WaitFor(() => Array.TrueForAll(Cn.Cnc.StatusCn.IsStatusEnableAxis, b => b) && Array.TrueForAll(Cn.Cnc.StatusCn.IsStatusHomeAxis, b => b));
            Assert.Equal(new[] { true, true, true }, Cn.Cnc.StatusCn.IsStatusEnableAxis);
            Assert.Equal(new[] { true, true, true }, Cn.Cnc.StatusCn.IsStatusHomeAxis);
        }

        [Fact]
        public void AnOutputSetReadsBack()
        {
            Cn.Cnc.CnIO.SetResDigitalOut(37, 1);
            Assert.Equal(1, Cn.Cnc.CnIO.ReadDigitalOut(37));
            // Clearing output 37 again leaves the board as the test found it for the tests that
            // share it.
            Cn.Cnc.CnIO.SetResDigitalOut(37, 0);
            Assert.Equal(0, Cn.Cnc.CnIO.ReadDigitalOut(37));
        }
    }
}

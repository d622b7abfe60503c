using System;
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
        public MachineJobsTests(CncFixture fixture) { Cn = fixture; Cnc = fixture.Cnc; Fx = Cnc.MyMaster.GetFixedVar; }

        private int Mem(int Addr) { return Cnc.MyMaster.GetLink.ReadInt32(Addr); }

        /// <summary>Runs a command and waits until the virtual CPU took it (command word back to 0); returns Par1, Par2.</summary>
        private int[] Command(Action Act)
        {
            Act();
            DateTime start = DateTime.Now;
            while (Mem(Fx.AddrCmd) != 0 && (DateTime.Now - start).TotalMilliseconds < 3000) Thread.Sleep(5);
            Assert.Equal(0, Mem(Fx.AddrCmd));
            return new[] { Mem(Fx.AddrCmdPar1), Mem(Fx.AddrCmdPar2) };
        }

        [Fact]
        public void JogMoveAndStopReachTheVirtualCpu()
        {
            Assert.True(Cnc.MyMaster.GetLink.GetVeryLink.IsDemoVersion);
            Assert.Equal(new[] { 1, 3 }, Command(() => Cnc.JogAxis.SelectAxisAndMolt(1, 3)));
            Assert.Equal(1, Cnc.JogAxis.SelectAxisForJog);
            Assert.Equal(1, Command(() => Cnc.JogAxis.Jog(true))[0]);
            Assert.Equal(0, Command(() => Cnc.JogAxis.Jog(false))[0]);
            Assert.Equal(new[] { 12500, 1 }, Command(() => Cnc.JogAxis.MoveAxis(12.5, 1)));
            Command(() => Cnc.JogAxis.StopMove());
            Cnc.JogAxis.FeedAxis = 50;
            Assert.Equal(60, Cnc.MyMaster.WriteVper);
        }

        [Fact]
        public void EnableAndHomingReachTheVirtualCpu()
        {
            Assert.Equal(new[] { 2, 1 }, Command(() => Cnc.Homing.EnableAxis(2, true)));
            Assert.Equal(new[] { 2, 0 }, Command(() => Cnc.Homing.EnableAxis(2, false)));
            Assert.Equal(new[] { 0, 1, 2 }, Cnc.Homing.GetSeqHoming);
            Assert.Equal(1, Command(() => Cnc.Homing.StartHoming(1))[0]);
            Command(() => Cnc.Homing.StopHoming());
        }
    }
}

using Xunit;

namespace IsoUs.Tests
{
    [Collection("Cnc")]
    public class CoreJobsTests
    {
        private readonly CncFixture Cn;
        public CoreJobsTests(CncFixture fixture) { Cn = fixture; }

        [Fact]
        public void ProgramRunsOnVirtualCpu()
        {
            Cn.Run("$A=1+2*3\n$B=($A-1)/2\n$C=$B^2+SQR(16)\nEND_PROGRAM\n");
            Assert.Equal(7, Cn.Var("A"));
            Assert.Equal(3, Cn.Var("B"));
            Assert.Equal(13, Cn.Var("C"));
        }
    }
}

using Thorlabs.WPF.LCTF.Common;
using Thorlabs.WPF.LCTF.Control;
using Xunit;

namespace Thorlabs.WPF.Tests
{
    public class TicksProviderTests
    {
        [Fact]
        public void GetTicks_RoundsStepAndPinsEnds()
        {
            // 310 nm in 4 gives 77.5, rounded to 80; the multiples of 80 from 400 to 720 have
            // their ends replaced by the range's.
            var ticks = new TicksProvider().GetTicks(new Range<int>(420, 730), 4);

            Assert.Equal(new double[] { 420, 480, 560, 640, 730 }, ticks);
        }

        [Fact]
        public void GetTicks_RangeBelowMinStep_GivesOnlyEnds()
        {
            // The 1 nm step is raised to MinStep, which gives the ticks 500 and 510, pinned to the ends.
            var ticks = new TicksProvider { MinStep = 10 }.GetTicks(new Range<int>(500, 505), 5);

            Assert.Equal(new double[] { 500, 505 }, ticks);
        }
    }
}

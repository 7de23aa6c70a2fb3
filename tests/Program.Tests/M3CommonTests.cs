using System.Linq;
using Assets.Scripts.Utils;
using MeldeFen.Match3.Code.Utils;
using MeldeFen.Match3.Token;
using Xunit;

namespace Program.Tests
{
    public class M3CommonTests
    {
        [Fact]
        public void ColourStepsWrapAroundTheColourListAndLeaveAllAtItsEnds()
        {
            Assert.Equal(TokenColor.Blue, M3Common.ShiftColorBy(TokenColor.Orange, 1));
            Assert.Equal(TokenColor.Orange, M3Common.ShiftColorBy(TokenColor.Blue, -1));
            Assert.Equal(TokenColor.Blue, M3Common.ShiftColorBy(TokenColor.All, 1));
            Assert.Equal(TokenColor.Orange, M3Common.ShiftColorBy(TokenColor.All, -1));
        }

        [Fact]
        public void AWeightedPickNeverTakesAnItemWithoutWeight()
        {
            var picks = Enumerable.Range(0, 200).Select(i => RandomUtils.Random(new[] { 0, 1, 2 }, item => item == 1 ? 0 : 5)).ToList();

            Assert.DoesNotContain(1, picks);
            Assert.Contains(0, picks);
            Assert.Contains(2, picks);
        }
    }
}

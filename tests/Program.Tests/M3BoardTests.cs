using System.Linq;
using Assets.Scripts.Json;
using MeldeFen.Match3.Code;
using Gamelogic.Grids;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>An empty match-three board loaded into the designers' start.</summary>
    public class M3BoardTests
    {
        private static M3Core Load(int size)
        {
            TestGame.Start(null, true);
            Engine.Frames(300);
            var core = M3Core.Instance;
            core.allowMatch3 = false;
            core.LoadPuzzle("test-1", new NewPuzzleJson { width = size, height = size, colors = 4 });
            return core;
        }

        private static bool IsSettled(M3Core core, int count)
        {
            return core.tokens.Count == count && core.movingTokens.Count == 0
                && !core.Gravity.TEST_MarkedForFallDown.Values.Any(marked => marked);
        }

        [Fact]
        public void AnEmptyBoardFillsFromTheTopAndEveryLandedTokenWaitsToBeMatched()
        {
            var core = Load(3);

            Assert.True(Engine.RunUntil(() => IsSettled(core, 9), 600));
            foreach (var pair in core.tokens)
            {
                Assert.Equal(core.map[pair.Key], pair.Value.transform.localPosition);
                Assert.Same(pair.Value, core.Cells[pair.Key].Token);
            }
            Assert.Equal(9, core.GoingToPopAttempt.Count);
        }

        [Fact]
        public void AHoleIsFilledByTheTokensAboveItAndANewTokenOnTop()
        {
            var core = Load(3);
            Engine.RunUntil(() => IsSettled(core, 9), 600);
            var ids = core.tokens.Values.Select(t => t.id).ToList();
            var top = core.tokens[new RectPoint(1, 2)];

            core.RemoveByPoint(new RectPoint(1, 1));
            core.Gravity.TEST_MarkedForFallDown[1] = true;

            Assert.True(Engine.RunUntil(() => IsSettled(core, 9), 600));
            Assert.Same(top, core.tokens[new RectPoint(1, 1)]);
            Assert.DoesNotContain(core.tokens[new RectPoint(1, 2)].id, ids);
        }
    }
}

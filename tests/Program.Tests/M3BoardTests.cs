/*
 * Loads an empty match-three board into the designers' start and checks how it fills. Load starts
 * the test game, runs 300 frames, turns matching off and loads a square puzzle. IsSettled reports
 * a board holding the given count with nothing moving and no column marked to fall. The tests
 * cover the fill from the top, a hole refilled from above, and a level whose off-board records are
 * skipped.
 */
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
            // With matching off nothing pops, so a 3×3 board settles at exactly 9 tokens.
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
                // Each token rests exactly on its cell's map position and is the token that its
                // cell holds.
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
            // Column 1 is marked by hand so gravity runs after the removal.
            core.Gravity.TEST_MarkedForFallDown[1] = true;

            Assert.True(Engine.RunUntil(() => IsSettled(core, 9), 600));
            // The old top token drops one cell into the hole, and (1, 2) gets a token whose id was
            // not on the board before.
            Assert.Same(top, core.tokens[new RectPoint(1, 1)]);
            Assert.DoesNotContain(core.tokens[new RectPoint(1, 2)].id, ids);
        }

        [Fact]
        public void ARecordOffTheBoardIsSkippedAndTheRestOfTheLevelLoads()
        {
            var core = Load(3);
            // A token at x = 3 and an empty cell at y = 3 lie outside the 3×3 board, whose
            // coordinates run 0 to 2.
            core.LoadPuzzle("test-1", new NewPuzzleJson { width = 3, height = 3, colors = 4,
                tokens = { new JsonToken { x = 3, y = 0 }, new JsonToken { x = 0, y = 0, name = "StoneToken" } },
                emptyCells = { new JsonCell { x = 0, y = 3 }, new JsonCell { x = 2, y = 2 } } });

            Assert.IsType<MeldeFen.Match3.Code.Mechanic.Token.StoneToken>(core.tokens[new RectPoint(0, 0)]);
            Assert.False(core.Cells[new RectPoint(2, 2)].IsVisible);
            // The stone at (0, 0) and the empty cell (2, 2) still load, and the core reports a
            // game in progress.
            Assert.True(M3Core.IsInGame);
        }
    }
}

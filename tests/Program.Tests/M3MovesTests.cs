/*
 * Loads level 2 by setting the save's current puzzle and reloading M3Scene, then plays by tapping.
 * Tap moves the mouse to a cell and presses and releases the board item at once. Swap takes the
 * first swap found in red, then green, then purple, never asking for blue. Two taps on neighbours
 * make one move and bring in new tokens. Drags are then repeated until a normal bomb exists, and a
 * double tap on it must remove every token it picks as a victim.
 */
using System.IO;
using System.Linq;
using Gamelogic.Grids;
using MeldeFen.Match3.Code;
using MeldeFen.Match3.Token;
using State;
using Xunit;

namespace Program.Tests
{
    /// <summary>Level 2 played by taps: two taps swap neighbours, a double tap blows a bomb that a long match made.</summary>
    public class M3MovesTests
    {
        private static readonly TokenColor[] NotBlue = {TokenColor.Red, TokenColor.Green, TokenColor.Purple};

        private static void Tap(Host.Game game, RectPoint p)
        {
            M3PlayTests.Mouse(game, p);
            game.Run("press M3_HOLDER/M3/M3_BoardUIItem", TextWriter.Null);
            game.Run("release M3_HOLDER/M3/M3_BoardUIItem", TextWriter.Null);
        }

        private static RectPoint[] Swap()
        {
            // First throws when none of the three colours has a swap.
            return NotBlue.Select(c => M3PlayTests.FindSwap(true, c)).First(s => s != null);
        }

        [Fact]
        public void TwoTapsSwapNeighboursAndADoubleTapBlowsABombWithItsVictims()
        {
            var game = TestGame.Start("M3Scene");
            StateHolder.Instance.Save.currentM3Puzzle = 2;
            // The scene is reloaded after the save changes, so the start screen picks up puzzle 2.
            game.Run("scene M3Scene", TextWriter.Null);
            game.Run("wait", TextWriter.Null);
            TestGame.Click(game, "UI/M3StartView/Center/Click");
            // The board falls in frame by frame, past what "wait" waits for.
            game.Run("frames 120", TextWriter.Null);
            var core = M3Core.Instance;
            var swap = Swap();
            // Token ids before the move; any id missing from this list afterwards belongs to a
            // token that fell in.
            var ids = core.tokens.Values.Select(t => t.id).ToList();
            Tap(game, swap[0]);
            Tap(game, swap[1]);
            game.Run("wait", TextWriter.Null);
            // One move was used: the counter reads 11.
            Assert.Equal("11", M3PlayTests.Steps());
            Assert.Contains(core.tokens.Values, t => !ids.Contains(t.id));

            // At most eight drags, 120 frames apart, to make a bomb.
            for (int i = 0; i < 8 && !core.tokens.Values.Any(t => t.IsNormalBomb); i++)
            {
                swap = Swap();
                M3PlayTests.Drag(game, swap[0], swap[1]);
                game.Run("frames 120", TextWriter.Null);
            }
            var bomb = core.tokens.Values.First(t => t.IsNormalBomb);
            // Victim ids are taken before the taps, because the points will hold other tokens once
            // the board refills.
            var victims = bomb.SelectVictims().Select(p => core.tokens[p].id).ToList();
            Tap(game, bomb.Point);
            Tap(game, bomb.Point);
            game.Run("wait", TextWriter.Null);
            // None of the victims' ids remain on the board.
            Assert.DoesNotContain(core.tokens.Values, t => victims.Contains(t.id));
        }
    }
}

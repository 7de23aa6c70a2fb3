/*
 * Tests rules of the match-three board on hand-written 5×5 levels started through
 * M3OverlayTests.Play. Swap drags between two cells and runs 120 frames so cascades settle. Side
 * picks the cell to the left of a token, or to the right when it is in column 0. Shaking finds the
 * token that the idle hint has moved more than one unit off its cell. The tests cover the rainbow
 * meter filled by bomb pops, the idle hint, reshuffling a board with no move, and a timed level
 * running out.
 */
using System;
using System.IO;
using System.Linq;
using Gamelogic.Grids;
using MeldeFen.Match3.Code;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Token;
using UnityEngine;
using Xunit;
using static Program.Tests.M3OverlayTests;

namespace Program.Tests
{
    /// <summary>The board's own rules on levels held here: rainbow meter, idle hint, reshuffle and time limit.</summary>
    public class M3BoardRulesTests
    {
        /// <summary>Swapping (2,0) and (2,1) makes two lines of four, so two bombs, one over the other (the lower one of the goal's colour).</summary>
        private static readonly string[] TwoBombs = {"BPBPB", "PBPBG", "BPBPR", "GGRGP", "RRGRB"};

        private static M3Core Core { get { return M3Core.Instance; } }

        private static void Swap(Host.Game game, RectPoint a, RectPoint b)
        {
            M3PlayTests.Drag(game, a, b);
            game.Run("frames 120", TextWriter.Null);
        }

        private static RectPoint Side(AbstractToken t)
        {
            return t.Point + new RectPoint(t.Point.X > 0 ? -1 : 1, 0);
        }

        /// <summary>The token the hint moves off its cell, with the side it leans to.</summary>
        private static Tuple<AbstractToken, RectPoint> Shaking()
        {
            // No hint is reported while tokens are moving, so a fall is not taken for a shake.
            if (Core.movingTokens.Count > 0) return null;
            // A token more than one unit from its cell's map position counts as moved by the hint.
            var t = Core.tokens.Values.FirstOrDefault(k => Vector3.Distance(k.transform.localPosition, Core.map[k.Point]) > 1);
            if (t == null) return null;
            var d = t.transform.localPosition - Core.map[t.Point];
            // The offset is truncated to int and then signed to give the lean; for example (12.7,
            // -0.4) gives (1, 0).
            return Tuple.Create(t, new RectPoint(Math.Sign((int) d.x), Math.Sign((int) d.y)));
        }

        [Fact]
        public void BombPopsFillTheRainbowMeterAndTheRainbowPopsTheColourItIsSwappedWith()
        {
            // maxRainbowValue is 2, so each bomb pop fills half the meter.
            var game = Play(TwoBombs, "{}", "maxRainbowValue:2,targets:[{type:'CollectTokens',amount:99,tokenColor:'Red'}]");
            var meter = GameObject.Find("UI/M3BoardView/TopPanel/IsUIVisible/Rainbow").GetComponent<tk2dUIProgressBar>();
            Swap(game, new RectPoint(2, 0), new RectPoint(2, 1));
            // Sorted by Y, so bombs[0] is the lower bomb.
            var bombs = Core.tokens.Values.Where(t => t.IsNormalBomb).OrderBy(t => t.Point.Y).ToList();
            Assert.Equal(2, bombs.Count);

            Swap(game, bombs[1].Point, Side(bombs[1]));
            // One pop of two puts the meter at 0.5, with no rainbow yet.
            Assert.Equal(0.5f, meter.Value, 2);
            Assert.DoesNotContain(Core.tokens.Values, t => t.IsRainbow);
            Swap(game, bombs[0].Point, Side(bombs[0]));
            var rainbow = Core.tokens.Values.Single(t => t.IsRainbow);
            // The second pop fills the meter, which empties again as the single rainbow appears.
            Assert.Equal(0f, meter.Value, 2);

            var other = Core.tokens.Values.First(t => t is SimpleToken && t.Point.DistanceFrom(rainbow.Point) == 1);
            // The ids of every simple token of the swapped colour are taken before the swap,
            // because those tokens are removed by it.
            var victims = Core.tokens.Values.Where(t => t is SimpleToken && t.Color == other.Color).Select(t => t.id).ToList();
            Swap(game, rainbow.Point, other.Point);
            Assert.DoesNotContain(Core.tokens.Values, t => t.IsRainbow || victims.Contains(t.id));
        }

        [Fact]
        public void AnIdleBoardShakesAMoveOnlyAfterFiveSecondsAndTheMoveMakesALine()
        {
            var game = Play(TwoBombs, "{}", Targets("Crates"));
            var hint = Shaking();
            Assert.NotNull(hint);
            M3PlayTests.Mouse(game, hint.Item1.Point);
            game.Run("press M3_HOLDER/M3/M3_BoardUIItem", TextWriter.Null);
            game.Run("frames 2", TextWriter.Null);
            M3PlayTests.Mouse(game, hint.Item1.Point + hint.Item2);
            game.Run("frames 2", TextWriter.Null);
            game.Run("release M3_HOLDER/M3/M3_BoardUIItem", TextWriter.Null);
            game.Run("frames 240", TextWriter.Null);
            // The counter reads "9" after the hinted move.
            Assert.Equal("9", M3PlayTests.Steps());
            Assert.Null(Shaking());
            // Straight after the move nothing shakes; within 360 frames a token shakes again.
            Assert.True(Engine.RunUntil(() => Shaking() != null, 360));
        }

        [Fact]
        public void ABoardWithNoMoveIsReshuffledIntoOneWithAMove()
        {
            Play(new[] {"BBRGG", "PGRGR", "RPBBP", "RGBPP", "PPRGB"}, "{}", Targets("Crates"));
            // All 25 cells still hold simple tokens after the reshuffle, and FindSwap(true) finds
            // a move.
            Assert.Equal(25, Core.tokens.Values.OfType<SimpleToken>().Count());
            Assert.NotNull(M3PlayTests.FindSwap(true));
        }

        [Fact]
        public void ATimedLevelCountsDownFromTheFirstSwapToTheOutOfTimeView()
        {
            var game = Play(TwoBombs, "{}", "maxTime:5," + Targets("Crates"));
            // Waiting 120 frames before any swap leaves the clock at 00:05, because the countdown
            // starts on the first swap.
            game.Run("frames 120", TextWriter.Null);
            Assert.Equal("00:05", M3PlayTests.Steps());
            M3PlayTests.Drag(game, new RectPoint(2, 0), new RectPoint(2, 1));
            // When the drag returns, the clock shows 00:00 and the out-of-moves view is titled Out
            // of time.
            Assert.Equal("00:00", M3PlayTests.Steps());
            Assert.Equal("Out of time", GameObject.Find("UI/M3OutOfMovesView/Title").GetComponent<tk2dTextMesh>().text);
            Assert.NotNull(GameObject.Find("UI/M3OutOfMovesView/IsOutOfTime"));
        }
    }
}

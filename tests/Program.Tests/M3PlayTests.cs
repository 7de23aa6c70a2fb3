/*
 * Drives level 1 with simulated mouse input and checks how swaps resolve. The test reads token
 * colours from M3Core into a dictionary. It searches that copy for a neighbour swap that does or
 * does not form a line of three, then drags it through the host's command strings. StartLevel,
 * Steps, Drag and FindSwap are internal so that the pickaxe, token and win tests reuse them.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MeldeFen.Match3.Code;
using MeldeFen.Match3.Token;
using Gamelogic.Grids;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>Level 1 played with the mouse on the board, as the host drives it.</summary>
    public class M3PlayTests
    {
        /// <summary>
        /// Only right and up are listed, so FindSwap tries each neighbour pair once. LineAt walks
        /// both ways along each of these two axes.
        /// </summary>
        private static readonly RectPoint[] Sides = {new RectPoint(1, 0), new RectPoint(0, 1)};

        internal static Host.Game StartLevel()
        {
            // Start loads M3Scene; the waits let it settle before and after the Play button on the
            // start screen is clicked.
            var game = TestGame.Start("M3Scene");
            game.Run("wait", TextWriter.Null);
            game.Run("click UI/M3StartView/Center/Click", TextWriter.Null);
            game.Run("wait", TextWriter.Null);
            return game;
        }

        internal static string Steps()
        {
            // Returns the move counter exactly as the board's top panel displays it, as text.
            return GameObject.Find("UI/M3BoardView/TopPanel/IsUIVisible/Steps").GetComponent<tk2dTextMesh>().text;
        }

        /// <summary>The mouse on a cell: the screen's centre is the world's origin.</summary>
        internal static void Mouse(Host.Game game, RectPoint p)
        {
            var world = M3Core.Instance.Transform.TransformPoint(M3Core.Instance.map[p]);
            // Adds the point's world position to 540 and 960. For example, world (10, -20) becomes
            // the mouse position 550 940.
            game.Run("mouse " + (540 + world.x) + " " + (960 + world.y), TextWriter.Null);
        }

        /// <summary>Press on a, drag to b, release.</summary>
        internal static void Drag(Host.Game game, RectPoint a, RectPoint b)
        {
            Mouse(game, a);
            game.Run("press M3_HOLDER/M3/M3_BoardUIItem", TextWriter.Null);
            game.Run("frames 2", TextWriter.Null);
            Mouse(game, b);
            game.Run("frames 2", TextWriter.Null);
            game.Run("release M3_HOLDER/M3/M3_BoardUIItem", TextWriter.Null);
            game.Run("wait", TextWriter.Null);
        }

        private static Dictionary<RectPoint, TokenColor> Colors()
        {
            // Keeps only the colour of each token, so a swap can be tried on a copy without
            // touching the board.
            return M3Core.Instance.tokens.ToDictionary(pair => pair.Key, pair => pair.Value.Color);
        }

        /// <summary>Whether a line of three of one colour runs through p.</summary>
        private static bool LineAt(Dictionary<RectPoint, TokenColor> colors, RectPoint p)
        {
            foreach (var side in Sides)
            {
                int run = 1;
                // The run counts p plus same-coloured cells in both directions. For example, one
                // match to the right and one to the left gives 3, so the method returns true.
                for (var q = p + side; colors.ContainsKey(q) && colors[q] == colors[p]; q += side) run++;
                for (var q = p - side; colors.ContainsKey(q) && colors[q] == colors[p]; q -= side) run++;
                if (run >= 3) return true;
            }
            return false;
        }

        /// <summary>The first neighbour swap from the bottom (or top) that does (or does not) make a line, of the given colour if any.</summary>
        internal static RectPoint[] FindSwap(bool matches, TokenColor? color = null, bool fromTop = false)
        {
            var colors = Colors();
            // Cells are ordered by row (lowest Y first, or highest when fromTop is set), then by
            // X. The first swap found is therefore the lowest or highest on the board.
            foreach (var a in colors.Keys.OrderBy(p => fromTop ? -p.Y : p.Y).ThenBy(p => p.X))
            foreach (var side in Sides)
            {
                var b = a + side;
                // Skips pairs off the board and pairs of one colour, since swapping equal colours
                // changes nothing.
                if (!colors.ContainsKey(b) || colors[a] == colors[b]) continue;
                var swapped = new Dictionary<RectPoint, TokenColor>(colors) {[a] = colors[b], [b] = colors[a]};
                // The colour filter only requires one of the two moved tokens to carry the colour;
                // the line formed is not checked for it.
                if (color != null && swapped[a] != color && swapped[b] != color) continue;
                if ((LineAt(swapped, a) || LineAt(swapped, b)) == matches) return new[] {a, b};
            }
            // Null when no swap qualifies.
            return null;
        }

        [Fact]
        public void ADragThatMakesALinePopsItAndRefillsAndOneThatMakesNothingSwapsBack()
        {
            var game = StartLevel();
            var core = M3Core.Instance;
            // Level 1 has 25 tokens.
            Assert.Equal(25, core.tokens.Count);

            var idle = FindSwap(false);
            var before = Colors();
            Drag(game, idle[0], idle[1]);
            // A swap that forms no line is undone, so every colour is back in its cell and no move
            // is spent.
            Assert.Equal(before, Colors());
            Assert.Equal("10", Steps());

            var swap = FindSwap(true);
            Assert.NotNull(swap);
            var ids = core.tokens.Values.Select(t => t.id).ToList();
            Drag(game, swap[0], swap[1]);
            // A successful swap uses one move, taking the counter from 10 to 9.
            Assert.Equal("9", Steps());
            Assert.Equal(25, core.tokens.Count);
            // At least the three popped cells hold tokens whose ids were not on the board before.
            Assert.True(core.tokens.Values.Count(t => !ids.Contains(t.id)) >= 3);
            var after = Colors();
            // After the board has settled, no line of three is left anywhere.
            Assert.DoesNotContain(after.Keys, p => LineAt(after, p));
        }
    }
}

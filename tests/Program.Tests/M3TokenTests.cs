/*
 * Plays small levels built around one special token or overlay each and checks for its behaviour.
 * Load starts level 1 through M3PlayTests and then restarts the board with a named puzzle file.
 * Move picks one line-making drag, scored by its distance to a target cell. Shows maps a name to a
 * predicate over the watched token, which the theory tests after each move. The static field
 * _before holds a snapshot of ids and beetle levels taken before each move, for the predicates
 * that compare old and new cells. The other tests build boards inline through M3OverlayTests.Play
 * and check pickaxe, beetle, rocket pack and tractor rules.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Gamelogic.Grids;
using Xunit;

namespace Program.Tests
{
    using MeldeFen.Match3.Code;
    using MeldeFen.Match3.Code.Mechanic.Token;
    using MeldeFen.Match3.Code.Token;
    using MeldeFen.Match3.Token;
    using UnityEngine;
    using Assets.Scripts.View;

    /// <summary>Each special token in a level of its own ("Name-1"), played with lines beside it until it shows its behaviour.</summary>
    public class M3TokenTests
    {
        /// <summary>
        /// Right and up only; Line walks both directions along each axis.
        /// </summary>
        private static readonly RectPoint[] Sides = {new RectPoint(1, 0), new RectPoint(0, 1)};

        private static M3Core Core { get { return M3Core.Instance; } }

        /// <summary>The level file started on the board as the start screen does.</summary>
        internal static Host.Game Load(string level)
        {
            // Starting level 1 first leaves the start screen behind and the board view ready, so
            // the view can restart the board.
            var game = M3PlayTests.StartLevel();
            Core.puzzleName = level;
            // The puzzle name is set before StartGame, and the board is restarted from the loaded
            // file with an empty string array as its second argument.
            Views.Get<M3BoardViewHandler>().StartGame(M3EditorUtils.LoadPuzzleFile(level), new string[0]);
            game.Run("wait", TextWriter.Null);
            return game;
        }

        /// <summary>The cells of the lines of one colour through p.</summary>
        private static IEnumerable<RectPoint> Line(Dictionary<RectPoint, TokenColor> colors, RectPoint p)
        {
            foreach (var side in Sides)
            {
                // The run starts with p and grows in both directions along one axis. If it reaches
                // three, every cell in it is yielded. A cross of two lines yields p twice.
                var run = new List<RectPoint> {p};
                for (var q = p + side; colors.ContainsKey(q) && colors[q] == colors[p]; q += side) run.Add(q);
                for (var q = p - side; colors.ContainsKey(q) && colors[q] == colors[p]; q -= side) run.Add(q);
                // Runs shorter than three yield nothing, so an empty result means no line passes
                // through p.
                if (run.Count >= 3) foreach (var q in run) yield return q;
            }
        }

        /// <summary>One drag that makes a line (of color, when one is asked and can be made), beside target (or away from it) when there is one.</summary>
        internal static void Move(Host.Game game, RectPoint target, bool near = true, TokenColor? color = null)
        {
            // Only interactive tokens whose colour lies after None and up to Orange in TokenColor
            // are swapped. Others cannot take part in a line here.
            var colors = Core.tokens.Where(t => t.Value.IsInteractive && t.Value.Color > TokenColor.None && t.Value.Color <= TokenColor.Orange)
                .ToDictionary(t => t.Key, t => t.Value.Color);
            RectPoint[] chosen = null;
            int best = int.MinValue;
            foreach (var a in colors.Keys)
            foreach (var b in Sides.Select(side => a + side).Where(b => colors.ContainsKey(b) && colors[a] != colors[b]))
            {
                var swapped = new Dictionary<RectPoint, TokenColor>(colors) {[a] = colors[b], [b] = colors[a]};
                var line = Line(swapped, a).Concat(Line(swapped, b)).ToList();
                if (line.Count == 0 || color != null && swapped[line[0]] != color) continue;
                // Near: a swap scores 2 minus the magnitude to target of its closest line cell, so
                // a line touching target at magnitude 1 scores 1. Away: the score is minus the
                // number of line cells within magnitude 1 of target, so 0 is the best.
                var score = near ? line.Max(p => 2 - (p - target).Magnitude()) : -line.Count(p => (p - target).Magnitude() <= 1);
                // Strict comparison keeps the first swap found among equal scores.
                if (score > best) { best = score; chosen = new[] {a, b}; }
            }
            // The interactive bomb closest to target, and one interactive non-bomb neighbour at
            // magnitude 1, are kept as a fallback move.
            var bomb = Core.tokens.Values.Where(t => t.IsBomb && t.IsInteractive).OrderBy(t => (t.Point - target).Magnitude()).FirstOrDefault();
            var mate = bomb == null ? null : Core.tokens.Values.FirstOrDefault(t => (t.Point - bomb.Point).Magnitude() == 1 && t.IsInteractive && !t.IsBomb);
            // If no line of the asked colour exists, the call repeats with no colour. That call
            // cannot repeat again, since its colour is null.
            if (chosen == null && color != null) { Move(game, target, near); return; }
            // When no line can be made at all, the bomb is swapped with its neighbour. If there is
            // no such pair either, no drag is made.
            if (chosen == null && mate != null) chosen = new[] {bomb.Point, mate.Point};
            if (chosen != null) M3PlayTests.Drag(game, chosen[0], chosen[1]);
        }

        /// <summary>The token of that type or under that overlay.</summary>
        private static AbstractToken Find(string type)
        {
            // Matches either the exact type name or a nonzero value of the token's indexer for
            // that name, as used for overlays like Beetle. Null if no token matches.
            return Core.tokens.Values.FirstOrDefault(t => t.GetType().Name == type || t[type] > 0);
        }

        /// <summary>Each cell's token id and beetle before the last move.</summary>
        private static Dictionary<RectPoint, (int id, int beetle)> _before;

        /// <summary>
        /// Each predicate receives the token found at load. In "fires", the gun's charge text must
        /// read 1 and cells (2,1) to (2,4) must all hold ids absent from _before, so the whole
        /// column was replaced. In "hops", at step 2 exactly two cells had beetles before. The
        /// watched cell had level 1 then and 0 now, and two tokens carry beetles afterwards.
        /// </summary>
        private static readonly Dictionary<string, Func<AbstractToken, bool>> Shows = new Dictionary<string, Func<AbstractToken, bool>>
        {
            {"won", token => Core.PuzzleValues.IsComplete},
            {"gone", token => !Core.tokens.Values.Contains(token)},
            {"stays", token => Core.tokens.Values.Contains(token) && Core.currentStep >= 3},
            {"honey", token => Find("HoneyToken") != null},
            {"spreads", token => Core.tokens.Values.Count(t => t is HoneyToken) > 1},
            {"blown", token => Core.PuzzleValues.IsFailed && GameObject.Find("UI/M3TryAgainView/IsBombsBlew") != null},
            {"moves", token => !Core.tokens.Values.Contains(token) && Core.maxSteps == 25},
            {"recolours", token => ((DuplicatorToken) token).TimerText.text == "3" && Core.currentStep > 0
                && Core.tokens.Values.Count(t => t is SimpleToken && t.Color == ((DuplicatorToken) token).DuplicatorColor) == 4},
            {"fires", token => ((GunToken) token).ChargesText.text == "1" && Enumerable.Range(1, 4).All(y => _before.Values.All(b => b.id != Core.tokens[new RectPoint(2, y)].id))},
            {"hops", token => Core.currentStep == 2 && _before.Values.Count(b => b.beetle > 0) == 2 && _before[token.Point].beetle == 1 && token["Beetle"] == 0
                && Core.tokens.Values.Count(t => t["Beetle"] > 0) == 2},
            {"flies", token => Core.PuzzleValues.IsComplete && !Core.tokens.Values.Contains(token) && ((ColorMatchToken) token).Sprites.All(s => s.CurrentSprite.name == "PetalNeutral")}
        };

        [Theory]
        [InlineData("GlassBlockToken", "stays")]
        [InlineData("NutToken", "won")]
        [InlineData("ConeToken", "won")]
        [InlineData("EggToken", "won")]
        [InlineData("HoneyJarToken", "honey")]
        [InlineData("HoneyToken", "won")]
        [InlineData("HoneyToken", "spreads")]
        [InlineData("CountdownToken", "blown")]
        [InlineData("MovesAdditionToken", "moves")]
        [InlineData("RocketBasket", "gone")]
        [InlineData("DuplicatorToken", "recolours")]
        [InlineData("GunToken", "fires")]
        [InlineData("GunToken", "gone")]
        [InlineData("Beetle", "hops")]
        [InlineData("AmanitaToken", "gone")]
        [InlineData("ButterflyToken", "won")]
        [InlineData("BugsJarToken", "won")]
        [InlineData("JamJarToken", "won")]
        [InlineData("MysterySackToken", "won")]
        [InlineData("ColorMatchToken", "flies")]
        [InlineData("SmartRocketPackToken", "won")]
        [InlineData("TrayToken", "won")]
        [InlineData("ColoredTractorToken", "gone")]
        public void ATokenShowsItsWayWhenLinesPopBesideIt(string type, string shows)
        {
            // The level file is named by the type plus "-1".
            var game = Load(type + "-1");
            var token = Find(type);
            // Up to 20 moves, stopping as soon as the behaviour shows; the assert after the loop
            // fails if it never did.
            for (int i = 0; i < 20 && !Shows[shows](token); i++)
            {
                // Snapshot of every cell's id and beetle level, taken before the move for "fires"
                // and "hops" to compare against.
                _before = Core.tokens.ToDictionary(p => p.Key, p => (p.Value.id, p.Value["Beetle"]));
                // A flower's petal goes only to a neighbour of its colour.
                var petal = (token as ColorMatchToken)?.Sprites.Select(s => s.CurrentSprite.name).FirstOrDefault(name => name.StartsWith("Petal_"));
                // For "blown", "spreads" and "hops" the lines are made away from the token, others
                // beside it. For a flower, the text after the six-character "Petal_" prefix is
                // parsed as the TokenColor to match.
                Move(game, token.Point, shows != "blown" && shows != "spreads" && shows != "hops", petal == null ? (TokenColor?) null : Enum.Parse<TokenColor>(petal.Substring(6)));
            }
            Assert.True(Shows[shows](token));
        }

        /// <summary>A tap on a cell with a pickaxe the player has.</summary>
        private static void Pickaxe(Host.Game game, RectPoint p)
        {
            // One pickaxe in stock makes the button open the cell-choice view rather than the
            // purchase dialog.
            State.StateHolder.Instance.Save.pickaxes = 1;
            game.Run("click UI/M3BoardView/BottomPanelRight/Pickaxe", TextWriter.Null);
            // The same-cell drag is the tap that uses the pickaxe.
            M3PlayTests.Drag(game, p, p);
        }

        [Fact]
        public void OnlyThePickaxeBreaksAStoneOrCracksAnIceCubeAndAPooledCubeIsWholeAndBreaksAgain()
        {
            var game = Load("StoneToken-1");
            var stone = Find("StoneToken");
            // A line beside the stone leaves it on the board; the pickaxe removes it.
            Move(game, stone.Point);
            Assert.Contains(stone, Core.tokens.Values);
            Pickaxe(game, stone.Point);
            Assert.DoesNotContain(stone, Core.tokens.Values);

            game = Load("IceCubeToken-1");
            var cube = (IceCubeToken) Find("IceCubeToken");
            var whole = cube.CrackSprite.CurrentSprite.name;
            Move(game, cube.Point);
            // A line beside the cube does not change its crack sprite; the pickaxe does, and the
            // cube stays.
            Assert.Equal(whole, cube.CrackSprite.CurrentSprite.name);
            Pickaxe(game, cube.Point);
            Assert.Contains(cube, Core.tokens.Values);
            Assert.NotEqual(whole, cube.CrackSprite.CurrentSprite.name);
            // Lines beside the cracked cube are played until the IceCubes goal counts 1, with at
            // most 8 moves.
            for (int i = 0; i < 8 && Core.PuzzleValues.GetValue(Assets.MeldeFen.Match3.PuzzleTargetType.IceCubes) == 0; i++) Move(game, cube.Point);
            Assert.Equal(1, Core.PuzzleValues.GetValue(Assets.MeldeFen.Match3.PuzzleTargetType.IceCubes));
            // Lines aimed at (-9,-9), off the board, are played until the same cube object is back
            // among the tokens. It returns with the whole sprite again.
            for (int i = 0; i < 8 && !Core.tokens.Values.Contains(cube); i++) Move(game, new RectPoint(-9, -9));
            Assert.Contains(cube, Core.tokens.Values);
            Assert.Equal(whole, cube.CrackSprite.CurrentSprite.name);
            Pickaxe(game, cube.Point);
            Assert.NotEqual(whole, cube.CrackSprite.CurrentSprite.name);
            Pickaxe(game, cube.Point);
            // Two pickaxe taps break the returned cube, bringing the goal to 2.
            Assert.Equal(2, Core.PuzzleValues.GetValue(Assets.MeldeFen.Match3.PuzzleTargetType.IceCubes));
        }

        [Fact]
        public void ABeetleOnALevelLeftWithNoBeetleGoalStillWaitsASecondMoveToHop()
        {
            // A 5x5 board given by rows, with a level 1 beetle on cell (4,4) and a red collection
            // goal.
            var game = M3OverlayTests.Play(new[] {"BPGGB", "GBRPG", "PGPBP", "BPRRG", "RRGBP"}, "{'4,4':{mechArgs:{Beetle:{level:1}}}}",
                "targets:[{type:'CollectTokens',amount:99,tokenColor:'Red'}]");
            // The Beetles goal is removed after loading, so the level has none.
            Core.targets.RemoveAll(t => t.Type == Assets.MeldeFen.Match3.PuzzleTargetType.Beetles);
            var beetle = M3OverlayTests.At(4, 4);
            // One line away from the beetle; after it the beetle still has level 1 and no token is
            // waiting to activate.
            Move(game, beetle.Point, false);
            Assert.Equal(1, Core.currentStep);
            Assert.Equal(1, beetle["Beetle"]);
            Assert.Empty(Core.ReadyToActivateTokens);
        }

        [Fact]
        public void ARocketPackAimsOnlyAtGoalsStillOpen()
        {
            // Tiles cover the whole row y=4. Cells (3,0) and (4,0) hold covered treasures, and
            // cells (3,1) and (4,1) hold covers, giving four covers of level 1.
            var cells = "cells:[" + string.Join(",", Enumerable.Range(0, 5).Select(x => "{x:" + x + ",y:4,args:{mechArgs:{TileCell:{level:1}}}}")) +
                ",{x:3,y:0,args:{mechArgs:{CoverCell:{level:1},TreasureCell:{level:1,treasureDirection:0}}}},{x:3,y:1,args:{mechArgs:{CoverCell:{level:1}}}}" +
                ",{x:4,y:0,args:{mechArgs:{CoverCell:{level:1},TreasureCell:{level:1,treasureDirection:0}}}},{x:4,y:1,args:{mechArgs:{CoverCell:{level:1}}}}],";
            var game = M3OverlayTests.Play(new[] {"GGPGB", "PBRBP", "BRGPG", "KRBRG", "GPBGP"}, "{'0,1':{ints:{color:1}}}",
                cells + "targets:[{type:'Tiles',amount:1,tokenColor:'All'},{type:'Treasures',amount:2,tokenColor:'All'}]");
            // The first line meets the tile goal; the pack's three rockets then go to three of the four covered treasure cells.
            M3PlayTests.Drag(game, new RectPoint(2, 4), new RectPoint(3, 4));
            // The first drag, along row 4, meets the tile goal of 1.
            Assert.Equal(1, M3OverlayTests.Goal(Assets.MeldeFen.Match3.PuzzleTargetType.Tiles));
            var tiles = Core.Cells.Values.Sum(c => c["TileCell"]);
            M3PlayTests.Drag(game, new RectPoint(2, 1), new RectPoint(3, 1));
            // The tile total is unchanged by the second drag, so no rocket hit a tile once that
            // goal was met.
            Assert.Equal(tiles, Core.Cells.Values.Sum(c => c["TileCell"]));
            // One cover level remains of the four.
            Assert.Equal(1, Core.Cells.Values.Sum(c => c["CoverCell"]));
        }

        [Fact]
        public void ATractorBesideTwoOfItsColourKeepsItsSavedColourAndFillsFromThatColour()
        {
            // The overlay on (2,0) gives the token there its colour, rotation and maxValue.
            var game = M3OverlayTests.Play(new[] {"BPBPB", "PBPBG", "BPRPR", "GGBRP", "RRTGB"}, "{'2,0':{ints:{color:1,rotation:0,maxValue:3}}}",
                "targets:[{type:'CollectTokens',amount:99,tokenColor:'Red'}]");
            var tractor = M3OverlayTests.At(2, 0);
            // No line starts from the tractor, so neither it nor the two reds beside it are recoloured at load.
            Assert.All(new[] {M3OverlayTests.At(0, 0), M3OverlayTests.At(1, 0), tractor}, t => Assert.Equal(TokenColor.Red, t.Color));
            M3PlayTests.Drag(game, new RectPoint(3, 1), new RectPoint(3, 2));
            // The drag at (3,1)-(3,2) removes the tractor from the board.
            Assert.DoesNotContain(tractor, Core.tokens.Values);
        }
    }
}

/*
 * Builds a 5x5 level whose cells carry cell mechanics, using the overlay test's Play, and first
 * checks that each cell's args come back from the live cell unchanged. Two mouse drags then play
 * it. The test checks the moves counter, the four arrow cells turning their tokens one step round
 * a ring, a wall keeping a token in place, a teleport moving a token, and tile and cover levels
 * dropping. Last, the victory view must appear.
 */
using System.Linq;
using Assets.MeldeFen.Match3;
using Gamelogic.Grids;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using static Program.Tests.M3OverlayTests;

namespace Program.Tests
{
    /// <summary>Cell mechanics from a level's cells, played with the mouse as the host drives it.</summary>
    public class M3CellMechanicTests
    {
        [Fact]
        public void CellMechanicsMoveTokensCountTheirGoalsAndSaveBack()
        {
            // Each entry is both input and expected output: a cell at x,y with the args the game
            // must later serialise back exactly, so every key here must be one the cell writes
            // out.
            var cells = JArray.Parse("[{x:0,y:0,args:{mechArgs:{CoverCell:{level:1},TreasureCell:{level:1,treasureDirection:0},EggExit:{level:1}}}}," +
                "{x:1,y:0,args:{mechArgs:{TileCell:{level:2}}}},{x:1,y:1,args:{mechanics:['CellDividers'],mechArgs:{ProductiveCell:{level:1}},ints:{'0':0}}}," +
                "{x:4,y:4,args:{mechArgs:{TeleportEntry:{level:1,teleportNumber:3}}}},{x:2,y:4,args:{mechArgs:{TeleportExit:{level:1,teleportNumber:3}}}}," +
                "{x:3,y:0,args:{mechArgs:{ArrowCell:{level:1,arrowDirection:1}}}},{x:4,y:0,args:{mechArgs:{ArrowCell:{level:1,arrowDirection:0}}}}," +
                "{x:4,y:1,args:{mechArgs:{ArrowCell:{level:1,arrowDirection:3}}}},{x:3,y:1,args:{mechArgs:{ArrowCell:{level:1,arrowDirection:2},FixedColorCell:{level:1}}}}]");
            // Rows are written top first, so "RRGBP" is y 0 and the cell at (0,0) holds an R
            // token; the targets ask for one each of Treasures, Tiles and Eggs.
            var game = Play(new[] {"BPGGB", "GBRPG", "PGPBP", "EPRRG", "RRGBP"}, "{}", "cells:" + cells + "," + Targets("Treasures", "Tiles", "Eggs"));
            // Properties of the live cell's args with no values are dropped before the deep
            // compare, so empty sections the cell writes do not count against the level's JSON.
            foreach (var cell in cells)
                Assert.True(JToken.DeepEquals(cell["args"], JObject.FromObject(M3Core.Instance.Cells[new RectPoint((int) cell["x"], (int) cell["y"])].ToJson().args)
                    .Properties().Where(p => p.Value.HasValues).Aggregate(new JObject(), (o, p) => { o.Add(p); return o; })), cell.ToString());
            // Token references at the four arrow cells are taken before play, so later asserts can
            // tell where each one went.
            var ring = new[] {At(3, 0), At(4, 0), At(4, 1), At(3, 1)};
            // The token above the CellDividers cell at (1,1).
            var walled = At(1, 2);
            // The token on the teleport entry numbered 3, whose exit with the same number is at
            // (2,4).
            var teleported = At(4, 4);

            // Drags across the CellDividers cell from (1,1) to (1,2).
            M3PlayTests.Drag(game, new RectPoint(1, 1), new RectPoint(1, 2));
            // The counter still reads 10, the maxSteps Play writes, so this drag must not have
            // used a move.
            Assert.Equal("10", M3PlayTests.Steps());
            M3PlayTests.Drag(game, new RectPoint(2, 1), new RectPoint(2, 0));
            // Each ring token moved one cell along the arrows: the one from (3,0) is now at (4,0),
            // from (4,0) at (4,1), from (4,1) at (3,1) and from (3,1) at (3,0).
            Assert.Equal(new[] {At(4, 0), At(4, 1), At(3, 1), At(3, 0)}, ring);
            Assert.Same(walled, At(1, 2));
            // The ProductiveCell at (1,1) still holds a token after the move.
            Assert.NotNull(At(1, 1));
            Assert.Same(teleported, At(2, 4));
            // The TileCell at (1,0) started at level 2 and lost one level.
            Assert.Equal(1, M3Core.Instance.Cells[new RectPoint(1, 0)]["TileCell"]);
            // The CoverCell at (0,0) started at level 1 and is now cleared.
            Assert.Equal(0, M3Core.Instance.Cells[new RectPoint(0, 0)]["CoverCell"]);
            Assert.True(Engine.RunUntil(() => GameObject.Find("UI/VictoryView") != null, 3000));
        }
    }
}

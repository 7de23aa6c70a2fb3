/*
 * Runs the line editor scene, where tokens are joined by dragging a line across the board. Drag
 * turns each board point into a mouse position and presses on the first point only, so the line
 * stays held until Release ends it and waits. Health reads the first enemy's health text. One test
 * covers damage, bombs placed along a held line, reset enemies and a value typed into a dialog.
 * The other covers lines that cancel when dragged back and a colour changing only on release.
 */
using System.Globalization;
using System.IO;
using Gamelogic.Grids;
using MeldeFen.Match3.Code.Mechanic.Token.LineBomb;
using MeldeFen.Match3.Token;
using UnityEngine;
using Xunit;
using static Program.Tests.TestGame;

namespace Program.Tests
{
    /// <summary>Line mode in the designers' start: lines dragged with the mouse over line-1.</summary>
    public class M3LineTests
    {
        private static Host.Game Start()
        {
            var game = TestGame.Start(Host.Scenes.M3LineEditorScene, true);
            game.Run("wait", TextWriter.Null);
            return game;
        }

        /// <summary>Press on the first cell and drag through the others (x, y pairs), without releasing.</summary>
        private static void Drag(Host.Game game, params int[] xy)
        {
            for (var i = 0; i < xy.Length; i += 2)
            {
                // The map gives a point's local position, and the board transform turns it into
                // world space.
                var world = M3Core.Instance.Transform.TransformPoint(M3Core.Instance.map[new RectPoint(xy[i], xy[i + 1])]);
                // World coordinates are offset from 540,960, and the invariant culture keeps a dot
                // as the decimal mark in the command text.
                game.Run(string.Format(CultureInfo.InvariantCulture, "mouse {0} {1}", 540 + world.x, 960 + world.y), TextWriter.Null);
                // Only the first point presses, so the later points extend the same line.
                if (i == 0) game.Run("press M3/M3_BoardUIItem", TextWriter.Null);
                // Two frames per point let each mouse move register before the next.
                game.Run("frames 2", TextWriter.Null);
            }
        }

        private static void Release(Host.Game game)
        {
            game.Run("release M3/M3_BoardUIItem", TextWriter.Null);
            game.Run("wait", TextWriter.Null);
        }

        private static string Health()
        {
            // Reads the Health text of the first child under the enemy spot, so it follows
            // whichever enemy sits there first.
            return GameObject.Find("UI/M3LineUI/EnemySpot").transform.GetChild(0).Find("Health").GetComponent<tk2dTextMesh>().text;
        }

        private static AbstractLineBonus Token(int x, int y)
        {
            // Non-line tokens come back as null, so the type asserts fail on them.
            return M3Core.Instance.tokens[new RectPoint(x, y)] as AbstractLineBonus;
        }

        [Fact]
        public void DiagonalLinePops_HeroAttacks_BombRidesAtItsHead_TheNextLineTurnsNoBombBack_EnemiesRegenerate()
        {
            var game = Start();
            // The enemy starts at 1500 health.
            Assert.Equal("1500", Health());
            // Drags diagonally from (0,3) to (1,2) and then along to (2,2).
            Drag(game, 0, 3, 1, 2, 2, 2);
            // While the line is still held, a horizontal bomb rides at its head (2,2) and a
            // vertical one sits at (4,2).
            Assert.IsType<HorLineBombToken>(Token(2, 2));
            Assert.IsType<VertLineBombToken>(Token(4, 2));
            Release(game);
            Assert.Equal("1/2", Text("UI/M3UIView/Targets/0/Value"));
            // Releasing makes one goal step and takes 300 health.
            Assert.Equal("1200", Health());

            // A bomb that fell where the released line turned one is left as it is by the next line.
            M3Core.Instance.RemoveByPoint(new RectPoint(4, 2));
            // A horizontal bomb is put where the last line made a vertical one, standing for a
            // bomb that fell there.
            M3Core.Instance.AddByPoint(new RectPoint(4, 2), Assets.MeldeFen.Match3.M3Prefabs.Instance.GetTokenByName("HorLineBombToken"));
            Drag(game, 0, 0, 1, 0, 2, 0);
            // The new line leaves that bomb horizontal.
            Assert.IsType<HorLineBombToken>(Token(4, 2));
            Release(game);
            // A second 300 hit brings health to 900.
            Assert.Equal("900", Health());
            Assert.Equal("7/16", Text("UI/M3UIView/Heroes/2/Value"));
            Assert.Equal("2/20", Text("UI/M3UIView/UpItems/0/Value"));

            game.Run("click UI/M3UIView/ClearEnemies", TextWriter.Null);
            // ClearEnemies puts health back to 1500, and the enemy list shows the same value.
            Assert.Equal("1500", Health());
            Assert.Equal("1500", Text("UI/M3UIView/Enemies/1/Value"));

            game.Run("click UI/M3UIView/Mechanics/0/Items/0/OnMore", TextWriter.Null);
            GameObject.Find("UI/SimpleDialog/Body/TextInput").GetComponent<tk2dUITextInput>().Text = "250";
            // Submits 250 in the dialog, which must close and set the second target's amount to
            // 250.
            game.Run("click UI/SimpleDialog/Body/Button", TextWriter.Null);
            Assert.Null(GameObject.Find("UI/SimpleDialog/Body"));
            Assert.EndsWith("/250", Text("UI/M3UIView/Targets/1/Value"));
        }

        [Fact]
        public void ShortLinesCancel_DraggingBackAWallAndAConverter()
        {
            var game = Start();
            var third = M3Core.Instance.tokens[new RectPoint(2, 0)];
            // Dragging on and then back onto (1,0) must leave the third token unselected.
            Drag(game, 0, 0, 1, 0, 2, 0, 1, 0);
            Assert.False(third.IsSelected);
            Release(game);
            Drag(game, 1, 0, 2, 0, 3, 0);
            // A line from (1,0) to (3,0) leaves the third token, the enemy's health and the first
            // up item unchanged.
            Release(game);
            Assert.Same(third, M3Core.Instance.tokens[new RectPoint(2, 0)]);
            Assert.Equal("1500", Health());
            Assert.Equal("0/20", Text("UI/M3UIView/UpItems/0/Value"));

            // A drag from (0,4) to (1,4) keeps (1,3) green while held; the release turns it
            // purple.
            Drag(game, 0, 4, 1, 4);
            Assert.Equal(TokenColor.Green, M3Core.Instance.tokens[new RectPoint(1, 3)].Color);
            Release(game);
            Assert.Equal(TokenColor.Purple, M3Core.Instance.tokens[new RectPoint(1, 3)].Color);
        }
    }
}

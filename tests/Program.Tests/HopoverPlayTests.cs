/*
 * Plays HopOver levels through the host's text commands. StartLevel starts the test game, sets the
 * level number, reloads the board scene so it builds that level, and waits out the opening tweens.
 * Jump turns two cells into a mouse press, a move and a release on the board's UI item, using
 * Screen to map each grid cell to screen coordinates. Cats lists the board's cats as sorted
 * name-and-point strings. The tests cover jumps over cats, double cats, arrows and guns, sleepy
 * cats, dead ends, winning and moving on, undo by click, key and hold, and a heavy gun on a custom
 * level.
 */
using System.IO;
using System.Linq;
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts;
using Assets.Scripts.Grid;
using Assets.Scripts.Input;
using Gamelogic.Grids;
using State;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>The HopOver board: playing a level, winning it and undoing a jump, as the host drives them.</summary>
    public class HopoverPlayTests
    {
        /// <summary>The board scene on the given level, after its opening tweens.</summary>
        internal static Host.Game StartLevel(int level)
        {
            var game = TestGame.Start("HopoverScene");
            // The level number is set before the scene command so the reloaded scene builds that
            // level.
            Settings.Instance.levelNumber = level;
            game.Run("scene HopoverScene", TextWriter.Null);
            game.Run("wait", TextWriter.Null);
            return game;
        }

        /// <summary>Press on the cell from, move to the cell to and release there.</summary>
        internal static void Jump(Host.Game game, int x1, int y1, int x2, int y2)
        {
            // The mouse moves before the press and again before the release, so the board sees the
            // start cell on press and the target cell on release. The final wait lets the jump's
            // tweens finish.
            foreach (var step in new[] {"mouse " + Screen(x1, y1), "press UI/BoardView/BoardUIItem", "mouse " + Screen(x2, y2), "release UI/BoardView/BoardUIItem", "wait"})
                game.Run(step, TextWriter.Null);
        }

        internal static string Screen(int x, int y)
        {
            // Maps a grid cell to a world point through the grid root's transform, then adds half
            // the screen size to get the coordinates the mouse command takes. For example, a world
            // point at (0, 0) lands on the screen centre.
            var world = GridBuilder.root.transform.TransformPoint(GridBuilder.map[new RectPoint(x, y)]);
            // The full name UnityEngine.Screen is needed because this class's own Screen method
            // hides it.
            return (world.x + UnityEngine.Screen.width / 2f) + " " + (world.y + UnityEngine.Screen.height / 2f);
        }

        private static string[] Cats()
        {
            // Takes every CatController, including those whose names are DoubleCat and FixedCat,
            // as sorted strings like "Cat(2, 1)".
            return SimpleSingleton<EntitiesController>.Instance.Entities.OfType<CatController>()
                .Select(c => c.GetName() + c.point).OrderBy(s => s).ToArray();
        }

        [Fact]
        public void AJumpOverACatPuffsItAndADoubleCatLosesItsHelmetFirst()
        {
            var game = StartLevel(2);
            Assert.Equal(new[] {"Cat(0, 0)", "Cat(1, 1)", "Cat(2, 1)"}, Cats());
            // Nothing in the middle: no jump. Releasing on the cat next to it jumps over it.
            Jump(game, 0, 0, 0, 2);
            Assert.Equal(3, Cats().Length);
            Jump(game, 0, 0, 1, 1);
            // Releasing on (1,1) puffs the cat there, and the cat from (0,0) lands past it at
            // (2,2).
            Assert.Equal(new[] {"Cat(2, 1)", "Cat(2, 2)"}, Cats());

            game = StartLevel(3);
            Jump(game, 0, 0, 2, 0);
            // The jumped double cat stays on the board with its hat taken, and the jumper lands at
            // (2, 0).
            Assert.Equal(new[] {"Cat(2, 0)", "DoubleCat(1, 0)"}, Cats());
            Assert.True(((DoubleCatController)SimpleSingleton<EntitiesController>.Instance.GetByPoint(new RectPoint(1, 0), MapLayer.Top)).IsHatTaken());
            Jump(game, 2, 0, 0, 0);
            // A second jump over it, from (2,0) back to (0,0), puffs it.
            Assert.Equal(new[] {"Cat(0, 0)"}, Cats());

            // A cat landing on a simple arrow follows it, and the arrow is used up.
            game = StartLevel(4);
            Jump(game, 0, 0, 2, 0);
            // The arrow on (2, 0) carries the cat on to (3, 0) and then disappears.
            Assert.Equal(new[] {"Cat(3, 0)"}, Cats());
            Assert.Empty(SimpleSingleton<EntitiesController>.Instance.Entities.OfType<SimpleArrowController>());
            Assert.NotNull(GameObject.Find("UI/VictoryView"));

            // A gun jumped over fires along its facing and puffs the first cat there.
            game = StartLevel(5);
            // Before the jump, the gun's sprite is CannonUp.
            Assert.Equal("CannonUp", GameObject.Find("CommonPool/SimpleGun/Cannon").GetComponent<tk2dSprite>().CurrentSprite.name);
            Jump(game, 0, 0, 2, 0);
            Assert.Equal(new[] {"Cat(2, 0)"}, Cats());
            Assert.NotNull(GameObject.Find("UI/VictoryView"));
        }

        [Fact]
        public void ASleepyCatCannotMoveAndADeadEndHighlightsRestart()
        {
            var game = StartLevel(2);
            // Replacing the cat at (2, 1) with a fixed one in code gives a sleepy cat without
            // going through the hint flow.
            SimpleSingleton<EntitiesController>.Instance.ReplaceWithFixed(new RectPoint(2, 1));
            game.Run("mouse " + Screen(2, 1), TextWriter.Null);
            game.Run("press UI/BoardView/BoardUIItem", TextWriter.Null);
            Assert.Contains(Object.FindObjectsOfType<tk2dTextMesh>(), t => t.name == "FloatingTextWhite" && t.text.EndsWith("can't move"));
            Jump(game, 2, 1, 0, 1);
            // The jump is refused: the fixed cat stays at (2, 1) and no cat is puffed.
            Assert.Equal(new[] {"Cat(0, 0)", "Cat(1, 1)", "FixedCat(2, 1)"}, Cats());

            game = StartLevel(2);
            Assert.Null(GameObject.Find("UI/BoardView/IsRestartHighlighted"));
            Jump(game, 0, 0, 2, 2);
            Jump(game, 2, 2, 2, 0);
            Assert.Equal(new[] {"Cat(2, 0)"}, Cats());
            Assert.Null(GameObject.Find("UI/VictoryView"));
            // After two jumps the one cat left does not win, and the board shows the restart
            // highlight.
            Assert.NotNull(GameObject.Find("UI/BoardView/IsRestartHighlighted"));
        }

        [Fact]
        public void TheLastCatOnTheFinishWinsCoinsAndNextOpensTheNextLevel()
        {
            var game = StartLevel(1);
            // Coins are read before the win, so the test only checks that they went up.
            var coins = StateHolder.Instance.Save.coins;
            Jump(game, 0, 0, 2, 0);
            Assert.NotNull(GameObject.Find("UI/VictoryView"));
            Assert.True(StateHolder.Instance.Save.completed.ContainsKey("1-1-0"));
            Assert.True(StateHolder.Instance.Save.coins > coins);
            Assert.Equal("IconStarFull", GameObject.Find("UI/VictoryView/VictoryPlate/StarsRoot/Star").GetComponent<tk2dSprite>().CurrentSprite.name);
            // The completed level is also written to save.json in the persistent data path.
            Assert.Contains("\"1-1-0\"", File.ReadAllText(Path.Combine(Application.persistentDataPath, "save.json")));

            // Bottom1/Click moves on to level 2 once the victory view closes.
            game.Run("click UI/VictoryView/Bottom1/Click", TextWriter.Null);
            game.Run("wait", TextWriter.Null);
            Assert.Null(GameObject.Find("UI/VictoryView"));
            Assert.Equal(2, Settings.Instance.levelNumber);
            Assert.Equal(3, Cats().Length);

            // More stars: the finish moves to the next solution's end and the level reloads.
            Jump(game, 2, 1, 0, 1);
            Jump(game, 0, 0, 0, 2);
            Assert.True(StateHolder.Instance.Save.completed.ContainsKey("1-2-0"));
            game.Run("click UI/VictoryView/Bottom1/ClickMoreStars", TextWriter.Null);
            game.Run("wait", TextWriter.Null);
            Assert.Equal(1, Settings.Instance.solutionVariant);
            Assert.Equal(3, Cats().Length);
            // Variant 1 puts the finish at (2, 0), and all three cats are back.
            Assert.Equal(new RectPoint(2, 0), SimpleSingleton<EntitiesController>.Instance.Entities.OfType<FinishController>().Single().point);

            // Next after the pack's last level goes back to the levels screen.
            game = StartLevel(5);
            // Level 5 is the pack's last level, so winning it and pressing Next returns to the
            // levels scene.
            Jump(game, 0, 0, 2, 0);
            game.Run("click UI/VictoryView/Bottom1/Click", TextWriter.Null);
            game.Run("wait", TextWriter.Null);
            Assert.Equal("HopoverLevelsScene", game.SceneName);
        }

        [Fact]
        public void UndoPutsTheLastJumpBackWithThePuffedCatAndTheHelmet()
        {
            var game = StartLevel(2);
            Jump(game, 0, 0, 2, 2);
            game.Run("click UI/BoardView/IsUndoVisible/Undo", TextWriter.Null);
            game.Run("wait", TextWriter.Null);
            // The puffed cat at (1, 1) comes back and the jumper is back at (0, 0).
            Assert.Equal(new[] {"Cat(0, 0)", "Cat(1, 1)", "Cat(2, 1)"}, Cats());

            game = StartLevel(3);
            Jump(game, 0, 0, 2, 0);
            // Backspace undoes as well and gives the double cat its hat back.
            game.Run("key Backspace", TextWriter.Null);
            game.Run("wait", TextWriter.Null);
            Assert.Equal(new[] {"Cat(0, 0)", "DoubleCat(1, 0)"}, Cats());
            Assert.False(((DoubleCatController)SimpleSingleton<EntitiesController>.Instance.GetByPoint(new RectPoint(1, 0), MapLayer.Top)).IsHatTaken());
        }

        [Fact]
        public void AJumpedHeavyGunSlidesAgainstItsFacingAndAHeldUndoPutsItBack()
        {
            // A 3×3 level replaces v1-puzzle-1.json in a Resources copy: a cat at (0,0), a heavy
            // gun at (1,0) with angle 90, and cats at (0,2) and (1,2).
            var game = HopoverEditorTests.StartOnCopy("HopoverScene", false, "src/Assets/Resources/Puzzles/v1-puzzle-1.json",
                "{\"gridX\":3,\"gridY\":3,\"mapEntities\":[{\"name\":\"Cat\",\"position\":[0,0]},{\"name\":\"HeavyGun\",\"position\":[1,0],\"arrowAngle\":90}," +
                "{\"name\":\"Cat\",\"position\":[0,2]},{\"name\":\"Cat\",\"position\":[1,2]}]}");
            game.Run("wait", TextWriter.Null);
            // This first jump puffs the cat at (1, 2) and leaves an earlier jump in the undo
            // history behind the gun jump.
            Jump(game, 0, 2, 2, 2);
            Jump(game, 0, 0, 2, 0);
            System.Func<RectPoint> gun = () => SimpleSingleton<EntitiesController>.Instance.Entities.OfType<HeavyGunController>().Single().point;
            // The jumped gun has slid from (1, 0) to (1, 1).
            Assert.Equal(new RectPoint(1, 1), gun());

            // A short hold does nothing; past 0.27 s the last jump goes back, and lifting the finger stops the repeat.
            game.Run("press UI/BoardView/IsUndoVisible/Undo", TextWriter.Null);
            game.Run("frames 10", TextWriter.Null);
            Assert.Equal(new RectPoint(1, 1), gun());
            // Twenty frames in total cross the hold threshold and undo the gun jump. The release
            // then stops the repeat before the earlier jump is undone.
            game.Run("frames 10", TextWriter.Null);
            game.Run("release UI/BoardView/IsUndoVisible/Undo", TextWriter.Null);
            game.Run("wait", TextWriter.Null);
            Assert.Equal(new RectPoint(1, 0), gun());
            Assert.Equal(new[] {"Cat(0, 0)", "Cat(2, 2)"}, Cats());

            // The release reset the hold: a short press after it undoes once, on release.
            game.Run("press UI/BoardView/IsUndoVisible/Undo", TextWriter.Null);
            game.Run("frames 5", TextWriter.Null);
            Assert.Equal(new[] {"Cat(0, 0)", "Cat(2, 2)"}, Cats());
            game.Run("release UI/BoardView/IsUndoVisible/Undo", TextWriter.Null);
            game.Run("wait", TextWriter.Null);
            // The short press undoes the first jump, bringing back the cat at (1, 2).
            Assert.Equal(new[] {"Cat(0, 0)", "Cat(0, 2)", "Cat(1, 2)"}, Cats());
        }
    }
}

/*
 * Tests the HopOver board's hint button and pause view on level 2, using
 * HopoverPlayTests.StartLevel and Jump. The local Run follows every command with a wait, so each
 * assertion sees the board after its tweens. The hint test follows the save's hint count and
 * sleepy lists through two hints, the one-more offer and the shop's free pack. The pause test
 * checks that resume keeps the board, restart rebuilds it and Levels leaves the scene.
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
using static Program.Tests.HopoverPlayTests;

namespace Program.Tests
{
    /// <summary>The HopOver board's hint button and pause view.</summary>
    public class HopoverHintsPauseTests
    {
        private static void Run(Host.Game game, params string[] commands)
        {
            foreach (var command in commands)
            {
                game.Run(command, TextWriter.Null);
                // The wait after each command lets tweens and the message view finish before the
                // next path is looked up.
                game.Run("wait", TextWriter.Null);
            }
        }

        private static MapEntity At(int x, int y, MapLayer layer)
        {
            // Reads one layer of one cell. It returns null when that layer is empty, which the
            // pause test uses to see that a cat was puffed.
            return SimpleSingleton<EntitiesController>.Instance.GetByPoint(new RectPoint(x, y), layer);
        }

        [Fact]
        public void EachHintSpendsOneFirstPuttingACatToSleepThenShowingTheNextStepAndOneMoreOffersTheNext()
        {
            var game = StartLevel(2);
            var save = StateHolder.Instance.Save;
            var hints = save.hints;
            var sleeper = At(1, 1, MapLayer.Top).transform;
            // The position is recorded before any hint so the test can later check that the
            // sleeping cat ends up back on this spot.
            var stood = sleeper.position;

            Run(game, "click UI/BoardView/Hint");
            // The first hint click only opens the message view; the hint's effect is checked after
            // its Click.
            Assert.Equal("Get a hint", GameObject.Find("UI/MessageView/Text").GetComponent<tk2dTextMesh>().text);
            Run(game, "click UI/MessageView/Click");
            // The cat that never jumps in the first solution sleeps first, then the steps show.
            Assert.IsType<FixedCatController>(At(1, 1, MapLayer.Top));
            // The cat the nightcap flew to was put back where it stood before it went to the pool.
            Assert.Equal(stood, sleeper.position);
            // The sleepy list is saved under the level key "1-2-0" and holds the one cell that was
            // put to sleep.
            Assert.Equal(new[] {1, 1}, save.sleepyLists["1-2-0"].list.Single());
            Run(game, "click UI/BoardView/Hint", "click UI/MessageView/Click");
            Assert.IsType<HintArrowController>(At(0, 1, MapLayer.HintOverlay));
            Assert.True(((CatController)At(2, 1, MapLayer.Top)).IsSelected());
            // Two hints were taken and two spent, and the save and the board's counter agree.
            Assert.Equal(hints - 2, save.hints);
            Assert.Equal((hints - 2).ToString(), GameObject.Find("UI/BoardView/HintsText").GetComponent<tk2dTextMesh>().text);

            // Making the shown step as a jump brings up the one-more view.
            Jump(game, 2, 1, 0, 1);
            Assert.NotNull(GameObject.Find("UI/OneMoreView"));
            // None left: the shop opens, and its free pack gives one.
            save.hints = 0;
            Run(game, "click UI/OneMoreView/Click", "click UI/ShopView/Window/Items/0/Button");
            Assert.Null(GameObject.Find("UI/ShopView"));
            Assert.Equal("1", GameObject.Find("UI/BoardView/HintsText").GetComponent<tk2dTextMesh>().text);
            Run(game, "click UI/OneMoreView/Click");
            // The single hint from the free pack shows the next step at (0, 2) and is spent,
            // leaving zero.
            Assert.IsType<HintArrowController>(At(0, 2, MapLayer.HintOverlay));
            Assert.Equal(0, save.hints);
        }

        [Fact]
        public void PauseResumesRestartsTheLevelAndGoesBackToTheLevels()
        {
            var game = StartLevel(2);
            Jump(game, 0, 0, 2, 2);
            // Jumping from (0,0) to (2,2) puffs the cat at (1,1), so that cell's top layer is
            // empty.
            Assert.Null(At(1, 1, MapLayer.Top));

            Run(game, "click UI/BoardView/Pause");
            Assert.NotNull(GameObject.Find("UI/PauseView"));
            Run(game, "click UI/PauseView/UpperLeft/ResumeButton");
            Assert.Null(GameObject.Find("UI/PauseView"));
            // Resume keeps the board as it was, so the puffed cat stays gone.
            Assert.Null(At(1, 1, MapLayer.Top));

            Run(game, "click UI/BoardView/Pause", "click UI/PauseView/Restart");
            Assert.Null(GameObject.Find("UI/PauseView"));
            // Restart reloads the level, so both the puffed cat and the cat that jumped are back
            // on their starting cells.
            Assert.NotNull(At(1, 1, MapLayer.Top));
            Assert.NotNull(At(0, 0, MapLayer.Top));

            Run(game, "click UI/BoardView/Pause", "click UI/PauseView/Levels");
            Assert.Equal("HopoverLevelsScene", game.SceneName);
        }
    }
}

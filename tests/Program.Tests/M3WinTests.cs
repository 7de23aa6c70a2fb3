/*
 * Wins levels 1 to 3 in a row and checks the victory view and the move to the next level. Win
 * repeats swaps found by M3PlayTests.FindSwap, preferring the goal colour, until the victory view
 * appears. It then checks for the crown icon and clicks on. Play presses the start screen's Play
 * button for the next level.
 */
using System;
using System.IO;
using MeldeFen.Match3.Token;
using State;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>Levels won by collecting their goal colour; Next goes on to the next level.</summary>
    public class M3WinTests
    {
        /// <summary>Swaps lines of the goal colour first, until the victory view opens.</summary>
        private static void Win(Host.Game game, TokenColor color)
        {
            // At most 30 swaps; the assert below fails if the victory view never opened.
            for (int i = 0; i < 30 && GameObject.Find("UI/VictoryView") == null; i++)
            {
                // Falls back to any line-making swap when none moves a token of the goal colour.
                var swap = M3PlayTests.FindSwap(true, color) ?? M3PlayTests.FindSwap(true);
                M3PlayTests.Drag(game, swap[0], swap[1]);
                game.Run("wait", TextWriter.Null);
            }
            Assert.NotNull(GameObject.Find("UI/VictoryView"));
            // The first child of the Stars plate must show the IconCrown sprite.
            Assert.Equal("IconCrown", GameObject.Find("UI/VictoryView/VictoryPlate/Stars").transform.GetChild(0).GetComponent<tk2dSprite>().CurrentSprite.name);
            // The victory button leads to the next level's start screen.
            game.Run("click UI/VictoryView/VictoryPlate/Click", TextWriter.Null);
            game.Run("wait", TextWriter.Null);
        }

        private static void Play(Host.Game game)
        {
            game.Run("click UI/M3StartView/Center/Click", TextWriter.Null);
            game.Run("wait", TextWriter.Null);
        }

        [Fact]
        public void WinningOpensTheVictoryWithTheCrownAndNextOpensTheNextLevel()
        {
            var game = M3PlayTests.StartLevel();
            Win(game, TokenColor.Red);
            // Winning level 1 advances the save's current puzzle to 2.
            Assert.Equal(2, StateHolder.Instance.Save.currentM3Puzzle);
            Assert.Null(GameObject.Find("UI/VictoryView"));
            Assert.Equal("Level 2", GameObject.Find("UI/M3StartView/Center/LevelName").GetComponent<tk2dTextMesh>().text);

            // Levels 2 and 3 are started from their start screens and won with blue and with
            // green.
            Play(game);
            Win(game, TokenColor.Blue);
            Assert.Equal("Level 3", GameObject.Find("UI/M3StartView/Center/LevelName").GetComponent<tk2dTextMesh>().text);

            Play(game);
            Win(game, TokenColor.Green);
            Assert.Equal("Level 4", GameObject.Find("UI/M3StartView/Center/LevelName").GetComponent<tk2dTextMesh>().text);
        }
    }
}

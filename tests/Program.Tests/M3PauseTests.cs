/*
 * Starts a level and drives the pause view from the board's bottom-left button. Resume closes it,
 * Restart returns to the Level 1 start screen, and Levels leaves for TreeScene. Between the last
 * two, the level is started again, and a SimpleToken must be on the board before pausing.
 */
using System.IO;
using UnityEngine;
using Xunit;
using static Program.Tests.TestGame;

namespace Program.Tests
{
    /// <summary>The pause view over a level of M3Scene.</summary>
    public class M3PauseTests
    {
        [Fact]
        public void PauseResumesRestartsTheLevelOrGoesBackToTheTree()
        {
            var game = M3PlayTests.StartLevel();
            Click(game, "UI/M3BoardView/BottomPanelLeft/Pause");
            Assert.NotNull(GameObject.Find("UI/PauseView"));
            Click(game, "UI/PauseView/UpperLeft/ResumeButton");
            Assert.Null(GameObject.Find("UI/PauseView"));

            Click(game, "UI/M3BoardView/BottomPanelLeft/Pause");
            Click(game, "UI/PauseView/Restart");
            Assert.Null(GameObject.Find("UI/PauseView"));
            Assert.Equal("Level 1", GameObject.Find("UI/M3StartView/Center/LevelName").GetComponent<tk2dTextMesh>().text);

            Click(game, "UI/M3StartView/Center/Click");
            // The board must be built again before pausing a second time.
            Assert.NotNull(GameObject.Find("M3_HOLDER/M3_ROOT/SimpleToken"));
            Click(game, "UI/M3BoardView/BottomPanelLeft/Pause");
            Click(game, "UI/PauseView/Levels");
            Assert.Equal("TreeScene", game.SceneName);
        }
    }
}

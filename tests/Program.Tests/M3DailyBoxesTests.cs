/*
 * Opens the daily box view from the match-three start screen and plays its two-tap flow on a box
 * whose prize is not Lives. The first tap opens the box and asks for the reward to be collected,
 * and the day's boxes stop being available. Back is refused until the prize is taken, and the
 * later taps add the prize amount to hints plus coins. After the final Back, the start screen
 * shows again without its box button.
 */
using System.IO;
using System.Linq;
using State;
using UnityEngine;
using View.M3.DLS;
using Xunit;

namespace Program.Tests
{
    /// <summary>The daily lucky boxes, opened from the match-three start screen.</summary>
    public class M3DailyBoxesTests
    {
        [Fact]
        public void OnceADayAChestOpensOnTheFirstTapAndItsPrizeIsCollectedOnTheSecond()
        {
            var game = TestGame.Start("M3Scene");
            game.Run("wait", TextWriter.Null);
            TestGame.Click(game, "UI/M3StartView/BottomLeft/DLSButton/OpenDSLView");
            // The view builds nine children under its Pivot.
            Assert.Equal(9, GameObject.Find("UI/M3DSLView/Pivot").transform.childCount);
            var save = StateHolder.Instance.Save;
            // Lives prizes are skipped because the check below sums only hints and coins.
            var prize = Object.FindObjectsOfType<DLSProduct>().First(p => p.Resource != "Lives");
            // The box sprite sits under the prize's parent, so the path is built from that
            // parent's name.
            var chest = "UI/M3DSLView/Pivot/" + prize.transform.parent.name + "/Sprite";
            var before = save.hints + save.coins;
            TestGame.Click(game, chest);
            Assert.Equal("Collect your reward", TestGame.Text("UI/M3DSLView/Text"));
            Assert.False(save.IsDLSAvailable());
            // The prize must be taken before the boxes close.
            TestGame.Click(game, "UI/M3DSLView/Back");
            // The view is still open, since the reward was not yet collected.
            Assert.NotNull(GameObject.Find("UI/M3DSLView"));

            TestGame.Click(game, chest);
            TestGame.Click(game, chest);
            // Hints plus coins grew by exactly the prize's Amount, whichever of the two the prize
            // pays.
            Assert.Equal(before + prize.Amount, save.hints + save.coins);
            TestGame.Click(game, "UI/M3DSLView/Back");
            Assert.NotNull(GameObject.Find("UI/M3StartView"));
            // With the day's boxes used, the start screen no longer offers the box button.
            Assert.Null(GameObject.Find("UI/M3StartView/BottomLeft/DLSButton"));
        }
    }
}

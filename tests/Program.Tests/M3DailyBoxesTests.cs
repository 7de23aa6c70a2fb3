using System;
using System.IO;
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
            M3StartTests.Click(game, "UI/M3StartView/BottomLeft/DLSButton/OpenDSLView");
            Assert.Null(GameObject.Find("UI/M3StartView"));
            Assert.Equal(9, GameObject.Find("UI/M3DSLView/Pivot").transform.childCount);
            var text = GameObject.Find("UI/M3DSLView/Text").GetComponent<tk2dTextMesh>();
            Assert.Equal("Choose a box", text.text);

            var save = StateHolder.Instance.Save;
            save.lives = 1;
            var chest = "UI/M3DSLView/Pivot/1,1/Sprite";
            var prize = GameObject.Find(chest).transform.parent.GetComponentInChildren<DLSProduct>();
            Func<int> amount = () => prize.Resource == "Hints" ? save.hints : prize.Resource == "Coins" ? save.coins : save.lives;
            var before = amount();
            M3StartTests.Click(game, chest);
            Assert.Equal("Collect your reward", text.text);
            Assert.False(save.IsDLSAvailable());
            Assert.Equal(before, amount());
            // The prize must be taken before the boxes close.
            M3StartTests.Click(game, "UI/M3DSLView/Back");
            Assert.NotNull(GameObject.Find("UI/M3DSLView"));

            M3StartTests.Click(game, chest);
            Assert.Equal(before + prize.Amount, amount());
            M3StartTests.Click(game, chest);
            Assert.Equal(before + prize.Amount, amount());
            M3StartTests.Click(game, "UI/M3DSLView/Back");
            Assert.Null(GameObject.Find("UI/M3DSLView"));
            Assert.NotNull(GameObject.Find("UI/M3StartView"));
            Assert.Null(GameObject.Find("UI/M3StartView/BottomLeft/DLSButton"));
        }
    }
}

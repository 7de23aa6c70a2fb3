/*
 * Covers the start screen of level 1: its texts, buying a booster with hints, and Play. It also
 * checks the centring of the booster list, the out-of-lives dialog and the Back button. Each test
 * starts M3Scene and presses screen paths through TestGame.Click and TestGame.Text, which are
 * imported statically. The results are read from the save in StateHolder and from the board in
 * M3Core.
 */
using System;
using System.IO;
using System.Linq;
using Assets.TK2DEasyBinding.Bindings;
using MeldeFen.Match3.Code;
using State;
using UnityEngine;
using Xunit;
using static Program.Tests.TestGame;

namespace Program.Tests
{
    /// <summary>The match-three start screen of level 1, started from M3Scene.</summary>
    public class M3StartTests
    {
        [Fact]
        public void TheStartScreenShowsTheLevelSellsABoosterAndPlaySpendsALifeAndStartsTheBoard()
        {
            var game = TestGame.Start("M3Scene");
            game.Run("wait", TextWriter.Null);
            Assert.Equal("Level 1", Text("UI/M3StartView/Center/LevelName"));
            Assert.Equal("Collect 6", Text("UI/M3StartView/Center/Targets/TargetItem(Clone)/Text"));
            // A booster with none in stock shows "+" in place of its count.
            Assert.Equal("+", Text("UI/M3StartView/Center/Boosters/0/Value"));

            // None left: the booster is bought with hints.
            Click(game, "UI/M3StartView/Center/Boosters/0/OnClick");
            // The purchase dialog asks 12; paying leaves 3 hints in the save and 3 boosters on the
            // button.
            Assert.Equal("12", Text("UI/M3BoosterPurchaseView/Price"));
            Click(game, "UI/M3BoosterPurchaseView/Click");
            Assert.Equal(3, StateHolder.Instance.Save.hints);
            Assert.Equal("3", Text("UI/M3StartView/Center/Boosters/0/Value"));
            Click(game, "UI/M3StartView/Center/Boosters/0/OnClick");
            // A second click on a booster in stock selects it, which shows the IsChecked child.
            Assert.NotNull(GameObject.Find("UI/M3StartView/Center/Boosters/0/IsChecked"));

            Click(game, "UI/M3StartView/Center/Click");
            Assert.Null(GameObject.Find("UI/M3StartView"));
            // Play closes the start screen and leaves 4 lives. The selected Bombs booster drops to
            // 2, and the board starts with two BombMatch5 tokens among its 25.
            Assert.Equal(4, StateHolder.Instance.Save.lives);
            Assert.Equal(2, StateHolder.Instance.Save.Boosters["Bombs"]);
            Assert.Equal(25, M3Core.Instance.tokens.Count);
            Assert.Equal(2, M3Core.Instance.tokens.Values.Count(t => t is MeldeFen.Match3.Token.BombMatch5));
            Assert.Equal("10", Text("UI/M3BoardView/TopPanel/IsUIVisible/Steps"));
        }

        [Fact]
        public void CentredBoostersStayCentredEachTimeTheStartScreenOpensAndSayWhereTheyStand()
        {
            var game = TestGame.Start("M3Scene");
            game.Run("wait", TextWriter.Null);
            // A centred list on a centre placed off the origin, as a scene may have them.
            GameObject.Find("UI/M3StartView/Center").transform.localPosition = new Vector3(0, 100, 0);
            var boosters = GameObject.Find("UI/M3StartView/Center/Boosters").GetComponent<tk2dItemsBinding>();
            boosters.IsCentered = true;
            // Two rounds check that the list stays centred each time the start screen opens again,
            // not just the first time.
            for (int i = 0; i < 2; i++)
            {
                // A booster's purchase closed again reopens the start screen.
                Click(game, "UI/M3StartView/Center/Boosters/0/OnClick");
                Click(game, "UI/M3BoosterPurchaseView/Back");
                // Three rows one apart centre on the list's place.
                Assert.Equal(101f, boosters.transform.position.y, 3);
            }
            // The third item's GameObject sits exactly where GetItemGlobalPosition reports it.
            var last = boosters.ItemBindings[2];
            Assert.Equal(last.GameObject.transform.position, boosters.GetItemGlobalPosition(last.Item));
        }

        [Fact]
        public void WithNoLivesPlayOpensOutOfLivesWhereCoinsBuyFiveAndBackGoesToTheTree()
        {
            var game = TestGame.Start("M3Scene");
            game.Run("wait", TextWriter.Null);
            var save = StateHolder.Instance.Save;
            // No lives, a life spent just now and 300 coins put the player before the out-of-lives
            // dialog with enough coins to buy lives.
            save.lives = 0;
            save.lastSpentLifeDate = DateTime.UtcNow;
            save.coins = 300;

            Click(game, "UI/M3StartView/Center/Click");
            Assert.NotNull(GameObject.Find("UI/M3OutOfLivesView"));
            // Opening the dialog changes no lives.
            Assert.Equal(0, save.lives);
            // The back key closes the dialog, not the screen under it.
            game.Run("key Escape", TextWriter.Null);
            game.Run("wait", TextWriter.Null);
            Assert.Null(GameObject.Find("UI/M3OutOfLivesView"));
            Assert.NotNull(GameObject.Find("UI/M3StartView"));
            Click(game, "UI/M3StartView/Center/Click");
            Click(game, "UI/M3OutOfLivesView/Window/Click");
            // Buying sets lives to 5 and takes 250 coins, from 300 down to 50, then closes the
            // dialog.
            Assert.Equal(5, save.lives);
            Assert.Equal(50, save.coins);
            Assert.Null(GameObject.Find("UI/M3OutOfLivesView"));
            // The ads stand-in has no video, so there is no life to restore by watching one.
            save.lives = 4;
            // Two frames give the start screen time to react to the lower life count before
            // RestoreLife is checked.
            game.Run("frames 2", TextWriter.Null);
            Assert.Null(GameObject.Find("UI/M3StartView/RestoreLife"));

            Click(game, "UI/M3StartView/Center/Back");
            // Back on the start screen leaves M3Scene for TreeScene.
            Assert.Equal("TreeScene", game.SceneName);
        }
    }
}

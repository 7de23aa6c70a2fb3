using System;
using System.IO;
using Assets.Scripts.View;
using State;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>The shop opened from the match-three start screen.</summary>
    public class M3ShopTests
    {
        private const string Items = "UI/ShopView/Window/Items/";

        [Fact]
        public void TheFreePackGivesOnceInFourHoursAndAnUnpaidPurchaseGivesNothing()
        {
            var game = TestGame.Start("M3Scene");
            game.Run("wait", TextWriter.Null);
            var save = StateHolder.Instance.Save;
            M3StartTests.Click(game, "UI/M3StartView/BottomRight/ShopButton/OpenShop");
            Assert.Equal("Free", M3StartTests.Text(Items + "0/Button/ButtonText"));
            Assert.Equal("$1.99", M3StartTests.Text(Items + "1/Button/ButtonText"));
            Assert.Null(GameObject.Find(Items + "3/SpecOffer"));

            M3StartTests.Click(game, Items + "0/Button");
            Assert.Equal(16, save.hints);
            Assert.Equal(10, save.coins);
            Assert.Null(GameObject.Find(Items + "0/Button"));
            Assert.StartsWith("Next in 3h 59m", M3StartTests.Text(Items + "0/TimerText"));
            Assert.Equal("16", M3StartTests.Text("UI/ShopView/Resources/Hints/Hints"));

            // The billing stand-in answers unpaid.
            M3StartTests.Click(game, Items + "1/Button");
            Assert.Equal(16, save.hints);
            Assert.Equal(0, save.purchases);

            M3StartTests.Click(game, "UI/ShopView/Window/Back");
            Assert.Null(GameObject.Find("UI/ShopView"));
            Assert.Equal("10", M3StartTests.Text("UI/M3StartView/UpperRight/Resources/Coins"));

            save.lastFreeDate = DateTime.UtcNow.AddHours(-4);
            M3StartTests.Click(game, "UI/M3StartView/BottomRight/ShopButton/OpenShop");
            Assert.NotNull(GameObject.Find(Items + "0/Button"));
        }

        [Fact]
        public void TheTwentiethLevelMakesATwelveHourOfferThatTheShopShowsInItsFourthRow()
        {
            var game = TestGame.Start("M3Scene");
            game.Run("wait", TextWriter.Null);
            var save = StateHolder.Instance.Save;
            Assert.Null(save.currentOffer);
            save.currentM3Puzzle = 20;
            game.Run("scene M3Scene", TextWriter.Null);
            game.Run("wait", TextWriter.Null);
            var offer = save.currentOffer;
            Assert.InRange(offer.EndsIn(), 12 * 3600 - 60, 12 * 3600);
            // No level 20 ships, so its start screen leaves for the tree; level 1 opens the shop.
            save.currentM3Puzzle = 1;
            game.Run("scene M3Scene", TextWriter.Null);
            game.Run("wait", TextWriter.Null);
            // Two news: the free pack and the offer.
            Assert.Equal("2", M3StartTests.Text("UI/M3StartView/BottomRight/ShopButton/OpenShop/IsShopCounterVisible/ShopCounterText"));
            M3StartTests.Click(game, "UI/M3StartView/BottomRight/ShopButton/OpenShop");
            Assert.Equal(ShopViewHandler.items[5 + offer.number].dummyPrice, M3StartTests.Text(Items + "3/Button/ButtonText"));
            Assert.StartsWith("Offer ends in 11h 59m", M3StartTests.Text(Items + "3/SpecOffer/TimerText"));
        }
    }
}

/*
 * Drives the shop from the start screen of M3Scene and checks the changes to hints and coins in
 * the save. The first test covers the timed free pack, a purchase before and after payment,
 * reopening the shop and closing it with the back key. The second test sets the current puzzle to
 * 20 and then to 1 and reloads the scene each time, so that an offer is created. It then reads the
 * offer's row in the shop.
 */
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
        /// <summary>
        /// Shop is the button path that opens the shop; Items is the prefix of the shop rows, which
        /// are named by index.
        /// </summary>
        private const string Shop = "UI/M3StartView/BottomRight/ShopButton/OpenShop", Items = "UI/ShopView/Window/Items/";

        [Fact]
        public void TheFreePackGivesOnceInFourHoursAndAPurchaseGivesOnlyWhenPaid()
        {
            var game = TestGame.Start("M3Scene");
            game.Run("wait", TextWriter.Null);
            var save = StateHolder.Instance.Save;
            TestGame.Click(game, Shop);
            TestGame.Click(game, Items + "0/Button");
            // The free pack in row 0 leaves 16 hints and 10 coins in the save.
            Assert.Equal(16, save.hints);
            Assert.Equal(10, save.coins);
            // Once taken, the free pack shows a countdown starting just under four hours.
            Assert.StartsWith("Next in 3h 59m", TestGame.Text(Items + "0/TimerText"));
            // The billing stand-in answers unpaid.
            Assert.Equal("$1.99", TestGame.Text(Items + "1/Button/ButtonText"));
            TestGame.Click(game, Items + "1/Button");
            Assert.Equal(16, save.hints);
            // Paid (set by the test alone), the pack reaches the shop through StateHolder.OnPurchaseDone.
            UnityEngine.Purchasing.UnityPurchasing.StandInPaid = true;
            TestGame.Click(game, Items + "1/Button");
            // Once paid, the pack in row 1 adds 20 hints and 75 coins: 16 becomes 36, and 10
            // becomes 85.
            Assert.Equal(36, save.hints);
            Assert.Equal(85, save.coins);

            TestGame.Click(game, "UI/ShopView/Window/Back");
            Assert.Equal("85", TestGame.Text("UI/M3StartView/UpperRight/Resources/Coins"));
            // Moving the last free date four hours back makes the free pack's button show again
            // when the shop reopens.
            save.lastFreeDate = DateTime.UtcNow.AddHours(-4);
            TestGame.Click(game, Shop);
            Assert.NotNull(GameObject.Find(Items + "0/Button"));
            // The back key closes the shop, not the start screen under it.
            game.Run("key Escape", TextWriter.Null);
            game.Run("wait", TextWriter.Null);
            Assert.Null(GameObject.Find("UI/ShopView"));
            Assert.NotNull(GameObject.Find("UI/M3StartView"));
        }

        [Fact]
        public void TheTwentiethLevelMakesATwelveHourOfferThatTheShopShowsInItsFourthRow()
        {
            var game = TestGame.Start("M3Scene");
            var save = StateHolder.Instance.Save;
            Assert.Null(save.currentOffer);
            // No level 20 ships, so its start screen leaves for the tree; level 1 opens the shop.
            foreach (var level in new[] {20, 1})
            {
                save.currentM3Puzzle = level;
                game.Run("scene M3Scene", TextWriter.Null);
                game.Run("wait", TextWriter.Null);
            }
            // The offer ends within 12 hours, allowing up to a minute for the scene loads.
            Assert.InRange(save.currentOffer.EndsIn(), 12 * 3600 - 60, 12 * 3600);
            TestGame.Click(game, Shop);
            // Row 3 shows the price of the item at index 5 plus the offer's number in
            // ShopViewHandler.items.
            Assert.Equal(ShopViewHandler.items[5 + save.currentOffer.number].dummyPrice, TestGame.Text(Items + "3/Button/ButtonText"));
            Assert.StartsWith("Offer ends in 11h 59m", TestGame.Text(Items + "3/SpecOffer/TimerText"));
        }
    }
}

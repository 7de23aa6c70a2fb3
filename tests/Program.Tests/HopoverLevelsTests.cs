/*
 * Tests the HopOver levels screen, where each pack is a page holding a tk2dItemsBinding whose Path
 * is the pack number. The first test starts from a save in a fresh folder with level 1-1-0
 * completed. It checks the page text, level numbers, star sprites and locks, and that the page
 * buttons and a locked level leave the screen as it is. It then checks the shop's free pack and
 * that tapping level 2 opens it. The second test writes an index of 21 puzzles into a Resources
 * copy to get two pages, then pages between them.
 */
using System;
using System.IO;
using System.Linq;
using Assets.Scripts;
using Assets.TK2DEasyBinding.Bindings;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>The HopOver levels screen: locks and stars from the save, its shop, and opening a level.</summary>
    public class HopoverLevelsTests
    {
        /// <summary>The item of the level on the page view showing pack 1 (both page views share a name).</summary>
        private static GameObject Level(int index, string child)
        {
            foreach (Transform page in GameObject.Find("UI/LevelsView/Levels/ScrollArea/Content").transform)
            {
                var items = page.GetComponentInChildren<tk2dItemsBinding>();
                // The page whose binding Path is "1" is the one showing pack 1.
                if (items.Path == "1")
                {
                    var found = items.transform.Find(index + "/" + child);
                    // An item that is missing or inactive in the hierarchy counts as absent, so
                    // tests can assert null for a hidden IsLocked or Stars child.
                    return found == null || !found.gameObject.activeInHierarchy ? null : found.gameObject;
                }
            }
            // Also returns null when no page is bound to pack 1.
            return null;
        }

        [Fact]
        public void TheLevelsShowLocksAndStarsFromTheSaveAndAnOpenLevelStartsOnTap()
        {
            var data = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            // The save has only 1-1-0 completed. The test reads this as a crown on item 0, a
            // hollow star on item 1, item 2 open and item 5 locked.
            File.WriteAllText(Path.Combine(data, "save.json"), "{\"completed\":{\"1-1-0\":true},\"bunldeVersionCode\":1}");
            var game = Host.Game.Start(data, "HopoverLevelsScene");
            game.Run("wait", TextWriter.Null);

            // "1/1" means the checkout's own index gives a single page.
            Assert.Equal("1/1", GameObject.Find("UI/LevelsView/Levels/PageText").GetComponent<tk2dTextMesh>().text);
            // Items are zero-based while the text is one-based, so item 1 shows level 2.
            Assert.Equal("2", Level(1, "Text").GetComponent<tk2dTextMesh>().text);
            Assert.Equal("IconCrown", Level(0, "Stars").transform.GetChild(0).GetComponent<tk2dSprite>().CurrentSprite.name);
            Assert.Equal("IconStarHollow", Level(1, "Stars").transform.GetChild(0).GetComponent<tk2dSprite>().CurrentSprite.name);
            Assert.Null(Level(2, "IsLocked"));
            Assert.NotNull(Level(5, "IsLocked"));

            // The page buttons stay on the only pack; a locked level does not open.
            game.Run("click UI/LevelsView/Levels/NextButton", TextWriter.Null);
            game.Run("click UI/LevelsView/Levels/PrevButton", TextWriter.Null);
            Level(5, "OnClick").GetComponent<tk2dUIItem>().SimulateClick();
            game.Run("wait", TextWriter.Null);
            // After both page buttons and a click on locked item 5, the game is still on the
            // levels scene.
            Assert.Equal("HopoverLevelsScene", game.SceneName);

            // The shop button opens the shop; its free pack adds a hint and 10 coins to the screen's totals.
            var hints = int.Parse(GameObject.Find("UI/LevelsView/Hints").GetComponent<tk2dTextMesh>().text);
            foreach (var path in new[] {"UI/LevelsView/OpenShop", "UI/ShopView/Window/Items/0/Button", "UI/ShopView/Window/Back"})
            {
                game.Run("click " + path, TextWriter.Null);
                game.Run("wait", TextWriter.Null);
            }
            Assert.Equal((hints + 1).ToString(), GameObject.Find("UI/LevelsView/Hints").GetComponent<tk2dTextMesh>().text);
            // The written save set no coins, so the free pack's 10 coins make up the whole total.
            Assert.Equal("10", GameObject.Find("UI/LevelsView/Coins").GetComponent<tk2dTextMesh>().text);

            Level(1, "OnClick").GetComponent<tk2dUIItem>().SimulateClick();
            game.Run("wait", TextWriter.Null);
            Assert.Equal("HopoverScene", game.SceneName);
            // Tapping item 1 sets the level number to 2, and the board shows its name as "1-2",
            // pack then level.
            Assert.Equal(2, Settings.Instance.levelNumber);
            Assert.Equal("1-2", GameObject.Find("UI/BoardView/LevelNameText").GetComponent<tk2dTextMesh>().text);
        }

        [Fact]
        public void NextAndPreviousMoveBetweenThePacksPages()
        {
            // With totalPuzzles set to 21 in the copy's index, the levels screen shows two pages.
            var game = HopoverEditorTests.StartOnCopy("HopoverLevelsScene", false, "src/Assets/Resources/index.json", "{\"totalPuzzles\":21}");
            game.Run("wait", TextWriter.Null);
            var pageText = GameObject.Find("UI/LevelsView/Levels/PageText").GetComponent<tk2dTextMesh>();
            Assert.Equal("1/2", pageText.text);

            game.Run("click UI/LevelsView/Levels/NextButton", TextWriter.Null);
            Assert.Equal("2/2", pageText.text);
            // Page 2 is found by its binding Path "2". Its first item shows level 1 of that pack
            // and is locked.
            var pack2 = GameObject.Find("UI/LevelsView/Levels/ScrollArea/Content").GetComponentsInChildren<tk2dItemsBinding>().Single(items => items.Path == "2");
            Assert.Equal("1", pack2.transform.Find("0/Text").GetComponent<tk2dTextMesh>().text);
            Assert.True(pack2.transform.Find("0/IsLocked").gameObject.activeSelf);

            game.Run("click UI/LevelsView/Levels/PrevButton", TextWriter.Null);
            Assert.Equal("1/2", pageText.text);
        }
    }
}

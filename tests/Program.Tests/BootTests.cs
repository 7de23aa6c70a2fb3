/*
 * Checks that a first start writes save.json to the persistent data folder with the default lives,
 * puzzle, bundle version and language. It also checks that a later start from the same folder
 * reads back a changed value into a new save object and that the title shows the saved lives.
 */
using System.IO;
using I2.Loc;
using State;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    public class BootTests
    {
        [Fact]
        public void ANewPlayerGetsAFreshSaveOnDiskAndTheNextStartReadsItBack()
        {
            TestGame.Start().Run("wait", TextWriter.Null);
            var data = Application.persistentDataPath;
            var save = StateHolder.Instance.Save;
            Assert.Equal(5, save.lives);
            Assert.Equal(1, save.currentM3Puzzle);
            Assert.Equal(1, save.bunldeVersionCode);
            Assert.Equal("English", LocalizationManager.CurrentLanguage);
            Assert.True(File.Exists(Path.Combine(data, "save.json")));

            save.hints = 42;
            StateHolder.Instance.SaveGame();
            // Starting again on the same data folder loads save.json, which was just written with
            // hints set to 42.
            Host.Game.Start(data);

            Assert.NotSame(save, StateHolder.Instance.Save);
            Assert.Equal(42, StateHolder.Instance.Save.hints);
            Assert.Equal("5", GameObject.Find("UI/TitleView/M3Lives").GetComponent<tk2dTextMesh>().text);
        }
    }
}

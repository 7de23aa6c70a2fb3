/*
 * Tests the settings screen through its buttons: the cloud save and notification switches, the
 * language picker, the store link, the reset with its confirmation and sharing, and the back
 * button to the tree. Each test starts a fresh game on SettingsScene and uses TestGame's Click,
 * which clicks and runs until idle, and Text, which reads a tk2dTextMesh at a path. Persistence is
 * checked by reading save.json straight from the persistent data folder after each change.
 */
using System.IO;
using I2.Loc;
using SimpleAndroidNotifications;
using State;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Program.Tests.TestGame;

namespace Program.Tests
{
    public class SettingsScreenTests
    {
        /// <summary>
        /// Reads the file from disk, so assertions see what was written and not only the in-memory
        /// save.
        /// </summary>
        private static string SavedJson()
        {
            return File.ReadAllText(Path.Combine(Application.persistentDataPath, "save.json"));
        }

        [Fact]
        public void TheSwitchesLanguageAndLinkWorkAndBackGoesToTheTreeOnce()
        {
            var game = TestGame.Start("SettingsScene");
            game.Run("wait", TextWriter.Null);
            // Sign-in fails here, so the start switched cloud save off; switching it on asks again and fails again.
            Assert.Equal("Cloud save: Off", Text("UI/SettingsView/ToggleCloudSave/CloudSaveButtonText"));
            // After the click the switch still reads Off and IsCloudSaveEnabled stays false.
            Click(game, "UI/SettingsView/ToggleCloudSave");
            Assert.False(StateHolder.Instance.Save.IsCloudSaveEnabled);
            Assert.Equal("Cloud save: Off", Text("UI/SettingsView/ToggleCloudSave/CloudSaveButtonText"));

            // One notification is scheduled first so that switching notifications off can be seen
            // to clear it.
            NotificationManager.SendWithAppIcon(System.TimeSpan.FromHours(1), "t", "m", Color.white);
            Assert.Equal("Notifications: On", Text("UI/SettingsView/ToggleNotifications/NotificationsButtonText"));
            Click(game, "UI/SettingsView/ToggleNotifications");
            Assert.Equal("Notifications: Off", Text("UI/SettingsView/ToggleNotifications/NotificationsButtonText"));
            Assert.Empty(NotificationManager.Scheduled);
            // The off switch is written to save.json at once.
            Assert.Contains("\"IsNotificationsEnabled\": false", SavedJson());

            Assert.Equal("English", GameObject.Find("UI/SettingsView/LanguageButton/LanguageSprite").GetComponent<tk2dSprite>().CurrentSprite.name);
            Click(game, "UI/SettingsView/LanguageButton");
            // One row for each localization language.
            Assert.Equal(LocalizationManager.GetAllLanguages().Count, GameObject.Find("UI/LanguageSelectView/Languages").transform.childCount);
            Assert.Equal("English", Text("UI/LanguageSelectView/Languages/0/Click/Text"));
            // Picking a row closes the picker, and the language is set and saved.
            Click(game, "UI/LanguageSelectView/Languages/0/Click");
            Assert.Null(GameObject.Find("UI/LanguageSelectView"));
            Assert.Equal("English", StateHolder.Instance.Save.Language);
            Assert.Contains("\"Language\": \"English\"", SavedJson());

            Click(game, "UI/SettingsView/AchievmentsButton");
            Click(game, "UI/SettingsView/CheckAllGames");
            // The store link goes through Engine, whose LastOpenedUrl the test reads.
            Assert.StartsWith("https://play.google.com/store/apps/dev", Engine.LastOpenedUrl);

            int loads = 0;
            // Counts scene loads from here on, to show that Back loads the tree exactly once.
            SceneManager.sceneLoaded += (scene, mode) => loads++;
            Click(game, "UI/SettingsView/Back");
            // The engine is idle after Click's wait, with TreeScene active and the title view
            // present.
            Assert.True(Engine.IsIdle);
            Assert.Equal("TreeScene", game.SceneName);
            Assert.Equal(1, loads);
            Assert.NotNull(GameObject.Find("UI/TitleView"));
        }

        [Fact]
        public void ResetAsksFirstAndKeepsOnlyThePurchases()
        {
            var game = TestGame.Start("SettingsScene");
            var save = StateHolder.Instance.Save;
            // Values that a reset should keep (purchases) or drop (hints and the current puzzle).
            save.purchases = 2;
            save.hints = 40;
            save.currentM3Puzzle = 7;

            Click(game, "UI/SettingsView/ResetGameProgress");
            Assert.Equal("Are you sure you want to reset your progress?", Text("UI/MessageView/Text"));
            Assert.Equal("Cancel", Text("UI/MessageView/Has2Buttons/Click1/Click1Text"));
            // Cancel closes the dialog and leaves the same save object in place.
            Click(game, "UI/MessageView/Has2Buttons/Click1");
            Assert.Null(GameObject.Find("UI/MessageView"));
            Assert.Same(save, StateHolder.Instance.Save);

            // Share tapped while the question is still closing shows the invitation, not the question again.
            Click(game, "UI/SettingsView/ResetGameProgress");
            // A plain Run without a wait, so the dialog is still closing when Share is clicked.
            game.Run("click UI/MessageView/Has2Buttons/Click1", TextWriter.Null);
            Click(game, "UI/SettingsView/IsShareVisible/ShareTheGame");
            Assert.Equal("Invite your friends and get a free hint!", Text("UI/MessageView/Text"));
            Click(game, "UI/MessageView/Back");
            Assert.Null(GameObject.Find("UI/MessageView"));

            Click(game, "UI/SettingsView/ResetGameProgress");
            Assert.Equal("Reset", Text("UI/MessageView/Click/ClickText"));
            // Confirming replaces the save object: purchases carry over as 2, currentM3Puzzle goes
            // back to 1 and hints are no longer 40.
            Click(game, "UI/MessageView/Click");
            var fresh = StateHolder.Instance.Save;
            Assert.NotSame(save, fresh);
            Assert.Equal(2, fresh.purchases);
            Assert.Equal(1, fresh.currentM3Puzzle);
            Assert.NotEqual(40, fresh.hints);

            // After Back, the title shows the reset progress, and the reset save is on disk with
            // purchases kept.
            Click(game, "UI/SettingsView/Back");
            Assert.Equal("1", Text("UI/TitleView/M3Puzzle"));
            Assert.Contains("\"currentM3Puzzle\": 1,", SavedJson());
            Assert.Contains("\"purchases\": 2,", SavedJson());
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts;
using Assets.Scripts.Ads;
using Assets.Scripts.Domain;
using Firebase.Auth;
using GoogleMobileAds.Api;
using SimpleAndroidNotifications;
using State;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    public class ServicesTests
    {
        /// <summary>Waits for work the game left on a task thread.</summary>
        private static void Until(Func<bool> done)
        {
            for (int i = 0; i < 500 && !done(); i++) Thread.Sleep(10);
            Assert.True(done());
        }

        private static List<string> Logs()
        {
            var logs = new List<string>();
            Application.logMessageReceived += (condition, stack, type) => logs.Add(condition);
            return logs;
        }

        [Fact]
        public void SyncSignsInThenUploadsTheNewerLocalSaveOrTakesTheNewerStoredOne()
        {
            // Settings prepares Firebase once a process (a static flag), maybe in an earlier test.
            var game = TestGame.Start();
            StateHolder.Instance.PrepareFirebase();
            game.Run("scene SettingsScene", TextWriter.Null);
            var status = GameObject.Find("UI/SettingsView/Status").GetComponent<UnityEngine.UI.Text>();
            var cloud = Path.Combine(Application.persistentDataPath, "cloud", "saves", "player1");

            // Nobody can sign in here: nothing is synced.
            game.Run("click UI/SettingsView/SyncButton", TextWriter.Null);
            Until(() => status.text.Contains("Got Error"));
            Assert.False(Directory.Exists(Path.GetDirectoryName(cloud)));

            // Signed in with nothing stored: the local save is uploaded.
            FirebaseAuth.StandInUserId = "player1";
            game.Run("click UI/SettingsView/SyncButton", TextWriter.Null);
            Until(() => status.text.Contains("Finished uploading"));
            Assert.Contains("\"currentM3Puzzle\": 1,", File.ReadAllText(cloud));

            // Another device stored a newer save: it replaces ours, the sync date is recorded, the tree reloads.
            File.WriteAllText(cloud, FileUtils_Evdero.Serialize(new JsonSave {Version = 1000, currentM3Puzzle = 9}));
            var syncButton = GameObject.Find("UI/SettingsView/SyncButton");
            game.Run("click UI/SettingsView/SyncButton", TextWriter.Null);
            Until(() => !syncButton.activeSelf);
            Assert.Equal(9, StateHolder.Instance.Save.currentM3Puzzle);
            Assert.InRange((DateTime.UtcNow - StateHolder.Instance.Save.lastSyncDate).TotalMinutes, 0, 1);
            game.Run("wait", TextWriter.Null);
            Assert.Equal("9", GameObject.Find("UI/TitleView/M3Puzzle").GetComponent<tk2dTextMesh>().text);

            // Hours later our save is the newer one: it is uploaded.
            StateHolder.Instance.Save.lastSyncDate = DateTime.UtcNow.AddHours(-5);
            game.Run("scene SettingsScene", TextWriter.Null);
            status = GameObject.Find("UI/SettingsView/Status").GetComponent<UnityEngine.UI.Text>();
            game.Run("click UI/SettingsView/SyncButton", TextWriter.Null);
            Until(() => status.text.Contains("Finished uploading"));
            Assert.Contains("Our version is better", status.text);
            Assert.True(FileUtils_Evdero.Deserialize<JsonSave>(File.ReadAllText(cloud)).Version > 1000);
        }

        [Fact]
        public void TheSignInSampleReportsEachCallAndTheFailedSignInKeepingFiveLines()
        {
            var game = TestGame.Start("SignInSampleScene");
            var status = GameObject.Find("SignInSample/Status").GetComponent<UnityEngine.UI.Text>();
            game.Run("click SignInSample/SignIn", TextWriter.Null);
            Until(() => status.text.Contains("Got Error"));
            foreach (var button in new[] {"SignOut", "Disconnect", "FirebaseSignOut", "SignInSilently", "GamesSignIn", "SignOut"})
                game.Run("click SignInSample/" + button, TextWriter.Null);
            Assert.Equal("\nGot Error: Error Google sign-in is not available here.\nCalling SignOut\nCalling Disconnect 123\nCalling SignIn Silently\nCalling SignOut", status.text);
            Assert.Null(FirebaseAuth.DefaultInstance.CurrentUser);
        }

        [Fact]
        public void ThePurchaseIsDeclinedAndGrantsNothingAndThePriceIsTheShopsOwn()
        {
            TestGame.Start().Run("wait", TextWriter.Null);
            var save = StateHolder.Instance.Save;
            var hints = save.hints;
            const string sku = "com.meldefen.evdero.hints1_v2";
            Assert.Equal("$1.99", StateHolder.Instance.GetProductPriceText(sku));
            StateHolder.Instance.PurchaseProduct(sku);
            Assert.Equal(0, save.purchases);
            Assert.Equal(hints, save.hints);
            Assert.DoesNotContain(GoogleAnalyticsV4.Hits, h => h.StartsWith("transaction"));
        }

        [Fact]
        public void AdsAreMutedWithSoundAndMusicNeverFilledAndTheVideoHandlersRunOnce()
        {
            var game = TestGame.Start("SettingsScene");
            var logs = Logs();
            game.Run("click UI/SettingsView/MusicButton", TextWriter.Null);
            game.Run("click UI/SettingsView/SoundButton", TextWriter.Null);
            Assert.True(MobileAds.ApplicationMuted);
            game.Run("click UI/SettingsView/SoundButton", TextWriter.Null);
            Assert.False(MobileAds.ApplicationMuted);

            // The ads' first build after the sound switch: a video request fails once.
            new AdMob().RequestRewardBasedVideo();
            Assert.Single(logs, l => l.StartsWith("ADMOB-FAIL"));
            Assert.False(StateHolder.Instance.IsRewardedVideoLoaded);

            SimpleSingleton<AdMob>.Instance.ShowInterstitial();
            Assert.Single(logs, l => l.StartsWith("HandleOnAdFailedToLoad"));
            StateHolder.Instance.Save.purchases = 1;
            SimpleSingleton<AdMob>.Instance.ShowInterstitial();
            Assert.Single(logs, l => l.StartsWith("HandleOnAdFailedToLoad"));
        }

        [Fact]
        public void LuckyBoxesAndMissYouAreScheduledOnlyWhileNotificationsAreOn()
        {
            var game = TestGame.Start("SettingsScene");
            StateHolder.Instance.Save.lastDLSDate = DateTime.UtcNow.AddHours(-1);
            game.Run("click UI/SettingsView/ToggleNotifications", TextWriter.Null);
            StateHolder.Instance.UpdateLocalNotification();
            Assert.Empty(NotificationManager.Scheduled);

            game.Run("click UI/SettingsView/ToggleNotifications", TextWriter.Null);
            Assert.Empty(NotificationManager.Scheduled);
            StateHolder.Instance.UpdateLocalNotification();
            var boxes = NotificationManager.Scheduled.Single(n => n.Title == "Lucky boxes");
            Assert.Equal("Your lucky boxes are waiting!", boxes.Message);
            Assert.InRange(boxes.Delay.TotalHours, 22.9, 23.1);
            var missYou = NotificationManager.Scheduled.Where(n => n.Message == "We miss you! Come back and play.").Select(n => n.Delay.TotalHours);
            Assert.Equal(new[] {168.0, 672.0}, missYou.Select(h => Math.Round(h)));
        }

        [Fact]
        public void AnalyticsGetsTheOpenAppEventAndLoggedExceptions()
        {
            var game = TestGame.Start();
            game.Run("frames 80", TextWriter.Null);
            Assert.Equal("session start", GoogleAnalyticsV4.Hits[0]);
            Assert.Contains("event UI/OpenApp/IsByNotification/0", GoogleAnalyticsV4.Hits);

            Debug.LogError("not an exception");
            Debug.LogException(new InvalidOperationException("boom"));
            Assert.Single(GoogleAnalyticsV4.Hits, h => h.StartsWith("exception "));
            Assert.StartsWith("exception Exception_InvalidOperationException: boom_", GoogleAnalyticsV4.Hits.Last());
        }

        [Fact]
        public void AnAchievementIsReportedUntilTheSaveRecordsIt()
        {
            TestGame.Start().Run("wait", TextWriter.Null);
            const string id = "CgkIs9Xbq78cEAIQBA";
            Constants.UnlockAchievment(id);
            Constants.UnlockAchievment(id);
            Assert.Equal(new[] {new KeyValuePair<string, double>(id, 100), new KeyValuePair<string, double>(id, 100)}, Social.Reported);
            Assert.DoesNotContain(id, StateHolder.Instance.Save.Events);

            StateHolder.Instance.Save.Events.Add(id);
            Constants.UnlockAchievment(id);
            Assert.Equal(2, Social.Reported.Count);
        }
    }
}

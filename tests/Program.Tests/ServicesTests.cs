/*
 * Tests the game's service hooks (cloud sync, the sign-in sample, ads, local notifications,
 * analytics and achievements). Each test starts a game through TestGame and drives scenes with
 * text commands to Host.Game.Run, then checks UI text, files on disk and what the service classes
 * recorded. The local Click differs from TestGame.Click: instead of waiting for idle, it polls a
 * condition, sleeping between single frames so work left on other threads can finish. Several
 * tests reset static fields by reflection or set values straight on StateHolder.Instance.Save,
 * since such state outlives one game in a process. Test parallelism is switched off for the
 * assembly, so tests don't touch that state at the same time.
 */
using System;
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
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    public class ServicesTests
    {
        /// <summary>Clicks path, then runs frames until done, while what the game left on task threads goes on.</summary>
        private static void Click(Host.Game game, string path, Func<bool> done)
        {
            game.Run("click " + path, TextWriter.Null);
            for (int i = 0; i < 500 && !done(); i++)
            {
                // Sleeping gives work on other threads wall-clock time, and the frame that follows
                // lets any main-thread step waiting on it run.
                Thread.Sleep(10);
                game.Run("frames 1", TextWriter.Null);
            }
            // Checked once more after the loop so that a timeout fails the test instead of passing
            // unnoticed.
            Assert.True(done());
        }

        [Fact]
        public void SyncUploadsTheNewerLocalSaveOrTakesTheNewerStoredOne()
        {
            // Settings prepares Firebase once a process (a static flag).
            var game = TestGame.Start();
            StateHolder.Instance.PrepareFirebase();
            game.Run("scene SettingsScene", TextWriter.Null);
            const string sync = "UI/SettingsView/SyncButton";
            var status = GameObject.Find("UI/SettingsView/Status").GetComponent<Text>();
            // The path where the stored save for user p1 is expected, under the persistent data
            // folder.
            var cloud = Path.Combine(Application.persistentDataPath, "cloud", "saves", "p1");
            // With no user id set, this first sync ends in an error.
            Click(game, sync, () => status.text.Contains("Got Error"));
            game.Run("wait", TextWriter.Null);
            // The failed sync wrote nothing: not even the saves folder exists.
            Assert.False(Directory.Exists(Path.GetDirectoryName(cloud)));

            // With no stored save yet ours goes up, and that sync counts.
            FirebaseAuth.StandInUserId = "p1";
            var button = GameObject.Find(sync);
            // The done condition also waits for the sync button to turn inactive, not only for the
            // status text.
            Click(game, sync, () => status.text.Contains("Finished uploading") && !button.activeSelf);
            // The uploaded file is the fresh local save, whose currentM3Puzzle is 1.
            Assert.Contains("\"currentM3Puzzle\": 1,", File.ReadAllText(cloud));

            // A newer stored save stays when its download fails (here a folder stands where it is written),
            // then replaces ours, on the main thread, and the tree reloads.
            File.WriteAllText(cloud, FileUtils_Evdero.Serialize(new JsonSave {Version = 1000, currentM3Puzzle = 9}));
            var tmp = Path.Combine(Application.persistentDataPath, "tmp", "save.json");
            // CreateDirectory on the file path itself is what puts a folder where the download is
            // written.
            Directory.CreateDirectory(tmp);
            // The last sync is moved five hours back, and the scene is reloaded, before each
            // further sync, so that the sync button is found active again.
            StateHolder.Instance.Save.lastSyncDate = DateTime.UtcNow.AddHours(-5);
            game.Run("scene SettingsScene", TextWriter.Null);
            TestGame.Click(game, sync);
            // After the failed download, the stored copy is still Version 1000.
            Assert.Equal(1000, FileUtils_Evdero.Deserialize<JsonSave>(File.ReadAllText(cloud)).Version);
            // Removing the folder lets the next download succeed.
            Directory.Delete(tmp);
            int thread = 0;
            // The handler records the managed thread id of the thread that logs "File downloaded."
            // and keeps the old value for any other message.
            Application.logMessageReceived += (text, stack, type) => thread = text == "File downloaded." ? Environment.CurrentManagedThreadId : thread;
            button = GameObject.Find(sync);
            Click(game, sync, () => !button.activeSelf);
            // Equal to the test's own thread id, so the downloaded save was applied on the thread
            // that runs frames.
            Assert.Equal(Environment.CurrentManagedThreadId, thread);
            game.Run("wait", TextWriter.Null);
            // The tree shows 9, taken from the downloaded save.
            Assert.Equal("9", GameObject.Find("UI/TitleView/M3Puzzle").GetComponent<tk2dTextMesh>().text);
            // The successful sync set lastSyncDate to now, within one minute.
            Assert.InRange((DateTime.UtcNow - StateHolder.Instance.Save.lastSyncDate).TotalMinutes, 0, 1);

            // A further sync, after another five-hour gap; the assertion expects the stored save
            // to end with a version above 1000.
            StateHolder.Instance.Save.lastSyncDate = DateTime.UtcNow.AddHours(-5);
            game.Run("scene SettingsScene", TextWriter.Null);
            button = GameObject.Find(sync);
            Click(game, sync, () => !button.activeSelf);
            Assert.True(FileUtils_Evdero.Deserialize<JsonSave>(File.ReadAllText(cloud)).Version > 1000);
        }

        [Fact]
        public void TheSignInSampleSaysEachCallAndKeepsFiveLines()
        {
            var game = TestGame.Start("SignInSampleScene");
            var status = GameObject.Find("SignInSample/Status").GetComponent<Text>();
            // Sign-in fails in this run, which gives the error line.
            Click(game, "SignInSample/SignIn", () => status.text.Contains("Got Error"));
            // SignOut is clicked twice. The expected text starts with a newline and has no line
            // for FirebaseSignOut or GamesSignIn.
            foreach (var button in new[] {"SignOut", "Disconnect", "FirebaseSignOut", "SignInSilently", "GamesSignIn", "SignOut"})
                game.Run("click SignInSample/" + button, TextWriter.Null);
            Assert.Equal("\nGot Error: Error Google sign-in is not available here.\nCalling SignOut\nCalling Disconnect 123\nCalling SignIn Silently\nCalling SignOut", status.text);
        }

        [Fact]
        public void AdsAreMutedWithSoundAndMusicNeverFilledTheBannerWaitsForSevenLevelsAndTheVideoHandlersRunOnce()
        {
            var game = TestGame.Start("SettingsScene");
            var logs = new System.Collections.Generic.List<string>();
            Application.logMessageReceived += (condition, stack, type) => logs.Add(condition);
            // Switching music off and then sound off mutes the ad SDK. Switching sound back on
            // unmutes it even while music stays off.
            game.Run("click UI/SettingsView/MusicButton", TextWriter.Null);
            game.Run("click UI/SettingsView/SoundButton", TextWriter.Null);
            Assert.True(MobileAds.ApplicationMuted);
            game.Run("click UI/SettingsView/SoundButton", TextWriter.Null);
            Assert.False(MobileAds.ApplicationMuted);

            // The ads' first build after the sound switch.
            new AdMob().RequestRewardBasedVideo();
            Assert.Single(logs, l => l.StartsWith("ADMOB-FAIL"));

            // Two interstitial calls, the second made after a purchase, give just one load-failure
            // log between them.
            SimpleSingleton<AdMob>.Instance.ShowInterstitial();
            StateHolder.Instance.Save.purchases = 1;
            SimpleSingleton<AdMob>.Instance.ShowInterstitial();
            Assert.Single(logs, l => l.StartsWith("HandleOnAdFailedToLoad"));

            // The banner is asked for only once seven levels are done, with no purchase; it is static,
            // so the process's earlier games are forgotten first, as on a fresh start.
            typeof(AdMob).GetField("bannerView", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            StateHolder.Instance.Save.purchases = 0;
            var ads = new AdMob();
            // With no levels done, this first ShowBanner asks for nothing. After levels "1-1-0" to
            // "1-7-0" are marked completed, the second call does, which brings the failure count
            // from one to two.
            ads.ShowBanner();
            for (var i = 1; i <= 7; i++) StateHolder.Instance.Save.completed["1-" + i + "-0"] = true;
            ads.ShowBanner();
            Assert.Equal(2, logs.Count(l => l.StartsWith("HandleOnAdFailedToLoad")));

            // No video to restore a life with: its button stays hidden.
            StateHolder.Instance.Save.lives = 3;
            StateHolder.Instance.Save.lastSpentLifeDate = DateTime.UtcNow;
            game.Run("scene M3Scene", TextWriter.Null);
            Assert.NotNull(GameObject.Find("UI/M3StartView/UpperLeft/LifeBlock"));
            Assert.Null(GameObject.Find("UI/M3StartView/RestoreLife"));
        }

        [Fact]
        public void LuckyBoxesAndMissYouAreScheduledOnlyWhileNotificationsAreOn()
        {
            var game = TestGame.Start("SettingsScene");
            // lastDLSDate is set one hour back; the lucky-box delay expected below rounds to 23
            // hours.
            StateHolder.Instance.Save.lastDLSDate = DateTime.UtcNow.AddHours(-1);
            // Off, then an update, then on again leaves nothing scheduled: neither the update
            // while off nor switching back on adds anything.
            game.Run("click UI/SettingsView/ToggleNotifications", TextWriter.Null);
            StateHolder.Instance.UpdateLocalNotification();
            game.Run("click UI/SettingsView/ToggleNotifications", TextWriter.Null);
            Assert.Empty(NotificationManager.Scheduled);

            // An update while notifications are on schedules three items in order: the lucky boxes
            // at 23 hours, then two miss-you reminders at 168 and 672 hours.
            StateHolder.Instance.UpdateLocalNotification();
            const string missYou = " We miss you! Come back and play.";
            // Each entry is written as title, delay rounded to whole hours, then message, joined
            // by spaces.
            Assert.Equal(new[] {"Lucky boxes 23 Your lucky boxes are waiting!", "Hello! 168" + missYou, "Hello! 672" + missYou},
                NotificationManager.Scheduled.Select(n => n.Title + " " + Math.Round(n.Delay.TotalHours) + " " + n.Message));
        }

        [Fact]
        public void AnalyticsGetsTheOpenAppEventAndLoggedExceptions()
        {
            // Eighty frames give the start time to send the OpenApp event.
            TestGame.Start().Run("frames 80", TextWriter.Null);
            Assert.Contains("event UI/OpenApp/IsByNotification/0", GoogleAnalyticsV4.Hits);
            // A plain LogError is not sent as an exception; only the LogException call yields a
            // hit starting with "exception".
            Debug.LogError("not an exception");
            Debug.LogException(new InvalidOperationException("boom"));
            // The hit joins the exception type and message with underscores and goes on past a
            // trailing underscore.
            Assert.StartsWith("exception Exception_InvalidOperationException: boom_", Assert.Single(GoogleAnalyticsV4.Hits, h => h.StartsWith("exception")));
        }

        [Fact]
        public void AnAchievementIsReportedUntilTheSaveRecordsIt()
        {
            TestGame.Start();
            const string id = "CgkIs9Xbq78cEAIQBA";
            // Reported twice while the save's Events lacks the id; the calls don't add it to
            // Events themselves.
            Constants.UnlockAchievment(id);
            Constants.UnlockAchievment(id);
            Assert.DoesNotContain(id, StateHolder.Instance.Save.Events);
            // Once Events holds the id, a third call reports nothing, so Social.Reported holds
            // exactly the two earlier entries, each with 100.
            StateHolder.Instance.Save.Events.Add(id);
            Constants.UnlockAchievment(id);
            Assert.Equal(new[] {id + " 100", id + " 100"}, Social.Reported.Select(r => r.Key + " " + r.Value));
        }
    }
}

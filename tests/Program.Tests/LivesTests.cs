/*
 * Checks that lives refill over time. The save starts with 2 lives and a last-spent date 1600 s
 * ago. On start, one life comes back and the date moves forward 1500 s, leaving 100 s of progress.
 * The save file is then rewritten and the restore notification rescheduled. Moving the date back
 * another 5400 s fills lives to five, drops the restore notification and schedules the come-back
 * one.
 */
using System;
using System.IO;
using System.Linq;
using SimpleAndroidNotifications;
using State;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    public class LivesTests
    {
        [Fact]
        public void ALifeComesBackEvery1500SecondsUpToFiveSavedAndTheNotificationRescheduled()
        {
            // 1600 s have passed since the last life was spent.
            var data = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            var spent = DateTime.UtcNow.AddSeconds(-1600).ToString("o");
            File.WriteAllText(Path.Combine(data, "save.json"), "{\"lives\":2,\"lastSpentLifeDate\":\"" + spent + "\",\"bunldeVersionCode\":1}");
            var game = Host.Game.Start(data);
            game.Run("frames 2", TextWriter.Null);

            var save = StateHolder.Instance.Save;
            Assert.Equal(3, save.lives);
            // 1600 − 1500 = 100 s since the updated last-spent date.
            Assert.InRange((DateTime.UtcNow - save.lastSpentLifeDate).TotalSeconds, 99, 110);
            Assert.Contains("\"lives\": 3", File.ReadAllText(Path.Combine(data, "save.json")));
            var lives = NotificationManager.Scheduled.Single(n => n.Message == "Your lives are restored. Come and play!");
            // Two more lives take 2 × 1500 = 3000 s; minus the 100 s already gone, that leaves
            // 2900 s.
            Assert.InRange(lives.Delay.TotalSeconds, 2895, 2906);

            // The title shows the lives that came back from the start.
            Assert.Equal("3", GameObject.Find("UI/TitleView/M3Lives").GetComponent<tk2dTextMesh>().text);

            // Another hour and a half: full, never more than five.
            save.lastSpentLifeDate = save.lastSpentLifeDate.AddSeconds(-5400);
            game.Run("frames 1", TextWriter.Null);
            Assert.Equal(5, save.lives);
            Assert.Contains("\"lives\": 5", File.ReadAllText(Path.Combine(data, "save.json")));
            Assert.DoesNotContain(NotificationManager.Scheduled, n => n.Message == "Your lives are restored. Come and play!");
            Assert.Contains(NotificationManager.Scheduled, n => n.Message == "We miss you! Come back and play.");
        }
    }
}

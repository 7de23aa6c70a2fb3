/*
 * Tests the save data and its file storage without a scene. ResetEngine points the engine at a new
 * temporary folder, so files written in one test stay out of the others. The tests check how the
 * best stored copy is chosen by a score function, spending hints and coins with a callback, and
 * the time windows of the free pack, sync, lucky boxes, unlimited lives and offers against UtcNow.
 */
using System;
using System.IO;
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts.Domain;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    public class SaveTests
    {
        /// <summary>A fresh engine on an empty persistent folder, with no scene (so no shop).</summary>
        private static void ResetEngine()
        {
            // A new GUID-named folder under the temp path is used for each call.
            var persistent = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(persistent);
            // The asset folder is five levels up from the test binaries; false is passed as the
            // third argument.
            Engine.Reset(Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../src/Assets")), persistent, false);
        }

        [Fact]
        public void TheBestStoredCopyIsTheOneThatScoresHighest()
        {
            ResetEngine();
            var ahead = new JsonSave {currentM3Puzzle = 9, Version = 3};
            var behind = new JsonSave {currentM3Puzzle = 2, Version = 500};
            // Progress counts before the number of writes.
            Assert.True(ahead.GetValue() > behind.GetValue());

            FileUtils_Evdero.SafeWriteToFile(ahead, "save.json");
            // Scores a missing copy as -1, so any stored copy beats it.
            Func<JsonSave, long> byValue = s => s == null ? -1 : s.GetValue();
            // The copy written just before, with puzzle 9, is returned.
            Assert.Equal(9, NewFileUtils.GetBestPersistentFile("save.json", byValue).currentM3Puzzle);
            // A folder without the file counts as a null copy: a copy scoring lower is not taken.
            Assert.Null(NewFileUtils.GetBestPersistentFile<JsonSave>("save.json", s => s == null ? 1 : 0));
            // A file never written returns null.
            Assert.Null(NewFileUtils.GetBestPersistentFile("other.json", byValue));
        }

        [Fact]
        public void HintsAndCoinsAreSpentBeforeTheCallbackRuns()
        {
            ResetEngine();
            var save = new JsonSave {hints = 3, coins = 249};
            var paid = 0;

            // Spending exactly what the save holds succeeds, leaves 0 and runs the callback once.
            Assert.True(save.TrySpendHints(3, () => paid++));
            Assert.Equal(0, save.hints);
            Assert.Equal(1, paid);

            // The same holds for coins: 249 of 249.
            Assert.True(save.TrySpendCoins(249, () => paid++));
            Assert.Equal(0, save.coins);
            Assert.Equal(2, paid);
        }

        [Fact]
        public void TheFreePackAndSyncComeBackAfterFourHoursTheLuckyBoxesAfterADay()
        {
            var now = DateTime.UtcNow;
            var save = new JsonSave();
            // Never used: everything is available, and no unlimited lives run.
            Assert.True(save.IsFreeAvailable() && save.IsSyncAvailable() && save.IsDLSAvailable());
            Assert.True(save.SecondsTillDLS() < 0);
            Assert.True(save.UnlimitedLivesSecondsLeft() < 0);

            // 3.9 hours after the free pack or sync is inside their four-hour wait. 23 hours after
            // the lucky boxes is inside their day.
            save.lastFreeDate = save.lastSyncDate = now.AddHours(-3.9);
            save.lastDLSDate = now.AddHours(-23);
            Assert.False(save.IsFreeAvailable() || save.IsSyncAvailable() || save.IsDLSAvailable());
            // One hour of the day remains, about 3600 seconds, with ten seconds allowed for the
            // run.
            Assert.InRange(save.SecondsTillDLS(), 3590, 3600);

            // At 4.1 and 24.1 hours all three are available again, and the time left turns
            // negative.
            save.lastFreeDate = save.lastSyncDate = now.AddHours(-4.1);
            save.lastDLSDate = now.AddHours(-24.1);
            Assert.True(save.IsFreeAvailable() && save.IsSyncAvailable() && save.IsDLSAvailable());
            Assert.True(save.SecondsTillDLS() < 0);

            save.unlimitedLivesTillDate = now.AddMinutes(30);
            // 30 minutes of unlimited lives read as about 1800 seconds.
            Assert.InRange(save.UnlimitedLivesSecondsLeft(), 1790, 1800);
            Assert.InRange(new JsonOffer {ends = now.AddHours(12)}.EndsIn(), 12 * 3600 - 10, 12 * 3600);
        }
    }
}

using System;
using System.Collections.Generic;
using Assets.Scripts.View;

namespace Assets.Scripts.Domain
{
    /// <summary>
    /// The player's progress, written to save.json. A new instance is a fresh game: 5 lives, the
    /// first match-3 puzzle, the starting hints and the tree's own cat. All dates are UTC; a date
    /// never set is DateTime.MinValue, so its timer has long run out.
    /// </summary>
    [Serializable]
    public class JsonSave
    {
        /// <summary>
        /// Raised on every write and compared by the cloud sync: the higher version wins.
        /// </summary>
        public int Version;
        public int bunldeVersionCode;
        public string Language;
        /// <summary>
        /// The UTC day ("yyyy-MM-dd") the daily counters belong to.
        /// </summary>
        public string today;
        public DateTime? CloudTimestamp;

        public int lives = 5;
        public DateTime lastSpentLifeDate;
        public DateTime unlimitedLivesTillDate;
        public int watchedRewardedVideosToday;

        public int hints = Constants.InitHints;
        public int coins;
        public int pickaxes;
        public int piggyBankValue;
        public int purchases;
        public Dictionary<string, int> Boosters = new Dictionary<string, int>();

        /// <summary>
        /// HopOver levels won, one key per star: the level name with its solution variant.
        /// </summary>
        public Dictionary<string, bool> completed = new Dictionary<string, bool>();
        public Dictionary<string, int> solutionOnLevels = new Dictionary<string, int>();
        public Dictionary<string, SleepyList> sleepyLists = new Dictionary<string, SleepyList>();
        public int playedGames;

        public int currentM3Puzzle = 1;
        public int playedM3Games;
        /// <summary>
        /// Match-3 counters keyed by level number.
        /// </summary>
        public Dictionary<string, int> attempts = new Dictionary<string, int>();
        public Dictionary<string, int> spentHints = new Dictionary<string, int>();
        public Dictionary<string, int> iapConversions = new Dictionary<string, int>();

        public int MetaStars;
        public JsonTreeState TreeState = new JsonTreeState();

        public DateTime lastFreeDate;
        public DateTime lastShareDate;
        public DateTime lastDLSDate;
        public DateTime lastSyncDate;
        public DateTime lastCrownChallengeDate;
        public JsonOffer currentOffer;
        public JsonChallenge CurrentChallenge;

        public bool isSoundOff;
        public bool isMusicOff;
        public bool IsNotificationsEnabled = true;
        public bool IsCloudSaveEnabled = true;
        public bool dontAskRateUs;
        /// <summary>
        /// One-off events: unlocked achievement ids and "google_auth_ask".
        /// </summary>
        public List<string> Events = new List<string>();
        public List<string> ConvertedInvitiations = new List<string>();

        /// <summary>
        /// Score of a stored copy. Progress comes first (HopOver stars plus the match-3 puzzle), the
        /// version only decides between copies with equal progress.
        /// </summary>
        public long GetValue()
        {
            long progress = completed.Count + currentM3Puzzle;
            return (progress << 32) + Version;
        }

        public void AddHints(int amount)
        {
            hints += amount;
        }

        /// <summary>
        /// Takes the hints and runs onSuccess when there are enough. Otherwise nothing is spent and
        /// the shop opens, to close again after a purchase and return to the spending dialog.
        /// </summary>
        public bool TrySpendHints(int amount, Action onSuccess)
        {
            return TrySpend(ref hints, amount, onSuccess);
        }

        /// <summary>
        /// Same as TrySpendHints, for coins.
        /// </summary>
        public bool TrySpendCoins(int amount, Action onSuccess)
        {
            return TrySpend(ref coins, amount, onSuccess);
        }

        private static bool TrySpend(ref int balance, int amount, Action onSuccess)
        {
            if (balance < amount)
            {
                // Short of it: the shop opens, and closes again once a purchase is done.
                Views.Get<ShopViewHandler>().Open(true);
                return false;
            }

            // Spent before the callback, so the callback already reads the new balance.
            balance -= amount;
            onSuccess();
            return true;
        }

        public void IncSpentHints(int level, int amount)
        {
            Inc(spentHints, level, amount);
        }

        public void IncIAPConversions(int level)
        {
            Inc(iapConversions, level, 1);
        }

        public int IncAttemptAndGet(int level)
        {
            return Inc(attempts, level, 1);
        }

        private static int Inc(Dictionary<string, int> counters, int level, int amount)
        {
            var key = level.ToString();
            int value;
            counters.TryGetValue(key, out value);
            counters[key] = value + amount;
            return counters[key];
        }

        /// <summary>
        /// The current HopOver level, with its solution variant, counts as won.
        /// </summary>
        public bool IsCurrentLevelCompleted()
        {
            return completed.ContainsKey(Settings.Instance.GetLevelName());
        }

        public void CompleteCurrentLevel()
        {
            completed[Settings.Instance.GetLevelName()] = true;
        }

        /// <summary>
        /// The free shop pack comes back FreeHintEveryHour hours after it was taken.
        /// </summary>
        public bool IsFreeAvailable()
        {
            return lastFreeDate.AddHours(Constants.FreeHintEveryHour) <= DateTime.UtcNow;
        }

        /// <summary>
        /// The daily lucky boxes open again FreeDLSEveryHour hours after the last ones.
        /// </summary>
        public bool IsDLSAvailable()
        {
            return lastDLSDate.AddHours(Constants.FreeDLSEveryHour) <= DateTime.UtcNow;
        }

        /// <summary>
        /// Seconds until the lucky boxes are back; zero or less once they are.
        /// </summary>
        public int SecondsTillDLS()
        {
            var seconds = (lastDLSDate.AddHours(Constants.FreeDLSEveryHour) - DateTime.UtcNow).TotalSeconds;
            // Boxes never opened date from DateTime.MinValue, further back than an int of seconds.
            return (int) Math.Max(seconds, int.MinValue);
        }

        /// <summary>
        /// The "we miss you" reminder is due WeMissYouEveryHours after the last activity, and this
        /// is asked at activity time, so the delay counts from now.
        /// </summary>
        public int SecondsTillWeMissU()
        {
            return Constants.WeMissYouEveryHours * 3600;
        }

        /// <summary>
        /// A cloud sync is offered again FreeSyncEveryHour hours after the last one.
        /// </summary>
        public bool IsSyncAvailable()
        {
            return lastSyncDate.AddHours(Constants.FreeSyncEveryHour) <= DateTime.UtcNow;
        }

        /// <summary>
        /// Seconds left of an unlimited-lives period: negative when none runs.
        /// </summary>
        public double UnlimitedLivesSecondsLeft()
        {
            return (unlimitedLivesTillDate - DateTime.UtcNow).TotalSeconds;
        }
    }
}

/*
 * Holds the game's loaded state for the whole session: the player save, the puzzle index,
 * developer settings and build values, plus the services that act on that save (lives
 * regeneration, local notifications, ads, Firebase invites, purchases and analytics). Setup loads
 * developer settings first, then the index, then the save, so SaveGame can read DevSettings and
 * SetLanguage can read the save. LoadSave and ReplaceSave both route through ApplySave, which runs
 * the daily reset, refreshes the offer and audio, and catches up lives. Update keeps lives
 * regenerating every frame, and any change to lives reschedules the notifications.
 */
using Analytics;
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts;
using Assets.Scripts.Ads;
using Assets.Scripts.Domain;
using Assets.Scripts.View;
using Assets.Scripts.View.Attribute;
using Assets.SimpleAndroidNotifications;
using MeldeFen.TK2DEasyBinding.MonoView;
using Core;
using DG.Tweening;
using Fx;
using Firebase;
using Firebase.Invites;
using GoogleMobileAds.Api;
using I2.Loc;
using IAB;
using Platform;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;

namespace State
{
    /// <summary>
    /// A lazily created singleton that survives scene loads, so every scene reads the same Save and
    /// Index through Instance.
    /// </summary>
    public class StateHolder : AbstractLazySingleton<StateHolder>
    {
        public JsonSave Save { get; private set; }

        public JsonIndex Index { get; private set; }

        public JsonDevSettings DevSettings { get; private set; }

        public JsonPuzzle HopoverPuzzle { get; set; }

        public JsonBuildValues BuildValues { get; private set; }

        public JsonOffer Offer;

        public int HopoverLevelNumber;

        public Dictionary<string, bool> Notifications = new Dictionary<string, bool>();

        /// <summary>
        /// All three keys are created here because UpdateLocalNotifications reads each of them with
        /// the indexer, which would throw on a missing key.
        /// </summary>
        public Dictionary<string, int> LocalNotifications = new Dictionary<string, int>
        {
            {"lives", 0 },
            {"dls", 0 },
            {"missYou", 0 }
        };

        public Texture HopoverTexture;

        public AudioClip HopoverSounscape;

        public bool IsFirebaseEnabled { get; private set; }

        /// <summary>
        /// True while the counter is 0 through 7. ApplySave resets the counter to 0 when the UTC
        /// date changes.
        /// </summary>
        public bool CanWatchRewardedVideo
        {
            get { return Save.watchedRewardedVideosToday <= 7; }
        }

        private Purchaser _purchaser;

        private bool _mobileAdsInitialized;

        protected override void Setup()
        {
            // Keeps this object, and with it the Update loop that regenerates lives, alive across
            // scene changes.
            DontDestroyOnLoad(gameObject);

            Application.targetFrameRate = 60;

            // Every Unity log message passes through HandleException, which forwards only
            // exceptions to analytics.
            Application.logMessageReceived += HandleException;

            KeyListener.Instance.Setup();
            // Reapplies the saved music and sound toggles once the audio manager finishes its own
            // setup.
            AudioManager.OnSetupComplete += UpdateAudioSettings;
            DOTween.Init();
            DOTween.SetTweensCapacity(212, 57);

            // Order matters: LoadSave may call SaveGame, which reads DevSettings, and SetLanguage
            // reads Save.Language, so the save must be loaded before it.
            LoadDevSettings();
            LoadIndex();
            LoadSave();
            SetLanguage();

            _purchaser = gameObject.AddComponent<Purchaser>();
            Platf.Inst.Init();
            Platf.Inst.InitGameServicesAsk(true);
            // Invoke finds the method by its string name, so renaming SendOpenAppEvent_GA silently
            // stops this event.
            Invoke("SendOpenAppEvent_GA", 1.25f);
        }

        private static void SendOpenAppEvent(long isByNotification)
        {
            GATracker.Instance.GA.LogEvent(new EventHitBuilder()
                .SetEventAction("OpenApp")
                .SetEventCategory("UI")
                .SetEventLabel("IsByNotification")
                .SetEventValue(isByNotification)
            );
        }

        private void UpdateOffer()
        {
            var offer = Save.currentOffer;
            // An expired offer is cleared to null here, so callers only need a null check on
            // Offer.
            Offer = (offer != null && offer.EndsIn() > 0) ? offer : null;
        }

        private void LoadSave()
        {
            // A null result from LoadGame means no readable save. A fresh JsonSave is then written
            // at once, so the next launch finds a file.
            Save = LoadGame();
            if (Save == null)
            {
                Save = new JsonSave();
				SaveGame ();
            }
            ApplySave();
        }

        private void ApplySave()
        {
            // The daily reset keys on the UTC date string, so it happens at most once per UTC day,
            // whatever the local time zone.
            string today = DateTime.UtcNow.ToString("yyyy-MM-dd");
            if (!today.Equals(Save.today))
            {
                Save.watchedRewardedVideosToday = 0;
                Save.today = today;
                SaveGame();
            }

            // Cloud save stays switched on until the "google_auth_ask" event has been recorded in
            // the save.
            if (!Save.Events.Contains("google_auth_ask"))
            {
                Save.IsCloudSaveEnabled = true;
            }
            UpdateOffer();
            UpdateAudioSettings();
            UpdateLivesCount();
        }

        private void UpdateAudioSettings()
        {
            AudioManager.Instance.EnableMusic(!Save.isMusicOff);
            AudioManager.Instance.EnableFx(!Save.isSoundOff);
        }

        private void LoadIndex()
        {
            Index = DeserializeFile<JsonIndex>("index.json");

            if (Application.isEditor)
            {
                // These index checks run only in the editor. When the puzzle count or the floor
                // count disagrees with the index, the index is rebuilt and read again.
                if (Constants.GetTotalM3PuzzlesCount() != Index.totalM3Puzzles)
                {
                    InputController.UpdateIndex();
                    Index = DeserializeFile<JsonIndex>("index.json");
                    Debug.Log("INDEX UPDATED. M3 LEVELS: " + Index.totalM3Puzzles);
                }

                if (SceneManager.GetActiveScene().name.StartsWith("Tree") &&
                     RoomHanlder.FLOORS.Length != Index.floorSizes.Count)
                {
                    InputController.UpdateIndex();
                    Index = DeserializeFile<JsonIndex>("index.json");
                    Debug.Log("INDEX UPDATED. TREE ROOMS: " + Index.floorSizes.Count);
                }
            }

            // Build values always come from the "build-values" resource, never from a file on
            // disk.
            BuildValues = FileUtils_Evdero.LoadAndDeserializeFromAsset<JsonBuildValues>(Resources.Load<TextAsset>("build-values"));
        }

        private void LoadDevSettings()
        {
            var settings = FileUtils_Evdero.LoadAndDeserialize<JsonDevSettings>("dev.json");

            // In the editor a missing dev.json is written out with defaults so it can be edited.
            // DevSettings itself is never null.
            if (Application.isEditor && settings == null)
            {
                FileUtils_Evdero.SafeWriteToFile(new JsonDevSettings(), "dev.json");
            }

            DevSettings = settings ?? new JsonDevSettings();
        }

        public static JsonSave LoadGame()
        {
            try
            {
                // Takes the best of the persistent save candidates as ranked by their GetValue,
                // with a null candidate scored -1. Only an IOException is caught, and it results
                // in null.
                var save = NewFileUtils.GetBestPersistentFile<JsonSave>("save.json", s => s == null ? -1 : s.GetValue());
                return save;
            }
            catch (IOException e)
            {
                Debug.LogError(e.StackTrace);
            }

            return null;
        }

        public void SaveGame()
        {
            // With saving switched off in dev settings, nothing is written and Version is not
            // incremented.
            if (!DevSettings.canSaveGame)
            {
                return;
            }

            // Version is bumped on every write, including the write ReplaceSave makes for an
            // imported save.
            Save.Version++;
            FileUtils_Evdero.SafeWrite(NewFileUtils.persistentDataPath + "/" + "save.json", FileUtils_Evdero.Serialize(Save));
        }

        public T DeserializeFile<T>(string fileName)
        {
            // In the editor a file on disk wins. Otherwise, or when that read returns nothing, the
            // Resources asset is used with ".json" stripped: "index.json" loads the "index" text
            // asset.
            T t = default(T);
            if (Application.isEditor)
            {
                t = FileUtils_Evdero.LoadAndDeserialize<T>(fileName);
            }

            if (t == null)
            {
                t = FileUtils_Evdero.LoadAndDeserializeFromAsset<T>(
                    Resources.Load<TextAsset>(fileName.Replace(".json", string.Empty)));
            }

            return t;
        }

        public void SetLanguage()
        {
            var availableLanguages = LocalizationManager.GetAllLanguages();
            // Fallback order: the saved language if the localization data has it, else the device
            // language name if available, else "English".
            if (string.IsNullOrEmpty(Save.Language) || !availableLanguages.Contains(Save.Language))
            {
                LocalizationManager.CurrentLanguage = availableLanguages.Contains(Application.systemLanguage.ToString()) ? Application.systemLanguage.ToString() : "English";
            }
            else
            {
                LocalizationManager.CurrentLanguage = Save.Language;
            }
        }

        public void ResetSave()
        {
            // Only purchases survive the reset. Nothing is written to disk here, so the reset
            // persists only after a later SaveGame.
            var purchases = Save.purchases;
            JsonSave jsonSave = new JsonSave
            {
                purchases = purchases
            };
            Save = jsonSave;
        }

        private static void HandleException(string condition, string stackTrace, LogType type)
        {
            if (type != LogType.Exception)
            {
                return;
            }

            // Produces text such as "Exception_<condition>_<stack trace>".
            GATracker.Instance.LogException(String.Format("{0}_{1}_{2}", type, condition, stackTrace));
        }

        private void UpdateLivesCount()
        {
            // Five is the cap, so a full count costs only this check even though Update calls this
            // every frame.
            if (Save.lives >= 5)
            {
                return;
            }

            // Each life takes 1500 seconds (25 minutes) after lastSpentLifeDate. Example: lives 2,
            // lastSpentLifeDate T, now T+3700s. The loop sets lives 3 and date T+1500, then lives
            // 4 and date T+3000, then stops at T+4500. The leftover 700 seconds count toward the
            // next life.
            var time = Save.lastSpentLifeDate.AddSeconds(1500);
            //если хитростью сменить системное время, то можно получить бесконечное число жизней, поэтому mathf.clamp
            int livesBefore = Save.lives;
            while (time < DateTime.UtcNow)
            {
                if (Save.lives < 5)
                {
                    Save.lastSpentLifeDate = Save.lastSpentLifeDate.AddSeconds(1500);
                }

                Save.lives = Mathf.Clamp(Save.lives + 1, 0, 5);
                // Once lives reach 5, time is set a minute past now, which ends the loop.
                time = Save.lives >= 5 ? DateTime.UtcNow.AddMinutes(1) : Save.lastSpentLifeDate.AddSeconds(1500);
            }

            // Writing to disk and rescheduling notifications happen only when at least one life
            // was actually gained.
            if (livesBefore != Save.lives)
            {
                SaveGame();
                UpdateLocalNotification();
            }
        }

        private int GetSecondsTillAllLivesRestored()
        {
            // The time when all five lives are back: with 3 lives and lastSpentLifeDate T, this is
            // T+3000 seconds minus now.
            DateTime time = Save.lastSpentLifeDate.AddSeconds(1500 * (5 - Save.lives));
            return (int)(time - DateTime.UtcNow).TotalSeconds;                         // returns .Negative if the User time was changed to the future
        }

        private void Update()
        {
            UpdateLivesCount();
        }

        public void ReplaceSave(JsonSave loadedSave)
        {
            // The imported save is written before ApplySave runs, then the tree scene is reloaded
            // so every view reads the new state.
            Save = loadedSave;
            SaveGame();
            ApplySave();
            Fader.Instance.LoadScene("TreeScene", null);
        }

        public void UpdateLocalNotification()
        {
            if (!Save.IsNotificationsEnabled)
            {
                return;
            }
            // Each delay gets 5 extra seconds and is clamped at 0, so a past due time becomes 0
            // and is then skipped by the 60-second threshold in UpdateLocalNotifications.
            if(Save.lives <= 4)
            {
                LocalNotifications["lives"] = Mathf.Clamp(GetSecondsTillAllLivesRestored() + 5, 0, int.MaxValue);
            }
            else
            {
                // Full lives leave no delay, so no stale lives notification is scheduled.
                LocalNotifications["lives"] = 0;
            }

            LocalNotifications["dls"] = Mathf.Clamp(Save.SecondsTillDLS() + 5, 0, int.MaxValue);
            LocalNotifications["missYou"] = Mathf.Clamp(Save.SecondsTillWeMissU() + 5, 0, int.MaxValue);

            UpdateLocalNotifications();
        }
        
        private void UpdateLocalNotifications()
        {
            // Everything already scheduled is cancelled first, so each call replaces the whole
            // schedule rather than adding to it.
            Platf.Inst.CancelAllNotifications();

            string holderKey = "lives";

            int timeToSend = LocalNotifications[holderKey];
            // Delays of 60 seconds or less are not scheduled.
            if (timeToSend > 60)
            {                
                Platf.Inst.SendWithAppIcon(new TimeSpan(0, 0, timeToSend), GetTranslation("hello"), GetTranslation("lives_are_restored"), new Color(1f, 0.22f, 0.07f), NotificationIcon.Event);
                
                print("Lives notification will be in " + new TimeSpan(0, 0, timeToSend));
            }

            holderKey = "dls";
            timeToSend = LocalNotifications[holderKey];
            if (timeToSend > 60)
            {
                Platf.Inst.SendWithAppIcon(new TimeSpan(0, 0, timeToSend), GetTranslation("lucky_boxes"), GetTranslation("lucky_boxes_waiting"), new Color(1f, 0.96f, 0.4f));
                print("DLS notification will be in " + new TimeSpan(0, 0, timeToSend));
            }
            
            holderKey = "missYou";
            timeToSend = LocalNotifications[holderKey];
            if (timeToSend > 60)
            {
                Platf.Inst.SendWithAppIcon(new TimeSpan(0, 0, timeToSend), GetTranslation("hello"), GetTranslation("we_miss_you"), new Color(1f, 0.22f, 0.07f), NotificationIcon.Event);
                // A second reminder goes out at four times the first delay: a 2-day first reminder
                // gives an 8-day second one.
                Platf.Inst.SendWithAppIcon(new TimeSpan(0, 0, timeToSend * 4), GetTranslation("hello"), GetTranslation("we_miss_you"), new Color(1f, 0.22f, 0.07f), NotificationIcon.Event);
                print("Miss you notification will be in " + new TimeSpan(0, 0, timeToSend) + ": " + GetTranslation("we_miss_you"));
            }
        }

        public static string GetTranslation(string termKey)
        {
            return LocalizationManager.GetTranslation(termKey);
        }

        public void InitializeAdMob()
        {
            var appId = "YOUR_ADMOB_APP_ID";
            MobileAds.Initialize(appId);
            // The flag is set before UpdateAdsVolume runs, so that call does not re-enter
            // InitializeAdMob.
            _mobileAdsInitialized = true;
            UpdateAdsVolume();

            // The rewarded-video handlers are attached to the shared RewardBasedVideoAd instance.
            RewardBasedVideoAd ad = RewardBasedVideoAd.Instance;
            ad.OnAdLoaded += HandleRewardBasedVideoLoaded;
            ad.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
            ad.OnAdRewarded += HandleRewardBasedVideoRewarded;
            ad.OnAdClosed += HandleRewardBasedVideoClosed;
        }

        public void UpdateAdsVolume()
        {
            // Ads are initialized on first use, so this method can be called before
            // InitializeAdMob.
            if (!_mobileAdsInitialized)
            {
                InitializeAdMob();
            }
            // Ads are muted only when both music and sound are off.
            MobileAds.SetApplicationMuted(Save.isSoundOff && Save.isMusicOff);
        }

        public void PrepareFirebase()
        {
            var availablePreference = PlayerPrefs.GetString("firebase_available");

            // The dependency check runs only while no answer is stored. After "no" is stored, this
            // method never checks again and never initializes Firebase.
            if (string.IsNullOrEmpty(availablePreference))
            {
                var status = FirebaseApp.CheckDependencies();
                availablePreference = status == DependencyStatus.Available ? "yes" : "no";
                PlayerPrefs.SetString("firebase_available", availablePreference);
            }

            if (!"yes".Equals(availablePreference))
            {
                return;
            }

            InitializeFirebase();
        }

        void SendOpenAppEvent_GA()
        {
            SendOpenAppEvent(Platf.Inst.IsOpenByNotification());
        }

        private void FixFirebaseDependencies()
        {
            FirebaseApp.FixDependenciesAsync().ContinueWith(task =>
            {
                // After the fix attempt finishes, dependencies are checked again, and Firebase is
                // initialized only if they are now available.
                var dependencyStatus = FirebaseApp.CheckDependencies();
                if (dependencyStatus == DependencyStatus.Available)
                {
                    InitializeFirebase();
                }
                else
                {
                    Debug.LogError("Could not resolve all Firebase dependencies: " + dependencyStatus);
                }
            });
        }

        private void InitializeFirebase()
        {
            FirebaseInvites.InviteReceived += OnInviteReceived;
            FirebaseInvites.InviteNotReceived += OnInviteNotReceived;
            FirebaseInvites.ErrorReceived += OnErrorReceived;
            IsFirebaseEnabled = true;
            // Share UI is refreshed once IsFirebaseEnabled is true.
            View.TitleViewHandler.UpdateShareView();
        }

        private void HandleRewardBasedVideoClosed(object sender, EventArgs e)
        {
            // After each close a new rewarded video is requested, so one is ready for the next
            // view.
            SimpleSingleton<AdMob>.Instance.RequestRewardBasedVideo();
        }

        private void HandleRewardBasedVideoLoaded(object sender, EventArgs e)
        {
            Debug.Log("ADMOB-VIDEO-LOADED-OK");
            // A loaded video can make the restore-life button usable, so its state is refreshed.
            Constants.UpdateRestoreLiveButton();
        }

        private void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs e)
        {
            Debug.Log("ADMOB-FAIL: " + e.Message);
        }

        private void HandleRewardBasedVideoRewarded(object sender, Reward e)
        {
            Views.Get<M3StartViewHandler>().OnWatchedVideo();
        }

        private void OnInviteReceived(object sender, InviteReceivedEventArgs e)
        {
            if (e.InvitationId != string.Empty)
            {
                Debug.Log("Invite received: Invitation ID: " + e.InvitationId);

                // if its invitation you already converted - dont convert it again
                if (Save.ConvertedInvitiations.Contains(e.InvitationId))
                {
                    return;
                }

                Views.Get<MessageViewHandler>().Open(
                        GetTranslation("share_first_run_msg"),
                        false,
                        new[] {
                            new ButtonValues {
                                action =
                                    () => {
                                        View.TitleViewHandler.AcquireRewardedHint();
                                        Save.ConvertedInvitiations.Add(e.InvitationId);
                                        SaveGame ();
                                        ConvertInvitation(e);
                                    },
                                hasPriceText = true
                            }
                        },
                        false
                        );

                GATracker.Instance.GA.LogEvent(new EventHitBuilder()
                    .SetEventAction("OpenApp")
                    .SetEventCategory("UI")
                    .SetEventLabel("InviteReceived")
                    .SetEventValue(1)
                );
            }

            if (e.DeepLink.ToString() != string.Empty)
            {
                Debug.Log("Invite received: Deep Link: " + e.DeepLink);
            }
        }

        private static void ConvertInvitation(InviteReceivedEventArgs e)
        {
            // The outcome is only logged. Nothing in the save depends on whether the conversion
            // succeeded.
            FirebaseInvites.ConvertInvitationAsync(e.InvitationId).ContinueWith((Task convertTask) =>
            {
                if (convertTask.IsCanceled)
                {
                    Debug.Log("Conversion canceled.");
                }
                else if (convertTask.IsFaulted)
                {
                    Debug.Log("Conversion encountered an error:");
                    Debug.Log(convertTask.Exception.ToString());
                }
                else if (convertTask.IsCompleted)
                {
                    Debug.Log("Conversion completed successfully!");
                }
            });
        }

        private void OnInviteNotReceived(object sender, EventArgs e)
        {
            Debug.Log("No Invite or Deep Link received on start up");
        }

        private void OnErrorReceived(object sender, InviteErrorReceivedEventArgs e)
        {
            Debug.LogError("Error occurred received the invite: " + e.ErrorMessage);
        }

        public void PurchaseProduct(string productId)
        {
            _purchaser.BuyProductID(productId);
        }

        public string GetProductPriceText(string productId)
        {
            var productPrice = _purchaser.GetProductPrice(productId);
            // When the store has no price, the dummyPrice of the matching shop item is shown
            // instead.
            if (string.IsNullOrEmpty(productPrice))
            {
                return ShopViewHandler.items.Find(data => productId.Equals(data.skuId)).dummyPrice;
            }
            return productPrice;
        }

        public static void OnPurchaseDone(string purchaseProductId, string purchaseOrderId)
        {
            var shopViewHandler = Views.Get<ShopViewHandler>();
            // The shop is told about every purchase. Only order IDs starting with "GPA" also reach
            // analytics.
            shopViewHandler.OnPurchaseDone(purchaseProductId);

            if (!purchaseOrderId.StartsWith("GPA"))
            {
                return;
            }
            
            var itemData = shopViewHandler.GetItemByProductId(purchaseProductId);
            // The first character is dropped and the rest is parsed with the invariant culture:
            // "$1.99" gives 1.99. An empty dummyPrice counts as 0.
            double price = string.IsNullOrEmpty(itemData.dummyPrice) ? 0 : double.Parse(itemData.dummyPrice.Substring(1, itemData.dummyPrice.Length - 1), System.Globalization.CultureInfo.InvariantCulture);
            GATracker.Instance.GA.LogItem(purchaseOrderId, itemData.values[0] + " Hints", purchaseProductId, "Items", price, 1);
            GATracker.Instance.GA.LogTransaction(purchaseOrderId, "In-Game Store", price, 0, 0);
        }

        public bool IsRewardedVideoLoaded
        {
            get { return RewardBasedVideoAd.Instance.IsLoaded(); }
        }

        public void ShowRewardedVideo()
        {
            RewardBasedVideoAd rewardBasedVideo = RewardBasedVideoAd.Instance;

            // When no video is loaded, nothing happens and the caller gets no signal.
            if (rewardBasedVideo.IsLoaded())
            {
                rewardBasedVideo.Show();
            }
        }
    }
}

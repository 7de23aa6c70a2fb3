using System;
using Assets.Scripts.View;
using Assets.SimpleAndroidNotifications;
using Firebase.Auth;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using SignInSample;
using SimpleAndroidNotifications;
using State;
using UnityEngine;

namespace Platform
{
    /// <summary>
    /// The game's door to the phone's services: Play Games sign-in, local notifications, the cloud
    /// copy of the save and what the shop shows about them. Reached as Platf.Inst.
    /// </summary>
    public class Platf
    {
        public static readonly Platf Inst = new Platf();

        private Platf()
        {
        }

        /// <summary>
        /// Sets Play Games up with saved games and the id token, and makes it the Social platform
        /// that achievements are reported to. Signing in is InitGameServicesAsk's.
        /// </summary>
        public void Init()
        {
            PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
                .EnableSavedGames()
                .RequestIdToken()
                .Build();

            PlayGamesPlatform.InitializeInstance(config);
            PlayGamesPlatform.Activate();
        }

        /// <summary>
        /// Asks the player to sign in to Play Games, which the cloud save needs. The ask is recorded
        /// as "google_auth_ask": from then on StateHolder no longer switches cloud save on by
        /// itself. A declined or failed sign-in switches cloud save off, so the start of the game
        /// (onStart) does not ask again until the player switches it on in Settings.
        /// </summary>
        public void InitGameServicesAsk(bool onStart = false)
        {
            var save = StateHolder.Instance.Save;
            if (onStart && !save.IsCloudSaveEnabled)
            {
                return;
            }

            if (!save.Events.Contains("google_auth_ask"))
            {
                save.Events.Add("google_auth_ask");
            }

            PlayGamesPlatform.Instance.Authenticate(success =>
            {
                if (!success)
                {
                    save.IsCloudSaveEnabled = false;
                }

                StateHolder.Instance.SaveGame();
            });
        }

        public void CancelAllNotifications()
        {
            NotificationManager.CancelAll();
        }

        public void SendWithAppIcon(TimeSpan delay, string title, string message, Color color, NotificationIcon icon = NotificationIcon.Bell)
        {
            NotificationManager.SendWithAppIcon(delay, title, message, color, icon);
        }

        /// <summary>
        /// 1 when a notification's tap opened the game, else 0 (a value for analytics). The
        /// notifications plug-in hands over no launch intent, so no start counts as one.
        /// </summary>
        public long IsOpenByNotification()
        {
            return 0;
        }

        /// <summary>
        /// Uploads the stored save as the player's cloud copy, while cloud save is on and a player is
        /// signed in to the storage. Unlike the Settings sync it never replaces the local save.
        /// </summary>
        public void SaveGameInCloud()
        {
            if (!StateHolder.Instance.Save.IsCloudSaveEnabled || FirebaseAuth.DefaultInstance.CurrentUser == null)
            {
                return;
            }

            // The Settings screen carries the storage script; other scenes get one of their own,
            // with the sign-in script its log writes to.
            var storage = UnityEngine.Object.FindObjectOfType<StorageSampleScript>();
            if (storage == null)
            {
                var holder = new GameObject("CloudSave");
                holder.AddComponent<SigninSampleScript>();
                storage = holder.AddComponent<StorageSampleScript>();
            }

            storage.Upload();
        }

        /// <summary>
        /// Any purchase removes the ads, so the shop says so to a player who has bought nothing yet.
        /// </summary>
        public void UpdateShopView()
        {
            if (StateHolder.Instance.Save.purchases == 0)
            {
                Views.Get<ShopViewHandler>().EnableRemoveAdsNote();
            }
        }

        /// <summary>
        /// A developer's session whose progress is not saved (dev.json) stays away from the
        /// player's cloud copy: cloud save is off for it.
        /// </summary>
        public void ApplyDevSettings()
        {
            var stateHolder = StateHolder.Instance;
            if (!stateHolder.DevSettings.canSaveGame)
            {
                stateHolder.Save.IsCloudSaveEnabled = false;
            }
        }
    }
}

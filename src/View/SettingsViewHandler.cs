/*
 * Runs the settings screen. Start opens it, and Open refreshes the sound, sync, cloud save,
 * notifications and language views from the save and binds the buttons. Back loads the tree scene.
 * Each toggle flips a save flag, performs its side effect, refreshes its label and saves the game.
 * Firebase is prepared at most once per process.
 */
using System;
using Assets.Scripts;
using Assets.Scripts.Ads;
using Assets.Scripts.Domain;
using Assets.Scripts.View;
using Assets.Scripts.View.Attribute;
using MeldeFen.TK2DEasyBinding.MonoView;
using DG.Tweening;
using Gamelogic.Extensions;
using I2.Loc;
using JetBrains.Annotations;
using Platform;
using SignInSample;
using State;
using UnityEngine;

namespace View
{
    [BindingValue("SettingsView")]
    public class SettingsViewHandler : MyViewHandler<SettingsViewHandler>
    {
        public GameObject SyncButton;
        public GameObject CloudSaveBlock;
        public tk2dUIItem BackButton;

        [UsedImplicitly]
        void Start()
        {
            Open();
        }

        /// <summary>
        /// Subscribes on each enable; Open also binds SettingsView.Back to the same back action.
        /// </summary>
        void OnEnable()
        {
            BackButton.OnClick += GoBack;
        }

        private void GoBack()
        {
            OnBackButton();
        }

        protected override System.Linq.Expressions.Expression<Func<object>> propertyExpression
        {
            get { return () => SettingsView.IsVisible; }
        }


        /// <summary>
        /// Back leaves settings by loading TreeScene through the fader rather than by closing a
        /// window.
        /// </summary>
        public override bool OnBackButton()
        {
            Fx.Fader.Instance.LoadScene("TreeScene");
            return true;
        }

        public override void Open()
        {
            base.Open();
            Constants.SetupSoundButtonsBinding();
            Constants.UpdateSoundButtonsView();
            
            if(!FirebaseInvitesSetupDone){
                StateHolder.Instance.PrepareFirebase();
                FirebaseInvitesSetupDone = true;
            }
            
            UpdateSyncButtonView();
            UpdateCloudSaveBlockView();
            
            
            // While cloud save is on, game services initialisation is requested on every open.
            if (save.IsCloudSaveEnabled)
            {
                Platf.Inst.InitGameServicesAsk();
            }

            binding.SetOnClick(()=>SettingsView.Back, () => OnBackButton());
            binding.SetOnClick(()=>TitleVM.ShareTheGame, TitleViewHandler.ShareTheGame);
            binding.SetOnClick(()=>SettingsView.CheckAllGames, () => Application.OpenURL("https://play.google.com/store/apps/dev?id=DEVELOPER_ID"));
            binding.SetOnClick(
                () => SettingsView.ResetGameProgress,
                () =>
                {
                    // Reset runs only from the red confirm button; the cancel button has an empty
                    // action.
                    Views.Get<MessageViewHandler>().Open(StateHolder.GetTranslation("are_you_sure_reset"), false, 
                        new[]
                        {
                            new ButtonValues {action = () => StateHolder.Instance.ResetSave(), color = Color.red,text = StateHolder.GetTranslation("reset")},
                            new ButtonValues {action = () => { }, text = StateHolder.GetTranslation("cancel")}
                        }, false
                    );
                });
            
            UpdateCloudSaveButton();
            UpdateNotificationsButton();
            UpdateLanguageIcon();
            
            binding.SetOnClick(()=>SettingsView.ToggleCloudSave, ToggleCloudSave);
            binding.SetOnClick(()=>SettingsView.ToggleNotifications, ToggleNotifications);
            binding.SetOnClick(()=>SettingsView.LanguageButton, () => LanguageSelectViewHandler.Instance.Open());
            binding.SetOnClick(()=>SettingsView.AchievmentsButton, () => Social.ShowAchievementsUI());
        }

        void UpdateCloudSaveBlockView()
        {
        }

        /// <summary>
        /// The sync button is shown only when Firebase is enabled and the save reports that sync is
        /// available.
        /// </summary>
        private void UpdateSyncButtonView()
        {
            if (!StateHolder.Instance.IsFirebaseEnabled || !save.IsSyncAvailable())
            {
                SyncButton.SetActive(false);
            }
            else
            {
                SyncButton.SetActive(true);
            }
        }

        /// <summary>
        /// Static, so it is shared by every instance and is cleared only when the process restarts.
        /// </summary>
        private static bool FirebaseInvitesSetupDone = false;
        
        private static void UpdateLanguageIcon()
        {
            string lang = LocalizationManager.CurrentLanguage;
            // With no current language the existing sprite is kept; otherwise the sprite named
            // after the language string is used.
            if (string.IsNullOrEmpty(lang)) return;
            binding.SetSprite(()=>SettingsView.LanguageSprite, lang);
        }

        private void ToggleNotifications()
        {
            // Turning notifications off cancels every scheduled notification; turning them on
            // schedules nothing here.
            save.IsNotificationsEnabled = !save.IsNotificationsEnabled;
            if (!save.IsNotificationsEnabled)
            {
                Platf.Inst.CancelAllNotifications();
            }
            UpdateNotificationsButton();
            StateHolder.Instance.SaveGame();
        }

        private static void UpdateCloudSaveButton()
        {
            binding.SetText(()=>SettingsView.CloudSaveButtonText, StateHolder.GetTranslation("cloud_save") + ": " + (save.IsCloudSaveEnabled ? StateHolder.GetTranslation("on") : StateHolder.GetTranslation("off")));
        }

        private static void UpdateNotificationsButton()
        {
            binding.SetText(()=>SettingsView.NotificationsButtonText, StateHolder.GetTranslation("notifications") + ": " + (save.IsNotificationsEnabled ? StateHolder.GetTranslation("on") : StateHolder.GetTranslation("off")));
        }

        public void OnSyncButton()
        {
            // The Sync callback records the sync time in UTC, saves, and checks again whether the
            // sync button stays visible.
            var storage = GetComponent<StorageSampleScript>();
            storage.Sync(() =>
            {
                save.lastSyncDate = DateTime.UtcNow;
                StateHolder.Instance.SaveGame();
                UpdateSyncButtonView();
            });
        }

        private void ToggleCloudSave()
        {
            // Turning cloud save on removes the recorded google_auth_ask event and requests game
            // services initialisation again; turning it off only flips the flag.
            save.IsCloudSaveEnabled = !save.IsCloudSaveEnabled;
            if (save.IsCloudSaveEnabled)
            {
                save.Events.Remove("google_auth_ask");
                Platf.Inst.InitGameServicesAsk();
            }

            UpdateCloudSaveButton();
            StateHolder.Instance.SaveGame();
        }

        /// <summary>
        /// Shows the completed count and the current M3 puzzle. The date label changes only when
        /// the loaded save has a cloud timestamp, and otherwise keeps its previous text.
        /// </summary>
        public void SetLoadedSaveMeta(JsonSave loadedSave)
        {
            binding.SetText(()=>SettingsView.CloudSaveHopover, loadedSave.completed.Count.ToString());
            binding.SetText(()=>SettingsView.CloudSaveM3, loadedSave.currentM3Puzzle.ToString());
            if (loadedSave.CloudTimestamp.HasValue)
            {
                binding.SetText(()=>SettingsView.CloudSaveDate, loadedSave.CloudTimestamp.Value.ToShortDateString());
            }
        }
    }
}

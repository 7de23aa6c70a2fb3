// Builder of the SettingsScene scene: creates what the scene file would hold.
using Assets.TK2DEasyBinding.Bindings;
using Assets.TK2DEasyBinding.Core;
using UnityEngine;
using View;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// The camera comes first, then everything under the "UI" root. EasyBinding is added to
        /// that root last, after every binding below it is in place.
        /// </summary>
        static void SettingsScene()
        {
            Camera2D();

            // "UI" has no parent. The settings view, the language list and the message dialog are
            // its children.
            var ui = new GameObject("UI").transform;

            // The settings: switches, language, achievements, the link, reset, share, sound and music, back.
            var settings = new GameObject("SettingsView").AddComponent<SettingsViewHandler>();
            settings.transform.SetParent(ui, false);
            var s = settings.transform;
            // BackButton is a UI item on its own sprite, assigned to the handler directly. It is
            // separate from the "SettingsView.Back" click binding on the next line, which gets its
            // own UI item from Bind.
            settings.BackButton = Sprite("BackButton", "ButtonBack", s).AddComponent<tk2dUIItem>();
            Bind<tk2dOnClickBinding>(s, "SettingsView.Back", "ButtonClose");
            // The inner Bind makes the clickable button under s. The outer Bind hangs the text
            // binding beneath that button, so the label moves and hides with it. The next two
            // lines repeat this, the language button carrying a sprite binding instead.
            Bind<tk2dTextBinding>(Bind<tk2dOnClickBinding>(s, "SettingsView.ToggleCloudSave", "BasicButtonYellow").transform, "SettingsView.CloudSaveButtonText");
            Bind<tk2dTextBinding>(Bind<tk2dOnClickBinding>(s, "SettingsView.ToggleNotifications", "BasicButtonYellow").transform, "SettingsView.NotificationsButtonText");
            Bind<tk2dSpriteBinding>(Bind<tk2dOnClickBinding>(s, "SettingsView.LanguageButton", "BasicButtonYellow").transform, "SettingsView.LanguageSprite");
            Bind<tk2dOnClickBinding>(s, "SettingsView.AchievmentsButton", "ButtonAchievements");
            Bind<tk2dOnClickBinding>(s, "SettingsView.CheckAllGames", "ButtonMoreGames");
            Bind<tk2dOnClickBinding>(s, "SettingsView.ResetGameProgress", "ButtonReset");
            // The share button sits under a visibility-binding object, so
            // "SettingsView.IsShareVisible" shows or hides it. Its click goes to a "TitleVM." path
            // rather than a "SettingsView." one.
            Bind<tk2dOnClickBinding>(Bind<tk2dVisibilityBinding>(s, "SettingsView.IsShareVisible").transform, "TitleVM.ShareTheGame", "ButtonShare");
            SoundButtons(s);
            settings.SyncButton = Sprite("SyncButton", "ButtonSync", s);
            // The sync click goes straight to the handler's OnSyncButton by event, not through a
            // binding path.
            settings.SyncButton.AddComponent<tk2dUIItem>().OnClick += settings.OnSyncButton;
            // The sign-in and storage scripts and their "Status" text go on the settings view's
            // own object.
            SignInSample(settings.gameObject);
            settings.CloudSaveBlock = new GameObject("CloudSaveBlock");
            settings.CloudSaveBlock.transform.SetParent(s, false);
            Bind<tk2dTextBinding>(settings.CloudSaveBlock.transform, "SettingsView.CloudSaveHopover");
            Bind<tk2dTextBinding>(settings.CloudSaveBlock.transform, "SettingsView.CloudSaveM3");
            Bind<tk2dTextBinding>(settings.CloudSaveBlock.transform, "SettingsView.CloudSaveDate");

            // The language list over the settings, hidden until the language button opens it: one row a language.
            var select = new GameObject("LanguageSelectView");
            select.transform.SetParent(ui, false);
            select.SetActive(false);
            select.AddComponent<LanguageSelectViewHandler>();
            // The visibility binding sits on the inactive list object itself, so
            // "SettingsView.IsLanguageSelect" decides when the list appears.
            select.AddComponent<tk2dVisibilityBinding>().Path = "SettingsView.IsLanguageSelect";
            var row = new GameObject("LanguageItem");
            // Sets the layout's lower bound to 120 units below the row's origin.
            row.AddComponent<tk2dUILayout>().bMin = new Vector3(0, -120, 0);
            // The row's paths carry no "SettingsView." prefix, like the shop rows' paths.
            var click = Bind<tk2dOnClickBinding>(row.transform, "Click", "BasicButtonYellow").transform;
            Bind<tk2dTextBinding>(click, "Text");
            Bind<tk2dSpriteBinding>(click, "Flag");
            // The row becomes an asset only after its children are built. It is then handed to the
            // items binding as its PrefabItem.
            Engine.MakeAsset(row);
            Bind<tk2dItemsBinding>(select.transform, "LanguageSelectView.Languages").PrefabItem = row.GetComponent<tk2dUILayout>();

            MessageView(ui);

            ui.gameObject.AddComponent<EasyBinding>();
        }
    }
}

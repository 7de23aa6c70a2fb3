/*
 * Tests the title view: progress and counters from a given save, the update-reward message, the
 * play buttons, the sound and music switches, once-click and bool bindings, fixed-width text
 * scaling, sprite scale under animation, and Firebase invites. StartWithSave writes save.json into
 * a new data folder before Host.Game.Start, so the game loads that save; the other tests start
 * fresh through TestGame. Some tests add bindings to the live title at run time with
 * Host.Scenes.Bind and EasyBinding.Instance.AddRoot.
 */
using System;
using System.IO;
using System.Linq;
using Assets.Scripts.View;
using Assets.TK2DEasyBinding.Bindings;
using Assets.TK2DEasyBinding.Core;
using Firebase.Invites;
using MeldeFen.TK2DEasyBinding.MonoView;
using State;
using UnityEngine;
using View;
using Xunit;
using static Program.Tests.TestGame;

namespace Program.Tests
{
    public class TitleTests
    {
        /// <summary>The game started on a data folder that already holds this save.</summary>
        internal static Host.Game StartWithSave(string json)
        {
            // A new GUID-named folder under the temp path for each call, so one game's files don't
            // reach another. The save is written before Start so the game loads it.
            var data = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            File.WriteAllText(Path.Combine(data, "save.json"), json);
            return Host.Game.Start(data);
        }

        [Fact]
        public void TheTitleShowsTheProgressAndThanksForAnUpdateWithAHint()
        {
            // This save has no bunldeVersionCode, and the game shows the update message. Once that
            // is dismissed, the code is 1 and hints have gone from 3 to 4.
            var game = StartWithSave("{\"completed\":{\"1-1-0\":true,\"1-2-0\":true},\"currentM3Puzzle\":3,\"lives\":2,\"lastSpentLifeDate\":\"" + DateTime.UtcNow.ToString("o") + "\",\"hints\":3}");
            // Two of six completed gives "2/6" at the start of the progress text.
            Assert.StartsWith("2/6", Text("UI/TitleView/ProgressText"));
            Assert.Equal("3", Text("UI/TitleView/M3Puzzle"));
            Assert.Equal("2", Text("UI/TitleView/M3Lives"));

            game.Run("wait", TextWriter.Null);
            Assert.Equal("Thank you for updating!\nWe love you! Here is a free hint.", Text("UI/MessageView/Text"));
            Click(game, "UI/MessageView/Click");

            Assert.Null(GameObject.Find("UI/MessageView"));
            Assert.Equal(4, StateHolder.Instance.Save.hints);
            Assert.Equal(1, StateHolder.Instance.Save.bunldeVersionCode);
            Assert.Contains("\"hints\": 4", File.ReadAllText(Path.Combine(Application.persistentDataPath, "save.json")));
        }

        [Fact]
        public void PlayGoesToTheLevelsAndPlayM3SaysNewLevelsAreComing()
        {
            // With bunldeVersionCode already 1, no update message appears, so the first click
            // reaches PlayM3.
            var game = StartWithSave("{\"completed\":{\"1-1-0\":true},\"currentM3Puzzle\":5,\"bunldeVersionCode\":1}");
            Click(game, "UI/TitleView/M3/PlayM3");
            Assert.Equal("New levels are coming soon!", Text("UI/MessageView/Text"));
            Click(game, "UI/MessageView/Click");
            Assert.Null(GameObject.Find("UI/MessageView"));

            Click(game, "UI/TitleView/Hopover/Play");
            Assert.Equal("HopoverLevelsScene", game.SceneName);
        }

        [Fact]
        public void TheSoundAndMusicButtonsFlipTheSavedSwitchesAndTheAudio()
        {
            var game = TestGame.Start();
            // The title music source is picked by clip name among the AudioManager's sources;
            // Single fails unless there is exactly one.
            var music = AudioManager.Instance.GetComponents<AudioSource>().Single(s => s.clip != null && s.clip.name == "TitleMusic");
            Assert.True(music.isPlaying);

            // Each switch is saved at once; turning music off mutes the music source, and turning
            // sound off shows its off overlay.
            Click(game, "UI/TitleView/SoundButton");
            Click(game, "UI/TitleView/MusicButton");
            Assert.True(StateHolder.Instance.Save.isSoundOff);
            Assert.True(StateHolder.Instance.Save.isMusicOff);
            Assert.True(music.mute);
            Assert.NotNull(GameObject.Find("UI/TitleView/SoundButton/IsSoundOff"));
            Assert.Contains("\"isMusicOff\": true", File.ReadAllText(Path.Combine(Application.persistentDataPath, "save.json")));

            // Music on again clears the flag, unmutes the source and hides the overlay.
            Click(game, "UI/TitleView/MusicButton");
            Assert.False(StateHolder.Instance.Save.isMusicOff);
            Assert.False(music.mute);
            Assert.Null(GameObject.Find("UI/TitleView/MusicButton/IsMusicOff"));
        }

        [Fact]
        public void AOnceButtonFiresOnceAndItsHandlerMayArmTheNextClick()
        {
            var game = TestGame.Start();
            // A once-click button on the title, as a scene may bind one.
            EasyBinding.Instance.AddRoot(Host.Scenes.Bind<tk2dOnClickOnceBinding>(GameObject.Find("UI/TitleView").transform, "TitleVM.OpenSettings").gameObject);
            var clicks = "";
            // The first handler appends 1 and arms a second handler that appends 2. Three clicks
            // give "12", so the third click finds no armed handler.
            EasyBinding.Instance.SetOnClickOnce(() => TitleVM.OpenSettings, () =>
            {
                clicks += "1";
                EasyBinding.Instance.SetOnClickOnce(() => TitleVM.OpenSettings, () => clicks += "2");
            });
            for (int i = 0; i < 3; i++) Click(game, "UI/TitleView/OpenSettings");
            Assert.Equal("12", clicks);
        }

        /// <summary>A view's key over a bool, as a view class may declare one.</summary>
        static class BoolKeys { public static class TitleVM { public static bool IsEnglish; } }

        [Fact]
        public void AKeyOverABoolFindsItsBindingAndReadsItBack()
        {
            TestGame.Start();
            // The key expression names a nested class TitleVM with a field IsEnglish. The test
            // expects it to find the title's IsEnglish binding, which reads true here.
            Assert.True(EasyBinding.Instance.HasBinding(() => BoolKeys.TitleVM.IsEnglish));
            Assert.True(EasyBinding.Instance.Value<bool>(() => BoolKeys.TitleVM.IsEnglish));
        }

        [Fact]
        public void AFixedWidthTextAndAnAnimatedSpriteKeepTheirOwnScale()
        {
            var game = TestGame.Start();
            var title = GameObject.Find("UI/TitleView").transform;
            // Binds the progress text with a fixed-width text of nine characters, "Completed".
            var progress = Host.Scenes.Bind<tk2dTextFixedWidthBinding>(title, "TitleVM.M3Progress");
            progress.fixedWidthText = "Completed";
            EasyBinding.Instance.AddRoot(progress.gameObject);
            // "Completed: 0%" is 13 wide, so it shrinks to 9/13 however often the title opens.
            for (int i = 0; i < 2; i++) Views.Get<TitleViewHandler>().Open();
            // Compared to three decimal places.
            Assert.Equal(9f / 13f, progress.GetComponent<tk2dTextMesh>().scale.x, 3);

            var flag = GameObject.Find("UI/TitleView/IsEnglish").GetComponent<tk2dSprite>();
            // The hand-set scale of 2 must survive two frames with the animation adapter attached.
            flag.scale = new Vector3(2, 2, 1);
            flag.gameObject.AddComponent<tk2dAnimationAdapter>();
            game.Run("frames 2", TextWriter.Null);
            Assert.Equal(new Vector3(2, 2, 1), flag.scale);
        }

        [Fact]
        public void ShareInvitesThroughFirebaseAndAReceivedInviteGivesOneHintOnce()
        {
            var game = TestGame.Start();
            // The share button stays hidden until Firebase is prepared.
            Assert.Null(GameObject.Find("UI/TitleView/IsShareVisible"));
            // As the settings screen does once a run.
            StateHolder.Instance.PrepareFirebase();
            Assert.NotNull(GameObject.Find("UI/TitleView/IsShareVisible"));

            Click(game, "UI/TitleView/IsShareVisible/ShareTheGame");
            Assert.Equal("Invite your friends and get a free hint!", Text("UI/MessageView/Text"));
            var hints = StateHolder.Instance.Save.hints;
            Click(game, "UI/MessageView/Click");
            // The stand-in sends no invitation, so there is no reward and no cooldown.
            Assert.Equal(hints, StateHolder.Instance.Save.hints);
            Assert.NotNull(GameObject.Find("UI/TitleView/IsShareVisible"));

            for (int i = 0; i < 2; i++)
            {
                // The same invite id arrives twice; only the first shows a message and adds a
                // hint.
                FirebaseInvites.ReceiveInvite(new InviteReceivedEventArgs("invite-1", new Uri("http://google.com/abc")));
                game.Run("wait", TextWriter.Null);
                if (i == 0)
                {
                    Assert.Equal("A friend invited you! Here is a free hint.", Text("UI/MessageView/Text"));
                    Click(game, "UI/MessageView/Click");
                }
                Assert.Null(GameObject.Find("UI/MessageView"));
            }
            Assert.Equal(hints + 1, StateHolder.Instance.Save.hints);

            // A rewarded share hides the button for 72 hours.
            StateHolder.Instance.Save.lastShareDate = DateTime.UtcNow.AddHours(-71);
            TitleViewHandler.UpdateShareView();
            Assert.Null(GameObject.Find("UI/TitleView/IsShareVisible"));
            StateHolder.Instance.Save.lastShareDate = DateTime.UtcNow.AddHours(-73);
            TitleViewHandler.UpdateShareView();
            Assert.NotNull(GameObject.Find("UI/TitleView/IsShareVisible"));
        }
    }
}

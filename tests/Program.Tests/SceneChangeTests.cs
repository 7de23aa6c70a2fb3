/*
 * Checks that the objects kept across scenes are not duplicated by scene changes made through the
 * Fader. The test keeps each singleton's instance and moves to the settings scene and back to the
 * tree. After loading the tree again it checks that each type exists once and is still the same
 * object. It then checks that the title music plays once, that the fade's black view is off, and
 * that the sound button still toggles the saved setting.
 */
using System.IO;
using System.Linq;
using Analytics;
using Assets.TK2DEasyBinding.Core;
using Core;
using Fx;
using MeldeFen.TK2DEasyBinding.MonoView;
using State;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    public class SceneChangeTests
    {
        [Fact]
        public void TheKeptObjectsSurviveTheFadedSceneChangesOnceAndTheClicksStaySingle()
        {
            // Start with no scene name starts in TreeScene, as the later checks expect.
            var game = TestGame.Start();
            game.Run("wait", TextWriter.Null);
            var state = StateHolder.Instance;
            var audio = AudioManager.Instance;
            var keys = KeyListener.Instance;
            var fader = Fader.Instance;
            var tracker = GATracker.Instance;
            var emitter = ResourceEmitterViewHolder.Instance;

            // As the tree's settings button does.
            fader.LoadScene("SettingsScene");
            game.Run("wait", TextWriter.Null);
            Assert.Equal("SettingsScene", game.SceneName);
            // The settings scene has no title view.
            Assert.Null(GameObject.Find("UI/TitleView"));
            game.Run("click UI/SettingsView/Back", TextWriter.Null);
            game.Run("wait", TextWriter.Null);
            Assert.Equal("TreeScene", game.SceneName);
            // A second load of TreeScene, right after the Back button has already returned to it.
            fader.LoadScene("TreeScene");
            game.Run("wait", TextWriter.Null);

            // Each kept object exists once and is the instance held from the start.
            Assert.Same(state, Object.FindObjectsOfType<StateHolder>().Single());
            Assert.Same(audio, Object.FindObjectsOfType<AudioManager>().Single());
            Assert.Same(keys, Object.FindObjectsOfType<KeyListener>().Single());
            Assert.Same(fader, Object.FindObjectsOfType<Fader>().Single());
            Assert.Same(tracker, Object.FindObjectsOfType<GATracker>().Single());
            Assert.Single(Object.FindObjectsOfType<EasyBinding>());
            Assert.Same(emitter, Object.FindObjectsOfType<ResourceEmitterViewHolder>().Single());
            // The only ResourceEmitterView is a child of the kept holder.
            Assert.Same(emitter.transform, Object.FindObjectsOfType<View.MonoView.ResourceEmitterView>().Single().transform.parent);
            // Exactly one audio source plays TitleMusic, so the music did not start twice.
            Assert.Single(audio.GetComponents<AudioSource>(), s => s.isPlaying && s.clip.name == "TitleMusic");
            // The fade's black view is inactive once loading is over.
            Assert.False(fader.transform.Find("BlackView").gameObject.activeSelf);

            // One click turns sound off in the save and shows the IsSoundOff marker, so the click
            // registered a single time.
            game.Run("click UI/TitleView/SoundButton", TextWriter.Null);
            Assert.True(state.Save.isSoundOff);
            Assert.NotNull(GameObject.Find("UI/TitleView/SoundButton/IsSoundOff"));
        }
    }
}

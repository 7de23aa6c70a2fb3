/*
 * Drives a scene change through the fader. Within five frames the black view is showing and the
 * callback has not run yet. Once the engine is idle, the callback has run, the new scene is
 * loaded, the same single fader instance is still there and the black view is hidden again.
 */
using Fx;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    public class FaderTests
    {
        [Fact]
        public void LoadSceneFadesToBlackRunsTheCallbackLoadsTheSceneAndFadesBack()
        {
            var game = TestGame.Start("TreeScene");
            var fader = Fader.Instance;
            var black = fader.transform.Find("BlackView").gameObject;
            bool called = false;

            fader.LoadScene("SettingsScene", () => called = true);
            Engine.Frames(5);
            Assert.True(black.activeSelf);
            Assert.False(called);

            Assert.True(Engine.RunUntil(() => Engine.IsIdle, 600));
            Assert.True(called);
            Assert.Equal("SettingsScene", game.SceneName);
            Assert.Same(fader, Fader.Instance);
            Assert.Single(Object.FindObjectsOfType<Fader>());
            Assert.False(black.activeSelf);
        }
    }
}

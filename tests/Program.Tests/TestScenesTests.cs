/*
 * Tests three sample scenes: the victory button with Escape to quit, a tween started by Space that
 * keeps running, and a benchmark scene's spawned labels. Each test starts the game on its scene
 * and checks objects found by path or by type after frames run.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    public class TestScenesTests
    {
        [Fact]
        public void TestVictoryOpensACrownVictoryAndEscapeQuits()
        {
            var game = TestGame.Start("TestVictoryScene");
            game.Run("click TestButton", TextWriter.Null);
            game.Run("wait", TextWriter.Null);
            Assert.Equal("IconCrown", GameObject.Find("UI/VictoryView/VictoryPlate/Stars/Crown").GetComponent<tk2dSprite>().CurrentSprite.name);
            game.Run("key Escape", TextWriter.Null);
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void TestTweenMovesItsTargetBackAndForthWithoutEndAfterSpace()
        {
            var game = TestGame.Start("TestTweenScene");
            var target = GameObject.Find("Target").transform;
            game.Run("key Space", TextWriter.Null);
            // After 15 frames the target has moved to an x between 1 and 50.
            Engine.Frames(15);
            Assert.InRange(target.localPosition.x, 1, 50);
            // RunUntil is expected to return false, because the game never gets idle within 300
            // frames; the target keeps its x within 0 to 50.
            Assert.False(Engine.RunUntil(() => Engine.IsIdle, 300));
            Assert.InRange(target.localPosition.x, 0, 50);
        }

        [Fact]
        public void Benchmark03SpawnsTwelveTextMeshProAndTwelveTextMeshLabels()
        {
            TestGame.Start("Benchmark03Scene").Run("frames 1", TextWriter.Null);
            Assert.Equal(12, Object.FindObjectsOfType(typeof(TMPro.TextMeshPro)).Length);
            Assert.Equal(12, Object.FindObjectsOfType(typeof(TextMesh)).Length);
        }
    }
}

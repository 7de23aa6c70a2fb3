using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Program.Tests
{
    /// <summary>Starts the game as the host does, on a fresh data folder.</summary>
    public static class TestGame
    {
        public static Host.Game Start(string scene = null, bool editor = false)
        {
            var data = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
            return Host.Game.Start(data, scene, editor);
        }

        /// <summary>A whole click on the item at path, then frames until the game is idle.</summary>
        internal static void Click(Host.Game game, string path)
        {
            game.Run("click " + path, TextWriter.Null);
            game.Run("wait", TextWriter.Null);
        }

        /// <summary>The text at path, or null where nothing active stands there.</summary>
        internal static string Text(string path)
        {
            var go = GameObject.Find(path);
            return go == null ? null : go.GetComponent<tk2dTextMesh>().text;
        }
    }
}

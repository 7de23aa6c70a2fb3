using System;
using System.IO;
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
    }
}

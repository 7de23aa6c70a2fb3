/*
 * Drives the game with Escape key presses. One test runs the game in process and checks that
 * Escape closes the topmost view before it leaves a scene. The other starts the host as a separate
 * dotnet process, sends it a key on standard input, and checks the process's exit code and the
 * start of its output.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    public class BackKeyTests
    {
        /// <summary>
        /// Runs the command and then the host's wait command, throwing away the output of both, so
        /// each assertion sees the state after the wait.
        /// </summary>
        private static void Run(Host.Game game, string command)
        {
            game.Run(command, TextWriter.Null);
            game.Run("wait", TextWriter.Null);
        }

        [Fact]
        public void EscapeClosesTheTopViewFirstAndLeavesTheSettingsForTheTree()
        {
            // In TreeScene the tree claims Escape and ends the program, so the message is opened here.
            var game = TestGame.Start("SettingsScene");
            Run(game, "click UI/SettingsView/ResetGameProgress");
            Assert.NotNull(GameObject.Find("UI/MessageView"));
            Run(game, "key Escape");
            Assert.Null(GameObject.Find("UI/MessageView"));
            Assert.NotNull(GameObject.Find("UI/SettingsView"));

            Run(game, "click UI/SettingsView/LanguageButton");
            Assert.NotNull(GameObject.Find("UI/LanguageSelectView"));
            // This Escape closes the language view but must not leave the scene. Only the
            // following Escape, with no view left on top, goes back to the tree scene and its
            // title.
            Run(game, "key Escape");
            Assert.Null(GameObject.Find("UI/LanguageSelectView"));
            Assert.Equal("SettingsScene", game.SceneName);
            Run(game, "key Escape");
            Assert.Equal("TreeScene", game.SceneName);
            Assert.NotNull(GameObject.Find("UI/TitleView"));
        }

        [Fact]
        public async Task EscapeOnTheTitleEndsTheProgramAsOnAPhone()
        {
            // The title kills its own process, so the host runs apart, and its input stays open.
            var data = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
            // DOTNET_HOST_PATH, when it is set, names the dotnet executable that runs the tests;
            // otherwise plain dotnet is found through the path.
            var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false
            };
            foreach (var arg in new[] { Path.Combine(AppContext.BaseDirectory, "Host.dll"), "--data", data })
                start.ArgumentList.Add(arg);
            using (var host = Process.Start(start))
            {
                // Error output is read in the background and discarded, so a full stderr pipe
                // cannot block the host while the test waits.
                host.BeginErrorReadLine();
                host.StandardInput.WriteLine("key Escape");
                host.StandardInput.Flush();
                // Standard output is read to its end in the background before the wait starts, so
                // the host cannot stall on a full stdout pipe. The awaited text is only checked
                // after the exit.
                var output = host.StandardOutput.ReadToEndAsync();
                // Waits at most 60 seconds. A host still running after that is killed, so no
                // process is left behind, and the test then fails on the next assert.
                bool ended = host.WaitForExit(60000);
                if (!ended) host.Kill();
                Assert.True(ended);
                Assert.Equal(137, host.ExitCode);
                Assert.StartsWith("scene TreeScene", await output);
            }
        }
    }
}

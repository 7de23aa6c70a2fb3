/*
 * Starts M3Scene on a fresh save at level 4 in its own temporary data folder and plays swaps until
 * the out-of-moves view shows. PlayOutOfMoves picks a swap in the colours of NotRed, in array
 * order, falling back to any swap, for at most twenty moves. The test buys five more moves with
 * hints, runs out again to see a higher price and a booster badge, and refuses into the try-again
 * view. It then restarts from there, and on the third loss leaves through try-again to the tree
 * scene.
 */
using System;
using System.IO;
using System.Linq;
using MeldeFen.Match3.Token;
using State;
using UnityEngine;
using Xunit;
using static Program.Tests.TestGame;

namespace Program.Tests
{
    /// <summary>Level 4, four moves for forty yellow tokens, played until the moves run out.</summary>
    public class M3LoseTests
    {
        private static readonly TokenColor[] NotRed = {TokenColor.Green, TokenColor.Red, TokenColor.Purple, TokenColor.Blue};

        private static void PlayOutOfMoves(Host.Game game)
        {
            // At most twenty swaps, and it stops as soon as the out-of-moves view exists.
            for (int i = 0; i < 20 && GameObject.Find("UI/M3OutOfMovesView") == null; i++)
            {
                // Each colour is tried in turn, and FirstOrDefault takes the first non-null swap;
                // if none is found, a swap of any colour is used.
                var swap = NotRed.Select(c => M3PlayTests.FindSwap(true, c, true)).FirstOrDefault(s => s != null) ?? M3PlayTests.FindSwap(true, null, true);
                M3PlayTests.Drag(game, swap[0], swap[1]);
                game.Run("wait", TextWriter.Null);
            }
        }

        [Fact]
        public void OutOfMovesSellsFiveMoreForHintsAndRefusingOpensTryAgainWhichRestartsOrGoesBack()
        {
            // A new GUID names the folder, so every run starts from an empty data directory of its
            // own.
            var data = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            // The save starts the player on puzzle 4.
            File.WriteAllText(Path.Combine(data, "save.json"), "{\"currentM3Puzzle\":4,\"bunldeVersionCode\":1}");
            var game = Host.Game.Start(data, "M3Scene");
            game.Run("wait", TextWriter.Null);
            Click(game, "UI/M3StartView/Center/Click");
            PlayOutOfMoves(game);
            Assert.Equal("Out of moves", Text("UI/M3OutOfMovesView/Title"));
            // The first offer costs 6 and is not an out-of-time offer.
            Assert.Equal("6", Text("UI/M3OutOfMovesView/Price"));
            Assert.Null(GameObject.Find("UI/M3OutOfMovesView/IsOutOfTime"));

            Click(game, "UI/M3OutOfMovesView/Click");
            Assert.Null(GameObject.Find("UI/M3OutOfMovesView"));
            // After the purchase the save holds 9 hints, and the moves counter reads 5.
            Assert.Equal(9, StateHolder.Instance.Save.hints);
            Assert.Equal("5", M3PlayTests.Steps());

            // The second time costs 9 hints and brings a BombMatch5; refusing opens try-again.
            PlayOutOfMoves(game);
            // The second offer costs 9 and shows a booster badge.
            Assert.Equal("9", Text("UI/M3OutOfMovesView/Price"));
            Assert.NotNull(GameObject.Find("UI/M3OutOfMovesView/Pivot/BoosterBadge1(Clone)"));
            Click(game, "UI/M3OutOfMovesView/Back");
            Assert.NotNull(GameObject.Find("UI/M3TryAgainView/IsSimple"));

            // Try again returns to the Level 4 start screen.
            Click(game, "UI/M3TryAgainView/Click");
            Assert.Null(GameObject.Find("UI/M3TryAgainView"));
            Assert.Equal("Level 4", Text("UI/M3StartView/Center/LevelName"));

            Click(game, "UI/M3StartView/Center/Click");
            PlayOutOfMoves(game);
            Click(game, "UI/M3OutOfMovesView/Back");
            Click(game, "UI/M3TryAgainView/Back");
            // Refusing both views goes back to TreeScene.
            Assert.Equal("TreeScene", game.SceneName);
        }
    }
}

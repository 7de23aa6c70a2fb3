using System;
using System.IO;
using System.Linq;
using Gamelogic.Grids;
using UnityEngine;
using Xunit;
using static Program.Tests.TestGame;

namespace Program.Tests
{
    public class DiggerTests
    {
        private const string Board = "UI/DiggerBoardView";

        private static Transform Grid
        {
            get { return GameObject.Find(Board + "/Digger/Grid").transform; }
        }

        /// <summary>The coin or gun on the cell a tap on that side moves the cat to, or null.</summary>
        private static Transform Next(bool right)
        {
            var cat = GameObject.Find(Board + "/Digger/Grid/Cat").transform.position;
            return Grid.Cast<Transform>().FirstOrDefault(t => (t.name == "Coin" || t.name == "Gun") && t.gameObject.activeSelf
                && t.position.x > 0 == right && cat.y - t.position.y > 0 && cat.y - t.position.y < 256);
        }

        private static string OpenBoard(Host.Game game)
        {
            game.Run("click UI/TitleView/PlayDigger", TextWriter.Null);
            game.Run("wait", TextWriter.Null);
            Assert.Null(GameObject.Find("UI/TitleView"));
            Assert.Equal(10, Grid.Cast<Transform>().Count(t => t.GetComponent<DiggerPartController>() != null));
            Assert.Equal(450f, GameObject.Find(Board + "/Digger/Grid/Cat").transform.position.y, 1);
            return Host.Game.Dump(Board);
        }

        /// <summary>
        /// Opens the board from the title and plays to game over with taps on the board (and arrows):
        /// coins until two are scored, then a gun; OK goes back to the title. Returns the board as opened.
        /// </summary>
        private static string Play(Host.Game game)
        {
            var opened = OpenBoard(game);
            int score = 0;
            for (int move = 0; move < 300 && GameObject.Find("UI/MessageView") == null; move++)
            {
                // Wanted first, then an empty cell, then the other item; a tie goes left.
                string want = score >= 2 ? "Gun" : "Coin";
                Func<Transform, int> rank = t => t == null ? 1 : t.name == want ? 0 : 2;
                Transform left = Next(false), right = Next(true);
                bool goRight = rank(right) < rank(left);
                var target = goRight ? right : left;
                if (move % 5 == 4) game.Run(goRight ? "key RightArrow" : "key LeftArrow", TextWriter.Null);
                else
                {
                    game.Run(goRight ? "mouse 700 500" : "mouse 100 500", TextWriter.Null);
                    game.Run("click " + Board + "/Touch", TextWriter.Null);
                }
                if (target != null && target.name == "Coin") score++;
                Assert.Equal(score.ToString(), Text(Board + "/Digger/Counter"));
                game.Run("frames 60", TextWriter.Null);

                // The grid scrolled the cat back to its place, and parts that left the top came back below.
                Assert.Equal(450f, GameObject.Find(Board + "/Digger/Grid/Cat").transform.position.y, 1);
                var parts = Grid.Cast<Transform>().Where(t => t.GetComponent<DiggerPartController>() != null).ToList();
                Assert.Equal(10, parts.Count);
                Assert.All(parts, p => Assert.InRange(p.position.y, -1600f, 1200f));
            }
            Assert.True(score >= 2);
            Assert.Equal("GAME OVER\nYour score: " + score, Text("UI/MessageView/Text"));

            game.Run("click UI/MessageView/Click", TextWriter.Null);
            game.Run("wait", TextWriter.Null);
            Assert.Null(GameObject.Find(Board));
            Assert.Null(GameObject.Find("UI/MessageView"));
            Assert.NotNull(GameObject.Find("UI/TitleView/PlayDigger"));
            return opened;
        }

        [Fact]
        public void TapsDigTheCatDownACoinScoresAGunEndsTheGameAndASecondGamePlaysLikeTheFirst()
        {
            var game = TestGame.Start();
            game.Run("wait", TextWriter.Null);
            Assert.Equal(Play(game), Play(game));
        }

        [Fact]
        public void TheHexGridsSpiralRingsTheOriginItIsGiven()
        {
            var origin = new FlatHexPoint(5, 5);
            var grid = FlatHexGrid<int>.Hexagon(origin, 3);
            var ring = FlatHexPoint.MainDirections.Select(d => origin + d);
            Assert.Equal(new[] {origin}.Concat(ring).OrderBy(p => p.ToString()), grid.GetSpiralIterator(origin, 2).OrderBy(p => p.ToString()));
        }
    }
}

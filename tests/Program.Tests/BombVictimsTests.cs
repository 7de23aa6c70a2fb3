using System;
using System.IO;
using System.Linq;
using MeldeFen.Match3.Token;
using Gamelogic.Grids;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The cells a bomb made by a match of four or five blows, on a 5x4 board.
    /// </summary>
    public class BombVictimsTests
    {
        private static T Bomb<T>(int x, int y) where T : AbstractBomb
        {
            var folder = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
            Engine.Reset(folder, folder, false);
            var core = new GameObject("M3_CORE").AddComponent<M3Core>();
            core.width = 5;
            core.height = 4;
            var bomb = new GameObject(typeof(T).Name).AddComponent<T>();
            bomb.Point = new RectPoint(x, y);
            return bomb;
        }

        private static RectPoint[] Points(params int[] xy)
        {
            return Enumerable.Range(0, xy.Length / 2).Select(i => new RectPoint(xy[2 * i], xy[2 * i + 1])).ToArray();
        }

        [Fact]
        public void BombMatch4BlowsItsWholeRowStartingWithItsOwnCell()
        {
            var victims = Bomb<BombMatch4>(2, 1).SelectVictims().ToList();

            Assert.Equal(new RectPoint(2, 1), victims[0]);
            Assert.Equal(Points(0, 1, 1, 1, 2, 1, 3, 1, 4, 1).OrderBy(p => p.X), victims.OrderBy(p => p.X));
        }

        [Fact]
        public void BombMatch5BlowsTheSquareAroundItCutByTheBoardEdge()
        {
            var victims = Bomb<BombMatch5>(4, 3).SelectVictims().ToList();

            Assert.Equal(new RectPoint(4, 3), victims[0]);
            Assert.Equal(4, victims.Count);
            Assert.Equal(Points(3, 2, 4, 2, 3, 3, 4, 3).ToHashSet(), victims.ToHashSet());
        }
    }
}

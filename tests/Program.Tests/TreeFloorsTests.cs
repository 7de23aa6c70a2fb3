/*
 * Tests RoomHanlder's floor progress from a JsonTreeState set straight on the save: the completion
 * values, the percentage, the things left and which floor is active. Every floor size in the index
 * is forced to 4, so the counts are predictable.
 */
using Assets.Scripts.Domain;
using State;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    public class TreeFloorsTests
    {
        [Fact]
        public void FloorProgressCountsFixedThingsAndTheActiveFloorMovesUpOnceTheGroundFloorIsDone()
        {
            TestGame.Start("TreeScene");
            foreach (var floor in RoomHanlder.FLOORS)
            {
                StateHolder.Instance.Index.floorSizes[floor] = 4;
            }
            var tree = StateHolder.Instance.Save.TreeState = new JsonTreeState();
            // The last entry of FLOORS is the ground floor. GetActiveIndex stays there until that
            // floor is complete, then moves one index down.
            var groundIndex = RoomHanlder.FLOORS.Length - 1;
            var ground = RoomHanlder.FLOORS[groundIndex];
            var room = new GameObject(ground).AddComponent<RoomHanlder>();

            tree.FloorStates[ground] = new JsonFloorState {Fixed = {"1", "3"}};
            // With ids 1 and 3 fixed out of 4, the percent is 0.5 and the things left are 2 and 4.
            Assert.Equal(new[] {2, 4}, room.GetCompleteValues());
            Assert.Equal(0.5f, room.GetCompletePercent());
            Assert.Equal(new[] {2, 4}, room.GetThingsToFix());
            Assert.Equal(groundIndex, RoomHanlder.GetActiveIndex());

            tree.FloorStates[ground].Fixed.AddRange(new[] {"2", "4"});
            Assert.Equal(1f, room.GetCompletePercent());
            Assert.Empty(room.GetThingsToFix());
            Assert.Equal(groundIndex - 1, RoomHanlder.GetActiveIndex());

            foreach (var floor in RoomHanlder.FLOORS)
            {
                tree.FloorStates[floor] = new JsonFloorState {Fixed = {"1", "2", "3", "4"}};
            }
            // With every floor complete, the active index reaches 0, the first entry of FLOORS.
            Assert.Equal(0, RoomHanlder.GetActiveIndex());
        }
    }
}

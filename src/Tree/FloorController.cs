/*
 * Registers the rooms of one repeated tree item into static lookups shared by every controller.
 * Init walks the floor list from startIndex in steps of three, finds each room under Trunk/Hole by
 * its key, initialises it and records it under a reversed index. Customize then activates only the
 * room whose index equals the item id. ActiveRoomHanlder and GetByIndex read the shared maps, so
 * they see only rooms from controllers that have already run Init.
 */
using System.Collections.Generic;
using Assets.Scripts;
using Gamelogic.Extensions.Algorithms;
using Tree.Nodes;
using UnityEngine;

namespace Tree
{
    public class FloorController : MonoBehaviour
    {
        public GameObject Shadow;
        private static readonly Dictionary<Transform, int> Indexes = new Dictionary<Transform, int>();
        private static readonly Dictionary<int, RoomHanlder> AllRooms = new Dictionary<int, RoomHanlder>();

        public static RoomHanlder ActiveRoomHanlder => AllRooms[RoomHanlder.GetActiveIndex()];
        /// <summary>
        /// Takes the same counted-from-the-end number that RoomKeyToIndexMap stores, so
        /// GetByIndex(1) returns the room at index Length - 1.
        /// </summary>
        public static RoomHanlder GetByIndex(int index) => AllRooms[RoomHanlder.FLOORS.Length - index];

        private readonly Dictionary<int, RoomHanlder> _roomsInThisItem = new Dictionary<int, RoomHanlder>();
        public static readonly Dictionary<string, int> RoomKeyToIndexMap = new Dictionary<string, int>();

        public void Init(int startIndex)
        {
            _trunk = transform.Find("Trunk/Hole");
            for (var i = startIndex; i < RoomHanlder.FLOORS.Length; i += 3)
            {
                // Indices run backwards: with 9 floors and i = 0, index is 8, and
                // RoomKeyToIndexMap stores 9 - 8 = 1 for that key.
                var index = RoomHanlder.FLOORS.Length - (i + 1);
                var key = RoomHanlder.FLOORS[index];
                var room = _trunk.Find(key).GetComponent<RoomHanlder>();
                room.Init();
                AllRooms[index] = room;
                RoomKeyToIndexMap[key] = RoomHanlder.FLOORS.Length - index;
                _roomsInThisItem[index] = room;
            }
        }

        public void Customize(int itemId, int allItemsCount) {
            Indexes[transform] = allItemsCount - itemId;
            foreach (var pair in _roomsInThisItem)
            {
                pair.Value.gameObject.SetActive(pair.Key == itemId);
            }
        }

        private Transform _trunk;
    }
}

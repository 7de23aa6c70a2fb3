using System;
using UnityEngine;

namespace Tree
{
    /// <summary>
    /// Builds the tree in the scroll area's content: one floor item a floor, the ground floor at
    /// the bottom and FLOORS[0] at the top, each item's origin at the middle of its floor. Raises
    /// InitializedEvent once every room is ready.
    /// </summary>
    public class TreeController : MonoBehaviour
    {
        public tk2dUIScrollableArea scrollableArea;

        /// <summary>
        /// Floor n from the ground (0 first) is a copy of FloorItems[n % FloorItems.Length], so each
        /// item must hold the rooms "Trunk/Hole/&lt;key&gt;" of every third floor from its own up.
        /// </summary>
        public FloorController[] FloorItems;
        public float FloorHeight = 1000;

        public event Action InitializedEvent;

        /// <summary>
        /// Runs after every OnEnable of the scene, so TreeView has subscribed by then.
        /// </summary>
        private void Start()
        {
            var count = RoomHanlder.FLOORS.Length;
            var content = scrollableArea.contentContainer.transform;
            // Built from the ground up: an item's Init also registers the rooms of the floors three,
            // six... above its own, and the items built after it register their own rooms over
            // them. Customize then shows only the item's own room.
            for (var number = 0; number < count; number++)
            {
                var index = count - (number + 1);
                var item = Instantiate(FloorItems[number % FloorItems.Length], content);
                item.transform.localPosition = new Vector3(0, -(index + 0.5f) * FloorHeight);
                item.gameObject.SetActive(true);
                item.Init(number);
                item.Customize(index, count);
            }
            scrollableArea.ContentLength = count * FloorHeight;
            // The tree opens at the ground; TreeView's instant scroll only moves up from there.
            scrollableArea.Value = 1;
            if (InitializedEvent != null) InitializedEvent();
        }

        /// <summary>
        /// The scroll value that centres the floor with this FLOORS index in the visible area. The
        /// top and ground floors give values a little outside 0..1.
        /// </summary>
        public float GetOffset(int floorIndex)
        {
            var visible = scrollableArea.VisibleAreaLength;
            return ((floorIndex + 0.5f) * FloorHeight - visible / 2) / (scrollableArea.ContentLength - visible);
        }
    }
}

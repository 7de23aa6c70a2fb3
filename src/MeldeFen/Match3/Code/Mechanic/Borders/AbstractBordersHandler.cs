/*
 * Draws the edge of a patch of water, snow or goo on one of its cells. A side whose neighbour is
 * not part of the patch gets a border piece; a corner between two such sides gets an outer corner;
 * a corner between two sides inside the patch whose diagonal cell is outside gets an inner corner.
 * Side i is CellController.BorderDirections[i] and corner i lies between sides i and i + 1, so each
 * prefab array has four entries in that order. A holder that is not part of a patch draws nothing.
 */
using System;
using System.Collections.Generic;
using MeldeFen.Match3.Code.Token;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Borders
{
    public abstract class AbstractBordersHandler
    {
        private readonly Dictionary<string, Transform> _parts;
        private readonly Transform _parent;
        private readonly string _key;
        private readonly float _z;

        /// <summary>
        /// The pieces are parts of the holder kept in parts under key + kind + index, children of
        /// parent at depth z.
        /// </summary>
        protected AbstractBordersHandler(Dictionary<string, Transform> parts, Transform parent, string key, float z)
        {
            _parts = parts;
            _parent = parent;
            _key = key;
            _z = z;
        }

        protected abstract RectPoint Point { get; }

        /// <summary>
        /// Whether the holder is part of a patch now.
        /// </summary>
        protected abstract bool IsInPatch { get; }

        protected abstract bool IsPatchAt(RectPoint point);

        protected abstract Transform[] Borders { get; }

        protected abstract Transform[] OutCorners { get; }

        protected abstract Transform[] InCorners { get; }

        public void UpdateBorders()
        {
            var directions = CellController.BorderDirections;
            var isInPatch = IsInPatch;
            for (var i = 0; i < directions.Length; i++)
            {
                var sideA = directions[i];
                var sideB = directions[(i + 1) % directions.Length];
                var isOpenA = !IsPatchAt(Point + sideA);
                var isOpenB = !IsPatchAt(Point + sideB);
                var isInCorner = !isOpenA && !isOpenB && !IsPatchAt(Point + sideA + sideB);

                UpdatePart(isInPatch && isOpenA, "Border", i, () => Borders);
                UpdatePart(isInPatch && isOpenA && isOpenB, "OutCorner", i, () => OutCorners);
                UpdatePart(isInPatch && isInCorner, "InCorner", i, () => InCorners);
            }
        }

        /// <summary>
        /// The prefabs are asked for only when a piece is shown.
        /// </summary>
        private void UpdatePart(bool isVisible, string kind, int index, Func<Transform[]> prefabs)
        {
            var partKey = _key + kind + index;
            if (!isVisible)
            {
                AbstractToken.SimplyRemovePart(_parts, partKey, Singleton<M3Core>.Instance.Pool);
                return;
            }
            AbstractToken.UpdateTokenPartView(_parts, true, partKey, _parent, prefabs()[index], AbstractToken.SimplyRemovePart, null, _z);
        }
    }
}

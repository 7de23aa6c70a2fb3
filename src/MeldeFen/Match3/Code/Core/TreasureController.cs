/*
 * Tracks treasure cells and reveals a treasure once every point it covers exists and has no cover
 * left. A reveal counts toward the puzzle's treasure target and plays an animation. UpdateAll
 * rebuilds the tracked set from the core's cells. RevealTreasure checks every tracked cell,
 * optionally only those covering a trigger point. GetTargetPoints lists the points still covered.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.IntMechanic;
using MeldeFen.Match3.Token;
using DG.Tweening;
using Gamelogic.Extensions.Algorithms;
using Gamelogic.Grids;

namespace MeldeFen.Match3.Code.Core
{
    public class TreasureController
    {
        readonly HashSet<TreasureCellIntMechanic> _treasureCells = new HashSet<TreasureCellIntMechanic>();
        /// <summary>
        /// Treasures whose reveal sequence is running; this stops one treasure being counted twice,
        /// and each entry leaves when its sequence is killed.
        /// </summary>
        readonly HashSet<TreasureCellIntMechanic> _revealing = new HashSet<TreasureCellIntMechanic>();
        private M3Core _m3Core;

        public TreasureController(M3Core m3Core)
        {
            _m3Core = m3Core;
        }

        public void UpdateAll()
        {
            Clear();
            foreach (var cell in _m3Core.Cells.Values)
            {
                if (cell.TreasureLevel > 0)
                {
                    _treasureCells.Add(cell.GetMechanic<TreasureCellIntMechanic>());
                }
            }
        }

        /// <summary>
        /// Only the tracked set is emptied; treasures mid-reveal stay in _revealing until their
        /// sequences end.
        /// </summary>
        public void Clear()
        {
            _treasureCells.Clear();
        }

        public void RevealTreasure(RectPoint[] triggerPoints = null)
        {
            foreach (var c in _treasureCells)
            {
                var points = c.GetTreasurePoints();
                RevealOne(triggerPoints, points, c);
            }
        }

        private void RevealOne(RectPoint[] triggerPoints, OrderedSet<RectPoint> points, TreasureCellIntMechanic cell)
        {
            // Only the first trigger point is checked; a null array checks every treasure.
            if (triggerPoints != null && !points.Contains(triggerPoints[0])) return;
            
            foreach (var point in points)
            {
                CellController neighbour;
                _m3Core.Cells.TryGetValue(point, out neighbour);
                // Any missing or still-covered point cancels this reveal.
                if (neighbour == null) return;
                if (neighbour["CoverCell"] > 0) return;
            }
            
            if (!_revealing.Add(cell)) return;
            _m3Core.PuzzleValues.IncTarget(PuzzleTargetType.Treasures, TokenColor.All, 1);
            
            var treasure = cell.GetTreasure();
            var sprite = treasure.GetComponentInChildren<tk2dSprite>();
            Sequence seq = DOTween.Sequence();
            // Treasures with IntValue below 3 grow to 1.7, others to 1.1.
            var targetScale = cell.IntValue < 3 ? 1.70f : 1.1f;
            seq.Join(treasure.DOScale(new UnityEngine.Vector3(targetScale, targetScale, 1), 1.4f));
            seq.Join(treasure.DOMoveZ(-10, 1.4f));
            seq.Join(treasure.Find("Sprite").DORotate(new UnityEngine.Vector3(0, 0, 0), 1.4f));
            // Appended, so the fade and the joined upward drift start after the 1.4-second grow
            // phase.
            seq.Append(sprite.DOFade(0, 0.5f));
            
            seq.Join(treasure.DOBlendableMoveBy(new UnityEngine.Vector3(0, 200), 0.5f));
            TreasureCellIntMechanic c = cell;
            seq.OnComplete(() => {
                // Zeroing IntValue after the animation marks the treasure as collected.
                c.IntValue = 0;
            });
            seq.OnKill(() => _revealing.Remove(c));
        }

        public IEnumerable<RectPoint> GetTargetPoints()
        {
            var result = new HashSet<RectPoint>();
            foreach (var c in _treasureCells)
            {
                var points = c.GetTreasurePoints();
                // Missing points are excluded, and a point covered by several treasures appears
                // once.
                result.AddRange(points.Where(point => {
                    CellController neighbour;
                    _m3Core.Cells.TryGetValue(point, out neighbour);
                    if (neighbour == null) return false;
                    return neighbour["CoverCell"] > 0;
                }));
            }
            return result;
        }
    }
}

/*
 * After each move, queues every butterfly token in descending Y order and then this node. Activate
 * then may add one butterfly in row 0. It does so only while fewer than three are on the field and
 * butterflies counted plus live ones are still below the goal. The new token replaces whatever was
 * at the chosen point and is put into GoingToPopAttempt.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using Assets.Scripts.Utils;
using MeldeFen.Match3.Code.Mechanic.IntMechanic;
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Token;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class ButterflyMechanicNode : MechanicNode<ButterflyMechanicNode>, IActivatableMechanic
    {
        [PoolIt]
        public ButterflyToken Token;
        public GameObject Ballons;

        private void OnEnable()
        {
            M3Core.Instance.MoveCompletedEvent += OnMoveCompleted;
        }

        private void OnDisable()
        {
            M3Core.Instance.MoveCompletedEvent -= OnMoveCompleted;
        }

        private static void OnMoveCompleted(string arg)
        {
            // Sorting by descending Y queues tokens with larger Y first, so row 0 comes last.
            var butterflys = M3Core.Instance.tokens.Values.OfType<ButterflyToken>().OrderByDescending(token => token.Point.Y).ToList();

            foreach (var token in butterflys)
            {
                M3Core.Instance.ReadyToActivateTokens.Add(token);
            }
            M3Core.Instance.ReadyToActivateTokens.Add(ButterflyMechanicNode.Instance);
        }

        public void Activate()
        {
            TryAddNew();
        }

        private static void TryAddNew()
        {
            var m3 = M3Core.Instance;
            var target = m3.targets.FirstOrDefault(t => t.Type == PuzzleTargetType.Butterfly);
            // Levels without a butterfly goal never spawn butterflies.
            if (target == null) return;
            var count = m3.tokens.Values.OfType<ButterflyToken>().Count();

            // With amount 5, 3 counted and 2 live, 3 + 2 >= 5, so nothing is added.
            if (count >= 3 || (m3.PuzzleValues.GetValue(PuzzleTargetType.Butterfly, TokenColor.All) + count) >= target.amount)
                return;

            var p = FindNewButterflyPoint(m3);
            // A negative X is the not-found result of FindNewButterflyPoint.
            if (p.X < 0) return;
            m3.RemoveByPoint(p);
            var token = m3.AddByPoint(p, Singleton<M3Prefabs>.Instance.GetTokenByName("ButterflyToken"));
            m3.GoingToPopAttempt.Add(token);
        }

        /// <summary>
        /// Scans the columns of row 0 in shuffled order. Returns the first visible cell that is
        /// empty or holds a free simple token, skipping cells with nothing visible above. Returns
        /// (-1, -1) when no cell fits.
        /// </summary>
        private static RectPoint FindNewButterflyPoint(M3Core m3)
        {
            var topLine = new List<int>();
            for (int x = 0; x < m3.width; x++)
            {
                topLine.Add(x);
            }
            topLine.Shuffle();

            foreach (var i in topLine)
            {
                var cell = m3.Cells[new RectPoint(i, 0)];
                if (IsUpIsolated(cell)) continue;

                if (cell.IsVisible)
                {
                    if (cell.Token == null || (cell.Token.IsFree && cell.Token is SimpleToken))
                    {
                        return new RectPoint(i, 0);
                    }
                }
            }
            return new RectPoint(-1, -1);
        }

        private static bool IsUpIsolated(CellController cell)
        {
            // True when the upper cell is missing or hidden.
            return cell.UpperCell == null || !cell.UpperCell.IsVisible;
        }
    }
}

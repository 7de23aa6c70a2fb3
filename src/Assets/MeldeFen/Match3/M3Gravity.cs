/*
 * Makes the match-three board fall and refill. Columns are worked one step at a time: every
 * FixedUpdate M3Core asks each column, and a column marked in TEST_MarkedForFallDown is walked from
 * the bottom up. An empty visible cell takes the token above it (across hidden cells, or out of
 * the teleport entry paired with it), the top of a column gets a new token weighted by the level's
 * spawn frequencies, and a hole that nothing can reach from above is filled by a productive cell or
 * by a token sliding in diagonally. Each step is a tween of simulationDurationPerCell per cell with
 * the token locked; when it ends the columns the token may feed are marked again, and a token that
 * has stopped falling is queued in GoingToPopAttempt for matching. An egg standing on an egg exit leaves the board and
 * counts for the Eggs goal.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Utils;
using MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token;
using MeldeFen.Match3.Code.Token;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using UnityEngine;

namespace Assets.MeldeFen.Match3
{
    public class M3Gravity
    {
        private const string SimpleTokenName = "SimpleToken";
        private const string EggTokenName = "EggToken";
        private const string LockMessage = "Gravity";

        /// <summary>
        /// Spawn weight by token name: SimpleToken and every level mechanic with a "tFreq" value
        /// that names a token. Static, like M3Core's Mechanics it is read from, one board at a time.
        /// </summary>
        private static readonly Dictionary<string, int> TokenWeights = new Dictionary<string, int>();

        private readonly M3Core _m3Core;

        /// <summary>
        /// Tokens moved by gravity that have not yet been seen standing still.
        /// </summary>
        private readonly HashSet<AbstractToken> _falling = new HashSet<AbstractToken>();

        /// <summary>
        /// Local position of every cell, filled by M3Core.LoadPuzzle; the falls tween to these.
        /// </summary>
        public readonly Dictionary<RectPoint, Vector3> TEST_Map = new Dictionary<RectPoint, Vector3>();

        /// <summary>
        /// Columns to work on the next step, by X. A column stays marked while a token it waits
        /// for is moving.
        /// </summary>
        public readonly Dictionary<int, bool> TEST_MarkedForFallDown = new Dictionary<int, bool>();

        public M3Gravity(M3Core m3Core)
        {
            _m3Core = m3Core;
        }

        public void Clear()
        {
            TEST_MarkedForFallDown.Clear();
            _falling.Clear();
        }

        /// <summary>
        /// Recomputes every spawn weight from the level mechanics, after they are loaded or edited.
        /// </summary>
        public static void UpdateTokenWeights()
        {
            var core = Singleton<M3Core>.Instance;
            var makers = Singleton<M3Prefabs>.Instance.TokenMakers;
            TokenWeights.Clear();
            TokenWeights[SimpleTokenName] = core.GetTokenWeight(SimpleTokenName);
            foreach (var mechanic in core.Mechanics)
            {
                if (mechanic.Value.Values.ContainsKey("tFreq") && makers.ContainsKey(mechanic.Key))
                {
                    TokenWeights[mechanic.Key] = core.GetTokenWeight(mechanic.Key);
                }
            }
        }

        /// <summary>
        /// Recomputes one weight, for a token type whose count on the board has changed (its
        /// maxOnField cap may now be reached or free again).
        /// </summary>
        public static void UpdateWeightOf(string tokenName)
        {
            if (TokenWeights.ContainsKey(tokenName))
            {
                TokenWeights[tokenName] = Singleton<M3Core>.Instance.GetTokenWeight(tokenName);
            }
        }

        /// <summary>
        /// Marks every column, so an empty board fills from the top over the next steps.
        /// </summary>
        public void FallDownColumns()
        {
            for (var x = 0; x < _m3Core.width; x++)
            {
                TEST_MarkedForFallDown[x] = true;
            }
        }

        /// <summary>
        /// Runs one step on every column at once.
        /// </summary>
        public void NextSimulationStep()
        {
            FallDownColumns();
            for (var x = 0; x < _m3Core.width; x++)
            {
                UpdateColumn(x);
            }
        }

        /// <summary>
        /// One step of a marked column: each empty cell, from the bottom up, takes the next token
        /// down, so a whole column moves one cell a step. Tokens of the column that stand still
        /// after a fall are then queued for matching.
        /// </summary>
        public void UpdateColumn(int x)
        {
            bool isMarked;
            if (!TEST_MarkedForFallDown.TryGetValue(x, out isMarked) || !isMarked)
            {
                return;
            }

            var isWaiting = false;
            for (var y = 0; y < _m3Core.height; y++)
            {
                var cell = _m3Core.Cells[new RectPoint(x, y)];
                if (!cell.IsVisible)
                {
                    continue;
                }

                if (cell.Token != null && !TryExitEgg(cell))
                {
                    continue;
                }

                var upper = GetUpperCell(cell);
                if (upper == null)
                {
                    Spawn(cell);
                    continue;
                }

                var token = upper.Token;
                if (token != null && !IsDivided(cell, upper))
                {
                    if (token.IsMoving)
                    {
                        isWaiting = true;
                        continue;
                    }
                    if (CanFall(token))
                    {
                        Fall(token, upper, cell);
                        continue;
                    }
                }

                // Waits for the cell above to be filled first, unless nothing can ever come down.
                if (!IsBlocked(cell))
                {
                    continue;
                }

                if (cell[MECH.ProductiveCell] > 0)
                {
                    Spawn(cell);
                }
                else
                {
                    TrySlideIn(cell);
                }
            }

            TEST_MarkedForFallDown[x] = isWaiting;
            SettleColumn(x);
        }

        /// <summary>
        /// Where the token of an empty cell comes from: the teleport entry paired with it, else the
        /// next visible cell above. Null at the top of a column.
        /// </summary>
        private CellController GetUpperCell(CellController cell)
        {
            var entry = GetTeleportEntry(cell);
            if (entry != null)
            {
                return entry;
            }

            var upper = cell.UpperCell;
            while (upper != null && !upper.IsVisible)
            {
                upper = upper.UpperCell;
            }
            return upper;
        }

        private CellController GetTeleportEntry(CellController exit)
        {
            var teleporter = _m3Core.TeleportController.Teleporters.Values
                .FirstOrDefault(node => node.Out == exit && node.In != null && node.In.IsVisible);
            return teleporter == null ? null : teleporter.In;
        }

        /// <summary>
        /// A divider lies between the cell and the cell right above it.
        /// </summary>
        private static bool IsDivided(CellController cell, CellController upper)
        {
            return upper.Point == cell.Point + RectPoint.North && CellDividersMechanicNode.IsThereBorderBetween(cell.Point, upper.Point);
        }

        /// <summary>
        /// Nothing can come down into the empty cell: above it lies a divider or a token that
        /// stays, with no spawn before it. Teleports that lead in a circle count as blocked.
        /// </summary>
        private bool IsBlocked(CellController cell)
        {
            var current = cell;
            for (var i = 0; i < _m3Core.Cells.Count; i++)
            {
                var upper = GetUpperCell(current);
                if (upper == null)
                {
                    return false;
                }
                if (IsDivided(current, upper))
                {
                    return true;
                }
                if (upper.Token != null)
                {
                    return !upper.Token.IsMoving && !CanFall(upper.Token);
                }
                if (upper[MECH.ProductiveCell] > 0)
                {
                    return false;
                }
                current = upper;
            }
            return true;
        }

        /// <summary>
        /// Fixed tokens stay, and so does an EmptyToken, which only holds a cell's place.
        /// </summary>
        private static bool CanFall(AbstractToken token)
        {
            return !token.IsFixed && !(token is EmptyToken);
        }

        private void Fall(AbstractToken token, CellController from, CellController to)
        {
            var tr = token.transform;
            var isTeleport = GetTeleportEntry(to) == from;
            MoveInModel(token, to);
            if (!isTeleport)
            {
                var duration = _m3Core.simulationDurationPerCell * (from.Point.Y - to.Point.Y);
                StartStep(token, tr.DOLocalMove(TEST_Map[to.Point], duration).SetEase(_m3Core.easeFunction));
                return;
            }

            // Through a teleport the token shrinks into the entry and grows out of the exit.
            var half = _m3Core.simulationDurationPerCell / 2f;
            var halfCell = new Vector3(0f, _m3Core.Side / 2f, 0f);
            var seq = DOTween.Sequence();
            seq.Append(tr.DOLocalMove(TEST_Map[from.Point] - halfCell, half));
            seq.Join(tr.DOScale(new Vector3(0f, 0f, 1f), half));
            seq.AppendCallback(() => tr.localPosition = TEST_Map[to.Point] + halfCell);
            seq.Append(tr.DOLocalMove(TEST_Map[to.Point], half));
            seq.Join(tr.DOScale(Vector3.one, half));
            StartStep(token, seq);
        }

        /// <summary>
        /// A hole under something that stays takes a token from the upper left or upper right,
        /// one that would not fall straight down in its own column.
        /// </summary>
        private void TrySlideIn(CellController cell)
        {
            foreach (var side in new[] { RectPoint.West, RectPoint.East })
            {
                CellController from;
                if (!_m3Core.Cells.TryGetValue(cell.Point + RectPoint.North + side, out from) || !from.IsVisible)
                {
                    continue;
                }

                var token = from.Token;
                if (token == null || token.IsMoving || !CanFall(token))
                {
                    continue;
                }

                var below = _m3Core.Cells[cell.Point + side];
                if (below.IsVisible && below.Token == null || CellDividersMechanicNode.IsThereBorderBetweenDiagAndOrthCases(from.Point, cell.Point))
                {
                    continue;
                }

                MoveInModel(token, cell);
                StartStep(token, token.transform.DOLocalMove(TEST_Map[cell.Point], _m3Core.simulationDurationPerCell).SetEase(_m3Core.diagEaseFunction));
                return;
            }
        }

        /// <summary>
        /// A new token drops into the cell from one cell above it. Eggs come only while the core
        /// allows one (once the board was still), one at a time.
        /// </summary>
        private void Spawn(CellController cell)
        {
            var tokenName = RandomUtils.Random(
                TokenWeights.Keys.Where(key => key != EggTokenName || _m3Core.CanAddEgg).ToList(),
                key => TokenWeights[key]);
            var token = _m3Core.AddByPoint(cell.Point, Singleton<M3Prefabs>.Instance.GetTokenByName(tokenName));
            if (tokenName == EggTokenName)
            {
                _m3Core.CanAddEgg = false;
            }
            UpdateWeightOf(tokenName);
            _m3Core.OnTopTokenAddedEvent(tokenName, token);

            var target = TEST_Map[cell.Point];
            token.transform.localPosition = target + new Vector3(0f, _m3Core.Side, 0f);
            StartStep(token, token.transform.DOLocalMove(target, _m3Core.simulationDurationPerCell).SetEase(_m3Core.easeFunction));
        }

        /// <summary>
        /// The column the token leaves is looked at again, to refill the cell.
        /// </summary>
        private void MoveInModel(AbstractToken token, CellController to)
        {
            TEST_MarkedForFallDown[token.Point.X] = true;
            _m3Core.RemoveTokenFromModel(token.Point);
            _m3Core.AddTokenToModel(to.Point, token);
        }

        /// <summary>
        /// The token is locked for the step. At its end the columns the token may go on to feed
        /// are looked at again: its own, the two beside it (holes it can slide into) and the
        /// column of the teleport exit its cell leads to.
        /// </summary>
        private void StartStep(AbstractToken token, Tween step)
        {
            _falling.Add(token);
            _m3Core.MarkAsMoving(token, LockMessage);
            step.OnComplete(() =>
            {
                _m3Core.ClearMovingMark(token, LockMessage);
                var point = token.Point;
                for (var x = Mathf.Max(point.X - 1, 0); x <= Mathf.Min(point.X + 1, _m3Core.width - 1); x++)
                {
                    TEST_MarkedForFallDown[x] = true;
                }
                var teleporter = _m3Core.TeleportController.Teleporters.Values
                    .FirstOrDefault(node => node.In != null && node.In.Point == point && node.Out != null);
                if (teleporter != null)
                {
                    TEST_MarkedForFallDown[teleporter.Out.Point.X] = true;
                }
            });
        }

        /// <summary>
        /// Fallen tokens of the column that were not moved on by this step have landed and may
        /// match now.
        /// </summary>
        private void SettleColumn(int x)
        {
            foreach (var token in _falling.Where(t => t.Point.X == x && !t.IsMoving).ToList())
            {
                _falling.Remove(token);
                AbstractToken standing;
                if (_m3Core.tokens.TryGetValue(token.Point, out standing) && standing == token)
                {
                    _m3Core.GoingToPopAttempt.Add(token);
                }
            }
        }

        /// <summary>
        /// An egg standing on an egg exit leaves the board: it is counted and flies to its goal,
        /// and its cell is free at once. False when the cell keeps its token.
        /// </summary>
        private bool TryExitEgg(CellController cell)
        {
            var egg = cell.Token as EggToken;
            if (egg == null || egg.IsMoving || cell[MECH.EggExit] <= 0)
            {
                return false;
            }

            _falling.Remove(egg);
            _m3Core.GoingToPopAttempt.Remove(egg);
            _m3Core.RemoveTokenFromModel(egg.Point);
            _m3Core.PuzzleValues.IncTarget(PuzzleTargetType.Eggs);
            _m3Core.SoundController.Play(AbstractMechanicNode<CellMechanicNode>.Instance.SavedEvdeRoound);

            // Locked while it flies, so the board waits for it before a win.
            _m3Core.MarkAsMoving(egg, LockMessage);
            var tr = egg.transform;
            tr.DOMove(_m3Core.GetFlightTarget(PuzzleTargetType.Eggs), 1.5f).OnKill(() =>
            {
                _m3Core.ClearMovingMark(egg, LockMessage);
                _m3Core.Pool.Despawn(tr);
            });
            return true;
        }
    }
}

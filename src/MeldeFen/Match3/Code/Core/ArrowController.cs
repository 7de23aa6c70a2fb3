/*
 * Moves tokens and lily pads one step along chains of arrow cells. UpdateChains scans the core's
 * cells and builds each chain in travel order, starting upstream via TryFindBetterFirst. IncSwaps
 * queues a move, and TryMoveByArrows spends one to rotate the model contents forward along every
 * chain of two or more cells. It animates each chain in its own DOTween sequence. When a sequence
 * completes, its tokens lose their moving mark, are queued for pop attempts, and have their
 * columns flagged for falling.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.IntMechanic;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Code.Core
{
    public class ArrowController
    {
        private readonly M3Core _m3Core;
        /// <summary>
        /// Items move from each index to the next and from the last index back to the first;
        /// UpdateChains guarantees that ordering.
        /// </summary>
        private readonly List<List<CellController>> _chains = new List<List<CellController>>();
        /// <summary>
        /// Pending moves added by IncSwaps; each TryMoveByArrows call spends one, and MoveItem
        /// shortens animations by the count still pending.
        /// </summary>
        private int _swaps;

        public ArrowController(M3Core m3Core)
        {
            _m3Core = m3Core;
        }

        public void TryMoveByArrows()
        {
            if (_swaps > 0)
            {
                _swaps--;
                foreach (var chain in _chains)
                {
                    // A one-cell chain would move its item onto itself, so it is skipped.
                    if (chain.Count == 1) continue;

                    Sequence s = DOTween.Sequence();
                    int chainLength = chain.Count;
                    // The last cell's token and lily are saved before the backward loop overwrites
                    // that cell; they then wrap round to the first cell.
                    CellController lastCell = chain[chainLength - 1];
                    AbstractToken lastToken = lastCell.Token;
                    Transform lastPointLilly = _m3Core.Cells[lastCell.Point].GetLilly();
                    // Walks backwards so each source is still intact when read. With chain A,B,C,
                    // i=0 puts B's token into C, i=1 puts A's into B, and the saved C token then
                    // goes into A.
                    for (int i = 0; i < chainLength - 1; i++)
                    {
                        RectPoint curPoint = chain[chainLength - 1 - i].Point;
                        RectPoint prevPoint = chain[chainLength - 1 - (i + 1)].Point;
                        _m3Core.RemoveTokenFromModel(curPoint);
                        AbstractToken tok;
                        _m3Core.tokens.TryGetValue(prevPoint, out tok);
                        if (tok != null)
                        {
                            _m3Core.AddTokenToModel(curPoint, tok);
                        }
                        _m3Core.Cells[curPoint].ReplaceLilly(_m3Core.Cells[prevPoint].GetLilly());
                    }
                    RectPoint firstPoint = chain[0].Point;
                    _m3Core.RemoveTokenFromModel(firstPoint);
                    if (lastToken != null)
                    {
                        _m3Core.AddTokenToModel(firstPoint, lastToken);
                    }
                    _m3Core.Cells[firstPoint].ReplaceLilly(lastPointLilly);
                    var tokenList = new List<AbstractToken>();
                    for (int i = 0; i < chain.Count; i++)
                    {
                        CellController curCell = chain[i];
                        // Index of the cell the item came from; with three cells, i=0,1,2 give
                        // 2,0,1. The modulo never changes i-1 here because i is below Count.
                        int sourceIndex = (i == 0) ? (chain.Count - 1) : ((i - 1) % chain.Count);
                        CellController sourceCell = chain[sourceIndex];
                        AbstractToken t = curCell.Token;
                        // The lily is animated for every cell, the token only when one arrived.
                        MoveItem(s, curCell.GetLilly(), curCell, sourceCell);
                        if (t != null)
                        {
                            MoveItem(s, t.transform, curCell, sourceCell);
                            AbstractToken token = _m3Core.tokens[curCell.Point];
                            tokenList.Add(token);
                            token.OnVisualPositionChangedEvent();
                            token.ApplyByMainDirections(tkn => tkn.OnVisualPositionChangedEvent());
                        }
                    }
                    _m3Core.SoundController.Play(AbstractMechanicNode<WaterMechanicNode>.Instance.ArrowMoveSwoosh);
                    // Tokens stay marked as moving until the sequence ends.
                    tokenList.ForEach(t => _m3Core.MarkAsMoving(t, "TryMoveByArrows"));
                    s.OnComplete(() =>
                    {
                        tokenList.ForEach(t => _m3Core.ClearMovingMark(t, "TryMoveByArrows"));
                        foreach (AbstractToken t in tokenList)
                        {
                            _m3Core.GoingToPopAttempt.Add(t);
                            _m3Core.Gravity.TEST_MarkedForFallDown[t.Point.X] = true;
                        }
                    });
                }
            }
        }

        private void MoveItem(Sequence seq, Transform tr, CellController cell, CellController prevCell)
        {
            // Shorter while more moves are pending: with 2 still pending, 0.6 - 0.12 gives 0.48
            // seconds.
            float duration = 0.6f - 0.06f * _swaps;
            RectPoint dir = CellController.BorderDirections[
                prevCell.GetMechanic<ArrowCellIntMechanic>().ArrowDirection];
            // The source's arrow target differs from the destination when an item wraps from the
            // tail of an open chain back to its start. In that case the item teleports instead of
            // sliding.
            RectPoint arrowCellRectPoint = prevCell.Point + dir;
            if (arrowCellRectPoint != cell.Point)
            {
                var token = tr.GetComponent<AbstractToken>();
                var sprite = tr.GetComponentInChildren<tk2dSprite>();
                // Lily transforms are recognised by name and use their child sprite. Tokens use
                // their own sprite and point.
                if (tr.name.StartsWith("Lilly"))
                {
                    Sequence t = DOTween.Sequence();
                    t.Append(TeleportItemOut(tr, sprite, arrowCellRectPoint, duration / 2f));
                    t.Append(TeleportItemIn(tr, sprite, cell.Point, duration / 2f, cell.Point + dir.Negate()));
                    seq.Join(t);
                    return;
                }

                if (token != null)
                {
                    MonoBehaviour.print("telerport needed: " + arrowCellRectPoint);
                    Sequence t = DOTween.Sequence();
                    t.Append(TeleportItemOut(tr, token.sprite, arrowCellRectPoint, duration / 2f));
                    t.Append(TeleportItemIn(token.transform, token.sprite, token.Point, duration / 2f, token.Point + dir.Negate()));
                    seq.Join(t);
                    return;
                }
            }
            // Scaled by simulationDurationPerCell relative to 0.187, so a value of 0.187 leaves
            // duration unchanged.
            seq.Join(
                tr.DOMove(
                    _m3Core.map[cell.Point], 
                    duration * (Singleton<M3Core>.Instance.simulationDurationPerCell / 0.187f)));
        }

        /// <summary>
        /// Slides the item to the arrow's target over the full duration. It shrinks to 0.3 and
        /// fades out over half of that, scaled like other moves.
        /// </summary>
        Sequence TeleportItemOut(Transform tr, tk2dBaseSprite sprite, RectPoint targetPoint, float duration)
        {
            Sequence moveSeq = DOTween.Sequence();
            moveSeq.Append(tr.DOMove(_m3Core.map[targetPoint], duration).OnKill(() =>
            {
            }));
            float shrinkDuration = duration * 0.5f * (Singleton<M3Core>.Instance.simulationDurationPerCell / 0.187f);
            moveSeq.Join(tr.DOScale(new Vector3(0.3f, 0.3f, 1f), shrinkDuration));
            moveSeq.Join(sprite.DOFade(0, shrinkDuration));
            return moveSeq;
        }

        /// <summary>
        /// On start the item jumps to prevPoint, the cell behind the destination, shrunk and
        /// invisible. It moves in over 60% of the scaled duration and scales up over 40% from the
        /// start. The fade-in also lasts 40% but waits for the move to end; for duration 0.3 at
        /// factor 1 that is 0.18 and 0.12 seconds. The kill callback forces full alpha if the fade
        /// is cut short.
        /// </summary>
        Sequence TeleportItemIn(Transform tr, tk2dBaseSprite sprite, RectPoint targetPoint, float duration, RectPoint prevPoint)
        {
            Sequence moveSeq = DOTween.Sequence();
            moveSeq.OnStart(() =>
            {
                tr.SetScaleXY(0.3f, 0.3f);
                tr.localPosition = _m3Core.map[prevPoint];
                sprite.SetAlpha(0);
            });
            float moveDuration = duration * 0.6f * (Singleton<M3Core>.Instance.simulationDurationPerCell / 0.187f);
            float appearDuration = duration * 0.4f * (Singleton<M3Core>.Instance.simulationDurationPerCell / 0.187f);
            
            moveSeq.Append(tr.DOMove(_m3Core.map[targetPoint], moveDuration));
            moveSeq.Join(sprite.DOFade(1, appearDuration).SetDelay(moveDuration).OnKill(() =>
            {
                sprite.SetAlpha(1);
            }));
            moveSeq.Join(tr.DOScale(Vector3.one, appearDuration).SetDelay(0));
            return moveSeq;
        }

        public void IncSwaps()
        {
            _swaps++;
        }

        /// <summary>
        /// Rebuilds every chain from scratch. Cells with a positive ArrowCell value are taken one
        /// unchained cell at a time, moved upstream by TryFindBetterFirst, and followed along their
        /// arrows.
        /// </summary>
        public void UpdateChains()
        {
            _chains.Clear();
            List<CellController> arrowCells =
                _m3Core.Cells.Values.Where(c => c["ArrowCell"] > 0).ToList();
            var alreadyInChain = new HashSet<CellController>();
            while (alreadyInChain.Count < arrowCells.Count)
            {
                var chain = new List<CellController>();
                CellController nextFirst = arrowCells
                    .First(c => !alreadyInChain.Contains(c));
                MonoBehaviour.print("1: " + nextFirst.Point);
                nextFirst = TryFindBetterFirst(nextFirst);
                MonoBehaviour.print("2: " + nextFirst.Point);
                RectPoint curPoint = nextFirst.Point +
                                     nextFirst.GetMechanic<ArrowCellIntMechanic>().GetDirection();

                // A closed loop ends when the walk reaches the start cell and adds it as the last
                // element.
                while (!chain.Contains(nextFirst))
                {
                    CellController item;
                    _m3Core.Cells.TryGetValue(curPoint, out item);
                    // The walk stops at a missing cell, a non-arrow cell, or a cell already
                    // claimed by a chain.
                    if (item == null || item["ArrowCell"] <= 0 || alreadyInChain.Contains(item))
                    {
                        // Only a missing or invisible end keeps the chain, with the start appended
                        // last. Otherwise the chain is dropped below, though its cells stay marked
                        // as chained.
                        if (item == null || !item.IsVisible)
                        {
                            chain.Add(nextFirst);
                        }
                        alreadyInChain.Add(nextFirst);
                        break;
                    }
                    chain.Add(item);
                    item.UpdateLillyPad();
                    alreadyInChain.Add(item);
                    curPoint += item.GetMechanic<ArrowCellIntMechanic>().GetDirection();
                }
                if (chain.Contains(nextFirst))
                {
                    _chains.Add(chain);
                }
            }
        }

        /// <summary>
        /// Steps upstream by replacing first with a neighbour whose arrow points into it, checking
        /// main directions in order and taking the first match. visitedCells stops it circling a
        /// closed loop; there it ends on the cell the original start points to.
        /// </summary>
        private CellController TryFindBetterFirst(CellController first)
        {
            var visitedCells = new HashSet<CellController>();

            while (true)
            {
                bool replacedLoop = false;
                foreach (RectPoint mainDirection in RectPoint.MainDirections)
                {
                    RectPoint point = first.Point + mainDirection;
                    CellController neighbour;
                    _m3Core.Cells.TryGetValue(point, out neighbour);
                    if (neighbour != null &&
                        neighbour.TryGetMechanic("ArrowCell") != null &&
                        !visitedCells.Contains(neighbour))
                    {
                        ArrowCellIntMechanic arrowCell = 
                            neighbour.GetMechanic<ArrowCellIntMechanic>();
                        
                        RectPoint possibleNext = neighbour.Point + arrowCell.GetDirection();
                        
                        if (possibleNext == first.Point)
                        {
                            visitedCells.Add(first);
                            first = neighbour;
                            replacedLoop = true;
                            break;
                        }
                    }
                }
                if (!replacedLoop)
                {
                    return first;
                }
            }
        }

        /// <summary>
        /// Sequences already started are not stopped and still fire their completion callbacks.
        /// </summary>
        public void Clear()
        {
            _swaps = 0;
            _chains.Clear();
        }
    }
}

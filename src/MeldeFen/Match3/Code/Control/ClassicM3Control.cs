/*
 * Turns touch input on a match-3 board into swaps, selections, double-tap bomb blasts and pickaxe
 * pops, and runs the idle hint, reshuffle and autoplay logic around them. OnDown, OnDrag and OnUp
 * share the gesture state in _points, _doneSwap, _startPoint and _prevPoint: a second cell added
 * to _points triggers the swap at once. Hints run in two stages of DOTween sequences: a wait in
 * _waitingForShakeSeq leads to a scan that stores _hint, then a looping shake in _shakingSeq.
 * OnFixedUpdate restarts that cycle whenever the board is idle and drives NextMove during
 * autoplay. OnPuzzleLoaded must run before CreateBomb, which reads the sound from _mechanicNode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Common.Utils;
using Assets.MeldeFen.Match3;
using Assets.Scripts.Json;
using Assets.TK2DEasyBinding.Core;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token;
using MeldeFen.Match3.Code.Shuffle;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Code.Tutorial;
using MeldeFen.Match3.Code.Utils;
using MeldeFen.Match3.Token;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Code.Control
{
    public class ClassicM3Control : IControl, ITouchHandler
    {
        private readonly M3Core _m3Core;
        /// <summary>
        /// Set once the current gesture has swapped or been refused. Until the next OnDown it
        /// blocks further drag points and the tap handling in OnUp.
        /// </summary>
        private bool _doneSwap;
        /// <summary>
        /// Row 0 is the vertical pair and row 1 the horizontal pair. Each entry [i][j] is used
        /// together with the predicate Functions[i][j].
        /// </summary>
        private static readonly RectPoint[][] Directions = new[]
        {
            new[] {RectPoint.North, RectPoint.South},
            new[] {RectPoint.East, RectPoint.West}
        };
        /// <summary>
        /// Ticks of the previous tap release, read for the double-tap test.
        /// </summary>
        private long _lastUpTicks;
        /// <summary>
        /// Cells of the current gesture: first the pressed cell, then at most one neighbour, which
        /// starts the swap.
        /// </summary>
        private readonly List<RectPoint> _points = new List<RectPoint>();

        /// <summary>
        /// Predicates on diff = start minus end position. For example diff.y &lt; 0 picks North and
        /// diff.x &lt; 0 picks East.
        /// </summary>
        private static readonly Func<Vector3, bool>[][] Functions = new[]
        {
            new Func<Vector3, bool>[] { value => value.y < 0, value => value.y > 0},
            new Func<Vector3, bool>[] { value => value.x < 0, value => value.x > 0}
        };

        private Vector3 _startPosition;
        private RectPoint _prevPoint = new RectPoint();
        private RectPoint _startPoint = new RectPoint();
        /// <summary>
        /// Pending delay before a hint scan or hint shake, or null when none is pending.
        /// OnFixedUpdate only schedules a new one while this is null.
        /// </summary>
        private Sequence _waitingForShakeSeq;
        /// <summary>
        /// Tokens moved by the hint animation, whose positions StopHintAnimation resets.
        /// </summary>
        private readonly List<AbstractToken> _shakingList = new List<AbstractToken>();
        /// <summary>
        /// Looping hint animation. Its OnKill handler sets this back to null.
        /// </summary>
        private Sequence _shakingSeq;
        /// <summary>
        /// Assigned in OnPuzzleLoaded. CreateBomb needs it to be set.
        /// </summary>
        private MeldeFen.Match3.Code.Mechanic.Node.ClassicM3MechanicNode _mechanicNode;
        private const string NodesFolderName = "Mechanics";
        /// <summary>
        /// Seconds before an idle board is scanned for a hint. NextMove sets it to 0.
        /// </summary>
        private float _waitingForShakeInterval = 1;
        private readonly TutorialController _tutorialController = new TutorialController();

        /// <summary>
        /// Each factory reads the token from its mechanic node singleton when it is invoked, not
        /// when this dictionary is built.
        /// </summary>
        private readonly Dictionary<string, Func<AbstractToken>> _tokenMakers = new Dictionary<string, Func<AbstractToken>>
        {
            {"BombMatch4", () => AbstractMechanicNode<ClassicM3MechanicNode>.Instance.BombMatch4},
            {"BombMatch5", () => AbstractMechanicNode<ClassicM3MechanicNode>.Instance.BombMatch5},
            {"BombMatch6", () => AbstractMechanicNode<ClassicM3MechanicNode>.Instance.BombMatch6},
            {"BombMatch7", () => AbstractMechanicNode<ClassicM3MechanicNode>.Instance.BombMatch7},
            {"RainbowToken", () => AbstractMechanicNode<ClassicM3MechanicNode>.Instance.RainbowToken},
            {"ButterflyToken", () => AbstractMechanicNode<ButterflyMechanicNode>.Instance.Token},
            {"SmartRocketPackToken", () => AbstractMechanicNode<SmartRocketPackMechanicNode>.Instance.Token},
            {"ColoredTractorToken", () => AbstractMechanicNode<ColoredTractorMechanicNode>.Instance.Token},
            {"BugsJarToken", () => AbstractMechanicNode<BugsMechanicNode>.Instance.Token},
            {"JamJarToken", () => AbstractMechanicNode<JamJarMechanicNode>.Instance.Token},
            {"MysterySackToken", () => AbstractMechanicNode<MysterySackMechanicNode>.Instance.Token},
            {"ColorMatchToken", () => AbstractMechanicNode<ColorMatchMechanicNode>.Instance.Token},
            {"TrayToken", () => AbstractMechanicNode<TrayMechanicNode>.Instance.Token},
            {"IceCubeToken", () => AbstractMechanicNode<IceCubeMechanicNode>.Instance.Token},
        };

        public ClassicM3Control(M3Core m3Core)
        {
            _m3Core = m3Core;
        }

     
        /// <summary>
        /// Ignored when out of actions, when the puzzle is complete, or while tokens wait to
        /// activate. Otherwise it cancels any hint and starts a new gesture. With _points empty,
        /// AddPoint only keeps the cell if it is allowed and holds an interactive, non-moving
        /// token.
        /// </summary>
        public void OnDown(RectPoint point, Vector3 position)
        {
            if (_m3Core.IsOutOfActions()) return;
            if (_m3Core.PuzzleValues.IsComplete) return;
            if (_m3Core.ReadyToActivateTokens.Count > 0) return;
            StopWaitingForHint();
            StopHintAnimation();

            _doneSwap = false;
            _points.Clear();
            AddPoint(point);

            _startPosition = position;
            _startPoint = point;
        }

        public void OnDrag(RectPoint point)
        {
            if (_m3Core.PuzzleValues.IsComplete) return;
            if (_m3Core.ReadyToActivateTokens.Count > 0) return;
            if (_doneSwap) return;
            // A cell already in the gesture is skipped. While only the start cell is held, a cell
            // farther than distance 1 is skipped too.
            if (_points.Contains(point)) return;
            if (_points.Count == 1)
            {
                if (_points[0].DistanceFrom(point) > 1)
                {
                    return;
                }
            }
            // With a pop view open, dragging adds nothing, which leaves the pickaxe handling to
            // OnUp.
            if (_m3Core.UIController.IsPopViewOpen) return;
            AddPoint(point);
        }

        public void OnUp(RectPoint point, Vector3 position)
        {
            if (_m3Core.PuzzleValues.IsComplete) return;
            if (_m3Core.ReadyToActivateTokens.Count > 0) return;

            // Pickaxe use: a release on the pressed cell while a pop view is open. It pops that
            // cell plus, for a normal bomb, its victims. The tokens are locked at once and popped
            // in the callback.
            if (_m3Core.UIController.IsPopViewOpen && point.Equals(_startPoint))
            {
                var originSet = new OrderedSet<RectPoint>() { point };
                if (_m3Core.tokens.ContainsKey(point) && _m3Core.tokens[point].IsNormalBomb)
                {
                    originSet.AddRange(_m3Core.tokens[point].SelectVictims());
                }
                var tokens = _m3Core.Lock(_m3Core.GetBombReadyTokensByPoints(originSet), "Lock");

                _m3Core.UIController.PopByPickaxe(point, ()=>
                {
                    _m3Core.PopTokens(new M3Core.PopContext() { points = originSet, tokens = tokens, affectNeighbours = true, byPickaxe = true });
                    _m3Core.UIController.OnPopComplete();
                });
                return;
            }

            // Screen-space vector from the release back to the press, used to pick a swipe
            // direction.
            var diff = _startPosition - position;
            // Only a gesture that never swapped and never entered a second cell reaches this.
            if (!_doneSwap && _points.Count == 1)
            {
                if (_points[0].Equals(point))
                {
                    // Movement over 10 units inside one cell counts as a swipe. For example, a
                    // press at (100,100) and a release at (130,105) give diff (-30,-5), magnitude
                    // about 30.4, so this is a swipe.
                    if (diff.magnitude > 10f)
                    {
                        TrySwapByGesture(point, diff);
                    }
                    else
                    {
                        // Ticks are 100 ns, so dividing by 100000 gives units of 10 ms. A value
                        // below 25 means under 250 ms: two releases 2,000,000 ticks apart give 20,
                        // a double tap.
                        long delta = (DateTime.Now.Ticks - _lastUpTicks) / 100000L;

                        // Also requires that the previous tap was on this same cell.
                        if (delta < 25 && _startPoint.Equals(point) && _startPoint.Equals(_prevPoint))
                        {
                            ActivateBombByDoubleClick(point);
                        }
                        else
                        {
                            _m3Core.Select(point);
                        }
                        // Time and cell are stored after both single and double taps, so a third
                        // quick tap is tested against the second.
                        _lastUpTicks = DateTime.Now.Ticks;

                        _prevPoint = point;
                    }
                }
            }
        }

        /// <summary>
        /// For the second cell, a missing or hidden cell, a disallowed point, a divider between the
        /// cells, or a moving or non-interactive token refuses the move with a shake. When a second
        /// cell is accepted, the swap runs immediately.
        /// </summary>
        private void AddPoint(RectPoint point)
        {
            if (_points.Count == 0 && !_m3Core.IsAllowedPoint(point)) return;
            if (_points.Count == 1)
            {
                if (_m3Core.IsNoCellOrHidden(point) || !_m3Core.IsAllowedPoint(point) || CellDividersMechanicNode.IsThereBorderBetween(_points[0], point))
                {
                    CantGoShake(point);
                    return;
                }
            }

            AbstractToken token;
            _m3Core.tokens.TryGetValue(point, out token);
            if (_points.Count == 1 && token != null)
            {
                if (token.IsMoving || !token.IsInteractive)
                {
                    CantGoShake(point);
                    return;
                }
            }

            // An empty second cell is still accepted, so a token can be swapped into a gap.
            if (_points.Count == 1 && token == null)
            {
                _points.Add(point);
            }
            // The first cell is only kept if its token is present, still and interactive.
            // Otherwise _points stays empty.
            if (_points.Count < 2 && token != null && !token.IsMoving && token.IsInteractive)
            {
                _points.Add(point);
            }

            if (_points.Count == 2)
            {
                DoSwap();
            }
        }

        /// <summary>
        /// Nudges the first token toward the refused cell, using the offset point minus _points[0].
        /// It then ends the gesture through _doneSwap.
        /// </summary>
        private void CantGoShake(RectPoint point)
        {
            if (_points.Count == 0) return;
            AbstractToken token;
            _m3Core.tokens.TryGetValue(_points[0], out token);
            if (token != null)
            {
                token.CantGoShake(point - _points[0]);
            }
            _doneSwap = true;
        }

        private void DoSwap()
        {
            _m3Core.SwapTokens(_points);
            _doneSwap = true;
        }

        /// <summary>
        /// After completion any non-moving token is accepted, otherwise only an interactive one.
        /// Only normal bombs fire: their victims are locked and popped, one step is counted, and
        /// the swap event is raised with the bomb on both sides. NextMove also uses this for
        /// in-place detonation.
        /// </summary>
        public void ActivateBombByDoubleClick(RectPoint point)
        {
            StopWaitingForHint();
            StopHintAnimation();
            var token = _m3Core.PuzzleValues.IsComplete ? _m3Core.GetNotMovingToken(point) : _m3Core.GetInteractiveToken(point);
            if(token != null && token.IsNormalBomb)
            {
                var pointsSet = token.SelectVictims();
                _m3Core.PopTokens(new M3Core.PopContext() { host = token, points = pointsSet, tokens = _m3Core.Lock(_m3Core.GetBombReadyTokensByPoints(pointsSet), "Lock"), affectNeighbours = false, byPlayer = true});
                _m3Core.IncStep();
                _m3Core.CallOnSwapEvent(token, token);
            }
        }

        private void TrySwapByGesture(RectPoint point, Vector3 diff)
        {
            // The dominant axis wins, and a tie counts as vertical. For diff (-30,-5), dirIndex is
            // 1 and Functions[1][0] (x < 0) selects East.
            var dirIndex = Mathf.Abs(diff.x) > Mathf.Abs(diff.y) ? 1 : 0;
            for (var f = 0; f < Functions.Length; f++)
            {
                // The two predicates of a row have opposite signs, so at most one adds a cell. A
                // zero component adds none.
                TrySwapOneByGesture(diff, point, dirIndex, f);
            }
        }

        public void TrySwapOneByGesture(Vector3 diff, RectPoint point, int dirIndex, int mainIndex)
        {
            var pair = Directions[dirIndex];
            var predicate = Functions[dirIndex][mainIndex];
            if (predicate.Invoke(diff))
            {
                // With one point held, AddPoint treats this neighbour as the second cell and
                // swaps.
                var point2 = point + pair[mainIndex];
                AddPoint(point2);
            }
        }

#region Shuffle

        /// <summary>
        /// A silent reshuffle happens only when the scanner finds no two-token move and
        /// FindActiveBomb finds nothing.
        /// </summary>
        public void EnsureMoveAvailable()
        {
            M3Scanner.ScannerResult set = _m3Core.Scanner.ScanFor2();
            if (set == null)
            {
#region Looking bombs for moves
                AbstractToken token = FindActiveBomb();
                if (token == null)
                {
                    MonoBehaviour.print("RUN Silent Shuffle");
                    _m3Core.Reshuffle(SimpleSingleton<SilentShuffleController>.Instance);
                }
#endregion
            }
        }

        /// <summary>
        /// Prefers the first interactive bomb that can explode. Otherwise it falls back to a
        /// rainbow next to another rainbow. FindDoubleRainbow runs in both cases.
        /// </summary>
        private AbstractToken FindActiveBomb()
        {
            AbstractToken bomb = _m3Core.tokens.Values.FirstOrDefault(t => t.IsBomb && t.IsInteractive && t.CanExplode);
            AbstractToken rainbow = FindDoubleRainbow();
            return bomb != null ? bomb : rainbow;
        }

        /// <summary>
        /// Returns the first rainbow token with another rainbow in one of RectPoint.MainDirections,
        /// or null if there is none.
        /// </summary>
        private AbstractToken FindDoubleRainbow()
        {
            var rainbowTokens = _m3Core.tokens.Values.OfType<RainbowToken>();
            foreach (var rainbowToken in rainbowTokens)
            {
                foreach (var neighbour in RectPoint.MainDirections)
                {
                    AbstractToken t;
                    _m3Core.tokens.TryGetValue(rainbowToken.Point+neighbour, out t);
                    if (t is RainbowToken)
                    {
                        return rainbowToken;
                    }
                }
            }
            return null;
        }
#endregion

#region Mockup UI

        /// <summary>
        /// Registers debug rows in EasyBinding: one in TopItems and five in Items. Each row's plus
        /// and minus buttons call an M3UIController change method with +1 or -1.
        /// </summary>
        public void AddMockupUIItems()
        {
            EasyBinding binding = EasySingleton<EasyBinding>.Instance;
            binding.AddItem(() => M3UIView.TopItems, new M3UIViewItem
            {
                Title = "Яиц",
                OnPlus = () => Singleton<M3UIController>.Instance.ChangeEggs(+1),
                OnMinus = () => Singleton<M3UIController>.Instance.ChangeEggs(-1)
            });
            binding.AddItem(() => M3UIView.Items, new M3UIViewItem
            {
                Title = "Ширина",
                OnPlus = () => Singleton<M3UIController>.Instance.ChangeW(+1),
                OnMinus = () => Singleton<M3UIController>.Instance.ChangeW(-1)
            });
            binding.AddItem(() => M3UIView.Items, new M3UIViewItem
            {
                Title = "Высота",
                OnPlus = () => Singleton<M3UIController>.Instance.ChangeH(+1),
                OnMinus = () => Singleton<M3UIController>.Instance.ChangeH(-1)
            });
            binding.AddItem(() => M3UIView.Items, new M3UIViewItem
            {
                Title = "Цвета",
                OnPlus = () => Singleton<M3UIController>.Instance.ChangeColors(+1),
                OnMinus = () => Singleton<M3UIController>.Instance.ChangeColors(-1)
            });
            binding.AddItem(() => M3UIView.Items, new M3UIViewItem
            {
                Title = "Ходы",
                OnPlus = () => Singleton<M3UIController>.Instance.ChangeSteps(+1),
                OnMinus = () => Singleton<M3UIController>.Instance.ChangeSteps(-1)
            });
            binding.AddItem(() => M3UIView.Items, new M3UIViewItem
            {
                Title = "Сколько",
                OnPlus = () => Singleton<M3UIController>.Instance.ChangeCollectableNumber(+1),
                OnMinus = () => Singleton<M3UIController>.Instance.ChangeCollectableNumber(-1)
            });
        }

        /// <summary>
        /// Every pop may affect every neighbour; both arguments are ignored.
        /// </summary>
        public bool CanAffectOnPop(RectPoint point, RectPoint direction)
        {
            return true;
        }

        public void OnLoadUIMockup()
        {
            Singleton<M3UIController>.Instance.UpdateColorBonusText();
        }

#endregion

        public void UpdateRainbowView()
        {
            _m3Core.UIController.SetRainbowValue(_m3Core.currentRainbowValue, _m3Core.maxRainbowValue);
        }

        public NewPuzzleJson CreateEmptyPuzzle()
        {
            // Only the size is set; every other field keeps its default.
            return new NewPuzzleJson
            {
                width = 9,
                height = 9,
            };
        }

        public int[] GetSpriteIds(tk2dBaseSprite sprite)
        {
            // The returned ids follow the order of these lookups.
            return new[]
            {
                sprite.GetSpriteIdByName("NewTokenRed"),
                sprite.GetSpriteIdByName("NewTokenGreen"),
                sprite.GetSpriteIdByName("NewTokenBlue"),
                sprite.GetSpriteIdByName("NewTokenPurple"),
                sprite.GetSpriteIdByName("NewTokenYellow"),
                sprite.GetSpriteIdByName("NewTokenOrange")
            };
        }

        public string[] GetTileNames()
        {
            return new[] {"GoldCell2", "SilverCell2"};
        }

        public Vector3 GetRainbowBonusTarget()
        {
            // Vector3.back lowers z by 1.
            return _m3Core.UIController.GetRainbowUIItem().position + Vector3.back;
        }

        /// <summary>
        /// Does nothing while tokens move or a wait is already pending. The callback clears the
        /// field before scanning, so ScanForPossibleMoves can store its own sequence there.
        /// </summary>
        public void SetUpWaitingForShake()
        {
            if (_m3Core.movingTokens.Count > 0)
            {
                return;
            }
            if (_waitingForShakeSeq == null)
            {
                _waitingForShakeSeq = DOTween.Sequence();
                _waitingForShakeSeq.AppendInterval(_waitingForShakeInterval);
                _waitingForShakeSeq.AppendCallback(() =>
                {
                    _waitingForShakeSeq = null;
                    ScanForPossibleMoves();
                });
            }
        }
        private M3Scanner.ScannerResult _hint;

        /// <summary>
        /// If a move exists, it stores it in _hint and shakes its token after 4 s. If no move
        /// exists, it selects an active bomb or, failing that, reshuffles with effects.
        /// </summary>
        public void ScanForPossibleMoves()
        {
            if (!_m3Core.allowChecks)
            {
                return;
            }
            if (_m3Core.movingTokens.Count > 0) return;
            _hint = _m3Core.Scanner.ScanFor2();
            if (_hint != null)
            {
                // Using the wait field makes OnFixedUpdate hold off and lets StopWaitingForHint
                // cancel this delay as well.
                _waitingForShakeSeq = DOTween.Sequence();
                _waitingForShakeSeq.AppendInterval(4f);
                _waitingForShakeSeq.AppendCallback(() =>
                {
                    _waitingForShakeSeq = null;
                    AbstractToken token;
                    _m3Core.tokens.TryGetValue(_hint.one, out token);
                    // The board may have changed during the 4 s, so the token and the moving-token
                    // count are checked again.
                    if (token == null)
                    {
                        return;
                    }
                    if (_m3Core.movingTokens.Count > 0)
                    {
                        return;
                    }
                    // Every token of the hint list after the first shakes along.
                    ShakeInDirection(token, _hint.direction, _hint.list.Skip(1));
                });
            }
            else
            {
                var bomb = FindActiveBomb();
                if (bomb == null)
                {
                    _m3Core.Reshuffle(SimpleSingleton<FxShuffleController>.Instance);
                }
                else
                {
                    ShakeBomb(bomb);
                }
            }
        }

        /// <summary>
        /// A bomb hint shows a selection rather than a shake.
        /// </summary>
        public void ShakeBomb(AbstractToken bomb)
        {
            StopHintAnimation();
            _m3Core.Select(bomb.Point);
        }

        public void StopHintAnimation()
        {
            // The kill runs the OnKill handler, which clears _shakingSeq.
            if (_shakingSeq == null) return;
            _shakingSeq.Kill();
            for (var iToken = 0; iToken < _shakingList.Count; iToken++)
            {
                _shakingList[iToken].ResetTokenPosition();
            }
            _shakingList.Clear();
        }

        /// <summary>
        /// One autoplay step. It plays the stored hint if there is one. Otherwise it uses an active
        /// bomb: a rainbow swaps with a random neighbour it can match, and any other bomb either
        /// swaps with a random occupied neighbour or detonates in place. If no option fits, nothing
        /// happens.
        /// </summary>
        public void NextMove()
        {
            if (_hint != null)
            {
                _m3Core.hideFloadingText = true;
                // 93.5/1000 gives 0.0935 per cell.
                _m3Core.simulationDurationPerCell = 93.5f/1000;
                _m3Core.showLocks = true;
                _m3Core.autoPlay = true;
                StopWaitingForHint();
                StopHintAnimation();
                var point = _hint.one;
                var point2 = _hint.one + _hint.direction;

                _m3Core.SwapTokens(new List<RectPoint> {point, point2});

                // A zero interval makes the next hint scan, which feeds _hint, run without delay.
                _waitingForShakeInterval = 0;
                _hint = null;
                // The rescan may return null, so the next call takes the bomb branch.
                _hint = _m3Core.Scanner.ScanFor2();
            }
            else
            {
                var bomb = FindActiveBomb();
                if (bomb != null)
                {
                    if (bomb.IsRainbow)
                    {
                        List<RectPoint> shuffledPoints = new List<RectPoint>(MeldeFen.Match3.Code.Utils.M3Common.NeighbourDirections);
                        shuffledPoints.Shuffle();
                        foreach (var p in shuffledPoints)
                        {
                            var point = bomb.Point + p;
                            AbstractToken token;
                            _m3Core.tokens.TryGetValue(point, out token);
                            if (token != null && RainbowToken.CanMatchWith(token))
                            {
                                _m3Core.SwapTokens(new List<RectPoint> {bomb.Point, point});
                                return;
                            }
                        }
                    }
                    else
                    {
                        // Adding RectPoint.Zero puts in-place detonation among the shuffled
                        // choices. Any occupied direction shuffled ahead of it wins first.
                        List<RectPoint> shuffledPoints = new List<RectPoint>(MeldeFen.Match3.Code.Utils.M3Common.NeighbourDirections) {RectPoint.Zero};
                        shuffledPoints.Shuffle();
                        foreach (var p in shuffledPoints)
                        {
                            if (p == RectPoint.Zero)
                            {
                                ActivateBombByDoubleClick(bomb.Point);
                                return;
                            }

                            var point = bomb.Point + p;
                            AbstractToken token;
                            _m3Core.tokens.TryGetValue(point, out token);
                            if (token != null)
                            {
                                _m3Core.SwapTokens(new List<RectPoint> {bomb.Point, point});
                                return;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds an endless loop. The token rises to z -1 and grows to 1.1 over 0.8 s while moving
        /// one step toward the swap. It then wiggles between the near and far offsets, while the
        /// other tokens shake alongside. Finally it returns and shrinks over 0.4 s and rests 1.5 s
        /// before repeating.
        /// </summary>
        private void ShakeInDirection(AbstractToken token, RectPoint direction, IEnumerable<AbstractToken> list)
        {
            StopHintAnimation();
            _shakingSeq = DOTween.Sequence();
            _shakingSeq.OnKill(() => { _shakingSeq = null; });
            var tr = token.transform;
            token.StopSelectionTween();
            // Added so that StopHintAnimation resets this token's position.
            _shakingList.Add(token);
            _shakingSeq.AppendCallback(() =>
            {
                tr.SetLocalZ(-1);
            });
            _shakingSeq.Append(tr.DOScale(new Vector3(1.1f, 1.1f, 1), 0.8f));
            const float offset = 25f;
            // The offset is applied in whole grid units along the direction. For East, nearOffset is (25,
            // 0, -1) and farOffset is (50, 0, -1).
            var shakePos1 = direction*((int) offset);
            var shakePos2 = direction*((int) offset*2);

            var nearOffset = new Vector3(shakePos1.X, shakePos1.Y, -1);
            var farOffset = new Vector3(shakePos2.X, shakePos2.Y, -1);

            _shakingSeq.Join(tr.DOLocalMove(tr.localPosition + nearOffset, 0.4f));

            var wiggle = DOTween.Sequence();
            wiggle.Append(tr.DOLocalMove(tr.localPosition + farOffset, 0.2f));
            wiggle.Append(tr.DOLocalMove(tr.localPosition + nearOffset, 0.2f));
            wiggle.Append(tr.DOLocalMove(tr.localPosition + farOffset, 0.2f));
            wiggle.Append(tr.DOLocalMove(tr.localPosition + nearOffset, 0.2f));
            _shakingSeq.Append(wiggle);
            foreach (AbstractToken abstractToken in list)
            {
                // Join attaches each shake to the wiggle, the last step appended.
                _shakingSeq.Join(abstractToken.Shake(_shakingList, -1));
            }
            // localPosition is read while building, so this returns to the position the token had
            // before the shake.
            _shakingSeq.Append(tr.DOLocalMove(tr.localPosition,
                0.4f));
            _shakingSeq.Join(tr.DOScale(new Vector3(1, 1, 1), 0.4f));
            _shakingSeq.AppendCallback(() =>
            {
                tr.SetLocalZ(0);
            });
            _shakingSeq.AppendInterval(1.5f);
            // -1 loops forever, until StopHintAnimation kills it.
            _shakingSeq.SetLoops(-1);
        }

        public void StopWaitingForHint()
        {
            if (_waitingForShakeSeq == null) return;
            _waitingForShakeSeq.Kill();
            _waitingForShakeSeq = null;
        }
        
        public void OnFixedUpdate()
        {
            // Re-arms the hint wait whenever the board is idle, nothing is scheduled or shaking,
            // and the puzzle is unfinished.
            if (!_m3Core.disableWaitingForShake && _waitingForShakeSeq == null && _shakingSeq == null && _m3Core.movingTokens.Count == 0 && !_m3Core.PuzzleValues.IsComplete)
            {
                SetUpWaitingForShake();
            }
            // Autoplay runs only while the rainbow meter is below its maximum. It plays one
            // NextMove per fixed update.
            if (_m3Core.autoPlay && _m3Core.currentRainbowValue < _m3Core.maxRainbowValue)
            {
                if (_m3Core.PuzzleValues.IsComplete || _m3Core.PuzzleValues.IsFailed)
                {
                    _m3Core.EditorUtils.LoadNext();
                    MonoBehaviour.print("Puzzle auto reloaded");
                    // The hint referred to the previous board. autoPlay is assigned true again
                    // after the load.
                    _hint = null;
                    _m3Core.autoPlay = true;
                }
                else
                {
                    NextMove();
                }
            }
        }

        public AbstractBomb CreateBomb(List<AbstractToken> list, AbstractToken host, List<AbstractToken> collateralBombs)
        {
            // The size is capped at 7, so with the minimum of 4 from IsCreatesBomb the names run
            // from BombMatch4 to BombMatch7, matching keys in _tokenMakers. A match of 5 gives
            // BombMatch5, and a match of 9 gives BombMatch7.
            var count = list.Count >= 7 ? 7 : list.Count;
            // The host leaves the model first so the bomb can take its point.
            _m3Core.RemoveTokenFromModel(host.Point);
            _m3Core.SoundController.Play(_mechanicNode.CreateBonusSound);
            var bomb = (AbstractBomb)_m3Core.AddByPoint(host.Point, Singleton<M3Prefabs>.Instance.GetTokenByName("BombMatch" + count), null, null, false);

            if (collateralBombs.Count > 0)
            {
                // A bomb made while other bombs are caught in the same pop starts out locked.
                bomb.IsBombLocked = true;
            }
            bomb.ShowAppearenceFx();
            return bomb;
        }

        public bool IsCreatesBomb(List<AbstractToken> list, AbstractToken host)
        {
            // Needs at least four tokens and no finished puzzle. The host may be null; if present,
            // it must not be a bomb, gun or tractor.
            return list.Count >= 4 
                && (host == null || !host.IsBomb)
                && !_m3Core.PuzzleValues.IsComplete
                && !(host is GunToken) 
                && !(host is ColoredTractorToken);
        }

        public void RemoveMatchesBy3(bool keepFixedColors = false)
        {
            // Twenty passes, each rescanning color tokens for three-in-a-row and giving each
            // flagged token a random color. Matches can survive all passes.
            for (int i = 0; i < 20; i++)
            {
                OrderedSet<AbstractToken> wrong = _m3Core.Scanner.ScanFor3(_m3Core.tokens.Values.OfType<AbstractColorToken>().Select(token => (AbstractToken) token).ToList());
                foreach (AbstractToken abstractToken in wrong)
                {
                    // Cells whose FixedColorCell value is above 0 keep their color when
                    // keepFixedColors is set.
                    if (keepFixedColors && _m3Core.Cells[abstractToken.Point]["FixedColorCell"] > 0)
                    {
                        continue;
                    }
                    AbstractColorToken token = abstractToken as AbstractColorToken;
                    if (token != null)
                    {
                        token.Color = AbstractColorToken.RandomColor();
                    }
                }
            }
        }

        public bool IsGoodBoard()
        {
            // Uses the same bomb test as FindActiveBomb but does not count adjacent rainbows.
            var hasMove = _m3Core.Scanner.ScanFor2() != null;
            var hasReadyBomb = _m3Core.tokens.Values.FirstOrDefault(t => t.IsBomb && t.IsInteractive && t.CanExplode) != null;
            return hasMove || hasReadyBomb;
        }

        public void Update_Pop()
        {
            if (!_m3Core.allowMatch3) return;
            if (_m3Core.GoingToPopAttempt.Count > 0)
            {
                // The queue is copied and cleared before processing, so tokens queued during
                // TryPop wait for the next call instead of changing the list being walked.
                List<AbstractToken> copy = _m3Core.GoingToPopAttempt.ToList();
                _m3Core.GoingToPopAttempt.Clear();
                foreach (var abstractToken in copy)
                {
                    _m3Core.TryPop(_m3Core.Scanner.ScanFor3(abstractToken));
                }
            }
        }

        public float GetDelayToToken(AbstractToken t1, AbstractToken t2, M3Core.PopContext ctx)
        {
            // A null first token means no delay. In the other branches t2 must be non-null.
            if (t1 == null)
            {
                return 0f;
            }
            if (ctx != null && ctx.isDoubleRainbow)
            {
                // Double rainbows delay 0.05 s per unit of distance, so distance 4 gives 0.2 s.
                return t1.Point.DistanceFrom(t2.Point) * 0.05f;
            }
            if (t1.IsNormalBomb || t1 is GunToken || t1 is ColoredTractorToken)
            {
                // Bombs, guns and tractors delay 0.1 s per unit of distance, so distance 3 gives
                // 0.3 s.
                float delay = 0.1f*t1.Point.DistanceFrom(t2.Point);
                return delay;
            }
            return 0f;
        }

        public void Clear()
        {
            _m3Core.autoPlay = false;
            _tutorialController.Clear();
            _m3Core.UIController.SetSteps(0, 0);
            UpdateRainbowView();
        }

        public void ResetCheck()
        {

        }

        public string FolderName
        {
            get { return "M3Puzzles"; }
        }

        public IEnumerable<KeyValuePair<string, Func<AbstractToken>>> TokenMakers
        {
            get { return _tokenMakers; }
        }

        public string NodesFolder
        {
            get { return NodesFolderName; }
        }

        public int Side
        {
            get { return 115; }
        }

        public void OnPuzzleLoaded()
        {
            // Must run before CreateBomb, which reads the bonus sound from this node.
            _mechanicNode = ClassicM3MechanicNode.Instance;
            _tutorialController.Start();
            UpdateRainbowView();
        }

        public void OnTokenSelected(RectPoint point, bool value)
        {
            CellController cell;
            _m3Core.Cells.TryGetValue(point, out cell);
            // Points without a cell are ignored.
            if (cell != null)
            {
                cell.IsInGameSelected = value;
            }
        }

        public void ClearBombsOnWin()
        {
            // Only bombs that are both bombs and free count.
            int normalBombCount = _m3Core.tokens.Values.Count(t => t.IsBomb && t.IsFree);
            _m3Core.PiggyBankController.Show();
            if (normalBombCount > 0)
            {
                TryFinalDetonate();
            }
            else
            {
                _m3Core.PuzzleValues.AllBombsCleared = true;
                // Leftover steps go to the piggy bank, starting from the steps display. For
                // example, maxSteps 30 and currentStep 22 give 8.
                _m3Core.PiggyBankController.Increment(_m3Core.UIController.GetStepsTarget().position + Vector3.back, _m3Core.maxSteps - _m3Core.currentStep, _m3Core.PiggyBankController.FinalizePiggy);
            }
        }

        private void TryFinalDetonate()
        {
            // Detonation only happens once the puzzle is complete.
            if (_m3Core.PuzzleValues.IsComplete)
            {
                _m3Core.EditorUtils.FinalDetonate();
            }
        }
    }
}

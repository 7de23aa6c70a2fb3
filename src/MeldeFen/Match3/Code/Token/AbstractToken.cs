/*
 * Base of every match-three token: a pooled view on one board point that holds the token
 * mechanics (ice, chains, crates, snow, beetles, flashers). M3Core places a token with Init, Clear,
 * InitColor and LoadArgs, keeps it in the model (OnAddedToModel, OnRemovedFromModel) and pops it.
 * Pop stores the pop context and reads CanBeRemovedByThisPop at once. After the delay it asks the
 * token's mechanics, whose answers are ANDed, then runs OnPop; a token that goes hits its cell's
 * mechanics and plays its pop. At the end of the returned sequence the token has left the model
 * and its lock is cleared. The flags tell the board what it may do with the token, and subclasses
 * override them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Json;
using MeldeFen.Match3.Code.Mechanic;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Token;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Code.Token
{
    public abstract class AbstractToken : AbstractMechanicsHodler
    {
        /// <summary>
        /// The four orthogonal steps clockwise, so directions[i] followed by directions[(i + 1) % 4]
        /// reaches a diagonal neighbour. It is the array CellController.BorderDirections.
        /// </summary>
        public static readonly RectPoint[] directions = CellController.BorderDirections;

        private const string MovingLockKey = "movingLock";

        public int id;

        /// <summary>
        /// The token's main sprite.
        /// </summary>
        public tk2dBaseSprite sprite;

        /// <summary>
        /// Pooled objects shown on the token, by key. Whoever adds a part removes it.
        /// </summary>
        public readonly Dictionary<string, Transform> parts = new Dictionary<string, Transform>();

        /// <summary>
        /// Lock and unlock history, written by the editor's logger.
        /// </summary>
        public readonly List<string> Journal = new List<string>();

        /// <summary>
        /// The pop running or last run on this token; PopContext.Empty before the first.
        /// </summary>
        protected M3Core.PopContext popContext = M3Core.PopContext.Empty;

        private TokenColor _color = TokenColor.All;
        private bool _isMoving;
        private bool _isSelected;
        private bool _isRemovedByPop;
        private Sequence _selectionSeq;

        public event Action OnAddedToModelEvent;
        public event Action OnRemovedFromModelEvent;
        public event Action OnRemovedByPopEvent;
        /// <summary>
        /// Raised with (isUpdateSelf, isUpdateAround, points) when the token's view moved, so
        /// borders drawn from it can follow.
        /// </summary>
        public event Action<bool, bool, RectPoint[]> VisualPositionChangedEvent;

        public RectPoint Point { get; set; }

        /// <summary>
        /// Delay of the victim whose pop reached this token as a neighbour.
        /// </summary>
        public float NeighbourDelay { get; set; }

        public M3Core.PopContext PopContext
        {
            get { return popContext; }
        }

        /// <summary>
        /// Tokens without a colour of their own report All.
        /// </summary>
        public virtual TokenColor Color
        {
            get { return _color; }
            set { _color = value; }
        }

        /// <summary>
        /// Set only through M3Core.MarkAsMoving and ClearMovingMark. While M3Core.showLocks is set,
        /// a locked token shows the MovingLock mark.
        /// </summary>
        public bool IsMoving
        {
            get { return _isMoving; }
            set
            {
                _isMoving = value;
                if (Core.showLocks || parts.ContainsKey(MovingLockKey))
                {
                    UpdateTokenPartView(parts, _isMoving && Core.showLocks, MovingLockKey, transform,
                        AbstractMechanicNode<CellMechanicNode>.Instance.MovingLock, SimplyRemovePart, null, -0.5f);
                }
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                if (value)
                {
                    StartSelectionTween();
                }
                else
                {
                    StopSelectionTween();
                }
                Core.Control.OnTokenSelected(Point, value);
            }
        }

        #region Flags

        /// <summary>
        /// No mechanic holds the token (ice, chains, crate or snow at level 0).
        /// </summary>
        public bool IsFree
        {
            get { return _mechanics.Values.All(mechanic => mechanic.ContainerLevel() <= 0); }
        }

        /// <summary>
        /// The player may move it.
        /// </summary>
        public virtual bool IsInteractive
        {
            get { return true; }
        }

        public bool IsInteractiveAndFree
        {
            get { return IsInteractive && IsFree; }
        }

        /// <summary>
        /// It stays in its cell: it does not fall and stops shots. A token held by a mechanic is
        /// fixed.
        /// </summary>
        public virtual bool IsFixed
        {
            get { return !IsFree; }
        }

        public virtual bool IsBomb
        {
            get { return false; }
        }

        /// <summary>
        /// A bomb that blows its SelectVictims cells; rainbows are not.
        /// </summary>
        public bool IsNormalBomb
        {
            get { return IsBomb && !IsRainbow; }
        }

        public virtual bool IsRainbow
        {
            get { return false; }
        }

        /// <summary>
        /// Bombs pass it by while it is free.
        /// </summary>
        public virtual bool IsImmuneToBombs
        {
            get { return false; }
        }

        public virtual bool CanExplode
        {
            get { return false; }
        }

        /// <summary>
        /// Whether the current pop takes the token off the board. Pop reads it before any OnPop
        /// runs.
        /// </summary>
        public virtual bool CanBeRemovedByThisPop
        {
            get { return true; }
        }

        /// <summary>
        /// Its removal by a pop reaches its neighbours.
        /// </summary>
        public virtual bool CanAffectNeighbours
        {
            get { return false; }
        }

        /// <summary>
        /// As the host of a pop it breaks stone.
        /// </summary>
        public virtual bool CanDestroyStone
        {
            get { return false; }
        }

        /// <summary>
        /// A still token of a real colour that nothing hides can be part of a match.
        /// </summary>
        public virtual bool IsReadyForMatching
        {
            get
            {
                return !IsMoving && !IsHiddenUnderCoverMechanic && Color != TokenColor.All && Color != TokenColor.None;
            }
        }

        /// <summary>
        /// A crate or snow covers the token, so its colour does not show.
        /// </summary>
        public bool IsHiddenUnderCoverMechanic
        {
            get { return this[MECH.Crate] > 0 || this[MECH.Snow] > 0; }
        }

        /// <summary>
        /// Rainbow meter value and coins a bomb earns when it pops.
        /// </summary>
        public virtual int BombPrice
        {
            get { return 1; }
        }

        #endregion

        #region Life cycle

        /// <summary>
        /// Puts the token on the board.
        /// </summary>
        public virtual void Init(M3Core m3Core)
        {
            transform.parent = m3Core.Transform;
        }

        /// <summary>
        /// Resets a pooled token: mechanics, parts, selection, size and turn, pop state and
        /// colour.
        /// </summary>
        public virtual void Clear()
        {
            StopSelectionTween();
            _isSelected = false;
            ClearMechanics();
            foreach (var part in parts.Values)
            {
                Core.Pool.Despawn(part);
            }
            parts.Clear();
            transform.ResetScale();
            transform.localEulerAngles = Vector3.zero;
            popContext = M3Core.PopContext.Empty;
            NeighbourDelay = 0f;
            _isRemovedByPop = false;
            _color = TokenColor.All;
            Journal.Clear();
        }

        /// <summary>
        /// Takes the level's colour when one is given; without one the token keeps its own.
        /// </summary>
        public virtual void InitColor(TokenColor? tokenColor = null)
        {
            if (tokenColor.HasValue)
            {
                Color = tokenColor.Value;
            }
        }

        /// <summary>
        /// Loads the mechanics the args name, then the token's own args. Null args load nothing but
        /// still reach LoadArgsImpl.
        /// </summary>
        public void LoadArgs(JsonArgs args)
        {
            if (args != null)
            {
                LoadMechanicsArgs(args);
            }
            LoadArgsImpl(args);
        }

        /// <summary>
        /// Hook for the token's own args; the base token has none.
        /// </summary>
        protected virtual void LoadArgsImpl(JsonArgs args)
        {
        }

        /// <summary>
        /// The level-file record; name is the token type, the key its maker is registered under.
        /// </summary>
        public JsonToken ToJson()
        {
            return new JsonToken
            {
                x = Point.X,
                y = Point.Y,
                name = GetType().Name,
                color = (int) Color,
                args = GetArgsNullable()
            };
        }

        /// <summary>
        /// Registers the token type in the level mechanics with spawn frequency 0, so the designer
        /// can raise it.
        /// </summary>
        protected void InitWithFrequencySetting()
        {
            Core.AddJsonMechanic(GetType().Name, new JsonMechanic
            {
                Values = new Dictionary<string, int> { { "tFreq", 0 } }
            });
        }

        public void OnAddedToModel()
        {
            if (OnAddedToModelEvent != null)
            {
                OnAddedToModelEvent();
            }
        }

        public void OnRemovedFromModel()
        {
            if (OnRemovedFromModelEvent != null)
            {
                OnRemovedFromModelEvent();
            }
        }

        /// <summary>
        /// With no arguments only the token itself is refreshed.
        /// </summary>
        public void OnVisualPositionChangedEvent(bool isUpdateSelf = true, bool isUpdateAround = false, RectPoint[] points = null)
        {
            if (VisualPositionChangedEvent != null)
            {
                VisualPositionChangedEvent(isUpdateSelf, isUpdateAround, points);
            }
        }

        #endregion

        #region Pop

        /// <summary>
        /// Pops the token after delay. The sequence ends once the pop is over, and the caller must
        /// have locked the token.
        /// </summary>
        public Sequence Pop(M3Core.PopContext context, bool isCreatesBomb, float delay)
        {
            popContext = context;
            var canBeRemoved = CanBeRemovedByThisPop;
            var isRemoved = false;
            var seq = DOTween.Sequence();
            if (delay > 0f)
            {
                seq.AppendInterval(delay);
            }
            seq.AppendCallback(() => isRemoved = PopNow(canBeRemoved, isCreatesBomb));
            seq.AppendInterval(Core.simulationDurationPerCell);
            seq.AppendCallback(() =>
            {
                if (isRemoved)
                {
                    RemoveFromModelOnPop();
                    if (OnRemovedByPopEvent != null)
                    {
                        OnRemovedByPopEvent();
                    }
                }
                Core.ClearMovingMark(this, "Pop");
            });
            return seq;
        }

        /// <summary>
        /// Mechanics first: when one of them keeps the token, OnPop does not run. A token that is
        /// already leaving ignores further pops.
        /// </summary>
        private bool PopNow(bool canBeRemoved, bool isCreatesBomb)
        {
            if (_isRemovedByPop)
            {
                return false;
            }
            if (!PopMechanics())
            {
                return false;
            }
            OnPop();
            if (!canBeRemoved)
            {
                return false;
            }

            _isRemovedByPop = true;
            StopSelectionTween();
            CellController cell;
            if (Core.Cells.TryGetValue(Point, out cell))
            {
                cell.PopMechanics();
            }
            PlayPopTween(isCreatesBomb, transform, Core.simulationDurationPerCell, GetCollectableTarget());
            return true;
        }

        protected void RemoveFromModelOnPop()
        {
            AbstractToken token;
            if (Core.tokens.TryGetValue(Point, out token) && token == this)
            {
                Core.RemoveTokenFromModel(Point);
            }
        }

        /// <summary>
        /// Hook for what the token does when popped, whether or not it goes.
        /// </summary>
        protected virtual void OnPop()
        {
        }

        /// <summary>
        /// The goal a popped token flies to; none by default.
        /// </summary>
        protected virtual PuzzleTargetInst GetCollectableTarget()
        {
            return null;
        }

        /// <summary>
        /// Shrinks the token with its pop effect and sound, then takes it off the board. The token
        /// that turns into a new bomb only shrinks.
        /// </summary>
        protected virtual void PlayPopTween(bool isCreatesBomb, Transform tr, float baseDuration, PuzzleTargetInst collectableTarget)
        {
            if (!isCreatesBomb)
            {
                if (IsBomb)
                {
                    ShowBlowFx();
                }
                else
                {
                    ShopPopFx();
                }
                Core.SoundController.PlayPop(this);
            }
            tr.DOScale(new Vector3(0f, 0f, 1f), baseDuration).SetEase(Ease.InQuad).OnKill(() =>
            {
                RemoveFromModelOnPop();
                DespawnOnPop(tr, collectableTarget);
            });
        }

        protected virtual void DespawnOnPop(Transform tr, PuzzleTargetInst collectableTarget)
        {
            Core.Pool.Despawn(tr);
        }

        /// <summary>
        /// The cells a pop hosted by this token reaches: only its own.
        /// </summary>
        public virtual OrderedSet<RectPoint> SelectVictims()
        {
            return new OrderedSet<RectPoint> { Point };
        }

        /// <summary>
        /// A neighbour at source was removed by a pop. Tokens that are moving (victims of the same
        /// pop among them) and tokens behind a divider are not reached.
        /// </summary>
        public void BaseOnNeighbourPop(AbstractToken source, HashSet<AbstractToken> set)
        {
            if (IsMoving)
            {
                return;
            }
            if (CellDividersMechanicNode.IsThereBorderBetween(source.Point, Point))
            {
                return;
            }
            OnNeighbourPop(source, set);
        }

        /// <summary>
        /// Adding this token to set makes it pop with the neighbour. By default only a token hidden
        /// under a crate or snow joins: it cannot match, so its cover takes the neighbours' hits.
        /// </summary>
        protected virtual void OnNeighbourPop(AbstractToken token, HashSet<AbstractToken> set)
        {
            if (IsHiddenUnderCoverMechanic)
            {
                set.Add(this);
            }
        }

        /// <summary>
        /// Three points in a line from this token whose tokens would match if they had one colour,
        /// or null.
        /// </summary>
        public List<RectPoint> GetM3Neighbours()
        {
            foreach (var direction in directions)
            {
                var points = new List<RectPoint> { Point, Point + direction, Point + direction * 2 };
                if (points.All(CanBeRecoloured)
                    && !CellDividersMechanicNode.IsThereBorderBetween(points[0], points[1])
                    && !CellDividersMechanicNode.IsThereBorderBetween(points[1], points[2]))
                {
                    return points;
                }
            }
            return null;
        }

        private bool CanBeRecoloured(RectPoint point)
        {
            AbstractToken token;
            Core.tokens.TryGetValue(point, out token);
            return token != null && token.IsInteractiveAndFree && token.IsReadyForMatching;
        }

        public void ApplyByMainDirections(Action<AbstractToken> action)
        {
            foreach (var direction in directions)
            {
                AbstractToken token;
                if (Core.tokens.TryGetValue(Point + direction, out token))
                {
                    action(token);
                }
            }
        }

        public bool TryGetCollectableMechanic(out ICollectableMechanic collectable)
        {
            collectable = _mechanics.Values
                .Where(mechanic => mechanic.ContainerLevel() > 0)
                .OfType<ICollectableMechanic>()
                .FirstOrDefault();
            return collectable != null;
        }

        #endregion

        #region Editor

        /// <summary>
        /// Editor step up; by default passed to the mechanics.
        /// </summary>
        public virtual void OnShiftPlus()
        {
            foreach (var mechanic in _mechanics.Values.ToList())
            {
                mechanic.OnShiftPlus();
            }
        }

        public virtual void OnShiftMinus()
        {
            foreach (var mechanic in _mechanics.Values.ToList())
            {
                mechanic.OnShiftMinus();
            }
        }

        #endregion

        #region Motion

        /// <summary>
        /// Puts the view back on its cell at rest size and turn.
        /// </summary>
        public void ResetTokenPosition()
        {
            transform.localPosition = Core.map[Point];
            transform.localEulerAngles = Vector3.zero;
            transform.ResetScale();
        }

        /// <summary>
        /// A small hop on the cell.
        /// </summary>
        public void Jump()
        {
            var rest = Core.map[Point];
            var seq = DOTween.Sequence();
            seq.Append(transform.DOLocalMove(rest + new Vector3(0f, Core.Side * 0.2f, 0f), 0.1f).SetEase(Ease.OutQuad));
            seq.Append(transform.DOLocalMove(rest, 0.1f).SetEase(Ease.InQuad));
        }

        /// <summary>
        /// A refused move: the token nudges toward direction and comes back.
        /// </summary>
        public void CantGoShake(RectPoint direction)
        {
            var rest = Core.map[Point];
            var shift = new Vector3(direction.X, direction.Y, 0f) * (Core.Side * 0.15f);
            var seq = DOTween.Sequence();
            seq.Append(transform.DOLocalMove(rest + shift, 0.08f));
            seq.Append(transform.DOLocalMove(rest, 0.08f));
        }

        /// <summary>
        /// One hint wiggle of 0.8 s, started index * 0.1 s late (a negative index starts at once).
        /// The token is added to shakingList, so the caller can reset it when the hint stops.
        /// </summary>
        public Tween Shake(List<AbstractToken> shakingList, int index)
        {
            shakingList.Add(this);
            var seq = DOTween.Sequence();
            if (index > 0)
            {
                seq.AppendInterval(index * 0.1f);
            }
            seq.Append(transform.DOScale(new Vector3(1.1f, 1.1f, 1f), 0.2f));
            seq.Append(transform.DOLocalRotate(new Vector3(0f, 0f, 8f), 0.1f));
            seq.Append(transform.DOLocalRotate(new Vector3(0f, 0f, -8f), 0.2f));
            seq.Append(transform.DOLocalRotate(Vector3.zero, 0.1f));
            seq.Append(transform.DOScale(Vector3.one, 0.2f));
            return seq;
        }

        private void StartSelectionTween()
        {
            StopSelectionTween();
            _selectionSeq = DOTween.Sequence();
            _selectionSeq.Append(transform.DOScale(new Vector3(1.15f, 1.15f, 1f), 0.3f));
            _selectionSeq.Append(transform.DOScale(Vector3.one, 0.3f));
            _selectionSeq.SetLoops(-1);
        }

        public void StopSelectionTween()
        {
            if (_selectionSeq == null)
            {
                return;
            }
            _selectionSeq.Kill();
            _selectionSeq = null;
            transform.ResetScale();
        }

        /// <summary>
        /// The token leaves a cancelled line and settles back on its cell.
        /// </summary>
        public void OnLostSelection()
        {
            StopSelectionTween();
            transform.DOLocalMove(Core.map[Point], 0.1f);
        }

        public virtual void Fade(float target, float duration, float delay = 0)
        {
            sprite.DOFade(target, duration).SetDelay(delay);
        }

        #endregion

        #region Effects

        /// <summary>
        /// Debris of a hit: it grows on the token and is despawned.
        /// </summary>
        public void ShowDebrisTween(Transform prefab)
        {
            var debris = SpawnFx(prefab);
            debris.DOScale(new Vector3(1.5f, 1.5f, 1f), 0.5f).OnKill(() => Core.Pool.Despawn(debris));
        }

        public void ShowBlowFx()
        {
            DespawnAfter(SpawnFx(AbstractMechanicNode<ClassicM3MechanicNode>.Instance.BlowFxs.RandomItem()), 1f);
        }

        public void ShowAppearenceFx()
        {
            DespawnAfter(SpawnFx(AbstractMechanicNode<CellMechanicNode>.Instance.BonusFx), 1f);
        }

        public void ShopPopFx()
        {
            DespawnAfter(SpawnFx(AbstractMechanicNode<CellMechanicNode>.Instance.TokenPop), 1f);
        }

        /// <summary>
        /// An effect in front of the token, beside it on the board, so it outlives the token.
        /// </summary>
        private Transform SpawnFx(Transform prefab)
        {
            var fx = Core.Pool.Spawn(prefab);
            fx.parent = transform.parent;
            fx.ResetScale();
            fx.localPosition = transform.localPosition + new Vector3(0f, 0f, -5f);
            return fx;
        }

        private void DespawnAfter(Transform fx, float time)
        {
            var seq = DOTween.Sequence();
            seq.AppendInterval(time);
            seq.OnKill(() => Core.Pool.Despawn(fx));
        }

        #endregion

        #region Parts

        /// <summary>
        /// Shows the part under key: spawned once from prefab under parent at depth z and handed
        /// to init. When hidden it is taken away through remove.
        /// </summary>
        public static void UpdateTokenPartView(Dictionary<string, Transform> parts, bool isVisible, string key, Transform parent, Transform prefab,
            Action<Dictionary<string, Transform>, string, IPool> remove, Action<Transform> init = null, float z = -0.1f)
        {
            var core = Singleton<M3Core>.Instance;
            if (!isVisible)
            {
                remove(parts, key, core.Pool);
                return;
            }
            if (parts.ContainsKey(key))
            {
                return;
            }

            var part = core.Pool.Spawn(prefab);
            part.parent = parent;
            part.ResetScale();
            part.localPosition = new Vector3(0f, 0f, z);
            parts.Add(key, part);
            core.TechUtils.UpdateTokenPartView(prefab, part);
            if (init != null)
            {
                init(part);
            }
        }

        public static void SimplyRemovePart(Dictionary<string, Transform> parts, string key, IPool pool)
        {
            Transform part;
            if (!parts.TryGetValue(key, out part))
            {
                return;
            }
            parts.Remove(key);
            pool.Despawn(part);
        }

        /// <summary>
        /// One part per level, keyed key + index: prefabs[i] shows while i is below level, and a
        /// part above the level goes through despawn.
        /// </summary>
        public void UpdateSeparatePartsView(int level, string key, Transform[] prefabs, Action<Transform> despawn)
        {
            for (var i = 0; i < prefabs.Length; i++)
            {
                var partKey = key + i;
                Transform part;
                var isShown = parts.TryGetValue(partKey, out part);
                if (i < level && !isShown)
                {
                    part = Core.Pool.Spawn(prefabs[i]);
                    part.parent = transform;
                    part.ResetScale();
                    part.localPosition = new Vector3(0f, 0f, -0.3f);
                    parts.Add(partKey, part);
                }
                else if (i >= level && isShown)
                {
                    parts.Remove(partKey);
                    despawn(part);
                }
            }
        }

        public void DespawnPartNow(Transform part)
        {
            Core.Pool.Despawn(part);
        }

        /// <summary>
        /// The part leaves the token, grows and is despawned.
        /// </summary>
        public void DespawnPartWithScaleTween(Transform part)
        {
            part.parent = transform.parent;
            part.DOScale(new Vector3(1.3f, 1.3f, 1f), 0.2f).OnKill(() => Core.Pool.Despawn(part));
        }

        #endregion
    }
}

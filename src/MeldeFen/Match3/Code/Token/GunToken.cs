/*
 * A fixed, non-interactive gun that shoots along one of four directions, pops the tokens in its
 * line and removes itself once its charges run out. A neighbour pop adds it to the pop set while
 * it is free, and OnPop queues it for activation while it has charges. Activate computes the line
 * with GetPoints, pops those cells and plays a bullet tween sized by the count GetPoints cached,
 * so GetPoints must run first. The facing is saved under "rotation", cycled by Rotate and shown by
 * enabling one of the first four child objects.
 */
using System.Collections.Generic;
using Assets.MeldeFen.Match3;
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token;
using MeldeFen.Match3.Token;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Code.Token
{
    public class GunToken : AbstractToken, IActivatableMechanic, IRotatable
    {
        public tk2dTextMesh ChargesText;

        /// <summary>
        /// Indexed by _rotation: 0 South, 1 East, 2 North, 3 West; UpdateRotationView enables the
        /// child object with the same index.
        /// </summary>
        private readonly RectPoint[] _directions = new[]
        {
            RectPoint.South,
            RectPoint.East,
            RectPoint.North,
            RectPoint.West
        };

        /// <summary>
        /// Shots left; Clear resets it to 2.
        /// </summary>
        private int _charges = 2;
        private int _rotation;
        /// <summary>
        /// Number of cells GetPoints last returned; it sets the bullet's travel distance and time.
        /// </summary>
        private int _cachedVictimsCount;

        public override bool IsFixed { get { return true; } }

        public override bool IsInteractive { get { return false; } }

        public override void Clear()
        {
            base.Clear();
            _charges = 2;
            UpdateTextView();
            UpdateRotationView();
        }

        private void UpdateRotationView()
        {
            for (var i = 0; i < _directions.Length; i++)
            {
                transform.GetChild(i).gameObject.SetActive(i == _rotation);
            }
        }

        public override OrderedSet<RectPoint> SelectVictims()
        {
            return new OrderedSet<RectPoint> { Point };
        }

        public override bool CanDestroyStone { get { return true; } }

        private OrderedSet<RectPoint> GetPoints()
        {
            var res = new OrderedSet<RectPoint>();
            var dir = _directions[_rotation];
            var pos = Point + dir;
            AbstractToken target;
            Core.tokens.TryGetValue(pos, out target);
            // Walks outward while the cell exists and is not hidden and holds nothing, a movable
            // non-bomb token or a moving token.
            while (!Core.IsNoCellOrHidden(pos)
                   && ((target == null) || (!target.IsFixed && !target.IsBomb) || target.IsMoving))
            {
                var bomb = target as AbstractBomb;
                var isNotLockedBomb = bomb == null || !bomb.IsBombLocked;
                // Locked bombs passed over are left out of the victim set.
                if (target == null || isNotLockedBomb)
                {
                    res.Add(pos);
                }
                pos += dir;
                Core.tokens.TryGetValue(pos, out target);
            }
            // The walk stopped on a non-moving fixed or bomb token, and that first blocker is hit
            // as well.
            if (!Core.IsNoCellOrHidden(pos) && target != null)
            {
                res.Add(pos);
            }
            _cachedVictimsCount = res.Count;
            return res;
        }

        protected override void OnNeighbourPop(AbstractToken token, HashSet<AbstractToken> set)
        {
            if (IsFree)
            {
                set.Add(this);
            }
        }

        protected override void OnPop()
        {
            if (_charges > 0)
            {
                Core.ReadyToActivateTokens.Add(this);
            }
        }

        public override void Fade(float target, float duration, float delay = 0)
        {
            base.Fade(target, duration, delay);
            ChargesText.DOFade(target, duration).SetDelay(delay);
        }

        private void UpdateTextView()
        {
            ChargesText.text = _charges.ToString();
        }

        private void LaunchBulletTween()
        {
            // The gun is brought forward to z -6 for the shot and put back when the bullet tween
            // ends.
            var initZ = transform.localPosition.z;
            transform.SetLocalZ(-6);
            var bullet = Core.Pool.Spawn(AbstractMechanicNode<GunMechanicNode>.Instance.Projectile);
            var initPos = transform.localPosition;
            initPos.z = -5;
            bullet.localPosition = initPos;
            var shift = _directions[_rotation];
            // The bullet travels one cell side per victim: with 3 victims it ends 3*Core.Side from
            // the gun.
            var finalPosition = initPos + new Vector3(shift.X, shift.Y, 0)*Core.Side*_cachedVictimsCount;
            // Duration scales with simulation speed: 3 victims at simulationDurationPerCell 0.187
            // take 0.1*3*1 = 0.3 s.
            bullet.DOLocalMove(finalPosition, 0.1f*_cachedVictimsCount*(Core.simulationDurationPerCell/0.187f)).SetEase(Ease.Linear).OnKill(()=>
            {
                Core.Pool.Despawn(bullet);
                transform.SetLocalZ(initZ);
            });
            Core.SoundController.Play(AbstractMechanicNode<GunMechanicNode>.Instance.GunShot);
        }

        public void Rotate()
        {
            _rotation = (_rotation + 1) % 4;
            UpdateRotationView();
        }

        public override bool CanBeRemovedByThisPop
        {
            // A gun with charges left survives any pop.
            get { return base.CanBeRemovedByThisPop && !(_charges > 0); }
        }

        protected override void LoadArgsImpl(JsonArgs args)
        {
            if (args == null || args.ints.IsEmpty())
            {
                return;
            }

            _rotation = args.ints["rotation"];
            UpdateRotationView();
        }

        public override JsonArgs GetArgs()
        {
            var jsonArgs = base.GetArgs();
            jsonArgs.ints.Add("rotation", _rotation);
            return jsonArgs;
        }

        public void Activate()
        {
            if (!IsFree || _charges < 0)
            {
                return;
            }
            if (_charges > 0)
            {
                var points = GetPoints();
                Core.PopTokens(new M3Core.PopContext
                {
                    host = this,
                    points = points,
                    tokens = Core.Lock(Core.GetBombReadyTokensByPoints(points), "Lock"),
                    affectNeighbours = false
                });
                LaunchBulletTween();
            }
            // Starting at 2, the first activation fires and leaves 1; the second fires, leaves 0
            // and goes on to pop the gun itself.
            _charges--;
            UpdateTextView();
            if (_charges > 0)
            {
                return;
            }
            Core.PopTokens(new M3Core.PopContext
            {
                tokens = Core.Lock(new HashSet<AbstractToken> { this }, "Lock")
            });
        }
    }
}

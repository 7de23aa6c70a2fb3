/*
 * Implements the rainbow bomb. It clears every token of one colour, or every cone, and can also
 * cover every visible cell when two rainbows combine. The victim selectors put the rainbow itself
 * first. LaunchWithRays then draws plasma rays from the first victim to each of the others.
 * DrawPlasmaLine works out each ray's angle and grows its width with a tween. A pooled ray point
 * marks each target until its delay sequence is killed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Code.Utils;
using MeldeFen.Match3.Code.Pool;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using Gamelogic.Extensions.Algorithms;
using UnityEngine;
using Random = UnityEngine.Random;

namespace MeldeFen.Match3.Token
{
    public class RainbowToken : AbstractBomb, IResponsiveUIElement
    {
        /// <summary>
        /// The rainbow can only explode when at least one orthogonal-direction neighbour is free
        /// and has a real colour.
        /// </summary>
        public override bool CanExplode
        {
            get
            {
                return GetNeighboursCount() > 0;
            }
        }

        public override bool IsRainbow
        {
            get { return true; }
        }

        public override bool IsImmuneToBombs
        {
            get { return true; }
        }

        public override bool CanAffectNeighbours
        {
            get { return true; }
        }

        /// <summary>
        /// Builds a list of neighbours that are free and not coloured All, and returns the list's
        /// count.
        /// </summary>
        private int GetNeighboursCount()
        {
            var tokens = new List<AbstractToken>();

            foreach (var dir in M3Common.NeighbourDirections)
            {
                var p = Point + dir;

                AbstractToken token;
                // TryGetValue leaves token null for empty points, so missing neighbours are
                // skipped.
                Core.tokens.TryGetValue(p, out token);

                if (token != null && token.IsFree && token.Color != TokenColor.All)
                {
                    tokens.Add(token);
                }
            }

            return tokens.Count;
        }

        /// <summary>
        /// Returns null for an All-coloured token unless it is a cone. Moving tokens and tokens
        /// hidden under a cover mechanic are always left out.
        /// </summary>
        public OrderedSet<AbstractToken> SelectRainbowVictims(AbstractToken token)
        {
            if (token.Color == TokenColor.All && !(token is ConeToken))
                return null;

            IEnumerable<AbstractToken> otherTokens;

            if (token is ConeToken)
            {
                otherTokens = Core.tokens.Values.Where(t => !t.IsMoving && t is ConeToken && !t.IsHiddenUnderCoverMechanic);
            }
            else
            {
                otherTokens = Core.tokens.Values.Where(t => !t.IsMoving && t.Color == token.Color && !t.IsHiddenUnderCoverMechanic);
            }

            // Seeding with this keeps the rainbow as the first entry, ahead of the other victims.
            var victims = new OrderedSet<AbstractToken> {this};

            victims.AddRange(otherTokens);

            return victims;
        }

        /// <summary>
        /// Collects the points of every visible cell, with the rainbow's own point added first.
        /// </summary>
        public OrderedSet<RectPoint> SelectDoubleRainbowVictims()
        {
            var victims = Core.Cells.Values.Where(cell => cell.IsVisible).Select(cell => cell.Point);
            var set = new OrderedSet<RectPoint>() {Point};
            set.AddRange(victims);

            return set;
        }

        /// <summary>
        /// The set must not be empty, since element 0 is the origin of every ray. Each further
        /// victim gets its own callback, so all rays start at once, and then a 1-second interval
        /// follows.
        /// </summary>
        public Sequence LaunchWithRays(HashSet<AbstractToken> set)
        {
            var victims = set.ToList();

            var seq = DOTween.Sequence();

            var first = victims[0];

            seq.AppendCallback(() => Core.SoundController.Play(AbstractMechanicNode<ClassicM3MechanicNode>.Instance.RainbowFxSound));

            var rays = new List<Transform>();

            foreach (var token in victims.Skip(1))
            {
                seq.AppendCallback(() =>
                {
                    DrawPlasmaLine(first, token, rays);
                });
            }

            seq.AppendInterval(1);
            // The rays are returned to the pool only when the whole sequence is killed.
            seq.OnKill(() =>
            {
                rays.ForEach(tr => Core.Pool.Despawn(tr));
                rays.Clear();
            });

            return seq;
        }

        /// <summary>
        /// Tweens the sprite's width from its current value to distance divided by its x scale, so
        /// the drawn length matches the distance.
        /// </summary>
        public static void TweenPlasmaLine(float distance, tk2dTiledSprite tiledSprite, float duration = .3f)
        {
            DOTween.To(() => tiledSprite.dimensions.x,
                value => tiledSprite.dimensions = new Vector2(value, tiledSprite.dimensions.y),
                distance/tiledSprite.scale.x, duration);
        }

        /// <summary>
        /// The ray starts at A's local position, is rotated to point at B, and grows to the A–B
        /// distance. The rotation is meant to match the plasma sprite's animation.
        /// </summary>
        public static void DrawPlasmaLine(AbstractToken tokenA, AbstractToken tokenB, List<Transform> rays)
        {
            var core = Singleton<M3Core>.Instance;

            var plasma = core.Pool.Spawn(AbstractMechanicNode<ClassicM3MechanicNode>.Instance.Plasma);
            // Both tokens are moved to z -5, so they draw above the board while the ray is shown.
            tokenA.transform.SetLocalZ(-5);
            tokenB.transform.SetLocalZ(-5);

            Vector3 pointA = tokenA.transform.localPosition;
            Vector3 pointB = tokenB.transform.localPosition;

            float distance = Vector3.Distance(pointA, pointB);
            Vector3 delta = pointB - pointA;
			
            // The small z offset puts ray parts just behind the raised tokens.
            pointA.z += .01f;
            pointB.z += .01f;

            Transform rayPoint = core.Pool.Spawn(AbstractMechanicNode<ClassicM3MechanicNode>.Instance.RayPoint);
            rayPoint.localPosition = pointB;

            var delay = DOTween.Sequence();
            delay.AppendInterval(1.3f);
            // The ray point at B goes back to the pool when this 1.3-second sequence is killed.
            delay.OnKill(() =>
            {
                core.Pool.Despawn(rayPoint);
            });

            plasma.localPosition = pointA;

            tk2dTiledSprite tiledSprite = plasma.GetComponentInChildren<tk2dTiledSprite>();
			// The width starts at zero and is grown by TweenPlasmaLine.
			tiledSprite.dimensions = new Vector2(0/tiledSprite.scale.x, 64);


            //	to map to sprite truth values in animation, and remove some duplication in the anim
            float normalizedX = delta.x / distance;
            float arcSinResult = Mathf.Asin(normalizedX);
            float arcSinInDegrees = arcSinResult * Mathf.Rad2Deg;
            // This gives the heading of delta. For delta (0,1), asin is 0 and the angle is 90. For
            // (1,0), asin is 90, and since y ≤ 0 the angle is 0. For (-1,0), it is -180.
            float resultingAngle = delta.y <= 0 ? arcSinInDegrees - 90 : 90 - arcSinInDegrees;
            plasma.localEulerAngles = new Vector3(0, 0, resultingAngle);

            // The integer distance is written into the object name.
            plasma.name = ((int) distance).ToString();
            rays.Add(plasma);

            TweenPlasmaLine(distance, tiledSprite, .3f);
        }

        /// <summary>
        /// Allowed partners are interactive tokens that are either bombs or have a colour other
        /// than All.
        /// </summary>
        public static bool CanMatchWith(AbstractToken token)
        {
            return token.IsInteractive && (token.IsBomb || token.Color != TokenColor.All);
        }

        public Action<int> GetChangeValueAction()
        {
            return Singleton<M3UIController>.Instance.ChangeColorBonus;
        }
    }
}

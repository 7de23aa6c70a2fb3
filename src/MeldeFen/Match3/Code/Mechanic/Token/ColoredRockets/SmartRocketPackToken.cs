/*
 * A coloured pack token that, when popped, launches three rockets from its Rockets child
 * transforms at cells taken from level goals that still count, and pops each target cell as its
 * rocket lands. GetTargetPoints picks three distinct cells and records them in _used, so a pack
 * never aims two rockets at the same cell until Clear resets the set. Adding or removing the token
 * from the model refreshes its gravity weight, and Init registers a mechanic entry with tFreq and
 * maxOnField values. GetClampRange reports the current number of packs as its lower bound.
 */
using System.Collections.Generic;
using System.Linq;
using MeldeFen.Match3.Token;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using Gamelogic.Grids;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Json;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using Assets.Scripts.Json;
using DG.Tweening.Core;
using UnityEngine;
using Object = UnityEngine.Object;

namespace MeldeFen.Match3.Code.Mechanic.Token.ColoredRockets
{
    public class SmartRocketPackToken : AbstractColorToken, ICollectableMechanic, IClampedCollectable
    {
        public AudioClip RocketLaunch;
        public AudioClip Boom;

        public List<Transform> Rockets;

        /// <summary>
        /// Cells already chosen as rocket targets; the set lives across pops and is emptied only by
        /// Clear.
        /// </summary>
        private readonly HashSet<RectPoint> _used = new HashSet<RectPoint>();
        public PuzzleTargetType PuzzleTargetType
        {
            get { return PuzzleTargetType.SmartRockets; }
        }

        protected override void UpdateSpriteColor()
        {
            sprite.SetSprite("Rocket_" + Color);
        }

        public override void Init(M3Core m3Core)
        {
            base.Init(m3Core);
            Core.AddJsonMechanic(GetType().Name, new Json.JsonMechanic
            {
                Values = new Dictionary<string, int>
                        {
                            {"tFreq", 0},
                            {"maxOnField", 1}
                        }
            });
        }

        /// <summary>
        /// Subscribing in OnEnable and unsubscribing in OnDisable keeps each handler attached at
        /// most once while the object is active.
        /// </summary>
        private void OnEnable()
        {
            OnRemovedFromModelEvent += OnRemoved;
            OnAddedToModelEvent += OnAdded;
        }

        private void OnDisable()
        {
            OnRemovedFromModelEvent -= OnRemoved;
            OnAddedToModelEvent -= OnAdded;
        }

        private void OnRemoved()
        {
            M3Gravity.UpdateWeightOf(GetType().Name);
        }
        
        private void OnAdded()
        {
            M3Gravity.UpdateWeightOf(GetType().Name);
        }

        /// <summary>
        /// Resets a reused pack with a new random colour, shows the three rockets that a launch
        /// hid, and forgets earlier targets; Rockets must hold at least three entries.
        /// </summary>
        public override void Clear()
        {
            base.Clear();

            Color = RandomColor();
            for (int i = 0; i < 3; i++)
            {
                Rockets[i].gameObject.SetActive(true);
            }

            _used.Clear();
        }

        /// <summary>
        /// Missing args, empty ints or no "color" key leave the colour chosen by Clear unchanged.
        /// </summary>
        protected override void LoadArgsImpl(JsonArgs args)
        {
            if (args == null || args.ints.IsEmpty() || !args.ints.ContainsKey("color"))
            {
                return;
            }
            Color = (TokenColor)(args.ints["color"]);
        }

        public override JsonArgs GetArgs()
        {
            var result = base.GetArgs();
            result.ints.Add("color", (int) Color);
            return result;
        }
        
        protected override void PlayPopTween(bool isCreatesBomb, Transform tr, float baseDuration, PuzzleTargetInst collectableTarget)
        {
            // The base gets null in place of collectableTarget; the pack counts itself toward its
            // own goal through IncTarget below.
            base.PlayPopTween(isCreatesBomb, tr, baseDuration, null);

            Core.SoundController.Play(RocketLaunch, 1);

            // All three targets are chosen before any rocket is built, so they are distinct from
            // each other and from earlier picks in _used.
            var targetPoints = GetTargetPoints();


            Core.PuzzleValues.IncTarget(PuzzleTargetType, TokenColor.All, 1);

            for (int i = 0; i < 3; i++)
            {
                // Launches are staggered by both the sequence delay of 0.3 s per index and the
                // path tween's own 0.1 s per index.
                var seq = DOTween.Sequence();
                seq.SetDelay(0.3f * i);
                var rocket = Object.Instantiate(AbstractMechanicNode<SmartRocketPackMechanicNode>.Instance.OneRocket);
                rocket.TrailRenderer.Clear();
                rocket.SetColor(Color);
                var rocketTransform = rocket.transform;
                rocketTransform.SetLocalRotationZ(90);
                rocketTransform.position = Rockets[i].position;
                Rockets[i].gameObject.SetActive(false);

                var targetPoint = targetPoints[i];
                var end = Core.map[targetPoint];
                // Marking the token as moving at launch reserves it; if the cell is empty now,
                // OnComplete looks again on landing so a token that fell in meanwhile is still
                // hit.
                var token = Core.GetNotMovingToken(targetPoint);
                if (token != null)
                {
                    Core.MarkAsMoving(token, "SmartRocketPack target");
                }
                // Flight time scales with simulationDurationPerCell against 0.187: at 0.187 it is
                // 1.5 s, at 0.374 it is 3 s.
                var tweener = rocketTransform.DORocketPath(end, 1.5f * (Core.simulationDurationPerCell / 0.187f))
                    .SetDelay(i * 0.1f)
                    .OnComplete(() =>
                    {
                        if (token == null)
                        {
                            token = Core.GetNotMovingToken(targetPoint);
                            if (token != null)
                            {
                                Core.MarkAsMoving(token, "SmartRocketPack target");
                            }
                        }
                        Core.SoundController.Play(Boom, 1); 
                        // Only the target point is popped; the token set is empty when no free
                        // token was found there.
                        Core.PopTokens(new M3Core.PopContext()
                        {
                            points = new OrderedSet<RectPoint> { targetPoint },
                            tokens = token == null ? new HashSet<AbstractToken>() : new HashSet<AbstractToken> { token },
                            bySmartRocket = true
                        });
                    })
                    .OnKill(() =>
                    {
                        // OnKill runs whether the flight finishes or is cut short, so the rocket
                        // is always despawned; unparenting the trail first keeps it out of the
                        // despawned hierarchy.
                        rocket.TrailRenderer.transform.parent = null;
                        Core.Pool.Despawn(rocketTransform);
                    });
                seq.Append(tweener);
                

                var rocketSeq = DOTween.Sequence();

                var rocketSprite = rocket.Sprite;
                const int delta = 1;
                
                // The sprite swells to 1.5 over the first half of the flight and returns to 1 over
                // the second; delta of 1 keeps Y equal to X, and OnKill restores scale one.
                rocketSeq.Append(rocketSprite.DOScale(new Vector3(1.5f, 1.5f * delta, 1), tweener.Duration() / 2).SetEase(Ease.InFlash));
                rocketSeq.Append(rocketSprite.DOScale(new Vector3(1, 1 * delta, 1), tweener.Duration() / 2).SetEase(Ease.OutFlash));
                rocketSeq.OnKill(() => rocketSprite.scale = Vector3.one);
                
                seq.Join(rocketSeq);
            }
        }

        /// <summary>
        /// Candidate goals are those whose current value is below their amount. Each pass picks a
        /// random goal and a random unused point of it; a goal with no unused points is dropped and
        /// the pass repeats without advancing i. With no goals left, a random visible cell not in
        /// _used is taken. Example: one goal with two free points gives rockets one and two those
        /// points, then the goal is dropped and rocket three hits a random visible cell.
        /// </summary>
        private List<RectPoint> GetTargetPoints()
        {
            var availableTargetInsts = new List<PuzzleTargetInst>();
            availableTargetInsts.AddRange(Core.targets
                .Where(inst => Core.PuzzleValues.GetValue(inst.Type, inst.tokenColor) < inst.amount));
            var result = new List<RectPoint>();
            int i = 0;
            while (i < 3)
            {
                RectPoint point;
                if (availableTargetInsts.IsEmpty())
                {
                    point = Core.Cells.Where(pair => pair.Value.IsVisible).Select(pair => pair.Key).Except(_used).RandomItem();
                }
                else
                {
                    var targetInst = availableTargetInsts.RandomItem();
                    var freePoints = targetInst.GetTargetPoints().Except(_used).ToList();
                    if (freePoints.IsEmpty())
                    {
                        availableTargetInsts.Remove(targetInst);
                        continue;
                    }
                    point = freePoints.RandomItem();
                }
                result.Add(point);
                _used.Add(point);
                i++;
            }
            return result;
        }

        public int[] GetClampRange()
        {
            // Lower bound is the number of packs on the board now; the upper bound is
            // int.MaxValue.
            return new int[]{Core.tokens.Values.OfType<SmartRocketPackToken>().Count(), int.MaxValue};
        }
    }
}

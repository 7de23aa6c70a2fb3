/*
 * A fixed, non-interactive token whose counter fills each time a popped token shares its colour;
 * the pop that reaches MaxValue queues it in ReadyToActivateTokens. Activate removes it from the
 * model, pops every cell in a straight line from its cell in the direction given by Rotation, and
 * moves the token along that line before despawning it. Rotation chooses the shown Directions
 * child, the sprite names and the slider anchor, while Value drives the slider animation and the
 * "value/max" text. LoadArgsImpl and GetArgs persist colour, rotation and maxValue.
 */
using System;
using System.Linq;
using MeldeFen.Match3.Code.Json;
using MeldeFen.Match3.Token;
using MeldeFen.TK2DEasyBinding;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using Gamelogic.Grids;
using UnityEngine;
using MeldeFen.Match3.Code.Mechanic.Token;
using Assets.MeldeFen.Match3;
using Assets.Scripts.Json;

namespace MeldeFen.Match3.Code.Token
{
    public class ColoredTractorToken : AbstractColorToken, IActivatableMechanic, IRotatable, ICanChangeContent
    {
        public tk2dTextMesh Text;

        private int _maxValue = 10;
        private int _value;
        private int _rotation;

        public SliderTk2D SliderTk2D;
        public Transform[] SpherePositions;
        private Tweener _sliderTween;
        public GameObject[] Directions;
        /// <summary>
        /// Indexed by rotation; 1 and 3 share the horizontal art. Rotation must stay in 0..3
        /// because it also indexes Directions, SpherePositions, MainDirectionCells and
        /// BorderDirections.
        /// </summary>
        private readonly string[] DirectionNames = {"Up", "Horizontal", "Down", "Horizontal"};

        public override bool IsFixed
        {
            get { return true; }
        }

        public override bool IsImmuneToBombs
        {
            get { return true; }
        }

        public override bool IsInteractive
        {
            get { return false; }
        }

        private void OnEnable()
        {
            Singleton<M3Core>.Instance.ColorTokenPoppedEvent += OnColorTokenPopped;
        }

        private void OnDisable()
        {
            Singleton<M3Core>.Instance.ColorTokenPoppedEvent -= OnColorTokenPopped;
        }

        /// <summary>
        /// Pops of other colours and pops after the counter is full are ignored, so the token is
        /// queued only on the pop that reaches MaxValue. Example: MaxValue 10, Value 9, a
        /// same-coloured pop sets 10 and queues it; later pops return at the first check.
        /// </summary>
        private void OnColorTokenPopped(AbstractToken token)
        {
            if (token.Color != Color)
            {
                return;
            }
            
            if (Value >= MaxValue)
            {
                return;
            }
            Value = Mathf.Clamp(Value + 1, 0, MaxValue);
            UpdateText();
            if (Value >= MaxValue)
            {
                Core.ReadyToActivateTokens.Add(this);
            }
        }

        public override bool CanBeRemovedByThisPop
        {
            get { return false; }
        }

        private void UpdateText()
        {
            Text.text = Value + "/" + MaxValue;
        }

        /// <summary>
        /// The sprite field is pointed at the active direction child, so later uses of sprite refer
        /// to it. Z of Point.Y times 0.001 orders rows by depth, and the slider is reparented to
        /// this rotation's anchor and its fill sprites renamed for the colour.
        /// </summary>
        protected override void UpdateSpriteColor()
        {
            var dir = Directions[_rotation];
            sprite = dir.GetComponent<tk2dSprite>();

            sprite.SetSprite(Color + "_" + DirectionNames[_rotation]);
            sprite.transform.SetLocalZ(Point.Y*0.001f);

            SliderTk2D.transform.parent = SpherePositions[_rotation];
	        SliderTk2D.transform.ResetLocalPosition();
			
            SliderTk2D.Top.SetSprite(Color + "_FillerTop");
	        SliderTk2D.SpritesToCull[0].SetSprite(Color + "_Filler");
        }

        /// <summary>
        /// Setting Value to 0 from a higher value sets the slider directly without a tween.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            Color = RandomColor();
            
            Value = 0;
            Rotation = 0;

            UpdateText();
        }

        /// <summary>
        /// Whenever args hold any ints they must contain "rotation", which is read with the
        /// indexer. Colour applies only when positive; an absent or zero maxValue keeps the current
        /// MaxValue.
        /// </summary>
        protected override void LoadArgsImpl(JsonArgs args)
        {
            if (args == null || args.ints.IsEmpty())
            {
                return;
            }
            int color;
            args.ints.TryGetValue("color", out color);
            if (color > 0)
            {
                Color = (TokenColor) color;
            }
            Rotation = args.ints["rotation"];

            int maxValue;
            args.ints.TryGetValue("maxValue", out maxValue);
            MaxValue = maxValue != 0 ? maxValue : MaxValue;
        }

        public override bool IsReadyForMatching
        {
            get { return false; }
        }

        public override JsonArgs GetArgs()
        {
            var result = base.GetArgs();
            result.ints.Add("color", (int) Color);
            result.ints.Add("rotation", Rotation);
            result.ints.Add("maxValue", MaxValue);
            return result;
        }

        public override bool CanDestroyStone
        {
            get { return true; }
        }

        public int Rotation
        {
            get { return _rotation; }
            set
            {
                _rotation = value;
                UpdateRotationView();
            }
        }

        public int MaxValue
        {
            get { return _maxValue; }
            set
            {
                _maxValue = value;
                UpdateText();
            }
        }

        /// <summary>
        /// Progress is value over MaxValue, for example 3 of 10 gives 0.3. A decrease sets progress
        /// at once; an increase animates from the current progress over 0.5 s, first killing any
        /// running tween with completion so it jumps to its end.
        /// </summary>
        public int Value
        {
            get { return _value; }
            set
            {
                var oldValue = _value;
                _value = value;
                var percent = (float)_value/MaxValue;
                if (value < oldValue)
                {
                    SliderTk2D.Progress = percent;
                    return;
                }
                if (_sliderTween != null)
                {
                    _sliderTween.Kill(true);
                }
                _sliderTween = DOTween.To(() => SliderTk2D.Progress, (newValue) => SliderTk2D.Progress = newValue, percent, 0.5f);
                _sliderTween.OnKill(() => _sliderTween = null);
            }
        }

        /// <summary>
        /// The model removal runs only while this token still owns its cell. Bomb-ready tokens on
        /// the line are locked and popped with neighbours unaffected, then the token's column is
        /// flagged in the gravity test array.
        /// </summary>
        public void Activate()
        {
            if (Core.tokens.ContainsKey(Point) && Core.tokens[Point] == this)
            {
                Core.RemoveTokenFromModel(Point);
            }
            var points = GetPoints();
            print("Activate: " + points.Count);
            Core.PopTokens(new M3Core.PopContext
                                {
                                    points = points,
                                    tokens = Core.Lock(Core.GetBombReadyTokensByPoints(points), "Lock"),
                                    host = this,
                                    affectNeighbours = false,
                                    byTractor = true,
                                });
            LaunchBulletTween();
            Core.Gravity.TEST_MarkedForFallDown[Point.X] = true;
        }

        /// <summary>
        /// Counts t cells to the board edge along Rotation and moves by direction times Side times
        /// t over 0.1 s per cell, scaled like the rocket; with four cells at 0.187 that is 0.4 s. Z
        /// is raised while flying, and OnKill despawns and restores the old Z.
        /// </summary>
        private void LaunchBulletTween()
        {
            float initZ = transform.localPosition.z;
            transform.SetLocalZ(-6);
            var start = transform.localPosition;
            start.z = -5;
            transform.localPosition = start;
            var direction = GetDirection();
            int t = 0;
            var cell = Core.Cells[Point];
            while ((cell = cell.MainDirectionCells[Rotation]) != null)
            {
                t++;
            }
            var end = start + new Vector3(direction.X, direction.Y, 0) * Core.Side * t;
            transform.DOLocalMove(end, 0.1f * t * (Core.simulationDurationPerCell / 0.187f)).SetEase(Ease.Linear).OnKill(() =>
                                                                                          {
                                                                                                Core.Pool.Despawn(transform);
                                                                                              transform.SetLocalZ(initZ);
                                                                                          });
        }

        /// <summary>
        /// The token's own cell is excluded; a tractor facing the board edge gets an empty set.
        /// </summary>
        private OrderedSet<RectPoint> GetPoints()
        {
            var result = new OrderedSet<RectPoint>();
            var cell = Core.Cells[Point];
            while ((cell = cell.MainDirectionCells[Rotation]) != null)
            {
                result.Add(cell.Point);
            }
            return result;
        }

        public RectPoint GetDirection()
        {
            return CellController.BorderDirections[Rotation];
        }

        public void Rotate()
        {
            // Cycles 0, 1, 2, 3 and back to 0.
            Rotation = (Rotation + 1) % 4;
            UpdateRotationView();
        }

        private void UpdateRotationView()
        {
            for (int i = 0; i < Directions.Length; i++)
            {
                Directions[i].SetActive(i == _rotation);
            }
            UpdateSpriteColor();
        }

        public override void OnShiftPlus()
        {
            // MaxValue never drops below 2 through these handlers.
            MaxValue = Mathf.Clamp(MaxValue+1, 2, int.MaxValue);
            UpdateText();
        }

        public override void OnShiftMinus()
        {
            MaxValue = Mathf.Clamp(MaxValue-1, 2, int.MaxValue);
            UpdateText();
        }

        /// <summary>
        /// Only the sign matters; zero counts as a decrease.
        /// </summary>
        public void ChangeValue(int value)
        {
            if (value > 0)
            {
                OnShiftPlus();
            }
            else
            {
                OnShiftMinus();
            }
        }
    }
}

/*
 * A coloured bomb that counts down once per completed move. When it reaches zero it fails the
 * puzzle and blows up every countdown token on the board, one after another. Init registers
 * default mechanic settings with M3Core and takes the starting counter from them. OnEnable
 * subscribes to MoveCompletedEvent, whose handler queues the token in ReadyToActivateTokens so
 * that Activate does the tick later. Popping it counts toward the CountdownTokens goal, and the
 * counter is saved and loaded under the "Counter" key.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Json;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Token;
using DG.Tweening;
using Gamelogic.Extensions;

namespace MeldeFen.Match3.Code.Mechanic.Token
{
    public class CountdownToken : AbstractColorToken, IActivatableMechanic, ICollectableMechanic, IClampedCollectable
    {
        #region Constants
        private const string MovesKey = "Counter";
        private const int InitValue = 10;
        #endregion

        #region Fields
        public tk2dTextMesh Text;
        #endregion

        #region Locals
        /// <summary>
        /// Remaining moves; assign it through Counter so the text mesh stays in sync.
        /// </summary>
        private int _counter = InitValue;
        #endregion

        #region Public methods
        public int Counter
        {
            get { return _counter; }
            set
            {
                _counter = value;
                UpdateCounter();
            }
        }

        public override void Init(M3Core m3CoreArg)
        {
            base.Init(m3CoreArg);

            // Registers the defaults (tFreq 0, newValue 10) under the type name; the next line
            // reads the counter back from whatever entry M3Core holds for that name.
            Singleton<M3Core>.Instance.AddJsonMechanic(GetType().Name,
                new Json.JsonMechanic
                {
                    Values = new Dictionary<string, int>
                    {
                        {"tFreq", 0},
                        {"newValue", InitValue}
                    }
                });

            Counter = Singleton<M3Core>.Instance.Mechanics[GetType().Name].Values["newValue"];
        }

        void OnEnable()
        {
            Singleton<M3Core>.Instance.MoveCompletedEvent += OnMoveCompleted;
        }

        void OnDisable()
        {
            Singleton<M3Core>.Instance.MoveCompletedEvent -= OnMoveCompleted;
        }

        private void OnMoveCompleted(string arg)
        {
            // Only queues the token; the decrement happens later, when M3Core runs Activate on the
            // queued tokens.
            Singleton<M3Core>.Instance.ReadyToActivateTokens.Add(this);
        }

        protected override void OnPop()
        {
            base.OnPop();

            // A pop that cannot remove this token gives no goal credit or effects.
            if (!CanBeRemovedByThisPop)
            {
                return;
            }

            Core.PuzzleValues.IncTarget(PuzzleTargetType.CountdownTokens, TokenColor.All, 1);

            Core.SoundController.Play(AbstractMechanicNode<StoneMechanicNode>.Instance.StoneCrack);
            ShowDebrisTween(AbstractMechanicNode<StoneMechanicNode>.Instance.RockDebris);
        }

        protected override void UpdateSpriteColor()
        {
            var id = SimpleToken.GetSpriteId(sprite, _color);
            sprite.SetSprite(id);
            UpdateCounter();
        }

        public override void InitColor(TokenColor? tokenColor)
        {
            if (Core.loadColors && tokenColor.HasValue)
            {
                Color = tokenColor.Value;
                return;
            }
            Color = RandomColor();
        }

        public void Activate()
        {
            // Once the puzzle has failed, further ticks are ignored, so only the first token to
            // reach zero starts the explosion chain.
            if (Core.PuzzleValues.IsFailed)
            {
                return;
            }
            Counter--;
            Core.SoundController.Play(AbstractMechanicNode<CountdownMechanicNode>.Instance.TimerTick);
            UpdateCounter();
            if (Counter <= 0)
            {
                // This token is moved to the front so it blows first, and each blast is followed
                // by a 0.3 s gap: three tokens fire at 0, 0.3 and 0.6 s, and OnBombsBlow runs at
                // 0.9 s.
                var sequence = DOTween.Sequence();
                var allTokens = Core.tokens.Values.OfType<CountdownToken>().ToList();
                allTokens.Remove(this);
                allTokens.Insert(0, this);
                for (int i = 0; i < allTokens.Count; i++)
                {
                    var token = allTokens[i];
                    // token is a per-iteration local, so each callback blasts its own token.
                    sequence.AppendCallback(() =>
                    {
                        token.ShowBlowFx();
                        Core.SoundController.Play(AbstractMechanicNode<CellMechanicNode>.Instance.Explosion);
                    });
                    sequence.AppendInterval(0.3f);
                }
                sequence.OnComplete(() =>
                {
                    Core.UIController.OnBombsBlow();
                });
                // The failed state is set at once, before the sequence plays any blast.
                Core.PuzzleValues.SetFailed();
            }
        }

        protected override void LoadArgsImpl(JsonArgs args)
        {
            if (args == null || args.ints.IsEmpty())
            {
                return;
            }

            Counter = args.ints[MovesKey];
        }

        public override JsonArgs GetArgs()
        {
            var jsonArgs = base.GetArgs();
            jsonArgs.ints.Add(MovesKey, Counter);
            return jsonArgs;
        }
        #endregion

        #region Private methods

        private void UpdateCounter()
        {
            Text.text = Counter.ToString();
        }

        #endregion

        #region Public methods

        public override void OnShiftPlus()
        {
            Counter++;
        }

        public override void OnShiftMinus()
        {
            // Keeps the counter within 1..99: from 1 it stays at 1, and from 150 it drops straight
            // to 99; OnShiftPlus has no upper bound.
            Counter = UnityEngine.Mathf.Clamp(Counter - 1, 1, 99);
        }

        public PuzzleTargetType PuzzleTargetType
        {
            get { return PuzzleTargetType.CountdownTokens; }
        }

        /// <summary>
        /// The lower bound is the number of countdown tokens currently on the board.
        /// </summary>
        public int[] GetClampRange()
        {
            return new[]
            {
                Core.tokens.Values.OfType<CountdownToken>().Count(),
                int.MaxValue
            };
        }

        #endregion
    }
}

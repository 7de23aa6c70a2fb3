/*
 * Fixed honey that spreads onto one neighbouring simple token per activation, unless honey was
 * popped since the last spread, and draws goo borders that join adjacent honey. A neighbour pop
 * always adds it to the pop set. OnPop sets the static HoneyController.KilledHoney flag, and the
 * next Activate to run consumes that flag instead of spreading. Spreading is done by IncHoney,
 * which tries the free honey tokens in random order until one converts a neighbour. Removal or a
 * visual position change redraws the borders of this token and of the honey around it, and removal
 * also refreshes the Honey goal.
 */
using MeldeFen.Match3.Code.Token;

using MeldeFen.Match3.Token;



using System.Collections.Generic;

using System.Linq;

using MeldeFen.Match3.Code.Mechanic.Node;

using MeldeFen.Match3.Code.Mechanic.Borders;

using Gamelogic.Grids;

using DG.Tweening;

using Assets.MeldeFen.Match3;



using Gamelogic.Extensions;
using UnityEngine;

using MeldeFen.Match3.Code.Core;



namespace MeldeFen.Match3.Code.Mechanic.Token
{
    public class HoneyToken : AbstractToken, IActivatableMechanic, ICollectableMechanic, ICanUpdateTarget
    {
        public UnityEngine.AudioClip Splash;
        public AudioClip Step; 

        /// <summary>
        /// Set by HoneyJarToken on honey it has just spawned; the next Activate only refreshes the
        /// visuals and clears it.
        /// </summary>
        internal bool justFromJar;

        private GooBordersHandler _gooBordersHandler;
        public override bool IsInteractive { get { return false; } }
        public override bool IsFixed { get { return true; } }

        protected override void OnNeighbourPop(AbstractToken token, HashSet<AbstractToken> set)
        {
            set.Add(this);
        }

        protected override void OnPop()
        {
            // The flag is shared by all honey tokens, so popping one honey skips the next spread
            // on the whole board.
            HoneyController.KilledHoney = true;

            Core.SoundController.Play(Splash);
            ShowDebrisTween(AbstractMechanicNode<GooMechanicNode>.Instance.Debris);
        }

        void OnEnable()
        {
            OnRemovedFromModelEvent += OnRemove;
            VisualPositionChangedEvent += UpdateVisual;
        }

        void OnDisable()
        {
            OnRemovedFromModelEvent -= OnRemove;
            VisualPositionChangedEvent -= UpdateVisual;
        }

        private void OnRemove()
        {
            M3EditorUtils.UpdateTarget(PuzzleTargetType, false, false);
            Core.UpdateTargetsView();
            UpdateGoo();
        }

        public void Activate()
        {
            if (justFromJar)
            {
                OnVisualPositionChangedEvent(true, true, null);
                justFromJar = false;
                return;
            }
            // Only one Activate consumes the flag; activations after it spread normally.
            if (HoneyController.KilledHoney)
            {
                HoneyController.KilledHoney = false;
                return;
            }
            IncHoney();
        }

        private bool ActivateHoney()
        {
            foreach (var direction in CellController.BorderDirections)
            {
                var p = Point + direction;
                AbstractToken neighbour;
                Core.tokens.TryGetValue(p, out neighbour);
                // Only a free simple token on a cell without an "ArrowCell" mechanic can be taken
                // over.
                if (neighbour != null && neighbour.IsFree && neighbour is SimpleToken && !Core.Cells[p].ContainsMechanic("ArrowCell"))
                {
                    Core.RemoveByPoint(p);
                    var honey = (HoneyToken) Core.AddByPoint(
                        p,
                        Singleton<M3Prefabs>.Instance.GetTokenByName("HoneyToken"));
                    honey.UpdateGoo();
                    Core.SoundController.Play(Step);
                    // Stops at the first direction that works, so one call converts at most one
                    // cell.
                    return true;
                }
            }
            return false;
        }

        private void IncHoney()
        {
            // Every free honey token on the board is a possible source, not just this one, and
            // shuffling picks the source at random.
            var sources = Core.tokens.Values.OfType<HoneyToken>().Where(t => t.IsFree).ToList();
            if (sources.IsEmpty())
            {
                return;
            }
            sources.Shuffle();
            foreach (var source in sources)
            {
                // Breaks on the first success, so IncHoney adds at most one honey cell; if no
                // honey has a convertible neighbour, nothing changes.
                if (source.ActivateHoney())
                {
                    break;
                }
            }
            M3EditorUtils.UpdateTarget(PuzzleTargetType, false, false);
        }

        public PuzzleTargetType PuzzleTargetType
        {
            get { return PuzzleTargetType.Honey; }
        }

        public void UpdateTarget()
        {
            M3EditorUtils.UpdateTarget(PuzzleTargetType, false, true);
        }

        public bool CanChangeCollectableNumber
        {
            get { return false; }
        }

        public void UpdateGooBordersAround()
        {
            UpdateGooBordersAround(Point);
        }
        
        private void UpdateGooBordersAround(RectPoint p)
        {
            for (int i = 0; i < 4; i++)
            {
                AbstractToken first, second;
                // Checks the neighbour along directions[i] and the cell one step further along the
                // next direction, and redraws the borders of any non-moving honey found there.
                var firstPoint = p + directions[i];
                Core.tokens.TryGetValue(firstPoint, out first);
                var secondPoint = firstPoint + directions[(i + 1)%4];
                Core.tokens.TryGetValue(secondPoint, out second);
                var honeyTokenFirst = first as HoneyToken;
                if ((honeyTokenFirst != null) && !honeyTokenFirst.IsMoving)
                {
                    honeyTokenFirst.UpdateGooBorders();
                }
                var honeyTokenSecond = second as HoneyToken;
                if ((honeyTokenSecond != null) && !honeyTokenSecond.IsMoving)
                {
                    honeyTokenSecond.UpdateGooBorders();
                }
            }
        }

        public void UpdateGooBorders()
        {
            // The handler is created on first use and kept from then on.
            if(_gooBordersHandler == null) _gooBordersHandler = new GooBordersHandler(this);
            _gooBordersHandler.UpdateBorders();
        }
        
        private void UpdateVisual(bool isUpdateSelf, bool isUpdateAround, RectPoint[] points)
        {
            // The event arguments are ignored; every change redraws this token and its
            // surroundings.
            UpdateGoo();
        }

        private void UpdateGoo()
        {
            UpdateGooBorders();
            UpdateGooBordersAround();
        }


    }
}

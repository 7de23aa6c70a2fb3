/*
 * Implements a fixed, non-interactive nut token that takes several pops to break. Each
 * neighbouring pop adds it to the pop set. Each pop lowers its level by one and swaps its visual
 * through the pool. Once it is popped at level zero, it counts toward the Nuts puzzle target and
 * flies a nut sprite to the target's place on screen. Its level is saved and restored through
 * JsonArgs under the key "NutLevel".
 */
using System.Collections.Generic;
using Assets.MeldeFen.Match3;
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Token;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using UnityEngine;

namespace MeldeFen.Match3.Code.Token
{
    public class NutToken : AbstractToken, ICanUpdateTarget, ICollectableMechanic
    {
        /// <summary>
        /// Hits still needed before the nut counts as collected. Assign through NutLevel so the
        /// visual keeps up.
        /// </summary>
        private int _nutLevel;

        private readonly INeighbourPopBehaviour _neighbourPopBehaviour;

        public NutToken()
        {
            _neighbourPopBehaviour = new SimpleNeighbourPopBehaviour(this);
        }

        /// <summary>
        /// The setter respawns the nut visual, so every change, including the one made in Clear,
        /// goes through the pool.
        /// </summary>
        public int NutLevel
        {
            get { return _nutLevel; }
            set
            {
                _nutLevel = value;
                UpdateNutView();
            }
        }

        public override bool IsInteractive
        {
            get { return false; }
        }

        public override bool IsFixed
        {
            get { return true; }
        }

        /// <summary>
        /// Any neighbouring pop adds the nut, whatever popped and whether or not the nut is free.
        /// </summary>
        protected override void OnNeighbourPop(AbstractToken token, HashSet<AbstractToken> set)
        {
            set.Add(this);
        }

        /// <summary>
        /// The part stored under "nut" is returned to the pool before a new prefab for the current
        /// level is spawned. That keeps only one part per token.
        /// </summary>
        private void UpdateNutView()
        {
            var pool = Singleton<M3Core>.Instance.Pool;

            if (parts.ContainsKey("nut"))
            {
                pool.Despawn(parts["nut"]);
                parts.Remove("nut");
            }

            if (!parts.ContainsKey("nut"))
            {
                // NutLevel indexes the node's Nuts array directly, so the level must stay within
                // that array's bounds.
                var nutTr = pool.Spawn(AbstractMechanicNode<NutMechanicNode>.Instance.Nuts[NutLevel]);
                nutTr.parent = transform;
                nutTr.ResetScale();
                // The negative z places the nut in front of the token's own sprite.
                nutTr.localPosition = new Vector3(0, 0, -.3f);
                parts.Add("nut", nutTr);
            }
        }

        /// <summary>
        /// A pop only removes the token when no levels remain. For example, level 2 needs two pops
        /// to reach 0 and a third to be removed.
        /// </summary>
        public override bool CanBeRemovedByThisPop
        {
            get { return NutLevel <= 0; }
        }

        /// <summary>
        /// Debris shows on every hit. The branch then either cracks one level or completes the
        /// collection.
        /// </summary>
        protected override void OnPop()
        {
            ShowDebrisTween(AbstractMechanicNode<NutMechanicNode>.Instance.WoodDebris);

            if (_nutLevel > 0)
            {
                // This decrement goes through the setter, so the nut visual drops to the next
                // level straight away.
                NutLevel--;

                Core.SoundController.Play(AbstractMechanicNode<NutMechanicNode>.Instance.NutCrackSound);
            }
            else
            {
                Core.SoundController.Play(AbstractMechanicNode<NutMechanicNode>.Instance.NutCrackFullSound);

                // The target counter goes up first, and then the targets view is refreshed to show
                // the new count.
                Core.PuzzleValues.IncTarget(PuzzleTargetType, TokenColor.All);
                Core.UpdateTargetsView();

                Core.SoundController.Play(AbstractMechanicNode<CellMechanicNode>.Instance.SavedEvdeRoound);

                var nutTr = transform.Find("Nut");

                // The token's own "Nut" child is hidden, and a pooled copy flies off instead.
                // Clear turns that child back on.
                nutTr.gameObject.SetActive(false);

                var nut = Core.Pool.Spawn(AbstractMechanicNode<NutMechanicNode>.Instance.Nut);

                nut.position = nutTr.position;

                Vector3 globalPos = Core.GetFlightTarget(PuzzleTargetType, TokenColor.All);

                // The flying copy goes back to the pool when its 1.5-second move is killed.
                nut.DOMove(globalPos, 1.5f).OnKill(() => Core.Pool.Despawn(nut));
            }
        }

        public override JsonArgs GetArgs()
        {
            var args = base.GetArgs();

            args.ints.Add("NutLevel", NutLevel);

            return args;
        }

        /// <summary>
        /// The level is clamped into 1..4 first. That value stays only when args are null or hold
        /// no ints. Otherwise the saved "NutLevel" replaces it.
        /// </summary>
        protected override void LoadArgsImpl(JsonArgs args)
        {
            NutLevel = Mathf.Clamp(NutLevel, 1, 4);

            if (args == null || args.ints.IsEmpty())
                return;

            NutLevel = args.ints["NutLevel"];
        }

        /// <summary>
        /// Resets the token for pool reuse. The level goes to 0, and the "Nut" child hidden at
        /// collection is shown again.
        /// </summary>
        public override void Clear()
        {
            base.Clear();

            NutLevel = 0;

            transform.Find("Nut").gameObject.SetActive(true);
        }

        public void UpdateTarget()
        {
            M3EditorUtils.UpdateTarget(PuzzleTargetType);
        }

        public bool CanChangeCollectableNumber
        {
            get { return false; }
        }

        public PuzzleTargetType PuzzleTargetType
        {
            get { return PuzzleTargetType.Nuts; }
        }
    }
}

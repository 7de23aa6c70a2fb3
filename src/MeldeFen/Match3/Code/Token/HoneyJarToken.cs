/*
 * A jar that breaks whenever a neighbour pops and leaves honey in its cell. OnPop plays the crack
 * and debris effects and flags the jar as popped. When the jar is later removed from the model,
 * OnRemove places a HoneyToken at the same point and sets its justFromJar flag, so that honey's
 * first activation only draws its goo.
 */
using MeldeFen.Match3.Code.Token;

using MeldeFen.Match3.Token;



using System.Collections.Generic;


using MeldeFen.Match3.Code.Mechanic.Node;

using MeldeFen.Match3.Code.Json;

using Gamelogic.Grids;

using DG.Tweening;

using Assets.MeldeFen.Match3;



using Gamelogic.Extensions;

using MeldeFen.Match3.Code.Mechanic.Token;

using MeldeFen.Match3.Code.Core;



namespace MeldeFen.Match3.Code.Token

{
    public class HoneyJarToken : AbstractToken, ICollectableMechanic, ICanUpdateTarget

    {

        private bool _popped;

        protected override void OnNeighbourPop(AbstractToken token, HashSet<AbstractToken> set)

        {

            // There is no IsFree check here: every neighbour pop breaks the jar.
            set.Add(this);

        }



        void OnEnable()

        {

            OnRemovedFromModelEvent += OnRemove;

        }



        void OnDisable()

        {

            OnRemovedFromModelEvent -= OnRemove;

        }



        public void UpdateTarget()
        {
            M3EditorUtils.UpdateTarget(PuzzleTargetType, false, true);
        }



        public PuzzleTargetType PuzzleTargetType { get { return PuzzleTargetType.Honey; } }

        public bool CanChangeCollectableNumber { get { return false; } }



        protected override void OnPop()
        {
            Core.SoundController.Play(AbstractMechanicNode<ConeMechanicNode>.Instance.CrackSound);
            ShowDebrisTween(AbstractMechanicNode<GooMechanicNode>.Instance.Debris);
            _popped = true;
        }

        private void OnRemove()
        {
            // A removal without an earlier pop leaves no honey.
            if (!_popped)
            {
                return;
            }

            var honey = Core.AddByPoint<HoneyToken>(Point);
            honey.OnVisualPositionChangedEvent(true, true, null);
            honey.justFromJar = true;
        }
        public override void Clear()
        {
            base.Clear();
            // Clears the flag so a cleared jar does not spawn honey on its next removal.
            _popped = false;
        }
    }

}

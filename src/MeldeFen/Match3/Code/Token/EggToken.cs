/*
 * An egg that no pop removes. It keeps Core.EggCounter in step with the eggs in the model by
 * adding one when it is added and subtracting one when it is removed, subscribing in OnEnable and
 * unsubscribing in OnDisable. It counts toward the Eggs goal.
 */
using MeldeFen.Match3.Code.Token;

using MeldeFen.Match3.Token;





using MeldeFen.Match3.Code.Mechanic.Node;

using MeldeFen.Match3.Code.Json;

using Gamelogic.Grids;

using DG.Tweening;

using Assets.MeldeFen.Match3;



using Gamelogic.Extensions;
using Assets.Scripts.Json;



namespace MeldeFen.Match3.Code.Token

{
    public class EggToken : AbstractToken, ICollectableMechanic

    {

        public override bool CanBeRemovedByThisPop { get { return false; } }

        

        void OnEnable()
        {
            OnRemovedFromModelEvent += OnRemoved;
            OnAddedToModelEvent += OnAdded;
        }

        void OnDisable()
        {
            OnRemovedFromModelEvent -= OnRemoved;
            OnAddedToModelEvent -= OnAdded;
        }

        private void OnRemoved()
        {
            Core.EggCounter--;
        }

        private void OnAdded()
        {
            Core.EggCounter++;
        }

        public PuzzleTargetType PuzzleTargetType { get { return PuzzleTargetType.Eggs; } }

    }



}

/*
 * Answers any neighbour's pop by putting the owner token into the shared pop set, whichever token
 * popped.
 */
using System.Collections.Generic;

namespace MeldeFen.Match3.Code.Token
{
    /// <summary>
    /// The owner joins every neighbour pop.
    /// </summary>
    public class SimpleNeighbourPopBehaviour : INeighbourPopBehaviour
    {
        private readonly AbstractToken _owner;

        public SimpleNeighbourPopBehaviour(AbstractToken owner)
        {
            _owner = owner;
        }

        public void OnNeighbourPop(AbstractToken source, HashSet<AbstractToken> popSet)
        {
            // The set keeps one entry per token, so several neighbours popping together still add
            // the owner once.
            popSet.Add(_owner);
        }
    }
}

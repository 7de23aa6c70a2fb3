using System.Collections.Generic;

namespace MeldeFen.Match3.Code.Token
{
    /// <summary>
    /// How a token answers the pop of a neighbour: it may add tokens to the pop set.
    /// </summary>
    public interface INeighbourPopBehaviour
    {
        void OnNeighbourPop(AbstractToken source, HashSet<AbstractToken> popSet);
    }
}

/*
 * Holds pooled prefabs for a bug token and bug visual, plus the lid removal sound.
 */
using MeldeFen.Match3.Code.Pool;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class BugsMechanicNode : MechanicNode<BugsMechanicNode>
    {
        [PoolIt]
        public Code.Token.AbstractToken Token;
        [PoolIt]
        public Transform Bug;
        public AudioClip LidRemovalSound;
    }
}

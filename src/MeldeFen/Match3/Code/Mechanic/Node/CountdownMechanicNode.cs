/*
 * Holds the pooled countdown token prefab, with 20 preloaded, and the timer tick sound.
 */
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class CountdownMechanicNode : MechanicNode<CountdownMechanicNode>
    {
        [PoolIt(Preload = 20)]
        public AbstractToken Token;
        public AudioClip TimerTick;
    }
}

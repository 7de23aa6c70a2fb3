/*
 * Pools the water border and corner pieces, arrow marks, lilies and the glass block token, and
 * holds a swoosh clip for arrow moves. Every PoolIt here uses the default Preload.
 */
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class WaterMechanicNode : MechanicNode<WaterMechanicNode>
    {
		[PoolIt]
        public Transform[] WaterBorders;

		[PoolIt]
        public Transform[] WaterRightInCorners;

		[PoolIt]
        public Transform[] WaterOutCorners;

		[PoolIt]
        public Transform ArrowMark;
		
		[PoolIt]
        public Transform Lilly;

        [PoolIt]
        public AbstractToken GlassBlockToken;
		
        public AudioClip ArrowMoveSwoosh;
    }
}

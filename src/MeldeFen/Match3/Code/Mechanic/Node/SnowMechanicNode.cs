/*
 * Pools every snow visual: border and corner pieces, snow layers and banks, debris, the snow token
 * and the item shown inside snow. It also holds a crack clip.
 */
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class SnowMechanicNode : MechanicNode<SnowMechanicNode>
    {
        /// <summary>
        /// Each array field is passed to AddRecycleBin as one object, together with its Preload.
        /// </summary>
        [PoolIt(Preload = 50)]
        public Transform[] SnowBorders;

        [PoolIt(Preload = 50)]
        public Transform[] SnowRightInCorners;

        [PoolIt(Preload = 50)]
        public Transform[] SnowOutCorners;

        [PoolIt(Preload = 70)]
        public Transform DebrisSnow;

        public AudioClip SnowCrack;

        [PoolIt(Preload = 20)]
        public Transform[] Snows;

        [PoolIt(Preload = 20)]
        public Transform[] SnowsBanks;

        [PoolIt]
        public AbstractToken Token;

        [PoolIt]
        public Transform ItemInSnow;
    }
}

/*
 * Holds pooled prefabs for cells, their borders and corners, simple and empty tokens, marks,
 * locks, boosters and effects, plus the sounds for falls, pops and explosions.
 */
using MeldeFen.Match3.Code.Pool;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class CellMechanicNode : MechanicNode<CellMechanicNode>
    {
        [PoolIt]
        public Transform[] CellBorders;
        [PoolIt]
        public Transform[] CellRightInCorners;
        [PoolIt]
        public Transform[] CellOutCorners;
        [PoolIt(Preload = 100)]
        public Transform Cell;
        [PoolIt(Preload = 100)]
        public Code.Token.AbstractToken SimpleToken;
        [PoolIt(Preload = 100)]
        public Transform TokenPop;
        [PoolIt(Preload = 10)]
        public Transform BonusFx;
        [PoolIt]
        public Transform Text;
        [PoolIt(Preload = 30)]
        public Code.Token.AbstractToken EmptyToken;
        [PoolIt]
        public Transform ProductiveMark;
        [PoolIt]
        public Transform MovingLock;
        [PoolIt]
        public Transform ColorFixedMark;
        [PoolIt]
        public Transform BombLock;
        public Transform Circle;
        [PoolIt]
        public Transform[] Boosters; //0 - bombs 1- rainbow 2 - rainbow bomb
        public AudioClip TokenFall;
        public AudioClip SavedEvdeRoound;
        public AudioClip Explosion;
        public AudioClip TokenPopSound;
        public AudioClip StartBoosterAppear;

        /// <summary>
        /// Relies on the index order noted on Boosters, so reordering that array changes which
        /// prefab each key returns. Matching is exact and case-sensitive, and an unknown key gives
        /// null.
        /// </summary>
        public Transform GetBoosterByKey(string key)
        {
            if (key.Equals("Bombs")) return Boosters[0];
            if (key.Equals("Rainbow")) return Boosters[1];
            if (key.Equals("RainbowBomb")) return Boosters[2];
            return null;
        }
    }
}

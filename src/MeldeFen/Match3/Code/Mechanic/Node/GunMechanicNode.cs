/*
 * Pools the gun token and the projectile, which has a Preload of three, and holds the gunshot
 * clip.
 */
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Code.Pool;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class GunMechanicNode : MechanicNode<GunMechanicNode>
    {
        [PoolIt]
        public AbstractToken Token;

        [PoolIt(Preload = 3)]
        public Transform Projectile;

        public AudioClip GunShot;
    }
}

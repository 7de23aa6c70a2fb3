/*
 * Holds pooled plasma, rainbow and bomb tokens and effects with their sounds, and scrolls the
 * plasma material's texture every frame.
 */
using MeldeFen.Match3.Code.Pool;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class ClassicM3MechanicNode : MechanicNode<ClassicM3MechanicNode>
    {
        public Material PlasmaMaterial;
        [PoolIt(Preload = 20)]
        public Transform Plasma;
        [PoolIt]
        public Code.Token.AbstractToken RainbowToken;
        [PoolIt(Preload = 10)]
        public Code.Token.AbstractToken BombMatch4;
        [PoolIt]
        public Code.Token.AbstractToken BombMatch5;
        [PoolIt]
        public Code.Token.AbstractToken BombMatch6;
        [PoolIt]
        public Code.Token.AbstractToken BombMatch7;
                [PoolIt(Preload = 20)]
        public Transform CrystalEnergySphere;
        [PoolIt(Preload = 10)]
        public Transform[] BlowFxs;
        [PoolIt(Preload = 20)]
        public Transform RayPoint;

        public AudioClip AddRainbowSound;
        public AudioClip RainbowFxSound;
        public AudioClip CreateBonusSound;

        private void Update()
        {
            UpdatePlasmaOffset();
        }

        /// <summary>
        /// Moves the vertical offset one texture height per second and wraps it with % 1: 0.98 plus
        /// a 0.05 step gives 0.03. Changing the material itself scrolls every renderer that shares
        /// it.
        /// </summary>
        private void UpdatePlasmaOffset()
        {
            var offset = PlasmaMaterial.mainTextureOffset;
            offset.y = (offset.y + Time.deltaTime*1f)%1f;
            PlasmaMaterial.mainTextureOffset = offset;
        }
    }
}

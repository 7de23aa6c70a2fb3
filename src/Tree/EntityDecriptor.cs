using UnityEngine;

namespace Tree
{
    /// <summary>
    /// A thing to fix in a room: its bad and good sprites, and their home positions, which FixView
    /// caches before it zooms in.
    /// </summary>
    public class EntityDecriptor
    {
        public tk2dSprite Bad;
        public tk2dSprite Good;
        public Vector3 BadPos;
        public Vector3 GoodPos;

        public void EnableBadSprites(bool enable)
        {
            SetActive(Bad, enable);
        }

        public void EnableGoodSprites(bool enable)
        {
            SetActive(Good, enable);
        }

        /// <summary>
        /// The sprite and every sprite part under it. FixView shows the good sprite alone while it
        /// scales it back, since a tk2d scale does not carry to the parts, and shows the parts
        /// after.
        /// </summary>
        private static void SetActive(tk2dSprite sprite, bool active)
        {
            foreach (var part in sprite.GetComponentsInChildren<tk2dSprite>(true))
            {
                part.gameObject.SetActive(active);
            }
        }
    }
}

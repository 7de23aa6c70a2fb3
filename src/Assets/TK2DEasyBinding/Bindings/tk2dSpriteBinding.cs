/*
 * Changes the sprite on this object from a string that is either a name or a name followed by a
 * comma and a collection key, and can then force the sprite into a square.
 */
namespace Assets.TK2DEasyBinding.Bindings
{
    using System;
    using Extensions;
    using UnityEngine;

    public class tk2dSpriteBinding : tk2dBinding
    {
        /// <summary>
        /// Turns a collection key into sprite collection data. While it is unset, the key is
        /// ignored and the name is looked up in the current collection.
        /// </summary>
        public static Func<string, tk2dSpriteCollectionData> GetCollectionDataFunc;

        /// <summary>
        /// Value passed to AdjustSizeToSquare when IsForcedSize is set.
        /// </summary>
        public int side = 70;
        public bool IsForcedSize;

        protected tk2dBaseSprite sprite;

        public override void Init()
        {
            sprite = GetComponent<tk2dBaseSprite>();
        }

        public override void Set(object value)
        {
            Set((string)value);
        }

        public void Set(string value)
        {
            // A null or empty string leaves the sprite unchanged.
            if (string.IsNullOrEmpty(value))
                return;

            // Only the first two comma parts are used; e.g. "coin,items" gives the name coin and
            // the key items.
            var array = value.Split(',');
            var name = array[0];
            var package = array.Length > 1 ? array[1] : null;
            tk2dSpriteCollectionData collection = null;
            if (!string.IsNullOrEmpty(package) && GetCollectionDataFunc != null)
            {
                collection = GetCollectionDataFunc(package);
                if (collection == null)
                {
                    Debug.LogWarning("[V Warning] Sprite collection is null for " + package);
                    return;
                }
                // If the lookup returns the sprite's current collection, the name-only path below
                // runs, and it checks that the name exists first.
                if (collection.Equals(sprite.Collection))
                {
                    collection = null;
                }
            }

            if (collection != null)
            {
                sprite.SetSprite(collection, name);
            }
            else
            {
                int spriteIdByName = sprite.Collection.GetSpriteIdByName(name, -1);
                // An unknown name returns before SetSprite, which keeps the old sprite and skips
                // the resize.
                if (spriteIdByName < 0)
                    return;

                sprite.SetSprite(name);
            }

            if (IsForcedSize)
            {
                sprite.AdjustSizeToSquare(side);
            }
        }
    }
}

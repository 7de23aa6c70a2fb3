/*
 * Tints the tk2d sprite on the same object from a boxed Color, and does nothing when Init found no
 * sprite.
 */
namespace Assets.TK2DEasyBinding.Bindings
{
    using UnityEngine;

    public class tk2dSpriteColorBinding : tk2dBinding
    {
        private tk2dBaseSprite sprite;

        public override void Init()
        {
            sprite = GetComponent<tk2dBaseSprite>();
        }

        public override void Set(object value)
        {
            Set((Color) value);
        }

        public void Set(Color value)
        {
            if (sprite != null)
            {
                sprite.color = value;
            }
        }
    }
}

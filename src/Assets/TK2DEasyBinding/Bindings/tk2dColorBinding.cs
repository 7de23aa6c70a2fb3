/*
 * Applies a Color to the text mesh, the sprite, or both on the same object, found once in Init. If
 * neither is found, Set does nothing; a value that is not a Color fails the cast.
 */
namespace Assets.TK2DEasyBinding.Bindings
{
    using UnityEngine;

    public class tk2dColorBinding : tk2dBinding
    {
        private tk2dTextMesh textMesh;
        private tk2dBaseSprite sprite;

        public override void Init()
        {
            textMesh = GetComponent<tk2dTextMesh>();
            sprite = GetComponent<tk2dBaseSprite>();
        }

        public override void Set(object value)
        {
            Set((Color) value);
        }

        public void Set(Color value)
        {
            if (textMesh != null)
            {
                textMesh.color = value;
            }
            if (sprite != null)
            {
                sprite.color = value;
            }
        }
    }
}

// Stand-in for 2D Toolkit's tk2dSpriteFromTexture: makes the sprite on the same object show a texture;
// here the sprite takes the texture's name.
using UnityEngine;

public class tk2dSpriteFromTexture : MonoBehaviour
{
    public Texture texture;

    public void ForceBuild()
    {
        var sprite = GetComponent<tk2dBaseSprite>();
        if (sprite != null && texture != null)
            sprite.SetSprite(texture.name);
    }
}

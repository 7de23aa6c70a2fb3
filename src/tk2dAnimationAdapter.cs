/*
 * Lets color and scale fields on this component be animated and copies them onto a tk2d sprite or
 * text mesh on the same object every frame, in edit mode too. Start takes the current values from
 * the object, and the text mesh's values win if both are present. Values are written only when
 * they differ, and a text mesh is committed afterwards so it rebuilds.
 */
using UnityEngine;

[ExecuteInEditMode]
public class tk2dAnimationAdapter : MonoBehaviour
{
    tk2dBaseSprite sprite = null;
    tk2dTextMesh textMesh = null;
    public Color color = Color.white;
    public Vector3 scale = Vector3.one;

    void Start()
    {
        sprite = GetComponent<tk2dBaseSprite>();
        textMesh = GetComponent<tk2dTextMesh>();

        if (sprite != null) color = sprite.color;
        if (textMesh != null) color = textMesh.color;
        if (sprite != null) scale = sprite.scale;
        if (textMesh != null) scale = textMesh.scale;
    }

    void Update()
    {
        DoUpdate();
    }

    void DoUpdate()
    {
        if (sprite != null && (sprite.color != color || sprite.scale != scale))
        {
            sprite.color = color;
            sprite.scale = scale;
        }

        if (textMesh != null && (textMesh.color != color || textMesh.scale != scale))
        {
            if (textMesh.color != color) textMesh.color = color;
            if (textMesh.scale != scale) textMesh.scale = scale;
            textMesh.Commit();
        }

    }
}

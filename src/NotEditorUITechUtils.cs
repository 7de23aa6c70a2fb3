using MeldeFen.Match3;
using UnityEngine;

/// <summary>
/// The player's hooks (M3Core.TechUtils): pooled parts and lily pads keep the look they were made
/// with. Teleport numbers are a designer's aid and are not shown to the player.
/// </summary>
public class NotEditorUITechUtils : IUtils
{
    /// <summary>
    /// Puts the cell's lily pad, if it has one, back at rest on the cell.
    /// </summary>
    public void UpdateLillyPad(CellController cell)
    {
        var lilly = cell.GetLilly();
        if (lilly == null) { return; }

        lilly.parent = cell.transform;
        lilly.localPosition = new Vector3(0f, 0f, lilly.localPosition.z);
    }

    /// <summary>
    /// A pooled part keeps the colour of its last use, faded out for instance, so it takes its
    /// prefab's colour again.
    /// </summary>
    public void UpdateTokenPartView(Transform prefab, Transform partTr)
    {
        var prefabSprite = prefab.GetComponentInChildren<tk2dBaseSprite>();
        var sprite = partTr.GetComponentInChildren<tk2dBaseSprite>();
        if (prefabSprite == null || sprite == null) { return; }

        sprite.color = prefabSprite.color;
    }

    /// <summary>
    /// The player sees the entry and exit marks only, so the number changes nothing on screen.
    /// </summary>
    public void UpdateTeleportUI(CellController cell, int teleportNumber)
    {
    }
}

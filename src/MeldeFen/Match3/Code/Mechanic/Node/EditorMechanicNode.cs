/*
 * Holds the editor's icons for moves, colors, width and height, the win sound and a pooled border
 * prefab.
 */
using MeldeFen.Match3.Code.Pool;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class EditorMechanicNode : MechanicNode<EditorMechanicNode>
    {
        public GameObject MovesLeftIcon;
        public GameObject ColorsIcon;
        public GameObject WidthIcon;
        public GameObject HeightIcon;
        public AudioClip OnWin;
        [PoolIt]
        public Transform Border;
    }
}

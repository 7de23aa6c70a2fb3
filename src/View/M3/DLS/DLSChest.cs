using UnityEngine;

namespace View.M3.DLS
{
    /// <summary>
    /// A lucky box: its sprite and shadow, which fade as it opens, and a tk2dUIItem child that
    /// takes the taps.
    /// </summary>
    public class DLSChest : MonoBehaviour
    {
        public tk2dBaseSprite Shadow;
        public tk2dBaseSprite Sprite;
    }
}

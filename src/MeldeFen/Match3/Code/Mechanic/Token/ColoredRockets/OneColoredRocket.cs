/*
 * One rocket a SmartRocketPackToken launches: a sprite in the pack's colour and its trail.
 */
using MeldeFen.Match3.Token;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Token.ColoredRockets
{
    public class OneColoredRocket : MonoBehaviour
    {
        public TrailRenderer TrailRenderer;
        public tk2dBaseSprite Sprite;

        /// <summary>
        /// Shows the rocket art of color, the sprite the pack itself shows.
        /// </summary>
        public void SetColor(TokenColor color)
        {
            Sprite.SetSprite("Rocket_" + color);
        }
    }
}

/*
 * Small rules shared by the match-three tokens, controls and editor: the four neighbour steps and
 * the colour steps of the editor and the duplicator.
 */
using System.Collections.Generic;
using MeldeFen.Match3.Code.Mechanic.Token;
using MeldeFen.Match3.Token;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Code.Utils
{
    public static class M3Common
    {
        /// <summary>
        /// North, East, South, West: the order of CellController.BorderDirections, which this is.
        /// </summary>
        public static IEnumerable<RectPoint> NeighbourDirections
        {
            get { return CellController.BorderDirections; }
        }

        /// <summary>
        /// Steps through AbstractColorToken.ColorList and wraps around at both ends. From a colour
        /// outside the list (All, None) a step up gives the first colour and a step down the last.
        /// </summary>
        public static TokenColor ShiftColorBy(TokenColor color, int shift)
        {
            var colors = AbstractColorToken.ColorList;
            var index = colors.IndexOf(color);
            if (index < 0)
            {
                index = shift > 0 ? -1 : colors.Count;
            }
            index = ((index + shift) % colors.Count + colors.Count) % colors.Count;
            return colors[index];
        }

        /// <summary>
        /// Keeps a colour read from a level between Red and Orange, the colours a crate can ask for.
        /// </summary>
        public static TokenColor ClampColor(TokenColor color)
        {
            return (TokenColor) Mathf.Clamp((int) color, (int) TokenColor.Red, (int) TokenColor.Orange);
        }
    }
}

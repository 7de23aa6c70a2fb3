/*
 * Switches a crate's box and board sprites between the plain look and a coloured look taken from
 * ColoredBoxMechanicNode. The plain sprite collection is learned from the box the first time a
 * colour is set. Board2 moves to a fixed offset while coloured and goes back to its saved position
 * on return to plain; Board3 is never changed.
 */
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Token;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Behaviour
{
    public class CratePartsController : MonoBehaviour
    {
        public tk2dSprite Box;
        public tk2dSprite Board1;
        public tk2dSprite Board2;
        public tk2dSprite Board3;

        private tk2dSpriteCollectionData _plainBoxData;
        /// <summary>
        /// Only index 2 is used: Board2's plain local position, saved before the board moves.
        /// </summary>
        private Vector3[] _boardsPositions = new Vector3[3];

        public void SetColor(TokenColor color)
        {
            // Before any colour has been set the plain collection is unknown, so only the sprite
            // names are reset.
            if (color == TokenColor.None)
            {
                if (Box != null)
                {
                    if (_plainBoxData != null)
                    {
                        Box.Collection = _plainBoxData;
                    }
                    Box.SetSprite("Box");
                }
                if (Board1 != null)
                {
                    if (_plainBoxData != null)
                    {
                        Board1.Collection = _plainBoxData;
                    }
                    Board1.SetSprite("Board1");
                }
                if (Board2 != null)
                {
                    if (_plainBoxData != null)
                    {
                        // The saved position is restored only when leaving the coloured
                        // collection, so a repeated plain call does not move the board.
                        if (Board2.Collection != _plainBoxData)
                        {
                            Board2.transform.localPosition = _boardsPositions[2];
                        }
                        Board2.Collection = _plainBoxData;
                    }
                    Board2.SetSprite("Board2");
                }
                return;
            }
            if (Box != null)
            {
                // Remembered once, from the box's first collection, as the plain look.
                if (_plainBoxData == null)
                {
                    _plainBoxData = Box.Collection;
                }
                Box.Collection = ColoredBoxMechanicNode.Instance.Box.Collection;
                Box.SetSprite("ColoredBox_" + color);
            }
            if (Board1 != null)
            {
                var coloredBoxData = ColoredBoxMechanicNode.Instance.Box.Collection;
                Board1.Collection = coloredBoxData;
                Board1.SetSprite("ColoredBox_" + color + "_Board1");
            }
            if (Board2 != null)
            {
                var coloredBoxData = ColoredBoxMechanicNode.Instance.Box.Collection;
                // Saved only when coming from another collection, so repeated coloured calls keep
                // the plain position rather than overwrite it with the coloured offset.
                if (Board2.Collection != coloredBoxData)
                {
                    _boardsPositions[2] = Board2.transform.localPosition;
                }
                Board2.transform.localPosition = new Vector3(3, 6, -0.002f);
                Board2.Collection = coloredBoxData;
                Board2.SetSprite("ColoredBox_" + color + "_Board2");
            }
        }
    }
}

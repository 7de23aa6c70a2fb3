using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Code.Control
{
    /// <summary>
    /// Receives the board pointer: press, drag over cells and release, with the grid point under
    /// the pointer.
    /// </summary>
    public interface ITouchHandler
    {
        void OnDown(RectPoint point, Vector3 position);

        void OnDrag(RectPoint point);

        void OnUp(RectPoint point, Vector3 position);
    }
}

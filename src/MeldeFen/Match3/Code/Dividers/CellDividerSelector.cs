/*
 * The level editor's mark on one divider place, the side of a cell toward a neighbour. Instance
 * is the mark's object; ChangeValue puts a divider there or takes it away.
 */
using MeldeFen.Match3.Code.Mechanic.Node;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Code.Dividers
{
    public class CellDividerSelector
    {
        private RectPoint _point1;
        private RectPoint _point2;

        public Transform Instance { get; set; }

        /// <summary>
        /// Marks the place between point1 (on cell) and its neighbour point2, which lies on side
        /// dirIndex of CellController.BorderDirections: halfway between them, turned -90 degrees
        /// per side index.
        /// </summary>
        public void SetPosition(CellController cell, int dirIndex, RectPoint point1, RectPoint point2)
        {
            _point1 = point1;
            _point2 = point2;
            var core = Singleton<M3Core>.Instance;
            var position = cell.transform.position + (core.map[point2] - core.map[point1]) * 0.5f;
            position.z = cell.transform.position.z - 5f;
            Instance.position = position;
            Instance.localEulerAngles = new Vector3(0f, 0f, -90f * dirIndex);
        }

        public void SetVisible(bool isVisible)
        {
            Instance.gameObject.SetActive(isVisible);
        }

        public void ChangeValue(int delta)
        {
            AbstractMechanicNode<CellDividersMechanicNode>.Instance.IncBorderBetween(_point1, _point2, delta);
        }
    }
}

/*
 * The edge of the water: the cells with an arrow (ArrowCell) form it, and their borders are
 * WaterMechanicNode's pieces, drawn on the cell under its lily pad.
 */
using MeldeFen.Match3.Code.Mechanic.Node;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Borders
{
    public class WaterBordersHandler : AbstractBordersHandler
    {
        private readonly CellController _cell;

        /// <summary>
        /// The pieces are stored in the cell's parts dictionary under "water" keys, at depth -0.05
        /// under the cell.
        /// </summary>
        public WaterBordersHandler(CellController cell) : base(cell.parts, cell.transform, "water", -0.05f)
        {
            _cell = cell;
        }

        protected override RectPoint Point
        {
            get { return _cell.Point; }
        }

        protected override bool IsInPatch
        {
            get { return IsWater(_cell); }
        }

        /// <summary>
        /// Neighbours are looked up in the core's Cells. A point with no cell counts as open, so
        /// water at the rim of the board gets border pieces on that side.
        /// </summary>
        protected override bool IsPatchAt(RectPoint point)
        {
            CellController cell;
            return Singleton<M3Core>.Instance.Cells.TryGetValue(point, out cell) && IsWater(cell);
        }

        /// <summary>
        /// A hidden cell is never water, even with a positive ArrowCell count. Water beside a
        /// hidden cell is therefore edged on that side, and a hidden cell draws no pieces itself.
        /// </summary>
        private static bool IsWater(CellController cell)
        {
            return cell.IsVisible && cell[MECH.ArrowCell] > 0;
        }

        protected override Transform[] Borders
        {
            get { return AbstractMechanicNode<WaterMechanicNode>.Instance.WaterBorders; }
        }

        protected override Transform[] OutCorners
        {
            get { return AbstractMechanicNode<WaterMechanicNode>.Instance.WaterOutCorners; }
        }

        /// <summary>
        /// Inner corner i comes from WaterRightInCorners[i]. It is read only when such a corner is
        /// shown.
        /// </summary>
        protected override Transform[] InCorners
        {
            get { return AbstractMechanicNode<WaterMechanicNode>.Instance.WaterRightInCorners; }
        }
    }
}

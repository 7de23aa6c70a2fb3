/*
 * The dividers (walls) a cell draws on its sides. Each divider is the index of its side in
 * CellController.BorderDirections, shown as that side's CellDividersMechanicNode.WoodBorders piece.
 * Dividers are saved in the cell's ints as {"<index>": index}, and the mechanic names itself in
 * the args' mechanics so that a load makes it again. CellDividersMechanicNode.UpdateDividers turns
 * the dividers of every cell into the walls the board checks, so it runs after every change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using Gamelogic.Extensions;
using Gamelogic.Grids;

namespace MeldeFen.Match3.Code.Mechanic.CustomMechanic
{
    public class CellDividersMechanic : AbstractCellMechanic, IMechanic
    {
        private const string PartKey = "divider";
        private static readonly int SidesCount = CellController.BorderDirections.Length;

        private readonly SortedSet<int> _borders = new SortedSet<int>();

        public CellDividersMechanic(CellController cell) : base(cell)
        {
        }

        /// <summary>
        /// The side index of the divider this cell draws toward point, or -1 if there is none.
        /// </summary>
        public int GetBorderWith(RectPoint point)
        {
            var index = Array.IndexOf(CellController.BorderDirections, point - Cell.Point);
            return _borders.Contains(index) ? index : -1;
        }

        public void RemoveBorder(RectPoint direction)
        {
            _borders.Remove(Array.IndexOf(CellController.BorderDirections, direction));
            UpdateView();
        }

        /// <summary>
        /// A positive delta puts a divider on side index, a negative one takes it away.
        /// </summary>
        public void IncBorderIndex(int index, int delta)
        {
            if (delta > 0)
            {
                _borders.Add(index);
            }
            else if (delta < 0)
            {
                _borders.Remove(index);
            }
            UpdateView();
        }

        /// <summary>
        /// Editor: moves a single divider round the cell, none, then each side in turn, then none.
        /// </summary>
        public void Toggle()
        {
            var next = _borders.Count == 0 ? 0 : _borders.Max + 1;
            _borders.Clear();
            if (next < SidesCount)
            {
                _borders.Add(next);
            }
            OnChangeInEditor();
        }

        /// <summary>
        /// Editor: adds a divider on the first free side; a cell divided on every side is cleared.
        /// </summary>
        public override void ShiftToggle()
        {
            if (_borders.Count == SidesCount)
            {
                _borders.Clear();
            }
            else
            {
                _borders.Add(Enumerable.Range(0, SidesCount).First(side => !_borders.Contains(side)));
            }
            OnChangeInEditor();
        }

        /// <summary>
        /// Turns every divider a quarter clockwise.
        /// </summary>
        public bool Rotate()
        {
            if (_borders.Count == 0)
            {
                return false;
            }
            var turned = _borders.Select(side => (side + 1) % SidesCount).ToList();
            _borders.Clear();
            _borders.UnionWith(turned);
            UpdateView();
            return true;
        }

        public void Clear()
        {
            _borders.Clear();
            UpdateView();
        }

        /// <summary>
        /// The dividers become those the args list; other ints are ignored.
        /// </summary>
        public void LoadArgs(JsonArgs args)
        {
            _borders.Clear();
            _borders.UnionWith(args.ints.Values.Where(side => side >= 0 && side < SidesCount));
            UpdateView();
        }

        public void SetArgs(JsonArgs args)
        {
            foreach (var side in _borders)
            {
                args.ints[side.ToString()] = side;
            }
        }

        public override string SaveThisMechanicArgsImplicitly()
        {
            return _borders.Count == 0 ? null : MECH.CellDividers;
        }

        private void OnChangeInEditor()
        {
            UpdateView();
            CellDividersMechanicNode.UpdateDividers();
            Singleton<M3Core>.Instance.UIController.OnChange();
        }

        private void UpdateView()
        {
            for (var side = 0; side < SidesCount; side++)
            {
                if (_borders.Contains(side))
                {
                    AbstractToken.UpdateTokenPartView(Cell.parts, true, PartKey + side, Cell.transform,
                        AbstractMechanicNode<CellDividersMechanicNode>.Instance.WoodBorders[side], AbstractToken.SimplyRemovePart, null, -0.2f);
                }
                else
                {
                    AbstractToken.SimplyRemovePart(Cell.parts, PartKey + side, Cell.Core.Pool);
                }
            }
        }
    }
}

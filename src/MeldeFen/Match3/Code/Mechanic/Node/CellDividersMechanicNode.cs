/*
 * Keeps a static set of cell pairs separated by a divider and a border bit mask on every cell, and
 * lets the level editor edit divider values. UpdateDividers rebuilds both from each cell's own
 * borders; all the IsThereBorder queries read only that result, so it must run after any border
 * change. IncBorderBetween changes the border index on the cell that owns a divider and then
 * rebuilds. With Control held, mouse scroll feeds the selector made by SetSelection, and the
 * visual borders are shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MeldeFen.Match3.Code.Dividers;
using MeldeFen.Match3.Code.Mechanic.CustomMechanic;
using MeldeFen.Match3.Code.Pool;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class CellDividersMechanicNode : MechanicNode<CellDividersMechanicNode>
    {
        /// <summary>
        /// Filled only by UpdateDividers as (cell, neighbour) pairs; being static, it is shared by
        /// every instance.
        /// </summary>
        private static readonly HashSet<DividerKey> DividerKeys = new HashSet<DividerKey>();

        [PoolIt]
        public Transform Border;
        [PoolIt]
        public Transform[] WoodBorders;
        public Transform DividerSelection;

        /// <summary>
        /// Created on the first SetSelection call; while it is null, scroll input is ignored here.
        /// </summary>
        private CellDividerSelector _selector;
        private bool _isVisualBordersVisible;

        private void OnEnable()
        {
            print("Enable Dividers");
            M3Core.Instance.MouseScrollEvent += OnMouseScroll;
        }

        private void OnDisable()
        {
            M3Core.Instance.MouseScrollEvent -= OnMouseScroll;
        }

        private void OnMouseScroll(int delta, M3Core.SomeState state)
        {
            // Setting isDone below marks the scroll as consumed for any handler that checks the
            // flag.
            if (state.isDone) return;
            if (_selector == null) return;
            if (!M3Core.IsControlPressed()) return;

            _selector.ChangeValue(delta);
            state.isDone = true;
        }

        public static void UpdateDividers()
        {
            var m3 = M3Core.Instance;
            // Masks and the pair set are cleared first so a removed border leaves no stale bit or
            // pair behind.
            DividerKeys.Clear();
            foreach (var cell in m3.Cells.Values)
            {
                cell.BorderMask = 0;
            }

            foreach (var rectPoint in m3.Cells.Keys)
            {
                var cell = m3.Cells[rectPoint];

                foreach (var d in m3.neighbourDirections)
                {
                    var neighbourPoint = rectPoint + d;
                    if (!m3.Cells.ContainsKey(neighbourPoint)) continue;

                    if (cell.HasBorderWith(neighbourPoint))
                    {
                        var neighbour = m3.Cells[neighbourPoint];

                        // When both cells claim the same border, the neighbour's copy is removed
                        // so each divider is owned by one cell.
                        if(neighbour.HasBorderWith(cell.Point))
                        {
                            var dividerMechanic =  neighbour.GetMechanic("CellDividers") as CellDividersMechanic;
                            if (dividerMechanic != null)
                            {
                                dividerMechanic.RemoveBorder(d.Negate());
                            }
                        }

                        DividerKeys.Add(new DividerKey(rectPoint, neighbourPoint));
                        // Both sides get a bit: a divider from a cell in direction d also sets
                        // direction -d on the neighbour.
                        neighbour.BorderMask |= d.Negate().GetInt();
                        cell.BorderMask |= d.GetInt();
                    }
                }
            }
        }

        /// <summary>
        /// Results reflect the last UpdateDividers call.
        /// </summary>
        public static bool IsThereBorderBetween(RectPoint p1, RectPoint p2)
        {
            return DividerKeys.Contains(new DividerKey(p1, p2));
        }

        /// <summary>
        /// An existing divider may be owned by either cell, so the pair is tried as given and then
        /// reversed. Without one, p1 steps the border index toward p2. Both paths rebuild the
        /// dividers.
        /// </summary>
        public void IncBorderBetween(RectPoint p1, RectPoint p2, int delta)
        {
            var m3 = M3Core.Instance;

            if (IsThereBorderBetween(p1, p2))
            {
                var pair = new[] { p1, p2};

                var reversed = pair.Reverse();

                var result = IncBorderBetween(pair, delta);
                if (!result)
                {
                    IncBorderBetween(reversed.ToArray(), delta);
                }
                UpdateDividers();
            }
            else
            {
                var cell1 = m3.Cells[p1];
                var index = Array.IndexOf(CellController.BorderDirections, p2 - p1);
                cell1.GetMechanic<CellDividersMechanic>(MECH.CellDividers).IncBorderIndex(index, delta);
                UpdateDividers();
                M3Core.Instance.UIController.OnChange();
            }
        }

        /// <summary>
        /// Returns false when p1 has no border toward p2, letting the caller try the reversed pair.
        /// </summary>
        private bool IncBorderBetween(RectPoint[] pair, int delta)
        {
            var p1 = pair[0];
            var p2 = pair[1];
            var m3 = M3Core.Instance;
            var sourceBorderIndex = m3.Cells[p1].GetMechanic<CellDividersMechanic>(MECH.CellDividers).GetBorderWith(p2);
            if (sourceBorderIndex >= 0)
            {
                var cell = m3.Cells[p1];
                cell.GetMechanic<CellDividersMechanic>(MECH.CellDividers).IncBorderIndex(sourceBorderIndex, delta);
                return true;
            }
            return false;
        }

        public static bool IsThereBorderBetweenWith(RectPoint p1, RectPoint direction)
        {
            return DividerKeys.Contains(new DividerKey(p1, p1 + direction));
        }

        public static bool IsThereBorderBetweenDiagAndOrthCases(RectPoint p1, RectPoint p2)
        {
            return IsThereBorderBetween(p1, p2) || IsThereBorderBetweenDiagCase(p1, p2);
        }

        /// <summary>
        /// The step is split into horizontal and vertical parts, and a straight step gives false.
        /// Example: p1 (0,0) to p2 (1,1) gives parts (1,0) and (0,1), and a3 holds when (0,0) has
        /// dividers toward both (1,0) and (0,1).
        /// </summary>
        private static bool IsThereBorderBetweenDiagCase(RectPoint p1, RectPoint p2)
        {
            var dir = p2 - p1;
            var orth1 = dir * new RectPoint(1, 0);
            var orth2 = dir * new RectPoint(0, 1);
            if(orth1 == RectPoint.Zero || orth2 == RectPoint.Zero)
                return false;

            var a1 = IsThereBorderBetweenWith(p2, orth1.Negate()) && IsThereBorderBetweenWith(p2, orth2.Negate());
            var a2 = (IsThereBorderBetweenWith(p1, orth1) && IsThereBorderBetweenWith(p2, orth1.Negate()));
            var a3 = (IsThereBorderBetweenWith(p1, orth1) && IsThereBorderBetweenWith(p1, orth2));
            var a4 = (IsThereBorderBetweenWith(p1, orth2) && IsThereBorderBetweenWith(p2, orth2.Negate()));
            return a1 || a2 || a3 || a4;
        }

        public static bool IsThereBorderWith(CellController cell, RectPoint direction)
        {
            // Reads the mask bits set by UpdateDividers, not the pair set.
            return (cell.BorderMask & direction.GetInt()) > 0;
        }

        public void SetSelection(RectPoint p1, RectPoint p2)
        {
            var m3 = M3Core.Instance;
            var cell1 = m3.Cells[p1];
            // The p1-to-p2 step is looked up in CellController.BorderDirections; a step not in
            // that array gives -1.
            var index = Array.IndexOf(CellController.BorderDirections, p2 - p1);
            if (_selector == null)
            {
                _selector = new CellDividerSelector {Instance = Instantiate(DividerSelection)};
            }

            _selector.SetPosition(cell1, index, p1, p2);
        }

        private void ShowVisualBorders(bool isVisible)
        {
            // Update calls this every frame, so the per-cell pass runs only when visibility
            // changes.
            if(isVisible == _isVisualBordersVisible) return;
            var m3 = M3Core.Instance;
            foreach(var cell in m3.Cells.Values)
            {
                cell.ShowVisualBorders(isVisible);
            }

            _isVisualBordersVisible = isVisible;
            if (_selector != null)
            {
                _selector.SetVisible(isVisible);
            }
        }

        private void Update()
        {
            ShowVisualBorders(M3Core.IsControlPressed());
        }
    }
}

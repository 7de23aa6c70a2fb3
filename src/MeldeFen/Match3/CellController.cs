/*
 * One cell of the match-three board (not the HopOver Assets.Scripts.Grid.CellController). It holds
 * the cell mechanics (tiles, covers, arrows and lily pads, treasures, teleports, dividers, marks),
 * knows the token standing on it, and draws the outline of the board where its neighbours are
 * missing or hidden. Hidden cells are saved in the cell's args as the "hidden" flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using Assets.Scripts.Json;
using MeldeFen.Match3.Code;
using MeldeFen.Match3.Code.Mechanic;
using MeldeFen.Match3.Code.Mechanic.CustomMechanic;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using DG.Tweening;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3
{
    public class CellController : AbstractMechanicsHodler
    {
        /// <summary>
        /// North, East, South, West: clockwise, so direction index d turns a part's art by -90·d.
        /// Directions saved in levels (arrows, treasures, tractors) index this array.
        /// </summary>
        public static readonly RectPoint[] BorderDirections =
        {
            RectPoint.North,
            RectPoint.East,
            RectPoint.South,
            RectPoint.West
        };

        private const string HiddenFlag = "hidden";
        private const string LillyKey = "lilly";

        /// <summary>
        /// The cell's background, on a child object: hidden with the cell, tinted while selected.
        /// </summary>
        public tk2dBaseSprite sprite;

        /// <summary>
        /// Pooled objects shown on the cell, by key. Whoever adds a part removes it.
        /// </summary>
        public readonly Dictionary<string, Transform> parts = new Dictionary<string, Transform>();

        private bool _isVisible = true;
        private bool _isInEditorSelected;
        private bool _isInGameSelected;

        /// <summary>
        /// Raised before a palette tile saves the cell, so mechanics can set the preview's look.
        /// </summary>
        public event Action UpdateForToolbarTileViewEvent;

        public RectPoint Point { get; set; }

        /// <summary>
        /// The token on the cell, kept by M3Core's model.
        /// </summary>
        public AbstractToken Token { get; set; }

        /// <summary>
        /// Divider bits (RectPoint.GetInt of each direction), rebuilt by
        /// CellDividersMechanicNode.UpdateDividers.
        /// </summary>
        public int BorderMask { get; set; }

        public int TreasureLevel
        {
            get { return this[MECH.TreasureCell]; }
        }

        /// <summary>
        /// A hidden cell is no part of the board: nothing is drawn, moved or popped there.
        /// </summary>
        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                _isVisible = value;
                sprite.gameObject.SetActive(value);
            }
        }

        public bool IsInEditorSelected
        {
            get { return _isInEditorSelected; }
            set
            {
                _isInEditorSelected = value;
                UpdateSelectionView();
            }
        }

        /// <summary>
        /// The cell of the token the player selected.
        /// </summary>
        public bool IsInGameSelected
        {
            get { return _isInGameSelected; }
            set
            {
                _isInGameSelected = value;
                UpdateSelectionView();
            }
        }

        /// <summary>
        /// The cell at y + 1, or null at the edge.
        /// </summary>
        public CellController UpperCell
        {
            get { return GetNeighbour(RectPoint.North); }
        }

        /// <summary>
        /// The cell at y - 1, or null at the edge.
        /// </summary>
        public CellController BottomCell
        {
            get { return GetNeighbour(RectPoint.South); }
        }

        /// <summary>
        /// The cell at x + 1, or null at the edge.
        /// </summary>
        public CellController RightCell
        {
            get { return GetNeighbour(RectPoint.East); }
        }

        /// <summary>
        /// The neighbours in BorderDirections order, null at the edges.
        /// </summary>
        public CellController[] MainDirectionCells
        {
            get { return BorderDirections.Select(GetNeighbour).ToArray(); }
        }

        private CellController GetNeighbour(RectPoint direction)
        {
            CellController cell;
            Core.Cells.TryGetValue(Point + direction, out cell);
            return cell;
        }

        /// <summary>
        /// A pooled cell starts a board with no token and unselected.
        /// </summary>
        public void Init(M3Core m3Core)
        {
            Token = null;
            _isInEditorSelected = false;
            _isInGameSelected = false;
            UpdateSelectionView();
        }

        /// <summary>
        /// Empties the cell: its mechanics and parts go and it is visible again. The token stays.
        /// With updateTargets the goals fed by cells are recounted, as after an editor change.
        /// </summary>
        public void Clear(bool updateTargets)
        {
            ClearMechanics();
            foreach (var part in parts.Values)
            {
                Core.Pool.Despawn(part);
            }
            parts.Clear();
            IsVisible = true;
            if (updateTargets)
            {
                UpdateTargetOnToggle();
            }
        }

        /// <summary>
        /// Removes the cell from the board in the editor: it is emptied and hidden.
        /// </summary>
        public void HideInEditor()
        {
            Clear(false);
            IsVisible = false;
        }

        /// <summary>
        /// Recounts the goals that cells feed: tiles and treasures.
        /// </summary>
        public void UpdateTargetOnToggle()
        {
            M3EditorUtils.UpdateTarget(PuzzleTargetType.Tiles);
            M3EditorUtils.UpdateTarget(PuzzleTargetType.Treasures);
        }

        public void AddMechanicByKey(string key)
        {
            GetMechanic(key);
        }

        /// <summary>
        /// Loads every mechanic the args name, in mechArgs or in the mechanics list, and hides the
        /// cell when the args say so.
        /// </summary>
        public void LoadArgs(JsonArgs args)
        {
            LoadMechanicsArgs(args);

            bool isHidden;
            if (args.flags.TryGetValue(HiddenFlag, out isHidden) && isHidden)
            {
                IsVisible = false;
            }
        }

        /// <summary>
        /// The level-file record, or null for a visible cell with nothing to save.
        /// </summary>
        public NewJsonCell ToJson()
        {
            var args = GetArgs();
            if (!IsVisible)
            {
                args.flags[HiddenFlag] = true;
            }
            if (args.IsTotallyEmpty())
            {
                return null;
            }
            return new NewJsonCell { x = Point.X, y = Point.Y, args = args };
        }

        public void OnShiftPlus()
        {
            foreach (var mechanic in _mechanics.Values.ToList())
            {
                mechanic.OnShiftPlus();
            }
        }

        public void OnShiftMinus()
        {
            foreach (var mechanic in _mechanics.Values.ToList())
            {
                mechanic.OnShiftMinus();
            }
        }

        /// <summary>
        /// Turns every mechanic that has a direction.
        /// </summary>
        public void Rotate()
        {
            foreach (var mechanic in _mechanics.Values.ToList())
            {
                mechanic.Rotate();
            }
        }

        public void OnUpdateForToolbarTileViewEvent()
        {
            if (UpdateForToolbarTileViewEvent != null)
            {
                UpdateForToolbarTileViewEvent();
            }
        }

        public void Fade(float target, float duration, float delay)
        {
            sprite.DOFade(target, duration).SetDelay(delay);
        }

        /// <summary>
        /// True when the divider mechanic of this cell draws a divider toward point.
        /// </summary>
        public bool HasBorderWith(RectPoint point)
        {
            var dividers = TryGetMechanic(MECH.CellDividers) as CellDividersMechanic;
            return dividers != null && dividers.GetBorderWith(point) >= 0;
        }

        /// <summary>
        /// The editor's cell frame, shown on visible cells while dividers are edited.
        /// </summary>
        public void ShowVisualBorders(bool isVisible)
        {
            AbstractToken.UpdateTokenPartView(parts, isVisible && IsVisible, "visualBorder", transform,
                AbstractMechanicNode<CellDividersMechanicNode>.Instance.Border, AbstractToken.SimplyRemovePart, null, -0.5f);
        }

        #region Lily pad

        public Transform GetLilly()
        {
            Transform lilly;
            parts.TryGetValue(LillyKey, out lilly);
            return lilly;
        }

        /// <summary>
        /// The cell takes over a lily pad that an arrow chain brings from another cell.
        /// </summary>
        public void ReplaceLilly(Transform lilly)
        {
            if (lilly == null)
            {
                parts.Remove(LillyKey);
                return;
            }
            parts[LillyKey] = lilly;
            lilly.parent = transform;
        }

        public void UpdateLillyPad()
        {
            Core.TechUtils.UpdateLillyPad(this);
        }

        #endregion

        #region Board outline

        /// <summary>
        /// A visible cell draws the edge CellBorders[i] on each side BorderDirections[i] whose
        /// neighbour is missing or hidden.
        /// </summary>
        public void UpdateCellBorders()
        {
            var prefabs = AbstractMechanicNode<CellMechanicNode>.Instance.CellBorders;
            for (var i = 0; i < BorderDirections.Length; i++)
            {
                var isEdge = IsVisible && Core.IsNoCellOrHidden(Point + BorderDirections[i]);
                AbstractToken.UpdateTokenPartView(parts, isEdge, "cellBorder" + i, transform, prefabs[i], AbstractToken.SimplyRemovePart);
            }
        }

        /// <summary>
        /// Corner i lies between BorderDirections[i] and BorderDirections[i + 1]. A visible cell
        /// draws CellOutCorners[i] where both of those sides are edges, and CellRightInCorners[i]
        /// where both sides are cells but the diagonal one is missing or hidden.
        /// </summary>
        public void UpdateDiagCells()
        {
            var node = AbstractMechanicNode<CellMechanicNode>.Instance;
            for (var i = 0; i < BorderDirections.Length; i++)
            {
                var sideA = BorderDirections[i];
                var sideB = BorderDirections[(i + 1) % BorderDirections.Length];
                var isEdgeA = Core.IsNoCellOrHidden(Point + sideA);
                var isEdgeB = Core.IsNoCellOrHidden(Point + sideB);
                var isOutCorner = IsVisible && isEdgeA && isEdgeB;
                var isInCorner = IsVisible && !isEdgeA && !isEdgeB && Core.IsNoCellOrHidden(Point + sideA + sideB);
                AbstractToken.UpdateTokenPartView(parts, isOutCorner, "cellOutCorner" + i, transform, node.CellOutCorners[i], AbstractToken.SimplyRemovePart);
                AbstractToken.UpdateTokenPartView(parts, isInCorner, "cellInCorner" + i, transform, node.CellRightInCorners[i], AbstractToken.SimplyRemovePart);
            }
        }

        #endregion

        private void UpdateSelectionView()
        {
            var color = _isInEditorSelected ? Color.green : _isInGameSelected ? Color.yellow : Color.white;
            color.a = sprite.color.a;
            sprite.color = color;
        }
    }
}

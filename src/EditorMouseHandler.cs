/*
 * Lets a level editor pick a grid cell with the mouse and change it from the keyboard. OnMouseDown
 * highlights the clicked cell. Each Update then finds the highlighted cell and applies at most one
 * key press, either editing that cell's entities through EntitiesController or moving the
 * highlight. The current selection lives only in the cells' highlight flags, which Highlight keeps
 * to a single cell.
 */
using Assets.Scripts.Grid;
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts.Domain;
using System;
using System.Linq;
using DG.Tweening;
using Gamelogic.Extensions;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Gamelogic.Grids;
using Assets.Scripts.Input;

public class EditorMouseHandler : IMouseHandler
{
    private CellController onDownCell;
    private CatController dragCell;

    private Vector3 screenPoint;
    private Vector3 offset;

    private RectPoint onDownPoint;

    public void OnMouseDown(Vector3 worldPosition)
    {
        onDownPoint = GridBuilder.map[worldPosition];
        // A click outside the grid returns early and leaves the previous highlight in place.
        if (!GridBuilder.grid.Contains(onDownPoint))
        {
            return;
        }
        onDownCell = GridBuilder.grid[onDownPoint];
        Highlight(onDownCell);
    }

    public void Update()
    {
        // Nothing happens until a cell is highlighted. First then takes the first highlighted cell
        // in grid order, which is the only one when highlights are set through Highlight.
        if (!GridBuilder.grid.Any(p => GridBuilder.grid[p].IsHighlighted))
        {
            return;
        }
        var point = GridBuilder.grid.First(p => GridBuilder.grid[p].IsHighlighted);
        var cell = GridBuilder.grid[point];
        // The else-if chain handles one key per frame, so if several keys are pressed together,
        // the earliest branch wins.
        if (Input.GetKeyDown(KeyCode.Delete))
        {
            cell.Clear();
        }
        else if (Input.GetKeyDown(KeyCode.Alpha0))
        {
            // Keys that place Bg entities (0, 3, 4) clear the Bg layer first, and keys that place
            // Top entities (1, 2, 5, 6, 7) clear Top first. The new entity thus replaces the first
            // old one on that layer, while the other layer is untouched.
            EntitiesController.Instance.DestroyByPoint(point, MapLayer.Bg);
            cell.AttachFinish();
        }
        else if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            EntitiesController.Instance.DestroyByPoint(point, MapLayer.Top);
            EntitiesController.Instance.CreateMapEntity(point, Prefabs.Instance.cat);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            EntitiesController.Instance.DestroyByPoint(point, MapLayer.Top);
            EntitiesController.Instance.CreateMapEntity(point, Prefabs.Instance.fixedCat);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            EntitiesController.Instance.DestroyByPoint(point, MapLayer.Bg);
            EntitiesController.Instance.CreateMapEntity(point, Prefabs.Instance.arrow);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            EntitiesController.Instance.DestroyByPoint(point, MapLayer.Bg);
            EntitiesController.Instance.CreateMapEntity(point, Prefabs.Instance.fixedArrow);
        } else if (Input.GetKeyDown(KeyCode.Alpha5))
        {
            EntitiesController.Instance.DestroyByPoint(point, MapLayer.Top);
            EntitiesController.Instance.CreateMapEntity(point, Prefabs.Instance.doubleCat);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha6))
        {
            EntitiesController.Instance.DestroyByPoint(point, MapLayer.Top);
            EntitiesController.Instance.CreateMapEntity(point, Prefabs.Instance.gun);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha7))
        {
            EntitiesController.Instance.DestroyByPoint(point, MapLayer.Top);
            EntitiesController.Instance.CreateMapEntity(point, Prefabs.Instance.heavyGun);
        }
        else if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            MoveHightlight(point, RectPoint.East);
        }
        else if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            MoveHightlight(point, RectPoint.South);
        }
        else if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            MoveHightlight(point, RectPoint.West);
        }
        else if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            MoveHightlight(point, RectPoint.North);
        }
        else if (Input.GetKeyDown(KeyCode.R))
        {
            cell.Rotate();
        }
    }

    public void WarmUp()
    {
    }

    private static void Highlight(CellController cell)
    {
        // Every cell's highlight is cleared before the target is lit, which keeps the selection to
        // a single cell.
        GridBuilder.grid.Apply(c =>
        {
            c.EnableHighlight(false);
        });
        cell.EnableHighlight(true);
    }

    void MoveHightlight(RectPoint point, RectPoint direction)
    {
        // Stepping off the grid, e.g. East from the last column, is ignored, and the highlight
        // stays where it was.
        point += direction;
        if (!GridBuilder.grid.Contains(point))
        {
            return;
        }
        Highlight(GridBuilder.grid[point]);
    }

    public void OnMouseMove(Vector3 worldPosition)
    {
    }

    public void OnMouseUp(Vector3 worldPosition)
    {
    }

    public void Clear()
    {
    }
}

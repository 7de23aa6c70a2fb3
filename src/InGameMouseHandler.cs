/*
 * Turns mouse presses, moves and releases into jump moves on a rectangular board, where a cat
 * leaps two cells, straight or diagonally, over an obstacle onto a free cell. OnMouseDown picks
 * the cat and highlights its legal targets. OnMouseMove highlights the cell under the cursor and
 * turns one other cat's pupils toward it. OnMouseUp checks the jump and starts a callback chain:
 * Jump, then MoveTo, which handles the jumped cell, arrows and jammed obstacles, then CheckWin.
 * The static canDoActions flag blocks input while that chain runs.
 */
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts.Grid;
using Assets.Scripts.Input;
using Assets.Scripts.Nodes;
using Assets.Scripts.Undo;
using Assets.Scripts.View;
using Assets.Scripts.View.Attribute;
using MeldeFen.TK2DEasyBinding.MonoView;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using Gamelogic.Grids;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Constants = Assets.Scripts.Constants;

public class InGameMouseHandler : IMouseHandler
{
    /// <summary>
    /// Shared input gate. While it is false, OnMouseMove and OnMouseUp return at once, and
    /// OnMouseDown still selects a cat but starts no drag.
    /// </summary>
    public static bool canDoActions = true;
    public static float undoButtonTimer = 0;

    /// <summary>
    /// Cats whose pupils follow the cursor. OnMouseDown puts at most one random cat here, and
    /// ClearWatching resets their pupils and empties the list on release.
    /// </summary>
    public static List<CatController> watching = new List<CatController>();

    /// <summary>
    /// These properties read GridBuilder on each access, so they always follow whichever board it
    /// currently holds.
    /// </summary>
    private static IMap3D<RectPoint> map { get { return GridBuilder.map; } }

    private static RectGrid<CellController> grid { get { return GridBuilder.grid; } }

    private static GameObject root { get { return GridBuilder.root; } }

    private CellController onDownCell;

    // Объект драга. Заполняется при нажатии на объект
    private CatController dragMapEntity;

    // При перетаскивании объекта x координата передвигаемого объекта
    private Vector3 screenPoint;

    // При перетаскивании объекта отклонение курсора от координат центра объекта
    private Vector3 offset;

    // Позиция cell, на котором нажали мышку
    private RectPoint onDownPoint;

    // Позиция cell, 
    // на котором отпустили мышку
    // или она попадает во время перетаскивания
    private RectPoint onUpPoint;


    /// <summary>
    /// After this, the next OnMouseUp falls back to the currently selected cat.
    /// </summary>
    public void Clear()
    {
        dragMapEntity = null;
    }

    public void OnMouseDown(Vector3 worldPosition)
    {
        RectPoint p = map[worldPosition];    

        if (!grid.Contains(p))
        {
            return;
        }

        CellController controller = grid[p];

        // Empty cells and fixed cats start no drag. The warning text for a fixed cat appears only
        // while input is enabled.
        if (!controller.HasCat || controller.HasFixedCat)
        {
            if (controller.HasFixedCat && canDoActions)
            {
                dragMapEntity = null;
                Constants.ShowFloatingText(Constants.GetPlatformDependentLocalization("sleeping_cant_move"), new Vector3(0, 0, -50f), "FloatingTextWhite");
            }

            return;
        }

        CatController cat = EntitiesController.Instance.GetByPoint(p, MapLayer.Top) as CatController;

        // Selection happens before the canDoActions check, so a cat can be selected even while an
        // animation blocks moves.
        EntitiesController.Instance.SelectThisCat(cat);

        if (!canDoActions)
        {
            return;
        }

        onDownPoint = p;
        onDownCell = grid[onDownPoint];
        dragMapEntity = cat;
        dragMapEntity.Squeeze();
        ShowPossibleMoves();

        // The watcher is one random cat other than the dragged one, and never a fixed cat. With no
        // candidates the list stays empty.
        watching.Clear();

        var watchingCats = EntitiesController.Instance.Entities
                            .Where(entity => entity is CatController && !entity.Equals(dragMapEntity) && !(entity is FixedCatController)).ToList();

        if (!watchingCats.IsEmpty())
        {
            watching.Add(watchingCats.RandomItem() as CatController);
        }
    }

    /// <summary>
    /// Clears both highlight kinds on every cell, asks the dragged cat for its legal moves and
    /// marks each move's destination, point2.
    /// </summary>
    private void ShowPossibleMoves()
    {
        grid.Apply(c =>
        {
            c.EnableHighlight(false);
            c.EnablePossibleHighlight(false);
        });

        List<MoveAction> actions = new List<MoveAction>();

        dragMapEntity.FillPossibleMoves(grid, actions);

        foreach (MoveAction action in actions)
        {
            grid[new RectPoint(action.point2.X, action.point2.Y)].EnablePossibleHighlight(true);
        }
    }

    public void OnMouseMove(Vector3 mousePosition)
    {
        if (!canDoActions)
        {
            return;
        }

        if (!watching.IsEmpty())
        {
            CatController cat = watching[0];

            Vector3 catScreenPos = map[cat.point];

            Vector3 vec = catScreenPos - mousePosition;

            // Puts the pupils 14 units from the eye centre, pointing from the cat toward the
            // cursor. For vec = (1, 0), with the cursor left of the cat, atan2 gives 0°, so ang =
            // 270° and the offset is (-14, 0). For vec = (0, 1), ang = 180° and the offset is (0,
            // -14).
            float ang = 270f - Mathf.Atan2(vec.y, vec.x) * 180f / Mathf.PI;
            float mag = 14;
            Vector3 pupilPosition = new Vector3(Mathf.Sin(ang * Mathf.PI / 180f) * mag, Mathf.Cos(ang * Mathf.PI / 180f) * mag, -1f);

            cat.SetPupilsLerp(pupilPosition);
        }

        if (dragMapEntity == null)
        {
            return;
        }

        // The drag target comes from the current pointer position converted through root, not from
        // the mousePosition argument used for the pupils above.
        mousePosition = GridBuilderUtils.ScreenToWorld(root, UnityEngine.Input.mousePosition);

        RectPoint p = map[mousePosition];

        // Leaving the board only clears highlights; the drag stays active.
        if (!grid.Contains(p))
        {
            grid.Apply(c =>
            {
                c.EnableHighlight(false);
            });

            return;
        }

        CellController controller = grid[p];

        // The board-wide reset runs only when the cursor enters a new cell, not on every move
        // inside the same one.
        if (!controller.IsHighlighted)
        {
            grid.Apply(c =>
            {
                c.EnableHighlight(false);
            });

            controller.EnableHighlight(true);
        }
    }

    public void OnMouseUp(Vector3 mousePosition)
    {
        if (!canDoActions)
        {
            return;
        }

        // With no drag in progress, the selected cat moves and its own point becomes the start, so
        // selecting a cat and then releasing over a target also makes a move.
        if (dragMapEntity == null)
        {
            dragMapEntity = EntitiesController.Instance.Entities.OfType<CatController>().FirstOrDefault(controller => controller.IsSelected());

            if (dragMapEntity == null)
            {
                return;
            }

            onDownPoint = dragMapEntity.point;
        }

        Vector3 worldPosition = GridBuilderUtils.ScreenToWorld(root, UnityEngine.Input.mousePosition);

        onUpPoint = map[worldPosition];

        ClearWatching();

        // A release on the pressed cell keeps the possible-move highlights, so the selection stays
        // visible.
        if (!onUpPoint.Equals(onDownPoint))
        {
            grid.Apply(c =>
            {
                c.EnableHighlight(false);
                c.EnablePossibleHighlight(false);
                c.EnableSolutionHighlight(false);
            });
        }

        if (!grid.Contains(onUpPoint))
        {
            dragMapEntity.Idle();

            // не очищаем objectToDrag чтобы можно было перетаскивать объект за границу экрана
            return;
        }

        CellController onUpCell = grid[onUpPoint];
        int cellDistance = GetMaxCellDistance(onDownPoint, onUpPoint);
        RectPoint dif = onUpPoint - onDownPoint;

        // A release on an adjacent obstacle is pushed one more step in the same direction. For
        // example, down (3,3) and up (4,3) on an obstacle becomes (5,3), and up (4,4) becomes
        // (5,5).
        if (cellDistance == 1 && onUpCell.HasObstacle)
        {
            if (grid.Contains(onUpPoint + dif))
            {
                onUpPoint += dif;
                onUpCell = grid[onUpPoint];
            }
        }

        // A legal jump lands two cells away, straight or exactly diagonal, on a free cell, with an
        // obstacle on the cell between. For example, (3,3)→(5,4) fails because the smaller offset
        // is 1.
        if (!grid.Contains(onUpPoint) ||
            onUpPoint.Equals(onDownPoint) ||
            onUpCell.HasObstacle ||
            GetMaxCellDistance(onDownPoint, onUpPoint) != 2 ||
            !IsMinCellDistanceAllowed(onDownPoint, onUpPoint) ||
            !GetCellBetween(onDownPoint, onUpPoint).HasObstacle)
        {
            grid.Apply(c =>
            {
                c.EnableHighlight(false);
            });
            dragMapEntity.Idle();
            dragMapEntity = null;
            return;
        }
        // Input stays blocked for the whole animation chain. It is only re-enabled below when no
        // finish win was found; otherwise the victory sequence in CheckWin turns it back on.
        canDoActions = false;

        grid.Apply(c => { c.ClearHint(); });

        // Everything after Jump runs in its completion callback. That callback reads onDownPoint,
        // onUpPoint and dragMapEntity from the fields at that moment. Presses and releases cannot
        // change them while canDoActions is false.
        dragMapEntity.Jump(map[onUpPoint],
            onDownPoint,
            onUpPoint,
            () =>
            {
                // The undo step stores the reverse jump, from the landing point back to the start.
                InputController.Instance.steps.Add(new JumpStep
                {
                    newPosition = map[onDownPoint],
                    p1 = onUpPoint,
                    p2 = onDownPoint
                });

                Views.Get<BoardViewHandler>().SetUndoVisible(true);

                onUpCell.ShowDust();
                // Each solution entry holds start X, start Y, end X and end Y.
                InputController.Instance.solution.Add(new[] {onDownPoint.X, onDownPoint.Y, onUpPoint.X, onUpPoint.Y});
                MoveTo(onDownPoint, onUpPoint, dragMapEntity,true,
                    () =>
                {
                    // CheckWin runs after the whole MoveTo chain, so arrow and jammed-obstacle
                    // slides are already applied when cats are counted.
                    bool hasWinLose = CheckWin(false, true) != null;

                    // Targets are highlighted again only if the moved cat is still selected.
                    if (dragMapEntity.IsSelected())
                    {
                        ShowPossibleMoves();
                    }

                    dragMapEntity = null;

                    InputController.Instance.OnStepDone(onDownPoint, onUpPoint, hasWinLose);

                    EntitiesController.Instance.UpdateAuxArrows();

                    if (!hasWinLose)
                    {
                        canDoActions = true;
                    }
                });
            }, 0.25f);
    }

    public void Update()
    {
    }

    private static void ClearWatching()
    {
        foreach (CatController controller in watching)
        {
            controller.ResetPupils(new Vector3(0f, 0f, -1f));
        }

        watching.Clear();
    }

    /// <summary>
    /// Updates the entity's board position first. It then plays, each from the previous step's
    /// callback, the outcome at the jumped cell, the hopped-over reaction, the arrow slides and the
    /// jammed-obstacle slides, and calls callback last. A null mapEntity is replaced by the
    /// top-layer entity at point1.
    /// </summary>
    public void MoveTo(RectPoint point1, RectPoint point2, MapEntity mapEntity, bool interactive, Action callback)
    {
        // The landing cell is looked up before anything slides, so arrow handling starts from
        // where the jump landed.
        CellController onUpCell = grid[point2];

        mapEntity = mapEntity ?? EntitiesController.Instance.GetByPoint(point1, MapLayer.Top);

        EntitiesController.Instance.MoveTo(point2, mapEntity);

        TryClearCat(point1, point2, () =>
        {
            RectPoint pointBetween = GetPointBetween(point1, point2);
            MapEntity catUnder = EntitiesController.Instance.GetByPoint(pointBetween, MapLayer.Top);

            Action callbackLambda = () => { DoJumpingOnArrows(point2, interactive, callback, onUpCell); };
            
            // Whatever still stands on the jumped cell after TryClearCat reacts through
            // OnHoppedOver before arrows are followed. An empty cell goes straight on.
            if (catUnder != null)
            {
                catUnder.OnHoppedOver(() =>
                {
                    callbackLambda();
                });
            }
            else
            {
                callbackLambda();
            }
        });
    }

    /// <summary>
    /// Follows arrows from the landing cell first, then settles jammed obstacles. Both paths end in
    /// callback.
    /// </summary>
    private void DoJumpingOnArrows(RectPoint point2, bool interactive, Action callback, CellController onUpCell)
    {
        if (onUpCell.HasArrow)
        {
            JumpingOnArrows(onUpCell, point2, dragMapEntity, interactive, () => { UpdateJammedCats(callback); });
        }
        else
        {
            UpdateJammedCats(callback);
        }
    }

    /// <summary>
    /// Finds the first obstacle entity that stands on an arrow whose target cell is on the board
    /// and free. It slides that entity with duration 0.3, removes a simple arrow it leaves, then
    /// scans again from the start because the board has changed. Only one slide runs at a time, and
    /// callback fires once no obstacle can move.
    /// </summary>
    private static void UpdateJammedCats(Action callback)
    {
        IEnumerable<MapEntity> jammedEntities = EntitiesController.Instance.Entities.Where(e => e.IsObstacle);

        foreach (MapEntity jammedEntity in jammedEntities)
        {
            RectPoint pos = jammedEntity.point;

            CellController cell = grid[jammedEntity.point];

            if (!cell.HasArrow)
            {
                continue;
            }

            MapEntity arrow = EntitiesController.Instance.GetByPoint(cell.point, MapLayer.Bg);

            RectPoint newPos = pos + arrow.GetArrowVector();

            if (!grid.Contains(newPos) || grid[newPos].HasObstacle)
            {
                continue;
            }
            
            jammedEntity.Slide(map[newPos], pos, newPos, false, () =>
            {
                if (cell.HasSimpleArrow)
                {
                    SimpleArrowController simpleArrow = EntitiesController.Instance.GetByPoint(pos, MapLayer.Bg) as SimpleArrowController;

                    if (simpleArrow != null) { simpleArrow.Disappear(); }
                }

                UpdateJammedCats(callback);
            }, 0.3f);

            return;
        }

        callback();
    }

    /// <summary>
    /// Slides cat along consecutive arrows one arrow vector at a time, removing each simple arrow
    /// it leaves and going on while the new cell has an arrow. It calls callback at the board edge,
    /// at an obstacle, at a cell without an arrow, or for a null cat. Example: landing at (2,2) on
    /// an arrow with vector (1,0), with (3,2) free, slides the cat to (3,2).
    /// </summary>
    private void JumpingOnArrows(CellController onUpCell, RectPoint point, CatController cat, bool interactive,
        Action callback)
    {
        if (!onUpCell.HasArrow)
        {
            callback();
            return;
        }

        MapEntity arrow =
            EntitiesController.Instance.GetByPoint(onUpCell.point, MapLayer.Bg);

        RectPoint newPos = point + arrow.GetArrowVector();

        if (!grid.Contains(newPos) || grid[newPos].HasObstacle)
        {
            callback();
            return;
        }

        CellController newPosCell = grid[newPos];

        if (cat == null)
        {
            callback();
            return;
        }

        cat.Slide(map[newPos], point, newPos, false, () =>
        {
            if (onUpCell.HasSimpleArrow)
            {
                var simpleArrow = EntitiesController.Instance.GetByPoint(point, MapLayer.Bg) as SimpleArrowController;

                if (simpleArrow != null) { simpleArrow.Disappear(); }
            }

            if (newPosCell.HasArrow)
            {
                JumpingOnArrows(newPosCell, newPos, cat, interactive, callback);
            }
            else
            {
                callback();
            }
        }, 0.3f
        );
    }

    /// <summary>
    /// With includePassiveWins, returns the only cat when exactly one remains, with no UI.
    /// Otherwise a win needs exactly one cat, standing on a finish cell, while the victory view is
    /// hidden. Interactively, that blocks input, plays the firework, then coins, opens the victory
    /// view and re-enables input. Returns the winning entity, or null.
    /// </summary>
    public MapEntity CheckWin(bool includePassiveWins, bool interactive)
    {
        int controlledCatsCount = grid.Count(p => grid[p].HasCat);

        if (includePassiveWins)
        {
            if (controlledCatsCount == 1)
            {
                MapEntity winEntity = EntitiesController.Instance.GetByPoint(grid.First(p => grid[p].HasCat), MapLayer.Top);

                return winEntity;
            }
        }
        else
        {
            VictoryViewHandler victoryView = Views.Get<VictoryViewHandler>();

            if (controlledCatsCount == 1)
            {
                if (grid.Any(p => grid[p].HasFinish && grid[p].HasCat) && !victoryView.IsVisible)
                {
                    if (interactive)
                    {
                        canDoActions = false;
                        BoardViewHandler view = Views.Get<BoardViewHandler>();
                        view.HideTutorial();

                        view.LaunchFirework(() =>
                        {
                            view.CreateCoins(() =>
                            {
                                victoryView.Open();
                                canDoActions = true;
                            }, false);

                            view.HideTopPanel();
                        });
                    }

                    return EntitiesController.Instance.GetByPoint(grid.First(p => grid[p].HasFinish && grid[p].HasCat), MapLayer.Top);
                }
            }

            // Also reached when one cat remains off the finish, so a position with no moves left
            // is reported whenever no win was found.
            List<MoveAction> moveActions = InputController.Instance.FindPossibleMoves();

            if (interactive && moveActions.IsEmpty())
            {
                Views.Get<BoardViewHandler>().HighlightRestartButton();
                AbstractMonoView<BoardViewHandler>.Instance.PlayNoMoves();
            }
        }

        return null;
    }

    // Если перепрыгиваемая клетка не пуста, обработать это действие
    private void TryClearCat(RectPoint start, RectPoint end, Action callback)
    {
        RectPoint between = GetPointBetween(start, end);
        CellController controller = GetCellBetween(start, end);

        // A gun on the jumped cell fires along its arrow vector, from the cell beyond it out to
        // the board edge. The nearest cat in that line is shot, which ends the step. With no cat
        // in line, the code goes on to the plain jump-over check.
        if (controller.HasGun)
        {
            RectPoint gunVector = controller.GetArrowVector();

            // Перемещаемся от ствола
            RectPoint checkPoint = between + gunVector;
            List<CellController> destroyables = new List<CellController>();

            GunController gun = EntitiesController.Instance.GetByPoint(controller.point, MapLayer.Top) as GunController;
            // Boom plays whether or not a cat is hit.
            gun.Boom();

            while (grid.Contains(checkPoint))
            {
                CellController checkController = grid[checkPoint];

                if (checkController.HasCat)
                {
                    destroyables.Add(checkController);
                }

                checkPoint += gunVector;
            }

            if (!destroyables.IsEmpty())
            {
                // destroyables[0] is the cat nearest the gun, because the scan walks outward from
                // it.
                CatController victim = EntitiesController.Instance.GetByPoint(destroyables[0].point, MapLayer.Top) as CatController;

                victim.PuffOnShot(callback);

                return;
            }
        }

        // A cat on the jumped cell puffs away, and callback runs through its puff. On an empty
        // cell, callback runs at once.
        if (controller.HasCat)
        {
            CatController cat = EntitiesController.Instance.GetByPoint(controller.point, MapLayer.Top) as CatController;

            cat.PuffOnJumpOver(callback);
        }
        else
        {
            callback();
        }
    }

    private CellController GetCellBetween(RectPoint start, RectPoint end)
    {
        RectPoint pointBetween = GetPointBetween(start, end);
        CellController cellBetween = grid[pointBetween];

        return cellBetween;
    }

    /// <summary>
    /// Moves each nonzero offset one step back toward zero. For (3,3)→(5,5), dif (2,2) becomes
    /// (1,1), giving (4,4). For (3,3)→(3,1), dif (0,-2) becomes (0,-1), giving (3,2). This is the
    /// true middle cell only for the distance-2 moves checked in OnMouseUp.
    /// </summary>
    private static RectPoint GetPointBetween(RectPoint start, RectPoint end)
    {
        RectPoint dif = end - start;

        int xDif = 0;
        int yDif = 0;
        if (Math.Abs(dif.X) > 0)
        {
            xDif = (Math.Abs(dif.X) - 1) * Math.Sign(dif.X);
        }

        if (Math.Abs(dif.Y) > 0)
        {
            yDif = (Math.Abs(dif.Y) - 1) * Math.Sign(dif.Y);
        }

        RectPoint difToBetween = new RectPoint(xDif, yDif);
        RectPoint result = start + difToBetween;

        return result;
    }

    /// <summary>
    /// Chebyshev distance: the larger of the absolute X and Y offsets, so (3,3)→(5,4) gives 2.
    /// </summary>
    private int GetMaxCellDistance(RectPoint start, RectPoint end)
    {
        RectPoint cellNumbers = start - end;
        int maxCellNumber = Mathf.Max(Math.Abs(cellNumbers.X), Math.Abs(cellNumbers.Y));

        return maxCellNumber;
    }

    /// <summary>
    /// The smaller absolute offset must be 0, for a straight move, or 2, for an exact diagonal when
    /// the larger offset is 2.
    /// </summary>
    private bool IsMinCellDistanceAllowed(RectPoint start, RectPoint end)
    {
        RectPoint cellNumbers = start - end;
        int minCellNumber = Mathf.Min(Math.Abs(cellNumbers.X), Math.Abs(cellNumbers.Y));

        return minCellNumber == 0 || minCellNumber == 2;
    }
}

/*
 * Holds one puzzle level's settings (board size defaulting to 9x9, colour count, step and time
 * limits, targets) and per-mechanic lists of cell coordinates, and applies some of those lists to
 * the live board. Each Load method passes its list to ProcessCells, which finds the CellController
 * at each x,y in the M3Core singleton's Cells map and hands it, with the JSON cell, to a callback
 * that loads named integer arguments into one mechanic. The board's cells must exist in M3Core
 * before any Load call, because coordinates without a controller are skipped silently.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3;
using MeldeFen.Match3.Code.Json;
using Gamelogic.Extensions;
using Gamelogic.Grids;

namespace Assets.Scripts.Json
{
    [Serializable]
    public class NewPuzzleJson
    {
        public int maxTime;
        public int width = 9;
        public int height = 9;
        public int maxRainbowValue = 5;
        public int colors = 5;
        public int maxSteps = 15;
        public List<PuzzleTarget> targets = new List<PuzzleTarget>();
        public List<JsonCell> emptyCells = new List<JsonCell>();
        public List<JsonCell> tiledCells = new List<JsonCell>();
        public List<JsonCell> productiveCells = new List<JsonCell>();
        public List<JsonCell> fixedColorCells = new List<JsonCell>();
        public List<JsonCell> teleportEntryCells = new List<JsonCell>();
        public List<JsonCell> teleportExitCells = new List<JsonCell>();
        public List<JsonCell> eggExitCells = new List<JsonCell>();
        public List<JsonCell> borderCells = new List<JsonCell>();
        public List<JsonCell> arrowCells = new List<JsonCell>();
        public List<JsonCell> treasureCells = new List<JsonCell>();
        public List<JsonCell> coveredCells = new List<JsonCell>();
        public List<JsonToken> tokens = new List<JsonToken>();


        public List<NewJsonCell> cells = new List<NewJsonCell>();
        public Dictionary<string, JsonMechanic> Mechanics = new Dictionary<string, JsonMechanic>();

        /// <summary>
        /// Sets each listed cell's TreasureCell mechanic from the JSON treasure level, reusing the
        /// cell's arrowDirection as the treasure direction.
        /// </summary>
        public void LoadTreaures()
        {
            ProcessCells(treasureCells, (c, json) =>
            {
                c.GetMechanic("TreasureCell").LoadArgs(new JsonArgs("TreasureCell", new Dictionary<string, int>
                {
                    { "level", json.treasureLevel },
                    { "treasureDirection", json.arrowDirection }
                }));
            });

            // Runs once after the loop, so the treasure controller refreshes only after every
            // treasure cell has its arguments.
            Singleton<M3Core>.Instance.TreasureController.UpdateAll();
        }

        public void LoadArrows()
        {
            ProcessCells(arrowCells, (c, json) =>
            {
                // The arrow level is always 1 here; only the direction is read from the JSON cell.
                c.GetMechanic("ArrowCell").LoadArgs(new JsonArgs("ArrowCell", new Dictionary<string, int>
                {
                    { "level", 1 },
                    { "arrowDirection", json.arrowDirection }
                }));
            });
        }

        public void LoadCovers()
        {
            ProcessCells(coveredCells, (c, json) =>
            {
                // Only the cover level is passed; a cell listed here takes its level from
                // coverLevel.
                c.GetMechanic("CoverCell").LoadArgs(new JsonArgs("CoverCell", new Dictionary<string, int>
                {
                    { "level", json.coverLevel }
                }));
            });
        }

        public void LoadBorders()
        {
            ProcessCells(borderCells, (c, json) =>
            {
                // Each border index becomes an entry keyed by its own decimal string, e.g. indexes
                // [0, 2] give {"0": 0, "2": 2}; a repeated index makes ToDictionary throw.
                c.GetMechanic("CellDividers").LoadArgs(new JsonArgs
                {
                    ints = json.indexes.ToDictionary(i => i.ToString())
                });
            });
        }

        /// <summary>
        /// Shared driver for the Load methods: runs the callback for each listed cell, in list
        /// order, that has a controller on the current board.
        /// </summary>
        private static void ProcessCells(IEnumerable<JsonCell> list, Action<CellController, JsonCell> action)
        {
            var cells = Singleton<M3Core>.Instance.Cells;

            foreach (var jsonCell in list)
            {
                var rectPoint = new RectPoint(jsonCell.x, jsonCell.y);
                // Coordinates outside the built board, or cells not created, are ignored instead
                // of failing the whole load.
                if (!cells.ContainsKey(rectPoint))
                    continue;

                var controller = cells[rectPoint];
                action(controller, jsonCell);
            }
        }

        public void Clear()
        {
        }
    }
}

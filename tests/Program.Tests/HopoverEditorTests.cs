/*
 * Tests the HopOver level editor on a throwaway copy of the game's Resources folder. StartOnCopy
 * builds that copy and starts the host inside it. The test then moves the mouse over a cell and
 * drives the editor with key commands. It checks each edit twice: against the live board, and
 * against the puzzle JSON written back into the copy. It goes on through the editor's F (solve), T
 * (test) and I (index) keys, reading back the file each one writes.
 */
using System;
using System.IO;
using System.Linq;
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts.Domain;
using Assets.Scripts.Grid;
using Assets.Scripts.Input;
using Gamelogic.Grids;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>The HopOver level editor under the editor start.</summary>
    public class HopoverEditorTests
    {
        /// <summary>
        /// The game started on a copy of the checkout's src/Assets/Resources, with one file written under the
        /// copy's folder first, so what the editor writes into Resources stays in the copy.
        /// </summary>
        internal static Host.Game StartOnCopy(string scene, bool editor, string file, string text)
        {
            // Each call gets a fresh GUID-named folder, so separate runs do not share files.
            var dir = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
            var checkout = new DirectoryInfo(AppContext.BaseDirectory);
            while (!Directory.Exists(Path.Combine(checkout.FullName, "src", "Assets"))) checkout = checkout.Parent;
            // Each Resources file is copied as text under the same path relative to the checkout,
            // so it lands at dir/src/Assets/Resources/... in the copy.
            foreach (var source in Directory.GetFiles(Path.Combine(checkout.FullName, "src", "Assets", "Resources"), "*", SearchOption.AllDirectories))
                Write(Path.Combine(dir, Path.GetRelativePath(checkout.FullName, source)), File.ReadAllText(source));
            // The extra file is written after the copy and is relative to dir. A path under
            // src/Assets/Resources replaces a copied resource, while one under data lands in the
            // folder given to the game as its data folder.
            Write(Path.Combine(dir, file), text);
            var cwd = Directory.GetCurrentDirectory();
            // Game.Start runs with the copy as the current directory, so relative paths it
            // resolves point into the copy. The finally block restores the previous directory
            // whether Start returns or throws.
            Directory.SetCurrentDirectory(dir);
            try { return Host.Game.Start(Path.Combine(dir, "data"), scene, editor); }
            finally { Directory.SetCurrentDirectory(cwd); }
        }

        private static void Write(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        private static string[] Entities()
        {
            // Each entity becomes its name plus its point, for example "Cat(0, 0)", and the list
            // is sorted so assertions do not depend on board order.
            return EntitiesController.Instance.Entities.Select(e => e.GetName() + e.point).OrderBy(s => s).ToArray();
        }

        [Fact]
        public void KeysEditTheLevelWhichIsSavedReloadedSolvedTestedAndIndexed()
        {
            var game = StartOnCopy("HopoverEditorScene", true, "data/Puzzles/v1-puzzle-1.json",
                "{\"gridX\":4,\"gridY\":2,\"mapEntities\":[{\"name\":\"Cat\",\"position\":[0,0]},{\"name\":\"FixedCat\",\"position\":[3,1]}]}");
            // Converts cell (1, 0) to screen pixels by offsetting its world point by half the
            // screen size, the same mapping HopoverPlayTests.Screen uses.
            var world = GridBuilder.root.transform.TransformPoint(GridBuilder.map[new RectPoint(1, 0)]);
            game.Run("mouse " + (world.x + Screen.width / 2f) + " " + (world.y + Screen.height / 2f), TextWriter.Null);
            // A cat on (1, 0), an arrow turned twice to face east on (2, 0), the finish on (3, 0), the fixed cat deleted.
            foreach (var command in new[] {"press UI/BoardView/BoardUIItem", "key Alpha1", "key RightArrow", "key Alpha3", "key R", "key R",
                         "key RightArrow", "key Alpha0", "key UpArrow", "key Delete", "key S", "key Q"})
                game.Run(command, TextWriter.Null);
            // The level starts as Cat(0,0) and FixedCat(3,1). After the edits these four entities
            // remain, in the sorted order Entities() returns.
            var expected = new[] {"Arrow(2, 0)", "Cat(0, 0)", "Cat(1, 0)", "Finish(3, 0)"};
            Assert.Equal(expected, Entities());
            // After the S key, the arrow's angle is read back from the JSON in the copy rather
            // than from the board.
            Assert.Equal(180f, FileUtils_Evdero.LoadAndDeserialize<JsonPuzzle>("Puzzles/v1-puzzle-1.json").GetByPoint(new[] {2, 0}, "Arrow").arrowAngle);

            // The solver follows the arrow to the finish and stores that solution; the test replays it.
            string result = null;
            // The handler keeps the latest log line that starts with "test result" and leaves
            // result unchanged for any other message.
            Application.logMessageReceived += (text, stack, type) => result = text.StartsWith("test result") ? text : result;
            game.Run("key F", TextWriter.Null);
            Assert.Equal(expected, Entities());
            var level = FileUtils_Evdero.LoadAndDeserialize<JsonPuzzle>("Puzzles/v1-puzzle-1.json");
            // Solutions are keyed by the finish cell written as "x,y", and exactly one solution is
            // stored.
            Assert.Equal(new[] {"3,0"}, level.solutions.Keys);
            Assert.Equal(new[] {0, 0, 2, 0}, level.solution.Single());
            game.Run("key T", TextWriter.Null);
            Assert.Equal("test result: True", result);
            // After the replay there is exactly one cat left, and it stands on the finish at (3,
            // 0).
            Assert.Equal("Cat(3, 0)", Entities().Single(e => e.StartsWith("Cat")));

            game.Run("key I", TextWriter.Null);
            var index = FileUtils_Evdero.LoadAndDeserialize<JsonIndex>("index.json");
            // The index file records one puzzle in total and one solution for level "1".
            Assert.Equal(1, index.totalPuzzles);
            Assert.Equal(1, index.solutionsOnLevels["1"]);
        }
    }
}

/*
 * Starts the designers' build, where the match-three board is joined to the level editor, and
 * drives it by the host's text commands: clicks on object paths, keys with modifiers, mouse
 * positions, buttons and scroll. Helpers read tk2d text meshes, look for floating messages among
 * active and pooled objects, and take an ordered snapshot of token colours. The tests cover level
 * loading, saving and opening, cell editing by keys, mouse, toolbar and panels, a treasure tested
 * twice, and trial play through autoplay, victory and running out of moves. Each test starts its
 * own game.
 */
using System.IO;
using System.Linq;
using Assets.MeldeFen.Match3;
using Gamelogic.Grids;
using MeldeFen.Match3.Code;
using MeldeFen.Match3.Code.Mock;
using MeldeFen.Match3.Code.Token;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>The match-three level editor under the designers' start, driven by keys, mouse and clicks.</summary>
    public class M3EditorTests
    {
        static M3Core Core { get { return M3Core.Instance; } }

        /// <summary>
        /// Starts with no scene name and the designers' flag, then runs 300 frames, so every test
        /// begins after the same settling time.
        /// </summary>
        static Host.Game Start()
        {
            var game = TestGame.Start(null, true);
            Engine.Frames(300);
            return game;
        }

        static void Run(Host.Game game, params string[] lines)
        {
            // Command output is discarded; tests check the scene itself instead.
            foreach (var line in lines) game.Run(line, TextWriter.Null);
        }

        static string Text(string path)
        {
            return GameObject.Find("UI/" + path).GetComponent<tk2dTextMesh>().text;
        }

        /// <summary>Whether a floating text showed the message: on screen now, or back in its pool.</summary>
        static bool Floated(string text)
        {
            // Inactive children are included, so a message still counts after its floating text
            // went back into the pool.
            return Engine.Roots.SelectMany(r => r.GetComponentsInChildren<tk2dTextMesh>(true)).Any(t => t.text == text);
        }

        /// <summary>The board's token colours, column by column.</summary>
        static MeldeFen.Match3.Token.TokenColor[] Colours()
        {
            // Sorting by X and then Y gives a fixed order, so two snapshots compare equal only if
            // every point kept its colour.
            return Core.tokens.OrderBy(t => t.Key.X).ThenBy(t => t.Key.Y).Select(t => t.Value.Color).ToArray();
        }

        [Fact]
        public void TheStartJoinsTheBoardToTheEditorAndLevelsLoadSaveAndOpenByOnePath()
        {
            var game = Start();
            Assert.Same(GameObject.Find("UI/M3UIView").GetComponent<M3UIController>(), Core.UIController);
            Assert.IsType<TargetWrappedItems>(Core.UITargets);
            Assert.IsType<MeldeFen.Match3.Code.Localization.MockLocalizationProvider>(Core.LocalizationProvider);
            Assert.Same(GameObject.Find("M3_HOLDER/M3/M3_SOUND").GetComponent<M3SoundController>(), Core.SoundController);
            Assert.IsType<MeldeFen.Match3.Code.Control.ClassicM3Control>(Core.Control);
            Assert.Equal("puzzle-1", Text("M3UIView/Level"));
            Assert.Equal("0/6", Text("M3UIView/Targets/0/Value"));

            const string list = "LevelsView/ScrollArea/Content/Page(Clone)/Levels/";
            Run(game, "click UI/M3UIView/Levels");
            // The first entry of the level list has empty text at this point.
            Assert.Equal("", Text(list + "0/Text"));
            var colours = Colours();
            // Closes the list, presses plus on item 3, saves, and presses N; the save prompt must
            // then be gone.
            Run(game, "click UI/M3UIView/Levels", "click UI/M3UIView/Items/3/OnPlus", "click UI/M3UIView/IsSaveVisible/Save", "key N");
            Assert.Null(GameObject.Find("UI/M3UIView/IsSaveVisible"));
            Assert.Equal("Ходы: 0/12", Text("M3UIView/Steps"));
            Run(game, "key B");
            // Key B takes the step limit from 12 back to 11.
            Assert.Equal("Ходы: 0/11", Text("M3UIView/Steps"));
            // The token colours match the snapshot taken before these commands, so none of them
            // changed the board layout.
            Assert.Equal(colours, Colours());

            // Shift N moves on to puzzle-2.
            Run(game, "key LeftShift N");
            Assert.Equal("puzzle-2", Text("M3UIView/Level"));
            Assert.Equal("9", Text("M3UIView/BoardItems/1/Value"));
            Run(game, "click UI/M3UIView/Items/0/OnMinus");
            Assert.Equal("8", Text("M3UIView/BoardItems/1/Value"));
            // Restart brings back the value the level loaded with, 9, undoing the minus.
            Run(game, "click UI/M3UIView/Restart");
            Assert.Equal("9", Text("M3UIView/BoardItems/1/Value"));

            Run(game, "key LeftShift O");
            // The name is typed straight into the input's Text before Open is clicked.
            GameObject.Find("UI/M3UIView/IsVisible/TextInput").GetComponent<tk2dUITextInput>().Text = "puzzle-3";
            Run(game, "click UI/M3UIView/IsVisible/Open");
            Assert.Null(GameObject.Find("UI/M3UIView/IsVisible"));
            Assert.Equal("puzzle-3", Text("M3UIView/Level"));

            Run(game, "click UI/M3UIView/Levels");
            // The list now shows puzzle-2 as its second entry.
            Assert.Equal("puzzle-2", Text(list + "1/Text"));
            Run(game, "click UI/" + list + "0/OnClick");
            Assert.Null(GameObject.Find("UI/LevelsView"));
            Assert.Equal("puzzle-1", Text("M3UIView/Level"));
            // puzzle-1 opens with the 0/11 limit it had before leaving it.
            Assert.Equal("Ходы: 0/11", Text("M3UIView/Steps"));
        }

        [Fact]
        public void CellsAreSelectedAndEditedByKeysMouseToolbarAndPanels()
        {
            var game = Start();
            // Button 2 at this mouse position selects the cell at (2,2) in the editor.
            Run(game, "mouse 540 960", "button 2");
            Assert.True(Core.Cells[new RectPoint(2, 2)].IsInEditorSelected);
            // RightArrow moves the current cell to (3,2); the number keys, with a Shift scroll
            // between, set the crate and productive cell levels checked below.
            Run(game, "key RightArrow", "key Alpha6", "scroll 1 LeftShift", "key Alpha5", "key Alpha9");
            var cell = Core.EditorUtils.CurrentCell;
            Assert.Equal(new RectPoint(3, 2), cell.Point);
            Assert.Equal(2, cell.Token["Crate"]);
            Assert.Equal(1, cell["ProductiveCell"]);
            var mask = cell.BorderMask;
            Assert.NotEqual(0, mask);
            // R changes the cell's border mask, and the unsaved edits bring up the save prompt.
            Run(game, "key R");
            Assert.NotEqual(mask, cell.BorderMask);
            Assert.NotNull(GameObject.Find("UI/M3UIView/IsSaveVisible"));

            // Back on (2,2), three presses of 1 turn the token into a StoneToken.
            Run(game, "key LeftArrow", "key Alpha1", "key Alpha1", "key Alpha1");
            Assert.IsType<MeldeFen.Match3.Code.Mechanic.Token.StoneToken>(Core.tokens[new RectPoint(2, 2)]);
            // Picking item 3 in the choose-token view replaces the token and closes the view.
            Run(game, "click M3_HOLDER/M3/CHOOSE_TOKEN_VIEW/Items/3/OnClick");
            Assert.IsType<NutToken>(Core.tokens[new RectPoint(2, 2)]);
            Assert.Null(GameObject.Find("M3_HOLDER/M3/CHOOSE_TOKEN_VIEW"));

            var tiles = GameObject.Find("UI/M3UIView/Toolbar").transform;
            // Tile 5 is chosen, then button 1 at 425, 115 pixels left of the centre click, paints
            // the cell one column left, (1,2).
            Run(game, "click UI/M3UIView/Toolbar/Tile(Clone)[5]", "mouse 425 960", "button 1");
            Assert.IsType<ConeToken>(Core.tokens[new RectPoint(1, 2)]);
            Assert.Equal("ConeToken", Text("M3UIView/Mechanics/0/Title"));
            // The mechanic panel now shows ConeToken, and its first More raises tFreq to 1.
            Run(game, "click UI/M3UIView/Mechanics/0/Items/0/OnMore");
            Assert.Equal(1, Core.Mechanics["ConeToken"].Values["tFreq"]);
            // The toolbar is indexed from its end, eight before the child count; 845 is 115 pixels
            // below the centre, so (2,1) gets a TileCell.
            Run(game, "click UI/M3UIView/Toolbar/Tile(Clone)[" + (tiles.childCount - 8) + "]", "mouse 540 845", "button 1");
            Assert.True(Core.Cells[new RectPoint(2, 1)]["TileCell"] > 0);

            // Shift H and Shift V with the plus and minus items leave height 4, width 5 and 3
            // colours.
            Run(game, "key LeftShift H", "key LeftShift V", "click UI/M3UIView/Items/0/OnPlus", "click UI/M3UIView/Items/2/OnMinus");
            Assert.Equal(new[] {4, 5, 3}, new[] {Core.height, Core.width, Core.colors});
            Run(game, "click UI/M3UIView/UpItems/0/OnClick", "click UI/M3UIView/More", "click UI/M3UIView/TimeMore");
            // The step limit reads 11 and the time limit 10 seconds after these clicks.
            Assert.Equal("Ходы: 0/11", Text("M3UIView/Steps"));
            Assert.Equal("Время: 00:10", Text("M3UIView/Time"));
            Run(game, "click UI/M3UIView/Targets/0/OnClick", "click UI/M3UIView/More");
            Assert.Equal("0/7", Text("M3UIView/Targets/0/Value"));
            // Selects (2,2) again, presses L and clicks the second target; its goal reads 0/1.
            Run(game, "mouse 540 960", "button 2", "key L", "click UI/M3UIView/Targets/1/OnClick");
            Assert.Equal("0/1", Text("M3UIView/Targets/1/Value"));

            string hero = null;
            // Keeps the last logged line that starts with "Hero", so the Z key's output can be
            // read.
            Application.logMessageReceived += (text, stack, type) => hero = text.StartsWith("Hero") ? text : hero;
            Run(game, "key Z");
            // The default test hero and level print this line.
            Assert.Equal("Hero3: lvl12 cards: 9 CARD-LEVEL: 3", hero);
            // Levels from 960 on are the last phase, whose chest is 31 a level.
            M3Launcher.Instance.TestHero = "Hero15";
            // TestHero and TestLevel are changed, so Z reports for Hero15 at level 1000.
            M3Launcher.Instance.TestLevel = 1000;
            Run(game, "key Z");
            Assert.EndsWith(" CARD-LEVEL: 11", hero);
        }

        [Fact]
        public void ATreasureTestedAgainWhileItRisesCountsOnce()
        {
            var game = Start();
            // Selects (2,2), presses L, moves right, presses L again, uses Ctrl with the right
            // bracket, then presses H twice.
            Run(game, "mouse 540 960", "button 2", "key L", "key RightArrow", "key L", "key LeftControl RightBracket", "key H", "key H");
            // Two H presses count the treasure goal only once: 1 of 2.
            Assert.Equal("1/2", Text("M3UIView/Targets/1/Value"));
        }

        [Fact]
        public void TryingALevelAutoplaysDetonatesWinsAndRunsOutOfMoves()
        {
            var game = Start();
            // Item 17 in the choose-token view puts a BombMatch5 at the selected cell (2,2).
            Run(game, "mouse 540 960", "button 2", "key Alpha1", "click M3_HOLDER/M3/CHOOSE_TOKEN_VIEW/Items/17/OnClick");
            Assert.IsType<MeldeFen.Match3.Token.BombMatch5>(Core.tokens[new RectPoint(2, 2)]);
            // Presses T at most ten times, 120 frames apart, and stops as soon as the Next button
            // appears.
            for (int i = 0; i < 10 && GameObject.Find("UI/M3UIView/Next") == null; i++)
            {
                Run(game, "key T");
                Engine.Frames(120);
            }
            // The win shows the "Victory!" floating text and the PiggyBank view.
            Assert.True(Floated("Victory!"));
            Assert.NotNull(GameObject.Find("UI/PiggyBank"));
            Run(game, "click UI/M3UIView/Next");
            Assert.Equal("puzzle-2", Text("M3UIView/Level"));
            Assert.Null(GameObject.Find("UI/M3UIView/Next"));

            // Presses N twice before the moves are played.
            Run(game, "key N", "key N");
            // Four swaps from FindSwap(true), each after 120 frames, must run the level out of
            // moves.
            for (int i = 0; i < 4; i++)
            {
                Engine.Frames(120);
                var swap = M3PlayTests.FindSwap(true);
                M3PlayTests.Drag(game, swap[0], swap[1]);
            }
            Assert.True(Engine.RunUntil(() => Floated("Закончились ходы :("), 600));

            // After three B presses, Autoplay must make more than one move within 1200 frames, and
            // puzzle-2 must be the loaded level within 20000.
            Run(game, "key B", "key B", "key B", "click UI/M3UIView/Autoplay");
            Assert.True(Engine.RunUntil(() => Core.currentStep > 1, 1200));
            Assert.True(Engine.RunUntil(() => Core.puzzleName == "puzzle-2", 20000));
        }
    }
}

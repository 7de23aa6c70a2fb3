/*
 * Buys a pickaxe with hints on level 1 and then uses it on one cell. It relies on
 * M3PlayTests.StartLevel for the board and on M3PlayTests.Drag for the tap. The first tap, with no
 * pickaxe in stock, leads through the purchase dialog. The second tap leads to the cell-choice
 * view.
 */
using Gamelogic.Grids;
using MeldeFen.Match3.Code;
using State;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>The pickaxe on level 1: bought with hints when none is left, then one tap pops a cell.</summary>
    public class M3PickaxeTests
    {
        [Fact]
        public void NoPickaxeOpensOutOfPickaxesThenTheChooseCellViewAndTheNextTapPopsThatCell()
        {
            var game = M3PlayTests.StartLevel();
            var save = StateHolder.Instance.Save;
            TestGame.Click(game, "UI/M3BoardView/BottomPanelRight/Pickaxe");
            // The out-of-pickaxes dialog shows its price as text; a price of 14 is expected here.
            Assert.Equal("14", TestGame.Text("UI/M3OutOfPickaxesView/Price"));
            TestGame.Click(game, "UI/M3OutOfPickaxesView/Click");
            // After the purchase the save holds 3 pickaxes and 1 hint; the counts are read from
            // the same save object fetched before the click.
            Assert.Equal(3, save.pickaxes);
            Assert.Equal(1, save.hints);

            // With pickaxes in stock the same button opens the cell-choice view instead of the
            // purchase dialog.
            TestGame.Click(game, "UI/M3BoardView/BottomPanelRight/Pickaxe");
            Assert.NotNull(GameObject.Find("UI/M3ChooseCellView"));
            var cell = new RectPoint(2, 2);
            var id = M3Core.Instance.tokens[cell].id;
            // A drag that starts and ends on one cell acts as a tap on (2,2).
            M3PlayTests.Drag(game, cell, cell);
            Assert.Null(GameObject.Find("UI/M3ChooseCellView"));
            // A new id at (2,2) shows the old token was removed and the cell refilled.
            Assert.NotEqual(id, M3Core.Instance.tokens[cell].id);
            Assert.Equal("2", TestGame.Text("UI/M3BoardView/BottomPanelRight/Pickaxe/PickaxeCount"));
            // The move counter still reads 10, its value at the start of level 1, so the pickaxe
            // costs no move.
            Assert.Equal("10", M3PlayTests.Steps());
        }
    }
}

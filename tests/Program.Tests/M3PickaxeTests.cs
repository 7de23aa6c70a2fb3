using System.IO;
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
            const string pickaxe = "click UI/M3BoardView/BottomPanelRight/Pickaxe";
            game.Run(pickaxe, TextWriter.Null);
            game.Run("wait", TextWriter.Null);
            Assert.Null(GameObject.Find("UI/M3ChooseCellView"));
            Assert.Equal("14", M3StartTests.Text("UI/M3OutOfPickaxesView/Price"));
            game.Run("click UI/M3OutOfPickaxesView/Click", TextWriter.Null);
            game.Run("wait", TextWriter.Null);
            Assert.Equal(3, save.pickaxes);
            Assert.Equal(1, save.hints);
            Assert.Equal("3", M3StartTests.Text("UI/M3BoardView/BottomPanelRight/Pickaxe/PickaxeCount"));

            game.Run(pickaxe, TextWriter.Null);
            game.Run("wait", TextWriter.Null);
            Assert.NotNull(GameObject.Find("UI/M3ChooseCellView"));
            var cell = new RectPoint(2, 2);
            var id = M3Core.Instance.tokens[cell].id;
            M3PlayTests.Drag(game, cell, cell);
            Assert.Null(GameObject.Find("UI/M3ChooseCellView"));
            Assert.NotEqual(id, M3Core.Instance.tokens[cell].id);
            Assert.Equal(25, M3Core.Instance.tokens.Count);
            Assert.Equal(2, save.pickaxes);
            Assert.Equal("2", M3StartTests.Text("UI/M3BoardView/BottomPanelRight/Pickaxe/PickaxeCount"));
            Assert.Equal("10", M3PlayTests.Steps());
        }
    }
}

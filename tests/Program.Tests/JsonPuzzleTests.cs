using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Domain;
using Gamelogic.Grids;
using Xunit;

namespace Program.Tests
{
    public class JsonPuzzleTests
    {
        [Fact]
        public void SolutionsWithoutMovesAreDroppedAndTheRestOrderedByMovesThenKey()
        {
            var puzzle = new JsonPuzzle();
            puzzle.solutions["3,0"] = Solution(2);
            puzzle.solutions["0,0"] = Solution(0);
            puzzle.solutions["2,1"] = Solution(1);
            puzzle.solutions["1,1"] = Solution(2);

            puzzle.FilterSolutions();

            Assert.Equal(new[] {"2,1", "1,1", "3,0"}, puzzle.OrderSolutions().Select(pair => pair.Key));
            Assert.Equal(new RectPoint(1, 1), puzzle.GetSolutionFinishPoint(1));
        }

        static JsonSolution Solution(int moves)
        {
            return new JsonSolution {value = Enumerable.Repeat(new[] {0, 0, 2, 0}, moves).ToList()};
        }
    }
}

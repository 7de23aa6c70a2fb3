using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Nodes;
using Gamelogic.Grids;
using Xunit;

namespace Program.Tests
{
    public class SolverNodeTests
    {
        /// <summary>
        /// A depth-first search on a row of four cells, cats on 0, 1 and 3: a cat jumps over its
        /// neighbour to the free cell beyond, which removes the neighbour, until one cat is left.
        /// </summary>
        [Fact]
        public void ASearchOnARowRecordsTheWinningPathFromTheRoot()
        {
            var root = new Node();
            var wins = new List<Node>();
            Search(root, new[] {true, true, false, true}, wins);

            var win = Assert.Single(wins);
            Assert.Equal(new[] {new[] {0, 0, 2, 0}, new[] {3, 0, 1, 0}}, win.ToSolution());
            Assert.Contains(new Node {moveAction = new MoveAction {point1 = new RectPoint(0, 0), point2 = new RectPoint(2, 0)}}, root.children);
        }

        static void Search(Node parent, bool[] cats, List<Node> wins)
        {
            for (int from = 0; from < cats.Length; from++)
            {
                foreach (int step in new[] {-1, 1})
                {
                    int over = from + step, to = from + 2 * step;
                    if (!cats[from] || to < 0 || to >= cats.Length || !cats[over] || cats[to])
                        continue;
                    var node = new Node
                    {
                        moveAction = new MoveAction {point1 = new RectPoint(from, 0), point2 = new RectPoint(to, 0)},
                        parent = parent,
                        depth = parent.depth + 1
                    };
                    if (parent.children.Contains(node))
                        continue;
                    parent.AddChild(node);
                    var next = (bool[]) cats.Clone();
                    next[from] = next[over] = false;
                    next[to] = true;
                    if (next.Count(cat => cat) == 1)
                        wins.Add(node);
                    Search(node, next, wins);
                }
            }
        }
    }
}

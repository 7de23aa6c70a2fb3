/*
 * Pairs an entry cell with an exit cell.
 */
using Gamelogic.Grids;

namespace MeldeFen.Match3.Code.Teleporter {
    public class TeleporterNode {
        public CellController In;
        public CellController Out;
    }
}

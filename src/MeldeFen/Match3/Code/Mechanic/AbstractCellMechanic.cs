/*
 * Base for mechanics that belong to one cell, keeping that cell for subclasses.
 */
namespace MeldeFen.Match3.Code.Mechanic
{
    public abstract class AbstractCellMechanic : AbstractMechanic
    {
        protected readonly CellController Cell;

        protected AbstractCellMechanic(CellController cell)
        {
            Cell = cell;
        }
    }

}

/*
 * Shows or hides the productive mark on a cell. While BoolValue is set, UpdateTokenPartView keeps
 * a pooled ProductiveMark prefab under the cell at z -0.2, keyed "productiveMark". When BoolValue
 * is cleared, it removes that part through SimplyRemovePart.
 */
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;

namespace MeldeFen.Match3.Code.Mechanic.IntMechanic
{
	public class ProductiveCellIntMechanic : AbstractCellIntMechanic
	{
		public ProductiveCellIntMechanic(CellController cell) : base(cell)
		{
		}

		protected override void UpdateMechanicView()
		{
			AbstractToken.UpdateTokenPartView(Cell.parts, BoolValue,
				"productiveMark", Cell.transform, 
				AbstractMechanicNode<CellMechanicNode>.Instance.ProductiveMark, (d, key, pool) => AbstractToken.SimplyRemovePart(d, key, pool),
				null, -0.2f);
		}

		public override string MechanicKey => "ProductiveCell";
		public override int ValuesLimit => 2;
	}
}

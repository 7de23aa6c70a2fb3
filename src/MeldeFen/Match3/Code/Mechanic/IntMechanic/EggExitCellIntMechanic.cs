/*
 * Shows an egg exit mark on a cell when its flag is set. While the mechanic is attached, it moves
 * the cell to y = 30 whenever the cell raises its toolbar tile view event.
 */
using MeldeFen.Match3.Code.Json;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;
using Gamelogic.Extensions;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.IntMechanic
{
	public class EggExitCellIntMechanic : AbstractCellIntMechanic
	{
		public EggExitCellIntMechanic ( CellController cell ) : base( cell )
		{
			// The handler stays subscribed for the mechanic's lifetime; Clear unsubscribes it so a
			// cleared mechanic stops moving the cell.
			cell.UpdateForToolbarTileViewEvent += UpdateForToolbarTileView;
		}

		protected override void UpdateMechanicView ()
		{
			AbstractToken.UpdateTokenPartView(
				Cell.parts, BoolValue,
				"hasEggExit",
				Cell.transform,
				AbstractMechanicNode<EggMechanicNode>.Instance.EggExit,
				AbstractToken.SimplyRemovePart,
				null,
				-0.2f );
		}

		public void UpdateForToolbarTileView ()
		{
			var localPosition = Cell.transform.localPosition;
			// Only the local y changes; x and z keep their values.
			localPosition.y = 30;
			Cell.transform.localPosition = localPosition;
		}

		public override void Clear ()
		{
			base.Clear();
			Cell.UpdateForToolbarTileViewEvent -= UpdateForToolbarTileView;
		}

		public override string MechanicKey
		{
			get
			{
				return "EggExit";
			}
		}

		public override int ValuesLimit
		{
			get
			{
				return 2;
			}
		}
	}
}

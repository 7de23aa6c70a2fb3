/*
 * Teleport entry cell. While BoolValue is set it shows a pooled EntryMark part keyed
 * "teleportEntryMark" at z -0.2. When the cell raises UpdateForToolbarTileViewEvent, the cell
 * moves to local Y 55. The constructor subscribes that handler and Clear removes it, so instances
 * must be cleared when dropped.
 */
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using Gamelogic.Extensions;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.IntMechanic
{
	public class TeleportEntryCellIntMechanic : TeleportCellIntMechanic
	{
		public TeleportEntryCellIntMechanic(CellController cell) : base(cell)
		{
			cell.UpdateForToolbarTileViewEvent += UpdateForToolbarTileView;
		}

		protected override void UpdateMechanicView()
		{
			AbstractToken.UpdateTokenPartView(Cell.parts, BoolValue,
				"teleportEntryMark", Cell.transform,
				AbstractMechanicNode<TeleportMechanicNode>.Instance.EntryMark, 
                (d, key, pool) => AbstractToken.SimplyRemovePart(d, key, pool),
				null, -0.2f);
		}

		public void UpdateForToolbarTileView()
		{
			Cell.transform.SetLocalY(55);
		}

		public override void Clear()
		{
			base.Clear();
			Cell.UpdateForToolbarTileViewEvent -= UpdateForToolbarTileView;
		}

		public override string MechanicKey => "TeleportEntry";
		public override int ValuesLimit => 2;
	}
}

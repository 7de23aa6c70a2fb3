/*
 * Teleport exit cell. While BoolValue is set it shows a pooled ExitMark part keyed
 * "teleportExitMark" at z -0.2. On the cell's UpdateForToolbarTileViewEvent the cell moves to
 * local Y -55, the opposite of the entry's 55. The handler is subscribed in the constructor and
 * removed in Clear.
 */
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using Gamelogic.Extensions;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.IntMechanic
{
	public class TeleportExitCellIntMechanic : TeleportCellIntMechanic
	{
		public TeleportExitCellIntMechanic(CellController cell) : base(cell)
		{
			cell.UpdateForToolbarTileViewEvent += UpdateForToolbarTileView;
		}

		protected override void UpdateMechanicView()
		{
			AbstractToken.UpdateTokenPartView(Cell.parts, BoolValue,
												   "teleportExitMark", Cell.transform,
												   AbstractMechanicNode<TeleportMechanicNode>.Instance.ExitMark,
												   (d, key, pool) => AbstractToken.SimplyRemovePart(d, key, pool),
												   null, -0.2f);
		}

		public void UpdateForToolbarTileView()
		{
			Cell.transform.SetLocalY(-55);
		}

		public override void Clear()
		{
			base.Clear();
			Cell.UpdateForToolbarTileViewEvent -= UpdateForToolbarTileView;
		}

		public override string MechanicKey => "TeleportExit";
		public override int ValuesLimit => 2;
	}
}

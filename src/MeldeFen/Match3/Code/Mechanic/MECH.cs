/*
 * Holds the mechanic key strings and builds a mechanic instance for a key and the object it
 * belongs to. GetByKey(object) dispatches on runtime type: tokens go to the token switch, cells to
 * the cell switch, and anything else yields null. Each switch throws ArgumentOutOfRangeException
 * for a key it does not list. A cell key passed with a token therefore fails even though the key
 * exists.
 */
using System;
using MeldeFen.Match3.Code.Mechanic.CustomMechanic;
using MeldeFen.Match3.Code.Mechanic.IntMechanic;
using MeldeFen.Match3.Code.Token;

namespace MeldeFen.Match3.Code.Mechanic
{
	/// <summary>
	/// These strings equal each class's MechanicKey, for example "Snow" and SnowIntMechanic, and
	/// are the cases the switches below match on.
	/// </summary>
	public static class MECH
	{
		public const string Flasher = "Flasher";
		public const string Ice = "Ice";
		public const string Fixator = "Fixator";
		public const string Crate = "Crate";
		public const string Snow = "Snow";
		public const string Beetle = "Beetle";

		public const string ArrowCell = "ArrowCell";
		public const string TreasureCell = "TreasureCell";
		public const string CellDividers = "CellDividers";
		public const string ProductiveCell = "ProductiveCell";
		public const string CoverCell = "CoverCell";
		public const string EggExit = "EggExit";
		public const string TeleportExit = "TeleportExit";
		public const string TeleportEntry = "TeleportEntry";
		public const string FixedColorCell = "FixedColorCell";
		public const string TileCell = "TileCell";

		public static IMechanic GetByKey  (string key, object obj)
		{
			// The token cast is tried first. A null obj fails both casts, and the method returns
			// null.
			var token = obj as AbstractToken;
			if (token != null)
				return GetByKey(key, token);

			var cell = obj as CellController;
			return cell != null ? GetByKey(key, cell) : null;
		}

		public static IMechanic GetByKey  (string key, AbstractToken token)
		{
			switch (key)
			{
				case Flasher:
					return new FlasherIntMechanic(token);
				case Ice:
					return new IceIntMechanic(token);
				case Fixator:
					return new FixatorIntMechanic(token);
				case Crate:
					return new CrateIntMechanic(token);
				case Snow:
					return new SnowIntMechanic(token);
				case Beetle:
					return new BeetleIntMechanic(token);
			     default:
				     throw new ArgumentOutOfRangeException(nameof(key));
			}
		}

		/// <summary>
		/// Private, so cell mechanics are built only through the object overload.
		/// </summary>
		private static IMechanic GetByKey  (string key, CellController cell)
		{
			switch (key)
			{
				case ArrowCell:
					return new ArrowCellIntMechanic(cell);
				case TreasureCell:
					return new TreasureCellIntMechanic(cell);
				case CellDividers:
					return new CellDividersMechanic(cell);
				case ProductiveCell:
					return new ProductiveCellIntMechanic(cell);
				case CoverCell:
					return new CoverCellIntMechanic(cell);
				case EggExit:
					return new EggExitCellIntMechanic(cell);
				case TeleportExit:
					return new TeleportExitCellIntMechanic(cell);
				case TeleportEntry:
					return new TeleportEntryCellIntMechanic(cell);
				case FixedColorCell:
					return new FixedColorCellIntMechanic(cell);
				case TileCell:
					return new TileCellIntMechanic(cell);
               default:
				     throw new ArgumentOutOfRangeException(nameof (key));
			}
		}
	}
}

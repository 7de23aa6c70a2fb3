/*
 * Shared base for teleport entry and exit cells, holding a teleport number. Every set of
 * TeleportNumber clamps it to at least 1 and pushes it to TechUtils.UpdateTeleportUI. The number
 * is read from and written to the mechanic's saved args under "teleportNumber". Toggles and editor
 * steps ask TeleportController to update teleports.
 */
using Assets.Scripts.Json;
using Gamelogic.Extensions;

namespace MeldeFen.Match3.Code.Mechanic.IntMechanic
{
	public abstract class TeleportCellIntMechanic : AbstractCellIntMechanic
	{
		private int _teleportNumber;

		protected TeleportCellIntMechanic(CellController cell) : base(cell)
		{
		}
        
		public int TeleportNumber
		{
			get { return _teleportNumber; }
			set
			{
				_teleportNumber = UnityEngine.Mathf.Clamp(value, 1, int.MaxValue);
				Singleton<M3Core>.Instance.TechUtils.UpdateTeleportUI(Cell,_teleportNumber);
			}
		}

		protected override void LoadArgsInternal(JsonArgs args)
		{
			base.LoadArgsInternal(args);
			TeleportNumber = args.mechArgs[MechanicKey]["teleportNumber"];
		}

		public override void SetArgs(JsonArgs args)
		{
			base.SetArgs(args);
			// Nothing is saved while IntValue is 0.
			if (IntValue == 0)
				return;
			args.mechArgs[MechanicKey]["teleportNumber"] = TeleportNumber;
		}

		public override void Clear()
		{
			base.Clear();
			// The setter clamps, so after Clear the number reads 1, not 0.
			TeleportNumber = 0;
		}

		public override void Toggle()
		{
			base.Toggle();
			Singleton<M3Core>.Instance.TeleportController.UpdateTeleports();
		}

		public override void OnShiftPlus()
		{
			// Editor steps stay within 1 to 15: 15 plus one stays 15, and 1 minus one stays 1.
			TeleportNumber = UnityEngine.Mathf.Clamp(TeleportNumber + 1, 1, 15);
			Singleton<M3Core>.Instance.TeleportController.UpdateTeleports();
			Singleton<M3Core>.Instance.EditorUtils.OnChange();
		}

		public override void OnShiftMinus()
		{
			TeleportNumber = UnityEngine.Mathf.Clamp(TeleportNumber - 1, 1, 15);
			Singleton<M3Core>.Instance.TeleportController.UpdateTeleports();
			Singleton<M3Core>.Instance.EditorUtils.OnChange();
		}
	}
}

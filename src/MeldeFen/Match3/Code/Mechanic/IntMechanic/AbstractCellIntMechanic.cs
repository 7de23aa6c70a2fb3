/*
 * Base for the cell mechanics measured by one level: arrows, treasures, covers, tiles, teleports
 * and the egg exit, productive and fixed-colour marks. Setting IntValue redraws the mechanic's
 * part on the cell. The level is saved under mechArgs[MechanicKey]["level"] and only while it is
 * not 0.
 */
using System.Collections.Generic;
using Assets.Scripts.Json;
using Gamelogic.Extensions;

namespace MeldeFen.Match3.Code.Mechanic.IntMechanic
{
	public abstract class AbstractCellIntMechanic : AbstractCellMechanic, IMechanic, IIntMechanic
	{
		protected int _intValue;

		protected AbstractCellIntMechanic(CellController cell) : base(cell)
		{
		}

		/// <summary>
		/// The key the cell keeps the mechanic under, as listed in MECH.
		/// </summary>
		public abstract string MechanicKey { get; }

		public int IntValue
		{
			get { return _intValue; }
			set
			{
				_intValue = value;
				UpdateMechanicView();
			}
		}

		public bool BoolValue
		{
			get { return IntValue > 0; }
		}

		/// <summary>
		/// Number of levels Toggle cycles through, 0 included, so 2 means off and on.
		/// </summary>
		public virtual int ValuesLimit
		{
			get { return 2; }
		}

		protected abstract void UpdateMechanicView();

		/// <summary>
		/// Editor step: 0, 1, ... ValuesLimit - 1, then back to 0.
		/// </summary>
		public virtual void Toggle()
		{
			IntValue = (IntValue + 1) % ValuesLimit;
			Singleton<M3Core>.Instance.UIController.OnChange();
		}

		/// <summary>
		/// Takes off one level.
		/// </summary>
		protected virtual void Hit()
		{
			IntValue--;
		}

		public virtual void LoadArgs(JsonArgs args)
		{
			LoadArgsInternal(args);
			UpdateMechanicView();
		}

		/// <summary>
		/// Reads the level; args without an entry for this mechanic leave it as it is.
		/// </summary>
		protected virtual void LoadArgsInternal(JsonArgs args)
		{
			Dictionary<string, int> values;
			int level;
			if (args.mechArgs.TryGetValue(MechanicKey, out values) && values.TryGetValue("level", out level))
			{
				_intValue = level;
			}
		}

		/// <summary>
		/// Writes a fresh entry {"level": IntValue}, which overrides may add to.
		/// </summary>
		public virtual void SetArgs(JsonArgs args)
		{
			if (IntValue == 0)
			{
				return;
			}

			args.mechArgs[MechanicKey] = new Dictionary<string, int> { { "level", IntValue } };
		}

		public virtual void Clear()
		{
			IntValue = 0;
		}

		/// <summary>
		/// Turns the mechanic's direction; false when it has none.
		/// </summary>
		public virtual bool Rotate()
		{
			return false;
		}
	}
}

/*
 * Base for the token mechanics measured by one level: snow, ice, chains, crates, beetles and
 * flashers. Setting IntValue redraws the mechanic's part on the token. Clear and LoadArgs redraw
 * at once, without the removal animation a hit plays. The level is saved under
 * mechArgs[MechanicKey]["level"] and only while it is not 0.
 */
using System.Collections.Generic;
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;
using Gamelogic.Extensions;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.IntMechanic
{
	public abstract class AbstractTokenIntMechanic : AbstractTokenMechanic, IMechanic, IIntMechanic
	{
		protected int _intValue;

		protected AbstractTokenIntMechanic(AbstractToken token) : base(token)
		{
		}

		/// <summary>
		/// The key the holder keeps the mechanic under, as listed in MECH.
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

		/// <summary>
		/// Number of levels Toggle cycles through, 0 included, so 2 means off and on.
		/// </summary>
		public virtual int ValuesLimit
		{
			get { return 2; }
		}

		protected abstract void UpdateMechanicView();

		/// <summary>
		/// Redraws without animating the removal of a part. Mechanics whose removal is animated
		/// override it.
		/// </summary>
		protected virtual void UpdateMechanicViewImmediate()
		{
			UpdateMechanicView();
		}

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

		/// <summary>
		/// Pop of a covered token: the cover takes one hit with its sound and debris, and the token
		/// stays. Without a cover the token may pop.
		/// </summary>
		protected bool CoverPop(AudioClip sound, Transform debris)
		{
			if (IntValue <= 0)
			{
				return true;
			}

			Singleton<M3Core>.Instance.SoundController.Play(sound);
			Hit();
			Token.ShowDebrisTween(debris);
			return false;
		}

		public virtual void LoadArgs(JsonArgs args)
		{
			LoadArgsInternal(args);
			UpdateMechanicViewImmediate();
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
			_intValue = 0;
			UpdateMechanicViewImmediate();
		}

		/// <summary>
		/// A token mechanic has no direction.
		/// </summary>
		public bool Rotate()
		{
			return false;
		}

		protected static void SimplyRemovePart(Dictionary<string, Transform> parts, string key, IPool pool)
		{
			AbstractToken.SimplyRemovePart(parts, key, pool);
		}
	}
}

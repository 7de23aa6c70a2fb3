/*
 * Chains a token with up to two levels, shown as separate fixator parts. Each pop of a chained
 * token plays a chain hit, calls Hit and shows debris instead of popping the token.
 */
using MeldeFen.Match3.Code.Json;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using System;
using MeldeFen.Match3.Token;
using Gamelogic.Extensions;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.IntMechanic
{
	public class FixatorIntMechanic : AbstractTokenIntMechanic
	{
		public FixatorIntMechanic ( AbstractToken token ) : base( token )
		{
		}

		public override string MechanicKey
		{
			get
			{
				return "Fixator";
			}
		}

		protected override void UpdateMechanicView()
		{
			// Animated removal uses the token's scale tween; the immediate variant despawns at
			// once.
			UpdateFixatorView( Token.DespawnPartWithScaleTween );
		}

		protected override void UpdateMechanicViewImmediate()
		{
			UpdateFixatorView( Token.DespawnPartNow );
		}

		void UpdateFixatorView ( Action<Transform> despawnFunc )
		{
			Token.UpdateSeparatePartsView( _intValue,
				"fixator",
				AbstractMechanicNode<FixatorMechanicNode>.Instance.Fixators,
				despawnFunc );
		}

		public override int ValuesLimit
		{
			get
			{
				return 3;
			}
		}

		public override bool OnPop ()
		{
			if ( IntValue <= 0 )
			{
				return true;
			}

			M3Core.Instance.SoundController.Play( AbstractMechanicNode<FixatorMechanicNode>.Instance.ChainHit, 1 );
			Hit();
			Token.ShowDebrisTween( AbstractMechanicNode<FixatorMechanicNode>.Instance.ChainDebris );

			// Once the last chain breaks, the token is queued for popping.
			if ( IntValue == 0 )
			{
				M3Core.Instance.GoingToPopAttempt.Add( Token );
			}

			// Returns false so a chained token does not pop now, except a snow token, which
			// reports true.
			if ( Token is SnowToken )
			{
				return true;
			}

			return false;
		}

		public override int ContainerLevel ()
		{
			return _intValue;
		}
	}
}

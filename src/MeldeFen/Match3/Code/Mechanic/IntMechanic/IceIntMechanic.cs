/*
 * Covers a token with ice of up to two levels. Each redraw despawns the ice part and spawns
 * Ices[IntValue - 1] again, and a pop lowers the level via CoverPop.
 */
using MeldeFen.Match3.Code.Json;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using Gamelogic.Extensions;
using System.Collections.Generic;
using MeldeFen.Match3.Code.Pool;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.IntMechanic
{
	public class IceIntMechanic : AbstractTokenIntMechanic
	{
		public IceIntMechanic ( AbstractToken token ) : base( token )
		{
		}

		public override string MechanicKey
		{
			get
			{
				return "Ice";
			}
		}

		protected override void UpdateMechanicView()
		{
			UpdateIceView();
		}

		void UpdateIceView()
		{
			var parts = Token.parts;
			IPool pool = M3Core.Instance.Pool;
			if ( parts.ContainsKey( "ice" ) )
			{
				pool.Despawn( parts["ice"] );
				parts.Remove( "ice" );
			}
			if ( IntValue > 0 )
			{
				if ( !parts.ContainsKey( "ice" ) )
				{
					Transform iceView = pool.Spawn( AbstractMechanicNode<IceMechanicNode>.Instance.Ices[IntValue - 1] );
					iceView.parent = Token.transform;
					iceView.ResetScale();
					// The ice is placed 0.3 nearer the camera, the same depth used for crates.
					iceView.localPosition = new Vector3( 0, 0, -0.3f );
					parts.Add( "ice", iceView );
				}
			}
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
			var result = CoverPop( AbstractMechanicNode<IceMechanicNode>.Instance.GlassHit, AbstractMechanicNode<IceMechanicNode>.Instance.DebrisIce );

			// The token is added to the pending pop set on every pop, whatever CoverPop returned
			// and even when no ice is left.
			M3Core.Instance.GoingToPopAttempt.Add( Token );

			return result;
		}

		public override int ContainerLevel ()
		{
			return _intValue;
		}
	}
}

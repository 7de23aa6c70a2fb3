/*
 * Adds a flashing part to a token, driven by a FlasherBehaviour that is given the token as its
 * host. The level is 0 or 1, and turning it on in the editor registers level settings with freq 5.
 * The level loads from its saved level or the FlasherLevel int. The part is created only once and is removed when the
 * level drops to 0.
 */
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Json;
using MeldeFen.Match3.Code.Mechanic.Behaviour;
using MeldeFen.Match3.Code.Mechanic.JsonMechanic;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Token;
using Gamelogic.Extensions;
using System;
using System.Collections.Generic;
using MeldeFen.Match3.Code.Mechanic.Token;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.IntMechanic
{
	public class FlasherIntMechanic : AbstractTokenIntMechanic
	{
		public FlasherIntMechanic ( AbstractToken token ) : base( token )
		{
		}

		public override void Toggle ()
		{
			IntValue = ( IntValue + 1 ) % 2;
			OnChangeInEditor();
			M3Core.Instance.UIController.OnChange();
		}

		void OnChangeInEditor()
		{
			if ( IntValue <= 0 )
				return;

			M3Core.Instance.AddJsonMechanic( "Flasher", new FlasherJsonMechanic
			{
				Values = new Dictionary<string, int>()
				{
					{ "freq", 5 }
				}
			} );
		}

		protected override void UpdateMechanicView () 
		{
			Action<Transform> initAction = tr =>
			{
				tr.GetComponent<FlasherBehaviour>().HostToken = Token as SimpleToken;
			};
			Func<Transform> prefabGetter = () => AbstractMechanicNode<FlasherMechanicNode>.Instance.Flasher.transform;

			LazyUpdatePart( prefabGetter, initAction, "flasher" );
		}

		void LazyUpdatePart ( Func<Transform> prefabGetter, Action<Transform> initAction, string partKey )
		{
			IPool pool = M3Core.Instance.Pool;
			if ( IntValue <= 0 )
			{
				SimplyRemovePart( Token.parts, partKey, pool );
				return;
			}
			if ( Token.parts.ContainsKey( partKey ) )
				return;

			Transform t = pool.Spawn( prefabGetter() );
			t.gameObject.SetActive( true );
			t.parent = Token.transform;
			t.ResetScale();
			// The part sits 0.101 nearer the camera than the token, the same depth as the beetle
			// part.
			t.localPosition = new Vector3( 0, 0, -0.101f );
			Token.parts.Add( partKey, t );

			if ( initAction != null )
				initAction( t );
		}

		protected override void LoadArgsInternal ( JsonArgs args )
		{
			base.LoadArgsInternal( args );
			string key = MechanicKey + "Level";
			if ( !args.ints.ContainsKey( key ) )
				return;

			// A coloured or empty token accepts the level; a token with no colour keeps its
			// current value.
			if ( Token.Color == TokenColor.None && !( Token is EmptyToken ) )
				return;

			// Sets the field directly instead of going through IntValue.
			_intValue = args.ints[key];
		}

		public override string MechanicKey
		{
			get
			{
				return "Flasher";
			}
		}
	}
}

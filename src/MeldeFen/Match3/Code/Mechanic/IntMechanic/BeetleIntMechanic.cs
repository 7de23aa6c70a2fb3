/*
 * Places a beetle on a simple token, moves it to a free neighbour every second activation, and
 * counts it toward the Beetles puzzle target when its token is popped. Creating the mechanic on a
 * non-empty token makes sure a Beetles target exists, registers level settings with maxOnField 3,
 * and listens for the token's pop; Clear stops listening. The level is 0 or 1 and is saved under
 * level only when set. Its view is a pooled beetle part under the token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Json;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token;
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Token;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using Gamelogic.Grids;
using UnityEngine;
using DG.Tweening;

namespace MeldeFen.Match3.Code.Mechanic.IntMechanic
{
	public class BeetleIntMechanic : AbstractTokenIntMechanic, IActivatableMechanic
	{
		const int NumberOfMovesForJump = 2;
		/// <summary>
		/// Counts activations since the last successful jump; it is reset only when the beetle
		/// actually moves.
		/// </summary>
		int _counter;
		public BeetleIntMechanic ( AbstractToken token ) : base( token )
		{
			if ( token is EmptyToken ) return;

			EnforceTarget();
			Token.OnRemovedByPopEvent += OnTokenOnOnRemovedByPop;
		}

		public override string MechanicKey
		{
			get
			{
				return "Beetle";
			}
		}

		void OnTokenOnOnRemovedByPop ()
		{
			if ( IntValue > 0 )
			{
				M3Core.Instance.PuzzleValues.IncTarget( PuzzleTargetType.Beetles, TokenColor.All, 1 );
			}
		}

		public override void Clear ()
		{
			base.Clear();

			if ( Token != null )
			{
				Token.OnRemovedByPopEvent -= OnTokenOnOnRemovedByPop;
			}
		}

		void EnforceTarget ()
		{
			// Adds a default Beetles target of 5 only when none exists, so several beetles share
			// one target.
			if ( M3Core.Instance.targets.All( inst => inst.Type != PuzzleTargetType.Beetles ) )
			{
				PuzzleTargetInst beetlesTarget = PuzzleTargetInst.GetByType( PuzzleTargetType.Beetles );
				beetlesTarget.amount = 5;
				M3Core.Instance.targets.Add( beetlesTarget );
				M3Core.Instance.UpdateTargetsView();
				M3Core.Instance.UIController.OnChange();
			}

			M3Core.Instance.AddJsonMechanic( MechanicKey, new MeldeFen.Match3.Code.Json.JsonMechanic()
			{
				Values = new Dictionary<string, int>()
				{
					{ "maxOnField", 3 }
				}
			} );
		}

		public override void Toggle ()
		{
			IntValue = ( IntValue + 1 ) % 2;
			M3Core.Instance.UIController.OnChange();
		}

		protected override void UpdateMechanicView ()
		{
			Action<Transform> initAction = tr =>
			{
			};

			Func<Transform> prefabGetter = () => AbstractMechanicNode<BeetleMechanicNode>.Instance.Beetle;

			LazyUpdatePart( prefabGetter, initAction, "beetle" );
		}

		void LazyUpdatePart ( Func<Transform> prefabGetter, Action<Transform> initAction, string partKey )
		{
			IPool pool = M3Core.Instance.Pool;
			if ( IntValue <= 0 )
			{
				SimplyRemovePart( Token.parts, partKey, pool );
				return;
			}
			if ( Token.parts.ContainsKey( partKey ) ) return;

			Transform t = pool.Spawn( prefabGetter() );
			t.gameObject.SetActive( true );
			t.parent = Token.transform;
			t.ResetScale();
			t.localPosition = new Vector3( 0, 0, -0.101f );
			Token.parts.Add( partKey, t );

			if ( initAction != null )
				initAction( t );
		}

		protected override void LoadArgsInternal ( JsonArgs args )
		{
			IntValue = args.mechArgs[MechanicKey]["level"];
		}

		public override void SetArgs ( JsonArgs args )
		{
			if ( IntValue == 0 )
			{
				return;
			}

			args.mechArgs[MechanicKey] = new Dictionary<string, int>()
			{
				{ "level", IntValue }
			};
		}

		public void Jump ()
		{
			_counter++;
			// With NumberOfMovesForJump at 2, the first call returns and the second goes on. If no
			// free token is found, the count keeps growing and every later call tries again.
			if ( _counter / NumberOfMovesForJump < 1 ) return;

			AbstractToken free = null;
			var tokens = M3Core.Instance.tokens;
			// Searches rings 1 to 4 steps out along main and diagonal directions, in a fresh
			// random order for each ring, and takes the first simple token without a beetle.
			for ( int i = 1; free == null && i < 5; i++ )
			{
				var directions = new List<RectPoint>( RectPoint.MainAndDiagonalDirections );
				directions.Shuffle();
				foreach ( var direction in directions )
				{
					AbstractToken t;
					tokens.TryGetValue( Token.Point + (direction * i), out t );
					if ( t is SimpleToken && t[MechanicKey] == 0 )
						free = t;

					if ( free != null ) break;
				}
			}

			if ( free == null ) return;

			_counter = 0;
			free[MechanicKey] = 1;
			Token[MechanicKey] = 0;
			Transform tr = free.parts["beetle"];
			// The new part's final position is saved and the part is placed over the old token 0.1
			// nearer the camera. It is then tweened back over one second, so the beetle appears to
			// hop.
			Vector3 finalPosition = tr.position;
			tr.position = Token.transform.position + Vector3.back * 0.1f;
			tr.DOMove( finalPosition, 1f );
		}

		public void Activate ()
		{
			Jump();
		}
	}
}

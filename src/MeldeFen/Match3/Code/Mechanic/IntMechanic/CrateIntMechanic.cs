/*
 * Puts a breakable crate of several levels over a token, optionally tinted to a colour, and counts
 * it toward the Crates target when it breaks. Redrawing removes the crate part, either with a
 * grow-and-fade animation or at once. It then spawns the prefab for the current level and
 * reapplies the colour through its CratePartsController. A pop lowers the level via CoverPop, and
 * a crate on an empty token also takes that token off the board when it reaches 0. The colour is
 * saved and loaded under the color entry.
 */
using System;
using System.Collections.Generic;
using Assets.MeldeFen.Match3;
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Json;
using MeldeFen.Match3.Code.Mechanic.Behaviour;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Code.Utils;
using MeldeFen.Match3.Token;
using DG.Tweening;
using Gamelogic.Extensions;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.IntMechanic
{
	public class CrateIntMechanic : AbstractTokenIntMechanic,ICollectableMechanic
	{
		TokenColor _color;
		/// <summary>
		/// Holds the controller of the crate part now shown; it is replaced on every redraw so
		/// colour changes reach the visible crate.
		/// </summary>
		CratePartsController _currentPartsController;

		public CrateIntMechanic ( AbstractToken token ) : base( token )
		{
		}

		public override string MechanicKey
		{
			get
			{
				return "Crate";
			}
		}

		protected override void UpdateMechanicView ()
		{
			UpdateCrateView( DespawnPartTween );
		}

		protected override void UpdateMechanicViewImmediate ()
		{
			UpdateCrateView( DespawnPartNow );
		}

		void UpdateCrateView ( Action<Transform> despawnFunc )
		{
			var parts = Token.parts;
			var pool = M3Core.Instance.Pool;
			if (parts.ContainsKey("crate"))
			{
				var crate = parts["crate"];
				despawnFunc(crate);
				parts.Remove( "crate" );
			}

			if ( IntValue <= 0 )
			{
				return;
			}

			Transform crateView = pool.Spawn( AbstractMechanicNode<CrateMechanicNode>.Instance.Crates[IntValue - 1] );
			crateView.parent = Token.transform;
			crateView.ResetScale();
			crateView.localPosition = new Vector3( 0, 0, -0.3f );
			parts.Add( "crate", crateView );

			var sprite = crateView.Find("Sprite").GetComponent<tk2dBaseSprite>();
			// A pooled crate may have been faded to zero and had its Bg hidden by the animated
			// despawn, so both are restored here.
			FxUtils.SetAlpha( sprite, 1f );

			var bg = crateView.Find( "Bg" );
			if ( bg != null )
				bg.gameObject.SetActive( true );

			_currentPartsController = crateView.GetComponent<CratePartsController>();
			UpdateColor();
		}

		static void DespawnPartNow ( Transform tr )
		{
			M3Core.Instance.Pool.Despawn( tr );
		}

		static void DespawnPartTween ( Transform part )
		{
			var sequence = DOTween.Sequence();
			// The part is detached so the animation outlives the token, then pushed 1 unit nearer
			// the camera. It grows to 1.2 over 0.3 s, fades over 0.1 s, and returns to the pool
			// when the sequence is killed.
			part.parent = null;
			var bg = part.Find( "Bg" );
			if ( bg != null )
				bg.gameObject.SetActive( false );
			var localPosition = part.localPosition;
			localPosition.z -= 1;
			part.localPosition = localPosition;
			sequence.Append( part.DOScale( new Vector3( 1.2f, 1.2f, 1 ), 0.3f ) );
			sequence.Append( part.Find("Sprite").GetComponent<tk2dBaseSprite>().DOFade( 0, 0.1f ) );
			sequence.OnKill( () => M3Core.Instance.Pool.Despawn( part ) );
		}

		public override int ValuesLimit
		{
			get
			{
				// This is one more than the number of crate prefabs, so levels run from 0 up to
				// Crates.Length.
				return AbstractMechanicNode<CrateMechanicNode>.Instance.Crates.Length + 1;
			}
		}

		public override bool OnPop ()
		{
			int intValueBeforePop = IntValue;
			var result = CoverPop( AbstractMechanicNode<CrateMechanicNode>.Instance.WoodImpact, AbstractMechanicNode<CrateMechanicNode>.Instance.WoodDebris);
			if ( IntValue == 0 && Token is EmptyToken )
			{
				M3Core.Instance.GoingToPopAttempt.Remove( Token );
				M3Core.Instance.RemoveByPoint( Token.Point );
			}

			// Counts only the pop that takes the crate from above 0 down to 0, so repeat pops on a
			// broken crate add nothing.
			if ( intValueBeforePop > 0 && IntValue == 0 )
			{
				M3Core.Instance.PuzzleValues.IncTarget( PuzzleTargetType, TokenColor.All, 1 );
			}

			return result;
		}

		public override int ContainerLevel ()
		{
			return _intValue;
		}

		public PuzzleTargetType PuzzleTargetType { get { return PuzzleTargetType.Crates; } }
		public void UpdateTarget ()
		{
			M3EditorUtils.UpdateTarget( PuzzleTargetType, false, true );
		}

		public bool CanChangeCollectableNumber { get { return false; } }

		public TokenColor Color
		{
			get { return _color; }
			set {
				// Any real colour is clamped; None or lower becomes All.
				if ( value > TokenColor.None )
				{
					_color = M3Common.ClampColor( value );
				}
				else
				{
					_color = TokenColor.All;
				}
				UpdateColor();
			}
		}

		void UpdateColor ()
		{
			if ( _currentPartsController != null )
			{
				_currentPartsController.SetColor( _color );
			}
		}

		public override void SetArgs ( JsonArgs args )
		{
			base.SetArgs( args );
			// Assigns a new map holding the level and the colour.
			args.mechArgs[MechanicKey] = new Dictionary<string, int>()
			{
				{ "level", IntValue }, { "color", (int)Color }
			};
		}

		protected override void LoadArgsInternal ( JsonArgs args )
		{
			base.LoadArgsInternal( args );
			if ( args.mechArgs.ContainsKey( MechanicKey ) )
			{
				Color = (TokenColor)args.mechArgs[MechanicKey]["color"];
			}
		}
	}
}

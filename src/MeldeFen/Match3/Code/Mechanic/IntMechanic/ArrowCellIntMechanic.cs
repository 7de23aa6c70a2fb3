/*
 * Controls an on/off cell flag that shows an arrow mark and a lily together, plus a direction from
 * 0 to 3 that the editor can rotate. The direction is loaded and saved under the arrowDirection
 * entry beside the flag. It turns the arrow mark and picks a neighbour offset from
 * CellController.BorderDirections. Clearing resets the direction and asks the water borders
 * handler, built once per cell, to redraw.
 */
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Json;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Code.Mechanic.Borders;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.IntMechanic
{
	public class ArrowCellIntMechanic : AbstractCellIntMechanic
	{
		public int ArrowDirection { get; private set; }
		public override string MechanicKey { get { return "ArrowCell"; } }
		readonly WaterBordersHandler _waterBordersHandler;

		public ArrowCellIntMechanic ( CellController cell ) : base( cell )
		{
			_waterBordersHandler = new WaterBordersHandler( cell );
		}

		protected override void UpdateMechanicView ()
		{
			// Both parts follow the same flag, so the arrow and the lily always appear or vanish
			// together.
			AbstractToken.UpdateTokenPartView( Cell.parts, BoolValue,
					"hasArrow",
					Cell.transform,
					AbstractMechanicNode<WaterMechanicNode>.Instance.ArrowMark,
					AbstractToken.SimplyRemovePart );

			AbstractToken.UpdateTokenPartView( Cell.parts, BoolValue,
					"lilly",
					Cell.transform,
					AbstractMechanicNode<WaterMechanicNode>.Instance.Lilly,
					AbstractToken.SimplyRemovePart );
		}

		public RectPoint GetDirection ()
		{
			return CellController.BorderDirections[ArrowDirection];
		}

		public override int ValuesLimit
		{
			get
			{
				return 2;
			}
		}

		public override void LoadArgs ( JsonArgs args )
		{
			base.LoadArgs( args );
			// Turns the arrow mark, if one exists, to the direction just loaded.
			UpdateArrow();
		}

		protected override void LoadArgsInternal ( JsonArgs args )
		{
			base.LoadArgsInternal( args );
			ArrowDirection = args.mechArgs[MechanicKey]["arrowDirection"];
		}

		public override void SetArgs ( JsonArgs args )
		{
			base.SetArgs( args );
			// A cell without the flag stores no direction.
			if ( IntValue == 0 )
			{
				return;
			}
			args.mechArgs[MechanicKey]["arrowDirection"] = ArrowDirection;
		}

		void UpdateArrow ()
		{
			Transform arrowMark;
			Cell.parts.TryGetValue( "hasArrow", out arrowMark );
			if ( arrowMark == null )
			{
				return;
			}

			// Each step turns 90 degrees clockwise: direction 1 gives -90 and direction 3 gives
			// -270.
			arrowMark.SetRotationZ( ArrowDirection*-90 );
		}

		public override void Clear ()
		{
			base.Clear();
			ArrowDirection = 0;
			UpdateWaterBorders();
		}

		public override bool Rotate ()
		{
			if ( !BoolValue )
			{
				return false;
			}

			ArrowDirection++;
			// Wraps 3 back to 0, so the direction cycles through 0 to 3.
			ArrowDirection %= 4;

			UpdateArrow();
			return true;
		}

		public void UpdateWaterBorders ()
		{
			_waterBordersHandler.UpdateBorders();
		}
	}
}

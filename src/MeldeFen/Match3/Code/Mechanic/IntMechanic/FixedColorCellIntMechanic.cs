/*
 * Marks a cell whose token colour is fixed, drawing a mark part on the cell while the flag is set.
 */
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Json;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using System;
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Token;
using Gamelogic.Extensions;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.IntMechanic
{
	public class FixedColorCellIntMechanic : AbstractCellIntMechanic
	{
		public FixedColorCellIntMechanic ( CellController cell ) : base( cell )
		{
		}

		protected override void UpdateMechanicView()
		{
			AbstractToken.UpdateTokenPartView(
				Cell.parts, BoolValue,
				"colorFixedMark",
				Cell.transform,
				AbstractMechanicNode<CellMechanicNode>.Instance.ColorFixedMark,
				AbstractToken.SimplyRemovePart,
				null, -0.2f );
		}

		protected override void LoadArgsInternal ( JsonArgs args )
		{
			base.LoadArgsInternal( args );

			// On load, a marked cell finds the token at its point and the puzzle token entry with
			// the same x and y. It copies that entry's colour onto the token; a missing token or
			// entry leaves the colour as it is.
			if ( BoolValue )
			{
				AbstractToken token;
				M3Core m3Core = M3Core.Instance;
				m3Core.tokens.TryGetValue( Cell.Point, out token );
				if ( token != null )
				{
					JsonToken jsonToken = m3Core.Puzzle.tokens.Find( t => t.x.Equals( Cell.Point.X ) && t.y.Equals( Cell.Point.Y ) );
					if ( jsonToken != null )
					{
						token.Color = (TokenColor)jsonToken.color;
					}
				}
			}
		}

		public override string MechanicKey
		{
			get
			{
				return "FixedColorCell";
			}
		}

		public override int ValuesLimit
		{
			get
			{
				return 2;
			}
		}
	}
}

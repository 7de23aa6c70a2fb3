/*
 * Draws one or two cover layers over a cell. Each pop removes one layer and reveals the treasure
 * at that cell, and editor shortcuts step the level within 0 to 2.
 */
using MeldeFen.Match3.Code.Json;
using MeldeFen.Match3.Code.Mechanic.Node;
using UnityEngine;
using System;
using System.Collections.Generic;
using MeldeFen.Match3.Code.Pool;
using Gamelogic.Extensions;
using Gamelogic.Grids;

namespace MeldeFen.Match3.Code.Mechanic.IntMechanic
{
	public class CoverCellIntMechanic : AbstractCellIntMechanic
	{
		public CoverCellIntMechanic ( CellController cell ) : base( cell )
		{
		}

		protected override void UpdateMechanicView ()
		{
			UpdateCoverView( Cell, "cover", IntValue, AbstractMechanicNode<TreasureMechanicNode>.Instance.Covers );
		}

		public override string MechanicKey
		{
			get
			{
				return "CoverCell";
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
			if ( IntValue > 0 )
			{
				IntValue--;
				// The reveal runs on every pop that removes a layer, not only on the last one.
				M3Core.Instance.TreasureController.RevealTreasure( new []{ Cell.Point });
			}

			return true;
		}

		public override void OnCtrlPlus ()
		{
			IntValue = Mathf.Clamp( IntValue + 1, 0, 2 );
		}

		public override void OnCtrlMinus ()
		{
			IntValue = Mathf.Clamp( IntValue - 1, 0, 2 );
		}

		/// <summary>
		/// Always despawns any existing part first, then spawns prefabs[level - 1]: level 2 uses
		/// prefabs[1], and level 0 or less leaves the cell bare. The init action runs before the
		/// part is recorded under partKey.
		/// </summary>
		public static void UpdateCoverView ( CellController cell, string partKey, int level, Transform[] prefabs, Action<Transform> initAction = null )
		{
			var parts = cell.parts;
			IPool pool = M3Core.Instance.Pool;
			if ( parts.ContainsKey( partKey ) )
			{
				pool.Despawn( parts[partKey] );
				parts.Remove( partKey );
			}

			if ( level <= 0 )
			{
				return;
			}

			if ( parts.ContainsKey( partKey ) ) return;

			Transform cover = pool.Spawn( prefabs[level - 1] );
			cover.parent = cell.transform;
			cover.ResetScale();
			cover.localPosition = new Vector3( 0.0f, 0.0f, 0 );

			if ( initAction != null )
				initAction( cover );

			parts.Add( partKey, cover );
		}
	}
}

/*
 * Keeps the tile layers under a cell as IntValue and counts each removed layer toward the Tiles
 * puzzle target. The view keeps one pooled "tile" part and picks its sprite by level. A pop takes
 * one layer, or all of them when the cell's token was popped by a tractor, and then refreshes the
 * targets view. Editor toggles recount the Tiles target.
 */
using Assets.MeldeFen.Match3;
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Token;
using Gamelogic.Extensions;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.IntMechanic
{
	public class TileCellIntMechanic : AbstractCellIntMechanic
	{
        public TileCellIntMechanic(CellController cell) : base(cell)
      {
          cell.UpdateForToolbarTileViewEvent += UpdateForToolbarTileView;
      }

		protected override void UpdateMechanicView()
		{
			var newValue = IntValue;
			var parts = Cell.parts;
			var pool = Singleton<M3Core>.Instance.Pool;

			// Zero or below despawns the part. Remove does no harm when the key is absent.
			if (newValue <= 0)
			{
				if (parts.ContainsKey("tile"))
				{
					pool.Despawn(parts["tile"]);
				}

				parts.Remove("tile");
			}
			else
			{
				if (!parts.ContainsKey("tile"))
				{
					var p = pool.Spawn(AbstractMechanicNode<TileMechanicNode>.Instance.Tile);
					p.parent = Cell.transform;
					p.ResetScale();
					p.localPosition = new Vector3(0, 0, -0.2f);
					parts.Add("tile", p);
				}

				var tileNames = Singleton<M3Core>.Instance.Control.GetTileNames();
				// Level 1 uses the first tile name and any higher level uses the second: level 2
				// shows tileNames[1].
				parts["tile"].GetComponent<tk2dBaseSprite>().SetSprite(newValue == 1 ? tileNames[0] : tileNames[1]);
			}
		}

        public override bool OnPop()
        {
            if (IntValue > 0)
            {
				Hit();
                Singleton<M3Core>.Instance.UpdateTargetsView();
            }
            // Always returns true, whether or not a tile was there.
            return true;
        }

        public void UpdateForToolbarTileView()
        {
            Cell.transform.SetScaleXY(0.8f, 0.8f);
        }

        public override void Clear()
        {
            base.Clear();
            Cell.UpdateForToolbarTileViewEvent -= UpdateForToolbarTileView;
        }

        protected override void Hit()
        {
            IntValue -= 1;
            Singleton<M3Core>.Instance.PuzzleValues.IncTarget(PuzzleTargetType.Tiles, TokenColor.All, 1);
            // A tractor pop clears every remaining layer and counts each one separately: from 2
            // layers the target rises by 2 and IntValue ends at 0.
            if (Cell.Token != null && Cell.Token.PopContext != null && Cell.Token.PopContext.byTractor)
            {
                while (IntValue > 0)
                {
                    IntValue -= 1;
                    Singleton<M3Core>.Instance.PuzzleValues.IncTarget(PuzzleTargetType.Tiles, TokenColor.All, 1);
                }
            }
        }

        public override void Toggle()
        {
            base.Toggle();
            M3EditorUtils.UpdateTarget(PuzzleTargetType.Tiles);
        }

        public override string MechanicKey => "TileCell";
        public override int ValuesLimit => 3;
	}
}

/*
 * Places a treasure of size IntValue on a cell, facing one of four directions. TreasureDirection
 * sets the part's Z rotation and is saved under "treasureDirection" only while a treasure exists.
 * The view reuses CoverCellIntMechanic.UpdateCoverView, resets the direction when the treasure is
 * gone, and asks TreasureController to update all treasures. GetTreasurePoints gives the board
 * points the treasure covers for its size and direction.
 */
using Assets.MeldeFen.Match3;
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.IntMechanic
{
	public class TreasureCellIntMechanic : AbstractCellIntMechanic
	{
		private int _treasureDirection;

		public TreasureCellIntMechanic(CellController cell) : base(cell)
		{
			cell.UpdateForToolbarTileViewEvent += UpdateForToolbarTileView;
		}

		public override string MechanicKey => "TreasureCell";

		public int TreasureDirection
		{
			get { return _treasureDirection; }
			set
			{
				_treasureDirection = value;
				UpdateTreasure();
			}
		}

		public void UpdateForToolbarTileView()
		{
			Cell.transform.SetLocalZ(-2.5f);
		}

		public Transform GetTreasure()
		{
			return Cell.parts["treasure"];
		}

		protected override void UpdateMechanicView()
		{
            CoverCellIntMechanic.UpdateCoverView(Cell, "treasure", IntValue,
                AbstractMechanicNode<TreasureMechanicNode>.Instance.Treasures, t =>
			{
				// Resets the sprite alpha to 1 and the inner "Sprite" rotation. The outer part's
				// rotation is set separately by UpdateTreasure.
				t.GetComponentInChildren<tk2dSprite>().SetAlpha(1);
				t.Find("Sprite").SetRotationZ(0);
			});
			if (IntValue == 0)
			{
				TreasureDirection = 0;
			}
			Singleton<M3Core>.Instance.TreasureController.UpdateAll();
		}

		public void UpdateTreasure()
		{
			Transform t;
			Cell.parts.TryGetValue("treasure", out t);
			if (t == null)
				return;
			// Directions 0 to 3 map to 0, -90, -180 and -270 degrees.
			t.SetRotationZ(TreasureDirection*-90);
		}

		public override void Toggle()
		{
			// Editor toggling only switches between no treasure and size 1.
			IntValue = (IntValue + 1)%2;
			M3EditorUtils.UpdateTarget(PuzzleTargetType.Treasures);
			Singleton<M3Core>.Instance.UIController.OnChange();
		}

		public override void LoadArgs(JsonArgs args)
		{
			base.LoadArgs(args);
			// Reapplied after base.LoadArgs because UpdateTreasure does nothing while the
			// "treasure" part is missing.
			UpdateTreasure();
		}

		protected override void LoadArgsInternal(JsonArgs args)
		{
			base.LoadArgsInternal(args);
			if (!args.mechArgs[MechanicKey].ContainsKey("treasureDirection"))
				return;
			TreasureDirection = args.mechArgs[MechanicKey]["treasureDirection"];
		}

		public override void SetArgs(JsonArgs args)
		{
			base.SetArgs(args);
			if (IntValue == 0)
				return;
			args.mechArgs[MechanicKey]["treasureDirection"] = TreasureDirection;
		}

		public override void Clear()
		{
			base.Clear();
			Cell.UpdateForToolbarTileViewEvent -= UpdateForToolbarTileView;
			TreasureDirection = 0;
		}

		public override bool Rotate()
		{
			// With no treasure nothing turns and false is returned. Otherwise the direction steps
			// 0→1→2→3→0.
			if (IntValue <= 0) return false;
			TreasureDirection = (TreasureDirection + 1)%4;
			UpdateTreasure();
			return true;
		}

		public RectPoint GetTreasureDirection()
		{
			return CellController.BorderDirections[TreasureDirection];
		}

		// return required area points due treasure direction and size
		public OrderedSet<RectPoint> GetTreasurePoints()
		{
			// For IntValue 2, a runs from 0 to 1 and b from 0 to 3, giving 8 points from the cell:
			// four along the facing direction and two across it along its 270-degree turn. Size 0
			// gives an empty set.
			var directionA = GetTreasureDirection();
			var directionB = directionA.Rotate270();
			var resultRange = new OrderedSet<RectPoint>();
			var value = IntValue;
			var treasureCoef = new[] {value, value*2};
			for (var a = 0; a < treasureCoef[0]; a++)
			{
				for (var b = 0; b < treasureCoef[1]; b++)
				{
					resultRange.Add(Cell.Point + directionA*b + directionB*a);
				}
			}
			return resultRange;
		}
	}
}

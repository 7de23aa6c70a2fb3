/*
 * Builds the rectangular board from pooled cell prefabs under the "Root" object and publishes
 * `grid` (points to cells) and `map` (points to positions) for other code. Build always calls
 * Clear first, which clears the old cells, despawns the active children of the root and resets the
 * input controller. Cell size shrinks with the column count, and the map is centred in the tk2d
 * native screen rectangle.
 */
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts.Domain;
using Assets.Scripts.Input;
using Assets.Scripts.View;
using Assets.Scripts.View.Attribute;
using MeldeFen.TK2DEasyBinding.MonoView;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using PathologicalGames;
using UnityEngine;

namespace Assets.Scripts.Grid
{
	public static class GridBuilder
	{
		public static IMap3D<RectPoint> map { get; set; }
		public static RectGrid<CellController> grid { get; set; }
		public static GameObject root { get; set; }
		public static Vector3 scale = new Vector3(1, 1, 1);

		private static void Build(int x, int y)
		{
			root = GameObject.Find("Root");

			Clear();
		
			// Fits four 256-unit columns at full scale. With 8 columns, the scale is 0.5 and each
			// cell is 128 units; with 4 or fewer columns, the scale is capped at 1.
			var cellScale = Mathf.Clamp(4.0f / x, 0.0001f, 1f);
			var cellSize = 256 * cellScale;

			scale = new Vector3(cellScale, cellScale, 1);
			grid = RectGrid<CellController>.Rectangle(x, y);
			map = new RectMap(new Vector2(cellSize, cellSize))
				.WithWindow(GridUtils.ScreenRect)
				.AlignMiddleCenter(grid)
				.To3DXY();

			foreach (var p in grid)
			{
				var pool = PoolManager.Pools["CommonPool"];
				
				var cellTransform = pool.Spawn(Singleton<Prefabs>.Instance.cell.transform);
				var cellController = cellTransform.GetComponent<CellController>();
				
				cellController.transform.parent = root.transform;
				cellController.transform.localScale = scale;
				cellController.transform.localPosition = map[p];
				
				cellController.name = p.ToString();
				
				cellController.point = p;
				// Only cells where X+Y is even show a checker background. For example, (0,0) shows
				// one and (1,0) does not.
				cellController.transform.Find("Bg").gameObject.SetActive((p.X + p.Y) % 2 == 0);
				cellController.transform.Find("Bg").GetComponent<tk2dBaseSprite>().SetSprite("Checkers" + CachedSettings.GetCheckerNumber(AbstractLazySingleton<Settings>.Instance.GetLevelName(), p));
				cellController.Clear();
				
				grid[p] = cellController;
			}
		}

		public static void Clear()
		{
			Views.Get<BoardViewHandler>().HideTutorial();
			
			if (root == null)
			{
				root = GameObject.Find("Root");
			}

			if (grid != null)
			{
				// Each old cell is cleared before the grid is dropped, so its entities are removed
				// while its point is still known.
				grid.Apply(c => c.Clear());
			}

			grid = null;
			
			var pool = PoolManager.Pools["CommonPool"];
			
			foreach (Transform child in root.transform.GetChildren())
			{
				// Inactive children are skipped; only active ones are despawned back to the pool.
				if (!child.gameObject.activeSelf)
				{
					continue;
				}
				
				pool.Despawn(child);
			}

			Singleton<InputController>.Instance.Clear();
		}
		
		public static void Build()
		{
			var settings = AbstractLazySingleton<Settings>.Instance;
			GridBuilder.Build(settings.gridX, settings.gridY);
		}
	}
}

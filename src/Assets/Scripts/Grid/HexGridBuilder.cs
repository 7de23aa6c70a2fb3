/*
 * A static builder for a flat-top hex board. Build gets the common pool and HexRoot, clears the
 * old board, and makes a 2 by 999 rectangle grid with a map aligned top-centre in the screen
 * window. AddCells then spawns pooled cells for points whose world y lies within ±1200 and
 * despawns those outside. It can be called again as the root moves. Clear hides the tutorial,
 * clears the cells and drops the grid, despawns root's active children, and clears the input
 * controller.
 */
using DG.Tweening;
using Assets.Scripts.Domain;
using Assets.Scripts.Fx;
using Assets.Scripts.Grid;
using Assets.Scripts.Utils;
using Assets.Scripts.View;
using Assets.Scripts.View.Attribute;
using MeldeFen.TK2DEasyBinding.MonoView;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using PathologicalGames;
using UnityEngine;

namespace Assets.Scripts.Grid
{
	public static class HexGridBuilder
	{
		public static readonly Vector2 FlatHexDimensions = new Vector2(294, 255);

		static  private SpawnPool pool;

		public static FlatHexGrid<CellController> grid{ get;
			set; }

		public static IMap3D<FlatHexPoint> map { get;
			set; }
		public static GameObject           root{get;set;}
		
	

		private static void Build(int xDim, int yDim)
		{
			pool = PoolManager.Pools["CommonPool"];
			
			root = GameObject.Find("HexRoot");
				
			Clear();

			// Build must run before AddCells or GetPosition, because it sets pool, root, grid and
			// map.
			grid = FlatHexGrid<CellController>.Rectangle(2, 999);
			
			map = new FlatHexMap(FlatHexDimensions)
				.WithWindow(GridUtils.ScreenRect)
				.AlignTopCenter(grid)
				.To3DXY();
		}

		public static Vector3 scale = Vector3.one;
		
		public static void AddCells()
		{
			foreach (FlatHexPoint p in grid)
			{
				Vector3 pos = map[p] + root.transform.position;
				// For example, a point at world y 1300 is despawned and its slot set to null. At y
				// 800 it gets a cell.
				if (pos.y < -1200f || pos.y > 1200f)
				{
					// Destroy 
					if (grid[p] != null)
					{
						pool.Despawn(grid[p].transform);
						grid[p] = null;
					}
				}
				else
				{
					// Cells that already exist are skipped, so repeated calls only fill the slots
					// that entered the window.
					if (grid[p] != null) {
						continue;
					}
					Transform t = pool.Spawn(Singleton<Prefabs>.Instance.hexCell.transform);
					
					CellController cell = t.GetComponent<CellController>();
					
					cell.transform.parent = root.transform;
					cell.transform.localScale = scale;
					cell.transform.localPosition = map[p];
					cell.name = p.ToString();
					grid[p] = cell;
				}
			}
		}

		public static void Clear()
		{
			BoardViewHandler boardViewHandler = Views.Get<BoardViewHandler>();
			if (boardViewHandler != null) boardViewHandler.HideTutorial();
			
			// This fallback uses the "Root" object when Clear runs before Build has set root.
			if (root == null)	root = GameObject.Find("Root");
				
			if (grid != null)
			{
				// clear each spawned cell
				grid.Apply(c => { if (c != null) c.Clear(); });
			}
			
				
			grid = null;
	
			SpawnPool pool = PoolManager.Pools["CommonPool"];

			foreach (Transform t in root.transform.GetChildren())
			{
				// Only active children are despawned.
				if (!t.gameObject.activeSelf) continue;
				pool.Despawn(t);
			}
			
			if (Singleton<InputController>.Instance != null) Singleton<InputController>.Instance.Clear();
		}

		public static void Build()
		{
			Settings settings = Settings.Instance;
			Build(settings.gridX, settings.gridY);
		}

		public static Vector3 GetPosition(FlatHexPoint point)
		{
			// A world position is the map position shifted by the root's current position.
			return map[point] + root.transform.position;
		}
	}
}

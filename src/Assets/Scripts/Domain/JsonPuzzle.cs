using System;
using System.Collections.Generic;
using System.Linq;
using Gamelogic.Grids;

namespace Assets.Scripts.Domain
{
	/// <summary>
	/// A HopOver level file (v1-puzzle-N.json): the grid size, the pieces, the solutions by the
	/// cell "x,y" the last cat ends on (one star each), and the solution hints walk through.
	/// </summary>
	[Serializable]
	public class JsonPuzzle
	{
		public int gridX;
		public int gridY;
		public List<JsonMapEntity> mapEntities = new List<JsonMapEntity>();
		public Dictionary<string, JsonSolution> solutions = new Dictionary<string, JsonSolution>();
		public List<int[]> solution = new List<int[]>();

		/// <summary>
		/// Drops the solutions without a move: a win is only checked after a jump, so they cannot
		/// be played.
		/// </summary>
		public void FilterSolutions()
		{
			var empty = solutions.Where(pair => pair.Value.value.Count == 0).Select(pair => pair.Key).ToList();
			foreach (var key in empty)
			{
				solutions.Remove(key);
			}
		}

		/// <summary>
		/// The solutions in star order, which the solution variant indexes: fewer moves first, then
		/// by key, so the order does not depend on the file's order.
		/// </summary>
		public List<KeyValuePair<string, JsonSolution>> OrderSolutions()
		{
			return solutions.OrderBy(pair => pair.Value.value.Count).ThenBy(pair => pair.Key, StringComparer.Ordinal).ToList();
		}

		/// <summary>
		/// The first piece on the cell whose name contains name, so "Arrow" also finds FixedArrow
		/// and SimpleArrow. Null when there is none.
		/// </summary>
		public JsonMapEntity GetByPoint(int[] position, string name)
		{
			return mapEntities.FirstOrDefault(entity =>
				entity.position[0] == position[0] && entity.position[1] == position[1] && entity.name.Contains(name));
		}

		/// <summary>
		/// The cell the finish stands on for the variant: the key of that solution in star order.
		/// </summary>
		public RectPoint GetSolutionFinishPoint(int variant)
		{
			string[] parts = OrderSolutions()[variant].Key.Split(',');
			return new RectPoint(int.Parse(parts[0]), int.Parse(parts[1]));
		}
	}
}

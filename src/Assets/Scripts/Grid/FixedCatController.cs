/*
 * A cat that Randomize and FillPossibleMoves skip, so it keeps its prefab sprites and gets no
 * moves.
 */
using Gamelogic.Extensions;
using UnityEngine;

namespace Assets.Scripts.Grid
{
	public class FixedCatController : CatController
	{
	}
}

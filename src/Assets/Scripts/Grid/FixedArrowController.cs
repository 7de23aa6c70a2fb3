/*
 * Behaves as ArrowController. Its own type makes GetName return "FixedArrow".
 */
using Assets.Scripts.Input;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using UnityEngine;

namespace Assets.Scripts.Grid
{
	public class FixedArrowController :ArrowController
	{
	}
}

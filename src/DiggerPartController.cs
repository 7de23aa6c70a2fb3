using Gamelogic.Grids;
using UnityEngine;

/// <summary>
/// Stores a flat-hex grid point and has no behaviour of its own.
/// </summary>
public class DiggerPartController : MonoBehaviour
{
	public FlatHexPoint point;
}

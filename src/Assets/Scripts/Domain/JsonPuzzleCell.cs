using System;

namespace Assets.Scripts.Domain
{
	/// <summary>
	/// What a level file sets on a piece as it is placed: its facing, as the z rotation in degrees.
	/// </summary>
	[Serializable]
	public class JsonPuzzleCell
	{
		public float arrowAngle;
	}
}

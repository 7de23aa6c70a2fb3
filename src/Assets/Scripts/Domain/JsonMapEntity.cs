using System;
using Gamelogic.Grids;

namespace Assets.Scripts.Domain
{
	/// <summary>
	/// One piece of a HopOver level: the name MapEntity.GetName writes (e.g. "Cat", "HeavyGun"),
	/// its cell as {x, y} and its facing in degrees (0 West, 90 South, 180 East, 270 North).
	/// </summary>
	[Serializable]
	public class JsonMapEntity
	{
		public string name;
		public int[] position;
		public float arrowAngle;

		public RectPoint GetPoint()
		{
			return new RectPoint(position[0], position[1]);
		}
	}
}

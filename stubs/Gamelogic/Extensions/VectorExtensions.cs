// Stand-in for Gamelogic Extensions' vector extension methods.
using UnityEngine;

namespace Gamelogic.Extensions
{
	public static class VectorExtensions
	{
		/// <summary>A copy with the given components replaced, e.g. v.With(z: -5).</summary>
		public static Vector3 With(this Vector3 vector, float? x = null, float? y = null, float? z = null)
		{
			return new Vector3(x ?? vector.x, y ?? vector.y, z ?? vector.z);
		}
	}
}

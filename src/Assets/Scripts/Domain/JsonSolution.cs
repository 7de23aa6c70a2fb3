using System;
using System.Collections.Generic;

namespace Assets.Scripts.Domain
{
	/// <summary>
	/// The moves of one solution of a HopOver level, each as {x1, y1, x2, y2}.
	/// </summary>
	[Serializable]
	public class JsonSolution
	{
		public List<int[]> value = new List<int[]>();
	}
}

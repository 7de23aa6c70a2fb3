// Stand-in for Gamelogic's documentation attributes: the library version that added a member, and
// a mark on experimental members. They change nothing.
using System;

namespace Gamelogic.Grids
{
	public class VersionAttribute : Attribute
	{
		public VersionAttribute(int major, int minor, int patch)
		{
		}
	}

	public class ExperimentalAttribute : Attribute
	{
	}
}

// Stand-in for Gamelogic Extensions' Algorithms collection extension methods. IsEmpty, Shuffle and
// AddRange here take narrower collections than the ones in Gamelogic.Extensions.CollectionExtensions
// and do the same: a file importing only this namespace finds them, and a file importing both gets
// these (the more specific) without an ambiguity.
using System.Collections.Generic;
using System.Linq;

namespace Gamelogic.Extensions.Algorithms
{
	public static class CollectionExtensions
	{
		/// <summary>The first half of the items (rounded down), e.g. 3 of 6 or 3 of 7.</summary>
		public static IEnumerable<T> TakeHalf<T>(this IEnumerable<T> source)
		{
			var list = source.ToList();
			return list.Take(list.Count / 2);
		}

		public static bool IsEmpty<T>(this ICollection<T> collection)
		{
			return collection.Count == 0;
		}

		/// <summary>Shuffles the list in place.</summary>
		public static void Shuffle<T>(this List<T> list)
		{
			Gamelogic.Extensions.CollectionExtensions.Shuffle((IList<T>)list);
		}

		public static void AddRange<T>(this ISet<T> set, IEnumerable<T> items)
		{
			set.UnionWith(items);
		}
	}
}

// Stand-in for Gamelogic Extensions' collection extension methods. Random picks use
// UnityEngine.Random. Gamelogic.Extensions.Algorithms.CollectionExtensions repeats IsEmpty, Shuffle
// and AddRange for narrower collections, so files importing either namespace, or both, find them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Gamelogic.Extensions
{
	public static class CollectionExtensions
	{
		public static bool IsEmpty<T>(this IEnumerable<T> source)
		{
			return !source.Any();
		}

		/// <summary>One item chosen at random; the sequence must not be empty.</summary>
		public static T RandomItem<T>(this IEnumerable<T> source)
		{
			var list = source as IList<T> ?? source.ToList();
			return list[UnityEngine.Random.Range(0, list.Count)];
		}

		/// <summary>
		/// Shuffles the list in place. Taking IList (not IEnumerable) makes list.Shuffle() choose this
		/// over LINQ's Enumerable.Shuffle, which returns a shuffled copy.
		/// </summary>
		public static void Shuffle<T>(this IList<T> list)
		{
			for (int i = list.Count - 1; i > 0; i--)
			{
				int j = UnityEngine.Random.Range(0, i + 1);
				var item = list[i];
				list[i] = list[j];
				list[j] = item;
			}
		}

		/// <summary>Adds every item; works for sets and dictionaries (items are key-value pairs) too.</summary>
		public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
		{
			foreach (var item in items)
			{
				collection.Add(item);
			}
		}

		/// <summary>Removes every item that does not match.</summary>
		public static void RemoveAllBut<T>(this List<T> list, Predicate<T> match)
		{
			list.RemoveAll(item => !match(item));
		}

		/// <summary>The items as text, e.g. "[1, 2, 3]".</summary>
		public static string ListToString<T>(this IEnumerable<T> source)
		{
			return "[" + string.Join(", ", source) + "]";
		}
	}
}

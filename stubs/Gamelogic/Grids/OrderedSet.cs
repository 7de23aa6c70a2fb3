// Stand-in for the OrderedSet the game reaches through Gamelogic.Grids: a set that keeps the order
// items were first added in and can be indexed by that order. Items added while it is being walked
// with foreach are reached by the same walk.
using System.Collections;
using System.Collections.Generic;

namespace Gamelogic.Grids
{
	public class OrderedSet<T> : ICollection<T>
	{
		private readonly List<T> items = new List<T>();
		private readonly HashSet<T> lookup = new HashSet<T>();

		public int Count { get { return items.Count; } }

		public bool IsReadOnly { get { return false; } }

		public T this[int index] { get { return items[index]; } }

		/// <summary>Adds item at the end unless it is already in the set.</summary>
		public void Add(T item)
		{
			if (lookup.Add(item))
			{
				items.Add(item);
			}
		}

		public bool Remove(T item)
		{
			if (!lookup.Remove(item))
			{
				return false;
			}

			items.Remove(item);
			return true;
		}

		public bool Contains(T item)
		{
			return lookup.Contains(item);
		}

		public int IndexOf(T item)
		{
			return items.IndexOf(item);
		}

		public void Clear()
		{
			items.Clear();
			lookup.Clear();
		}

		public void CopyTo(T[] array, int arrayIndex)
		{
			items.CopyTo(array, arrayIndex);
		}

		public IEnumerator<T> GetEnumerator()
		{
			for (int i = 0; i < items.Count; i++)
			{
				yield return items[i];
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}

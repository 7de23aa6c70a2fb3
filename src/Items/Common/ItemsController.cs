using System.Collections.Generic;
using UnityEngine;

namespace Items.Common
{
	/// <summary>
	/// A list of rows made from Prefab under this object, each Step further than the one before.
	/// </summary>
	public class ItemsController<T> : MonoBehaviour where T : ItemController
	{
		public T Prefab;
		public Vector3 Step = new Vector3(0f, -100f, 0f);

		private readonly List<T> _items = new List<T>();

		public void Clear()
		{
			foreach (var item in _items)
			{
				Destroy(item.gameObject);
			}
			_items.Clear();
		}

		public T AddOne()
		{
			var item = Instantiate(Prefab, transform);
			item.transform.localPosition = Step * _items.Count;
			item.gameObject.SetActive(true);
			_items.Add(item);
			return item;
		}
	}
}

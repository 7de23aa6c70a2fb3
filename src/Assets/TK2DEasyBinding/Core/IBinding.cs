/*
 * Declares the binding API that EasyBinding implements. It has setters that push values to the
 * bindings at a lambda's member path, item-list operations keyed by path plus an item or an index,
 * and lookups of bound objects, transforms and bindings.
 */
using UnityEngine;
using System;
using System.Linq.Expressions;
using Assets.TK2DEasyBinding.Bindings;

namespace Assets.TK2DEasyBinding.Core
{
	public partial interface IBinding
	{
		
		/// <summary>
		/// In EasyBinding the lambda is used only for its member path, e.g. () =&gt; View.Title,
		/// and an unregistered path is ignored.
		/// </summary>
		void SetText<T>(Expression<Func<T>> propertyExpression, string value);
		void SetFloat<T>(Expression<Func<T>> propertyExpression, float value);
		/// <summary>
		/// true shows the bound object unless its visibility binding is Inverted.
		/// </summary>
		void SetVisible<T>(Expression<Func<T>> propertyExpression, bool isVisible);
		void SetColor<T>(Expression<Func<T>> propertyExpression, Color value);
		void SetSprite<T>(Expression<Func<T>> propertyExpression, string value);
		/// <summary>
		/// Replaces the button's previous action rather than adding a second one.
		/// </summary>
		void SetOnClick<T>(Expression<Func<T>> propertyExpression, Action action);

		/// <summary>
		/// Adds the item with auto alignment
		/// </summary>
		/// <returns>The item.</returns>
		/// <param name="itemsPathExpression">Items paths expression.</param>
		/// <param name="item">Item.</param>
		tk2dItemBinding AddItem <T, ItemType>(Expression<Func<T>> itemsPathExpression, ItemType item);

		/// <summary>
		/// Adds the item with alignment and total items.
		/// </summary>
		/// <param name="itemsPathExpression">Items paths expression.</param>
		/// <param name="total">Total items in list.</param>
		/// <param name="item">Item.</param>
		void AddItem <T, ItemType>(Expression<Func<T>> itemsPathExpression, int total, ItemType item);

		/// <summary>
		/// Removes the item by item instance.
		/// </summary>
		/// <param name="itemsPathExpression">Items paths expression.</param>
		/// <param name="item">Item.</param>
		void RemoveItem <T, ItemType>(Expression<Func<T>> itemsPathExpression, ItemType item);

		/// <summary>
		/// Sets the spawner and despawner on item bindings created from prefabItem.
		/// </summary>
		void SetItemsSpawner(GameObject prefabItem, Func<GameObject> spawner, Action<Transform> despawner);

		/// <summary>
		/// A negative index appends at the end; total and handler are passed through to the items
		/// binding.
		/// </summary>
		tk2dItemBinding InsertItem<T, ItemType>(Expression<Func<T>> itemsPathExpression, int index, ItemType item, int total = 0, Action<AllBindings> handler = null);

		void RestoreItemPosition<T, ItemType>(Expression<Func<T>> itemsPathExpression, ItemType item);

		Vector3 GetItemLocalPosition<T, ItemType>(Expression<Func<T>> itemsPathExpression, ItemType item);

		Vector3 GetItemGlobalPosition<T, ItemType>(Expression<Func<T>> itemsPathExpression, ItemType item);

		/// <summary>
		/// Position that the next appended item would take.
		/// </summary>
		Vector3 GetNewItemGlobalPosition<T>(Expression<Func<T>> itemsPathExpression);

		/// <summary>
		/// index and total describe a hypothetical layout, so no item has to exist at index.
		/// </summary>
		Vector3 GetVirtualItemGlobalPosition<T>(Expression<Func<T>> itemsPathExpression, int index, int total);

		int IndexOfItem<T, ItemType>(Expression<Func<T>> itemsPathExpression, ItemType item);

		void Clear<T>(Expression<Func<T>> itemsPathExpression);

		GameObject GameObject<T>(Expression<Func<T>> propertyExpression);

		tk2dBinding GetBinding<T>(Expression<Func<T>> propertyExpression);

		/// <summary>
		/// inItemPath is a string resolved in the item's own registry.
		/// </summary>
		Transform GetBindingObjectOfItem<T,ItemType>(Expression<Func<T>> itemsPathExpression, ItemType item, string inItemPath);

		/// <summary>
		/// Takes Func&lt;object&gt;, so a value-type member arrives wrapped in a Convert node,
		/// which the path lookup unwraps.
		/// </summary>
		bool HasBinding(Expression<Func<object>> propertyExpression);


        GameObject GetItemObject<T, ItemType>(Expression<Func<T>> propertyExpression, ItemType item);

        Transform GetItemTransform<T, ItemType>(Expression<Func<T>> propertyExpression, ItemType item);

        /// <summary>
        /// index is a position in the items binding's list; an index out of range throws.
        /// </summary>
        GameObject GetItemObjectByIndex<T>(Expression<Func<T>> propertyExpression, int index);
		object GetItemByIndex<T>(Expression<Func<T>> propertyExpression, int index);

		Transform GetItemTransformByIndex<T>(Expression<Func<T>> propertyExpression, int index);

		int GetItemsCount<T>(Expression<Func<T>> propertyExpression);

		/// <summary>
		/// Finds the item by Equals and re-pushes its public fields to that item's bindings.
		/// </summary>
		void UpdateItem<T, ItemType>(Expression<Func<T>> propertyExpression, ItemType item);

        /// <summary>
        /// Returns the first item for which the predicate is true.
        /// </summary>
        object FindItem<T>(Expression<Func<T>> propertyExpression, Func<object, bool> func);
	}
}

using System;
using System.Linq.Expressions;
using Assets.TK2DEasyBinding.Bindings;
using UnityEngine;

namespace Assets.TK2DEasyBinding.Core
{
    /// <summary>
    /// Members are addressed through lambda expressions rather than strings, so renaming a member
    /// breaks the build instead of quietly dropping the binding.
    /// </summary>
    public interface IBinding
    {
        void SetText<T>(Expression<Func<T>> propertyExpression, string value);
	    void SetFloat<T>(Expression<Func<T>> propertyExpression, float value);
	    void SetColor<T>(Expression<Func<T>> propertyExpression, Color value);
		void SetSprite<T>(Expression<Func<T>> propertyExpression, string value);
	    void Open<T>(Expression<Func<T>> propertyExpression);
	    void Close<T>(Expression<Func<T>> propertyExpression);
	    void SetVisible<T>(Expression<Func<T>> propertyExpression, bool isVisible);
	    void SetOnClick<T>(Expression<Func<T>> propertyExpression, Action action);
		tk2dItemBinding AddItem<T, ItemType>(Expression<Func<T>> itemsPathExpression, ItemType item);
		/// <summary>
		/// This overload also takes the expected item total. The other overload returns the created
		/// binding.
		/// </summary>
		void AddItem<T, ItemType>(Expression<Func<T>> itemsPathExpression, int total, ItemType item);
	    void RemoveItem<T, ItemType>(Expression<Func<T>> itemsPathExpression, ItemType item);
	    void SetItemsSpawner(GameObject prefabItem, Func<GameObject> spawner, Action<Transform> despawner);
	    /// <summary>
	    /// total defaults to 0 and handler to null, so callers may pass only the index and the
	    /// item.
	    /// </summary>
	    tk2dItemBinding InsertItem<T, ItemType>(Expression<Func<T>> itemsPathExpression, int index, ItemType item, int total = 0, Action<Core.AllBindings> handler = null);
	    void RestoreItemPosition<T, ItemType>(Expression<Func<T>> itemsPathExpression, ItemType item);
	    Vector3 GetItemLocalPosition<T, ItemType>(Expression<Func<T>> itemsPathExpression, ItemType item);
	    Vector3 GetItemGlobalPosition<T, ItemType>(Expression<Func<T>> itemsPathExpression, ItemType item);
        Vector3 GetNewItemGlobalPosition<T>(Expression<Func<T>> itemsPathExpression);
        Vector3 GetVirtualItemGlobalPosition<T>(Expression<Func<T>> itemsPathExpression, int index, int total);
        int IndexOfItem<T, ItemType>(Expression<Func<T>> itemsPathExpression, ItemType item);
        void Clear<T>(Expression<Func<T>> itemsPathExpression);
        GameObject GameObject<T>(Expression<Func<T>> propertyExpression);
        tk2dBinding GetBinding<T>(Expression<Func<T>> propertyExpression);
        Transform Transform<T>(Expression<Func<T>> propertyExpression);
        Transform GetBindingObjectOfItem<T, ItemType>(Expression<Func<T>> itemsPathExpression, ItemType item, string inItemPath);
	    GameObject GetItemObject<T, ItemType>(Expression<Func<T>> propertyExpression, ItemType item);
        Transform GetItemTransform<T, ItemType>(Expression<Func<T>> propertyExpression, ItemType item);
        GameObject GetItemObjectByIndex<T>(Expression<Func<T>> propertyExpression, int index);
        object GetItemByIndex<T>(Expression<Func<T>> propertyExpression, int index);
        Transform GetItemTransformByIndex<T>(Expression<Func<T>> propertyExpression, int index);
        int GetItemsCount<T>(Expression<Func<T>> propertyExpression);
        void UpdateItem<T, ItemType>(Expression<Func<T>> propertyExpression, ItemType item);
        object FindItem<T>(Expression<Func<T>> propertyExpression, Func<object, bool> func);
        /// <summary>
        /// Value and HasBinding take an object-typed expression, so a value-type member is boxed
        /// inside the lambda.
        /// </summary>
        ReturnType Value<ReturnType>(Expression<Func<object>> propertyExpression);
        bool HasBinding(Expression<Func<object>> propertyExpression);
        void SetOnClickOnce<T>(Expression<Func<T>> propertyExpression, Action action);
    }
}

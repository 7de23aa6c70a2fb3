/*
 * Scene-wide entry point over one AllBindings registry, built on Awake from its own GameObject and
 * each EasyBindingRoot found. Callers name a binding with a lambda such as () => View.Title, and
 * the registry turns that lambda into a path key. The value setters all go through SetAll, which
 * ignores unknown paths. The item methods resolve the path and cast the result to an items-binding
 * type before delegating, so the path must name a registered binding of that kind. Value reads
 * back only visibility, click and text bindings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using UnityEngine;
using Assets.TK2DEasyBinding.Bindings;

namespace Assets.TK2DEasyBinding.Core
{
    public class EasyBinding : EasySingleton<EasyBinding>, IBinding
    {

        public AllBindings bindings;

        void Awake()
        {
			bindings = new AllBindings();

			var roots = new List<GameObject>();
			roots.Add(gameObject);
			// FindObjectsOfType returns only active objects, so roots inactive at Awake are not
			// set up here; AddRoot can register them later.
			roots.AddRange(FindObjectsOfType<EasyBindingRoot>().Select(root => root.gameObject));

			foreach(var root in roots)
			{
				AddRoot(root);
			}
        }

		/// <summary>
		/// Order matters: SetUpContexts must prefix relative paths before SetUp registers them.
		/// SetUpViews runs after SetUp, so the visibility components it adds are registered only by
		/// SetUpViews.
		/// </summary>
		public void AddRoot(GameObject root)
		{
			bindings.SetUpContexts(root);
			bindings.SetUp(root);
            
			bindings.SetUpViews(root);
		}
		
		/// <summary>
		/// The typed setters only narrow the value type for callers; each passes the value
		/// unchanged to SetAll, and the bound component casts it.
		/// </summary>
		public void SetText<T>(Expression<Func<T>> propertyExpression, string value)
        {
            SetAll(propertyExpression, value);
        }

        public void SetFloat<T>(Expression<Func<T>> propertyExpression, float value)
        {
            SetAll(propertyExpression, value);
        }
        public void SetColor<T>(Expression<Func<T>> propertyExpression, Color value) {
            SetAll(propertyExpression, value);
        }
        public void SetSprite<T>(Expression<Func<T>> propertyExpression, string value)
        {
            SetAll(propertyExpression, value);
        }
        /// <summary>
        /// Open and Close set true or false. For a visibility binding that activates or deactivates
        /// its GameObject, reversed when Inverted is set.
        /// </summary>
        public void Open<T>(Expression<Func<T>> propertyExpression)
        {
            SetVisible(propertyExpression, true);
        }
        public void Close<T>(Expression<Func<T>> propertyExpression)
        {
            SetVisible(propertyExpression, false);
        }
        public void SetVisible<T>(Expression<Func<T>> propertyExpression, bool isVisible)
        {
            SetAll(propertyExpression, isVisible);
        }

		/// <summary>
		/// Shared no-op installed after a one-shot click, so later clicks run only the
		/// onClickOptional hook or whatever else the binding adds.
		/// </summary>
		static readonly Action emptyAction = () => { };
        public void SetOnClick<T>(Expression<Func<T>> propertyExpression, Action action)
        {
            SetAll(propertyExpression, action);
        }
        public void SetOnClickOnce<T>(Expression<Func<T>> propertyExpression, Action action)
        {
            // The handler is swapped before the user action runs, so the action may arm the next
            // click.
            Action onetimeAction = () =>
            {
				bindings.Get(propertyExpression).Set(emptyAction);
                action();
            };
            SetAll(propertyExpression, onetimeAction);
        }

		// ITEMS bindings
		
		public tk2dItemBinding AddItem<T, ItemType>(Expression<Func<T>> itemsPathExpression, ItemType item)
		{
			// Appends at the current end with total 0 and no handler, returning the new item
			// binding.
			return AddItem(null, itemsPathExpression, 0, item);
		}

		public void AddItem<T, ItemType>(Expression<Func<T>> itemsPathExpression, int total, ItemType item)
		{
			// Same append but with a total; the created item binding is not returned.
			AddItem(null, itemsPathExpression, total, item);
		}

		public void RemoveItem<T, ItemType>(Expression<Func<T>> itemsPathExpression, ItemType item)
		{
			var itemsBinding = (tk2dItemsBinding)bindings.Get(itemsPathExpression);
			itemsBinding.RemoveItemBindingByItem(item);
			itemsBinding.UpdateAlignment(0);
		}

		/// <summary>
		/// Applies to every items binding built from that exact prefab, across all paths registered
		/// so far; items bindings registered afterwards keep their own spawner.
		/// </summary>
		public void SetItemsSpawner(GameObject prefabItem, Func<GameObject> spawner, Action<Transform> despawner)
		{
			var itemsBindings = bindings.GetItemsBindings(prefabItem);
			itemsBindings.ForEach(
				binding =>
				{
					binding.Spawner = spawner;
					binding.Despawner = despawner;
				}
			);
		}


		public tk2dItemBinding InsertItem<T, ItemType>(Expression<Func<T>> itemsPathExpression, int index, ItemType item, int total = 0, Action<AllBindings> handler = null)
		{
			var itemsBinding = (IItemsBinding)bindings.Get(itemsPathExpression);
		    // A negative index means append, e.g. with 3 items an index of -1 becomes 3.
		    index = index < 0 ? itemsBinding.ItemBindings.Count : index;
		    return itemsBinding.InsertItem(index, item, handler, total);
		}
		
		public void RestoreItemPosition<T, ItemType>(Expression<Func<T>> itemsPathExpression, ItemType item)
		{
			var itemsBinding = (tk2dItemsBinding)bindings.Get(itemsPathExpression);
			itemsBinding.RestoreItemPosition(item);
		}

		public Vector3 GetItemLocalPosition<T, ItemType>(Expression<Func<T>> itemsPathExpression, ItemType item)
		{
			var itemsBinding = (tk2dItemsBinding)bindings.Get(itemsPathExpression);
			return itemsBinding.GetItemLocalPosition(item);
		}

		public Vector3 GetItemGlobalPosition<T, ItemType>(Expression<Func<T>> itemsPathExpression, ItemType item)
		{
			var itemsBinding = (tk2dItemsBinding)bindings.Get(itemsPathExpression);
			return itemsBinding.GetItemGlobalPosition(item);
		}

		public Vector3 GetNewItemGlobalPosition<T>(Expression<Func<T>> itemsPathExpression)
		{
			var itemsBinding = (tk2dItemsBinding)bindings.Get(itemsPathExpression);
			// Asks for the slot the next appended item would take, e.g. with 4 items index 4 of a
			// total of 5.
			return itemsBinding.GetVirtualItemGlobalPosition(itemsBinding.ItemBindings.Count, itemsBinding.ItemBindings.Count + 1);
		}
		

		public Vector3 GetVirtualItemGlobalPosition<T>(Expression<Func<T>> itemsPathExpression, int index, int total) 
		{
			var itemsBinding = (tk2dItemsBinding)bindings.Get(itemsPathExpression);
			return itemsBinding.GetVirtualItemGlobalPosition(index, total);
		}

		public int IndexOfItem<T, ItemType>(Expression<Func<T>> itemsPathExpression, ItemType item)
		{
			var itemsBinding = (tk2dItemsBinding)bindings.Get(itemsPathExpression);
			return itemsBinding.IndexOfItem(item);
		}

		public void Clear<T>(Expression<Func<T>> itemsPathExpression)
		{
			((AbstractItemsBinding)bindings.Get(itemsPathExpression)).Clear();
		}

		// Args
		public GameObject GameObject<T>(Expression<Func<T>> propertyExpression)
        {
            return bindings.Get(propertyExpression).gameObject;
        }

		public tk2dBinding GetBinding<T>(Expression<Func<T>> propertyExpression)
		{
			 return bindings.Get(propertyExpression);
		}

		public Transform Transform<T> (Expression<Func<T>> propertyExpression) { return GameObject(propertyExpression).transform; }

		/// <summary>
		/// inItemPath is resolved in the item's own registry, not the scene one, and the transform
		/// of that binding is returned.
		/// </summary>
		public Transform GetBindingObjectOfItem<T,ItemType>(System.Linq.Expressions.Expression<Func<T>> itemsPathExpression, ItemType item, string inItemPath)
		{
			var itemsBinding = (tk2dItemsBinding)bindings.Get(itemsPathExpression);
            var index = itemsBinding.IndexOfItem(item);
            var itemBinding = itemsBinding.ItemBindings[index];
            var value = itemBinding.Bindings.Get(inItemPath);
			return value.transform;
		}

        public GameObject GetItemObject<T, ItemType>(Expression<Func<T>> propertyExpression, ItemType item)
        {
            var binding = (tk2dItemsBinding)bindings.Get(propertyExpression);
            return binding.GetItemObject(item);
        }
		
		public Transform GetItemTransform<T, ItemType>(Expression<Func<T>> propertyExpression, ItemType item)
		{
			return GetItemObject(propertyExpression, item).transform;
		}

		public GameObject GetItemObjectByIndex<T>(Expression<Func<T>> propertyExpression, int index)
        {
            var binding = (tk2dItemsBinding)bindings.Get(propertyExpression);
			return binding.ItemBindings[index].GameObject.gameObject;
        }
		public object GetItemByIndex<T>(Expression<Func<T>> propertyExpression, int index)
        {
            var binding = (tk2dItemsBinding)bindings.Get(propertyExpression);
			return binding.ItemBindings[index].Item;
        }

		
		public Transform GetItemTransformByIndex<T>(Expression<Func<T>> propertyExpression, int index)
		{
			return GetItemObjectByIndex(propertyExpression, index).transform;
		}

		public int GetItemsCount<T>(Expression<Func<T>> propertyExpression)
		{
			var binding = (tk2dItemsBinding)bindings.Get(propertyExpression);
			return binding.ItemBindings.Count;
		}

		public void UpdateItem<T, ItemType>(Expression<Func<T>> propertyExpression, ItemType item)
		{
			var binding = (tk2dItemsBinding)bindings.Get(propertyExpression);
			// Matches the first item binding whose item Equals the given one and re-pushes its
			// fields; if none matches, Find yields null and SetItem logs an error.
			SetItem(binding.ItemBindings.Find(
				itemBinding => itemBinding.Item.Equals(item)), item);
		}

		public object FindItem<T>(Expression<Func<T>> propertyExpression, Func<object, bool> func)
		{
			var itemsBinding = (tk2dItemsBinding)bindings.Get(propertyExpression);
			return itemsBinding.FindItem(func);
		}

		// Item bindings

		public static void SetItem<ItemType>(tk2dItemBinding binding, ItemType item)
		{
			// Pushes each public field to the binding whose path equals the field name in the
			// item's registry, e.g. a ValueItem sets "Value", "OnClick" and "IsChecked".
			// Properties are not read, and fields with no matching binding are ignored by SetAll.
			var fields = item.GetType().GetFields();

			if (binding == null) {
				Debug.LogError("[EasyBinding Error] Binding is null!");
				return;
			}

			var bindings = binding.Bindings;
			fields.ToList().ForEach(
				info => bindings.SetAll(info.Name, info.GetValue(item))
			);
		}

        /// <summary>
        /// The result is cast to ReturnType, so the caller must ask for the stored type, e.g. bool
        /// for a visibility binding or string for text.
        /// </summary>
        public ReturnType Value<ReturnType>(Expression<Func<object>> propertyExpression)
        {
            return (ReturnType) ValueObject(propertyExpression);
        }

        object ValueObject<T>(Expression<Func<T>> propertyExpression)
        {
            var binding = bindings.Get(propertyExpression);
            
            // Any other binding kind, and a missing path, where null fails all three is tests,
            // ends in ArgumentException.
            if(!(binding is tk2dVisibilityBinding) && !(binding is tk2dOnClickBinding) && !(binding is tk2dTextBinding))
            {
                throw new ArgumentException("[EasyBinding Error] .Value() function supports only visibility, text and onClick bindings for now.");
            }
            
            return binding.Value();
        }


		/// <summary>
		/// Appends by passing the current item count as the index; InsertItem resolves the same
		/// path again.
		/// </summary>
		tk2dItemBinding AddItem<T, ItemType>(Action<AllBindings> handler, Expression<Func<T>> itemsPathExpression, int total, ItemType item)
		{
			var itemsBinding = (IItemsBinding)bindings.Get(itemsPathExpression);
			return InsertItem(itemsPathExpression, itemsBinding.ItemBindings.Count, item, total, handler);
		}


		void SetAll<T>(Expression<Func<T>> propertyExpression, object value)
        {
            bindings.SetAll(propertyExpression, value);
        }
		/// <summary>
		/// True for any registered path, whatever its binding kind.
		/// </summary>
		public bool HasBinding(Expression<Func<object>> propertyExpression)
		{
			return bindings.Get(propertyExpression) != null;
		}
    }
}

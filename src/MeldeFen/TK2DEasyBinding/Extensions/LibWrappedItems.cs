/*
 * Keeps an EasyBinding item list at PathExpression in step with a collection of keys. UpdateItems
 * first removes list items whose key is gone, then adds a ValueItem for each new key or refreshes
 * the text and checked state of an existing one. _itemBindings maps each key to its item binding
 * and must match the list, so Clear empties both. Subclasses supply the path, text and GameObject
 * for a key and may override the checked state, click handling and picture setup.
 */
using Assets.TK2DEasyBinding.Bindings;
using Assets.TK2DEasyBinding.Core;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MeldeFen.TK2DEasyBinding.Extensions
{

    /// <summary>
    /// SetItem pushes its public fields to the bindings named Value, OnClick and IsChecked inside
    /// each item.
    /// </summary>
    public class ValueItem
    {
        public string Value;
        public Action<tk2dOnClickBinding> OnClick;
        public bool IsChecked;
    }

    public abstract class LibWrappedItems<T>
    {
        protected readonly Dictionary<T, tk2dItemBinding> _itemBindings = new Dictionary<T, tk2dItemBinding>();
        protected abstract System.Linq.Expressions.Expression<Func<object>> PathExpression { get; }

        protected virtual bool IsChecked(T key) { return false; }

        protected virtual void OnClick(tk2dOnClickBinding binding, GameObject go, T key)
        {
        }

        protected abstract string GetTextByTarget(T key);

        protected abstract GameObject GetGOByTarget(T key);

        protected virtual void SetPicture(tk2dItemBinding item, GameObject go)
        {
        }


        public void UpdateItems(ICollection<T> targets)
        {
            CleanRemovedItems(targets);

            foreach (var target in targets)
            {
                UpdateItem(target);
            }
        }

        void CleanRemovedItems(ICollection<T> targets)
        {
            var removedItems = new List<T>();

            // Removals are collected and applied after the loop, because a Dictionary cannot be
            // changed while it is being enumerated.
            foreach (var itemBinding in _itemBindings)
            {

                if (targets.Contains(itemBinding.Key))
                    continue;

                EasySingleton<EasyBinding>.Instance.RemoveItem(PathExpression, itemBinding.Value.Item);
                removedItems.Add(itemBinding.Key);
            }

            removedItems.ForEach(key => _itemBindings.Remove(key));
        }

        protected virtual void UpdateItem(T target)
        {
            var text = GetTextByTarget(target);

            if (!_itemBindings.ContainsKey(target))
            {
                // The click closure captures target and calls GetGOByTarget when the click
                // happens, so it gets the GameObject current at that time.
                var itemBinding = EasySingleton<EasyBinding>.Instance.AddItem(
                    PathExpression,
                    new ValueItem { Value = text, OnClick = binding => OnClick(binding, GetGOByTarget(target), target), IsChecked = IsChecked(target) }
                );

                SetPicture(itemBinding, GetGOByTarget(target));

                _itemBindings.Add(target, itemBinding);
            }
            else
            {
                var binding = _itemBindings[target];
                var item = binding.Item as ValueItem;
                if (item != null)
                {
                    item.Value = text;
                    item.IsChecked = IsChecked(target);
                }
                // Re-pushes every field, including OnClick, to the existing item's bindings.
                EasyBinding.SetItem(binding, item);
            }
        }




        /// <summary>
        /// Empties the key map and clears the whole list in one call, rather than removing items
        /// one by one.
        /// </summary>
        public virtual void Clear()
        {
            _itemBindings.Clear();
            EasySingleton<EasyBinding>.Instance.Clear(PathExpression);
        }
    }

}

/*
 * Registry mapping path strings to bindings, filled in three passes per root. SetUpContexts
 * rewrites relative paths under context and archetype names, SetUp initialises and registers every
 * binding, and SetUpViews adds a visibility binding per archetype. Callers then address entries
 * either by string or by a lambda whose member access GetPath turns into the key. Setting or
 * getting an unknown path does nothing or returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using UnityEngine;
using Assets.TK2DEasyBinding.Bindings;
using MeldeFen.TK2DEasyBinding.Core;
using MeldeFen.TK2DEasyBinding.MonoView;
using MeldeFen.TK2DEasyBinding.Extensions;

namespace Assets.TK2DEasyBinding.Core
{
    public class AllBindings
    {
		/// <summary>
		/// One entry per path; further bindings with the same path are attached to the first one
		/// through Add instead of getting their own key.
		/// </summary>
		private readonly Dictionary<string, tk2dBinding> allBindings = new Dictionary<string, tk2dBinding>();

		public void SetUp(GameObject gameObject)
        {
			SetUpBindings<tk2dBinding>(gameObject);
        }
		

		/// <summary>
		/// Unknown paths are ignored, so setting a value that no scene binding listens to is a
		/// no-op.
		/// </summary>
		public void SetAll(string path, object value)
		{
		    if (!allBindings.ContainsKey(path))
		        return;

		    allBindings[path].SetAll(value);
		}

		public void SetAll<T>(Expression<Func<T>> propertyExpression, object value) {
			string path = GetPath(propertyExpression);
		
		    if (!allBindings.ContainsKey(path))
		        return;
		
		    allBindings[path].SetAll(value);
		}

		/// <summary>
		/// Each archetype with a path gets a new visibility component keyed Path + ".IsVisible",
		/// e.g. "Shop" becomes "Shop.IsVisible". The assignment overwrites any earlier entry at
		/// that key.
		/// </summary>
		public void SetUpViews(GameObject root)
		{
			var allAchetypeMonos = root.GetComponentsInChildren<MonoAchetype>(true);

			foreach(var monoAchetype in allAchetypeMonos)
			{
				if(string.IsNullOrEmpty(monoAchetype.Path))
					continue;
				
				var visibilityBinding = monoAchetype.gameObject.AddComponent<tk2dVisibilityBinding>();
				visibilityBinding.Path = monoAchetype.Path + ".IsVisible";
				allBindings[visibilityBinding.Path] = visibilityBinding;
			}
		}
		
		/// <summary>
		/// Must run before SetUp: it only prefixes relative paths, so SetUp later registers them
		/// under full keys, e.g. context "Shop" turns ".Title" into "Shop.Title".
		/// </summary>
		public void SetUpContexts(GameObject root)
		{
			var contextBindings = root.GetComponentsInChildren<EasyBindingContext>(true);

            foreach (var context in contextBindings)
            {
				if(string.IsNullOrEmpty(context.Name))
					continue;

                SetUpBindings<tk2dBinding>(context.gameObject, context.Name);
            }

			var allAchetypeMonos = root.GetComponentsInChildren<MonoAchetype>(true);

			foreach(var monoAchetype in allAchetypeMonos)
			{
				// Cached for every archetype, including those without a path that are skipped
				// below.
				monoAchetype.CacheInstance();

				if(string.IsNullOrEmpty(monoAchetype.Path))
					continue;

                SetUpBindings<tk2dBinding>(monoAchetype.gameObject, monoAchetype.Path);
			}
		}

        private void SetUpBindings<T>(GameObject gameObject, string context = null) where T : tk2dBinding
        {
            var bindings = gameObject.GetComponentsInChildren<T>(true);
            if (bindings == null)
                return;
                
            
			bindings.ToList().ForEach(binding => {
				
			    // With a context the lambda only rewrites the path and returns, skipping Init and
			    // registration; without one, each binding is initialised and registered.
			    if(!string.IsNullOrEmpty(context)) {
			        // Paths not starting with "." are already absolute and stay unchanged.
			        if(binding.Path.StartsWith(".")) {
			            binding.Path = context + binding.Path;
			        }
			        return;
			    }
			    
			    binding.Init();

			    // A second binding on an existing path is chained to the first, so later SetAll
			    // calls on that key go through the first binding.
			    if (allBindings.ContainsKey(binding.Path))
			    {
			        allBindings[binding.Path].Add(binding);
			    }
			    else
			    {
			        allBindings.Add(binding.Path, binding);
			    }
			});
        }

        public tk2dBinding Get(string path)
        {
            return !allBindings.ContainsKey(path) ? null : allBindings[path];
        }

		public tk2dBinding Get<T> (Expression<Func<T>> propertyExpression)
		{
			var path = GetPath(propertyExpression);
			return Get(path);
		}

		string GetPath<T>(Expression<Func<T>> propertyExpression) {
			var memberExpression = propertyExpression.Body as MemberExpression;
			// A value-type member read through an object lambda comes wrapped in a conversion.
			if (propertyExpression.Body.NodeType == ExpressionType.Convert)
				memberExpression = ((UnaryExpression)propertyExpression.Body).Operand as MemberExpression;

			// Only member access, boxed or not, yields a path; any other expression gives null.
			if (memberExpression == null)
				return null;

			if (memberExpression.Member.ReflectedType == null)
				return null;

			// For a static member this yields the type and member name, e.g. () =>
			// ExampleView.IsVisible gives the key "ExampleView.IsVisible".
			return memberExpression.ToString();
		}

		public List<AbstractItemsBinding> GetItemsBindings(GameObject prefabItem)
		{
			// Matches only items bindings whose Prefab equals the given object; bindings of every
			// other kind are filtered out.
			return allBindings.Values.Where(binding => (binding is AbstractItemsBinding)  && ((AbstractItemsBinding)binding).Prefab.Equals(prefabItem)).
				Select(binding => (AbstractItemsBinding)binding).ToList();
		}

		public void RemoveAll<T>(Expression<Func<T>> propertyExpression)
		{
			// Drops the whole entry for the path; removing a path that is not registered has no
			// effect.
			allBindings.Remove(GetPath(propertyExpression));
		}
	}
}

/*
 * Declares a list binding that exposes its item bindings, holds spawner and despawner delegates
 * for item objects, and inserts items at an index.
 */
using System;
using System.Collections.Generic;
using Assets.TK2DEasyBinding.Core;
using UnityEngine;

namespace Assets.TK2DEasyBinding.Bindings
{
    public interface IItemsBinding
    {
		List<tk2dItemBinding> ItemBindings { get; } 

	    Func<GameObject> Spawner { get; set; }
	    Action<Transform> Despawner { get; set; }

		tk2dItemBinding InsertItem(int index, object item, Action<AllBindings> handler, int total);
    }
}

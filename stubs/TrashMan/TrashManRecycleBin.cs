// Stand-in for Prime31 TrashMan's TrashManRecycleBin: the pool of one prefab. It keeps the inactive
// instances ready for reuse and every instance it made.
using System.Collections.Generic;
using UnityEngine;

public class TrashManRecycleBin
{
    public GameObject prefab;
    public int instancesToPreallocate = 5;

    internal readonly Stack<GameObject> free = new Stack<GameObject>();
    internal readonly List<GameObject> made = new List<GameObject>();

    // A new inactive instance under the given parent.
    internal GameObject Allocate(Transform parent)
    {
        var go = Object.Instantiate(prefab, parent);
        go.name = prefab.name;
        go.SetActive(false);
        made.Add(go);
        return go;
    }
}

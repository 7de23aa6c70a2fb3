// Stand-in for Prime31's TrashMan: the pool manager singleton. spawn reuses an inactive instance from
// the prefab's recycle bin (or makes one) and activates it; despawn deactivates the instance and keeps
// it under the TrashMan for reuse. Objects without a bin are simply instantiated and destroyed.
using System.Collections.Generic;
using UnityEngine;

public class TrashMan : MonoBehaviour
{
    public static TrashMan instance;

    private readonly List<TrashManRecycleBin> bins = new List<TrashManRecycleBin>();
    // Keyed by reference: Unity's == makes all destroyed objects equal.
    private readonly Dictionary<GameObject, TrashManRecycleBin> binOfInstance = new Dictionary<GameObject, TrashManRecycleBin>(ReferenceEqualityComparer.Instance);

    static TrashMan()
    {
        Engine.Resetting += () => instance = null;
    }

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        if (ReferenceEquals(instance, this))
            instance = null;
    }

    /// <summary>
    /// Starts pooling bin.prefab and makes its preallocated instances. A prefab that already has a
    /// bin keeps the old one.
    /// </summary>
    public static void manageRecycleBin(TrashManRecycleBin bin)
    {
        if (instance.FindBin(bin.prefab) != null)
            return;
        instance.bins.Add(bin);
        for (int i = 0; i < bin.instancesToPreallocate; i++)
        {
            var go = bin.Allocate(instance.transform);
            instance.binOfInstance[go] = bin;
            bin.free.Push(go);
        }
    }

    /// <summary>
    /// Stops pooling the bin's prefab; with shouldDestroyAllManagedObjects every instance it made
    /// is destroyed.
    /// </summary>
    public static void removeRecycleBin(TrashManRecycleBin bin, bool shouldDestroyAllManagedObjects)
    {
        if (!instance.bins.Remove(bin))
            return;
        foreach (var go in bin.made)
        {
            instance.binOfInstance.Remove(go);
            if (shouldDestroyAllManagedObjects && go != null)
                Destroy(go);
        }
        bin.made.Clear();
        bin.free.Clear();
    }

    public static GameObject spawn(GameObject go)
    {
        var bin = instance.FindBin(go);
        if (bin == null)
            return Instantiate(go);

        GameObject spawned = null;
        while (spawned == null && bin.free.Count > 0)
            spawned = bin.free.Pop();
        if (spawned == null)
        {
            spawned = bin.Allocate(instance.transform);
            instance.binOfInstance[spawned] = bin;
        }
        spawned.SetActive(true);
        return spawned;
    }

    public static void despawn(GameObject go)
    {
        if (go == null)
            return;
        TrashManRecycleBin bin;
        if (!instance.binOfInstance.TryGetValue(go, out bin))
        {
            Destroy(go);
            return;
        }
        if (bin.free.Contains(go))
            return;
        go.SetActive(false);
        go.transform.SetParent(instance.transform, false);
        bin.free.Push(go);
    }

    private TrashManRecycleBin FindBin(GameObject prefab)
    {
        foreach (var bin in bins)
        {
            if (ReferenceEquals(bin.prefab, prefab))
                return bin;
        }
        return null;
    }
}

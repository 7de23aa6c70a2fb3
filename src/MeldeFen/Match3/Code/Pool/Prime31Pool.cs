/*
 * Pool built on TrashMan. Spawned objects are reparented under the TrashMan instance and counted
 * per prefab name so PrintAll can log the counts; despawning does not lower them. AddRecycleBin
 * records each bin in the caller's list so that ClearRecycleBins can remove the bins later.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MeldeFen.Match3.Code.Pool
{
    internal class Prime31Pool : IPool
    {
        private Dictionary<string, int> _spawned = new Dictionary<string, int>();
        public Transform Spawn(Transform prefab)
        {
            var transform = TrashMan.spawn(prefab.gameObject).transform;
            int count;
            // A name not seen before leaves count at 0, so the first spawn stores 1.
            _spawned.TryGetValue(prefab.name, out count);
            _spawned[prefab.name] = count + 1;
            transform.parent = TrashMan.instance.transform;
            return transform;
        }

        public void PrintAll()
        {
            foreach(var pair in _spawned)
            {
                Debug.Log(pair.Key + ": " + pair.Value);
            }
        }

        public void Despawn(Transform transform)
        {
            TrashMan.despawn(transform.gameObject);
        }


        public void AddRecycleBin(Transform prefab, List<TrashManRecycleBin> recycleBins, int preload)
        {
            var recycleBin = new TrashManRecycleBin
            {
                prefab = prefab.gameObject,
                instancesToPreallocate = preload <= 0 ? 5 : preload
            };
            TrashMan.manageRecycleBin(recycleBin);
            recycleBins.Add(recycleBin);
        }

        public void ClearRecycleBins(List<TrashManRecycleBin> recycleBins)
        {
            // With no TrashMan instance, the bins are left registered and the list is not cleared.
            if (!TrashMan.instance)
            {
                return;
            }

            foreach (TrashManRecycleBin binToRemove in recycleBins)
            {
                TrashMan.removeRecycleBin(binToRemove, true);
            }
        }

        public Transform Transform
        {
            get { return TrashMan.instance.transform; }
        }
    }

}

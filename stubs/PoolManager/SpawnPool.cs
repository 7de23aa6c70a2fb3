// Stand-in for PathologicalGames' SpawnPool: a real pool. Spawn reuses an inactive instance of the
// prefab or makes a new one, and parents it under the pool; Despawn deactivates the instance and keeps
// it under the pool for reuse.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public class SpawnPool : MonoBehaviour
    {
        // Filled by the scene: the name in PoolManager.Pools (the object's name when empty), and
        // the prefabs Spawn(string) finds by name.
        public string poolName = "";
        public List<Transform> prefabs = new List<Transform>();

        // Keyed by reference: Unity's == makes all destroyed objects equal.
        private readonly Dictionary<Transform, List<Transform>> despawned = new Dictionary<Transform, List<Transform>>(ReferenceEqualityComparer.Instance);
        private readonly Dictionary<Transform, Transform> prefabOfInstance = new Dictionary<Transform, Transform>(ReferenceEqualityComparer.Instance);

        private void Awake()
        {
            if (string.IsNullOrEmpty(poolName))
                poolName = name;
            PoolManager.Pools[poolName] = this;
        }

        private void OnDestroy()
        {
            SpawnPool registered;
            if (PoolManager.Pools.TryGetValue(poolName, out registered) && ReferenceEquals(registered, this))
                PoolManager.Pools.Remove(poolName);
        }

        /// <summary>
        /// An active instance of the prefab under the pool, at the world origin with no rotation.
        /// </summary>
        public Transform Spawn(Transform prefab)
        {
            List<Transform> free;
            if (!despawned.TryGetValue(prefab, out free))
            {
                free = new List<Transform>();
                despawned.Add(prefab, free);
            }
            free.RemoveAll(t => t == null);

            Transform instance;
            if (free.Count > 0)
            {
                instance = free[free.Count - 1];
                free.RemoveAt(free.Count - 1);
            }
            else
            {
                instance = Instantiate(prefab);
                instance.name = prefab.name;
                prefabOfInstance[instance] = prefab;
            }

            instance.SetParent(transform, false);
            instance.position = Vector3.zero;
            instance.rotation = Quaternion.identity;
            instance.gameObject.SetActive(true);
            return instance;
        }

        /// <summary>
        /// Spawns the prefab of this name, from the prefabs list or from those spawned before.
        /// </summary>
        public Transform Spawn(string prefabName)
        {
            foreach (var prefab in prefabs)
            {
                if (prefab != null && prefab.name == prefabName)
                    return Spawn(prefab);
            }
            foreach (var prefab in despawned.Keys)
            {
                if (prefab != null && prefab.name == prefabName)
                    return Spawn(prefab);
            }
            throw new KeyNotFoundException("SpawnPool " + poolName + " has no prefab named " + prefabName);
        }

        /// <summary>
        /// Deactivates an instance of this pool and keeps it for reuse. Anything else, or an
        /// instance already despawned, is left alone.
        /// </summary>
        public void Despawn(Transform instance)
        {
            Transform prefab;
            if (instance == null || !prefabOfInstance.TryGetValue(instance, out prefab))
                return;
            var free = despawned[prefab];
            if (free.Contains(instance))
                return;

            instance.gameObject.SetActive(false);
            instance.SetParent(transform, false);
            free.Add(instance);
        }
    }
}

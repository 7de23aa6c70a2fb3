using System.Collections.Generic;
using UnityEngine;

namespace MeldeFen.Match3.Code.Pool
{
    /// <summary>
    /// The board's object pool: prefabs are registered in recycle bins, and spawned instances go
    /// back to the pool instead of being destroyed.
    /// </summary>
    public interface IPool
    {
        Transform Spawn(Transform prefab);

        void Despawn(Transform transform);

        /// <summary>
        /// Registers prefab with preload instances and adds its bin to recycleBins, so the owner
        /// can release exactly its own bins later.
        /// </summary>
        void AddRecycleBin(Transform prefab, List<TrashManRecycleBin> recycleBins, int preload);

        void ClearRecycleBins(List<TrashManRecycleBin> recycleBins);

        /// <summary>
        /// The root that pooled instances are kept under.
        /// </summary>
        Transform Transform { get; }
    }
}

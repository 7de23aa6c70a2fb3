// Stand-in for PathologicalGames' PoolManager: the table of spawn pools by name. Pools enter it when
// they wake and leave it when destroyed; it is emptied when the engine resets.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();

        static PoolManager()
        {
            Engine.Resetting += Pools.Clear;
        }
    }
}

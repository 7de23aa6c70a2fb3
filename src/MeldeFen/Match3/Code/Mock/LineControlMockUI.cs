/*
 * A MonoBehaviour that owns one EnemyWrappedItems list, refreshing it with a given set of enemies
 * and clearing it on request.
 */
using System.Collections.Generic;
using MeldeFen.M3Line.Code;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mock
{
    public class LineControlMockUI : MonoBehaviour
    {
        private readonly EnemyWrappedItems _enemyWrappedItems = new EnemyWrappedItems();

        public void UpdateEnemiesDetailsView(List<EnemyController> enemies)
        {
            _enemyWrappedItems.UpdateItems(enemies);
        }

        public void Clear()
        {
            _enemyWrappedItems.Clear();
        }
    }
}

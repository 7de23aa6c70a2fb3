using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts.Utils
{
    public static class RandomUtils
    {
        /// <summary>
        /// Picks one item with a chance proportional to its weight, so an item weighing 0 is never
        /// picked. Example: weights 60 and 10 give the first 6 times in 7. When nothing weighs
        /// anything, the result is default(T).
        /// </summary>
        public static T Random<T>(IEnumerable<T> items, Func<T, int> weight)
        {
            var list = items.ToList();
            var roll = UnityEngine.Random.Range(0, list.Sum(weight));
            foreach (var item in list)
            {
                var itemWeight = weight(item);
                if (roll < itemWeight)
                {
                    return item;
                }
                roll -= itemWeight;
            }
            return default(T);
        }
    }
}

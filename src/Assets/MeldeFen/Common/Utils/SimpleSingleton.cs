/*
 * Creates one shared T on the first read of Instance via Activator.CreateInstance, then returns
 * that same stored object on later reads.
 */
using System;

namespace Assets.MeldeFen.Common.Utils
{
    public class SimpleSingleton<T> where T: new()
    {
        protected static T instance;

        public static T Instance
        {
            get
            {
                if (SimpleSingleton<T>.instance == null)
                    SimpleSingleton<T>.instance = Activator.CreateInstance<T>();
                return SimpleSingleton<T>.instance;
            }
        }
    }
}

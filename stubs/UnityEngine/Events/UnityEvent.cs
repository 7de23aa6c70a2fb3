// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent. Nothing here clicks a Unity UI
// button, so an event keeps no listeners.
using System;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public class UnityEvent
    {
        public void AddListener(UnityAction call)
        {
        }

        public void RemoveAllListeners()
        {
        }
    }
}

// Stand-in engine internals (not a Unity type): MonoBehaviour messages found by reflection and the
// Awake/OnEnable/OnDisable/OnDestroy bookkeeping that activation, enabling and destroying drive.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        private static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> s_Cache = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        // The most derived method of that name (private and inherited ones too), fewest parameters first.
        internal static MethodInfo Find(Type type, string name)
        {
            KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
            MethodInfo found;
            if (s_Cache.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length > 1) continue;
                    if (found == null || m.GetParameters().Length < found.GetParameters().Length) found = m;
                }
            }
            s_Cache[key] = found;
            return found;
        }

        // Calls a parameterless message if the behaviour has one; exceptions are logged, as Unity does.
        internal static object Send(MonoBehaviour mb, string name)
        {
            MethodInfo m = Find(mb.GetType(), name);
            if (m == null || m.GetParameters().Length != 0) return null;
            return Call(mb, m, null);
        }

        internal static object Call(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }
    }

    internal static class Lifecycle
    {
        // While a scene builder runs no messages are sent; the loaded scene is woken as a whole afterwards,
        // as the player does once all of a scene's objects exist.
        internal static bool Deferred;

        // Runs change (which may alter activeSelf, parent or asset state) and then sends the messages
        // every object under go needs for its new activeInHierarchy.
        internal static void ChangeActivation(GameObject go, Action change)
        {
            change();
            if (Deferred) return;
            List<GameObject> tree = new List<GameObject>();
            World.CollectTree(go, tree);
            foreach (GameObject g in tree)
                Sync(g);
        }

        internal static void Sync(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb.IsAlive) SyncBehaviour(mb);
            }
        }

        private static void SyncBehaviour(MonoBehaviour mb)
        {
            if (mb.m_GameObject.activeInHierarchy)
            {
                if (!mb.m_Awoken)
                {
                    mb.m_Awoken = true;
                    Messages.Send(mb, "Awake");
                }
                if (mb.IsAlive && mb.EnabledFlag && !mb.m_OnEnabled && mb.m_GameObject.activeInHierarchy)
                {
                    mb.m_OnEnabled = true;
                    Messages.Send(mb, "OnEnable");
                }
            }
            else
            {
                Scheduler.StopCoroutines(mb);
                if (mb.m_OnEnabled)
                {
                    mb.m_OnEnabled = false;
                    Messages.Send(mb, "OnDisable");
                }
            }
        }

        internal static void ComponentAdded(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && !Deferred) SyncBehaviour(mb);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb == null || !mb.m_Awoken || !mb.IsAlive) return;
            if (mb.EnabledFlag && !mb.m_OnEnabled && mb.m_GameObject.activeInHierarchy)
            {
                mb.m_OnEnabled = true;
                Messages.Send(mb, "OnEnable");
            }
            else if (!mb.EnabledFlag && mb.m_OnEnabled)
            {
                mb.m_OnEnabled = false;
                Messages.Send(mb, "OnDisable");
            }
        }

        internal static void DestroyGameObject(GameObject go)
        {
            List<GameObject> tree = new List<GameObject>();
            World.CollectTree(go, tree);
            foreach (GameObject g in tree)
                foreach (Component c in g.m_Components.ToArray())
                    Disable(c as MonoBehaviour);
            foreach (GameObject g in tree)
                foreach (Component c in g.m_Components.ToArray())
                    SendDestroy(c as MonoBehaviour);
            if (!go.IsAlive) return;
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.m_Components.ToArray())
                    Kill(c);
                g.m_Destroyed = true;
            }
            go.transform.Detach();
        }

        internal static void DestroyComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            Disable(mb);
            SendDestroy(mb);
            if (!c.IsAlive) return;
            Kill(c);
            c.m_GameObject.m_Components.Remove(c);
        }

        private static void Disable(MonoBehaviour mb)
        {
            if (mb == null || !mb.m_OnEnabled) return;
            mb.m_OnEnabled = false;
            Messages.Send(mb, "OnDisable");
        }

        private static void SendDestroy(MonoBehaviour mb)
        {
            if (mb == null || !mb.m_Awoken || mb.m_DestroySent) return;
            mb.m_DestroySent = true;
            Messages.Send(mb, "OnDestroy");
        }

        private static void Kill(Component c)
        {
            if (c.m_Destroyed) return;
            c.m_Destroyed = true;
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                Scheduler.StopCoroutines(mb);
                Scheduler.CancelInvokes(mb);
                World.Behaviours.Remove(mb);
            }
        }
    }
}

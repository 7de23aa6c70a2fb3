// Stand-in engine internals (not a Unity type): the scene's objects, destroy queue and lookups.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class World
    {
        private static readonly List<GameObject> s_Roots = new List<GameObject>(); // scene, kept and asset roots
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        private static readonly List<Object> s_PendingDestroy = new List<Object>();

        internal static void AddRoot(GameObject go)
        {
            // The Contains check keeps a root from being listed twice when AddRoot is called again
            // for it.
            if (!s_Roots.Contains(go)) s_Roots.Add(go);
        }

        internal static void RemoveRoot(GameObject go)
        {
            s_Roots.Remove(go);
        }

        // Live roots in the scene (DontDestroyOnLoad ones included), not assets.
        internal static IEnumerable<GameObject> SceneRoots()
        {
            foreach (GameObject go in s_Roots.ToArray())
                if (go.IsAlive && !go.m_IsAssetRoot) yield return go;
        }

        // Every live scene object, depth first, active or not.
        internal static IEnumerable<GameObject> AllSceneObjects()
        {
            List<GameObject> all = new List<GameObject>();
            foreach (GameObject root in SceneRoots())
                CollectTree(root, all);
            return all;
        }

        internal static void CollectTree(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go.transform.Children)
                CollectTree(child.gameObject, into);
        }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (GameObject go in AllSceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.m_Components.ToArray())
                    if (c.IsAlive && type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static void ComponentCreated(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null) Behaviours.Add(mb);
        }

        internal static void MakeAsset(GameObject go)
        {
            Lifecycle.ChangeActivation(go, () =>
            {
                go.transform.SetParentCore(null, true);
                go.m_IsAssetRoot = true;
            });
        }

        // ---- destroy ----

        internal static void ScheduleDestroy(Object obj)
        {
            s_PendingDestroy.Add(obj);
        }

        // End of frame; what these destroys schedule waits for the next frame.
        internal static void ProcessDestroys()
        {
            Object[] due = s_PendingDestroy.ToArray();
            s_PendingDestroy.Clear();
            foreach (Object o in due)
                DestroyNow(o);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj.IsAlive) return;
            GameObject go = obj as GameObject;
            Component c = obj as Component;
            if (go != null) Lifecycle.DestroyGameObject(go);
            else if (c is Transform) Debug.LogError("Destroy: a Transform goes only with its GameObject.");
            else if (c != null) Lifecycle.DestroyComponent(c);
            else obj.m_Destroyed = true;
        }

        // Scene load: every root that is neither kept nor an asset goes.
        internal static void DestroySceneRoots()
        {
            foreach (GameObject go in SceneRoots())
                if (!go.m_DontDestroyOnLoad) DestroyNow(go);
        }

        // A fresh world: everything is marked destroyed, no messages are sent.
        internal static void Clear()
        {
            foreach (GameObject root in s_Roots.ToArray())
            {
                List<GameObject> all = new List<GameObject>();
                CollectTree(root, all);
                foreach (GameObject go in all)
                {
                    foreach (Component c in go.m_Components)
                        c.m_Destroyed = true;
                    go.m_Destroyed = true;
                }
            }
            s_Roots.Clear();
            Behaviours.Clear();
            s_PendingDestroy.Clear();
        }

        internal static IEnumerable<GameObject> RootsForHost()
        {
            return new List<GameObject>(SceneRoots());
        }
    }
}

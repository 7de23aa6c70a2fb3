/*
 * Gives each subclass a lazily found singleton through the static Instance property. The first
 * read looks for an existing object of type T in the scene. Failing that, it loads a Resources
 * prefab named after the type, instantiates it and takes its T component. Since _instance is a
 * static field of a generic class, each T keeps its own cached instance.
 */
using UnityEngine;

namespace Tree.Nodes
{
    public abstract class AbstractTreeNode<T> : MonoBehaviour where T : MonoBehaviour
    {
        public Transform Prefab;
        private static T _instance;

        public static T Instance
        {
            get {
                if (_instance == null)
                {
                    string className = typeof(T).Name;
                    _instance = FindObjectOfType(typeof(T)) as T;
                    if (_instance == null)
                    {
                        string monoName = "[" + className + "]*mono";

                        Object prefab = null;
                        string status = string.Empty;
                        if (prefab == null)
                        {
                            prefab = Resources.Load(className);
                            status = "default";
                        }
                        // Returns null and leaves the cache empty when no prefab loads or the
                        // instance lacks a T component, so the next read tries again.
                        if (prefab == null)
                        {
                            Debug.LogError("No such view in Resources directory: " + className);
                            return null;
                        }
                        GameObject view = (GameObject)Instantiate(prefab);
                        view.name = monoName;
                        _instance = view.GetComponent<T>();
                        if (_instance == null)
                        {
                            Debug.LogError("No ViewHandler component attached to the view: " + className );
                            return null;
                        }
                    }
                }
                return _instance;
            }
        }
    }
}

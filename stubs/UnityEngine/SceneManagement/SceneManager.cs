// Stand-in for Unity's SceneManager, Scene and LoadSceneMode: a load is applied at the start of the next
// frame: every root not kept by DontDestroyOnLoad is destroyed, the builder the host registered under the
// name (Engine.RegisterScene) runs (no messages while it runs; then Awake/OnEnable for the whole scene), then
// sceneLoaded is raised.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        private readonly string m_Name;

        internal Scene(string name)
        {
            m_Name = name;
        }

        public string name { get { return m_Name; } }
    }

    public enum LoadSceneMode
    {
        Single
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();
        private static string s_Active = "";
        private static string s_Pending;
        private static AsyncOperation s_PendingOperation;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene()
        {
            return new Scene(s_Active);
        }

        public static void LoadScene(string sceneName)
        {
            LoadSceneAsync(sceneName);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!Builders.ContainsKey(sceneName))
            {
                Debug.LogError("LoadScene: the host has no scene called " + sceneName + ".");
                return null;
            }
            s_Pending = sceneName;
            s_PendingOperation = new AsyncOperation();
            return s_PendingOperation;
        }

        internal static bool LoadPending
        {
            get { return s_Pending != null; }
        }

        // At the start of a frame: the pending load.
        internal static void ApplyPending()
        {
            if (s_Pending == null) return;
            string name = s_Pending;
            AsyncOperation op = s_PendingOperation;
            s_Pending = null;
            s_PendingOperation = null;
            World.DestroySceneRoots();
            s_Active = name;
            Lifecycle.Deferred = true;
            try
            {
                Builders[name]();
            }
            finally
            {
                Lifecycle.Deferred = false;
            }
            foreach (GameObject root in World.SceneRoots())
                Lifecycle.ChangeActivation(root, () => { });
            op.Finish();
            UnityAction<Scene, LoadSceneMode> handler = sceneLoaded;
            if (handler != null) handler(new Scene(name), LoadSceneMode.Single);
        }

        internal static void Reset()
        {
            Builders.Clear();
            s_Active = "";
            s_Pending = null;
            s_PendingOperation = null;
            sceneLoaded = null;
        }
    }
}

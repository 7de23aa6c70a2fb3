// Stand-in-only type (not part of Unity): the hooks the host, the tests and the other stand-ins use to
// drive the simulated player: reset the world, run frames, register scenes and prefabs, feed input.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly List<Func<bool>> s_IdleChecks = new List<Func<bool>>();

        public static event Action Resetting;
        public static event Action TweenUpdate;

        // A fresh world: destroys all objects, clears scenes, prefabs, input, time = 0; raises Resetting.
        public static void Reset(string dataPath, string persistentDataPath, bool isEditor)
        {
            World.Clear();
            Scheduler.Clear();
            SceneManager.Reset();
            Resources.Prefabs.Clear();
            Input.Clear();
            Time.Reset();
            Random.InitState(0);
            Screen.SetResolution(768, 1024, false);
            Application.Reset(dataPath, persistentDataPath, isEditor);
            PlayerPrefs.Forget();
            AudioListener.volume = 1f;
            Action handler = Resetting;
            if (handler != null) handler();
        }

        // One frame: a pending scene load, pending Starts, FixedUpdate, Update, coroutines and invokes, work
        // posted to the main thread, the tween update, LateUpdate, pending destroys.
        public static void Frame()
        {
            SceneManager.ApplyPending();
            Time.frameCount++;
            Time.time += Time.deltaTime;

            RunStarts();
            while (Time.fixedDeltaTime > 0f && Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                SendToStarted("FixedUpdate");
            }
            SendToStarted("Update");
            Scheduler.RunCoroutines();
            Scheduler.RunInvokes();
            Scheduler.RunPosted();
            Action tween = TweenUpdate;
            if (tween != null) tween();
            SendToStarted("LateUpdate");
            World.ProcessDestroys();
            Input.EndFrame();
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++) Frame();
        }

        // Frames until condition holds (checked before each frame); false if it never did within maxFrames.
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Frame();
            }
            return condition();
        }

        public static bool IsIdle
        {
            get
            {
                if (Scheduler.HasWork || SceneManager.LoadPending) return false;
                foreach (Func<bool> check in s_IdleChecks)
                    if (!check()) return false;
                return true;
            }
        }

        public static List<Func<bool>> IdleChecks { get { return s_IdleChecks; } }

        public static void RegisterScene(string name, Action build)
        {
            SceneManager.Builders[name] = build;
        }

        // Resources.Load finds it; a GameObject (or a component's GameObject) becomes an asset.
        public static void RegisterPrefab(string path, Object prefab)
        {
            GameObject go = prefab as GameObject;
            if (go == null && prefab is Component) go = ((Component)prefab).gameObject;
            if (go != null) MakeAsset(go);
            Resources.Prefabs[path] = prefab;
        }

        // Takes go and its children out of the scene: not updated, not found, not destroyed by scene loads.
        public static void MakeAsset(GameObject go)
        {
            World.MakeAsset(go);
        }

        public static bool QuitRequested { get { return Application.QuitRequested; } }
        public static string LastOpenedUrl { get { return Application.LastOpenedUrl; } }

        public static void SetMouse(float x, float y)
        {
            Input.s_MousePosition = new Vector3(x, y, 0f);
        }

        public static void SetMouseButton(int button, bool down)
        {
            if (Input.s_Mouse[button] == down) return;
            Input.s_Mouse[button] = down;
            if (down) Input.s_MouseDown[button] = true;
        }

        public static void PressKey(KeyCode key)
        {
            Input.s_Down.Add(key);
            Input.s_Pressed.Add(key);
        }

        public static void SetScroll(float delta)
        {
            Input.s_Scroll = delta;
        }

        public static IEnumerable<GameObject> Roots { get { return World.RootsForHost(); } }

        private static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in World.Behaviours.ToArray())
                {
                    if (mb.m_Started || !mb.m_Awoken || !mb.IsAlive || !mb.isActiveAndEnabled) continue;
                    mb.m_Started = true;
                    any = true;
                    System.Collections.IEnumerator routine = Messages.Send(mb, "Start") as System.Collections.IEnumerator;
                    if (routine != null && mb.IsAlive && mb.gameObject.activeInHierarchy) mb.StartCoroutine(routine);
                }
                if (!any) return;
            }
        }

        private static void SendToStarted(string message)
        {
            foreach (MonoBehaviour mb in World.Behaviours.ToArray())
                if (mb.m_Started && mb.IsAlive && mb.isActiveAndEnabled) Messages.Send(mb, message);
        }
    }
}

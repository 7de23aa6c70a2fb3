// The scene files' part: registers one builder per scene with the engine stand-in. The player start
// registers the game's scenes; the editor start only the designers' scenes.
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        public const string M3EditorScene = "M3EditorScene";
        public const string M3LineEditorScene = "M3LineEditorScene";
        public const string HopoverEditorScene = "HopoverEditorScene";

        /// <summary>The prefabs that every scene may load through Resources.</summary>
        public static void RegisterPrefabs()
        {
            Engine.RegisterPrefab("Core/BlackView", Sprite("BlackView", "black"));
        }

        /// <summary>An object with a tk2d sprite: the blank placeholder art, a sprite name only.</summary>
        public static GameObject Sprite(string name, string sprite, Transform parent = null)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            go.AddComponent<tk2dSprite>().SetSprite(sprite);
            return go;
        }

        public static void RegisterPlayer()
        {
            Engine.RegisterScene("TreeScene", TreeScene);
            Engine.RegisterScene("SettingsScene", SettingsScene);
            Engine.RegisterScene("HopoverLevelsScene", HopoverLevelsScene);
            Engine.RegisterScene("HopoverScene", HopoverScene);
            Engine.RegisterScene("M3Scene", M3Scene);
        }

        public static void RegisterEditor()
        {
            Engine.RegisterScene(M3EditorScene, M3Editor);
            Engine.RegisterScene(M3LineEditorScene, M3LineEditor);
            Engine.RegisterScene(HopoverEditorScene, HopoverEditor);
        }
    }
}

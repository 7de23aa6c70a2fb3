// Builder of the HopoverEditor scene: creates what the scene file would hold.
using Assets.Scripts;
using Tree.Nodes;
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// The HopOver board with the designers' mouse handler (Settings.isEditor), their buttons, and the
        /// tree floors' bad prefabs that rebuilding the index counts.
        /// </summary>
        static void HopoverEditor()
        {
            Settings.Instance.isEditor = true;
            HopoverScene();
            new GameObject("HopoverEditorButtons").AddComponent<HopoverEditorButtons>();
            foreach (var floor in RoomHanlder.FLOORS)
            {
                var node = Prefab(floor + "BadMechanicNode");
                var objects = Path(Prefab(floor + "Bad").transform, "Objects");
                for (int i = 1; i <= 4; i++) Sprite(i + "_Bad", i + "_Bad", objects);
                var type = typeof(AttickBadMechanicNode).Assembly.GetType("Tree.Nodes." + node.name);
                type.GetField("Prefab").SetValue(node.AddComponent(type), objects.parent);
                Engine.RegisterPrefab(node.name, node);
            }
        }
    }

    /// <summary>The Unity editor's inspector buttons on the HopOver board, as keys: S saves the level, F finds its solutions, I rebuilds the index.</summary>
    public class HopoverEditorButtons : MonoBehaviour
    {
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.S)) InputController.Instance.SavePuzzle();
            if (Input.GetKeyDown(KeyCode.F)) InputController.Instance.FindSolutions();
            if (Input.GetKeyDown(KeyCode.I)) InputController.UpdateIndex();
        }
    }
}

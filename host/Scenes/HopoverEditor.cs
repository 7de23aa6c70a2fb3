// Builder of the HopoverEditor scene: creates what the scene file would hold.
using Assets.Scripts;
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
            TreeNodes();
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

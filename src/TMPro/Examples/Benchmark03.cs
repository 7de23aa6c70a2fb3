/*
 * Spawns NumberOfNPC yellow "@" labels at the world origin in Start. SpawnType picks TextMeshPro
 * when it is 0 and the legacy TextMesh using TheFont for any other value. All objects share one
 * position, so they overlap.
 */
using UnityEngine;

namespace TMPro.Examples
{
    public class Benchmark03 : MonoBehaviour
    {
        /// <summary>
        /// 0 selects TextMeshPro; any other value selects TextMesh and requires TheFont to be
        /// assigned.
        /// </summary>
        public int SpawnType = 0;
        public Font TheFont;
        public int NumberOfNPC = 12;


        private void Awake() {}


        // Use this for initialization
        private void Start()
        {
            for (int i = 0; i < NumberOfNPC; i++)
            {
                if (SpawnType == 0)
                {
                    GameObject go = new GameObject();
                    go.transform.position = new Vector3(0, 0, 0);

                    TextMeshPro text = go.AddComponent<TextMeshPro>();
                    text.alignment = TextAlignmentOptions.Center;
                    text.fontSize = 96;
                    text.text = "@";
                    text.color = new Color32(255, 255, 0, 255);
                }
                else
                {
                    GameObject go = new GameObject();
                    go.transform.position = new Vector3(0, 0, 0);

                    TextMesh text = go.AddComponent<TextMesh>();
                    // TextMesh draws with the renderer's material, so it is set to the font's own
                    // material before the font is assigned.
                    text.GetComponent<Renderer>().sharedMaterial = TheFont.material;
                    text.font = TheFont;
                    text.anchor = TextAnchor.MiddleCenter;
                    text.fontSize = 96;
                    text.color = new Color32(255, 255, 0, 255);
                    text.text = "@";
                }
            }
        }
    }
}

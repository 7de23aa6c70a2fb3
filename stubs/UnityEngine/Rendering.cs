// Stand-in for Unity's rendering types: Renderer, MeshRenderer, TrailRenderer, Material, Shader, Texture
// and Font keep their state and draw nothing.
namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material m_Material;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public Material sharedMaterial
        {
            get { return m_Material; }
            set { m_Material = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class TrailRenderer : Renderer
    {
        // Removes the trail's points; the stand-in keeps no points.
        public void Clear()
        {
        }
    }

    public sealed class Shader : Object
    {
        private Shader()
        {
        }
    }

    public class Material : Object
    {
        public Material(Shader shader)
        {
            name = shader != null ? shader.name : "";
        }

        public Vector2 mainTextureOffset { get; set; }
    }

    public class Texture : Object
    {
    }

    public sealed class Font : Object
    {
        public Material material { get; set; }
    }
}

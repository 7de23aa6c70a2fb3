// Stand-in for Unity's RectTransform: a Transform with a size (sizeDelta); no layout is computed.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        [SerializeField] private Vector2 m_SizeDelta;

        private RectTransform()
        {
        }

        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
    }
}

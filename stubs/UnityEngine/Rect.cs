// Stand-in for Unity's Rect: an axis-aligned 2D rectangle value (left and bottom edges, width and height).
namespace UnityEngine
{
    /// <summary>
    /// Immutable here, unlike Unity's Rect, whose x, y, width and height can be set.
    /// </summary>
    public struct Rect
    {
        private readonly float m_Left;
        private readonly float m_Bottom;
        private readonly float m_Width;
        private readonly float m_Height;

        public Rect(float x, float y, float width, float height)
        {
            m_Left = x;
            m_Bottom = y;
            m_Width = width;
            m_Height = height;
        }

        public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax)
        {
            return new Rect(xmin, ymin, xmax - xmin, ymax - ymin);
        }

        public Vector2 center { get { return new Vector2(m_Left + m_Width / 2f, m_Bottom + m_Height / 2f); } }
        public float xMin { get { return m_Left; } }
        public float xMax { get { return m_Left + m_Width; } }
        public float yMax { get { return m_Bottom + m_Height; } }
    }
}

// Stand-in for Unity's Bounds: an axis-aligned box value; only its size is read, so the centre is not kept.
namespace UnityEngine
{
    public struct Bounds
    {
        private readonly Vector3 m_Size;

        public Bounds(Vector3 center, Vector3 size)
        {
            m_Size = size;
        }

        public Vector3 size { get { return m_Size; } }
    }
}

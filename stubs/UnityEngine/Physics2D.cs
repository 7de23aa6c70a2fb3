// Stand-in for Unity's colliders and Physics2D: 2D colliders have a world-space shape, and OverlapPoint tests
// a point against the active, enabled ones on the masked layers. The 3D BoxCollider keeps `enabled` only.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        [SerializeField] private Vector2 m_Offset;

        public Vector2 offset { get { return m_Offset; } set { m_Offset = value; } }

        internal virtual bool OverlapPoint(Vector2 point)
        {
            return false;
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        [SerializeField] private Vector2 m_Size = Vector2.one;

        public Vector2 size { get { return m_Size; } set { m_Size = value; } }

        // The point in the box's own space is inside the box (so rotation and scale count).
        internal override bool OverlapPoint(Vector2 point)
        {
            Vector3 local = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
            Vector2 d = (Vector2)local - offset;
            return Mathf.Abs(d.x) <= m_Size.x / 2f && Mathf.Abs(d.y) <= m_Size.y / 2f;
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        [SerializeField] private float m_Radius = 0.5f;

        public float radius { get { return m_Radius; } set { m_Radius = value; } }

        // Unity scales the radius by the larger of the X and Y scales.
        internal override bool OverlapPoint(Vector2 point)
        {
            Vector3 scale = transform.lossyScale;
            float r = m_Radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y));
            Vector2 centre = transform.TransformPoint(offset);
            return Vector2.Distance(centre, point) <= r;
        }
    }

    public class Collider : Component
    {
        [SerializeField] private bool m_Enabled = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
    }

    public sealed class BoxCollider : Collider
    {
    }

    public static class Physics2D
    {
        // The collider at point on a layer in layerMask; with several, the one nearest the camera (lowest z).
        public static Collider2D OverlapPoint(Vector2 point, int layerMask)
        {
            Collider2D best = null;
            foreach (Object o in World.FindObjects(typeof(Collider2D)))
            {
                Collider2D c = (Collider2D)o;
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0 || !c.OverlapPoint(point)) continue;
                if (best == null || c.transform.position.z < best.transform.position.z) best = c;
            }
            return best;
        }
    }
}

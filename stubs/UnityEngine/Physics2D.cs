// Stand-in for Unity's colliders and Physics2D: 2D colliders have a world-space shape (the game never sizes
// one, so a box is one unit square and a circle one unit across, around the object's origin, in its own
// space), and OverlapPoint tests a point against the active, enabled ones on the masked layers. The 3D
// BoxCollider keeps `enabled` only.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        internal virtual bool OverlapPoint(Vector2 point)
        {
            return false;
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        // The point in the box's own space is inside the box (so rotation and scale count).
        internal override bool OverlapPoint(Vector2 point)
        {
            Vector3 local = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
            return Mathf.Abs(local.x) <= 0.5f && Mathf.Abs(local.y) <= 0.5f;
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        // The radius scales with the larger of the X and Y scales.
        internal override bool OverlapPoint(Vector2 point)
        {
            Vector3 scale = transform.lossyScale;
            float r = 0.5f * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y));
            return Vector2.Distance(transform.position, point) <= r;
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

// Stand-in for 2D Toolkit's tk2dUILayout: a UI box given by two corners in local space.
using UnityEngine;

public class tk2dUILayout : MonoBehaviour
{
    public Vector3 bMin = new Vector3(0, -1, 0);
    public Vector3 bMax = new Vector3(1, 0, 0);

    public Vector3 GetMinBounds()
    {
        return Vector3.Min(bMin, bMax);
    }

    public Vector3 GetMaxBounds()
    {
        return Vector3.Max(bMin, bMax);
    }
}

// Stand-in for 2D Toolkit's tk2dCameraAnchor: an object pinned to a point of a camera's view; it keeps
// the camera it anchors to.
using UnityEngine;

public class tk2dCameraAnchor : MonoBehaviour
{
    [SerializeField] private Camera anchorCamera;

    public Camera AnchorCamera
    {
        get { return anchorCamera; }
        set { anchorCamera = value; }
    }
}

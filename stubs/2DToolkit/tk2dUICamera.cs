// Stand-in for 2D Toolkit's tk2dUICamera: marks a camera that UI touches go through, with the layer
// mask of the UI items it sees.
using UnityEngine;

public class tk2dUICamera : MonoBehaviour
{
    public int FilteredMask = -1;
}

// Stand-in for 2D Toolkit's tk2dUIDragItem: makes an item draggable; the game only turns it on and off.
using UnityEngine;

public class tk2dUIDragItem : MonoBehaviour
{
}

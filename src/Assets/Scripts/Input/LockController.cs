/*
 * Holds a reference to a button's text mesh and has no behaviour of its own.
 */
using UnityEngine;

namespace Assets.Scripts.Input
{
    public class LockController : MonoBehaviour
    {
        public tk2dTextMesh buttonText;
    }
}

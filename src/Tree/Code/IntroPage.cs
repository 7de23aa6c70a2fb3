/*
 * An empty MonoBehaviour for an intro page; it adds no behaviour.
 */
using TMPro;
using UnityEngine;

namespace Tree.Code
{
    public class IntroPage : MonoBehaviour
    {
    }
}

// Stand-in for 2D Toolkit's tk2dUIProgressBar: a bar that keeps its fill value between 0 and 1.
using UnityEngine;

public class tk2dUIProgressBar : MonoBehaviour
{
    [SerializeField] private float percent;

    public float Value
    {
        get { return percent; }
        set { percent = Mathf.Clamp01(value); }
    }
}

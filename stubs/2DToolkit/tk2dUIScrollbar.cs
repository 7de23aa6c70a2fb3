// Stand-in for 2D Toolkit's tk2dUIScrollbar: keeps a value between 0 and 1 and raises OnScroll when it
// changes.
using System;
using UnityEngine;

public class tk2dUIScrollbar : MonoBehaviour
{
    public event Action<tk2dUIScrollbar> OnScroll;

    [SerializeField] private float percent;

    public float Value
    {
        get { return percent; }
        set
        {
            value = Mathf.Clamp01(value);
            if (value == percent)
                return;
            percent = value;
            if (OnScroll != null) OnScroll(this);
        }
    }
}

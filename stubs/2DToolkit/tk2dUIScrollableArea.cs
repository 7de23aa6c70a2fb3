// Stand-in for 2D Toolkit's tk2dUIScrollableArea: a window of VisibleAreaLength over content of
// ContentLength. Value (0 to 1) moves the content container: up along y, or left along x.
using UnityEngine;

public class tk2dUIScrollableArea : MonoBehaviour
{
    public enum Axes { XAxis, YAxis }

    public Axes scrollAxes = Axes.YAxis;
    public GameObject contentContainer;
    public tk2dUIItem backgroundUIItem;

    [SerializeField] private float contentLength;
    [SerializeField] private float visibleAreaLength;
    [SerializeField] private float percent;

    public float ContentLength
    {
        get { return contentLength; }
        set { contentLength = value; UpdateContentPosition(); }
    }

    public float VisibleAreaLength
    {
        get { return visibleAreaLength; }
        set { visibleAreaLength = value; UpdateContentPosition(); }
    }

    /// <summary>
    /// Scrolls even while the area is disabled; only dragging is off then.
    /// </summary>
    public float Value
    {
        get { return percent; }
        set
        {
            value = Mathf.Clamp01(value);
            if (value == percent)
                return;
            SetValueWithoutEvent(value);
            Scrolled();
        }
    }

    protected void SetValueWithoutEvent(float value)
    {
        percent = Mathf.Clamp01(value);
        UpdateContentPosition();
    }

    // Runs after Value changed.
    protected virtual void Scrolled()
    {
    }

    private void UpdateContentPosition()
    {
        if (contentContainer == null)
            return;
        var offset = percent * Mathf.Max(0, contentLength - visibleAreaLength);
        var position = contentContainer.transform.localPosition;
        if (scrollAxes == Axes.XAxis)
            position.x = -offset;
        else
            position.y = offset;
        contentContainer.transform.localPosition = position;
    }
}

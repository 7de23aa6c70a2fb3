// Stand-in for the page-by-page tk2dUIPageScrollableArea: a horizontal scroll area of totalPages
// pages, each one VisibleAreaLength wide; it raises OnScroll when it moves.
using System;

public class tk2dUIPageScrollableArea : tk2dUIScrollableArea
{
    public int totalPages = 1;

    public event Action<tk2dUIPageScrollableArea> OnScroll;

    public tk2dUIPageScrollableArea()
    {
        scrollAxes = Axes.XAxis;
    }

    /// <summary>
    /// Scrolls to the page at once and raises OnScroll.
    /// </summary>
    public void SetPage(int page)
    {
        Value = PageValue(page);
    }

    /// <summary>
    /// Jumps to the page without raising OnScroll.
    /// </summary>
    public void SetPageWithoutScroll(int page)
    {
        SetValueWithoutEvent(PageValue(page));
    }

    protected override void Scrolled()
    {
        if (OnScroll != null) OnScroll(this);
    }

    private float PageValue(int page)
    {
        return totalPages > 1 ? (float)page / (totalPages - 1) : 0;
    }
}

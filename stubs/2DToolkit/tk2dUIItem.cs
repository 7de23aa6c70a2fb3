// Stand-in for 2D Toolkit's tk2dUIItem: a touchable UI item. Instead of the UI manager's raycast, the
// host presses it with SimulateDown/SimulateUp/SimulateRelease; a click is down, up, click, release.
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
    public event Action OnDown;
    public event Action OnUp;
    public event Action OnClick;
    public event Action OnRelease;
    public event Action OnHoverOver;
    public event Action OnHoverOut;

    private bool isPressed;

    public bool IsPressed
    {
        get { return isPressed; }
    }

    /// <summary>
    /// A whole click: down, then up over the item (up, click, release).
    /// </summary>
    public void SimulateClick()
    {
        SimulateDown();
        SimulateUp();
    }

    /// <summary>
    /// Stand-in only: the touch goes down on the item. An inactive or disabled item ignores it.
    /// </summary>
    public void SimulateDown()
    {
        if (isPressed || !isActiveAndEnabled)
            return;
        isPressed = true;
        if (OnDown != null) OnDown();
    }

    /// <summary>
    /// Stand-in only: the touch lifts over the pressed item, which fires up, click and release.
    /// </summary>
    public void SimulateUp()
    {
        if (!isPressed)
            return;
        isPressed = false;
        if (OnUp != null) OnUp();
        if (OnClick != null) OnClick();
        if (OnRelease != null) OnRelease();
    }

    /// <summary>
    /// Stand-in only: the press ends away from the item, which fires release without a click.
    /// </summary>
    public void SimulateRelease()
    {
        if (!isPressed)
            return;
        isPressed = false;
        if (OnRelease != null) OnRelease();
    }
}

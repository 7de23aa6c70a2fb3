// Stand-in for 2D Toolkit's tk2dUIManager: the UI manager singleton. The host presses items directly,
// so it only answers which UI camera sees an object and cancels presses under an item.
using UnityEngine;

public class tk2dUIManager : MonoBehaviour
{
    private static tk2dUIManager instance;

    /// <summary>
    /// The manager in the scene; one is made when there is none.
    /// </summary>
    public static tk2dUIManager Instance
    {
        get
        {
            if (instance == null)
                instance = FindObjectOfType<tk2dUIManager>();
            if (instance == null)
                instance = new GameObject("tk2dUIManager").AddComponent<tk2dUIManager>();
            return instance;
        }
    }

    /// <summary>
    /// The camera of the first active tk2dUICamera whose mask holds the object's layer, else null.
    /// </summary>
    public Camera GetUICameraForControl(GameObject go)
    {
        foreach (var uiCamera in FindObjectsOfType<tk2dUICamera>())
        {
            if ((uiCamera.FilteredMask & (1 << go.layer)) != 0)
                return uiCamera.GetComponent<Camera>();
        }
        return null;
    }

    /// <summary>
    /// Items pressed below the given item lose their press without a click, as when a drag
    /// starts on a scroll area.
    /// </summary>
    public void OverrideClearAllChildrenPresses(tk2dUIItem item)
    {
        foreach (var child in item.GetComponentsInChildren<tk2dUIItem>())
        {
            if (child != item)
                child.SimulateRelease();
        }
    }
}

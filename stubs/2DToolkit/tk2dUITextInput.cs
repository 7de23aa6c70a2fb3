// Stand-in for 2D Toolkit's tk2dUITextInput: a text field that keeps its text. There is no keyboard,
// so the host or a test types by setting Text.
using UnityEngine;

public class tk2dUITextInput : MonoBehaviour
{
    [SerializeField] private string text = "";

    public string Text
    {
        get { return text; }
        set { text = value ?? ""; }
    }

    /// <summary>
    /// Gives the field the keyboard; with no keyboard there is nothing to do.
    /// </summary>
    public void SetFocus()
    {
    }
}

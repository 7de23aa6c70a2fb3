// Stand-in for 2D Toolkit's tk2dCamera: the main 2D camera with its native resolution. When it wakes
// it sets the screen to that resolution, and ScreenExtents is the screen's rectangle in world units
// (one unit a pixel, centred on the camera).
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
    private static tk2dCamera inst;

    [SerializeField] private int width = 960;
    [SerializeField] private int height = 640;

    static tk2dCamera()
    {
        Engine.Resetting += () => inst = null;
    }

    public static tk2dCamera Instance
    {
        get { return inst; }
    }

    /// <summary>
    /// Setting it on the awake camera also resizes the screen.
    /// </summary>
    public int nativeResolutionWidth
    {
        get { return width; }
        set { width = value; ApplyResolution(); }
    }

    public int nativeResolutionHeight
    {
        get { return height; }
        set { height = value; ApplyResolution(); }
    }

    public Rect ScreenExtents
    {
        get
        {
            var position = transform.position;
            return new Rect(position.x - width / 2f, position.y - height / 2f, width, height);
        }
    }

    private void Awake()
    {
        inst = this;
        ApplyResolution();
    }

    private void OnDestroy()
    {
        if (ReferenceEquals(inst, this))
            inst = null;
    }

    private void ApplyResolution()
    {
        if (ReferenceEquals(inst, this))
            Screen.SetResolution(width, height, false);
    }
}

// Stand-in for 2D Toolkit's tk2dTextMesh: keeps its text, colours and scale, and draws nothing.
using tk2dRuntime;
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour, ISpriteCollectionForceBuild
{
    [SerializeField] private string _text = "";
    [SerializeField] private Color _color = Color.white;
    [SerializeField] private Color _color2 = Color.white;
    [SerializeField] private bool _useGradient;
    [SerializeField] private Vector3 _scale = Vector3.one;

    public string text
    {
        get { return _text; }
        set { _text = value; }
    }

    public Color color
    {
        get { return _color; }
        set { _color = value; }
    }

    /// <summary>
    /// The second colour of the gradient, used when useGradient is set.
    /// </summary>
    public Color color2
    {
        get { return _color2; }
        set { _color2 = value; }
    }

    public bool useGradient
    {
        get { return _useGradient; }
        set { _useGradient = value; }
    }

    public Vector3 scale
    {
        get { return _scale; }
        set { _scale = value; }
    }

    /// <summary>
    /// In 2D Toolkit this rebuilds the mesh; here there is no mesh, and the state is already set.
    /// </summary>
    public void Commit()
    {
    }

    /// <summary>
    /// Local bounds of the text as if every glyph were one unit square times scale, centred on
    /// the object: the widest line gives the width, the line count the height.
    /// </summary>
    public Bounds GetEstimatedMeshBoundsForString(string str)
    {
        var lines = (str ?? "").Split('\n');
        int widest = 0;
        foreach (var line in lines)
            widest = Mathf.Max(widest, line.Length);
        var size = new Vector3(widest * Mathf.Abs(_scale.x), lines.Length * Mathf.Abs(_scale.y), 0);
        return new Bounds(Vector3.zero, size);
    }
}

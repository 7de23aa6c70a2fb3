// Stand-in for 2D Toolkit's tk2dBaseSprite: a sprite that keeps its collection, sprite id, colour,
// scale and flip, and draws nothing.
using tk2dRuntime;
using UnityEngine;

public abstract class tk2dBaseSprite : MonoBehaviour, ISpriteCollectionForceBuild
{
    [SerializeField] private tk2dSpriteCollectionData collection;
    [SerializeField] private int _spriteId;
    [SerializeField] private Color _color = Color.white;
    [SerializeField] private Vector3 _scale = Vector3.one;

    /// <summary>
    /// A sprite with no collection uses the shared default one. A new collection keeps the
    /// current sprite's name, under that collection's id.
    /// </summary>
    public tk2dSpriteCollectionData Collection
    {
        get { return collection != null ? collection : tk2dSpriteCollectionData.Default; }
        set
        {
            var current = CurrentSprite;
            collection = value;
            if (current != null)
                _spriteId = Collection.GetSpriteIdByName(current.name, 0);
        }
    }

    /// <summary>
    /// The definition of the current sprite, null while no sprite was set.
    /// </summary>
    public tk2dSpriteDefinition CurrentSprite
    {
        get { return Collection.GetDefinition(_spriteId); }
    }

    public Color color
    {
        get { return _color; }
        set { _color = value; }
    }

    public Vector3 scale
    {
        get { return _scale; }
        set { _scale = value; }
    }

    /// <summary>
    /// As in 2D Toolkit, a flip is a negative x scale.
    /// </summary>
    public bool FlipX
    {
        get { return _scale.x < 0; }
        set { _scale.x = value ? -Mathf.Abs(_scale.x) : Mathf.Abs(_scale.x); }
    }

    public int GetSpriteIdByName(string name)
    {
        return Collection.GetSpriteIdByName(name, 0);
    }

    public void SetSprite(int newSpriteId)
    {
        _spriteId = newSpriteId;
    }

    public bool SetSprite(string spriteName)
    {
        return SetSprite(Collection, spriteName);
    }

    public bool SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
    {
        collection = newCollection;
        _spriteId = Collection.GetSpriteIdByName(spriteName, 0);
        return true;
    }
}

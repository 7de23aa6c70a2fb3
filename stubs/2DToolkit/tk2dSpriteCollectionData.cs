// Stand-in for 2D Toolkit's tk2dSpriteCollectionData and tk2dSpriteDefinition: a table of sprite
// names and ids. There is no art, so the table grows as names are asked for, and a name keeps its id.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteCollectionData : Object
{
    // The collection sprites use until they are given one.
    internal static readonly tk2dSpriteCollectionData Default = new tk2dSpriteCollectionData { name = "Default" };

    private readonly List<tk2dSpriteDefinition> definitions = new List<tk2dSpriteDefinition>();

    /// <summary>
    /// The id of the sprite with this name; an unknown name is added. Only a null or empty name
    /// gives defaultValue.
    /// </summary>
    public int GetSpriteIdByName(string name, int defaultValue)
    {
        if (string.IsNullOrEmpty(name))
            return defaultValue;

        for (int i = 0; i < definitions.Count; i++)
        {
            if (definitions[i].name == name)
                return i;
        }
        definitions.Add(new tk2dSpriteDefinition { name = name });
        return definitions.Count - 1;
    }

    // The definition with this id, or null when the id is not in the table.
    internal tk2dSpriteDefinition GetDefinition(int id)
    {
        return id >= 0 && id < definitions.Count ? definitions[id] : null;
    }
}

public class tk2dSpriteDefinition
{
    public string name;
    // Centre and size of the untrimmed sprite; the placeholder art is a blank 100x100 pixel square.
    public Vector3[] untrimmedBoundsData = { Vector3.zero, new Vector3(100f, 100f, 0f) };
}

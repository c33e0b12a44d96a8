// Stand-in for 2D Toolkit (tk2d): the sprite collection, one global table of sprite names and ids that the host supplies.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Sprite names the host registers; a sprite's id is its registration order, starting at 0.
/// Every sprite is a unit sprite (1 x 1 world units, centred), since no art is loaded.</summary>
internal static class tk2dSpriteCollectionData
{
    private static readonly List<tk2dSpriteDefinition> definitions = new List<tk2dSpriteDefinition>();
    private static readonly Dictionary<string, int> ids = new Dictionary<string, int>(StringComparer.Ordinal);

    /// <summary>Adds the names not known yet; a known name keeps its id.</summary>
    internal static void Register(params string[] spriteNames)
    {
        foreach (string spriteName in spriteNames)
        {
            if (string.IsNullOrEmpty(spriteName) || ids.ContainsKey(spriteName)) continue;
            ids[spriteName] = definitions.Count;
            definitions.Add(new tk2dSpriteDefinition(spriteName));
        }
    }

    internal static void Clear()
    {
        definitions.Clear();
        ids.Clear();
    }

    internal static int Count { get { return definitions.Count; } }

    internal static bool TryGetId(string spriteName, out int id)
    {
        id = -1;
        return spriteName != null && ids.TryGetValue(spriteName, out id);
    }

    /// <summary>The definition with that id, or null when no sprite has it.</summary>
    internal static tk2dSpriteDefinition Get(int id)
    {
        return id >= 0 && id < definitions.Count ? definitions[id] : null;
    }
}

/// <summary>A sprite of the collection: its name and its untrimmed bounds {center, size} in local units.</summary>
public class tk2dSpriteDefinition
{
    public string name;
    public Vector3[] untrimmedBoundsData;

    internal tk2dSpriteDefinition(string name)
    {
        this.name = name;
        untrimmedBoundsData = new Vector3[] { Vector3.zero, new Vector3(1f, 1f, 0f) };
    }
}

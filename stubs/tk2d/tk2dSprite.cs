// Stand-in for 2D Toolkit (tk2d): the sprite kinds (plain, sliced, clipped, tiled).
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class tk2dSprite : tk2dBaseSprite
{
}

/// <summary>A nine-sliced sprite drawn at a size of its own: dimensions in collection units
/// (one unit = one world unit here), times scale.</summary>
[RequireComponent(typeof(MeshRenderer))]
public class tk2dSlicedSprite : tk2dBaseSprite
{
    [SerializeField] private Vector2 _dimensions = new Vector2(1f, 1f);

    public Vector2 dimensions
    {
        get { return _dimensions; }
        set
        {
            _dimensions = value;
            Build();
        }
    }

    internal override Bounds ComputeLocalBounds()
    {
        Vector3 size = new Vector3(_dimensions.x * scale.x, _dimensions.y * scale.y, 0f);
        return new Bounds(Vector3.zero, Abs(size));
    }
}

/// <summary>A sprite showing only the rectangle from its lower left corner to clipTopRight, both as
/// fractions (0..1) of the whole sprite. GetBounds stays the whole, unclipped sprite.</summary>
[RequireComponent(typeof(MeshRenderer))]
public class tk2dClippedSprite : tk2dBaseSprite
{
    [SerializeField] private Vector2 _clipTopRight = new Vector2(1f, 1f);

    public Vector2 clipTopRight
    {
        get { return _clipTopRight; }
        set { _clipTopRight = value; }
    }
}

/// <summary>A sprite repeated over its area; drawn as the plain sprite here.</summary>
[RequireComponent(typeof(MeshRenderer))]
public class tk2dTiledSprite : tk2dBaseSprite
{
}

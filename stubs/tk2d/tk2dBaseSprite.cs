// Stand-in for 2D Toolkit (tk2d): tk2dBaseSprite, a sprite from the collection with its colour and scale.
using System;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class tk2dBaseSprite : MonoBehaviour
{
    [SerializeField] private int _spriteId;
    [SerializeField] private Color _color = Color.white;
    [SerializeField] private Vector3 _scale = Vector3.one;

    public event Action<tk2dBaseSprite> SpriteChanged;

    public Color color
    {
        get { return _color; }
        set { _color = value; }
    }

    public Vector3 scale
    {
        get { return _scale; }
        set
        {
            _scale = value;
            Build();
        }
    }

    public int spriteId
    {
        get { return _spriteId; }
        set { SetSprite(value); }
    }

    /// <summary>The definition of the shown sprite; null while the id names no registered sprite.</summary>
    public tk2dSpriteDefinition CurrentSprite { get { return tk2dSpriteCollectionData.Get(_spriteId); } }

    public tk2dSpriteDefinition GetCurrentSpriteDef()
    {
        return CurrentSprite;
    }

    public void SetSprite(int newSpriteId)
    {
        if (tk2dSpriteCollectionData.Get(newSpriteId) == null)
        {
            Debug.LogError("tk2dBaseSprite " + name + ": no sprite with id " + newSpriteId + " in the collection");
            return;
        }
        if (newSpriteId == _spriteId) return;
        _spriteId = newSpriteId;
        Build();
        if (SpriteChanged != null) SpriteChanged(this);
    }

    /// <summary>Shows the named sprite; an unknown name is logged and the old sprite stays.</summary>
    public bool SetSprite(string spriteName)
    {
        int id;
        if (!tk2dSpriteCollectionData.TryGetId(spriteName, out id))
        {
            Debug.LogError("tk2dBaseSprite " + name + ": no sprite named \"" + spriteName + "\" in the collection");
            return false;
        }
        SetSprite(id);
        return true;
    }

    /// <summary>The id of the named sprite, 0 when the collection has no such name.</summary>
    public int GetSpriteIdByName(string name)
    {
        int id;
        return tk2dSpriteCollectionData.TryGetId(name, out id) ? id : 0;
    }

    /// <summary>Local bounds of the sprite's mesh: the definition's untrimmed bounds times scale.</summary>
    public Bounds GetBounds()
    {
        return ComputeLocalBounds();
    }

    /// <summary>Rebuilds the mesh: the MeshRenderer's local bounds follow the sprite's.</summary>
    public virtual void Build()
    {
        MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
        if (meshRenderer != null) meshRenderer.localBounds = ComputeLocalBounds();
    }

    internal virtual Bounds ComputeLocalBounds()
    {
        tk2dSpriteDefinition def = CurrentSprite;
        Vector3 center = def != null ? def.untrimmedBoundsData[0] : Vector3.zero;
        Vector3 size = def != null ? def.untrimmedBoundsData[1] : new Vector3(1f, 1f, 0f);
        return new Bounds(Vector3.Scale(center, _scale), Abs(Vector3.Scale(size, _scale)));
    }

    internal static Vector3 Abs(Vector3 v)
    {
        return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z));
    }

    private void Awake()
    {
        Build();
    }
}

// Stand-in for 2D Toolkit (tk2d): tk2dTextMesh, a line of text in a bitmap font, and tk2dFontData.
using UnityEngine;

/// <summary>Text with colour, scale and font. The mesh is rebuilt as soon as a value changes, so
/// Commit only forces that rebuild: glyphs are one world unit per character and line, times scale,
/// centred on the object.</summary>
[RequireComponent(typeof(MeshRenderer))]
public class tk2dTextMesh : MonoBehaviour
{
    [SerializeField] private string _text = "";
    [SerializeField] private Color _color = Color.white;
    [SerializeField] private Vector3 _scale = Vector3.one;
    [SerializeField] private tk2dFontData _font;

    public string text
    {
        get { return _text; }
        set
        {
            _text = value ?? "";
            Commit();
        }
    }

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
            Commit();
        }
    }

    public tk2dFontData font
    {
        get { return _font; }
        set
        {
            _font = value;
            Commit();
        }
    }

    public void Commit()
    {
        MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
        if (meshRenderer == null) return;
        string[] lines = _text.Split('\n');
        int columns = 0;
        foreach (string line in lines) columns = System.Math.Max(columns, line.Length);
        Vector3 size = new Vector3(columns * _scale.x, lines.Length * _scale.y, 0f);
        meshRenderer.localBounds = new Bounds(Vector3.zero, tk2dBaseSprite.Abs(size));
    }

    private void Awake()
    {
        Commit();
    }
}

/// <summary>A font asset that text meshes point at; it holds no glyph data here.</summary>
public class tk2dFontData : MonoBehaviour
{
}

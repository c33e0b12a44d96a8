// Stand-in for Light2D (2D lights): Light2D keeps a light's colour, radius and kind; nothing is lit.
using UnityEngine;

public enum ELight
{
    Point
}

public class Light2D : MonoBehaviour
{
    [SerializeField] private Color _lightColor = Color.white;
    [SerializeField] private float _lightRadius = 1f;
    [SerializeField] private ELight _lightType = ELight.Point;
    [System.NonSerialized] private Transform _cachedTransform;

    public Color LightColor
    {
        get { return _lightColor; }
        set { _lightColor = value; }
    }

    public float LightRadius
    {
        get { return _lightRadius; }
        set { _lightRadius = value; }
    }

    public ELight LightType
    {
        get { return _lightType; }
        set { _lightType = value; }
    }

    public Transform cachedTransform
    {
        get
        {
            if (_cachedTransform == null) _cachedTransform = transform;
            return _cachedTransform;
        }
    }
}

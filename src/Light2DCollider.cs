/*
 * Gives every point light a trigger circle collider the size of its radius, and keeps a static map
 * from collider to light. Code that gets colliders from a physics query can then find the light
 * behind them. The entry is removed when the component is destroyed. Lights of other types get no
 * collider, and lookups for them return null.
 */
using UnityEngine;
using System.Collections.Generic;

public class Light2DCollider : MonoBehaviour
{
    private Light2D _light2D;
    private Collider2D _collider2D;

    /// <summary>
    /// Static, so it is shared by every light in the scene and outlives scene objects unless
    /// OnDestroy removes their entries.
    /// </summary>
    private static Dictionary<Collider2D, Light2D> cachedLight2D = new Dictionary<Collider2D, Light2D>();

    private void Awake()
    {
        _light2D = GetComponent<Light2D>();
        if (_light2D.LightType == ELight.Point)
        {
            _collider2D = gameObject.AddComponent<CircleCollider2D>();
            // A trigger, so it shows up in overlap queries without pushing physics bodies.
            _collider2D.isTrigger = true;
            ((CircleCollider2D)_collider2D).radius = _light2D.LightRadius;

            cachedLight2D.Add(_collider2D, _light2D);
        }
    }

    private void OnDestroy()
    {
        if (_collider2D != null)
        {
            cachedLight2D.Remove(_collider2D);
        }
    }

    /// <summary>
    /// Returns null for any collider not registered here, which callers use to skip unrelated hits.
    /// </summary>
    public static Light2D GetLight2D(Collider2D c)
    {
        if (cachedLight2D.ContainsKey(c))
        {
            return cachedLight2D[c];   
        }

        return null;
    }
}

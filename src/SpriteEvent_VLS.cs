/*
 * Tints a sprite with a base color plus the summed color of every nearby point light. Start seeds
 * the base from the chunk under the sprite, while Update uses the camera's background color.
 * Update runs only while the sprite is visible, because the component disables itself when it goes
 * off screen. Lights are found by an overlap query on the "2dvls" layer and mapped back through
 * Light2DCollider.
 */
using UnityEngine;
using System.Linq;

[RequireComponent(typeof(tk2dSprite))]
public class SpriteEvent_VLS : CacheBehaviour
{
    private tk2dSprite _sprite;

    private void Awake()
    {
        _sprite = gameObject.GetComponent<tk2dSprite>();
    }

    private void Start()
    {
        Color color = LevelLogic.instance.GetCurrentChunk(this.transform.position).solidColor;
        color += CalculateLight2DEffect();
        _sprite.color = color;

        // Starting off screen, the component disables itself so Update doesn't run until
        // OnBecameVisible re-enables it.
        if (!cachedRenderer.isVisible)
        {
            this.enabled = false;
        }
    }

    private void OnBecameVisible()
    {
        this.enabled = true;
    }

    private void OnBecameInvisible()
    {
        this.enabled = false;
    }

    private void Update()
    {
        Color color = Camera.main.backgroundColor;
        color += CalculateLight2DEffect();
        _sprite.color = color;
    }

    private Color CalculateLight2DEffect()
    {
        Color color = Color.black;

        Bounds bounds = cachedRenderer.bounds;
        int effectLayer = 1 << LayerMask.NameToLayer("2dvls");
        // The query uses the sprite's rendered rectangle; colliders with no registered light map
        // to null and are skipped below.
        var light2Ds = Physics2D.OverlapAreaAll(bounds.min, bounds.max, effectLayer).Select(x => Light2DCollider.GetLight2D(x));

        foreach (var light2D in light2Ds)
        {
            if (!light2D)
            {
                continue;
            }

            if (light2D.LightType == ELight.Point)
            {
                float dist = ((Vector2)light2D.cachedTransform.position - (Vector2)this.cachedTransform.position).sqrMagnitude;
                // Squared distance over squared radius: radius 4 at distance 2 gives 4/16 = 0.25,
                // so 75% of the light's color is added. It reaches zero at the radius edge.
                float lightColorLeft = dist / (light2D.LightRadius * light2D.LightRadius);
                // Contributions are summed without a cap, so overlapping lights can push
                // components above 1.
                color += Color.Lerp(light2D.LightColor, Color.clear, Mathf.Clamp(lightColorLeft, 0f, 1f));
            }
        }

        return color;
    }
}

/*
 * Scales a tk2d sprite uniformly so its untrimmed bounds fit inside a target area, and rescales
 * whenever the sprite changes while enabled.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UI_ScaleSpriteInArea : MonoBehaviour {
    [SerializeField]
    private Vector2 _targetSize = new Vector2(100, 100);

    tk2dSprite _sprite;
    Vector2 _oldSize = Vector2.zero;

    void Awake()
    {
        _sprite = GetComponent<tk2dSprite>();
    }

    void OnEnable()
    {
        Rescale(_sprite);
        _sprite.SpriteChanged += Rescale;
    }

    void OnDisable()
    {
        _sprite.SpriteChanged -= Rescale;
    }

    void Rescale(tk2dBaseSprite obj)
    {
        tk2dSpriteDefinition spriteDef = _sprite.CurrentSprite;
        float currentSpriteWidth = spriteDef.untrimmedBoundsData[1].x;
        float currentSpriteHeight = spriteDef.untrimmedBoundsData[1].y;

        float deltaScaleX = _targetSize.x / currentSpriteWidth;
        float deltaScaleY = _targetSize.y / currentSpriteHeight;

        // The smaller ratio makes both sides fit: a 200x50 sprite in 100x100 gives min(0.5, 2) =
        // 0.5, so it shows as 100x25.
        float deltaScale = Mathf.Min(deltaScaleX, deltaScaleY);

        _sprite.scale = new Vector3(deltaScale, deltaScale, 1);
    }
}

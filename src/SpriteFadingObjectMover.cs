/*
 * Fades _sprite near the path ends: alpha is the distance to the nearer of spawnPoint and
 * removePoint over fadeDistance, capped at 1, so 0.5 over 2 gives 0.25.
 */
using UnityEngine;

public class SpriteFadingObjectMover : ObjectMover {
    [SerializeField]
    tk2dSprite _sprite;

    public float fadeDistance = 1f;

    protected override void Update()
    {
        base.Update();

        if (fadeDistance <= 0) return;

        foreach (Transform t in lObjects)
        {
            float closestDistToBorder = Mathf.Min(Vector3.Distance(t.localPosition, removePoint), Vector3.Distance(t.localPosition, spawnPoint));
            float a = Mathf.Min(1, closestDistToBorder / fadeDistance);
            _sprite.color = Utils.ChangeTransparent(_sprite.color, a);
        }
    }

}

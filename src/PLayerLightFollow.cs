/*
 * Detaches its object from its parent, resets its scale, and copies the player's position onto it
 * every frame. It follows position only, ignoring the player's rotation and flips.
 */
using UnityEngine;

public class PLayerLightFollow : MonoBehaviour
{
    [SerializeField]
    private Transform playerTransform;

    private Transform cachedTransform;

    private void Awake()
    {
        cachedTransform = this.transform;
        // Unparenting means the player's flip or scale changes no longer affect this object.
        cachedTransform.parent = null;
        cachedTransform.localScale = Vector3.one;
    }

    void Start()
    {
    }

    void Update()
    {
        cachedTransform.position = playerTransform.position;
    }
}

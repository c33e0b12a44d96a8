/*
 * Extension methods that set one or two world-position axes of a Transform and keep the other axes
 * at their current values.
 */
using UnityEngine;

public static class TransformExtensions
{
    public static void SetPositionXY(this Transform transform, Vector2 position)
    {
        // Casting the Vector2 sets z to 0, so adding Vector3.forward times the current z restores
        // the depth.
        transform.position = (Vector3)position + Vector3.forward * transform.position.z;   
    }

    public static void SetPositionX(this Transform transform, float x)
    {
        transform.position = new Vector3(x, transform.position.y, transform.position.z);
    }

    public static void SetPositionY(this Transform transform, float y)
    {
        transform.position = new Vector3(transform.position.x, y, transform.position.z);
    }

    public static void SetPositionZ(this Transform transform, float z)
    {
        transform.position = new Vector3(transform.position.x, transform.position.y, z);
    }
}

// Stand-in for EasyTouch: Gesture, what an event tells about the touch that raised it.
using UnityEngine;

public class Gesture
{
    /// <summary>Fingers on the screen this frame (one that lifts this frame included).</summary>
    public int touchCount;
    /// <summary>Screen position in pixels.</summary>
    public Vector2 position;
    /// <summary>Screen movement in pixels since the previous frame.</summary>
    public Vector2 deltaPosition;

    internal Gesture(int touchCount, Vector2 position, Vector2 deltaPosition)
    {
        this.touchCount = touchCount;
        this.position = position;
        this.deltaPosition = deltaPosition;
    }

    /// <summary>The touch in world space through the UI camera (the first active tk2dCamera's Camera,
    /// else Camera.main). z is the distance from the camera, or a world z when worldZ is true.</summary>
    public Vector3 GetTouchToWordlPoint(float z, bool worldZ = false)
    {
        Camera cam = tk2dCamera.UICamera();
        if (cam == null)
        {
            Debug.LogError("Gesture: no camera to convert the touch to world space");
            return new Vector3(position.x, position.y, z);
        }
        float distance = worldZ ? z - cam.transform.position.z : z;
        return cam.ScreenToWorldPoint(new Vector3(position.x, position.y, distance));
    }
}

// Stand-in for EasyTouch: the touch and drag events, raised from Input's touches each frame.
using System.Collections.Generic;
using UnityEngine;

/// <summary>One live EasyTouch reads Input.touches in Update: a touch that begins raises On_TouchStart;
/// once a finger has moved more than DragThreshold pixels from where it went down, On_DragStart and
/// On_Drag are raised, then On_Drag on each frame it moves; lifting a dragging finger raises On_DragEnd.</summary>
public class EasyTouch : MonoBehaviour
{
    public delegate void TouchStartHandler(Gesture gesture);
    public delegate void DragStartHandler(Gesture gesture);
    public delegate void DragHandler(Gesture gesture);
    public delegate void DragEndHandler(Gesture gesture);

    public static event TouchStartHandler On_TouchStart;
    public static event DragStartHandler On_DragStart;
    public static event DragHandler On_Drag;
    public static event DragEndHandler On_DragEnd;

    /// <summary>Movement in pixels from the touch-down point that turns a touch into a drag.</summary>
    internal const float DragThreshold = 5f;

    private static EasyTouch active;

    private sealed class Finger
    {
        internal Vector2 start;
        internal bool dragging;
    }

    [System.NonSerialized] private readonly Dictionary<int, Finger> fingers = new Dictionary<int, Finger>();

    /// <summary>Drops every handler and the active instance (a fresh play mode).</summary>
    internal static void Reset()
    {
        On_TouchStart = null;
        On_DragStart = null;
        On_Drag = null;
        On_DragEnd = null;
        active = null;
    }

    private void OnDisable()
    {
        if (active == this) active = null;
        fingers.Clear();
    }

    private void Update()
    {
        if (active == null) active = this;
        if (active != this) return;

        Touch[] touches = Input.touches;
        HashSet<int> seen = new HashSet<int>();
        foreach (Touch touch in touches)
        {
            seen.Add(touch.fingerId);
            Gesture gesture = new Gesture(touches.Length, touch.position, touch.deltaPosition);
            Finger finger;
            fingers.TryGetValue(touch.fingerId, out finger);
            switch (touch.phase)
            {
                case TouchPhase.Began:
                    fingers[touch.fingerId] = new Finger { start = touch.position };
                    if (On_TouchStart != null) On_TouchStart(gesture);
                    break;
                case TouchPhase.Moved:
                case TouchPhase.Stationary:
                    if (finger == null) fingers[touch.fingerId] = finger = new Finger { start = touch.position - touch.deltaPosition };
                    if (!finger.dragging && (touch.position - finger.start).magnitude > DragThreshold)
                    {
                        finger.dragging = true;
                        if (On_DragStart != null) On_DragStart(gesture);
                        if (On_Drag != null) On_Drag(gesture);
                    }
                    else if (finger.dragging && touch.phase == TouchPhase.Moved)
                    {
                        if (On_Drag != null) On_Drag(gesture);
                    }
                    break;
                default:
                    fingers.Remove(touch.fingerId);
                    if (finger != null && finger.dragging && On_DragEnd != null) On_DragEnd(gesture);
                    break;
            }
        }
        foreach (int id in new List<int>(fingers.Keys))
            if (!seen.Contains(id)) fingers.Remove(id);
    }
}

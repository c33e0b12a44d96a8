/*
 * Lets the panel be dragged horizontally with one finger and glide after release, using static
 * EasyTouch events subscribed while the panel is enabled. A drag start stores the offset between
 * the touch's world point and the panel, and each drag keeps that offset on x only. A drag end
 * tweens toward a clamped target under the id mapSwipe, which a new touch kills.
 */
using Holoville.HOTween;
using UnityEngine;

public class UI_ScrollablePanel : BasePanel
{
    public float FocusDuration = 0.8f;
    public float swipeDistance;

    public float maxX;
    public float minX;
    public float maxY;
    public float minY;

    private bool newPivot = false;

    private Vector3 deltaPosition;
    private Ray ray;
    private RaycastHit hit;

    void OnEnable()
    {
        EasyTouch.On_TouchStart += On_TouchStart;
        EasyTouch.On_DragStart += On_DragStart;
        EasyTouch.On_Drag += On_Drag;
        EasyTouch.On_DragEnd += On_DragEnd;
    }

    void OnDisable()
    {
        EasyTouch.On_TouchStart -= On_TouchStart;
        EasyTouch.On_DragStart -= On_DragStart;
        EasyTouch.On_Drag -= On_Drag;
        EasyTouch.On_DragEnd -= On_DragEnd;
    }

    void OnDestroy()
    {
        EasyTouch.On_TouchStart -= On_TouchStart;
        EasyTouch.On_DragStart -= On_DragStart;
        EasyTouch.On_Drag -= On_Drag;
        EasyTouch.On_DragEnd -= On_DragEnd;
    }

    public override void OnShow()
    {
    }

    public void On_TouchStart(Gesture gesture)
    {
        HOTween.Kill("mapSwipe");
        Debug.Log("Touch in " + gesture.position);
    }

    private void On_DragStart(Gesture gesture)
    {
        Debug.Log("On_DragStart");
        if (gesture.touchCount == 1)
        {
            Vector3 posWorld = gesture.GetTouchToWordlPoint(1f, false);
            deltaPosition = posWorld - transform.position;
        }
    }

    void On_DragEnd(Gesture gesture)
    {
        Debug.Log("OnDragEnd " + gesture.deltaPosition);

        // The target is the current position plus the gesture's deltaPosition scaled by
        // swipeDistance. For example, x 0, delta 10 and swipeDistance 0.2 give 2, which is then
        // clamped to minX..maxX, with y clamped to minY..maxY.
        Vector3 towards = new Vector3(transform.position.x + gesture.deltaPosition.x * swipeDistance, transform.position.y + gesture.deltaPosition.y * swipeDistance, transform.position.z);
        Vector3 end = new Vector3(Mathf.Clamp(towards.x, minX, maxX), Mathf.Clamp(towards.y, minY, maxY), transform.position.z);

        HOTween.To(gameObject.transform, 0.5f, new TweenParms().Prop("position", end).Id("mapSwipe"));
    }

    private void On_Drag(Gesture gesture)
    {
        if (gesture.touchCount == 1)
        {
            Vector3 posWorld = gesture.GetTouchToWordlPoint(1f, false);

            if (newPivot)
            {
                deltaPosition = posWorld - transform.position;
                newPivot = false;
            }

            Vector3 newPos = posWorld - deltaPosition;

            // Only x follows the finger, and it is not clamped here; the bounds apply when the
            // release tween is built.
            transform.position = new Vector3(newPos.x, transform.position.y, transform.position.z);
        }
    }
}

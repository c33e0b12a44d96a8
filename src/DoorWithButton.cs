/*
 * Tweens the child Door 3 units up when its floor button is first pressed. Unless oneWayDoor is
 * set, it tweens the door back down when the button is released.
 */
using UnityEngine;
using Holoville.HOTween;

public class DoorWithButton : MonoBehaviour 
{
	public FloorButton myButton;

    [SerializeField]
    bool oneWayDoor;
	
	GameObject door;
	
	bool isTriggered;
	bool isOpened;

	RaycastHit2D[] hits;

	void OnEnable()
    {
        myButton.OnClick += OpenDoor;
        // OnDisable mirrors this check, so it removes exactly the handlers added here.
        if(!oneWayDoor)
        {
            myButton.OnRelease += CloseDoor;
        }
    }

    void OnDisable()
    {
        myButton.OnClick -= OpenDoor;
        if (!oneWayDoor)
        {
            myButton.OnRelease -= CloseDoor;
        }
    }
	
	void Awake()
	{
		door = transform.FindChild("Door").gameObject;
	}

	public void OpenDoor(FloorButton button)
	{
		if(!isOpened)
		{
			// The flag flips at the start of the 0.3 s tween, so DoorIsOpened is already true
			// while the door is still moving.
			isOpened = !isOpened;
			HOTween.To(door.transform, 0.3f, new TweenParms().Prop("localPosition", new Vector3(0, 3, 0)).Ease(EaseType.EaseOutQuad));
			audio.Play();
		}
	}
	
	public void CloseDoor(FloorButton button)
	{
        if (isOpened)
        {
            isOpened = !isOpened;
            HOTween.To(door.transform, 0.3f, new TweenParms().Prop("localPosition", new Vector3(0, 0, 0)).Ease(EaseType.EaseOutQuad));
        }
	}

	public bool DoorIsOpened()
	{
		return isOpened;
	}
}

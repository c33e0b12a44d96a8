/*
 * Opens the child Door once something enters or stays in the trigger, tweening it 3 units up over
 * 0.3 s, and takes part in LevelLogic's save/revert cycle. isOpened flips only when a tween
 * completes, and closing clears isTriggered so the trigger can open the door again. Save snapshots
 * both flags, and Revert restores them and snaps the door into place without a tween.
 */
using UnityEngine;
using Holoville.HOTween;

public class DoorWithTrigger : BaseTrigger, IRevertible
{
    protected GameObject door;

    protected bool isTriggered;
    protected bool isOpened;

    protected object[] _data;

	void Awake()
	{
        door = transform.FindChild("Door").gameObject;
	}

    void Start()
    {
        if(LevelLogic.instance != null)
        {
            LevelLogic.instance.RegisterRevertibleObject(this);
        }
    }

    void OnDestroy()
    {
        if(LevelLogic.instance != null)
        {
            LevelLogic.instance.UnregisterRevertibleObject(this);
        }
    }
	
    protected override void TriggerEnter2D(Collider2D other)
    {
        if (!isTriggered)
        {
            OpenDoor();
            audio.Play();
            isTriggered = true;
        }
    }

    /// <summary>
    /// A stay event also opens the door if it has not been triggered yet; unlike entering, this
    /// path plays no sound.
    /// </summary>
    protected override void UpdateTriggered2D(Collider2D other)
    {
        if (!isTriggered)
        {
            OpenDoor();
            isTriggered = true;
        }
    }
	
    public void OpenDoorPublic()
    {
        OpenDoor();
    }
    
    public virtual void OpenDoor()
	{
		HOTween.To(door.transform, 0.3f, new TweenParms().Prop("localPosition", new Vector3(0, 3, 0)).Ease(EaseType.EaseOutQuad).OnComplete(ChangeDoorState));
	}
	
	public virtual void CloseDoor()
	{
		HOTween.To(door.transform, 0.3f, new TweenParms().Prop("localPosition", new Vector3(0, 0, 0)).Ease(EaseType.EaseOutQuad).OnComplete(ChangeDoorState));
	}

    /// <summary>
    /// Runs on tween completion, so DoorIsOpened stays false during the 0.3 s opening motion.
    /// </summary>
    protected virtual void ChangeDoorState()
    {
        isOpened = !isOpened;
        if (!isOpened)
        {
            isTriggered = false;
        }
    }

	public bool DoorIsOpened()
	{
		return isOpened;
	}

    public void Save()
    {
        if(_data == null)
        {
            _data = new object[2];
        }

        _data[0] = isOpened;
        _data[1] = isTriggered;
    }
    
    public virtual void Revert()
    {
        // Without an earlier Save there is nothing to restore, and the door is left as it is.
        if(_data != null)
        {
            isOpened = (bool) _data[0];
            isTriggered = (bool) _data[1];

            if (isOpened)
            {
                door.transform.localPosition = new Vector3(0, 3, 0);
            }
            else
            {
                door.transform.localPosition = new Vector3(0, 0, 0);
            }
        }
    }
}

/*
 * Acts as a card reader beside a door. While the player is in range and the door is closed, the
 * HUD A button is highlighted. Pressing it opens the door if the player carries the key item, and
 * consumes the key when returnKey is off. Without the key it plays a locked sound and shows a
 * missing-key message at most once per 10 seconds. The indicator sprite animates while the door is
 * closed and switches to a fixed icon once the door reports it is open.
 */
using UnityEngine;
using System.Collections;

public class CardIndicator : ButtonHighlightTrigger 
{
    [SerializeField]
    bool returnKey = true;
    [SerializeField]
	private Door door;
	[SerializeField]
	private InventoryType key;
    [SerializeField]
	private string	    keyMissedLanguageKey;
	[SerializeField]
	private AudioClip	doorLockedClip;
	[SerializeField]
	private AudioClip	doorOpenedClip;
	
	tk2dSprite 			_sprite;
	tk2dSpriteAnimator	_spriteAnimator;
	AudioSource			_audioSource;
	
	/// <summary>
	/// Throttle flag for the missing-key message; it stays false during the 10 s skip time in
	/// IEShowKeyMissedMessage.
	/// </summary>
	bool				allowShowMessage = true;
	float				messageDuration = 2.0f;
	float				messageSkipTime = 10.0f;

	void Awake()
	{
		_sprite 		= 	cachedTransform.FindChild("CardSprite").GetComponent<tk2dSprite>();
		_spriteAnimator =	cachedTransform.FindChild("CardSprite").GetComponent<tk2dSpriteAnimator>();
		_audioSource =		cachedTransform.FindChild("AudioSource").GetComponent<AudioSource>();
	}
	
	void Start () 
	{
		if(door)
		{
			UpdateIndicatorState();
		}
	}

	void OnEnable()
	{
		if(door)
		{
			// Subscribed on enable and removed on disable, so door state changes keep the sprite
			// current without duplicate handlers.
			door.OnDoorStateChanged += UpdateIndicatorState;
		}
	}
	
	void OnDisable()
	{
		if(door)
		{
			door.OnDoorStateChanged -= UpdateIndicatorState;
		}
	}

    public override bool conditionIsTrue()
    {
        return !door.DoorIsOpened();
    }

    protected override void UpdateTriggered2D(Collider2D other)
    {
        base.UpdateTriggered2D(other);

        if (UI_Manager.instance.uiHUD.ButtonAClicked() && !door.DoorIsOpened())
        {
            if (LevelLogic.instance.player.HasThing(key))
            {
                if (!returnKey)
                {
                    // Removes only the first inventory slot that holds this key type.
                    LevelLogic.instance.player.HardRemoveThing(LevelLogic.instance.player.ItemTypeFirstIndex(key));
                }
                door.OpenDoor();
                _audioSource.Play();
                _audioSource.PlayOneShot(doorOpenedClip);

            }
            else
            {
                if(allowShowMessage)
                {
                    allowShowMessage = false;
                    StartCoroutine(IEShowKeyMissedMessage());
                }

                // The locked sound plays on every failed press, even while the message is
                // throttled.
                _audioSource.PlayOneShot(doorLockedClip);
            }
        }
    }

    public void UpdateIndicatorState()
	{
		if(door.DoorIsOpened())
		{
			_spriteAnimator.enabled 	= false;
			_sprite.SetSprite("icon_ok");
		}
		else
		{
			_spriteAnimator.enabled 	= true;
		}
	}
	
	IEnumerator IEShowKeyMissedMessage()
	{
		allowShowMessage = false;
		UI_Manager.instance.uiMessageSystem.ShowLevelMessage(Language.Get(keyMissedLanguageKey), LevelLogic.instance.player.messageTargetTransform, messageDuration);
		yield return new WaitForSeconds(messageSkipTime);
		allowShowMessage = true;
	}
}

/*
 * Acts as a pressure plate polled on each physics step: anything within its collider's bounds on
 * the layer mask set in Awake counts as pressing it. OnClick and OnRelease fire once on each
 * change of state and swap the button sprite. OnDown fires on every step the plate stays occupied,
 * including the first.
 */
using UnityEngine;

public class FloorButton : BaseTrigger
{
    tk2dSprite buttonSprite;
    bool isTriggered;
    Collider2D[] colliders;
    LayerMask layerMask;

	public virtual void Awake () 
    {
        buttonSprite = transform.FindChild("ButtonSprite").GetComponent<tk2dSprite>();
        layerMask = 1281;
	}

    public virtual void FixedUpdate ()
    {
        colliders = Physics2D.OverlapAreaAll(cachedCollider2D.bounds.min, cachedCollider2D.bounds.max, layerMask);
        if (colliders.Length != 0)
        {
            if (!isTriggered)
            {
                isTriggered = true;
                if (OnClick != null)
                {
                    OnClick(this);
                }
                buttonSprite.SetSprite("item_button_on");
            }

            if (OnDown != null)
            {
                OnDown(this);
            }
        }
        else if (isTriggered)
        {
            isTriggered = false;
            if (OnRelease != null)
            {
                OnRelease(this);
            }
            buttonSprite.SetSprite("item_button_off");
        }
    }

    public event System.Action<FloorButton> OnClick;
    public event System.Action<FloorButton> OnDown;
    public event System.Action<FloorButton> OnRelease;
}

/*
 * Routes one chosen trigger event to the subclass's doJob: entering, leaving, or staying while the
 * HUD A button is clicked, as set by triggerEvent. Other events are ignored.
 */
using UnityEngine;

public abstract class ConditionalTrigger : BaseTrigger
{
    [SerializeField]
    private TriggerEvent triggerEvent = TriggerEvent.TriggerEnter;
	protected abstract void doJob(Collider2D other);
	
    protected override void TriggerEnter2D(Collider2D other)
	{
        if (triggerEvent == TriggerEvent.TriggerEnter)
        {
            doJob(other);
        }
	}

    protected override void TriggerExit2D(Collider2D other)
    {
        if (triggerEvent == TriggerEvent.TriggerExit)
        {
            doJob(other);
        }
    }

    protected override void UpdateTriggered2D(Collider2D other)
    {
        if (triggerEvent == TriggerEvent.StayAndButtonAPressed && UI_Manager.instance.uiHUD.ButtonAClicked())
        {
            doJob(other);
        }
    }
}

/*
 * Lets the button highlight base ask whether the EventTrigger on the same object could fire now:
 * it has to be enabled and all its conditions have to hold.
 */
using UnityEngine;

[RequireComponent(typeof(EventTrigger))]
public class EventTriggerHighlight : ButtonHighlightTrigger {
	private EventTrigger _trigger;

	private void Awake() {
		// RequireComponent makes sure this lookup finds an EventTrigger.
		_trigger = gameObject.GetComponent<EventTrigger>();
	}
	 
	public override bool conditionIsTrue() {
		return _trigger.triggerEnabled && _trigger.ConditionsIsTrue();
	}
}

/*
 * Runs a list of actions when the chosen trigger event happens and every configured condition
 * holds. _triggerType picks one event: Start, an enter or exit hook from BaseTrigger, a HUD button
 * click while a collider is inside, or every frame while one is inside. Each route ends in
 * InvokeAction, which checks the conditions, calls each action's Do in order and, with _once, sets
 * triggerEnabled to false so BaseTrigger stops calling hooks. Save and Revert keep triggerEnabled,
 * so a revert can re-arm a once-only trigger.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(BoxCollider2D))]
public class EventTrigger : BaseTrigger, IRevertible {

	public enum TriggerTypeEnum {
		Start,
		Enter,
		Exit,
		FirstIn,
		LastOut,
		ButtonAClicked,
		ButtonBClicked,
		StayInTrigger,
	}

	[SerializeField]
	private TriggerTypeEnum _triggerType;
	[SerializeField]
	private BaseCondition[] _conditions;
	[SerializeField]
	private Action[] _actions;
	[SerializeField]
	private bool _once;

	private object[] _data;
	
	private void Start() {
		// A Start-type trigger fires here once, and its conditions still apply.
		if (_triggerType == TriggerTypeEnum.Start) {
			InvokeAction();
		}

		// Skipped when no LevelLogic.instance exists, so Save and Revert are never requested.
		if (LevelLogic.instance != null) {
			LevelLogic.instance.RegisterRevertibleObject(this);
		}
	}
	
	void OnDestroy() {
		if (LevelLogic.instance != null) {
			LevelLogic.instance.UnregisterRevertibleObject(this);
		}
	}
	
	protected override void TriggerEnter2D(Collider2D other)
	{
		if(_triggerType == TriggerTypeEnum.Enter) {			
			InvokeAction();
		}
	}
	
	protected override void TriggerExit2D (Collider2D other)
	{	
		if(_triggerType == TriggerTypeEnum.Exit) {			
			InvokeAction();
		}
	}

	protected override void TriggerFirstEnter2D(Collider2D other)
	{
		if(_triggerType == TriggerTypeEnum.FirstIn) {			
			InvokeAction();
		}
	}
	
	protected override void TriggerLastExit2D(Collider2D other)
	{
		if(_triggerType == TriggerTypeEnum.LastOut) {			
			InvokeAction();
		}
	}

	/// <summary>
	/// BaseTrigger calls this every frame for each tracked collider, so StayInTrigger runs the
	/// actions once per collider each frame.
	/// </summary>
	protected override void UpdateTriggered2D(Collider2D other)
	{
		if (_triggerType == TriggerTypeEnum.ButtonAClicked && 
				UI_Manager.instance.uiHUD.ButtonAClicked()) 
		{
			InvokeAction();
		}
		if (_triggerType == TriggerTypeEnum.ButtonBClicked && 
				UI_Manager.instance.uiHUD.ButtonBClicked()) 
		{
			InvokeAction();
		}
		if (_triggerType == TriggerTypeEnum.StayInTrigger) {
			InvokeAction();
		}
	}
	
	#region IRevertible implementation
	public void Save ()
	{
		// Each Save makes a new array, and the boxed bool is unboxed as bool in Revert.
		_data = new object[1];
		
		_data[0] = triggerEnabled;
	}

	public void Revert ()
	{
		// Without an earlier Save, triggerEnabled is left unchanged.
		if (_data != null) {
			triggerEnabled = (bool)_data[0];
		}
	}

	#endregion

	public bool ConditionsIsTrue() {
		// Every condition must be true. A null or empty array counts as true, and the loop stops
		// at the first false one.
		if (_conditions != null) {
			foreach (BaseCondition condition in _conditions) {
				if (!condition.IsTrue()) {
					return false;
				}
			}
		}
		
		return true;
	}	
	
	private void InvokeAction() {
		
		if (!ConditionsIsTrue()) {
			return;
		}
		
		foreach (Action action in _actions) {
			action.Do();
		}
		
		// Only a run that passed the conditions disables a once-only trigger.
		if (_once) {
			triggerEnabled = false;
		}	
	}	
}

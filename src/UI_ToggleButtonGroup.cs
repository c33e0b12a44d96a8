/*
 * Toggle button that opens and closes a fan of buttons. Each release toggles isEnabled; when
 * opening, button i slides to the group position plus (i+1)·delta while fading in, and when
 * closing, every button slides back onto the group position while fading out. Start closes the
 * group. The group and its buttons ignore input while they move.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class UI_ToggleButtonGroup : UI_ToggleButton
{
	[SerializeField]
	private UI_HighlightButton[] _buttons;

	public const string ButtonTweenerID = "ToggleButtonGroup.Button";

	[SerializeField]
	private Vector3 delta;
	public bool isVisible = false;
	public float moveDuration = 0.2f;

	protected override void Awake()
	{
		base.Awake();
	
	}
	
	public void CloseSettings() 
	{
		foreach(UI_HighlightButton ub in _buttons)
		{
			// Snaps each button onto the group and makes it transparent at once, killing any fade
			// in progress.
			ub.transform.position = transform.position;
			ub.SetAlphaImmediately(0);
			ub.enabled = false;
		}
		// Raises OnChange if the group was enabled.
		isEnabled = false;
	}
	
	void Start()
	{
		CloseSettings();
	}

	protected override void DoOnUp()
	{
		base.DoOnUp();
		StartCoroutine( IESetButtonsVisible( isEnabled ));

	}

	IEnumerator IESetButtonsVisible( bool visible )
	{
		isVisible = visible;
		
		// Closing uses 0, so every target becomes the group's own position.
		int multiply = visible? 1: 0;


		enabled = false;
		collider.enabled = false;

		float targetAlpha = visible ? 1f : 0f;

		// Buttons from index 1 move in parallel, and button 0 is awaited last; all share
		// moveDuration, so they finish together. With delta (0,1,0), button 0 goes to +1 and
		// button 2 to +3.
		for ( int i = 1; i < _buttons.Length; ++i ) {
			_buttons[i].enabled = false;
			_buttons[i].Fade( moveDuration, targetAlpha );
			StartCoroutine( IEMoveButton( _buttons[i], transform.position + multiply * (i+1)*delta, ButtonTweenerID+i ));
		}

		if ( _buttons.Length > 0 ) {
			_buttons[0].Fade( moveDuration, targetAlpha );
			yield return StartCoroutine( IEMoveButton( _buttons[0], transform.position + multiply * delta, ButtonTweenerID+"0" ));
		}
		foreach( UI_HighlightButton button in _buttons ) {
			// The buttons stay enabled only while the group is open.
			button.enabled = visible;
		}
		enabled = true;
		collider.enabled = true;
	}

	IEnumerator IEMoveButton( UI_HighlightButton button, Vector3 position, string tweenerId )
	{
		button.collider.enabled = false;
		Tweener tweener = AnimationUtils.animatePosition( button.transform, moveDuration, position, UpdateType.TimeScaleIndependentUpdate, tweenerId );
		yield return StartCoroutine( tweener.WaitForCompletion() );
		// Waits one more frame after the tween completes before restoring the collider.
		yield return null;
		button.collider.enabled = true;
	}

}

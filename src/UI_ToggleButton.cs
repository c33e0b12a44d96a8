/*
 * Highlight button that flips isEnabled on every release, showing a pressed sprite while held and
 * restoring the sprite captured in Awake. isEnabled raises OnChange only on an actual change, and
 * sets the dim alpha to enableAlpha when on or to the original disableAlpha when off. While off,
 * Fade caps alpha at that original value.
 */
using UnityEngine;
using System;
public class UI_ToggleButton : UI_HighlightButton
{
	public event EventHandler OnChange;
	protected bool _isEnabled = true;
	public bool isEnabled
	{
		get { return _isEnabled; }
		set
		{
			if ( value != _isEnabled ) {
				_isEnabled = value;
				disableAlpha = _isEnabled? enableAlpha: untoggleAlpha;
				if ( OnChange != null )
					OnChange( this, new EventArgs() );
			}
		}
	}
	[SerializeField]
	protected float enableAlpha = 1f;
	protected float untoggleAlpha;
	protected const string pressedSprite = "but_press";
	protected string ownSprite;

	protected override void Awake()
	{
		base.Awake();

		// Read after base Awake, so the serialized disableAlpha is kept as the untoggled level.
		untoggleAlpha = disableAlpha;
		ownSprite = _background.CurrentSprite.name;
	}
	
	protected override void DoOnClick()
	{
		_background.SetSprite(pressedSprite);
		base.DoOnClick();
	}
	
	protected override void DoOnUp()
	{
		_background.SetSprite(ownSprite);
		// Toggled before base.DoOnUp, so its DisableHighlight fades to the new dim alpha. For
		// example, turning on with enableAlpha 1 fades to 1.
		isEnabled = !isEnabled;
		base.DoOnUp();
	}
	
	public void SetSprite( string spriteName )
	{
		_background.SetSprite(spriteName);
	}
	
	public override void Fade( float duration, float alpha )
	{
		if ( !isEnabled )
			alpha = Math.Min( alpha, untoggleAlpha );
		base.Fade( duration, alpha );
	}
}

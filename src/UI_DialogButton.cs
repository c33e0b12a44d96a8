/*
 * Dialog button that switches its background sprite and text colour to the on look when clicked
 * and back to the off look when released; enabling it resets the off look. SetAlpha and
 * ShowFromAlpha fade the text and background up from transparent without tween IDs. Fade tweens
 * both from their current alpha under fixed IDs.
 */
using UnityEngine;
using Holoville.HOTween;

public class UI_DialogButton : UI_BaseButton
{
	private const string btnOffSpriteName = "but_off";
	private const string btnOnSpriteName = "but_on";
	private const string ANIMATE_COLOR_ID = "DialogButton.BackgroundSpriteID";
	private const string ANIMATE_TEXT_ID = "DialogButton.AlphaTextID";

	private static Color btnOffTextColor = new Color( 0.2862745f, 0.7843137f, 0.9882353f );
	private static Color btnOnTextColor = Color.black;

	private tk2dSprite _background;
	private tk2dTextMesh _text;
	/// <summary>
	/// Duration for SetAlpha. ShowFromAlpha overwrites it, and later SetAlpha calls keep using the
	/// new value.
	/// </summary>
	private float _floatAlphaDuration = 0.5f;

	private void Awake()
	{
		var myTransform = transform;
		_background = myTransform.GetComponent<tk2dSprite>();
		_text = myTransform.FindChild( "Text" ).GetComponent<tk2dTextMesh>();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		_background.SetSprite( btnOffSpriteName );
		_text.color = btnOffTextColor;
	}

	protected override void DoOnClick()
	{
		// The look changes before the OnClick subscribers run.
		_background.SetSprite( btnOnSpriteName );
		_text.color = btnOnTextColor;
		base.DoOnClick();
	}

	protected override void DoOnUp()
	{
		_background.SetSprite( btnOffSpriteName );
		_text.color = btnOffTextColor;
		base.DoOnUp();
	}

	public void ShowFromAlpha( float duration )
	{
		_floatAlphaDuration = duration;
		SetAlpha( 1f );
	}

	public override void SetAlpha( float alpha )
	{
		// Always starts from alpha 0. For example, SetAlpha(0.5f) snaps both parts to transparent
		// and fades them to 0.5 over _floatAlphaDuration.
		_text.color = Utils.ChangeTransparent( _text.color, 0f );
		AnimationUtils.animateAlpha( _text, _floatAlphaDuration, alpha, UpdateType.TimeScaleIndependentUpdate, null );
		_background.color = Utils.ChangeTransparent( _background.color, 0f );
		AnimationUtils.animateAlpha( _background, _floatAlphaDuration, alpha, UpdateType.TimeScaleIndependentUpdate, null );
	}

	public override void Fade( float duration, float alpha )
	{
		// Skips the fade when no background sprite was found.
		if ( _background == null )
			return;
		AnimationUtils.animateAlpha( _background, duration, alpha, UpdateType.TimeScaleIndependentUpdate, ANIMATE_COLOR_ID );
		AnimationUtils.animateAlpha( _text, duration, alpha, UpdateType.TimeScaleIndependentUpdate, ANIMATE_TEXT_ID );
	}
}

/*
 * Inventory slot built on the highlight button that adds an icon and a text label, both fading
 * along with the background. Its Awake replaces the base Awake, so Visible stays false until Show
 * is called.
 */
using UnityEngine;
using Holoville.HOTween;

public class UI_InventoryButton : UI_HighlightButton
{
	private tk2dSprite _icon;
	private tk2dTextMesh _text;
	Tweener fadeIconTweener,fadeTextTweener;
	public int Index;

	protected override void Awake()
	{
		var myTransform = transform;
		
		_background = myTransform.GetComponent<tk2dSprite>();
		_icon = myTransform.FindChild( "Icon" ).GetComponent<tk2dSprite>();
		_text = myTransform.FindChild( "Text" ).GetComponent<tk2dTextMesh>();
		DisableHighlight();
	}

	public void SetIconSprite( string spriteName )
	{
		if ( _icon == null )
			return;
		// A null or empty name hides the icon instead of setting a sprite.
		if ( string.IsNullOrEmpty( spriteName ) ) {
			_icon.gameObject.SetActive( false );
		} else {
			_icon.gameObject.SetActive( true );
			_icon.SetSprite( spriteName );
		}
	}

	public override void Fade( float duration, float alpha )
	{
		// The icon gets four times the requested alpha, capped at 1. At a dim alpha of 0.25 the
		// icon stays fully opaque while the text and background sit at 0.25.
		var iconAlpha = Mathf.Min( 4f * alpha, 1f );
		base.Fade( duration, alpha );
		if(fadeIconTweener != null){
				fadeIconTweener.Kill();
		}
		if(fadeTextTweener != null){
				fadeTextTweener.Kill();
		}

		// The earlier tweens are already killed; only the new tweens are skipped when a child is
		// missing.
		if ( _icon == null || _text == null )
			return;

		fadeTextTweener = AnimationUtils.animateAlpha( _text, duration, alpha, UpdateType.TimeScaleIndependentUpdate, null );		
		fadeIconTweener = AnimationUtils.animateAlpha( _icon, duration, iconAlpha, UpdateType.TimeScaleIndependentUpdate, null );

	}
}

/*
 * Button whose background alpha shows its state: it is brightened to enableButtonAlpha when
 * clicked or shown, and dimmed to disableAlpha after release or on Awake. Every alpha change goes
 * through Fade, which kills the previous tween before starting a new one, so only one background
 * tween runs at a time.
 */
using UnityEngine;
using Holoville.HOTween;

public class UI_HighlightButton : UI_BaseButton
{
	public bool HighlightEnabled { get; protected set; }

	protected tk2dSprite _background;
	/// <summary>
	/// Kept at four times disableAlpha, capped at 1, once SetDisableAlpha is called.
	/// </summary>
	private float enableButtonAlpha = 1f;
	[SerializeField]
	protected float disableAlpha = 0.25f;
	Tweener tweener;

	protected virtual void Awake()
	{
		Visible = true;
		var myTransform = transform;
		_background = myTransform.GetComponent<tk2dSprite>();
		DisableHighlight();
	}

	public override void SetAlpha( float alpha )
	{
		if ( _background == null ) 
			return;
		Fade( 0f, alpha );
	}

	public virtual void SetAlphaImmediately( float alpha )
	{
		if ( _background == null )
			return;
		// Kills any running fade first, so it cannot overwrite the alpha set here.
		if(tweener != null){
				tweener.Kill();
		}
		_background.color = Utils.ChangeTransparent( _background.color, alpha );
	}
	
	public virtual void EnableHighlight()
	{
		HighlightEnabled = true;
		Fade( 0, enableButtonAlpha );
	}

	public virtual void DisableHighlight()
	{
		HighlightEnabled = false;
		// disableAlpha is also the duration: the default 0.25 fades to 0.25 alpha over 0.25
		// seconds.
		Fade( disableAlpha, disableAlpha );
	}

	protected override void DoOnClick()
	{
		EnableHighlight();
		base.DoOnClick();
	}

	protected override void DoOnUp()
	{
		DisableHighlight();
		base.DoOnUp();
	}

	public override void Show()
	{
		base.Show();
		EnableHighlight();
	}

	public virtual void FadeIn()
	{
		Fade( 0.5f, disableAlpha );
	}

	public virtual void FadeOut()
	{
		Fade( 0.5f, 0f );
	}

	public override void Fade( float duration, float alpha )
	{
		if ( _background == null )
			return;
		if(tweener != null){
				tweener.Kill();
		}
		tweener = AnimationUtils.animateAlpha( _background, duration, alpha, UpdateType.TimeScaleIndependentUpdate, null );

	}

	public void SetDisableAlpha( float value )
	{
		disableAlpha = value;
		// For example, 0.1 gives an enabled alpha of 0.4, and 0.3 gives 1.
		enableButtonAlpha = Mathf.Min( 1f, 4f * disableAlpha );
		DisableHighlight();
	}
	

}

/*
 * Shows the logo and then a headphones hint as one unscaled-time sequence. The logo waits 1 s,
 * fades in, holds 1 s and fades out. After a 0.5 s pause, the headphones sprite and its text fade
 * in together, hold for headphonesDelay and fade out. _isShowing stays true from the start of the
 * sequence until it ends.
 */
using System.Collections;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class UI_LogoPanel : BasePanel
{
	public float headphonesAppearanceDuration = 1f;
	public float headphonesDelay = 2f;

	private const string logoAlphaTweenID = "UI_Logo.LogoAlpha";
	private const float showLogoDuration = 5f;
	private tk2dSprite _logoSprite;
	private tk2dSprite _headphonesSprite;
	private tk2dTextMesh _textMesh;

	private void Awake()
	{
		_logoSprite = transform.FindChild("Logo").GetComponent<tk2dSprite>();
		_headphonesSprite = transform.FindChild("HeadphonesSprite").GetComponent<tk2dSprite>();
		_textMesh = transform.FindChild("Text").GetComponent<tk2dTextMesh>();
	}

	private void OnEnable()
	{
		_logoSprite.color = _logoSprite.color.ChangeTransparent(0f);
		_headphonesSprite.color = _headphonesSprite.color.ChangeTransparent(0f);
		_textMesh.color = _textMesh.color.ChangeTransparent(0f);
	}

	private void OnDisable()
	{
		_isShowing = false;
		// Only the logo fades carry an id, so only those are stopped here when the panel is
		// hidden.
		HOTween.Kill(logoAlphaTweenID);
	}

	public override void OnShow()
	{
		// Passes 2 s instead of the default 5 s. With the inspector defaults, the full sequence
		// lasts about 1 + 2 + 1 + 2 + 0.5 + 1 + 2 + 1 = 10.5 s.
		StartCoroutine(IEShowLogo(2f));
	}

	private IEnumerator IEShowLogo(float logoDuration = showLogoDuration)
	{
		_isShowing = true;
		yield return StartCoroutine(WaitForRealSeconds(1f));
		TweenParms tweenParms = new TweenParms()
			.Prop("color", _logoSprite.color.ChangeTransparent(1f))
				.UpdateType(UpdateType.TimeScaleIndependentUpdate)
				.Id(logoAlphaTweenID);
		Tweener tweener = HOTween.To(_logoSprite, logoDuration, tweenParms);
		// The target colour keeps the sprite's RGB and changes only alpha, because
		// ChangeTransparent is applied to its current colour.
		yield return StartCoroutine(tweener.WaitForCompletion());
		yield return StartCoroutine(WaitForRealSeconds(1f));
		tweenParms = new TweenParms()
			.Prop("color", _logoSprite.color.ChangeTransparent(0f))
				.UpdateType(UpdateType.TimeScaleIndependentUpdate)
				.Id(logoAlphaTweenID);
		tweener = HOTween.To(_logoSprite, logoDuration, tweenParms);
		yield return StartCoroutine(tweener.WaitForCompletion());
		yield return StartCoroutine(IEShowText());
		_isShowing = false;
	}

	private IEnumerator IEShowText()
	{
		yield return StartCoroutine(WaitForRealSeconds(0.5f));

		AnimationUtils.animateAlpha(_textMesh, headphonesAppearanceDuration, 1f, UpdateType.TimeScaleIndependentUpdate);
		// The text and sprite fades share one duration, so waiting on the sprite's tween also
		// covers the text's.
		Tweener tweener = AnimationUtils.animateAlpha(_headphonesSprite, headphonesAppearanceDuration, 1f, UpdateType.TimeScaleIndependentUpdate);
		yield return StartCoroutine(tweener.WaitForCompletion());
		yield return StartCoroutine(WaitForRealSeconds(headphonesDelay));
		AnimationUtils.animateAlpha(_textMesh, headphonesAppearanceDuration, 0f, UpdateType.TimeScaleIndependentUpdate);
		tweener = AnimationUtils.animateAlpha(_headphonesSprite, headphonesAppearanceDuration, 0f, UpdateType.TimeScaleIndependentUpdate);
		yield return StartCoroutine(tweener.WaitForCompletion());
	}
}

/*
 * Plays the intro sequence when the panel is shown: a ship animation, then each story message
 * faded in, held and faded out, then the logo faded in with its sound. The three steps run as
 * chained coroutines, so each starts only after the previous one finishes, and all timing uses
 * unscaled time. The Next button and the back key share one flag that cuts the current message's
 * hold short. Enabling the panel resets every element to transparent, and disabling it kills the
 * id-tagged fades.
 */
using System.Collections;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class UI_IntroPanel : BasePanel
{
	[SerializeField]
	private float showMessageDuration = 5f;
	[SerializeField]
	private float extinctionMessageDuration = 1f;

	private const string logoAlphaTweenID = "UI_Logo.LogoAlpha";
	private const string messageAlphaTweenID = "UI_Dialog.MessageAlpha";
	private tk2dSprite _logoSprite;
	private AudioSource _logoSound;
	private UI_BaseButton _buttonNext;
	private tk2dTextMesh _bottomTextMesh;
	private tk2dTextMesh _centerTextMesh;
	private bool _skipMessage = false;
	private string _bottomText;
	private string[] _messages;

	private void Awake()
	{
		Transform t = transform;
		// Children are found by fixed paths under the panel, so renaming or moving them in the
		// hierarchy leaves these fields null.
		_logoSprite = t.FindChild("AnchorMC/Logo").GetComponent<tk2dSprite>();
		_logoSound = t.FindChild("AnchorMC/Logo").GetComponent<AudioSource>();
		_centerTextMesh = t.FindChild("AnchorMC/CenterTextMesh").GetComponent<tk2dTextMesh>();
		_buttonNext = t.FindChild("AnchorMC/ButtonNext").GetComponent<UI_BaseButton>();
		_bottomTextMesh = t.FindChild("AnchorLL/BottomTextMesh").GetComponent<tk2dTextMesh>();
	}

	private void OnEnable()
	{
		// Alpha is reset to zero on every enable so that each showing fades in from nothing.
		_logoSprite.color = _logoSprite.color.ChangeTransparent(0f);
		_centerTextMesh.color = _centerTextMesh.color.ChangeTransparent(0f);
		_bottomTextMesh.color = _bottomTextMesh.color.ChangeTransparent(0f);
		_buttonNext.OnUp += OnNextButtonUp;
	}

	private void OnDisable()
	{
		_isShowing = false;
		// Tweens are killed by id so that a fade still running when the panel is hidden does not
		// keep changing it.
		HOTween.Kill(logoAlphaTweenID);
		HOTween.Kill(messageAlphaTweenID);
		_buttonNext.OnUp -= OnNextButtonUp;
	}

	public void SetBottomText(string text)
	{
		_bottomText = text;
	}

	public void SetMessages(string[] messages)
	{
		_messages = messages;
	}

	private IEnumerator IEShowIntro()
	{
		_isShowing = true;
		yield return StartCoroutine(IEShowShipAnimation());
		yield return StartCoroutine(IEShowText());
		yield return StartCoroutine(IEShowLogo(4f));
		_isShowing = false;
	}

	/// <summary>
	/// Plays the default legacy animation on this object and polls it once per frame until it
	/// stops.
	/// </summary>
	private IEnumerator IEShowShipAnimation()
	{
		animation.Play(); 
		while (animation.isPlaying) {
			yield return 0;
		}
	}

	private IEnumerator IEShowText()
	{
		if (_messages.Length < 0) {
			yield break;
		}
		// Timing here is in real seconds, so the text still advances when the game's time scale is
		// zero.
		yield return StartCoroutine(WaitForRealSeconds(1.5f));
		_bottomTextMesh.text = _bottomText;
		AnimationUtils.animateAlpha(_bottomTextMesh, extinctionMessageDuration, 1f, UpdateType.TimeScaleIndependentUpdate);
		foreach (string message in _messages) {
			// The flag is cleared per message, so a press skips only the message on screen; a
			// press during the fade-in ends the hold as soon as the fade-in completes.
			_skipMessage = false;
			_centerTextMesh.text = message;
			Tweener tweener = AnimationUtils.animateAlpha(_centerTextMesh, extinctionMessageDuration, 1f, UpdateType.TimeScaleIndependentUpdate, messageAlphaTweenID);
			yield return StartCoroutine(tweener.WaitForCompletion());
			// With the defaults, each message takes 1 s to fade in, is held for up to 5 s and
			// takes 1 s to fade out, so about 7 s unless skipped.
			float showTime = showMessageDuration;
			while (!_skipMessage && showTime > 0) {
				showTime -= Time.unscaledDeltaTime;
				yield return 0;
			}
			tweener = AnimationUtils.animateAlpha(_centerTextMesh, extinctionMessageDuration, 0f, UpdateType.TimeScaleIndependentUpdate, messageAlphaTweenID);
			yield return StartCoroutine(tweener.WaitForCompletion());
		}
		AnimationUtils.animateAlpha(_bottomTextMesh, extinctionMessageDuration, 0f, UpdateType.TimeScaleIndependentUpdate);
	}

	/// <summary>
	/// Starts the sound 1 s before the fade begins. The logo ends at full alpha with no fade-out,
	/// followed by a 1 s pause.
	/// </summary>
	private IEnumerator IEShowLogo(float logoDuration)
	{
		_logoSound.Play();
		yield return StartCoroutine(WaitForRealSeconds(1f));
		Tweener tweener = AnimationUtils.animateAlpha(_logoSprite, logoDuration, 1f, UpdateType.TimeScaleIndependentUpdate, logoAlphaTweenID);
		yield return StartCoroutine(tweener.WaitForCompletion());
		yield return StartCoroutine(WaitForRealSeconds(1f));
	}

	private void OnNextButtonUp(UI_BaseButton button)
	{
		_skipMessage = true;
	}

	public override void OnShow()
	{
		StartCoroutine(IEShowIntro());
		_ignoreBackButton = false;
	}

	/// <summary>
	/// While the Next button is enabled, the back key acts exactly like pressing it.
	/// </summary>
	public override void OnApplicationBack()
	{
		if (!_ignoreBackButton && _buttonNext.enabled) {
			OnNextButtonUp(_buttonNext);
		}
	}
}

/*
 * Shows a two-part localized congratulation picked by the player's stone count. The sprite
 * animation plays idle while the messages show and switches to run once both are done.
 * DisablePanel closes the panel after the shared UI effects' fade. Each message fades in, holds
 * and fades out with time-scale-independent tweens.
 */
using System.Collections;
using UnityEngine;

public class UI_CongratulationPanel : BasePanel
{
	/// <summary>
	/// Tween ID shared by the fade-in and fade-out tweens of the message text.
	/// </summary>
	private const string messageID = "UI_CongratulationPanel.MessageID";
	private const string messagePrefix = "ANON_STONE";

	private Transform _boxManTransform = null;
	private tk2dTextMesh _textMesh = null;

	[SerializeField]
	private tk2dSpriteAnimator spriteAnimator = null;

	private float _messageAppearance = 0.5f;
	private float _extinctionMessageDuration = 4;

	private void Awake()
	{
		Transform myTransform = this.transform;
		_boxManTransform = myTransform.FindChild("BoxManSprite");
		_textMesh = myTransform.FindChild("TextMesh").GetComponent<tk2dTextMesh>();
	}
	private void OnEnable()
	{
		_isShowing = true;
	}
	private void OnDisable()
	{
		_isShowing = false;
	}
	public override void OnShow()
	{
	}
	public void DisablePanel()
	{
		StartCoroutine(IEDisablePanel());
	}

	private IEnumerator IEDisablePanel()
	{
		yield return StartCoroutine(UI_Manager.instance.uiEffects.ShowFadeIn(3));
		_isShowing = false;
	}

	public void ShowMessages()
	{
		spriteAnimator.Play("anon_idle");
		StartCoroutine(IEShowMessages());
	}

	private IEnumerator IEShowMessages()
	{
		// For a stone count of 3 the key is ANON_STONE_3, read as ANON_STONE_3_FIRST and then
		// ANON_STONE_3_SECOND. The second message starts only after the first has fully faded out.
		string key = messagePrefix + '_' + PlayerData.instance.stoneCount;
		yield return StartCoroutine(IEShowMessage(Language.Get(key + "_FIRST")));
		yield return StartCoroutine(IEShowMessage(Language.Get(key + "_SECOND")));
        spriteAnimator.Play("anon_run");
	}

	private IEnumerator IEShowMessage(string message)
	{
		_textMesh.text = message;
		AnimationUtils.animateAlpha(_textMesh, _messageAppearance, 1, Holoville.HOTween.UpdateType.TimeScaleIndependentUpdate, messageID);
		// Waits 0.5 + 4 = 4.5 seconds, the fade-in time plus the hold. With the fade-out wait
		// below, each message takes about 5 seconds.
		yield return StartCoroutine(WaitForRealSeconds(_messageAppearance + _extinctionMessageDuration));
		AnimationUtils.animateAlpha(_textMesh, _messageAppearance, 0, Holoville.HOTween.UpdateType.TimeScaleIndependentUpdate, messageID);
        yield return StartCoroutine(WaitForRealSeconds(_messageAppearance));
	}
}

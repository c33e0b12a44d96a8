/*
 * End-of-game panel. On enable it hides the message text and statistics, fills the death count and
 * formatted total time from PlayerData, and disables the Next button. OnShow starts a sequence on
 * real time: fade the text in, then out, then switch to the statistics between two screen fades,
 * and finally enable Next. Next's release, or back once Next is enabled, clears _isShowing and
 * releases anyone waiting in WaitForHiding.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class UI_CompletePanel : BasePanel
{
	private const string tweenID = "UI_CompletePanel.alpha";
	private const float showCompleteDuration = 4f;

	private tk2dTextMesh _textMesh;
	private tk2dTextMesh _textTime;
	private tk2dTextMesh _textDeath;
	private Transform _statistics;
	private UI_DialogButton _btnNext;

	private void Awake()
	{
		var myTransform = transform;
		// Each child path must exist under the panel, or the GetComponent call throws here.
		_textMesh = myTransform.FindChild( "Text" ).GetComponent<tk2dTextMesh>();
		_textTime = myTransform.FindChild( "Statistics/AnchorMR/TimeValue" ).GetComponent<tk2dTextMesh>();
		_textDeath = myTransform.FindChild( "Statistics/AnchorMR/DeathValue" ).GetComponent<tk2dTextMesh>();
		_statistics = myTransform.FindChild( "Statistics" );
		_btnNext = myTransform.FindChild( "ButtonNext").GetComponent<UI_DialogButton>();
	}
	
	private void OnEnable()
	{
		_textMesh.color = Utils.ChangeTransparent( _textMesh.color, 0f );
		_statistics.gameObject.SetActive( false );

		_textDeath.text = PlayerData.instance.TotalDeathCount.ToString();
		_textTime.text = Utils.FormatTime( PlayerData.instance.TotalGameTime );

		// Subscribed on enable and removed on disable, so re-enabling the panel never adds a
		// second handler.
		_btnNext.OnUp += OnNextButtonUp;
		_btnNext.enabled = false;

		// Submits the achievement when the total game time is at most 1800.
		if (PlayerData.instance.TotalGameTime <= 1800)
			GameCenterExample.instance.SubmitAchievment("expedition.achievment.id5");
	}

	private void OnDisable()
	{
		_btnNext.OnUp -= OnNextButtonUp;
		_isShowing = false;
		// Kills the text tween by its ID, so no fade keeps running on a disabled panel.
		HOTween.Kill( tweenID );	
	}

	private IEnumerator IEShowComplete()
	{
		_isShowing = true;
		yield return StartCoroutine( WaitForRealSeconds( 1f ));
		// The time-scale-independent tween and WaitForRealSeconds keep the sequence moving even
		// when timeScale is zero.
		Tweener tweener = AnimationUtils.animateAlpha( _textMesh, showCompleteDuration, 1f, UpdateType.TimeScaleIndependentUpdate, tweenID );
		yield return StartCoroutine( tweener.WaitForCompletion());

		yield return StartCoroutine( WaitForRealSeconds( 1f ));
		tweener = AnimationUtils.animateAlpha( _textMesh, showCompleteDuration, 0f, UpdateType.TimeScaleIndependentUpdate, tweenID );
		yield return StartCoroutine( tweener.WaitForCompletion());


		yield return StartCoroutine( UI_Manager.instance.uiEffects.ShowFadeIn( 0) );
		_statistics.gameObject.SetActive( true );
		yield return StartCoroutine( UI_Manager.instance.uiEffects.ShowFadeOut( 1) );
		// The enabled flag on Next also marks that the sequence has finished, which
		// OnApplicationBack checks.
		_btnNext.enabled = true;
	}

	private void OnNextButtonUp( UI_BaseButton button )
	{
		_btnNext.enabled = false;
		_isShowing = false;
	}

	public override void OnShow()
	{
		StartCoroutine( IEShowComplete());
		// Re-arms the back action, so back triggers Next at most once per show.
		_ignoreBackButton = false;
	}

	public override void OnApplicationBack()
	{
		if ( !_ignoreBackButton && _btnNext.enabled ) {
			_ignoreBackButton = true;
			OnNextButtonUp( _btnNext );
		}
	}
}

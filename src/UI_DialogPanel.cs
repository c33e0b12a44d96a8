/*
 * Runs dialog sequences: a list of centered messages under a bottom caption, shown either by
 * fading each message in and out or by typing it letter by letter with a click sound. A standalone
 * typed caption can also be shown. Only one message sequence runs at a time, held in routine, so a
 * new call stops the previous one. Next and the back key set _skipMessage to cut the current wait
 * or typing short, while Skip stops the sequence outright. _isShowing is raised while a sequence
 * runs and cleared when it ends or is stopped.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Holoville.HOTween;

public class UI_DialogPanel : BasePanel
{
	private const float showMessageDuration = 5f;
	private const float extinctionMessageDuration = 1f;
	private const string messageAlphaTweenID = "UI_Dialog.MessageAlpha";
	/// <summary>
	/// Marks a tk2d inline color code. Typing copies the whole code in one step so a half-typed
	/// code is never displayed.
	/// </summary>
	private const char instylingStartSymbol = '^';
	/// <summary>
	/// After any of these characters, typing waits twice the normal delay.
	/// </summary>
	private const string separators = ".,!?";

	[SerializeField]
	private AudioClip _backgroundMusic = null;

	private UI_DialogButton _buttonSkip = null;
	private UI_DialogButton _buttonNext = null;
	private tk2dTextMesh _centerTextMesh = null;
	private tk2dTextMesh _bottomTextMesh = null;
	private Color _btnSkipTextMeshColor = new Color();

	private Transform _anchorMC = null;
	private Transform _anchorLL = null;
	private Transform _anchorLR = null;

	/// <summary>
	/// Current message coroutine, kept so a new call or the Skip button can stop it.
	/// </summary>
	private IEnumerator routine = null;

	/// <summary>
	/// Set by Next. Each wait or typing loop that checks it ends early, and each sequence resets it
	/// before its next step.
	/// </summary>
	private bool _skipMessage = false;

	private tk2dSprite _backgroundSprite = null;

	private void Awake()
	{
		Transform myTransform = this.transform;

		_anchorLL = myTransform.FindChild("AnchorLL");
		_anchorMC = myTransform.FindChild("AnchorMC");
		_anchorLR = myTransform.FindChild("AnchorLR");

		_centerTextMesh = myTransform.FindChild("AnchorMC/CenterTextMesh").GetComponent<tk2dTextMesh>();
		_bottomTextMesh = myTransform.FindChild("AnchorLL/BottomTextMesh").GetComponent<tk2dTextMesh>();
		_buttonSkip = myTransform.FindChild("AnchorLR/ButtonSkip").GetComponent<UI_DialogButton>();
		_buttonNext = myTransform.FindChild("AnchorLR/ButtonNext").GetComponent<UI_DialogButton>();
		_backgroundSprite = myTransform.FindChild("AnchorMC/Background/Background").GetComponent<tk2dSprite>();
	}
	private void OnEnable()
	{
		_buttonSkip.gameObject.SetActive(false);
        _buttonNext.gameObject.SetActive(false);
		_anchorLR.gameObject.SetActive(true);
		_anchorMC.gameObject.SetActive(true);
		_bottomTextMesh.color = Color.white;

		// Handlers are added here and removed in OnDisable, so re-enabling the panel does not
		// attach them twice.
		_buttonSkip.OnUp += OnSkipButtonUp;
		_buttonNext.OnUp += OnNextButtonUp;
	}
	private void OnDisable()
	{
		_isShowing = false;
		
		// Stops any message fade still tweening the text.
		HOTween.Kill(messageAlphaTweenID);
	    
		_buttonSkip.OnUp -= OnSkipButtonUp;
		_buttonNext.OnUp -= OnNextButtonUp;
	}

	public void ShowDialogAlpha(string bottomText, string[] messages)
	{
		// The coroutine hides Next again during its opening 1.5 s wait.
		_buttonNext.gameObject.SetActive(true);
		_buttonNext.enabled = true;
		if(routine!=null) StopCoroutine(routine);
	    routine =  IEShowDialogAlpha(bottomText, messages);
		StartCoroutine(routine);
	}

	public void ShowDialogPrint(string bottomText, string[] messages, float messageDelay = 0.25f, float characterDelay = 0.025f, float beforeDelay = 0.5f)
	{
		_buttonNext.gameObject.SetActive(true);

        if (routine != null) StopCoroutine(routine);
	    routine = IEShowDialogPrint(bottomText, messages, messageDelay, characterDelay, beforeDelay);
        StartCoroutine(routine);
	}

	public void ShowBottomText(string text)
	{
		// Hides the message area and buttons so only the caption shows. OnEnable brings them back.
		_buttonSkip.gameObject.SetActive(false);
        _buttonNext.gameObject.SetActive(false);
		_anchorLR.gameObject.SetActive(false);
		_anchorMC.gameObject.SetActive(false);
        // Started by name so HideBottomText can stop it with StopCoroutine by the same name.
        StartCoroutine("ShowBottomTextPrint", text);
	}

	public void HideBottomText()
	{
		StopCoroutine("ShowBottomTextPrint");
		_isShowing = false;
		if(_bottomTextMesh!=null)
		_bottomTextMesh.text = string.Empty;
	}

	private IEnumerator IEShowDialogAlpha(string bottomText, string[] messages)
	{
		_isShowing = true;
		
		_bottomTextMesh.text = string.Empty;
	    _centerTextMesh.text = string.Empty;

        _buttonNext.gameObject.SetActive(false);
		// This is a scaled-time wait, like the hold loop below, so it advances only while
		// Time.timeScale is above zero.
		yield return new WaitForSeconds(1.5f);
		_bottomTextMesh.text = bottomText;
		_bottomTextMesh.color = new Color(1, 1, 1, 0);
		// Fades the caption in over one second without waiting for it, so the messages start at
		// the same time.
		HOTween.To(_bottomTextMesh, 1, "color",
							new Color(_bottomTextMesh.color.r, _bottomTextMesh.color.g, _bottomTextMesh.color.b, 1)).Play();
		
		_buttonNext.gameObject.SetActive(true);
		foreach(string message in messages)
		{
		    _buttonNext.enabled = true;
			_skipMessage = false;

			_centerTextMesh.text = message;
			_centerTextMesh.color = new Color(1, 1, 1, 0);
			Tweener tweener =
				HOTween.To(_centerTextMesh, extinctionMessageDuration, new TweenParms().Prop("color", new Color(1, 1, 1, 1)).Id(messageAlphaTweenID));
			while(!tweener.isEmpty && !tweener.isComplete) yield return 0;
			
			float showTime = showMessageDuration;
			// Holds the message for up to 5 seconds, or less if Next is pressed.
			while(!_skipMessage && showTime > 0)
			{
				showTime -= Time.deltaTime;
				yield return 0;
			}

			tweener =
				HOTween.To(_centerTextMesh, extinctionMessageDuration, new TweenParms().Prop("color", new Color(1, 1, 1, 0)).Id(messageAlphaTweenID));
			while(!tweener.isEmpty && !tweener.isComplete) yield return 0;
		}
		_isShowing = false;
	}

	/// <summary>
	/// Counts the characters after the code letter in each tk2d color code: ^c takes 4 hex digits,
	/// ^g and ^C take 8, and ^G takes 16.
	/// </summary>
	private static Dictionary<char, int> stylingCharCounts = new Dictionary<char, int>
	{
		{'c', 4},
		{'g', 8},
		{'C', 8},
		{'G', 16}
	};
	
	private IEnumerator IEShowDialogPrint(string bottomText, string[] messages, float messageDelay = 0.25f, float characterDelay = 0.025f, float beforeDelay = 0.5f)
	{
		_isShowing = true;

		_bottomTextMesh.text = bottomText;
	    _centerTextMesh.text = string.Empty;
		yield return StartCoroutine(WaitForRealSeconds(beforeDelay));
		foreach(string message in messages)
		{
			_skipMessage = false;
            _buttonNext.enabled = true;

	        _centerTextMesh.text = string.Empty;

		    // Restores full opacity, because the previous message ended faded out.
		    _centerTextMesh.color = new Color(1, 1, 1, 1);

            Tweener tweener = null;


			for(int i = 0; i < message.Length; i++)
			{
				_centerTextMesh.text += message[i];
				// For ^cF00F the inner loop runs j = 0..4, appending c, F, 0, 0, F. It leaves i on
				// the last digit, so the whole code is added in one step.
				if(message[i] == instylingStartSymbol)
			    {
			        var endstylingsymbol = message[i + 1];
			        if (stylingCharCounts.ContainsKey(endstylingsymbol))
			        {
			            for (int j = 0; j <= stylingCharCounts[endstylingsymbol]; j++)
			            {
				            _centerTextMesh.text += message[++i];
			            }
			        }
				}
			    
                // Next ends typing early. The text typed so far still goes through the pause and
                // fade below.
                if(_skipMessage) break;

                if (char.IsLetterOrDigit(message[i]))
                {
                    // Time scale is set to 1 for the sound call and then to 0, so after any letter
                    // or digit the game is left paused.
                    Time.timeScale = 1;
					AudioSource.PlayClipAtPoint(_backgroundMusic, SoundManager.instance.AudioListenerTarget.position, 0.5f);
				    Time.timeScale = 0;
                } 
                else if (separators.Contains(message[i]))
                {
                    // With the default delay of 0.025 this pauses 0.05 s after punctuation, in
                    // place of the normal wait.
                    yield return StartCoroutine(WaitForRealSeconds(2 * characterDelay));
                    continue;
                }

                yield return StartCoroutine(WaitForRealSeconds(characterDelay));
			}
            // Next is re-enabled and the flag cleared, so a press during typing does not also cut
            // the pause.
            _buttonNext.enabled = true;
		    _skipMessage = false;

			// Waits messageDelay in slices of at most 0.2 s so Next can be checked between them.
			// For example, 0.25 waits 0.2 and then 0.05.
			for(float i = 0; i < messageDelay; i+=0.2f)
			{
				if(_skipMessage) break;
				yield return StartCoroutine(WaitForRealSeconds(Mathf.Min(0.2f, messageDelay - i)));
			}

		    // Fades out with time-scale-independent updates, so it finishes even with
		    // Time.timeScale at 0.
		    tweener =
			    AnimationUtils.animateAlpha(_centerTextMesh, 0.5f, 0, UpdateType.TimeScaleIndependentUpdate, messageAlphaTweenID);
			while(!tweener.isEmpty && !tweener.isComplete) yield return 0;
		}
		_isShowing = false;
	}

	private IEnumerator ShowBottomTextPrint(string text)
	{
		_isShowing = true;
		
		_bottomTextMesh.text = string.Empty;
		for(int i = 0; i < text.Length; i++)
		{
		    _bottomTextMesh.text += text[i];
		    if (text[i] == instylingStartSymbol)
		    {
		        var endstylingsymbol = text[i + 1];
		        if (stylingCharCounts.ContainsKey(endstylingsymbol))
		        {
		            for (int j = 0; j <= stylingCharCounts[endstylingsymbol]; j++)
		            {
		                _bottomTextMesh.text += text[++i];
		            }
		        }
		    }
		    
			// Plays the clip once per letter or digit. Punctuation waits 0.11 s and other
			// characters 0.055 s, in scaled time. The caption then stays for 1 s and fades out
			// over 0.5 s.
			if(char.IsLetterOrDigit(text[i]))
			{
				SoundManager.instance.backgroundAudio.PlayOneShot(_backgroundMusic);
			}
            else if(separators.Contains(text[i]))
			{
               yield return new WaitForSeconds(0.11f);
			   continue;
			}
			yield return new WaitForSeconds(0.055f);
		}
		yield return new WaitForSeconds(1f);
		Tweener tweener =
			HOTween.To(_bottomTextMesh, 0.5f, new TweenParms().Prop("color", new Color(1, 1, 1, 0)).Id(messageAlphaTweenID));
		while(!tweener.isEmpty && !tweener.isComplete) yield return 0;

		_isShowing = false;
	}

	public void SetIntroBackground()
	{
		_backgroundSprite.SetSprite("background_intro");
	}
	public void SetDialogBackground()
	{
		_backgroundSprite.SetSprite("background_black");
	}

	private void OnSkipButtonUp(UI_BaseButton button)
	{

		// Skip ends the whole sequence: fades are killed, the coroutine is stopped and the panel
		// is marked as not showing.
		button.enabled = false;
		HOTween.Kill(messageAlphaTweenID);
		StopCoroutine(routine);
		_isShowing = false;
	}
	private void OnNextButtonUp(UI_BaseButton button)
	{
		button.enabled = false;
		_skipMessage = true;
	}

	public override void OnShow()
	{
		_isShowing = true;
		_ignoreBackButton = false;
	}

	public override void OnApplicationBack()
	{
		if (_ignoreBackButton) return;
		// Next takes priority over Skip. Each handler disables its button, so a second back press
		// falls through to Skip if it is enabled, or does nothing.
		if (_buttonNext.enabled)
		{
            OnNextButtonUp(_buttonNext);
        }
		else if (_buttonSkip.enabled)
		{
			OnSkipButtonUp(_buttonSkip);
		}
	}
}

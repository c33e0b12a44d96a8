/*
 * Collider-backed button whose Press and Unpress calls drive a four-state machine and raise
 * events. A press from a released state fires OnClick and then OnPress, and a repeated press fires
 * only OnPress. An unpress from a pressed state fires OnUp and then OnRelease; otherwise only
 * OnRelease fires. The button registers with UI_Manager on enable and unregisters on disable.
 * Subclasses override the DoOn hooks for visuals, and the alpha methods, which are empty here.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(Collider))]
public class UI_BaseButton : MonoBehaviour
{
	public event Action<UI_BaseButton> OnClick;
	public event Action<UI_BaseButton> OnPress;
	public event Action<UI_BaseButton> OnUp;
	public event Action<UI_BaseButton> OnRelease;

	public AudioClip ClickAudioClip;
	public AudioClip ReleaseAudioClip;

	AudioSource _audioSource;
	/// <summary>
	/// Adds an AudioSource the first time one is needed and caches it.
	/// </summary>
	public AudioSource audioSource
	{
		get {
			if ( _audioSource == null ) {
				gameObject.AddComponent<AudioSource>();
				_audioSource = GetComponent<AudioSource>();
			}
			return _audioSource;
		}
	}

	enum UIButtonStateEnum
	{
		None = 0,
		Click,
		Down,
		Up
	}
	/// <summary>
	/// Click follows a fresh press, Down a repeated press, Up a release from pressed, and None an
	/// idle button.
	/// </summary>
	UIButtonStateEnum _state = UIButtonStateEnum.None;
	public bool isPressed { get { return _state == UIButtonStateEnum.Click || _state == UIButtonStateEnum.Down; } }
	public bool isClicked { get { return _state == UIButtonStateEnum.Click; } }
	public bool isUped { get { return _state == UIButtonStateEnum.Up; } }
	public bool isReleased { get { return _state == UIButtonStateEnum.Up || _state == UIButtonStateEnum.None; } }

	public bool Visible { get; protected set; }

	protected virtual void OnEnable()
	{
		RegisterButton ();
	}

	protected virtual void OnDisable()
	{
		// Resetting to None means a button disabled mid-press starts released again, so its next
		// Press fires OnClick.
		_state = UIButtonStateEnum.None;
		UnregisterButton ();
	}

	public void Press()
	{
		// Trace: None, then Press gives Click (OnClick, OnPress). Press again gives Down (OnPress
		// only). Unpress gives Up (OnUp, OnRelease). Unpress again gives None (OnRelease only).
		if ( isReleased ) {
			_state = UIButtonStateEnum.Click;
			DoOnClick();
			if ( ClickAudioClip != null )
				audioSource.PlayOneShot( ClickAudioClip );
		} else {
			_state = UIButtonStateEnum.Down;
		}
		DoOnPress();
	}

	public void Unpress()
	{
		if ( isPressed ) {
			_state = UIButtonStateEnum.Up;
			DoOnUp();
			if ( ReleaseAudioClip != null )
				audioSource.PlayOneShot( ReleaseAudioClip );
		} else {
			_state = UIButtonStateEnum.None;
		}
		DoOnRelease();
	}

	protected virtual void DoOnClick()
	{
		if ( OnClick != null )
			OnClick( this );
	}

	protected virtual void DoOnPress()
	{
		if ( OnPress != null )
			OnPress( this );
	}

	protected virtual void DoOnUp()
	{
		if ( OnUp != null )
			OnUp( this );
	}

	protected virtual void DoOnRelease()
	{
		if ( OnRelease != null )
			OnRelease( this );
	}

	private void RegisterButton()
	{
		UI_Manager.instance.AddButton( this );
	}

	private void UnregisterButton()
	{
		// Unregistering checks for a null manager; registration does not.
		if (UI_Manager.instance != null) {
			UI_Manager.instance.RemoveButton( this );
		}
	}

	public virtual void Hide()
	{
		Visible = false;
		gameObject.SetActive( false );
	}

	public virtual void Show()
	{
		Visible = true;
		gameObject.SetActive( true );
	}

	public virtual void SetVisible( bool visible )
	{
		if ( visible )
			Show();
		else 
			Hide();
	}

	/// <summary>
	/// Empty hooks that sprite-based subclasses override.
	/// </summary>
	public virtual void SetAlpha( float alpha )
	{
	}

	public virtual void SetAlphaImmediately( float alpha )
	{
	}

	public virtual void Fade( float duration, float alpha )
	{
	}
}

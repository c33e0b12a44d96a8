/*
 * Base for switchable effects: Play activates the object and marks it playing, and
 * SetActive(false) also clears the playing flag.
 */
using UnityEngine;

public abstract class Effect : MonoBehaviour
{
	protected bool _isPlaying;
	public bool isPlaying { get { return _isPlaying; } }

	public virtual void Play()
	{
		SetActive( true );
		_isPlaying = true;
	}

	public virtual void Stop()
	{
		_isPlaying = false;
	}

	public virtual void SetActive( bool active )
	{
		gameObject.SetActive( active );
		_isPlaying = _isPlaying && active;
	}
}

/*
 * Base for UI panels: subclasses set _isShowing while the panel is on screen, and callers can
 * yield on WaitForHiding until it clears. WaitForRealSeconds counts unscaled real time, so it
 * still advances while Time.timeScale is zero.
 */
using UnityEngine;
using System.Collections;

public abstract class BasePanel : MonoBehaviour
{
	public AudioClip clip;
	protected bool _isShowing;
	public bool isShowing { get { return _isShowing; } }


	public void SetActiveGameObject( bool active ) {
		gameObject.SetActive( active );
	}

	public IEnumerator WaitForHiding()
	{
		while ( _isShowing ) {
			yield return null;
		}
	}

	/// <summary>
	/// Lets a subclass make the back action fire at most once.
	/// </summary>
	protected bool _ignoreBackButton;

	public abstract void OnShow();
	
	public virtual void OnApplicationBack() {}
	
	public IEnumerator WaitForRealSeconds( float time )
	{
		float start = Time.realtimeSinceStartup;
		while( Time.realtimeSinceStartup < start+time )
			yield return null;
	}
}

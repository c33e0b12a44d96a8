/*
 * Effect that fades a tiled sprite's alpha in or out over one second. Play and Stop act only when
 * isPlaying changes, and they cancel running coroutines first, so a quick toggle restarts the
 * fade. ShowLines and HideLines force the starting alpha, kill the previous tween by ID, and
 * return an enumerator that ends when the tween completes. HideLines also deactivates the object
 * when its fade finishes.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;


public class UI_LinesEffect : Effect
{
	private tk2dTiledSprite _tiledSprite;

	const string tweenID = "UI_LinesEffect.alpha";

	private void Awake()
	{
		_tiledSprite = transform.FindChild( "TiledSprite" ).GetComponent<tk2dTiledSprite>();
	}

	public IEnumerator ShowLines( float time )
	{
		gameObject.SetActive( true );
		// Killing by ID stops a half-finished fade so the opposite one can start. A killed hide
		// tween never runs its deactivate callback.
		HOTween.Kill( tweenID );
		var color = _tiledSprite.color;
		// The start alpha is forced to 0 instead of read from the sprite, so an interrupted hide
		// jumps to transparent.
		_tiledSprite.color = new Color( color.r, color.g, color.b, 0 );
		var finalColor = new Color( color.r, color.g, color.b, 1 );
		var tweener = HOTween.To( _tiledSprite, time, new TweenParms().Prop( "color", finalColor ).Id( tweenID ));
		return tweener.WaitForCompletion();
	}

	public IEnumerator HideLines( float time )
	{
		gameObject.SetActive( true );
		HOTween.Kill( tweenID );
		var color = _tiledSprite.color;
		_tiledSprite.color = new Color( color.r, color.g, color.b, 1 );
		var finalColor = new Color( color.r, color.g, color.b, 0 );
		var tweener = HOTween.To( _tiledSprite, time, new TweenParms().Prop( "color", finalColor ).OnComplete( () => gameObject.SetActive( false ) ).Id( tweenID ));
		return tweener.WaitForCompletion();
	}

	/// <summary>
	/// Sets the full colour including alpha; the next fade keeps only its RGB.
	/// </summary>
	public void SetColor( Color color )
	{
		_tiledSprite.color = color;
	}

	public override void Play()
	{
		if ( !isPlaying ) {
			base.Play();
			StopAllCoroutines();
			StartCoroutine( ShowLines( 1f ));
		}
	}

	public override void Stop()
	{
		if ( isPlaying ) {
			base.Stop();
			StopAllCoroutines();
			StartCoroutine( HideLines( 1f ));
		}
	}
}

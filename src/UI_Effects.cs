/*
 * Facade over three child effects found under fixed child names, each looked up on first access
 * and cached. The fade calls pass through the fading child's enumerators, and the line and
 * particle calls forward to their effect's Play, Stop or colour setter.
 */
using UnityEngine;
using System.Collections;

public class UI_Effects : MonoBehaviour
{
	private UI_Fading _uiFading;
	private UI_LinesEffect _uiLinesEffect;
	private UI_ParticleEffect _uiParticleEffect;

	public UI_Fading uiFading {
		get {
			// A missing child throws on first access rather than when the object is created.
			if ( _uiFading == null ) {
				_uiFading = transform.FindChild( "FadeInOut" ).GetComponent<UI_Fading>();
			}
			return _uiFading;
		}
	}

	public UI_LinesEffect uiLinesEffect {
		get {
			if ( _uiLinesEffect == null ) {
				_uiLinesEffect = transform.FindChild("Lines").GetComponent<UI_LinesEffect>();
			}
			return _uiLinesEffect;
		}
	}


	public UI_ParticleEffect uiParticleEffect {
		get {
			if ( _uiParticleEffect == null ) {
				_uiParticleEffect = transform.FindChild("EarthParticles").GetComponent<UI_ParticleEffect>();
			}
			return _uiParticleEffect;
		}
	}

	/// <summary>
	/// Returns the enumerator without starting it; the caller must run it, for example with
	/// StartCoroutine as UI_CompletePanel does.
	/// </summary>
	public IEnumerator ShowFadeIn( float time )
	{
		return uiFading.ShowFadeIn( time );
	}

	public IEnumerator ShowFadeOut( float time )
	{
		return uiFading.ShowFadeOut( time );
	}

	public void ShowLines()
	{
		uiLinesEffect.Play();
	}

	public void HideLines()
	{
		uiLinesEffect.Stop();
	}

	public void SetLinesColor( Color color )
	{
		uiLinesEffect.SetColor( color );
	}

	public void ShowEarthParticles()
	{
		uiParticleEffect.Play();
	}

	public void HideParticles()
	{
		uiParticleEffect.Stop();
	}
}

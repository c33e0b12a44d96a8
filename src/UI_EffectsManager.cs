/*
 * Public wrappers that forward effect requests to UI_Manager's effects object, so other components
 * can call them directly.
 */
using UnityEngine;

public class UI_EffectsManager : CacheBehaviour {
	public void ShowLinesEffect() {
		UI_Manager.instance.uiEffects.ShowLines();
	}
	
	public void HideLinesEffect() {
		UI_Manager.instance.uiEffects.HideLines();
	}
	
	public void ShowEarthParticles () {
		UI_Manager.instance.uiEffects.ShowEarthParticles();
	}
	
	public void HideEarthParticles () {
		UI_Manager.instance.uiEffects.HideParticles();
	}
	
	public void ShowFadeIn (float time) {
		// The fade coroutine runs on this component, so it stops if this object is deactivated or
		// destroyed.
		StartCoroutine ( UI_Manager.instance.uiEffects.ShowFadeIn (time));
	}
	
	public void ShowFadeOut (float time) {
		StartCoroutine ( UI_Manager.instance.uiEffects.ShowFadeOut (time));
	}
}

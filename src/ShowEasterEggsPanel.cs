/*
 * Opens the easter eggs panel and restores the saved audio state after the panel coroutine has
 * finished.
 */
using UnityEngine;
using System.Collections;

public class ShowEasterEggsPanel : CacheBehaviour {

	public void Do() {
		StartCoroutine(IEShowEasterEggs());
	}

	private IEnumerator IEShowEasterEggs() {
		
		SoundManager soundManager = SoundManager.instance;
		UI_Manager uiManager = UI_Manager.instance;
		// The listener and background clip are saved before the panel is shown and loaded back
		// after it.
		soundManager.SaveAudioListner();
		soundManager.SaveBackgroundClip();
		
		// Yielding on StartCoroutine waits for the whole panel coroutine, so the restore below
		// runs only after it ends.
		yield return StartCoroutine(uiManager.IESetShowPanels(new BasePanel[] { uiManager.uiEasterEggs, null}, true));
		
		soundManager.LoadAudioListner();
		soundManager.LoadBackgroundClip();
		
	}
}

/*
 * Plays _clip when PlayCip is called, either as a one-shot on the background audio source or as
 * the new background music.
 */
using UnityEngine;

public class PlayClipAction : CacheBehaviour {

	public AudioClip _clip;
	public PlayType playType;
	
	public void PlayCip ()
	{
		switch (playType) {
			case PlayType.OneShot:
			   SoundManager.instance.backgroundAudio.PlayOneShot (_clip);
			 break;
			
			case PlayType.Normal:
				// Normal replaces the background music with _clip, whereas OneShot plays it over
				// the current track.
				SoundManager.instance.SetBackgroundMusic(_clip, 0);
			 break;
			 
		}
	}
}

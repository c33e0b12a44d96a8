/*
 * Each qualifying enter sets the background music to _clip.
 */
using UnityEngine;

public class StartClipTrigger : BaseTrigger {
	
	[SerializeField]
	private AudioClip _clip;
	
	protected override void TriggerEnter2D(Collider2D other)
	{
		SoundManager.instance.SetBackgroundMusic(_clip, 0);
	}
}

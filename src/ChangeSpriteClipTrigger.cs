/*
 * On the first qualifying enter, makes a tk2d sprite animator play newClip or stop, as play says.
 */
using UnityEngine;

public class ChangeSpriteClipTrigger : BaseTrigger {

	
	public tk2dSpriteAnimator target;
	public bool play;
	// play = false, stop
	
	public string newClip = string.Empty;
	
	
	protected override void TriggerEnter2D(Collider2D other)
	{
		// Disables the cached collider first, so later contacts stop reaching this trigger.
		cachedCollider2D.enabled = false;

		// Unity's bool conversion skips a missing or destroyed target.
		if (target)
		{
			if (play)
			{
				target.Play(newClip);
			}
			else 
			{
				target.Stop();
			}
		}
	}
}

/*
 * On the first qualifying enter, plays or stops a legacy Animation component, as play says.
 */
using UnityEngine;

public class PlayAnimationTrigger : BaseTrigger {
	
	public Animation target;
	public bool play;
	// play = false, stop
	
	protected override void TriggerEnter2D(Collider2D other)
	{
		// Disables the cached collider first, so later contacts stop reaching this trigger.
		cachedCollider2D.enabled = false;
		
		if (target)
		{
			if (play)
			{
				target.Play();
			}
			else 
			{
				target.Stop();
			}
		}
	}
}

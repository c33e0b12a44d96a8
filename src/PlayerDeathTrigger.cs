/*
 * Each qualifying enter kills the player, whichever filtered collider it was.
 */
using UnityEngine;

public class PlayerDeathTrigger : BaseTrigger {
	protected override void TriggerEnter2D (Collider2D other)
	{
		LevelLogic.instance.player.PlayerDie();
	}
}

/*
 * On the first qualifying enter, disables its cached collider and asks LevelLogic to finish the
 * level.
 */
using UnityEngine;

public class FinishLevelTrigger : BaseTrigger {
	
	protected override void TriggerEnter2D(Collider2D other)
	{
		cachedCollider2D.enabled = false;

		LevelLogic.instance.FinishLevel();
	}
}

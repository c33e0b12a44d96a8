/*
 * On the first qualifying enter, disables its cached collider and asks LevelLogic to finish the
 * last level with targetLevel.
 */
using UnityEngine;

public class FinishLastLevelTrigger : BaseTrigger {
	
	[SerializeField]
	int targetLevel;
	
	protected override void TriggerEnter2D(Collider2D other)
	{
		cachedCollider2D.enabled = false;

		LevelLogic.instance.FinishLastLevel(targetLevel);
	}
}

/*
 * Deals 1 point of fire damage to the SpiderControl on each qualifying collider that enters.
 */
using UnityEngine;

public class SpiderDeathTrigger : BaseTrigger {
	
	protected override void TriggerEnter2D (Collider2D other)
	{
		// The layer and tag filters decide which colliders reach here, and each of them has to
		// carry a SpiderControl.
		SpiderControl spiderControl = other.GetComponent<SpiderControl>();
		spiderControl.ReceiveDamage(SpiderControl.DamageTypeEnum.Fire, 1);
	}
}

/*
 * On each qualifying enter or exit, sets this object's own layer to the index in _enter or _exit.
 */
using UnityEngine;

public class ChangeLayerTrigger : BaseTrigger {

	[SerializeField]
	private int _enter;
	[SerializeField]
	private int _exit;
	
	protected override void TriggerEnter2D(Collider2D other) {
		gameObject.layer = _enter;
	}	
	
	protected override void TriggerExit2D(Collider2D other) {
		gameObject.layer = _exit;
	}
}

/*
 * On the first doJob call it sets objectTransform's object active or inactive, as activeValue
 * says, and then never acts again.
 */
using UnityEngine;

public class ActiveTrigger : ConditionalTrigger {

	[SerializeField]
	private bool activeValue = false;
	[SerializeField]
	private Transform objectTransform;

	private bool _active = true;

	protected override void doJob (Collider2D other)
	{
		if (!_active) {
			return;
		}
		if (objectTransform != null)
		{
			objectTransform.gameObject.SetActive (activeValue);
		}
		// Cleared even when objectTransform is null, so a missing target still uses up the single
		// run.
		_active = false;
	}
}

/*
 * Runs each listed action's Do once, after the first physics step that follows this component's
 * start.
 */
using UnityEngine;
using System.Collections;

public class EventStart : CacheBehaviour {

	[SerializeField]
	private Action[] _actions;

	private IEnumerator Start() {

		// Start runs as a coroutine, so the actions wait until WaitForFixedUpdate resumes it.
		yield return new WaitForFixedUpdate();
		
		InvokeAction();
	}

	private void InvokeAction() {
		
		foreach (Action action in _actions) {
			action.Do();
		}
	}
	
}

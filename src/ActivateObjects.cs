/*
 * Sets every listed object active or inactive, as _activate says, when Do is called.
 */
using UnityEngine;

public class ActivateObjects : MonoBehaviour {

	[SerializeField]
	private GameObject[] _gameObjects;
	[SerializeField]
	private bool _activate;

	public void Do() {	
		foreach (GameObject go in _gameObjects) {
			// Null entries in the list are skipped.
			if (go != null) {
				go.SetActive(_activate);
			}
		}
	}	
}

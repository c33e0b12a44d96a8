/*
 * Creates a copy of _prefab when DoSpawn is called, at _transform's position and rotation if one
 * is set.
 */
using UnityEngine;

public class SpawnObject : MonoBehaviour {

	[SerializeField]	
	private Transform _transform; 
	[SerializeField]
	private GameObject _prefab; 

	#region Methods

	public void DoSpawn() {
		if (_transform != null) {
			Object.Instantiate(_prefab, _transform.position, _transform.rotation);
		} else {
			// Without _transform, the copy keeps the prefab's own position and rotation.
			Object.Instantiate(_prefab);
		}
	}
	#endregion
}

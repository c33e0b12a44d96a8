/*
 * Creates a copy of _spawnedPrefab at _transform's position and rotation when Do is called.
 */
using UnityEngine;

public class SpawnPrefab : CacheBehaviour {

	[SerializeField]
	private Transform _spawnedPrefab;
	[SerializeField]
	private Transform _transform;
	
	public void Do() {
		// Cloning a Transform clones its whole GameObject.
		Object.Instantiate(_spawnedPrefab, _transform.position, _transform.rotation);
	}
}

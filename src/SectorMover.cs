using UnityEngine;

/// <summary>
/// Holds a speed value that other components can read; nothing moves here.
/// </summary>
public class SectorMover : MonoBehaviour {
	private Transform cachedTransform;
	/// <summary>
	/// Use for at start speed set
	/// </summary>
	[SerializeField] public float speed = 100f;

	void Update() {
	}
}

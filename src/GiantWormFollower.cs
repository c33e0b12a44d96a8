/*
 * Makes a body segment trail a target transform, keeping the offset it had from the target at
 * Awake, with separate lerp speeds for x and y, while slerping its rotation toward the target.
 * SetFastFollowing lets another script raise those speeds for a while. Save and Revert snapshot
 * and restore position and rotation through LevelLogic registration.
 */
using UnityEngine;
using System.Collections;

public class GiantWormFollower : CacheBehaviour, IRevertible {

	[SerializeField]
	private float rotSpeed = 5.0f;
	[SerializeField]
	private float smoothFactorX = 0.3f;
	[SerializeField]
	private float smoothFactorY = 0.3f;
	[SerializeField]
	private Transform followTarget;

	private float startSmoothFactorX;
	private float startSmoothFactorY;

	private Vector3 delta;
	private Vector3 destination;
	private Vector3 offset;
	private float offsetLength;
	private object[] _data;

	public void SetFastFollowing(float time, bool setX, bool setY) {
		StartCoroutine(IESetFastFollowing(time, setX, setY));
	}

	IEnumerator IESetFastFollowing(float time, bool setX, bool setY) {
		// At 60 fps, 100 times deltaTime is about 1.67 and Lerp clamps t to 1, so the chosen axis
		// snaps to its destination each frame; the default 0.3 moves only 0.5% of the gap per
		// frame.
		smoothFactorX = setX ? 100f : startSmoothFactorX;
		smoothFactorY = setY ? 100f : startSmoothFactorY;

		yield return new WaitForSeconds(time);

		// Both axes return to their Awake values after the delay, whichever flags were set.
		smoothFactorX = startSmoothFactorX;
		smoothFactorY = startSmoothFactorY;
	}

	void Awake() {
		offset = followTarget.position - cachedTransform.position;
		offsetLength = offset.magnitude;

		startSmoothFactorX = smoothFactorX;
		startSmoothFactorY = smoothFactorY;

	}

	// Use this for initialization
	void Start() {
		if(LevelLogic.instance != null)
			LevelLogic.instance.RegisterRevertibleObject(this);
	}

	// Update is called once per frame
	void Update() {
		delta = followTarget.position - cachedTransform.position;
		// This works out to target minus offset: with offset (2,0,0) and the target at (10,5,0),
		// the destination is (8,5,0).
		destination = cachedTransform.position - offset + delta;

		LookAt2D(followTarget.position);

		// The x pass keeps the current y and the y pass keeps the new x, so each axis eases at its
		// own rate; both passes also move z toward the destination z.
		cachedTransform.position = Vector3.Lerp(cachedTransform.position, new Vector3(destination.x, cachedTransform.position.y, destination.z), Time.deltaTime * smoothFactorX);
		cachedTransform.position = Vector3.Lerp(cachedTransform.position, new Vector3(cachedTransform.position.x, destination.y, destination.z), Time.deltaTime * smoothFactorY);
	}

	void OnDestroy() {
		if(LevelLogic.instance != null)
			LevelLogic.instance.UnregisterRevertibleObject(this);
	}

	/// <summary>
	/// Save position to revert with level becoming.
	/// </summary>
	public void Save() {
		if(_data == null) {
			_data = new object[2];
		}
		_data[0] = cachedTransform.position;
		_data[1] = cachedTransform.rotation;
	}

	/// <summary>
	/// Revert position to level start.
	/// </summary>
	public void Revert() {
		if(_data == null) {
			return;
		}
		cachedTransform.position = (Vector3)_data[0];
		cachedTransform.rotation = (Quaternion)_data[1];
	}

	void LookAt2D(Vector3 worldPosition) {
		Vector3 targetDir = worldPosition - cachedTransform.position;
		float angle = Mathf.Atan2(targetDir.y, targetDir.x) * Mathf.Rad2Deg;
		// Subtracting 180 degrees turns the local negative x side toward the target: a target
		// straight to the right gives angle 0 and a rotation of -180.
		var rot = Quaternion.AngleAxis(angle - 180, Vector3.forward);
		cachedTransform.rotation = Quaternion.Slerp(cachedTransform.rotation, rot, Time.deltaTime * rotSpeed);
	}

}

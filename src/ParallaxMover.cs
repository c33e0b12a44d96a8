/*
 * Scrolls a sprite to the right at speed units per second while moving is allowed, jumping it back
 * by twice its width once its local x passes that width. A static player-death event, subscribed
 * only while enabled, pauses it, and Revert through LevelLogic resumes it.
 */
using UnityEngine;

public class ParallaxMover : MonoBehaviour, IRevertible {
	/// <summary>
	/// Usually horizontal speed (10)
	/// </summary>
	[SerializeField] private float speed = 10;
	private bool isMoving = true;
	private Bounds _bounds;
	public SectorMover parentMover;

	private Transform cachedTransform;
	private tk2dSprite sprite;
	private float maxX, minX, length;
	private Vector3 startPos;

	private object[] data;

	void Awake() {
		cachedTransform = transform;
		sprite = GetComponent<tk2dSprite>();
		_bounds = sprite.renderer.bounds;
		// Width taken from the renderer bounds once at Awake.
		length = _bounds.size.x;
		minX = cachedTransform.localPosition.x * 3f;
		maxX = length;
		startPos = cachedTransform.localPosition;
	}

	void Start() {
		// LevelLogic.instance must exist by Start here.
		LevelLogic.instance.RegisterRevertibleObject(this);
	}

	void OnDestroy() {
		if(LevelLogic.instance != null)
			LevelLogic.instance.UnregisterRevertibleObject(this);
	}

	void OnEnable() {
		// Unsubscribing in OnDisable keeps the static event from calling disabled or destroyed
		// movers.
		PlayerControl.OnPlayerDie += PauseWhenPlayerDie;
	}

	void OnDisable() {
		PlayerControl.OnPlayerDie -= PauseWhenPlayerDie;
	}

	void Update() {
		if(Time.timeScale == 0f || !isMoving) return;

		cachedTransform.Translate(Vector3.right * speed * Time.deltaTime);

		// With a width of 20, reaching x 20.1 moves it to about -19.9, so it re-enters from the
		// left side.
		if(cachedTransform.localPosition.x > maxX) {
			cachedTransform.Translate(new Vector3(-length * 2f, 0, 0));
		}
	}

	/// <summary>
	/// Save position to revert if level go to "Game Over".
	/// </summary>
	public void Save() {
		if(data == null) {
			data = new object[1];
		}
		data[0] = isMoving;
	}

	/// <summary>
	/// Revert position to level start.
	/// </summary>
	public void Revert() {
		isMoving = true;
	}

	private void PauseWhenPlayerDie() {
		isMoving = false;
	}
}

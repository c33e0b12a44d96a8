/*
 * A debris piece that stays kinematic until Boom shows its sprite, hands it to physics, reparents
 * it to the current sector mover and pushes it with a random force while its child particles emit.
 * Save snapshots position, active state, parent and sprite visibility; Revert turns particles and
 * physics off and restores that snapshot.
 */
using UnityEngine;

public class RandomExplodedParts : MonoBehaviour, IRevertible {
	private float yForce = 500f, xForce = 500f;
	private ParticleSystem particles;
	private Transform cachedTransform;
	private Vector3 StartPosition;
	private tk2dSprite cachedSprite;
	private object[] data;

	public void Boom() {
		cachedSprite.renderer.enabled = true;
		rigidbody2D.isKinematic = false;
		transform.parent = SpaceShipLevelGenerator.currentMover.transform;
		// x force falls in -500 to 250 and y in about 167 to 500, so pieces always go up and more
		// often to the left.
		rigidbody2D.AddForce(new Vector2(Random.Range(-xForce, xForce / 2), Random.Range(yForce / 3, yForce)));
		particles.enableEmission = true;
	}

	void Awake() {
		StartPosition = transform.position;
		// Registration happens in Awake, so LevelLogic.instance must already exist then.
		LevelLogic.instance.RegisterRevertibleObject(this);
		cachedSprite = GetComponent<tk2dSprite>();
		particles = transform.FindChild("PartParticle").GetComponent<ParticleSystem>();
	}

	void Start() {
	}

	void OnDestroy() {
		if(LevelLogic.instance != null)
			LevelLogic.instance.UnregisterRevertibleObject(this);
	}


	// Update is called once per frame
	void Update() {
	}

	/// <summary>
	/// Save position to revert. If level restart happens.
	/// </summary>
	public void Save() {
		if(data == null) {
			data = new object[4];
		}
		data[0] = transform.position;
		data[1] = gameObject.activeInHierarchy;
		data[2] = transform.parent;
		data[3] = cachedSprite.renderer.enabled;
	}

	/// <summary>
	/// Revert position to level start.
	/// </summary>
	public void Revert() {
		// Physics and emission stop first so the piece is still when it is placed back.
		particles.enableEmission = false;
		rigidbody2D.isKinematic = true;
		Transform parent = (Transform)data[2];
		transform.parent = parent;
		// Save must run before Revert.
		transform.position = (Vector3)data[0];
		// The active state is applied after the move, so a piece saved inactive is hidden at its
		// saved place.
		gameObject.SetActive((bool)data[1]);
		cachedSprite.renderer.enabled = (bool)data[3];
	}
}

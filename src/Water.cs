/*
 * Makes a rectangular body of water whose height follows the vertical scale of the Mask child,
 * which HOTween moves between zero (ooze) and full height (flood). Every tween step calls Reshape,
 * which resizes the 2D trigger collider, clips the background and moves the surface particles to
 * the new water line. Rigidbodies inside the trigger are tracked in a dictionary, get buoyancy and
 * drag each physics step, and each has its own bubble coroutine. A body entering or leaving from
 * above the center gets a pooled splash and a clip. Save and Revert snapshot and restore the level
 * and any running tween so LevelLogic can rewind it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Holoville.HOTween;
using Holoville.HOTween.Core;

public class Water : BaseTrigger, IRevertible {

	[SerializeField]
	private float _density;

	[SerializeField]
	private float _resistance;

	[SerializeField]
	private float _oozeDuration = 10f;

	[SerializeField]
	private float _floodDuration = 10f;

	[SerializeField]
	private AnimationCurve _oozeCurve = AnimationCurve.Linear(0, 0, 1, 1);

	[SerializeField]
	private AnimationCurve _floodCurve = AnimationCurve.Linear(0, 0, 1, 1);

	[SerializeField]
	private AudioClip _waterSplashClip;

	private const string AUDIO_TWEEN_ID = "Water.audio";
	
	private tk2dSprite _mask;
	private Sequence _seqOoze;
	private Sequence _seqFlood;
	private tk2dClippedSprite _background;
	private AudioSource _audioSource;
	private BoxCollider _particlesCollider;
	private Transform _staticBubbleParticleRoot;
	private Transform _bubbleParticleRoot;
	private Transform _splashParticleRoot;
	
	/// <summary>
	/// Filled on trigger enter and emptied on exit. FixedUpdateTriggered2D reads bodies from here,
	/// so a collider must enter before it is simulated. The same collider entering twice without
	/// exiting makes Add throw.
	/// </summary>
	private Dictionary<Collider2D, Rigidbody2D> _inRigidbodies = new Dictionary<Collider2D, Rigidbody2D>();
	/// <summary>
	/// Keeps each body's bubble coroutine so TriggerExit2D can stop exactly that instance.
	/// </summary>
	private Dictionary<Collider2D, System.Collections.IEnumerator> _BubbleParticleSpawners = new Dictionary<Collider2D, IEnumerator>();

	private object[] _data;

	#region ABSTweenComponent
	/// <summary>
	/// A null, paused or empty sequence counts as not running, so Save records zero elapsed time
	/// for it and StopTweens leaves it alone.
	/// </summary>
	private bool isOozing {
		get {
			return _seqOoze != null && !_seqOoze.isPaused && !_seqOoze.isEmpty;
		}
	}
	private bool isFlooding {
		get {
			return _seqFlood != null && !_seqFlood.isPaused && !_seqFlood.isEmpty;
		}
	}
	#endregion


	#region Monobehaviour
	void Awake () {
		_mask = cachedTransform.FindChild("Mask").GetComponent<tk2dSprite>();
		_background = cachedTransform.FindChild("Background").GetComponent<tk2dClippedSprite>();
		_bubbleParticleRoot = cachedTransform.FindChild("Particles/Bubble");
		_splashParticleRoot = cachedTransform.FindChild("Particles/Splash");
		_staticBubbleParticleRoot = cachedTransform.FindChild("Particles/StaticBubble");
		_particlesCollider = cachedTransform.FindChild("Particles/CollisionCollider3D").GetComponent<BoxCollider>();
		_audioSource = cachedTransform.FindChild("AudioSource").GetComponent<AudioSource>();
	}

	void Start() {
		if (LevelLogic.instance != null) {
			LevelLogic.instance.RegisterRevertibleObject(this);
		}
	}

	void OnDestroy() {
		if (LevelLogic.instance != null) {
			LevelLogic.instance.UnregisterRevertibleObject(this);
		}
	}
	
	protected override void TriggerEnter2D(Collider2D other) {
		Rigidbody2D rigidbody = other.GetComponent<Rigidbody2D>();
		if (rigidbody) {
			// One coroutine per body, spawning bubbles until the body leaves.
			System.Collections.IEnumerator bubbleSpawner = IESpawnBubbleParticles(other);
			StartCoroutine(bubbleSpawner);
			_BubbleParticleSpawners.Add(other, bubbleSpawner);

			_inRigidbodies.Add(other, rigidbody);
			
			Vector3 surfacePosition = new Vector3(other.transform.position.x, other.transform.position.y, _splashParticleRoot.position.z);
			// The unit vector from the water's center to the body decides the splash. A body
			// straight above the center gives y = 1 and splashes; one level with or below the
			// center gives y ≤ 0 and stays silent but still tracked.
			Vector2 diff = surfacePosition - cachedCollider2D.bounds.center;
			diff.Normalize();
			if (diff.y < 0.45f) {
				return;
			}

			// Clamped to the collider top so a body that is above the surface when the trigger
			// fires still splashes at the water line.
			surfacePosition.y = Mathf.Min(other.transform.position.y, cachedCollider2D.bounds.max.y);
			SpawnSplashParticle(surfacePosition);
			AudioSource.PlayClipAtPoint(_waterSplashClip, surfacePosition);
		}
	}

	protected override void TriggerExit2D (Collider2D other) {
		if (_BubbleParticleSpawners.ContainsKey(other)) {
			System.Collections.IEnumerator bubbleSpawner = _BubbleParticleSpawners[other];
			StopCoroutine(bubbleSpawner);
			_BubbleParticleSpawners.Remove(other);
		}

		// Remove returns false for colliders that never had a Rigidbody2D, so only tracked bodies
		// splash on exit.
		if (_inRigidbodies.Remove(other)) {
			Vector3 surfacePosition = new Vector3(other.transform.position.x, other.transform.position.y, _splashParticleRoot.position.z);
			Vector2 diff = surfacePosition - cachedCollider2D.bounds.center;
			diff.Normalize();
			if (diff.y < 0.45f) {
				return;
			}

			surfacePosition.y = Mathf.Min(other.transform.position.y, cachedCollider2D.bounds.max.y);
			SpawnSplashParticle(surfacePosition);
			AudioSource.PlayClipAtPoint(_waterSplashClip, surfacePosition);
		}
	}
	#endregion Monobehaviour
	#region BaseTrigger2D
	/// <summary>
	/// Buoyancy scales with the submerged area, measured from the body's bottom to the lower of the
	/// two tops. Example: gravity (0, -9.81), gravityScale 1, _density 1 and a 1×1 body half under
	/// give an upward force of 4.905.
	/// </summary>
	protected override void FixedUpdateTriggered2D(Collider2D other) {
		Rigidbody2D rigidbody = _inRigidbodies[other];

		float totalArea = other.bounds.size.x * other.bounds.size.y;
		float submergedHeight = (Mathf.Min(cachedCollider2D.bounds.max.y, other.bounds.max.y) - other.bounds.min.y);
		float submergedArea = submergedHeight * other.bounds.size.x;
		rigidbody.AddForce(-Physics2D.gravity * rigidbody.gravityScale * _density * submergedArea);

		// Capped at _resistance and at how far the speed exceeds the body's own drag, and never
		// negative. A body already slower than its drag gets no extra damping.
		float resistance = Mathf.Min(_resistance, rigidbody.velocity.magnitude - rigidbody.drag);
		if (resistance < 0) {
			resistance = 0;
		}

		// Multiplying by mass and dividing by fixedDeltaTime turns the value into a speed change
		// per step. With resistance 0.2 and the body half submerged, it loses 0.1 units of speed
		// this step, whatever its mass or timestep.
		rigidbody.AddForce(-rigidbody.velocity.normalized * resistance * rigidbody.mass * submergedArea / totalArea / Time.fixedDeltaTime);
	}
	#endregion

	/// <summary>
	/// Slot layout shared with Revert: 0 mask scale, 1 audio volume, 2 and 3 ooze running and
	/// elapsed, 4 and 5 flood running and elapsed. The array is allocated once and overwritten on
	/// each save.
	/// </summary>
	public void Save() {
		if (_data == null) {
			_data = new object[6];
		}

		_data[0] = _mask.transform.localScale;
		_data[1] = _audioSource.volume;

		_data[2] = isOozing;
		_data[3] = isOozing ? _seqOoze.elapsed : 0f;

		_data[4] = isFlooding;
		_data[5] = isFlooding ? _seqFlood.elapsed : 0f;
	}

	public void Revert() {
		// Nothing is restored before the first Save.
		if (_data == null) {
			return;
		}

		// Running tweens are paused first so they don't overwrite the restored scale and volume.
		_audioSource.Stop();
		StopTweens();

		_mask.transform.localScale = (Vector3)_data[0];
		_audioSource.volume = (float)_data[1];

		if ((bool)_data[2]) {
			StartOoze((float)_data[3]);
		}

		if ((bool)_data[4]) {
			StartFlood((float)_data[5]);
		}

		// Called even when no tween restarts, so the collider, clipping and particles match the
		// restored scale.
		Reshape();
	}

	/// <summary>
	/// The sequence is built once on first use and kept, since autoKillOnComplete is off, then
	/// replayed from the given elapsed time. StopTweens first pauses the audio fade and any running
	/// sequence, so only one drives the mask. The target scale (1, 0, 1) drains the water to zero
	/// height.
	/// </summary>
	public void StartOoze(float elapsed) {
		StopTweens();
		if (_seqOoze == null) {
			_seqOoze = new Sequence();
			_seqOoze.autoKillOnComplete = false;

			// Order inside the sequence: fade the loop in, move the mask, then fade the loop out
			// once the mask has arrived.
			_seqOoze.AppendCallback(PlaySound);
			
			var parms = new TweenParms().Prop("localScale", Vector3.right + Vector3.forward).OnUpdate(() => {
				Reshape();
			}).Ease(_oozeCurve);

			
			_seqOoze.Append(HOTween.To(_mask.transform, _oozeDuration, parms));
			_seqOoze.AppendCallback(StopSound);
		}
		
		_seqOoze.GoToAndPlay(elapsed);
	}

	/// <summary>
	/// Same pattern as StartOoze, but tweens the mask up to (1, 1, 1), full height, along
	/// _floodCurve.
	/// </summary>
	public void StartFlood(float elapsed) {
		StopTweens();
		if (_seqFlood == null) {
			_seqFlood = new Sequence();
			_seqFlood.autoKillOnComplete = false;
			
			_seqFlood.AppendCallback(PlaySound);
			
			var parms = new TweenParms().Prop("localScale", Vector3.one).OnUpdate(() => {
				Reshape();
			}).Ease(_floodCurve);
			
			_seqFlood.Append(HOTween.To(_mask.transform, _floodDuration, parms));
			_seqFlood.AppendCallback(StopSound);
		}
		
		_seqFlood.GoToAndPlay(elapsed);
	}

	private void PlaySound() {
		// Killing by id first stops any fade still running, so fade in and fade out never fight
		// over the volume. Playback starts when the 1.5 s fade up begins.
		HOTween.Kill(AUDIO_TWEEN_ID);
		var parms = new TweenParms().Prop("volume", 1f).Id(AUDIO_TWEEN_ID).OnStart(() => {
			_audioSource.Play();
		});
		
		HOTween.To(_audioSource, 1.5f, parms);
	}

	private void StopSound() {
		HOTween.Kill(AUDIO_TWEEN_ID);
		
		// Fades the volume to zero over 1.5 s and only then stops the source.
		var parms = new TweenParms().Prop("volume", 0f).Id(AUDIO_TWEEN_ID).OnComplete(() => {
			_audioSource.Stop();
		});
		
		HOTween.To(_audioSource, 1.5f, parms);
	}

	private void Reshape() {
		var maskBounds = _mask.renderer.bounds;
		// Clip height is water height over background height: a 2-unit mask over a 4-unit
		// background shows the lower half, giving (1, 0.5).
		_background.clipTopRight = (Vector2.right + Vector2.up * maskBounds.size.y/(_background.GetBounds().size.y)) ;
		// collider 면에서는 mask의 pivot은 0,0 이다
		((BoxCollider2D)cachedCollider2D).size = maskBounds.size;
		((BoxCollider2D)cachedCollider2D).center = maskBounds.size/2f;

		// Moves the particle collision collider to the surface line.
		Vector3 pos = _particlesCollider.transform.position;
		pos.y = maskBounds.max.y;
		_particlesCollider.transform.position = pos;
		// Static bubbles at or above the new surface are hidden and those below are shown again,
		// so draining hides them and flooding restores them.
		foreach (Transform trans in _staticBubbleParticleRoot) {
			Vector3 particlePos = trans.position;
			if (particlePos.y >= cachedCollider2D.bounds.max.y) {
				trans.gameObject.SetActive(false);
			} else {
				trans.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Reuses the first inactive child as a pool. When all children are active, it clones child 0
	/// at the position and adds the clone to the pool. The root needs at least one child.
	/// </summary>
	private void SpawnBubbleParticle(Vector3 position) {
		foreach (Transform trans in _bubbleParticleRoot) {
			if (!trans.gameObject.activeSelf) {
				trans.position = position;
				trans.gameObject.SetActive(true);
				return;
			}
		}
		
		Transform particleTrans = _bubbleParticleRoot.GetChild(0);
		var newTrans = Instantiate(particleTrans, position, particleTrans.rotation) as Transform;
		newTrans.parent = _bubbleParticleRoot;
	}

	/// <summary>
	/// Same pool pattern, for splashes.
	/// </summary>
	private void SpawnSplashParticle(Vector3 position) {
		foreach (Transform trans in _splashParticleRoot) {
			if (!trans.gameObject.activeSelf) {
				trans.position = position;
				trans.gameObject.SetActive(true);
				return;
			}
		}
		
		Transform particleTrans = _splashParticleRoot.GetChild(0);
		var newTrans = Instantiate(particleTrans, position, particleTrans.rotation) as Transform;
		newTrans.parent = _splashParticleRoot;
	}

	/// <summary>
	/// Runs until TriggerExit2D stops it. Every 0.3–0.5 s it spawns a bubble at the body's center,
	/// but never higher than 1 unit below the surface.
	/// </summary>
	private IEnumerator IESpawnBubbleParticles(Collider2D other) {
		while (true) {
			yield return new WaitForSeconds(Random.Range(0.3f, 0.5f));

			Vector3 position = new Vector3(other.bounds.center.x, other.bounds.center.y, _bubbleParticleRoot.position.z);
			position.y = Mathf.Min(position.y, cachedCollider2D.bounds.max.y - 1);
			SpawnBubbleParticle(position);
		}
	}

	/// <summary>
	/// Pauses rather than kills the sequences so the Start methods and Revert can replay them.
	/// </summary>
	private void StopTweens() {
		HOTween.Kill(AUDIO_TWEEN_ID);
		if (isOozing) {
			_seqOoze.Pause();
		}
		
		if (isFlooding) {
			_seqFlood.Pause();
		}
	}
}

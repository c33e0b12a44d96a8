/*
 * Runs a giant worm boss that normally rides as a child of the game camera at its recorded local
 * start position. Each strike method cancels its own running sequence, snaps the worm back under
 * the camera, speeds up the followers' horizontal tracking, then runs a timed coroutine that plays
 * the attack animation and sounds, reparents the worm to the level generator so it stops moving
 * with the camera, adds a scream, camera shake and earthquake particles, and finally returns to
 * the idle animation. Level restarts reach it through LevelLogic, where Revert only restores the
 * start position.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class GiantWormController : MonoBehaviour, IRevertible {
	[SerializeField] ParticleSystem earthQuakeParticles;
	[SerializeField] GiantWormFollower[] followers;

	/// <summary>
	/// Lazy lookup: the first access searches the scene and caches the result; while no worm exists
	/// it returns null and searches again on the next access.
	/// </summary>
	public static GiantWormController instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<GiantWormController>();
			}
			return _instance;
		}
	}
	private static GiantWormController _instance;

	[SerializeField]
	Transform wormTargetTransform;

	[SerializeField]
	AudioClip[] wormAttackClips;
	[SerializeField]
	AudioClip earthStrikeClip;
	[SerializeField]
	AudioClip screamClip;

	Animation toothAnimation;
	Animation rootAnimation;

	Vector3 startPosition;

	/// <summary>
	/// If level restart save state.
	/// </summary>
	public void Save() {
	}

	/// <summary>
	/// If level restart revert state.
	/// </summary>
	public void Revert() {
		TakeStartPosition();
	}

	void Awake() {
		// Stored relative to the parent at Awake and later reapplied under the camera transform,
		// so it is meant as a camera-relative offset.
		startPosition = transform.localPosition;

		// These child paths must exist, since the results are used without null checks.
		wormTargetTransform = transform.FindChild("WormTarget");
		toothAnimation = transform.FindChild("Head/Tooth").GetComponent<Animation>();
		rootAnimation = wormTargetTransform.GetComponent<Animation>();
	}

	void Start() {
		rootAnimation.Play("WormRoot_Idle");
		toothAnimation.Play("WormTooth_idle");

		if (LevelLogic.instance != null)
			LevelLogic.instance.RegisterRevertibleObject(this);
	}

	void OnDestroy() {
		if (LevelLogic.instance != null)
			LevelLogic.instance.UnregisterRevertibleObject(this);
	}

	public void TakeStartPosition() {
		foreach (GiantWormFollower follower in followers) follower.gameObject.SetActive(false);
		// Parenting to the camera makes the worm travel with the view until a strike reparents it
		// into the level.
		transform.parent = GameCameraManager.instance.camera.transform;
		transform.localPosition = startPosition;
		foreach (GiantWormFollower follower in followers) follower.gameObject.SetActive(true);
	}

	void Update() {	}

	public void ShakeCamera() {
		StartCoroutine(IEShakeCamera(1.0f));
	}
	IEnumerator IEShakeCamera(float time) {
		GameCameraManager.instance.ShakeCamera();
		yield return new WaitForSeconds(time);
		GameCameraManager.instance.StopShakeCamera();
	}

	public void StrikeEarth() {
		StartCoroutine(IEShakeCamera(2.0f));
		this.audio.PlayOneShot(earthStrikeClip);
		toothAnimation.Play("WormTooth_bite");
	}

	/// <summary>
	/// The string form of StopCoroutine is what stops a sequence started by name, so a repeated
	/// call restarts IEStrikeUp from the beginning; scream and shake coroutines it already started
	/// keep running.
	/// </summary>
	public void StrikeUp() {
		rootAnimation.Stop();
		TakeStartPosition();
		StopCoroutine("IEStrikeUp");
		StartCoroutine("IEStrikeUp");
	}

	/// <summary>
	/// Timeline from the start: attack animation, sound and reparent at 0 s; scream at 0.4 s;
	/// earthquake particles, a 1.2 s shake and the strike sound at 1.4 s; particles off at 3.4 s;
	/// idle animation at 5.4 s.
	/// </summary>
	IEnumerator IEStrikeUp() {
		foreach (GiantWormFollower follower in followers) {
			follower.SetFastFollowing(3f, true, false);
		}

		rootAnimation.Stop();
		TakeStartPosition();

		rootAnimation.Play("WormRoot_AttackUp");
		// The integer Random.Range excludes its upper bound, so the index stays in 0..Length-1;
		// the clip array needs at least one entry.
		this.audio.PlayOneShot(wormAttackClips[Random.Range(0, wormAttackClips.Length)]);
		// From here the worm stays in level space while the camera moves on.
		transform.parent = SpaceShipLevelGenerator.instance.transform;

		yield return new WaitForSeconds(0.4f);
		StartCoroutine(IEScream(false, 0.4f));
		yield return new WaitForSeconds(1.0f);

		earthQuakeParticles.enableEmission = true;

		StartCoroutine(IEShakeCamera(1.2f));
		this.audio.PlayOneShot(earthStrikeClip);

		yield return new WaitForSeconds(2.0f);
		earthQuakeParticles.enableEmission = false;
		yield return new WaitForSeconds(2.0f);

		rootAnimation.Play("WormRoot_Idle");
	}

	public void StrikeDown() {
		rootAnimation.Stop();
		TakeStartPosition();
		StopCoroutine("IEStrikeDown");
		StartCoroutine("IEStrikeDown");
	}

	/// <summary>
	/// Same sequence as IEStrikeUp with the down animation and a 0.5 s first wait, so the idle
	/// animation returns at 5.5 s.
	/// </summary>
	IEnumerator IEStrikeDown() {
		foreach (GiantWormFollower follower in followers) {
			follower.SetFastFollowing(3f, true, false);
		}

		rootAnimation.Stop();
		TakeStartPosition();

		rootAnimation.Play("WormRoot_AttackDown");
		this.audio.PlayOneShot(wormAttackClips[Random.Range(0, wormAttackClips.Length)]);
		transform.parent = SpaceShipLevelGenerator.instance.transform;

		yield return new WaitForSeconds(0.5f);
		StartCoroutine(IEScream(false, 0.4f));
		yield return new WaitForSeconds(1.0f);

		earthQuakeParticles.enableEmission = true;
		StartCoroutine(IEShakeCamera(1.2f));
		this.audio.PlayOneShot(earthStrikeClip);

		yield return new WaitForSeconds(2.0f);
		earthQuakeParticles.enableEmission = false;
		yield return new WaitForSeconds(2.0f);

		rootAnimation.Play("WormRoot_Idle");
	}

	public void Strike() {
		rootAnimation.Stop();
		TakeStartPosition();
		StopCoroutine("IEStrike");
		StartCoroutine("IEStrike");
	}

	/// <summary>
	/// Same pattern with the plain attack animation; the final 3 s wait puts the return to idle at
	/// 6.4 s.
	/// </summary>
	IEnumerator IEStrike() {
		foreach (GiantWormFollower follower in followers) {
			follower.SetFastFollowing(3f, true, false);
		}

		rootAnimation.Stop();
		TakeStartPosition();

		rootAnimation.Play("WormRoot_Attack");
		this.audio.PlayOneShot(wormAttackClips[Random.Range(0, wormAttackClips.Length)]);
		transform.parent = SpaceShipLevelGenerator.instance.transform;

		yield return new WaitForSeconds(0.4f);
		StartCoroutine(IEScream(false, 0.4f));
		yield return new WaitForSeconds(1.0f);

		earthQuakeParticles.enableEmission = true;
		StartCoroutine(IEShakeCamera(1.2f));
		this.audio.PlayOneShot(earthStrikeClip);

		yield return new WaitForSeconds(2.0f);
		earthQuakeParticles.enableEmission = false;

		yield return new WaitForSeconds(3.0f);

		rootAnimation.Play("WormRoot_Idle");
	}

	/// <summary>
	/// Screams the wormses.
	/// </summary>
	public void Scream() {
		StartCoroutine(IEScream(true, 0.8f));
	}
	/// <summary>
	/// The tooth animation starts at once; after 0.2 s comes the optional 1.5 s shake and the
	/// scream clip played at volume scale vol.
	/// </summary>
	IEnumerator IEScream(bool needToShake, float vol = 0.8f) {
		toothAnimation.Play("WormTooth_scream");
		yield return new WaitForSeconds(0.2f);
		if (needToShake) {
			StartCoroutine(IEShakeCamera(1.5f));
		}
		this.audio.PlayOneShot(screamClip, vol);
	}

	public void TakeIdlePosition() {
		StartCoroutine(IETakeIdlePosition());
	}

	/// <summary>
	/// Snaps to the camera-relative start, eases 16 units left over 2 s, screams, waits 1 s, then
	/// eases back to the start over 3.5 s, about 6.5 s in all.
	/// </summary>
	IEnumerator IETakeIdlePosition() {
		transform.parent = GameCameraManager.instance.camera.transform;
		TakeStartPosition();
		yield return StartCoroutine( HOTween.To(transform, 2f, new TweenParms().Prop ("localPosition" , startPosition + new Vector3(-16f, 0f, 0f) ).Ease(EaseType.EaseOutSine) ).WaitForCompletion() );
		Scream();
		yield return new WaitForSeconds(1.0f);
		yield return StartCoroutine( HOTween.To(transform, 3.5f, new TweenParms().Prop ("localPosition" , startPosition ).Ease(EaseType.EaseOutSine) ).WaitForCompletion() );
	}

	public void Fear() {
		StartCoroutine(IEFear());
	}

	IEnumerator IEFear() {

		yield return null;
	}

}

using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class WormLeg : MonoBehaviour {

	[SerializeField]
	private float maxOffsetAngle = 10f;
	[SerializeField]
	public bool isPanic = false;

	private Transform cachedTransform;

	private bool isMoving = false;
	private float randomTime;
	private float randomAngle;

	void Awake() {
		cachedTransform = transform;
	}
	// Use this for initialization
	void Start() {
	
	}
	
	// Update is called once per frame
	void Update() {
		// A new swing starts only after the previous one has fully returned to zero.
		if(!isMoving) {
			StartCoroutine(IELegMove());
		}
	}

	// Deactivation stops the swing coroutine, so the flag is cleared for the next swing to start.
	void OnDisable() {
		isMoving = false;
	}

	IEnumerator IELegMove() {
		// In panic the legs swing twice as fast, across the full range from 0 to twice the maximum
		// angle.
		randomTime = isPanic ? Random.Range(0.2f, 0.3f) / 2f : Random.Range(0.2f, 0.3f);
		randomAngle = isPanic ? Random.Range(0, maxOffsetAngle * 2) : Random.Range(maxOffsetAngle / 2, maxOffsetAngle);

		isMoving = true;
		Tweener tw = HOTween.To(cachedTransform, randomTime, new TweenParms().Prop("localRotation", new Vector3(0, 0, randomAngle)).Ease(EaseType.EaseInSine));
		yield return StartCoroutine( tw.WaitForCompletion()  );
		tw = HOTween.To(cachedTransform, randomTime, new TweenParms().Prop("localRotation", new Vector3(0, 0, 0)).Ease(EaseType.EaseOutSine));
		yield return StartCoroutine( tw.WaitForCompletion()  );
		isMoving = false;
	}
}

/*
 * Moves a target transform with a HOTween tween when a filtered collider enters, and records the
 * move for LevelLogic's save and revert. Awake fixes the destination for the absolute and
 * target-relative modes, while RelativeMoveToCollider takes it from the first entering collider.
 * The tween is built once with AutoKill off, so it can be replayed, rewound or resumed, and
 * activeTrigger limits the move to one enter until Revert restores it. In RelativeMove mode the
 * entering collider is made a child of the target, and each exit hook clears that parent.
 */
using UnityEngine;
using Holoville.HOTween;

public class MoveObjectTrigger : BaseTrigger, IRevertible {
	
	const string tweenID = "MoveObjectTrigger.position";
	
	[SerializeField]
	private Transform target;
	[SerializeField]
	private Vector3 to_position;
	[SerializeField]
	private float duration;
	[SerializeField]
	private MoveAction moveAction;
	
	private Vector3 targetPosition;
	private bool activeTrigger = true;
	private Tweener moveTweener;
	
	#region IRevertible
	private object[] _data;
	#endregion

	private void Awake() {
		switch (moveAction) {
			case MoveAction.MoveToPosition:
				targetPosition = to_position;
				break;
			case MoveAction.RelativeMove:
				// Example: target at (2, 0, 0) and to_position (0, 3, 0) give a destination of (2,
				// 3, 0), taken from where the target is at Awake.
				targetPosition = target.position + to_position;
				break;
		}
	}
	
	private void Start() {	
		if (LevelLogic.instance != null) {
			LevelLogic.instance.RegisterRevertibleObject(this);
		}
	}
	
	private void OnDisable () {
		// Kills the tweens HOTween holds under tweenID whenever this component is disabled.
		HOTween.Kill(tweenID);
	}
	
	void OnDestroy() {
		if (LevelLogic.instance != null) {
			LevelLogic.instance.UnregisterRevertibleObject(this);
		}
	}
	
	protected override void TriggerEnter2D(Collider2D other)
	{
		if (!activeTrigger) {
			return;
		}
		
		// An inactive target is activated before it starts moving.
		if (!target.gameObject.activeSelf) {
			target.gameObject.SetActive(true);
		}
		
		// Cleared before the tween starts, so later enters return early until Revert sets it back.
		activeTrigger = false;
		// Built only once, so later plays reuse the same destination unless Revert clears the
		// tweener.
		if (moveTweener == null) {
			if (moveAction == MoveAction.RelativeMoveToCollider) {
				// Here RelativeMoveToCollider fixes its destination from the position of the
				// collider that entered first after the tweener was last cleared.
				targetPosition = other.transform.position + to_position;
			}
			
			moveTweener = 
				HOTween.To(target, duration, new TweenParms()
					.Prop("position", targetPosition)
					.AutoKill(false)
			);
		}
		
		if (moveAction == MoveAction.RelativeMove) {
			other.transform.parent = target.transform;
		}
		
		moveTweener.Play();
	}
	
	protected override void TriggerExit2D (Collider2D other)
	{
		base.TriggerExit2D (other);
		
		// Clears the parent of the leaving collider's transform in every mode, which undoes the
		// parenting done on enter.
		other.transform.parent = null;
	}
	
	#region IRevertible
	public void Save() {
		_data = new object[5];
		
		_data[0] = activeTrigger;
		_data[1] = target.gameObject.activeSelf;
		_data[2] = target.transform.position;
		// Index 3 holds whether the move was still running; index 4 holds its elapsed time.
		_data[3] = moveTweener == null ? false : !moveTweener.isComplete && !moveTweener.isPaused;
		// The conditional has type float, so 0 is boxed as 0f and the float unbox in Revert
		// matches it.
		_data[4] = moveTweener == null ? 0 : moveTweener.elapsed;
	}

	public void Revert ()
	{
		if (_data == null) {
			return;
		}
		
		activeTrigger = (bool)_data[0];
		target.gameObject.SetActive((bool)_data[1]);
		target.transform.position = (Vector3)_data[2];
		bool isPlaying = (bool)_data[3];
		float elapsed = (float)_data[4];
		
		// isPlaying was saved as true only when a tweener existed, so the tweener is jumped to the
		// saved elapsed time and played.
		if (isPlaying) {
			// Resumes at the saved time.
			moveTweener.GoToAndPlay(elapsed);
		} else {
			if (moveTweener != null) {
				// A tween that was not running at Save is rewound to its start and paused, so the
				// next enter plays it from the beginning.
				moveTweener.GoTo(0);
				moveTweener.Pause();
			}
			if (moveAction == MoveAction.RelativeMoveToCollider) {
				// Dropping the tweener makes the next enter build it again toward the new
				// collider's position.
				moveTweener = null;
			}
		}
	}
	#endregion
}

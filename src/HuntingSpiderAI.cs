/*
 * Spider that roams between random x positions inside the span of targetMin and targetMax, pausing
 * between goals. It takes fire damage once when the linked laser's light is on. Targets keep the
 * spider's height and depth, and moveToTarget starts a wait coroutine on arrival that then picks
 * the next goal.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(SpiderControl))]
public class HuntingSpiderAI : MonoBehaviour
{
	[SerializeField] protected Transform targetMin;
	[SerializeField] protected Transform targetMax;
	private Vector3 newTarget;

	protected int _directionX, _directionY;
	protected SpiderControl _controlledSpider;
	private bool isWaiting;
	[SerializeField] private LaserFlicker _laser;
	private bool isKilled;

	protected virtual void Awake()
	{
		_controlledSpider = GetComponent<SpiderControl>();
		GetNewTarget();
	}

	void Update()
	{
		// isKilled makes the fire damage apply only once.
		if (!_laser.disabledLight && !isKilled) {
			_controlledSpider.ReceiveDamage(SpiderControl.DamageTypeEnum.Fire, 1);
			isKilled = true;
		}
	}

	protected virtual void FixedUpdate()
	{  
		moveToTarget();
		_controlledSpider.Accelerate( _directionX, _directionY );
	}

	void GetNewTarget() {


		float newTargetX = 0;
		do
		{
			newTargetX  = Random.Range(targetMin.position.x, targetMax.position.x);
		} while (Mathf.Abs(newTargetX - transform.position.x) < 5
			&& Mathf.Max(Mathf.Abs(targetMin.position.x - transform.position.x), Mathf.Abs(targetMax.position.x - transform.position.x)) > 5);
		newTarget = new Vector3(newTargetX, transform.position.y, transform.position.z);
	}
	
	protected virtual void moveToTarget()
	{
		Vector3 distance = newTarget-transform.position;
		Vector3 normalizedDistance = distance.normalized;

		float distLenSq = distance.sqrMagnitude;

		// Arrival means within 1 unit, and it counts only while the spider is in the Run state.
		if( distLenSq < 1.0f && _controlledSpider.State == SpiderControl.SpiderStateEnum.Run)
		{
			StartCoroutine(WaitAndGetTarget());
		}

		_directionX = (int)distance.x;
		_directionY = (normalizedDistance.y > 0.85f) ? 1 : 0;
	}

	IEnumerator WaitAndGetTarget() {
		// isWaiting keeps repeated arrival frames from stacking waits. The pause is 0.1 to 0.3
		// times 10, which is 1 to 3 seconds.
		if (isWaiting) yield break;

		isWaiting = true;
		yield return new WaitForSeconds(Random.Range(0.1f,0.3f)*10f);
		GetNewTarget();
		isWaiting = false;
	}
}

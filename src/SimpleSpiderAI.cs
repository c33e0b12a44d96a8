/*
 * Spider that walks through an ordered list of waypoints, moving on to the next one once it is
 * within 1 unit, and stops steering after the last. The setters can replace the list or resume
 * from another index.
 */
using UnityEngine;

[RequireComponent(typeof(SpiderControl))]
public class SimpleSpiderAI : MonoBehaviour
{
	[SerializeField] protected Transform[] _target;
	protected int _targetNum;
	protected int _directionX, _directionY;
	protected SpiderControl _controlledSpider;

	protected virtual void Awake()
	{
		_controlledSpider = GetComponent<SpiderControl>();
	}

	protected virtual void FixedUpdate()
	{
		if( _targetNum >= _target.Length ) return;

		moveToTarget();
		_controlledSpider.Accelerate( _directionX, _directionY );
	}

	protected virtual void moveToTarget()
	{
		Vector3 distance = _target[_targetNum].position - transform.position;
		Vector3 normalizedDistance = distance.normalized;

		float distLenSq = distance.sqrMagnitude;

		if( distLenSq < 1.0f )
		{
			_targetNum++;
		}

		// The x input is the horizontal gap truncated to an int, so 2.7 gives 2 and -0.4 gives 0.
		// A jump is asked for only when the target is steeply above, with a normalized y over
		// 0.85.
		_directionX = (int)distance.x;

		_directionY = (normalizedDistance.y > 0.85f) ? 1 : 0;
	}

	public virtual void SetTargetList(Transform[] targets){
		_target = targets;
	}

	public virtual void SetTargetIndex(int targetIndex){
		_targetNum = targetIndex;
	}
}

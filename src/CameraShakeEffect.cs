/*
 * While the effect plays, shakes the main camera every _shakeTimeStep seconds toward a random
 * horizontal offset of up to _shakeRange. The shake is a HOTween tween updated in LateUpdate.
 */
using Holoville.HOTween;
using System.Collections;
using UnityEngine;

public class CameraShakeEffect : Effect
{
	[SerializeField] private float _shakeTimeStep = 0.1f;
	[SerializeField] private float _shakeAmplitude = 1f;
	[SerializeField] private float _shakeRange = 3f;
	
	public override void Play()
	{
		// Returning early while already playing keeps a second shake coroutine from starting.
		if (isPlaying)
			return;
		
		base.Play();
		StartCoroutine(IEShakeCamera());
	}
	
	private IEnumerator IEShakeCamera()
	{
		while (_isPlaying)
		{
			TweenParms tweenParams = new TweenParms().Prop("position", Camera.main.transform.position + Vector3.right*Random.Range(-_shakeRange, _shakeRange)).UpdateType(UpdateType.LateUpdate);
			HOTween.Shake(Camera.main.transform, _shakeTimeStep, tweenParams, _shakeAmplitude, _shakeTimeStep);
			yield return new WaitForSeconds(_shakeTimeStep);
		}
	}
}

/*
 * Effect that pairs a particle system with an AudioSource. Play reactivates the particles, turns
 * emission on and fades the volume to 1 over one second. Stop turns emission off, fades the volume
 * out over the particles' start lifetime, and deactivates the particles after that wait, so live
 * particles can finish.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class UI_ParticleEffect : Effect
{
	private ParticleSystem _particleSystem;
	protected ParticleSystem Particles {
		get {
			if ( _particleSystem == null ) {
				_particleSystem = GetComponent<ParticleSystem>();
			}
			return _particleSystem;
		}
	}

	private AudioSource _audioSource;
	protected AudioSource audioSource {
		get {
			if ( _audioSource == null ) {
				_audioSource = GetComponent<AudioSource>();
			}
			return _audioSource;
		}
	}


	private void Awake()
	{
		_particleSystem = GetComponent<ParticleSystem>();
	}

	public override void Play()
	{
		if ( !isPlaying ) {
			base.Play();
			// Cancels a pending IEStopParticles, so it cannot deactivate the particles after this
			// Play.
			StopAllCoroutines();
			AnimationUtils.animateVolume( audioSource, 1f, 1f, UpdateType.Update, null );
			Particles.gameObject.SetActive( true );
			Particles.enableEmission = true;
		}
	}

	public override void Stop()
	{
		if ( isPlaying ) {
			base.Stop();
			StopAllCoroutines();
			StartCoroutine( IEStopParticles() );
		}
	}

	private IEnumerator IEStopParticles()
	{
		Particles.enableEmission = false;
		AnimationUtils.animateVolume( audioSource, _particleSystem.startLifetime, 0f, UpdateType.Update, null );
		
		// WaitForSeconds uses scaled time, unlike the UI real-time waits, so with timeScale at 0
		// the deactivation never arrives.
		yield return new WaitForSeconds( _particleSystem.startLifetime );
		
		Particles.gameObject.SetActive( false );
	}
}

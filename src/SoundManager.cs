/*
 * Keeps one persistent background-music player and tracks which transform carries the enabled
 * AudioListener. The instance getter reuses a SoundManager found in the scene, or else
 * instantiates the Resources prefab; after any SoundManager is destroyed it returns null. Music
 * playback and the global listener pause follow the PlayerData music and sound flags, and are
 * reapplied whenever those flags raise their change events. The Save and Load pairs push and pop
 * stacks, so a caller can later restore the previous clip, playback time and listener target in
 * reverse order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoundManager : CacheBehaviour
{
	private static SoundManager _instance = null;
	public static SoundManager instance
	{
		get
		{
			// Once the flag is set, the getter returns null instead of recreating the manager, so
			// callers must expect null during teardown.
			if ( applicationIsQuitting ) {
				Debug.LogWarning ("SoundManager ' already destroyed on application quit." + " Won't create again - returning null.");
				return null;
			}

			if ( _instance == null ) {
				_instance = GameObject.FindObjectOfType ( typeof(SoundManager) ) as SoundManager;
			}

			if ( _instance == null ) {	
				Object prefab = Resources.Load( "Prefabs/SoundManager", typeof(SoundManager) );
				_instance = ( GameObject.Instantiate ( prefab ) as SoundManager );
				_instance.name = "SoundManager";
			}

			return _instance;
		}
	}

	/// <summary>
	/// Static, so it outlives the destroyed instance that set it in OnDestroy.
	/// </summary>
	private static bool applicationIsQuitting = false;

	private Transform audioListenerTarget;
	public Transform AudioListenerTarget
	{
		get { return audioListenerTarget; }
	}

	public AudioSource backgroundAudio
	{
		get { return cachedAudio; }
	}

	/// <summary>
	/// The clip and time stacks are always pushed and popped together, so they stay the same depth.
	/// </summary>
	Stack<AudioClip> _clipStack = new Stack<AudioClip>();
	Stack<float> _clipTimeStack = new Stack<float>();
	Stack<Transform> _listnerStack = new Stack<Transform>();

	private void Awake()
	{
		// Assigned in Awake, so a scene-placed manager is already the instance before any Start
		// method reads the getter.
		_instance = this;
	}

	private void Start()
	{
		DontDestroyOnLoad( gameObject );
		PlayerData.instance.OnSoundEnableChange += UpdateAudioListner;
		PlayerData.instance.OnMusicEnableChange += UpdateBackgroundMusic;
		UpdateBackgroundMusic();
		UpdateAudioListner();
	}

	private void OnDestroy()
	{
		applicationIsQuitting = true;
	}

	public void SetBackgroundMusic( AudioClip clip, float time = 0f )
	{
		// Two nulls, or two clips with the same name, count as no change: the playing clip is not
		// restarted and the time argument is ignored.
		if ( cachedAudio.clip == null && clip == null )
			return;

		if ( cachedAudio.clip != null && clip != null && clip.name.Equals( cachedAudio.clip.name ) )
			return;

		cachedAudio.Stop();
		cachedAudio.clip = clip;
		cachedAudio.time = time;

		UpdateBackgroundMusic();
	}

	/// <summary>
	/// Clearing to null first gets past the same-name check, so the same clip is reassigned at the
	/// new time. For example, time 30 restarts the current clip from 30.
	/// </summary>
	public void SetTimeForCurrentClip( float time )
	{
		var clip = cachedAudio.clip;
		SetBackgroundMusic( null );
		SetBackgroundMusic( clip, time );
	}

	public void UpdateBackgroundMusic()
	{
		UpdateAudioListner();
		if ( PlayerData.instance.EnableMusic ) {
			cachedAudio.Play();
		} else {
			cachedAudio.Stop();
		}
	}

	/// <summary>
	/// Pauses all audio through the global listener. It stays paused until UpdateAudioListner runs,
	/// either directly or through a sound-flag change.
	/// </summary>
	public void PauseSound()
	{
		AudioListener.pause = true;
	}

	public void UpdateAudioListner()
	{
		AudioListener.pause = !PlayerData.instance.EnableSound;
	}

	public void SaveBackgroundClip()
	{
		_clipStack.Push( cachedAudio.clip );
		_clipTimeStack.Push( cachedAudio.time );
	}

	/// <summary>
	/// Does nothing on an empty stack. The restore goes through SetBackgroundMusic, so a saved clip
	/// whose name matches the current one keeps playing and its saved time is not applied.
	/// </summary>
	public void LoadBackgroundClip()
	{
		if ( _clipStack.Count > 0 ) {
			SetBackgroundMusic( _clipStack.Pop(), _clipTimeStack.Pop() );
		}
	}

	public void SaveAudioListner()
	{
		_listnerStack.Push( audioListenerTarget );
	}

	public void StopAllAudioSources()
	{
		AudioSource[] objs = FindObjectsOfType( typeof(AudioSource) ) as AudioSource[];
		for (int i = 0; i < objs.Length; i++)
			objs[i].Stop ();
	}

	public void LoadAudioListner()
	{
		if ( _listnerStack.Count > 0 ) {
			SetListener( _listnerStack.Pop() );
		}
	}

	public void SetListener( Transform target )
	{
		// The previous listener is disabled before the new one is enabled so only one
		// AudioListener is active at a time. No target (one saved before any was set) keeps the
		// current listener.
		if ( audioListenerTarget == target || target == null )
			return;

		if ( audioListenerTarget != null ) {
			AudioListener listner = audioListenerTarget.GetComponent<AudioListener>();
			listner.enabled = false;
		}

		audioListenerTarget = target;

		// The listener fetched from the old target is never checked for null. This relies on every
		// assigned target getting a listener added below.
		AudioListener audioListner = audioListenerTarget.GetComponent<AudioListener>();
		if ( audioListner == null ) {
			audioListner = audioListenerTarget.gameObject.AddComponent<AudioListener>();
		}
		audioListner.enabled = true;
		// Reapplies the sound-enable pause after switching listeners.
		UpdateAudioListner();
	}
}

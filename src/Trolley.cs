/*
 * Carries the riding player along a graph of waypoints. _link is the link being travelled, and its
 * waypoint is the current target. UpdateTriggered2D toggles riding at the start point, when the
 * body stops being kinematic, or at a waypoint with no outgoing links. While the player rides, the
 * HUD axis and the A and B buttons form a direction that selects a link, and the cart moves toward
 * that link's waypoint with rolling and stop effects. The cart registers with LevelLogic; Save and
 * Revert snapshot the rider state, position, link and kinematic flag.
 */
using UnityEngine;
using System.Collections;
using System;

public class Trolley : BaseTrigger, IRevertible {

	[SerializeField] private Waypoint _current;
	[SerializeField] private Waypoint _start;
	[SerializeField] private float _speed;
	[SerializeField] private Transform _enteredTransform;
	[SerializeField] private AudioClip _stopClip;
    private AudioSource  _audioSource;
	private ParticleSystem _stopParticlesLeft;
	private ParticleSystem _stopParticlesRight;
	
	private Waypoint.Link _link;
	
	private bool _entered;

	private void Awake() {
		if (_current == _start) {
			// Array.Find gives null when _current has no link whose waypoint is _start.
			_link = _start.links[0];
		} else {
			_link = Array.Find(_current.links, x=>x.waypoint == _start);
		}
        _audioSource = cachedTransform.FindChild("AudioSource").GetComponent<AudioSource>();
		_stopParticlesLeft =  cachedTransform.FindChild("StopParticlesLeft").GetComponent<ParticleSystem>();
		_stopParticlesRight = cachedTransform.FindChild("StopParticlesRight").GetComponent<ParticleSystem>();
	}
	
	private void Start() {
		if (LevelLogic.instance != null) {
			LevelLogic.instance.RegisterRevertibleObject(this);
		}
	}
	
	private void OnDestroy() {
		if (LevelLogic.instance != null) {
			LevelLogic.instance.UnregisterRevertibleObject(this);
		}
	}
	
	protected override void  UpdateTriggered2D(Collider2D other)
	{
		
		// Unity's Vector3 == tolerates tiny differences. The three checks run in order on the
		// updated _entered, so a non-kinematic cart at the start point is entered and left in one
		// call.
		if (!_entered && cachedTransform.position == _start.cachedTransform.position ) {
			DoEnterExit();
		}
		
		// A non-kinematic body is driven by physics, so the rider is put off.
		if (_entered && !cachedRigidbody2D.isKinematic) {
			DoEnterExit();
		}
		
		// The rider also leaves on reaching the target of a link whose waypoint has no outgoing
		// links.
		if (_entered && cachedTransform.position == _link.waypoint.cachedTransform.position && _link.waypoint.links.Length == 0) {
			DoEnterExit();
		}
		
		if (!_entered) {
			return;
		}
		
		// For example, the axis to the right with B held gives (1,1), which normalises to about
		// (0.707,0.707).
		Vector2 direction = Vector2.right*UI_Manager.instance.uiHUD.GetAxisX();
		if(UI_Manager.instance.uiHUD.ButtonBPressed())
		{
			direction += Vector2.up;
		}
		else if(UI_Manager.instance.uiHUD.ButtonAPressed())
		{
			direction -= Vector2.up;
		}
		
		direction.Normalize();
		
		// Normalising a zero vector leaves it zero, so the cart does not move without input.
		if (direction.sqrMagnitude == 0) {
			return;
		}
		
		Waypoint.Link nextLink= null;
		
		// At a waypoint, the first outgoing link less than 90 degrees from the input is taken.
		// Between waypoints, input along the link continues, input against it reverses onto the
		// target's link back to the parent, and perpendicular input (dot 0) does nothing.
		if (cachedTransform.position == _link.waypoint.cachedTransform.position) {
			nextLink = Array.Find(_link.waypoint.links, x=>Vector2.Dot(x.direction, direction) > 0);
		} else {
			float dot = Vector2.Dot(direction, _link.direction);
			if (dot > 0) {
				nextLink = _link;
			} else if (dot < 0) {
				nextLink = Array.Find(_link.waypoint.links, x=>x.waypoint == _link.parent);
			}
		}
		
		if (nextLink == null){
			return;
		}
		
		_link = nextLink;
		
		if (cachedTransform.position == _link.waypoint.cachedTransform.position) {
			return;
		}
		
		// MoveTowards never overshoots, so the cart lands exactly on the waypoint, which the ==
		// checks rely on.
		cachedTransform.position = Vector3.MoveTowards(cachedTransform.position, _link.waypoint.cachedTransform.position, _speed * Time.deltaTime);
		
		if(!_audioSource.isPlaying)
		{
			_audioSource.Play();
			
		}
		
		// Coroutines started by name can be stopped by name. Restarting the 0.2 s delay on every
		// moving frame keeps the sound playing until 0.2 s after the last move.
		StopCoroutine("IEStopSound");
		
		StartCoroutine("IEStopSound",0.2f);
		
		if (cachedTransform.position == _link.waypoint.cachedTransform.position) {
			// On arrival, the stop clip and particles play only if no onward link points within 90
			// degrees of the travel direction.
			Waypoint.Link same = Array.Find(_link.waypoint.links, x => Vector2.Dot(x.direction, _link.direction) > 0);
			if (same == null) {
				
				_audioSource.PlayOneShot(_stopClip);
				
				_stopParticlesLeft.gameObject.SetActive(false);
				_stopParticlesRight.gameObject.SetActive(false);
				
				_stopParticlesLeft.gameObject.SetActive(true);
				_stopParticlesRight.gameObject.SetActive(true);
			}
		}
	}
	
	
	
	object[] _data;
	public void Save() {
		// A fresh array on every Save; the link is stored by reference.
		_data = new object[4];
		_data[0] = _entered;
		_data[1] = cachedTransform.position;
		_data[2] = _link;
		_data[3] = cachedRigidbody2D.isKinematic;
	}
	
	public void Revert() {
		if (_data == null) {
			return;
		}
		
		// A cart saved with a rider is exited by setting _entered false and toggling, which
		// reparents the player to the cart; a saved empty cart puts off a rider it has now.
		if ((bool)_data[0]) {
			_entered = false;
			DoEnterExit();
		} else if (_entered) {
			DoEnterExit();
		}
		
		cachedTransform.position = (Vector3)_data[1];
		_link = (Waypoint.Link)_data[2];
		cachedRigidbody2D.isKinematic = (bool)_data[3];
		// Zeroing velocity drops any motion left from before the revert.
		cachedRigidbody2D.velocity = Vector2.zero;
	}
	 
	public void DoEnterExit() {
		PlayerControl player = LevelLogic.instance.player;
		if (_entered) {
			player.cachedTransform.parent = null;
		} else {
			player.cachedTransform.parent = _enteredTransform;
			// Only the z of the player's local position is kept, so the player sits at the origin
			// of _enteredTransform in x and y.
			player.cachedTransform.localPosition = Vector3.zero + Vector3.forward * player.cachedTransform.localPosition.z;
		}
		
		_entered = !_entered;
		// The rider is stunned while entered and freed on exit.
		player.Stun(_entered);
	}
	
	public void GoToStart() {
		// The cart moves to the current link's waypoint, not necessarily to _start, one step per
		// frame, and the sound is paused when it arrives.
		StartCoroutine(IEGoToStart());
	}
	
	IEnumerator IEStopSound(float delay)
	{
		yield return new WaitForSeconds(delay);
		_audioSource.Stop();
	}
	
	
	IEnumerator IEGoToStart()
	{
		if(! _audioSource.isPlaying)
		{
			_audioSource.Play();
		}
		
		while(cachedTransform.position != _link.waypoint.cachedTransform.position)
		{
			cachedTransform.position = Vector3.MoveTowards(cachedTransform.position, _link.waypoint.cachedTransform.position, _speed * Time.deltaTime);
			yield return 0;
		}
		
		_audioSource.Pause();
	}
}

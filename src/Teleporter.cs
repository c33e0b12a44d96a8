/*
 * Moves the player between paired teleport pads through timed coroutines. Entering a start-level
 * pad hides the player and runs the receive sequence on that same pad, which ends by starting the
 * level. Entering any other pad while it is idle runs the send sequence: it stuns and hides the
 * player, then either finishes the level or waits for the linked pad's receive sequence. The
 * isTeleported and isReceived flags are each set for the length of one sequence, so a pad ignores
 * entries while it is busy.
 */
using UnityEngine;
using System.Collections;

public class Teleporter : BaseTrigger
{
	public Teleporter link;
	[SerializeField] private bool finishLevel;
	[SerializeField] private bool startLevel;
	[SerializeField] private AudioSource teleportClipSource;
	
	private bool isTeleported;
	private bool isReceived;
	private GameObject particles;
	private Transform spawnPoint;
	
	void Awake()
	{
		particles			= cachedTransform.FindChild("TeleportParticles").gameObject;
		spawnPoint			= cachedTransform.FindChild("SpawnPoint");
	}
	
	protected override void TriggerEnter2D(Collider2D other)
	{
		if(startLevel)
		{
			triggerEnabled = false;
			
			LevelLogic.instance.player.HidePlayer();
			StartCoroutine(IEreceivePlayer());
		}
		else if(!isTeleported && !isReceived)
		{
			if(finishLevel || link != null){
				StartCoroutine(IEteleportPlayer());
			}
		}
	}
	
	void PlayEffects()
	{
		particles.SetActive(false);
		teleportClipSource.Play();
		particles.SetActive(true);
	}
	
	IEnumerator IEteleportPlayer()
	{
		isTeleported = true;
		
		yield return new WaitForSeconds(0.1f);
		
		PlayEffects();
		// Sending takes 2.1 s in total before the level finishes or the player is handed to the
		// link.
		LevelLogic.instance.player.Stun(true);
		
		yield return new WaitForSeconds(1.0f);
		LevelLogic.instance.player.HidePlayer();
		yield return new WaitForSeconds(1.0f);
		
		if(finishLevel)
		{
			LevelLogic.instance.FinishLevel();
		}
		else if(link != null)
		{
			// The coroutine runs on this pad but sets the link's isReceived and uses its spawn
			// point; waiting on it keeps isTeleported true until the player reappears.
			yield return StartCoroutine(link.IEreceivePlayer());
		}
		
		isTeleported = false;
	}

	IEnumerator IEreceivePlayer()
	{
		isReceived = true;
		
		yield return new WaitForSeconds(0.1f);
		PlayerControl player = LevelLogic.instance.player;
		// The z coordinate is kept, so the player's depth does not change.
		player.transform.position = new Vector3(spawnPoint.position.x,spawnPoint.position.y,player.transform.position.z);
		
		yield return new WaitForSeconds(0.1f);
		player.ShowPlayer();
		PlayEffects();
		yield return new WaitForSeconds(0.8f);
		
		// Receiving takes 1.0 s in total; a start pad starts the level here instead of unstunning
		// the player.
		if(startLevel)
		{
			LevelLogic.instance.StartLevel();
		}
		else
		{
			player.Stun(false);
		}
		
		isReceived = false;
	}
}

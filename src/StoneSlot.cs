/*
 * Places a stone in a level slot when the player presses A inside its trigger. UpdateTriggered2D
 * compares the stones held with the stones already inserted. With a spare stone it runs the
 * configured actions, records the insert in PlayerData through InsertStone, and asks the slot
 * controller to check progress; without one it runs the error actions. Showing the stone turns off
 * the trigger, turns on the sprite, particles and light, and starts an endless light flicker. Save
 * and Revert keep only whether the trigger is enabled.
 */
using UnityEngine;
using System.Collections;

public class StoneSlot : ButtonHighlightTrigger, IRevertible
{
	private const string SlotOnSpriteName = "slot_on";
	private const string SlotOffSpriteName = "slot_off";
	/// <summary>
	/// Half-width of the random offset added to every colour channel of the light.
	/// </summary>
	[SerializeField] private const int LightRandomFactor = 20;
	[SerializeField] private Light2D light2D;
	/// <summary>
	/// Captured in Awake; each flicker is computed from this base, not from the current colour, so
	/// the light never drifts beyond the offset range.
	/// </summary>
	private Color32 startColor;
	
	[SerializeField] private SlotsController _slotController;
	
	[SerializeField] private Action[] _actions;
	[SerializeField] private Action[] _errorActions;
	/// <summary>
	/// Slot position in PlayerData.stoneInstered; it must be set to a valid index before a stone
	/// goes in, since -1 is out of range for the array.
	/// </summary>
	[SerializeField] public int index = -1;
	
	private tk2dSprite _sprite;
	private AudioSource _audioSource;
	private ParticleSystem _particles;
	private GameObject _arrow;
	
	private void Awake()
	{
		
		// Each child is looked up by name, so a missing child makes Awake throw.
		_sprite = cachedTransform.FindChild("Sprite").GetComponent<tk2dSprite>();
		_audioSource = cachedTransform.FindChild("AudioSource").GetComponent<AudioSource>();
		_particles = cachedTransform.FindChild("SplashParticle").GetComponent<ParticleSystem>();
		_arrow = cachedTransform.FindChild("Arrow").gameObject;
		startColor = light2D.LightColor;
		
	}
	
	/// <summary>
	/// Allocated on the first Save and reused after that; a Revert before any Save leaves the
	/// trigger unchanged.
	/// </summary>
	object[] _data;
	public void Save()
	{
		if(_data == null)
		{
			_data = new object[1];
		}
		
		_data[0] = triggerEnabled;
		
	}
	
	public void Revert()
	{
		if(_data == null)
		{
			return;
		}
		
		triggerEnabled = (bool)_data[0];

	}
	
	protected override void  UpdateTriggered2D(Collider2D other)
	{
		base.UpdateTriggered2D(other);
		
		if(UI_Manager.instance.uiHUD.ButtonAClicked())
		{
			// With 3 stones held and 2 inserted, the insert goes ahead; with 2 and 2, the error
			// actions run.
			if(PlayerData.instance.stoneCount > PlayerData.instance.insertedStoneCount)
			{
				foreach (Action act in _actions)
					act.Do();
				
				// InsertStone repeats the count check itself, so it does nothing when no spare
				// stone remains.
				InsertStone(index);
				_slotController.CheckSlotProgress();
			}
			else
			{
				foreach (Action act in _errorActions)
					act.Do();
			}
		}
	}
	
	public override bool conditionIsTrue()
	{
	  return triggerEnabled;	
	}
	
	public void ShowStoneOnLevel()
	{
		_sprite.gameObject.SetActive(true);
		// With triggerEnabled false, conditionIsTrue reports false for this slot.
		triggerEnabled = false;

		_particles.gameObject.SetActive(true);
		foreach (Transform childParticle in _particles.transform)
		{
			childParticle.gameObject.SetActive(true);
		}
		
		_arrow.SetActive(false);
		
		light2D.gameObject.SetActive(true);
		StartCoroutine(BlinkLight());
	}
	
	public void InsertStone(int slotIndex)
	{
		if(PlayerData.instance.stoneCount > PlayerData.instance.insertedStoneCount)
		{
			ShowStoneOnLevel();
			
			bool[] inserteds = PlayerData.instance.stoneInstered;
			inserteds[slotIndex] = true;
			PlayerData.instance.stoneInstered = inserteds;
			PlayerData.instance.insertedStoneCount ++;
			
			_audioSource.Play();
		}
	}
	
	IEnumerator BlinkLight()
	{
		while(true)
		{
			// Offset in [-20, 19]; each channel is clamped to 0..255, so a channel of 10 with offset
			// -20 becomes 0.
			int offset = Random.Range(-LightRandomFactor, LightRandomFactor);
			light2D.LightColor = new Color32((byte) Mathf.Clamp(startColor.r+offset, 0, 255),(byte) Mathf.Clamp(startColor.g+offset, 0, 255),(byte) Mathf.Clamp(startColor.b+offset, 0, 255),startColor.a);
			// Each colour holds for 0.05 to 0.1 s, so the light changes about 10 to 20 times a
			// second.
			yield return new WaitForSeconds(Random.Range(0.05f, 0.1f));
		}
	}
	
}

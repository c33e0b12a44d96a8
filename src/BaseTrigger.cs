/*
 * Tracks which filtered 2D colliders are inside this trigger and turns Unity's trigger callbacks
 * into enter, exit, first-enter, last-exit and per-frame hooks for subclasses. A collider counts
 * only if its layer is in _layerMask and its tag is in _tagMask.tags. _triggeredObjs holds a flag
 * per collider that OnTriggerStay2D sets and FixedUpdate clears, so a collider not reported for a
 * whole physics step, or one that is disabled, deactivated or destroyed, is exited there. While
 * triggerEnabled is false no hooks run and FixedUpdate empties the tracking.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public abstract class BaseTrigger : CacheBehaviour {
	
	[System.Serializable]
	public class Tags
	{
		public List<string> tags;
	}

	public bool triggerEnabled = true;
	[SerializeField]
	protected LayerMask _layerMask = -1;
	[SerializeField]
	protected Tags _tagMask;

	/// <summary>
	/// True when enter or stay has seen the collider since the last FixedUpdate pass, which then
	/// sets it back to false.
	/// </summary>
	private Dictionary<Collider2D, bool> _triggeredObjs = new Dictionary<Collider2D, bool>();

	#region OnTriggerEvents from Collider2D

	void OnTriggerEnter2D(Collider2D other)
	{
		// Shift binds tighter than &, so this tests one bit of the mask: a collider on layer 8
		// gives 256, which passes a mask of -1 (all bits set).
		if ((1 << other.gameObject.layer & _layerMask) == 0)
		{
			return;
		}
		
		// An empty tag list rejects every collider.
		if (!_tagMask.tags.Contains(other.tag))
		{
			return;
		}	
		
		// A collider that is already tracked is exited first, so Add below never meets a duplicate
		// key and subclasses see the exit before the new enter.
		if (_triggeredObjs.ContainsKey(other)) 
		{
			OnTriggerExit2D(other);
		}
		
		// Recorded before the enabled check, so a disabled trigger still adds it here until
		// FixedUpdate clears it.
		_triggeredObjs.Add(other, true);
		
		if (!triggerEnabled)
		{
			return;
		}
		
		TriggerEnter2D(other);
		
		// Count is 1 only when this collider is the sole one inside, so the first-enter hook
		// follows the ordinary enter hook.
		if (_triggeredObjs.Count == 1)
		{
			TriggerFirstEnter2D(other);
		}
	}
	
	void OnTriggerExit2D(Collider2D other)
	{
		if ((1 << other.gameObject.layer & _layerMask) == 0)
		{
			return;
		}
		
		if (!_tagMask.tags.Contains(other.tag))
		{
			return;
		}	
		
		// A collider that was never tracked, or was already removed, produces no exit hooks.
		if (!_triggeredObjs.Remove(other))
		{
			return;
		}	
		
		if (!triggerEnabled)
		{
			return;
		}
		
		TriggerExit2D(other);
		
		// The last-exit hook fires after the ordinary exit hook, once the tracking is empty.
		if (_triggeredObjs.Count == 0)
		{
			TriggerLastExit2D(other);
		}
	}
	
	void Update()
	{
		if (!triggerEnabled) 
		{
			return;
		}
		
		if (_triggeredObjs.Count > 0) 
		{ // no need to wait for fixed update
			foreach (Collider2D col in _triggeredObjs.Keys)
			{
				// Runs every frame for each tracked collider, so a subclass that acts here acts
				// once per collider.
				UpdateTriggered2D(col);
			}
		}
	}
	
	void OnTriggerStay2D(Collider2D other)
	{
		// Refreshes the seen flag. A collider that is reported as staying but is not tracked, for
		// example after a disabled trigger was cleared, goes through the full enter path and its
		// filters.
		if (_triggeredObjs.ContainsKey(other)) 
		{
			_triggeredObjs[other] = true;
		} else {
			OnTriggerEnter2D(other);
		}
	}
	
	protected virtual void FixedUpdate()
	{
		if (!triggerEnabled)
		{
			// Disabling drops every tracked collider without exit hooks. Ones still inside are
			// added back by OnTriggerStay2D, with no hooks while disabled.
			_triggeredObjs.Clear();
		}
		
		if (_triggeredObjs.Count == 0) 
		{
			return;
		}
		
		bool hasNull = false;
		
		// Walks backwards by position because OnTriggerExit2D removes the current key, and that
		// leaves the positions below it unchanged.
		for (int i = _triggeredObjs.Count - 1; i >= 0; i--) {
			Collider2D col = _triggeredObjs.Keys.ElementAt(i);
			
			// Unity's == reports destroyed colliders as null, and these are removed together in
			// one pass below.
			if (col == null) 
			{
				hasNull = true;
			} 
			else 
			if (!_triggeredObjs[col] || !col.gameObject.activeInHierarchy || !col.enabled) 
			{
				// A collider that was not seen since the last pass, or that is deactivated or
				// disabled, is treated as having left.
				OnTriggerExit2D(col);
			}
			else
			{
				FixedUpdateTriggered2D(col);
				// Cleared after the hook, so only a following OnTriggerStay2D keeps the collider
				// tracked past the next pass.
				_triggeredObjs[col] = false;
			}
		}
		
		if (hasNull) 
		{
			// Rebuilds the dictionary without the destroyed keys and keeps the other entries'
			// flags.
			_triggeredObjs = (from x in _triggeredObjs
						 	  where x.Key != null
							  select x).ToDictionary(x => x.Key, x => x.Value);
		}
	}
	
	#endregion

	/// <summary>
	/// The default hooks do nothing, so subclasses override only the events they need.
	/// </summary>
	protected virtual void TriggerEnter2D(Collider2D other) {}
	
	protected virtual void TriggerExit2D(Collider2D other) {}
	
	protected virtual void TriggerFirstEnter2D(Collider2D other) {}
	
	protected virtual void TriggerLastExit2D(Collider2D other) {}
	
	protected virtual void UpdateTriggered2D(Collider2D other) {}
	
	protected virtual void FixedUpdateTriggered2D(Collider2D other) {}
}

/*
 * Removes the player's first inventory item of _type when Do is called, either directly or through
 * the player's inventory click handler.
 */
using UnityEngine;

public class RemoveInventoryThing : CacheBehaviour {

	[SerializeField]
	private InventoryType _type;
	[SerializeField]
	private bool hardRemove = true;

	public void Do() {		
		int index = LevelLogic.instance.player.ItemTypeFirstIndex(_type);
		
		// A negative index means the player holds no such item, so nothing happens.
		if (index < 0) {		
			return;
		}
		
		if (hardRemove) {
			LevelLogic.instance.player.HardRemoveThing(index);
		} else {
			// Without hardRemove, the index goes to OnUIInventoryItemClick instead.
			LevelLogic.instance.player.OnUIInventoryItemClick(index);
		}
	}	
}

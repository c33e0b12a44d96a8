/*
 * On Awake and every OnEnable, sets the sibling InventoryThing's pickup message to the
 * Language.Get lookup of keyValue. A null key only logs an error and keeps the old message.
 */
using UnityEngine;

[RequireComponent(typeof(InventoryThing))]
public class LocalizedInventoryThing : MonoBehaviour {

	public string keyValue;

	public void Awake(){
		LocalizeInventoryThing(keyValue);
	}

	private void OnEnable(){
		LocalizeInventoryThing(keyValue);
	}

	public void LocalizeInventoryThing(string keyValue){

		if (keyValue == null){
			Debug.LogError("Please set the KeyValue that should be used for this Inventory Thing (" + name + ")");
			return;
		}

		InventoryThing inventoryThing = gameObject.GetComponent<InventoryThing>();

		inventoryThing.pickupMessage = Language.Get(keyValue);
	}
}

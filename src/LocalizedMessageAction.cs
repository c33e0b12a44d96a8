/*
 * Sets the sibling MessageAction's MessageString from the Language.Get lookup of keyValue, on
 * Awake and each OnEnable. A null key logs an error and changes nothing.
 */
using UnityEngine;

[RequireComponent(typeof(MessageAction))]
public class LocalizedMessageAction : MonoBehaviour {

	public string keyValue;

	public void Awake(){
		LocalizeMessageAction(keyValue);
	}

	private void OnEnable(){
		LocalizeMessageAction(keyValue);
	}

	public void LocalizeMessageAction(string keyValue){
		
		if (keyValue == null){
			Debug.LogError("Please set the KeyValue that should be used for this Message Action (" + name + ")");
			return;
		}

		MessageAction messageAction = gameObject.GetComponent<MessageAction>();
		
		messageAction.MessageString = Language.Get(keyValue);
	}
}

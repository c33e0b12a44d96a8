/*
 * On Awake and every OnEnable, replaces the sibling MessageTrigger's MessageString with the text
 * Language.Get returns for keyValue. With a null key it only logs an error.
 */
using UnityEngine;

[RequireComponent(typeof(MessageTrigger))]
public class LocalizedMessageTrigger : MonoBehaviour {

	public string keyValue;

	public void Awake(){
		LocalizeMessageTrigger(keyValue);
	}

	private void OnEnable(){
		LocalizeMessageTrigger(keyValue);
	}

	public void LocalizeMessageTrigger(string keyValue){
		
		if (keyValue == null){
			Debug.LogError("Please set the KeyValue that should be used for this Message Trigger (" + name + ")");
			return;
		}
		
		MessageTrigger messageTrigger = gameObject.GetComponent<MessageTrigger>();
		
		messageTrigger.MessageString = Language.Get(keyValue);
	}
}

/*
 * Writes the Language.Get lookup of keyValue into the sibling TextMesh on Awake and each OnEnable.
 * A null key logs an error and leaves the text alone.
 */
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class LocalizedTextMesh : MonoBehaviour {

	public string keyValue;

	public void Awake(){
		LocalizeTextMesh(keyValue);
	}

	private void OnEnable(){
		LocalizeTextMesh(keyValue);
	}

	public void LocalizeTextMesh(string keyValue){

		if (keyValue == null){
			Debug.LogError("Please set the KeyValue that should be used for this TextMesh (" + name + ")");
			return;
		}

		TextMesh text = gameObject.GetComponent<TextMesh>();

		text.text = Language.Get(keyValue);
	}
}

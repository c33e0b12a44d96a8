/*
 * Extends the font-only localizer so that every localization pass also replaces the tk2dTextMesh
 * text with the Language.Get lookup of keyValue.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dTextMesh))]
public class LocalizedTk2dTextMesh : LocalizedTk2dTextMeshFontOnly {

	public string keyValue;

	public void Awake(){
		LocalizeTk2dTextMesh(keyValue);
	}

	private void OnEnable(){
		LocalizeTk2dTextMesh(keyValue);
	}

	public override void LocalizeAsset(){
		LocalizeTk2dTextMesh(keyValue);
	}

	public void LocalizeTk2dTextMesh(string keyValue){
		// The font and scale are swapped before the key check, so a null key still gets the right
		// font for the language.
		LocalizeTk2dTextMesh();

		if (keyValue == null){
			Debug.LogError("Please set the KeyValue that should be used for this TextMesh (" + name + ")");
			return;
		}

		tk2dTextMesh textMesh = gameObject.GetComponent<tk2dTextMesh>();

		textMesh.text = Language.Get(keyValue);
	}
}

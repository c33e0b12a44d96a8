/*
 * Switches the sibling tk2dSprite to the sprite name that Language.Get returns for keyValue. This
 * runs on Awake, on OnEnable and whenever the LocalizedAsset base calls LocalizeAsset; a null key
 * keeps the current sprite.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dSprite))]
public class LocalizedTk2dSprite : LocalizedAsset {

	public string keyValue;

	public void Awake(){
		LocalizeTk2dSprite(keyValue);
	}

	private void OnEnable(){
		LocalizeTk2dSprite(keyValue);
	}

	public override void LocalizeAsset(){
		LocalizeTk2dSprite(keyValue);
	}

	public void LocalizeTk2dSprite(string keyValue){
		
		if (keyValue == null){
			Debug.LogError("Please set the KeyValue that should be used for this tk2dSprite (" + name + ")");
			return;
		}
		
		tk2dSprite spriteAsset = gameObject.GetComponent<tk2dSprite>();
		
		spriteAsset.SetSprite(Language.Get(keyValue));
	}
}

/*
 * Picks the tk2dTextMesh font for the current language and rescales the text to match, on Awake,
 * OnEnable, Start and LocalizeAsset. EN and RU use one font at the recorded scale; every other
 * language uses the second font at 0.8 times that scale.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dTextMesh))]
public class LocalizedTk2dTextMeshFontOnly : LocalizedAsset {

	/// <summary>
	/// Zero means no scale has been recorded yet. The first non-zero scale seen is kept, so
	/// repeated passes never compound the 0.8 factor: for example, 1 stays 0.8 rather than becoming
	/// 0.64.
	/// </summary>
	private Vector3 _initialTextScale = Vector3.zero;


	public void Awake(){
		LocalizeTk2dTextMesh();
	}

	private void OnEnable(){
		LocalizeTk2dTextMesh();
	}

	private void Start()
	{
		LocalizeTk2dTextMesh();
	}

	public override void LocalizeAsset(){
		LocalizeTk2dTextMesh();
	}

	public void LocalizeTk2dTextMesh(){

		tk2dTextMesh textMesh = gameObject.GetComponent<tk2dTextMesh>();
		if (_initialTextScale == Vector3.zero && textMesh.scale != Vector3.zero){
			_initialTextScale = gameObject.GetComponent<tk2dTextMesh>().scale;
		}

		if (Language.CurrentLanguage() == LanguageCode.EN || Language.CurrentLanguage() == LanguageCode.RU) {
			textMesh.font = Resources.Load<tk2dFontData>("Fonts/VisitorSpriteCollection Data/visitor data");
			if (_initialTextScale != Vector3.zero){
				textMesh.scale = _initialTextScale;
			}
		}
		else {
			textMesh.font = Resources.Load<tk2dFontData>("Fonts/VisitorSpriteCollection Data/uni_05 data");
			if (_initialTextScale != Vector3.zero){
				textMesh.scale = _initialTextScale * 0.8f;
			}
		}

		// Commit rebuilds the mesh so the new font and scale appear.
		textMesh.Commit();
	}
}

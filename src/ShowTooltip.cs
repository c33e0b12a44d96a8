/*
 * Fades a sprite and then a tooltip toward _alphaTargetValue over _duration when Do is called.
 */
using UnityEngine;

public class ShowTooltip : MonoBehaviour {
	
	[SerializeField]
	private tk2dTextMesh _tooltip;
	[SerializeField]
	private tk2dSprite _sprite;
	[SerializeField]
	private float _duration;
	[SerializeField]
	private float _alphaTargetValue;

	public void Do() {
		animate(_sprite);		
		animate(_tooltip);
	}
	
	public void animate(MonoBehaviour obj) {
		// A missing sprite or tooltip is skipped, so the other one still animates.
		if (obj == null) {
			return;
		}
		
		// An inactive object is activated first, so the fade runs on an active object.
		if (!obj.gameObject.activeSelf) {
			obj.gameObject.SetActive(true);
		}
		
		AnimationUtils.animateAlpha(obj, _duration, _alphaTargetValue);
	}	
}

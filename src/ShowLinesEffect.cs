/*
 * On each qualifying enter, shows or hides the UI line effect, as show says.
 */
using UnityEngine;

public class ShowLinesEffect : BaseTrigger {

	public bool show = true;
	
	protected override void TriggerEnter2D(Collider2D other)
	{
		if (show) {
			UI_Manager.instance.uiEffects.ShowLines();
		} else {
			UI_Manager.instance.uiEffects.HideLines();
		}
	}
}

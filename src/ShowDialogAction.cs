/*
 * Sends dialog text and three timing values to UI_Manager's in-level dialog, and reports whether a
 * dialog may be shown.
 */
using UnityEngine;

public class ShowDialogAction : CacheBehaviour {

	[SerializeField]
	public string BottomText;
	[SerializeField]
	public string[] Messages;
	
	[SerializeField]
	float messageDelay = 60;
	[SerializeField]
	float characterDelay = 0.015f;
	[SerializeField]
	float beforeMessageDelay = 0.5f;
	
	public void ShowDialogPrint (){
		UI_Manager.instance.ShowInLevelDialog (BottomText, Messages, messageDelay, characterDelay, beforeMessageDelay);
	}
	
	public bool CanShowDialog ()
	{
		// True only while the game is not paused.
		return !UI_Manager.instance.GamePaused;
	}
}

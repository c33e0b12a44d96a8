/*
 * Shows a message chosen by type when ShowMessage is called. It shows text over the player's
 * message transform, text at targetTransform, or the level's stone count, which ignores
 * MessageString and duration. Any other type value does nothing.
 */
using UnityEngine;

public class MessageAction : CacheBehaviour {

	public GameMessageType type;
	public Transform targetTransform;
	public string MessageString;
	public float duration;
	
	public void ShowMessage() {
		UI_MessageSystem gameMessageManager = UI_Manager.instance.uiMessageSystem;
		switch (type) 
		{
				case GameMessageType.SaidByPlayer:
					// Anchored to the player, so targetTransform is ignored in this case.
					gameMessageManager.ShowLevelMessage(MessageString, LevelLogic.instance.player.messageTargetTransform, duration);
					break;
				case GameMessageType.ShowAtPosition:
					gameMessageManager.ShowLevelMessage(MessageString, targetTransform, duration);
					break;
				case GameMessageType.LevelStoneCount:
					gameMessageManager.ShowStoneCountAtLevel();
					break;
		}	
	}	
}

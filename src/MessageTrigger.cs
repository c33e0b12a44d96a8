/*
 * Shows a level message the first time a filtered collider enters. The LevelStoneCount type shows
 * the count without text. Any other type shows MessageString for duration, anchored to the
 * player's message transform when saidByPlayer is set, or else to the SpawnTarget child found in
 * Awake.
 */
using UnityEngine;

public class MessageTrigger : BaseTrigger {

	[SerializeField]
	public string MessageString;
	[SerializeField]
	private bool saidByPlayer = false;
	[SerializeField]	
	private GameMessageType type;
	[SerializeField]
	private float duration = 2;
	
	private bool isTriggered;
	private Transform spawnTarget;
	
	private void Awake() {
		// Null when no direct child has that name, and that null is passed on to ShowLevelMessage.
		spawnTarget = transform.FindChild("SpawnTarget");
	}
	
	protected override void TriggerEnter2D(Collider2D other)
	{
		if (!isTriggered) {
			UI_MessageSystem gameMessageManager = UI_Manager.instance.uiMessageSystem;
			switch (type) 
			{
				case GameMessageType.LevelStoneCount:
					gameMessageManager.ShowStoneCountAtLevel();
					break;
				default:
					// Here saidByPlayer picks the anchor, not the message type.
					if (saidByPlayer) {
						gameMessageManager.ShowLevelMessage(MessageString, LevelLogic.instance.player.messageTargetTransform, duration);
					} else {
						gameMessageManager.ShowLevelMessage(MessageString, spawnTarget, duration);
					}
				break;
			}
					
			// Set after showing and never reset here, so later enters do nothing.
			isTriggered = true;
		}
	}
}

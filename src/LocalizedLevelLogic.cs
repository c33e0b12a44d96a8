/*
 * Fills the sibling LevelLogic's level start and level complete texts from Language.Get lookups,
 * on Awake and again on every OnEnable. An error is logged for each null completion key before
 * anything is written.
 */
using UnityEngine;

[RequireComponent(typeof(LevelLogic))]
public class LocalizedLevelLogic : MonoBehaviour {

	[SerializeField] private string bottomTextKey;
	[SerializeField] private string startBottomTextKey;
	[SerializeField] private string[] messageKeys;

	public void Awake(){
		LocalizeLevelLogic();
	}
	
	private void OnEnable(){
		LocalizeLevelLogic();
	}
	
	public void LocalizeLevelLogic(){
		
		bool localizationError = false;

		if (bottomTextKey == null){
			Debug.LogError("Please set the bottomTextKey that should be used for this LevelLogic (" + name + ")");
			localizationError = true;
		}
		

		int messagesCount = messageKeys.Length;
		
		for (int i = 0; i < messagesCount; i++){
			if (messageKeys[i] == null){
				Debug.LogError("Please set the messageKeys["+ i +"] that should be used for this LevelLogic (" + name + ")");
				localizationError = true;
			}
		}

		LevelLogic levelLogic = gameObject.GetComponent<LevelLogic>();

		// The start text is optional and is set before the error check, so it still changes when
		// completion keys are null. A null or empty key leaves it as it was.
		if (!string.IsNullOrEmpty(startBottomTextKey)){
			levelLogic.levelStartBottomText = Language.Get(startBottomTextKey);
		}

		// Any null completion key skips both the completion bottom text and the message array.
		if (localizationError)
			return;

		levelLogic.levelCompleteBottomText = Language.Get(bottomTextKey);
		
		levelLogic.levelCompleteMessages = new string[messagesCount];
		
		for (int i = 0; i < messagesCount; i++){
			levelLogic.levelCompleteMessages[i] = Language.Get(messageKeys[i]);
		}
	}
}

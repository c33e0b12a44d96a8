/*
 * Fills the sibling ShowDialogAction's bottom text and message list with Language.Get lookups, on
 * Awake and again on every OnEnable. All keys are checked first, and an error is logged for each
 * null one.
 */
using UnityEngine;

[RequireComponent(typeof(ShowDialogAction))]
public class LocalizedDialogAction : MonoBehaviour {

	[SerializeField] private string bottomTextKey;
	[SerializeField] private string[] messageKeys;

	public void Awake(){
		LocalizeDialogAction();
	}

	private void OnEnable(){
		LocalizeDialogAction();
	}

	public void LocalizeDialogAction(){

		bool localizationError = false;

		if (bottomTextKey == null){
			Debug.LogError("Please set the bottomTextKey that should be used for this DialogAction (" + name + ")");
			localizationError = true;
		}

		int messagesCount = messageKeys.Length;

		for (int i = 0; i < messagesCount; i++){
			if (messageKeys[i] == null){
				Debug.LogError("Please set the messageKeys["+ i +"] that should be used for this DialogAction (" + name + ")");
				localizationError = true;
			}
		}

		// Validation is all-or-nothing: one null key leaves every existing dialog text untouched.
		if (localizationError)
			return;

		ShowDialogAction showDialogAction = gameObject.GetComponent<ShowDialogAction>();

		showDialogAction.BottomText = Language.Get(bottomTextKey);

		showDialogAction.Messages = new string[messagesCount];

		for (int i = 0; i < messagesCount; i++){
			showDialogAction.Messages[i] = Language.Get(messageKeys[i]);
		}
	}
}

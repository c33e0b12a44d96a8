/*
 * Level-select button that, when clicked, swaps its sprite to the one whose name's last character
 * is one code point higher; for example "x1" becomes "x2".
 */
using UnityEngine;

public class UI_LevelButton : UI_BaseButton
{
	private tk2dSprite _background;

	public int LevelID;

	private void Awake()
	{
		var myTransform = transform;
		_background = myTransform.GetComponent<tk2dSprite>();

	}

	protected override void DoOnClick()
	{
		// Needs a non-empty current sprite name and an existing sprite with the incremented name.
		string curName = _background.GetCurrentSpriteDef().name;
		string newName = curName.Substring(0, curName.Length-1);
		newName += (char)(curName[curName.Length-1] + 1);
		_background.SetSprite(newName);

		base.DoOnClick();
	}
}

/*
 * Shows or hides one chosen HUD element when DoActivate is called, and can undo that for
 * LevelLogic's revert. _handeled records whether DoActivate has run, Save keeps that flag, and
 * Revert compares with it. When the two differ, Revert runs DoActivate with _activate flipped to
 * apply the opposite change, then puts _activate back and restores the saved flag.
 */
using UnityEngine;
using System;

public class UI_ActivateHudButton : MonoBehaviour, IRevertible {

	public enum HudButtonsTypeEnum {
		ButtonA,
		ButtonB,
		ButtonLeft,
		ButtonRight,
		InventoryButtons,
	}
	
	[SerializeField]
	private HudButtonsTypeEnum _hudButtonType;
	[SerializeField]
	private bool _activate = true;

	private bool _handeled = false;
	private object[] _data;

	#region Methods

	public void DoActivate() {	
		switch (_hudButtonType) {
		case HudButtonsTypeEnum.ButtonA:
			if (_activate) {
				UI_Manager.instance.uiHUD.ButtonA.Show();
			} else {
				UI_Manager.instance.uiHUD.ButtonA.Hide();
			}
		break;
		case HudButtonsTypeEnum.ButtonB:
			if (_activate) {
				UI_Manager.instance.uiHUD.ButtonB.Show();
			} else {
				UI_Manager.instance.uiHUD.ButtonB.Hide();
			}
		break;
		case HudButtonsTypeEnum.ButtonRight:
			if (_activate) {
				UI_Manager.instance.uiHUD.ButtonRight.Show();
			} else {
				UI_Manager.instance.uiHUD.ButtonRight.Hide();
			}
		break;
		case HudButtonsTypeEnum.ButtonLeft:
			if (_activate) {
				UI_Manager.instance.uiHUD.ButtonLeft.Show();
			} else {
				UI_Manager.instance.uiHUD.ButtonLeft.Hide();
			}
		break;
		case HudButtonsTypeEnum.InventoryButtons:
			if (_activate) {
					UI_Manager.instance.uiHUD.ShowInventory();
					UI_InventoryButton[] buttonList = UI_Manager.instance.uiHUD.InventoryButtons;
					// Starts at 1, so the first inventory button keeps its highlight while the
					// others lose theirs.
					for (int i = 1; i < buttonList.Length; i++){
						buttonList[i].DisableHighlight();
					}	
			} else {
					UI_Manager.instance.uiHUD.HideInventory();
			}
		break;
		default:
		// A value outside the five listed members throws before _handeled is set.
		throw new ArgumentOutOfRangeException();
		}
		
		// Marks that the element was changed, and Revert compares this with the saved value.
		_handeled = true;
	}
	
		void Start() {	
		if (LevelLogic.instance != null) {
			LevelLogic.instance.RegisterRevertibleObject(this);
		}
	}
	
	void OnDestroy() {
		if (LevelLogic.instance != null) {
			LevelLogic.instance.UnregisterRevertibleObject(this);
		}
	}

	public void Save() {
		_data = new object[] { _handeled, };
	}
	
	public void Revert() {
		if (_data != null) {
			Boolean savedHandled = (Boolean)_data[0];
			// Example: saved false, then DoActivate shows ButtonA with _activate true. Revert
			// flips _activate to false, DoActivate hides ButtonA, _activate goes back to true and
			// _handeled returns to false.
			if (savedHandled != _handeled) {
				// Reset because DoActivate sets it true again, and the saved value is put back
				// afterwards.
				_handeled = false;
				_activate = !_activate;
				DoActivate();
				// Undoing the inventory also removes the first button's highlight, which
				// DoActivate's loop leaves alone.
				if (_hudButtonType == HudButtonsTypeEnum.InventoryButtons)
					UI_Manager.instance.uiHUD.InventoryButtons[0].DisableHighlight();
				_activate = !_activate;
				_handeled = savedHandled;
			}
		}
		
	}
	#endregion
}

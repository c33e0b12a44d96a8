/*
 * Confirmation dialog for leaving the app. Quit calls Application.Quit, while Cancel or the back
 * key only marks the panel as no longer showing. The background sprite can be swapped by name.
 */
using UnityEngine;

public class UI_ExitConfirmPanel : BasePanel
{
	private UI_DialogButton _buttonQuit;
	private UI_DialogButton _buttonCancel;

	private tk2dSprite _background;

	private void Awake()
	{
		Transform myTransform = this.transform;
		_buttonQuit = myTransform.FindChild("AnchorLR/ButtonExit").GetComponent<UI_DialogButton>();
		_buttonCancel = myTransform.FindChild("AnchorLL/ButtonCancel").GetComponent<UI_DialogButton>();
		_background = myTransform.FindChild("AnchorMC/Background/Background").GetComponent<tk2dSprite>();
	}

	private void OnEnable()
	{
        // Handlers are tied to enable and disable, so they are attached only while the panel is
        // active.
        _buttonQuit.OnUp += OnQuitButtonUp;
        _buttonCancel.OnUp += OnCancelButtonUp;
	}

	private void OnDisable()
	{
        _buttonQuit.OnUp -= OnQuitButtonUp;
        _buttonCancel.OnUp -= OnCancelButtonUp;
	}

    private void OnCancelButtonUp(UI_BaseButton button)
    {
        _isShowing = false;
    }

    private void OnQuitButtonUp(UI_BaseButton button)
    {
        Application.Quit();
    }

    public void SetBackground(string spriteName)
    {
        _background.SetSprite(spriteName);
    }

	public override void OnShow()
	{
		_isShowing = true;
		_ignoreBackButton = false;
	}

    public override void OnApplicationBack()
    {
        if (_ignoreBackButton) return;
        if (_buttonCancel.enabled)
        {
            // Ignores later back presses until the next OnShow. The cancel handler does not use
            // its button argument, so null is passed.
            _ignoreBackButton = true;
            OnCancelButtonUp(null);
        }
    }
}

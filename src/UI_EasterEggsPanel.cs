/*
 * Shows an easter-egg screen that records an analytics event each time it is shown. It closes when
 * Next or the back key is pressed.
 */
using UnityEngine;

public class UI_EasterEggsPanel : BasePanel
{
	private UI_DialogButton _buttonNext;

	private void Awake()
	{
		Transform myTransform = this.transform;
		_buttonNext = myTransform.FindChild("AnchorMC/ButtonNext").GetComponent<UI_DialogButton>();
	}

	private void OnEnable()
	{
		_buttonNext.OnUp += OnNextButtonUp;
	}

	private void OnDisable()
	{
		_buttonNext.OnUp -= OnNextButtonUp;
	}

	private void OnNextButtonUp(UI_BaseButton button)
	{
		_isShowing = false;
	}

	public override void OnShow()
	{
		_isShowing = true;
		_ignoreBackButton = false;
        CoreAnalytics.RegisterEasterEggEvent();
    }

	public override void OnApplicationBack()
	{
		if (_ignoreBackButton) return;
		if (_buttonNext.enabled)
		{
            // Blocks further back presses until the next OnShow resets the flag.
            _ignoreBackButton = true;
			OnNextButtonUp(_buttonNext);
        }
	}
}

/*
 * Drives the in-game HUD. Awake finds its buttons under anchor children and maps each
 * HUDButtonTypeEnum value to a button. The class exposes polled input (axis, A/B pressed or
 * clicked) and bulk show, fade and highlight operations over that map. While the HUD is enabled,
 * inventory buttons mirror the player's inventory slots through RefreshInventory, which
 * PlayerData's change event triggers, and clicks are re-raised as OnInventoryItemClick with the
 * slot index. An FPS coroutine started in OnEnable shows the average of rate samples gathered in
 * Update.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Holoville.HOTween;
using UnityEngine;
using System;

public class UI_HUD : MonoBehaviour
{
    public enum HUDButtonTypeEnum
    {
        ButtonLeft,
        ButtonRight,
        ButtonA,
        ButtonB,
        InventoryButton1,
        InventoryButton2,
        InventoryButton3,
        InventoryButton4,
        InventoryButton5

    }

#region Properies

    public UI_HighlightButton ButtonLeft
    {
        // When the cached field is null, for example before Awake, the getter looks the button up
        // by path and caches it.
        get
        {
            if (_buttonLeft == null)
            {
                _buttonLeft = cachedTranform.FindChild("AnchorLL/ButtonLeft").GetComponent<UI_HighlightButton>();
            }
            return _buttonLeft;
        }
    }

    public UI_HighlightButton ButtonRight
    {
        get
        {
            if (_buttonRight == null)
            {
                _buttonRight = cachedTranform.FindChild("AnchorLL/ButtonRight").GetComponent<UI_HighlightButton>();
            }
            return _buttonRight;
        }
    }

    public UI_HighlightButton ButtonA
    {
        get
        {
            if (_buttonA == null)
            {
                _buttonA = cachedTranform.FindChild("AnchorLR/ButtonA").GetComponent<UI_HighlightButton>();
            }
            return _buttonA;
        }
    }

    public UI_HighlightButton ButtonB
    {
        get
        {
            if (_buttonB == null)
            {
                _buttonB = cachedTranform.FindChild("AnchorLR/ButtonB").GetComponent<UI_HighlightButton>();
            }
            return _buttonB;
        }
    }

    public UI_InventoryButton[] InventoryButtons
    {
        get
        {
            if (_inventoryBtns == null)
            {
                _inventoryBtns = cachedTranform.FindChild("AnchorLC/Inventory").GetComponentsInChildren<UI_InventoryButton>();
                // Sorted by Index so that array position matches inventory slot order, which
                // RefreshInventory and the click handler rely on.
                _inventoryBtns = _inventoryBtns.OrderBy(x => x.Index).ToArray();
            }
            return _inventoryBtns;
        }
    }

    public bool Visible
    {
        get { return gameObject.activeSelf; }
    }

    #endregion

    private float _axisX;

    private UI_HighlightButton _buttonLeft;
    private UI_HighlightButton _buttonRight;
    private UI_HighlightButton _buttonA;
    private UI_HighlightButton _buttonB;
    private UI_ToggleButton _buttonPause;

    private tk2dTextMesh _textMeshFPS;

	/// <summary>
	/// Replaced in Awake by the buttons found in the scene; until then the preallocated array holds
	/// only null entries.
	/// </summary>
	private UI_InventoryButton[] _inventoryBtns = new UI_InventoryButton[PlayerData.inventoryLength];
    private Dictionary<HUDButtonTypeEnum, UI_HighlightButton> _buttonsTypeDnry = new Dictionary<HUDButtonTypeEnum, UI_HighlightButton>();

    /// <summary>
    /// Sum of per-frame rate samples and their count since the FPS text was last refreshed; FPS()
    /// resets both.
    /// </summary>
    private float accum;
    private int frames;
    public float frequency = 0.5f;
    public int nbDecimal = 1;

    private Transform _cachedTransform;
    private Transform cachedTranform
    {
        get
        {
            if (_cachedTransform == null)
            {
                _cachedTransform = transform;
            }
            return _cachedTransform;
        }
    }

#region Mono

    void Awake()
    {
        _buttonLeft = cachedTranform.FindChild("AnchorLL/ButtonLeft").GetComponent<UI_HighlightButton>();
        _buttonRight = cachedTranform.FindChild("AnchorLL/ButtonRight").GetComponent<UI_HighlightButton>();
        _buttonA = cachedTranform.FindChild("AnchorLR/ButtonA").GetComponent<UI_HighlightButton>();
        _buttonB = cachedTranform.FindChild("AnchorLR/ButtonB").GetComponent<UI_HighlightButton>();
        _buttonPause = cachedTranform.FindChild("AnchorUL/ButtonPause").GetComponent<UI_ToggleButton>();

        _textMeshFPS = cachedTranform.FindChild("AnchorUR/textMeshFPS").GetComponent<tk2dTextMesh>();

        _inventoryBtns = cachedTranform.FindChild("AnchorLC/Inventory").GetComponentsInChildren<UI_InventoryButton>();
        _inventoryBtns = _inventoryBtns.OrderBy(x => x.Index).ToArray();

        // Dictionary.Add throws on a duplicate key, and indexing slots 0 to 4 requires at least
        // five inventory buttons.
        _buttonsTypeDnry.Add(HUDButtonTypeEnum.ButtonLeft    , _buttonLeft);
        _buttonsTypeDnry.Add(HUDButtonTypeEnum.ButtonRight   , _buttonRight);
        _buttonsTypeDnry.Add(HUDButtonTypeEnum.ButtonA       , _buttonA);
        _buttonsTypeDnry.Add(HUDButtonTypeEnum.ButtonB       , _buttonB);
		_buttonsTypeDnry.Add(HUDButtonTypeEnum.InventoryButton1, _inventoryBtns[0]);
		_buttonsTypeDnry.Add(HUDButtonTypeEnum.InventoryButton2, _inventoryBtns[1]);
		_buttonsTypeDnry.Add(HUDButtonTypeEnum.InventoryButton3, _inventoryBtns[2]);
		_buttonsTypeDnry.Add(HUDButtonTypeEnum.InventoryButton4, _inventoryBtns[3]);
		_buttonsTypeDnry.Add(HUDButtonTypeEnum.InventoryButton5, _inventoryBtns[4]);

		// Starts with every mapped button hidden; because visible is false, RefreshInventory is
		// not called here.
		SetButtonsVisible(false);
    }

    void OnEnable()
    {
        // Handlers are added here and removed in OnDisable, so they are attached only while the
        // HUD is active.
        foreach (UI_InventoryButton inventoryButton in _inventoryBtns)
            inventoryButton.OnClick += OnInvetoryItemClick;
        
        PlayerData.instance.OnInventoryChange += OnInvetoryChange;
        _buttonPause.OnUp += OnPauseButtonUp;

        // Unity stops coroutines when the object is deactivated, so the FPS loop is started again
        // on each enable.
        StartCoroutine(FPS());
    }

    void OnDisable()
    {
        foreach (UI_InventoryButton inventoryButton in _inventoryBtns)
            inventoryButton.OnClick -= OnInvetoryItemClick;
        
        PlayerData.instance.OnInventoryChange -= OnInvetoryChange;
        _buttonPause.OnUp -= OnPauseButtonUp;
    }

    void Update()
    {
        // Each frame adds timeScale/deltaTime, for example 1/0.02 = 50. Frames with zero deltaTime
        // add nothing but are still counted.
        accum += Time.deltaTime > 0f ? Time.timeScale / Time.deltaTime : 0f;
        ++frames;
    }

#endregion

#region Public Methods

   public void ShowHUD(bool show)
    {
        gameObject.SetActive(show);

		if(!show)
		{
			foreach(var inv in _inventoryBtns)
			{
                if (inv != null)
				    inv.DisableHighlight();
			}

            ButtonLeft.DisableHighlight();
			ButtonRight.DisableHighlight();
			ButtonA.DisableHighlight();
			ButtonB.DisableHighlight();
		}
    }

    public float GetAxisX()
    {
        // Unity's bool conversion treats missing or destroyed buttons as false, which gives a
        // neutral axis. Left is checked first, so pressing both buttons returns -1.
        if (!_buttonLeft || !_buttonRight)
            return 0f;
        
        if (_buttonLeft.isPressed)
            return -1f;
        
        if (_buttonRight.isPressed)
            return 1f;

        return 0f;
    }

    public bool ButtonAPressed()
    {
        if (!_buttonA)
            return false;

        return _buttonA.isPressed;
    }

    public bool ButtonBPressed()
    {
        if (!_buttonB)
            return false;

        return _buttonB.isPressed;
    }

    public bool ButtonAClicked()
    {
        if (!_buttonA)
            return false;

        return _buttonA.isClicked;
    }

    public bool ButtonBClicked()
    {
        if (!_buttonB)
            return false;

        return _buttonB.isClicked;
    }

    #endregion

#region Private Methods

    void OnInvetoryChange()
    {
        RefreshInventory();
    }

    public void RefreshInventory()
    {
        // Skipped while the HUD is inactive, so inventory changes made during that time are picked
        // up only by a later call such as SetButtonsVisible(true) or ShowInventory.
        if (!gameObject.activeSelf)
            return;

        // Slot i of the player's inventory drives button i, so the inventory needs at least as
        // many entries as there are buttons.
        InventoryThing[] inventoryItems = LevelLogic.instance.player.Inventory;

        for (int i = 0; i < _inventoryBtns.Length; ++i)
        {
            bool btnWasVisible = _inventoryBtns[i].gameObject.activeSelf;
            // A button is shown only for an occupied slot. A button that was hidden and now shows
            // an item has its highlight cleared.
            _inventoryBtns[i].gameObject.SetActive(inventoryItems[i] != null);

            string iconSpriteName = inventoryItems[i] ? inventoryItems[i].GetIconSpriteName() : string.Empty;
            _inventoryBtns[i].SetIconSprite(iconSpriteName);
            if (!btnWasVisible && inventoryItems[i] != null) 
                _inventoryBtns[i].DisableHighlight();
        }
    }

    public UI_HighlightButton GetHUDButton(HUDButtonTypeEnum buttonType) 
    {
        UI_HighlightButton hudButton = null;
        // TryGetValue leaves hudButton null for any key that Awake did not register.
        _buttonsTypeDnry.TryGetValue(buttonType, out hudButton);
        return hudButton;
    }


    void OnInvetoryItemClick(UI_BaseButton button)
    {
        // FindIndex gives the button's position in the Index-sorted array, or -1 if it is not
        // there; that value is forwarded to subscribers.
        int index = Array.FindIndex(_inventoryBtns, x => x == button);
        DoInventoryItemClick(index);
        Debug.Log(string.Format("Inventory item{0} cliked", index));
    }

    public event Action<int> OnInventoryItemClick;

    void DoInventoryItemClick(int number)
    {
        if (OnInventoryItemClick != null)
            OnInventoryItemClick(number);
    }

    IEnumerator FPS()
    {
        while (true)
        {
            // Average of the per-frame samples: 30 frames summing 1800 give 60. With no frames
            // counted it shows 0.
            float fps = frames > 0 ? accum / frames : 0f;
            _textMeshFPS.text = fps.ToString("f" + Mathf.Clamp(nbDecimal, 0, 10));
            _textMeshFPS.color = fps >= 30 ? Color.green : fps > 10 ? Color.red : Color.yellow;

            accum = 0f;
            frames = 0;

            // WaitForSeconds uses scaled time, so the text stops refreshing while Time.timeScale
            // is 0.
            yield return new WaitForSeconds(frequency);
        }
    }

    public void SetButtonsVisible(bool visible)
    {
        // The map includes the inventory buttons, so they are hidden or shown too. Showing then
        // calls RefreshInventory, which hides the buttons for empty slots again.
        foreach (UI_HighlightButton hudButton in _buttonsTypeDnry.Values) 
        {
            hudButton.SetVisible(visible);
            hudButton.DisableHighlight();
        }

        if (visible)
            RefreshInventory();
    }

    public void HideInventory()
    {
        foreach (UI_InventoryButton inventoryButton in _inventoryBtns)
            inventoryButton.Hide();
    }

    public void ShowInventory()
    {
        foreach (UI_InventoryButton inventoryButton in _inventoryBtns)
            inventoryButton.Show();
        RefreshInventory();
    }

    public void OnPauseButtonUp(UI_BaseButton button)
    {
        UI_Manager.instance.ShowPause();
        _buttonPause.isEnabled = true;
    }

    public void FadeOut()
    {
        // Only buttons that are currently visible fade. The pause button is not in the map, so it
        // is handled separately.
        foreach (UI_HighlightButton button in _buttonsTypeDnry.Values)
        {
            if (button.Visible)
            {
                button.FadeOut();
            }
        }

        if (_buttonPause.Visible)
        {
            _buttonPause.FadeOut();
        }
    }

    public void FadeIn()
    {
        foreach (UI_HighlightButton button in _buttonsTypeDnry.Values)
        {
            if (button.Visible)
            {
                button.FadeIn();
            }
        }

        if (_buttonPause.Visible)
        {
            _buttonPause.FadeIn();
        }
    }

    public void DebugHide()
    {
        foreach (UI_HighlightButton hudButton in _buttonsTypeDnry.Values)
        {
            hudButton.SetDisableAlpha(0f);
        }

        _buttonPause.SetDisableAlpha(0f);
        _textMeshFPS.gameObject.SetActive(false);
    }

    #endregion
}

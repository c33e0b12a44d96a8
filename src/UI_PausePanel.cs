/*
 * Shows the pause panel as three control groups that it cross-fades between. Group 0 holds resume,
 * exit, the level title and pause text; group 1 holds the main-menu confirmation buttons and their
 * text; group 2 is empty. _currentGroup starts at 2, so OnEnable fades from nothing into group 0
 * while the background fades in and sound is paused. The button handlers then switch groups, close
 * the panel or leave for the main menu.
 */
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;

public class UI_PausePanel : BasePanel
{
    /// <summary>
    /// Length of each fade step. A group switch takes two steps, so 0.5 s each gives 1 s in total.
    /// </summary>
    private float _duration = 0.5f;

    private UI_HighlightButton _buttonExit;
    private UI_DialogButton _buttonNext;
    private UI_DialogButton _buttonToMainMenu;
    private UI_DialogButton _buttonCancel;

    private tk2dSprite _background;
    private Transform _anchorMC;

    private tk2dTextMesh _textMeshTitle;

    private int _currentGroup = 2;
    private object[][] _controls;

#region Mono

    void Awake()
    {
        Transform myTransform = transform;
        _buttonNext = myTransform.FindChild("AnchorLC/ButtonPlay").GetComponent<UI_DialogButton>();
        _buttonExit = myTransform.FindChild("AnchorLL/ButtonExit").GetComponent<UI_HighlightButton>();
        _buttonToMainMenu = myTransform.FindChild("AnchorLR/ButtonExit").GetComponent<UI_DialogButton>();
        _buttonCancel = myTransform.FindChild("AnchorLL/ButtonCancel").GetComponent<UI_DialogButton>();
        _background = myTransform.FindChild("Background").GetComponent<tk2dSprite>();
        _anchorMC = myTransform.FindChild("AnchorMC");
        _textMeshTitle = myTransform.FindChild("AnchorUC/TitleText").GetComponent<tk2dTextMesh>();

        _controls = new object[][] {
                new object[] {_buttonNext, _buttonExit, _textMeshTitle, myTransform.FindChild("AnchorUC/PauseText").GetComponent<tk2dTextMesh>()}, 
                new object[] { _buttonToMainMenu, _buttonCancel, myTransform.FindChild("AnchorMC/Text").GetComponent<tk2dTextMesh>()},
                new object[] { }
        };
    }

    void OnEnable()
    {
        _buttonNext.OnUp += OnNextButtonUp;
        _buttonExit.OnUp += OnExitButtonUp;
        _buttonToMainMenu.OnUp += OnMainMenuButtonUp;
        _buttonCancel.OnUp += OnCancelButtonUp;
        int currentLevel = LevelLogic.instance.GetLevelNum;
        _textMeshTitle.text = UI_EpisodePanel.GetLevelTitle(currentLevel);
        SoundManager.instance.PauseSound();

        // The zero-duration call snaps the background to transparent before the fade to 1 begins.
        StartCoroutine(SetBackgroundAlpha(0f, 0f));
        StartCoroutine(IEShowControlGroup(0));
        StartCoroutine(SetBackgroundAlpha(_duration, 1f));
    }

    void OnDisable()
    {
        _buttonNext.OnUp -= OnNextButtonUp;
        _buttonExit.OnUp -= OnExitButtonUp;
        _buttonToMainMenu.OnUp -= OnMainMenuButtonUp;
        _buttonCancel.OnUp -= OnCancelButtonUp;
    }

#endregion

#region Private Method

    void OnNextButtonUp(UI_BaseButton button)
    {
        StartCoroutine(IEClosePanel());
    }

    void OnMainMenuButtonUp(UI_BaseButton button)
    {
        // Starts fading the current group out without waiting for it, then stops every coroutine
        // on UI_Manager and shows the main menu.
        StartCoroutine(IEShowControlGroup(2));
        UI_Manager instance = UI_Manager.instance;
        _isShowing = false;

        instance.StopAllCoroutines();
        instance.ShowMainMenu();
    }

    void OnExitButtonUp(UI_BaseButton button)
    {
        StartCoroutine(IEShowControlGroup(1));
    }

    void OnCancelButtonUp(UI_BaseButton button)
    {
        StartCoroutine(IEShowControlGroup(0));
    }

    private void SetActiveGameObject(int groupNum, bool active)
    {
        foreach (object obj in _controls[groupNum])
        {
            (obj as MonoBehaviour).gameObject.SetActive(active);
        }
    }

    private void SetEnableForGroup(int groupNum, bool enable)
    {
        foreach (object obj in _controls[groupNum])
        {
            if (obj is UI_BaseButton)
            {
                (obj as UI_BaseButton).enabled = enable;
            }
        }
    }

    /// <summary>
    /// Buttons are disabled before they fade. Entries that are not a UI_BaseButton are treated as
    /// tk2dTextMesh.
    /// </summary>
    private void SetAlphaForGroup(int groupNum, float alpha)
    {
        foreach (object obj in _controls[groupNum])
        {
            if (obj is UI_BaseButton)
            {
                UI_BaseButton button = obj as UI_BaseButton;
                button.enabled = false;
                button.Fade(_duration, alpha);
            }
            else
            {
                tk2dTextMesh textMesh = obj as tk2dTextMesh;
                textMesh.animateAlpha(_duration, alpha);
            }
        }
    }

    IEnumerator IEShowControlGroup(int groupNum)
    {
        UI_MessageSystem uiMessages = UI_Manager.instance.uiMessageSystem;
		int levelNum = LevelLogic.instance == null ? -1 : LevelLogic.instance.GetLevelNum;

        // The outgoing group is disabled and faded first. The stone message is hidden unless the
        // target is group 0 on a known level; a missing LevelLogic gives -1.
        SetEnableForGroup(_currentGroup, false);
        SetAlphaForGroup(_currentGroup, 0f);

        if (groupNum != 0 || levelNum == -1)
        {
            uiMessages.HideStoneMessage();
        }

        yield return StartCoroutine(WaitForRealSeconds(_duration));

        // Objects are swapped only after the first wait. With groupNum 2, nothing is activated and
        // the old group is just switched off.
        SetActiveGameObject(groupNum, true);
        SetActiveGameObject(_currentGroup, false);
        SetAlphaForGroup(groupNum, 1f);

        if (groupNum == 0 && levelNum != -1)
        {
			uiMessages.ShowStoneCountAtLevel(LevelLogic.instance.GetLevelNum);
        }

        yield return StartCoroutine(WaitForRealSeconds(_duration));

        // Buttons are enabled only after the second wait, which lets OnApplicationBack tell which
        // group is fully shown.
        SetEnableForGroup(groupNum, true);
        _currentGroup = groupNum;
    }

    IEnumerator IEClosePanel()
    {
        // The background fade runs alongside the switch to empty group 2. The panel reports that
        // it is not showing only after both waits finish.
        StartCoroutine(SetBackgroundAlpha(_duration, 0f));
        yield return StartCoroutine(IEShowControlGroup(2));
        SoundManager.instance.UpdateAudioListner();
        _isShowing = false;
    }

    IEnumerator SetBackgroundAlpha(float duration, float alpha)
    {
        // The AnchorMC background group gets the full alpha while the main sprite gets half, so
        // alpha 1 gives 0.5.
        _anchorMC.FindChild("Background").animateAlphaGroup(duration, alpha);
        _background.animateAlpha(duration, alpha / 2f);
        yield return StartCoroutine(WaitForRealSeconds(duration));
    }

#endregion

#region Public Method

    public override void OnShow()
    {
        _isShowing = true;
        _ignoreBackButton = false;
    }

    public override void OnApplicationBack()
    {
        if (_ignoreBackButton)
            return;

        // An enabled cancel button means group 1 is fully shown, so back returns to group 0.
        // Otherwise an enabled resume button closes the panel, and further back presses are
        // ignored until OnShow.
        if (_buttonCancel.enabled)
        {
            OnCancelButtonUp(null);
        }
        else if (_buttonNext.enabled)
        {
            _ignoreBackButton = true;
            OnNextButtonUp(null);
        }
    }

#endregion
}

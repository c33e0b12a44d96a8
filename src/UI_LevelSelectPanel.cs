/*
 * Shows the unlocked levels as a horizontal strip of icons 33 units apart and lets the player move
 * through it with arrow buttons or a one-finger drag. Opening the panel places the strip on the
 * furthest unlocked level and sets drag bounds from that position. Every move hides the controls,
 * tweens the strip to the target slot and then updates the selection, title and stone count. Play
 * loads the selected level's scene id, and Exit or back returns to the main menu.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

[Serializable]
public class LevelInfo
{
	public int LevelId;
	public string LevelKey;
	public tk2dSprite Sprite;
}

public class UI_LevelSelectPanel : BasePanel
{
	private const float BUTTON_MARGIN = 1f;
	private const float FADE_DURATION = 0.5f;

	/// <summary>
	/// The drag bounds are offsets from startX. RecalcPanelSize overwrites minX and maxX on every
	/// enable.
	/// </summary>
	public float minX = -12, maxX = 243, SwipeTime = 1;

	private string[] tweenersIds = {"btnLeftID", "btnRightID", "btnPlayID", "textLevel"};

	public LevelInfo[] Levels;
	private float dragDelta = 0.5f;
	private UI_HighlightButton _btnLeft;
	private UI_HighlightButton _btnRight;
	private UI_DialogButton _btnPlay;
	private UI_ToggleButton _btnExit;
	private int _selectedLevel;
	private Transform levelIcons;
	private Transform blackSprite;
	private tk2dTextMesh levelTitle;
	/// <summary>
	/// Each element in the initializer below also assigns its own field, so this call fills all the
	/// control references.
	/// </summary>
	private object[] controls;
	private float startX;

	/// <summary>
	/// The setter clamps negative values to 0 and shows each arrow only where a move is allowed.
	/// For example, with 10 levels and levelCompleted 3, index 2 is the last reachable one, so the
	/// right arrow is hidden there.
	/// </summary>
	public int SelectedLevel {
		get {
			return _selectedLevel;
		} set {
			_selectedLevel = Math.Max(0, value);
			_btnLeft.SetVisible(_selectedLevel > 0);
			_btnRight.SetVisible(_selectedLevel < Levels.Length - 1 && _selectedLevel < PlayerData.instance.levelCompleted - 1);
		}
	}

	public void InitLevelIcons()
	{
		Transform t = transform;

		controls = new object[] {
			_btnLeft = t.Find("AnchorML/ButtonLeft").GetComponent<UI_HighlightButton>(),
			_btnRight = t.Find("AnchorMR/ButtonRight").GetComponent<UI_HighlightButton>(),
			_btnPlay = t.Find("AnchorLC/ButtonPlay").GetComponent<UI_DialogButton>(),
			_btnExit = t.Find("AnchorLL/ButtonExit").GetComponent<UI_ToggleButton>(),
			levelTitle = t.Find("AnchorMC/LevelTitle").GetComponent<tk2dTextMesh>()
	};
		levelIcons = t.Find("AnchorMC/LevelIcons");
		blackSprite = t.Find("AnchorMC/LevelIcons/BlackSprite");
	}

	void RecalcPanelSize()
	{
		// Selects the furthest unlocked level. With 10 levels and levelCompleted 3 this gives 2,
		// places the icons at x = -66 and places the black sprite at x = 99, one slot past it and
		// in front at z = -2. A levelCompleted of 0 gives -1, which the setter raises to 0.
		SelectedLevel = Math.Min(Levels.Length, PlayerData.instance.levelCompleted) - 1;
		levelIcons.localPosition=new Vector3(-33*(SelectedLevel),0,0);
		blackSprite.localPosition=new Vector3(33*(SelectedLevel+1),0,-2);
		startX = levelIcons.position.x;
		minX = -16;
		// With SelectedLevel 2, maxX = 66 + 16 = 82. Dragging can then go back to the first icon
		// plus a 16-unit margin, but only 16 units beyond the current one.
		maxX = 33 * SelectedLevel - minX;


	}

	void Awake()
	{
		InitLevelIcons();
	}

	private void OnEnable()
	{
		_isShowing = true;
		SetEnableButtons(true);
		RecalcPanelSize();
		// The stone count is shown for the level chosen by RecalcPanelSize, so that call must come
		// first.
		UI_Manager.instance.uiMessageSystem.ShowStoneCountAtLevel(SelectedLevel);
		levelTitle.text=getLevelPreviewText(SelectedLevel);
		_btnLeft.OnUp += LeftButtonUp;
		_btnRight.OnUp += RightButtonUp;
		_btnPlay.OnUp += PlayButtonUp;
		_btnExit.OnUp += ExitButtonUp;
		EasyTouch.On_TouchStart += On_TouchStart;
		EasyTouch.On_DragStart += On_DragStart;
		EasyTouch.On_Drag += On_Drag;
		EasyTouch.On_DragEnd += On_DragEnd;
	}


	private void OnDisable()
	{
		_isShowing = false;
		_btnLeft.OnUp -= LeftButtonUp;
		_btnRight.OnUp -= RightButtonUp;
		_btnPlay.OnUp -= PlayButtonUp;
		_btnExit.OnUp -= ExitButtonUp;
		EasyTouch.On_TouchStart -= On_TouchStart;
		EasyTouch.On_DragStart -= On_DragStart;
		EasyTouch.On_Drag -= On_Drag;
		EasyTouch.On_DragEnd -= On_DragEnd;
	}

	private void LeftButtonUp(UI_BaseButton button)
	{
		StartCoroutine(IEMoveIcons(SelectedLevel - 1));
	}

	private void RightButtonUp(UI_BaseButton button)
	{
		StartCoroutine(IEMoveIcons(SelectedLevel + 1));
	}

	private void PlayButtonUp(UI_BaseButton button)
	{
		SetEnableButtons(false);
		_isShowing = false;
		UI_Manager.instance.uiMessageSystem.ClearAllMessages();
		// The selection index maps to a scene through LevelId; it is not used as the scene id
		// directly.
		UI_Manager.instance.LoadLevel(Levels[SelectedLevel].LevelId);
	}

	private void ExitButtonUp(UI_BaseButton button)
	{
		SetEnableButtons(false);
		_isShowing = false;
		UI_Manager.instance.StopAllCoroutines();
		UI_Manager.instance.ShowMainMenu();
	}




	public IEnumerator IEMoveIcons(int level)
	{
		HideControls();
		// Slot n sits at local x = -33 * n, so a higher level moves the strip left.
		TweenParms parms = new TweenParms().Prop("localPosition", new Vector3(-33 * level, 0, 0)).UpdateType(UpdateType.TimeScaleIndependentUpdate);
		float delta = -33 * level - levelIcons.localPosition.x;
		// The duration scales with distance, so one slot takes SwipeTime seconds. From x = -66 to
		// level 1 (x = -33), delta is 33, giving 1 s. Snapping back to the same slot gives zero
		// time.
		Tweener tweener = HOTween.To(levelIcons, SwipeTime * Mathf.Abs(delta) / 33, parms);
		yield return StartCoroutine(tweener.WaitForCompletion());
		// The selection is updated only after the tween completes, so the arrows, title and stone
		// count reflect the slot where the strip actually stopped.
		SelectedLevel = level;
		levelTitle.text=getLevelPreviewText(level);
		ShowControls();
		UI_Manager.instance.uiMessageSystem.ShowStoneCountAtLevel(level);
	}
	public string getLevelPreviewText(int level){
		// The number shown is the level index as passed, so the first icon reads 0.
		return Language.Get("UI_EPISODE_PANEL_LEVEL_NAME_PREFIX") + " " + (level).ToString() + " - " + LevelLogic.GetLevelName(level);
	}



	public void SetEnableButtons(bool enabled)
	{
		_btnLeft.enabled = _btnRight.enabled = _btnPlay.enabled = _btnExit.enabled = enabled;
	}

	private void KillAllTweeners()
	{
		foreach (string s in tweenersIds) {
			HOTween.Kill(s);
		}
	}

	public void HideControls()
	{
		SetEnableButtons(false);
		setControlsAlpha(0);
		UI_Manager.instance.uiMessageSystem.HideStoneMessage();
	}

	public void ShowControls()
	{
		SetEnableButtons(true);
		_btnExit.SetSprite("icon_exit");
		setControlsAlpha(1);
	}

	private void setControlsAlpha(float alpha)
	{
		// Existing fades are killed first, including the title's "textLevel" tween, so that a hide
		// and a show started close together do not fight over alpha.
		KillAllTweeners();
		AnimationUtils.animateAlpha(levelTitle, FADE_DURATION, alpha, UpdateType.TimeScaleIndependentUpdate, tweenersIds[3]);
		_btnLeft.Fade(FADE_DURATION, alpha);
		_btnRight.Fade(FADE_DURATION, alpha);
		_btnPlay.Fade(FADE_DURATION, alpha);
		_btnExit.Fade(FADE_DURATION, alpha);
	}

	public void On_TouchStart(Gesture gesture)
	{

	}

	private void On_DragStart(Gesture gesture)
	{
		HideControls();
		if (gesture.touchCount == 1) {
			Vector3 worldPose1 = gesture.GetTouchToWordlPoint(1f);


			// Keeps the offset between the finger and the strip so that the strip follows the
			// finger without jumping to it.
			deltaPosition = worldPose1 - levelIcons.position;
			initialX = levelIcons.position.x;

		}
	}

	private void On_DragEnd(Gesture gesture)
	{
		ShowControls();
		if (gesture.touchCount == 1) {

			// A positive delta means the strip was dragged left, toward the next level. Moves
			// smaller than dragDelta (0.5) in either direction snap back to the current slot.
			float delta = initialX - levelIcons.position.x;
			if (delta >= dragDelta) {
				// The next level is capped by both the unlocked count and the array length. With
				// levelCompleted 3 and SelectedLevel 2, the target stays at 2.
				int target = Math.Min(PlayerData.instance.levelCompleted - 1, SelectedLevel + 1);
				target = Math.Min(target, Levels.Length - 1);
				StartCoroutine(IEMoveIcons(target));
			} else if (delta <= -dragDelta) {
				StartCoroutine(IEMoveIcons(Math.Max(0, SelectedLevel - 1)));
			} else {
				StartCoroutine(IEMoveIcons(SelectedLevel));
			}
		}
	}

	Vector3 deltaPosition;
	float initialX;

	private void On_Drag(Gesture gesture)
	{
		if (gesture.touchCount == 1) {
			Vector3 worldPose1 = gesture.GetTouchToWordlPoint(1f);
			Vector3 pose = worldPose1 - deltaPosition;
			// Only x follows the finger, clamped to startX + minX through startX + maxX, while y
			// and z are kept.
			levelIcons.position = new Vector3(Mathf.Clamp(pose.x, startX + minX, startX + maxX), levelIcons.position.y, levelIcons.position.z);
		}
	}

	public override void OnShow()
	{
		_ignoreBackButton = false;
	}

	public override void OnApplicationBack()
	{
		if(_ignoreBackButton) return;
		// The flag makes repeated back presses do nothing until OnShow clears it.
		_ignoreBackButton = true;
		ExitButtonUp (null);
	}
}

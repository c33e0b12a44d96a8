/*
 * Runs the main menu: play, credits, sound and music toggles, a language button that cycles
 * through a fixed list, and debug buttons that reset or unlock player data. While enabled, a
 * coroutine cross-fades the background through a black overlay into level images in shuffled
 * order. The panel's own starting sprite is shown once between passes. Settings are written
 * straight to PlayerData. The back key opens the exit confirmation with the current background.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Holoville.HOTween;

public class LanguageInfo
{
	public LanguageCode Code;
	public string spriteName;
}

public class UI_MenuPanel : BasePanel
{
	private const float MOVE_DURATION = 0.5f;
	public float BackgroundChangeDelay = 5;
	public LanguageInfo[] Languages = {
		new LanguageInfo() {Code = LanguageCode.RU, spriteName = "but_language_rus"},
		new LanguageInfo() {Code = LanguageCode.EN, spriteName = "but_language_eng"},
		new LanguageInfo() {Code = LanguageCode.DE, spriteName = "but_language_de"},
		new LanguageInfo() {Code = LanguageCode.FR, spriteName = "but_language_fr"},
		new LanguageInfo() {Code = LanguageCode.IT, spriteName = "but_language_it"},
		new LanguageInfo() {Code = LanguageCode.ES, spriteName = "but_language_es"}
	};
	private UI_ToggleButton _btnLanguage;
	private UI_ToggleButton _btnCredits;
	private UI_ToggleButton _btnMusic;
	private UI_ToggleButton _btnSound;
	private UI_ToggleButton _btnDebugGetAll;
	private UI_ToggleButton _btnDebugClearAll;
	private UI_ToggleButton _btnDebugHUD;
	private UI_DialogButton _btnPlay;
	private UI_ToggleButtonGroup _btnSettingsGroup;
	private int _currentBackgroundIndex = 0;
	private int ownSpriteID;
	private int[] _backgroundIds;

	private tk2dSprite _background;
	private tk2dSprite _blackSprite;

	private int _languageIndex;
		
	/// <summary>
	/// The setter wraps the index into range, so with six languages 6 becomes 0 and -1 becomes 5. A
	/// real change saves the language code and swaps the button sprite; assigning the same index
	/// does nothing.
	/// </summary>
	private int LanguageIndex {
		get {
			return _languageIndex;
		} set {
			value = (Languages.Length + value) % Languages.Length;
			if (_languageIndex != value) {
				_languageIndex = value;
				PlayerData.instance.languageCode = (int)Languages[_languageIndex].Code;
				_btnLanguage.SetSprite(Languages[_languageIndex].spriteName);
			}
		}
	}

	void Awake()
	{
		Transform t = transform;

		_btnSettingsGroup = t.FindChild("AnchorLL/ButtonSettings").GetComponent<UI_ToggleButtonGroup>();
		_btnLanguage = t.FindChild("AnchorLL/ButtonLanguage").GetComponent<UI_ToggleButton>();
		_btnMusic = t.FindChild("AnchorLL/ButtonMusic").GetComponent<UI_ToggleButton>();
		_btnSound = t.FindChild("AnchorLL/ButtonSound").GetComponent<UI_ToggleButton>();
		_btnCredits = t.FindChild("AnchorLL/ButtonCredits").GetComponent<UI_ToggleButton>();
		_btnDebugClearAll = t.FindChild("AnchorLL/ButtonDebugDeletePrefs").GetComponent<UI_ToggleButton>();
		_btnDebugGetAll = t.FindChild("AnchorLL/ButtonDebugGetAll").GetComponent<UI_ToggleButton>();
		_btnDebugHUD = t.FindChild("AnchorLL/ButtonDebugHUD").GetComponent<UI_ToggleButton>();
		_btnPlay = t.FindChild("AnchorLC/ButtonPlay").GetComponent<UI_DialogButton>();
		_background = t.FindChild("AnchorMC/Background/Background").GetComponent<tk2dSprite>();
		_blackSprite = t.FindChild("AnchorMC/Background/BlackSprite").GetComponent<tk2dSprite>();

		// The background's starting sprite id is kept so the rotation can return to it after each
		// pass through the level images.
		ownSpriteID = _background.GetSpriteIdByName(_background.CurrentSprite.name);
		initializeBackgroundArray();
	}

	private void OnEnable()
	{
		_isShowing = true;
		_btnLanguage.OnUp += LanguageButtonUp;
		_btnMusic.OnUp += MusicButtonUp;
		_btnSound.OnUp += SoundButtonUp;
		_btnCredits.OnUp += CreditsButtonUp;
		_btnPlay.OnUp += PlayButtonUp;
		_btnSound.OnChange += OnSoundEnableChange;
		_btnMusic.OnChange += OnMusicEnableChange;
		_btnDebugClearAll.OnUp += DebugClearAllButtonUp;
		_btnDebugGetAll.OnUp += DebugGetAllButtonUp;
		_btnDebugHUD.OnUp += DebugHUDButtonUp;
		StartCoroutine(IEChangeBackground());
		SoundManager.instance.UpdateAudioListner();
		SetEnableButtons(true);
	}

	private void OnDisable()
	{
		// Disabling the panel closes and disables the settings group, so it reopens collapsed.
		_btnSettingsGroup.isEnabled = false;
		_btnSettingsGroup.CloseSettings();
		_btnLanguage.OnUp -= LanguageButtonUp;
		_btnMusic.OnUp -= MusicButtonUp;
		_btnSound.OnUp -= SoundButtonUp;
		_btnCredits.OnUp -= CreditsButtonUp;
		_btnPlay.OnUp -= PlayButtonUp;
		_btnSound.OnChange -= OnSoundEnableChange;
		_btnMusic.OnChange -= OnMusicEnableChange;
		_btnDebugClearAll.OnUp -= DebugClearAllButtonUp;
		_btnDebugGetAll.OnUp -= DebugGetAllButtonUp;
		_btnDebugHUD.OnUp -= DebugHUDButtonUp;
		StopAllCoroutines();
	}

	void OnDestroy()
	{
		_btnLanguage.OnUp -= LanguageButtonUp;
		_btnMusic.OnUp -= MusicButtonUp;
		_btnSound.OnUp -= SoundButtonUp;
		_btnCredits.OnUp -= CreditsButtonUp;
		_btnPlay.OnUp -= PlayButtonUp;
		_btnDebugClearAll.OnUp -= DebugClearAllButtonUp;
		_btnDebugGetAll.OnUp -= DebugGetAllButtonUp;
		_btnDebugHUD.OnUp -= DebugHUDButtonUp;
		StopAllCoroutines();
	}

	void Start()
	{
		_btnSound.isEnabled = PlayerData.instance.EnableSound;
		_btnMusic.isEnabled = PlayerData.instance.EnableMusic;
		// First() throws if the current language has no entry in Languages.
		LanguageIndex = Enumerable.Range(0, Languages.Length).Where(x => Languages[x].Code == Language.CurrentLanguage()).First();
		_btnSettingsGroup.CloseSettings();
	}

	private void initializeBackgroundArray()
	{
		if (_backgroundIds == null) {
			// One slot is reserved per scene except one. Slot i looks up the sprite "level" + i,
			// and a lookup that returns 0 is replaced by the id of "level1".
			_backgroundIds = new int[Application.levelCount - 1];
			for (int i = 0; i < _backgroundIds.Length; i++) {
				_backgroundIds[i] = _background.GetSpriteIdByName("level" + i);
				if (_backgroundIds[i]==0){
					_backgroundIds[i] =_background.GetSpriteIdByName("level" +1);
				}
			}
		}
		// The array is shuffled on every call, including the refill at the end of each rotation
		// pass.
		_backgroundIds.Shuffle();
	}

	private void SetEnableButtons(bool enabled)
	{
		_btnPlay.enabled = _btnSettingsGroup.enabled = enabled;
	}

	private void PlayButtonUp(UI_BaseButton button)
	{
		SetEnableButtons(false);
		_isShowing = false;
	}

	private void DebugGetAllButtonUp(UI_BaseButton button)
	{
		// Player data is cleared before GetAll, so the unlock starts from an empty state.
		PlayerData.instance.ClearData();
		// GetAll restarts the UI itself, so the new player's start that ClearData began is dropped.
		UI_Manager.instance.StopAllCoroutines();
		PlayerData.instance.GetAll();
	}

	private void DebugClearAllButtonUp(UI_BaseButton button)
	{
		PlayerData.instance.ClearData();
		GameCenterManager.resetAchievements();
	}

	private void DebugHUDButtonUp(UI_BaseButton button)
	{
		// The HUD is activated only for the DebugHide call and is left inactive afterwards.
		UI_Manager.instance.uiHUD.gameObject.SetActive(true);
		UI_Manager.instance.uiHUD.DebugHide();
		UI_Manager.instance.uiHUD.gameObject.SetActive(false);
	}

	private void SettingsButtonUp(UI_BaseButton button)
	{
	}

	private void LanguageButtonUp(UI_BaseButton button)
	{
		LanguageIndex++;
	}

	private void MusicButtonUp(UI_BaseButton button)
	{
	}

	private void SoundButtonUp(UI_BaseButton button)
	{
	}

	void OnSoundEnableChange(object sender, EventArgs e)
	{
		UI_ToggleButton s = sender as UI_ToggleButton;
		if (s != null) {
			PlayerData.instance.EnableSound = s.isEnabled;
		}
	}

	void OnMusicEnableChange(object sender, EventArgs e)
	{
		UI_ToggleButton s = sender as UI_ToggleButton;
		if (s != null) {
			PlayerData.instance.EnableMusic = s.isEnabled;
		}
	}

	private void CreditsButtonUp(UI_BaseButton button)
	{
		var ui = UI_Manager.instance;
		// Asks the manager to show the credits panel together with this one.
		ui.SetShowPanels(new BasePanel[] { ui.uiCredits, this }, true);
	}

	private IEnumerator IEChangeBackground()
	{
		while (true) {
			var spriteID = ownSpriteID;
			// Once the array is used up, this pass keeps spriteID as ownSpriteID and refills the
			// array. With three level images the order is ids[0], ids[1], ids[2], the own sprite,
			// then a fresh shuffle.
			if (_currentBackgroundIndex < _backgroundIds.Length) {
				spriteID = _backgroundIds[_currentBackgroundIndex++];
			} else {
				initializeBackgroundArray();
				_currentBackgroundIndex = 0;
			}
			yield return StartCoroutine(WaitForRealSeconds(BackgroundChangeDelay));
			// The overlay takes 1 s to fade to opaque, the sprite is swapped while hidden, and the
			// overlay takes 1 s to fade back out, after each BackgroundChangeDelay wait.
			var tweener = AnimationUtils.animateAlpha(_blackSprite, 1f, 1f, UpdateType.TimeScaleIndependentUpdate);
			yield return StartCoroutine(tweener.WaitForCompletion());
			_background.SetSprite(spriteID);
			tweener = AnimationUtils.animateAlpha(_blackSprite, 1f, 0f, UpdateType.TimeScaleIndependentUpdate);
			yield return StartCoroutine(tweener.WaitForCompletion());
		}
	}

	public override void OnShow()
	{
		_isShowing = true; 
		_ignoreBackButton = false;
	}

	public override void OnApplicationBack()
	{
		if(_ignoreBackButton) return;
		var ui = UI_Manager.instance;
		// Back presses are ignored from here until OnShow clears the flag.
		_ignoreBackButton = true;
		ui.SetShowPanels(new BasePanel[] { ui.uiExitConfirm, ui.uiMenu}, true);
		// The confirmation panel receives this menu's current background sprite name, so it shows
		// the same image.
		ui.uiExitConfirm.SetBackground(_background.CurrentSprite.name);
	}
}

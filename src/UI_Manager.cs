/*
 * Runs the game's UI flow: it finds child panels by path under this object and shows one panel at
 * a time, driving level loading, menus, pause and dialogs through coroutines. Entry points such as
 * Restart, ShowMainMenu, LoadLevel and the level-complete dialogs chain calls to IESetShowPanel.
 * That method fades, freezes Time.timeScale, swaps the music and waits until the panel stops
 * showing, while passing null hides the current panel and sets time back to 1. Update sends Escape
 * either to the pause screen or to the current panel, and every frame it tests touches against the
 * registered buttons. _currentPanel, GamePaused, InLevelDialogShowing and the focus flag are the
 * state that these paths share.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

public class UI_Manager : MonoBehaviour
{
    [SerializeField] private AudioClip _backgroundMusic;
    [SerializeField] private AudioClip _introMusic;
    
    // Static
    private static UI_Manager _instance;
    
    // Private
    private tk2dCamera _uiCamera;
    private UI_HUD _uiHUD;
    private UI_MessageSystem _uiMessageSystem;
    
    private UI_Effects _uiEffects;
    private UI_DialogPanel _uiDialog;
    private UI_LogoPanel _uiLogo;
    private UI_CompletePanel _uiComplete;
    private UI_IntroPanel _uiIntro;
    private UI_ShipFlyPanel _uiShipFly;
    private UI_CongratulationPanel _uiCongratulation;
    private UI_LevelSelectPanel _uiLevelSelectPanel;
    private UI_EpisodePanel _uiEpisodePanel;
    private UI_CreditsPanel _uiCredits;
    private UI_MenuPanel _uiMenu;
    private UI_EasterEggsPanel _uiEasterEggs;
    private UI_PausePanel _uiPause;
    private UI_ExitConfirmPanel _uiExitConfirm;
    
    // Control
    private BasePanel _currentPanel;
    /// <summary>
    /// Starts true, so Update accepts Escape and touches until OnApplicationFocus reports a loss of
    /// focus.
    /// </summary>
    private bool _applicationHasFocus = true;
    
    // Buttons
    private List<UI_BaseButton> _buttons = new List<UI_BaseButton>();
    
    // Properties
    public bool GamePaused { get; private set; }
    /// <summary>
    /// True from ShowInLevelDialog until IEShowInLevelDialog finishes; while set, ShowPause does
    /// nothing.
    /// </summary>
    public bool InLevelDialogShowing { get; private set; }
    public bool ApplicationHasFocus 
    { 
        get
        {
			return _applicationHasFocus;
        }
        
        private set
        {
			_applicationHasFocus = value;
        }
    }

    // Singleton
    private static bool applicationIsQuitting = false;
    /// <summary>
    /// Returns null once OnDestroy has set applicationIsQuitting; otherwise the instance Awake
    /// cached, or a scene search if Awake has not run yet.
    /// </summary>
    public static UI_Manager instance
    {
        get
        {
            if (applicationIsQuitting)
            {
                Debug.LogWarning("UI_Manager ' already destroyed on application quit."
                + " Won't create again - returning null.");
                return null;
            }

            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(UI_Manager)) as UI_Manager;
            }

            return _instance;
        }
    }
    
    /// <summary>
    /// Every accessor below uses the same pattern: look up the child by path once and cache it. A
    /// null result is looked up again on the next access.
    /// </summary>
    public tk2dCamera uiCamera
    {
        get
        {
            if (_uiCamera == null)
            {
                _uiCamera = transform.FindChild("UI_Camera").GetComponent<tk2dCamera>();
            }
            
            return _uiCamera;
        }
    }

    public UI_HUD uiHUD
    {
        get
        {
            if (_uiHUD == null)
            {
                _uiHUD = transform.FindChild("HUD").GetComponent<UI_HUD>();
            }
            
            return _uiHUD;
        }
    }
    
    public UI_MessageSystem uiMessageSystem
    {
        get
        {
            if (_uiMessageSystem == null)
            {
                _uiMessageSystem = transform.FindChild("MessageSystem").GetComponent<UI_MessageSystem>();
            }
            
            return _uiMessageSystem;
        }
    }

    public UI_Effects uiEffects
    {
        get
        {
            if (_uiEffects == null)
            {
                _uiEffects = transform.FindChild("Effects").GetComponent<UI_Effects>();
            }
            
            return _uiEffects;
        }
    }
    
    public UI_DialogPanel uiDialog
    {
        get
        {
            if (_uiDialog == null)
            {
                _uiDialog = transform.FindChild("Panels/DialogPanel").GetComponent<UI_DialogPanel>();
            }
            
            return _uiDialog;
        }
    }

    public UI_LogoPanel uiLogo
    {
        get
        {
            if (_uiLogo == null)
            {
                _uiLogo = transform.FindChild("Panels/LogoPanel").GetComponent<UI_LogoPanel>();
            }
            
            return _uiLogo;
        }
    }

    public UI_CompletePanel uiComplete
    {
        get
        {
            if (_uiComplete == null)
            {
                _uiComplete = transform.FindChild("Panels/CompletePanel").GetComponent<UI_CompletePanel>();
            }
            
            return _uiComplete;
        }
    }
    
    public UI_IntroPanel uiIntro
    {
        get
        {
            if (_uiIntro == null)
            {
                _uiIntro = transform.FindChild("Panels/IntroPanel").GetComponent<UI_IntroPanel>();
            }
            
            return _uiIntro;
        }
    }
    
    public UI_ShipFlyPanel uiShipFly
    {
        get
        {
            if (_uiShipFly == null)
            {
                _uiShipFly = transform.FindChild("Panels/ShipFlyPanel").GetComponent<UI_ShipFlyPanel>();
            }
            
            return _uiShipFly;
        }
    }

    public UI_CongratulationPanel uiCongratulation
    {
        get
        {
            if (_uiCongratulation == null)
            {
                _uiCongratulation = transform.FindChild("Panels/CongratulationPanel").GetComponent<UI_CongratulationPanel>();
            }
            
            return _uiCongratulation;
        }
    }
    
    public UI_LevelSelectPanel uiLevelSelectPanel
    {
        get
        {
            if (_uiLevelSelectPanel == null)
            {
                _uiLevelSelectPanel = transform.FindChild("Panels/LevelSelectPanel").GetComponent<UI_LevelSelectPanel>();
            }
            
            return _uiLevelSelectPanel;
        }
    }

    public UI_EpisodePanel uiEpisodePanel
    {
        get
        {
            if (_uiEpisodePanel == null)
            {
                _uiEpisodePanel = transform.FindChild("Panels/EpisodePanel").GetComponent<UI_EpisodePanel>();
            }
            
            return _uiEpisodePanel;
        }
    }

    public UI_CreditsPanel uiCredits
    {
        get
        {
            if (_uiCredits == null)
            {
                _uiCredits = transform.FindChild("Panels/CreditsPanel").GetComponent<UI_CreditsPanel>();
            }
            
            return _uiCredits;
        }
    }
    
    public UI_MenuPanel uiMenu
    {
        get
        {
            if (_uiMenu == null)
            {
                _uiMenu = transform.FindChild("Panels/MenuPanel").GetComponent<UI_MenuPanel>();
            }
            
            return _uiMenu;
        }
    }
    
    public UI_EasterEggsPanel uiEasterEggs
    {
        get
        {
            if (_uiEasterEggs == null)
            {
                _uiEasterEggs = transform.FindChild("Panels/EasterEggsPanel").GetComponent<UI_EasterEggsPanel>();
            }
            
            return _uiEasterEggs;
        }
    }
    
    public UI_PausePanel uiPause
    {
        get
        {
            if (_uiPause == null)
            {
                _uiPause = transform.FindChild("Panels/PausePanel").GetComponent<UI_PausePanel>();
            }
            
            return _uiPause;
        }
    }
    
    public UI_ExitConfirmPanel uiExitConfirm
    {
        get
        {
            if (_uiExitConfirm == null)
            {
                _uiExitConfirm = transform.FindChild("Panels/ExitConfirmPanel").GetComponent<UI_ExitConfirmPanel>();
            }
            
            return _uiExitConfirm;
        }
    }

    /// <summary>
    /// Stays true after a panel closes, because IESetShowPanel only replaces _currentPanel on its
    /// next call; this decides where Escape goes.
    /// </summary>
    private bool isShowingPanel
    {
        get
        {
            return _currentPanel != null;
        }
    }
    
    #region ===== MonoBehaviour =====
    /// <summary>
    /// Assigning here, before any Start runs, lets other objects use instance during their Start.
    /// </summary>
    private void Awake()
    {
        _instance = this;
        
        Application.targetFrameRate = 60;
    }
    
    /// <summary>
    /// The manager must survive scene loads, since IEShowStartMenu loads a new level while its own
    /// coroutine is still running.
    /// </summary>
    private void Start()
    {
        DontDestroyOnLoad(gameObject);
        
        Restart();
    }

    private void Update()
    {
        // With no current panel, Escape opens the pause screen unless it is already paused; with a
        // panel, the panel handles the back action itself.
        if (Input.GetKeyDown(KeyCode.Escape) && ApplicationHasFocus)
        {
            if (!isShowingPanel)
            {
                if (!GamePaused)
                {
                    ShowPause();
                }
            }
            else
            {
				_currentPanel.OnApplicationBack();
            }
        }
        
        // A button counts as held if any touch that has not ended casts a ray from the UI camera
        // that hits its collider within the far clip plane.
        for (int i = 0; i < _buttons.Count; i++)
        {
            UI_BaseButton btn = _buttons[i];

            bool clicked = false;
            foreach (Touch touch in Input.touches)
            {
                // Skipping ended touches releases the button on the frame the finger lifts.
                if (touch.phase == TouchPhase.Ended) continue;
                
                Ray ray = instance.uiCamera.camera.ScreenPointToRay(touch.position);
                RaycastHit hit;

                if (btn.collider.Raycast(ray, out hit, instance.uiCamera.camera.farClipPlane))
                {
                    clicked = true;
                    break;
                }
            }

            // Without focus every button is unpressed, whatever the touches say.
            clicked &= ApplicationHasFocus;

            if (clicked)
            {
                btn.Press();
            }
            else
            {
                btn.Unpress();
            }
        }
    }
    
    /// <summary>
    /// After this, instance returns null instead of searching the scene again.
    /// </summary>
    private void OnDestroy()
    {
        applicationIsQuitting = true;
    }
    #endregion ===== MonoBehaviour =====

    #region === Panels ===
    /// <summary>
    /// With levelCompleted above 1 (for example 2) the logo leads to the main menu; with 0 or 1 the
    /// logo leads straight into the scene currentLevel.
    /// </summary>
    public void Restart() {
        if (PlayerData.instance.levelCompleted > 1) {
            StartCoroutine(IEStartMenuNew());
        } else {
            StartCoroutine(IEShowStartMenu());
        }
    }

    /// <summary>
    /// Sound, messages, HUD and effects are reset before the outro sequence starts.
    /// </summary>
    public void ShowOutro() {
        ClearAllEffects();
        StartCoroutine(IEShowOutro());
    }

    /// <summary>
    /// Tutorials show the intro panel with the given texts before the next level; other levels go
    /// to IEShowLevelCompliteDialog.
    /// </summary>
    public void ShowLevelCompliteDialog(string bottomText, string[] messages) {
        if (LevelLogic.instance.isTutorial) {
            StartCoroutine(IEShowTutorialCompliteDialog(bottomText, messages));
            return;
        } 
        
        StartCoroutine(IEShowLevelCompliteDialog(bottomText, messages));
    }
    
    public void ShowLastLevelCompliteDialog(string bottomText, string[] messages, int targetLvlNumber) {
        StartCoroutine(IEShowLastLevelCompliteDialog(bottomText, messages, targetLvlNumber));
    }
    
    /// <summary>
    /// The flag is set at once, before the coroutine runs, so a pause request in the same frame is
    /// already blocked.
    /// </summary>
    public void ShowInLevelDialog(string bottomText, string[] messages, float messageDelay = 0.25f, float characterDelay = 0.025f, float beforeDelay = 0.5f)
    {
        InLevelDialogShowing = true;

        StartCoroutine(IEShowInLevelDialog(bottomText, messages, messageDelay, characterDelay, beforeDelay));
    }
    
    /// <summary>
    /// Null or empty messages are ignored.
    /// </summary>
    public void ShowBottomTextMessage(string message)
    {
        if (string.IsNullOrEmpty(message)) return;
        StartCoroutine(IEShowBottomTextMessage(message));
    }
    
    public void AddButton(UI_BaseButton btn)
    {
        _buttons.Add(btn);
    }
    
    public void RemoveButton(UI_BaseButton btn)
    {
        _buttons.Remove(btn);
    }
    #endregion === Panels ===
    
    #region === Routines ===
    /// <summary>
    /// The logo panel is shown and awaited, then the scene whose index is currentLevel loads, and
    /// the null panel lets time run again.
    /// </summary>
    private IEnumerator IEShowStartMenu() {
        yield return StartCoroutine(IESetShowPanel(uiLogo, true));
        yield return Application.LoadLevelAsync(PlayerData.instance.currentLevel);
        yield return StartCoroutine(IESetShowPanel(null, true));
    }
    
    public void ShowMainMenu() {
        ClearAllEffects();
        StartCoroutine(IEShowMainMenu());
    }
    
    /// <summary>
    /// The menu panel is awaited until it closes, and only then is level select shown.
    /// </summary>
    public IEnumerator IEShowMainMenu() {
        yield return StartCoroutine(IESetShowPanel(uiMenu, true));
        yield return StartCoroutine(IESetShowPanel(uiLevelSelectPanel, true));
    }
    
    private IEnumerator IEStartMenuNew() {
        yield return StartCoroutine(IESetShowPanel(uiLogo, true));
        yield return StartCoroutine(IEShowMainMenu());
    }
    
    /// <summary>
    /// Fade in for 1 s, hold 3 real seconds (time may be frozen), then start a 1 s fade out without
    /// waiting, show the ship panel with no extra fade, and then complete and credits in turn.
    /// </summary>
    private IEnumerator IEShowOutro() {
        yield return StartCoroutine(uiEffects.ShowFadeIn(1.0f));
        
        yield return StartCoroutine(WaitForRealSeconds(3));
        StartCoroutine(uiEffects.ShowFadeOut(1.0f));
        yield return StartCoroutine(IESetShowPanel(uiShipFly, false));
        yield return StartCoroutine(IESetShowPanels(new BasePanel[] {uiComplete, uiCredits}, true));

        ShowMainMenu();
    }
    
    /// <summary>
    /// The dialog object stays active only while it reports showing, checked once per frame.
    /// </summary>
    private IEnumerator IEShowBottomTextMessage(string message)
    {
		uiDialog.SetActiveGameObject(true);
        uiDialog.ShowBottomText(message);

        while (uiDialog.isShowing)
        {
            yield return 0;
        }

        uiDialog.SetActiveGameObject(false);
    }
    
    /// <summary>
    /// The texts are set before the intro panel opens, and the next level follows after it closes.
    /// </summary>
    private IEnumerator IEShowTutorialCompliteDialog(string bottomText, string[] messages) {
        uiIntro.SetBottomText(bottomText);
        uiIntro.SetMessages(messages);
        
        yield return StartCoroutine(IESetShowPanel(uiIntro, true));
        
        yield return StartCoroutine(IELoadLevel());
        yield return StartCoroutine(IESetShowPanel(null, true));
    }

    /// <summary>
    /// On the last level the final scene plays; otherwise the next level's episode panel runs and
    /// time resumes.
    /// </summary>
    private IEnumerator IEShowLevelCompliteDialog(string bottomText, string[] messages) {
        if (LevelLogic.instance.isLastLevel) {
            yield return StartCoroutine(IEShowFinalScene());
        } else {
            yield return StartCoroutine(IELoadLevel());
            yield return StartCoroutine(IESetShowPanel(null, true));
        }
    }
    
    /// <summary>
    /// Same as IEShowLevelCompliteDialog, but the target level index is passed explicitly.
    /// </summary>
    private IEnumerator IEShowLastLevelCompliteDialog(string bottomText, string[] messages, int targetLvlNumber) {
        if (LevelLogic.instance.isLastLevel) {
            yield return StartCoroutine(IEShowFinalScene());
        } else {
            yield return StartCoroutine(IELoadLevel(targetLvlNumber));
            yield return StartCoroutine(IESetShowPanel(null, true));
        }
    }
    
    /// <summary>
    /// The number is stored as the current level and reduced by one for the episode panel:
    /// LoadLevel(3) stores 3 and hands index 2 on.
    /// </summary>
    public void LoadLevel(int levelNum) {
        PlayerData.instance.currentLevel = levelNum;
        
        StartCoroutine(IELoadLevelWithHiding(PlayerData.instance.currentLevel-1));
    }

    /// <summary>
    /// customFading is false, so the episode panel gets the standard 0.5 s fade from
    /// IESetShowPanel.
    /// </summary>
    private IEnumerator IELoadLevelWithHiding(int levelNum) {
        yield return StartCoroutine(IELoadLevel(levelNum, false));
        yield return StartCoroutine(IESetShowPanel(null, true));
    }

    /// <summary>
    /// -1 means the level after LevelLogic's current one. With customFading there is a 1 s fade in,
    /// 2.5 real seconds of hold and a 0.5 s fade out started in parallel, and the episode panel is
    /// then shown without the standard fade, so the fades don't run twice.
    /// </summary>
    private IEnumerator IELoadLevel(int levelNum = -1, bool customFading = true) {
        if (levelNum == -1) { 
            levelNum = LevelLogic.instance.GetLevelNum + 1;
        }

        uiEpisodePanel.SetLevelIndex(levelNum);
        
        if (customFading) {
            yield return StartCoroutine(uiEffects.ShowFadeIn(1.0f));
            yield return StartCoroutine(WaitForRealSeconds(2.5f));
            StartCoroutine(uiEffects.ShowFadeOut(0.5f));
        }
        
        yield return StartCoroutine(IESetShowPanel(uiEpisodePanel, !customFading));
    }
    
    /// <summary>
    /// Unlike IEShowOutro, the 7 s wait uses WaitForSeconds, which counts scaled game time.
    /// </summary>
    private IEnumerator IEShowFinalScene() {
        yield return StartCoroutine(uiEffects.ShowFadeIn(1.0f));

        yield return new WaitForSeconds(7f);
        
        StartCoroutine(uiEffects.ShowFadeOut(1.0f));
        yield return StartCoroutine(IESetShowPanel(uiCongratulation, false));
        yield return StartCoroutine(IESetShowPanels(new BasePanel[] {uiComplete, uiCredits}, true));

        ShowMainMenu();
    }
    
    /// <summary>
    /// Saves audio state and stuns the player. It starts the dialog-then-null sequence without
    /// waiting on it, waits until the dialog reports showing, prints the messages and waits until
    /// the dialog closes. The null entry then lets time run again, and audio and player control are
    /// restored.
    /// </summary>
    private IEnumerator IEShowInLevelDialog(string bottomText, string[] messages, float messageDelay = 0.25f, float characterDelay = 0.025f, float beforeDelay = 0.5f)
    {
        SoundManager.instance.SaveAudioListner();
        SoundManager.instance.SaveBackgroundClip();
        LevelLogic.instance.player.Stun(true);

        SetShowPanels(new BasePanel[] {uiDialog, null}, true);
        while (!uiDialog.isShowing)
        {
            yield return null;
        }
        
        uiDialog.ShowDialogPrint(bottomText, messages, messageDelay, characterDelay, beforeDelay);
        while (uiDialog.isShowing)
        {
            yield return null;
        }
        
        InLevelDialogShowing = false;
        SoundManager.instance.LoadAudioListner();
        SoundManager.instance.LoadBackgroundClip();
        LevelLogic.instance.player.Stun(false);
    }

    /// <summary>
    /// Fire-and-forget form of IESetShowPanels; the caller can't wait on it.
    /// </summary>
    public void SetShowPanels(BasePanel[] panels, bool fadeEffect = true)
    {
        StartCoroutine(IESetShowPanels(panels, fadeEffect));
    }
    
    /// <summary>
    /// Panels open strictly in turn, each waiting until the previous one stops showing; a trailing
    /// null hides the last one and lets time run again.
    /// </summary>
    public IEnumerator IESetShowPanels(BasePanel[] panels, bool fadeEffect = true)
    {
        foreach (BasePanel panel in panels)
        {
            yield return StartCoroutine(IESetShowPanel(panel, fadeEffect));
        }
    }

    /// <summary>
    /// The 0.5 s fade in is awaited but the fade out is not, so the panel swap happens while the
    /// screen is covered. A non-null panel freezes time, moves the audio listener to the UI camera,
    /// plays the panel's clip and blocks until the panel stops showing. Null only sets time back to
    /// 1.
    /// </summary>
    public IEnumerator IESetShowPanel(BasePanel panel, bool fadeEffect = true)
    {
        if (fadeEffect) {
            yield return StartCoroutine(uiEffects.ShowFadeIn(0.5f));
            StartCoroutine(uiEffects.ShowFadeOut(0.5f));
        }
        
        if (_currentPanel != null) {
            _currentPanel.gameObject.SetActive(false);
        }
        _currentPanel = panel;
        
        if (panel != null)
        {
            Time.timeScale = 0;
            
            SoundManager.instance.SetListener(uiCamera.transform);
            SoundManager.instance.SetBackgroundMusic(panel.clip, 0);
            
            panel.gameObject.SetActive(true);
            panel.OnShow();
				
            while (panel.isShowing)
            {
                yield return 0;
            }
        }
        else
        {
            Time.timeScale = 1;
        }
    }
    #endregion === Routines ===

    #region === Events ===
    /// <summary>
    /// Pause is shown only when the app is being paused while time is running, i.e. no panel has
    /// frozen it; play time is updated on both pause and resume.
    /// </summary>
    private void OnApplicationPause(bool pause) {
        if (Time.timeScale > 0 && pause)
        {
            GamePaused = true;
            Debug.Log("Paused");
            
            ShowPause();
        }

        PlayerData.instance.UpdateTotalGameTime();
    }
    
    /// <summary>
    /// Update would also release buttons while unfocused, but this releases them at the moment
    /// focus is lost.
    /// </summary>
    private void OnApplicationFocus(bool focusStatus) {
        ApplicationHasFocus = focusStatus;

        if (!focusStatus)
        {
            // unpress all pressed buttons
            for (int i = 0; i < _buttons.Count; i++)
            {
                if (_buttons[i].isPressed)
                {
                    _buttons[i].Unpress();
                }
            }
        }
    }
    #endregion === Events ===

    #region === Additional Routines ===
    /// <summary>
    /// Resets audio, messages, HUD, bottom text, particle and line effects and the pause flag
    /// before a new menu or outro sequence.
    /// </summary>
    public void ClearAllEffects() {
        SoundManager.instance.StopAllAudioSources();
        SoundManager.instance.SetBackgroundMusic(null, 0);
        
        uiMessageSystem.ClearAllMessages();
        instance.uiHUD.ShowHUD(false);
        uiDialog.HideBottomText();
        uiEffects.uiParticleEffect.SetActive(false);
        uiEffects.uiLinesEffect.SetActive(false);
        uiEffects.ShowFadeOut(0.0f);
        GamePaused = false;
    }
    
    /// <summary>
    /// During an in-level dialog this leaves GamePaused false and opens nothing.
    /// </summary>
    public void ShowPause()
    {
        GamePaused = !InLevelDialogShowing;
        if (!InLevelDialogShowing)
        {
            StartCoroutine(IEShowPause());
        }
    }

    /// <summary>
    /// Remembers and hides the HUD, saves audio, then shows the pause panel without fade followed
    /// by null so time resumes. It then restores audio, sets the HUD alpha to 0 independently of
    /// time scale, waits a frame, and shows and fades in the HUD only if it was visible before.
    /// </summary>
    private IEnumerator IEShowPause()
    {
        bool hudVisible = uiHUD.Visible;
        uiHUD.ShowHUD(false);

        SoundManager.instance.SaveBackgroundClip();
        SoundManager.instance.SaveAudioListner();
        yield return StartCoroutine(IESetShowPanels(new BasePanel[] {uiPause, null}, false));
        SoundManager.instance.LoadAudioListner();
        SoundManager.instance.LoadBackgroundClip();

        AnimationUtils.animateAlphaGroup(uiHUD.transform, 0f, 0f, UpdateType.TimeScaleIndependentUpdate);
        yield return null;
        uiHUD.ShowHUD(hudVisible);
        if (hudVisible)
        {
            uiHUD.FadeIn();
        }

        GamePaused = false;
    }
    
    #endregion === Additional Routines ===

    /// <summary>
    /// Counts real time, so it keeps going while IESetShowPanel has Time.timeScale at 0; a call
    /// with 3 ends on the first frame at least 3 s after the start.
    /// </summary>
    public IEnumerator WaitForRealSeconds(float time) {
        float start = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup < start + time)
        {
            yield return null;
        }
    }
}

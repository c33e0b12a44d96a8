/*
 * Drives the game's menus from the boot scene through TestGame's input script (taps on hierarchy
 * paths, Escape presses, drags and waits), then reads the outcome back from the live hierarchy,
 * the PlayerData and SoundManager singletons and the prefs file on disk. Most tests boot from a
 * prefs text written before start, so progress and language are fixed per test. AtMenu and
 * AtLevelSelect chain to reach a screen. The path constants name the panels that the At, Active,
 * Text and SpriteName lookups resolve. The first group walks the player-facing jobs, and the
 * second pins edge rules such as wrap-around, bounds and touch-event order.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Arrange;

/// <summary>U2-U11: the menus and their navigation, driven through the boot scene as a player
/// drives them (taps, Escape, drags), then the rules they rest on, among them how a level's words
/// follow the language.</summary>
public class MenuTests
{
    /// <summary>
    /// Paths start at the UI_Manager root and are extended with an anchor and a control name, as in
    /// Menu + "/AnchorLC/ButtonPlay".
    /// </summary>
    private const string Menu = "UI_Manager/Panels/MenuPanel";
    private const string Select = "UI_Manager/Panels/LevelSelectPanel";
    private const string Pause = "UI_Manager/Panels/PausePanel";
    private const string Exit = "UI_Manager/Panels/ExitConfirmPanel";
    private const string Hud = "UI_Manager/HUD";

    /// <summary>A returning player (English) past the logo, with the main menu up.</summary>
    private static void AtMenu(string prefs = "LevelCompleted\t3\nLanguageCode\t1\n")
    {
        // Prefs are one key, tab and value per line, and Fresh hands over the prefs file path so
        // they are on disk before boot. The 13 s wait covers the logo. The assertion stops a test
        // at once if the prefs send the player somewhere other than the menu, as cleared progress
        // does in U8.
        TestGame.Fresh(file => File.WriteAllText(file, prefs));
        TestGame.Do("wait 13");
        Assert.True(Active(Menu));
    }

    /// <summary>
    /// Each call boots afresh through AtMenu, so calling it again with other prefs, as
    /// LevelSelectReachesOnlyTheUnlockedLevels does, starts a new game rather than reusing the open
    /// panel.
    /// </summary>
    private static void AtLevelSelect(string prefs)
    {
        AtMenu(prefs);
        TestGame.Do("tap " + Menu + "/AnchorLC/ButtonPlay", "wait 2");
        Assert.True(Active(Select));
    }

    private static void OpenSettings()
    {
        // The same tap opens and closes the settings group (see U5), so two calls in a row leave
        // it shut.
        TestGame.Do("tap " + Menu + "/AnchorLL/ButtonSettings", "wait 1");
    }

    private static Transform At(string path)
    {
        // Fails with the missing path in the message, where Active below just answers false so
        // that tests can assert a panel is absent.
        Transform t = HostGame.Find(path);
        Assert.True(t != null, "no object at " + path);
        return t;
    }

    private static bool Active(string path)
    {
        Transform t = HostGame.Find(path);
        // Uses activeInHierarchy, so a child of a hidden panel counts as inactive even when its
        // own flag is set.
        return t != null && t.gameObject.activeInHierarchy;
    }

    private static string SpriteName(string path)
    {
        return At(path).GetComponent<tk2dSprite>().CurrentSprite.name;
    }

    private static string Text(string path)
    {
        return At(path).GetComponent<tk2dTextMesh>().text;
    }

    private static string Prefs()
    {
        // Reads the file rather than PlayerPrefs in memory, so the assertions prove the value was
        // written out.
        return File.ReadAllText(PlayerPrefs.FilePath);
    }

    private static UI_LevelSelectPanel LevelSelect
    {
        // Resolved on each access, so after a reboot or panel switch it returns the panel now in
        // the hierarchy.
        get { return At(Select).GetComponent<UI_LevelSelectPanel>(); }
    }

    // ----- the jobs -----

    [Fact]
    public void U2_MenuBackgroundCyclesThroughLevelImagesAndPlayOpensLevelSelect()
    {
        AtMenu();
        string background = Menu + "/AnchorMC/Background/Background";
        Assert.Equal("menu_background", SpriteName(background));

        // 5 s on screen, 1 s fade to black, the swap, 1 s fade back.
        TestGame.Do("wait 7");
        Assert.Matches("^level[0-8]$", SpriteName(background));
        Assert.Equal(0f, At(Menu + "/AnchorMC/Background/BlackSprite").GetComponent<tk2dSprite>().color.a, 2);

        TestGame.Do("tap " + Menu + "/AnchorLC/ButtonPlay", "wait 2");
        Assert.False(Active(Menu));
        Assert.True(Active(Select));
        // The level select runs with time stopped and keeps the menu music rather than starting a
        // level's.
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("menu_music", SoundManager.instance.backgroundAudio.clip.name);
    }

    [Fact]
    public void U3_MusicAndSoundTogglesAreSavedAndDriveMusicAndListener()
    {
        AtMenu();
        OpenSettings();
        AudioSource music = SoundManager.instance.backgroundAudio;
        Assert.True(music.isPlaying);

        // The saved value is music|sound, so turning music off gives False|True. The music stops
        // while the listener stays unpaused.
        TestGame.Do("tap " + Menu + "/AnchorLL/ButtonMusic");
        Assert.False(PlayerData.instance.EnableMusic);
        Assert.False(music.isPlaying);
        Assert.False(AudioListener.pause);
        Assert.Contains("SoundPreferencesKey\tFalse|True", Prefs());

        // Sound off pauses the global AudioListener rather than any one source, and both flags are
        // now saved false.
        TestGame.Do("tap " + Menu + "/AnchorLL/ButtonSound");
        Assert.False(PlayerData.instance.EnableSound);
        Assert.True(AudioListener.pause);
        Assert.Contains("SoundPreferencesKey\tFalse|False", Prefs());

        // The sound toggle leaves music as its own button has it.
        TestGame.Do("tap " + Menu + "/AnchorLL/ButtonSound");
        Assert.True(PlayerData.instance.EnableSound);
        Assert.False(PlayerData.instance.EnableMusic);
        Assert.False(At(Menu + "/AnchorLL/ButtonMusic").GetComponent<UI_ToggleButton>().isEnabled);
        Assert.False(music.isPlaying);
        Assert.False(AudioListener.pause);
        Assert.Contains("SoundPreferencesKey\tFalse|True", Prefs());
    }

    [Fact]
    public void AListenerSavedBeforeAnyWasSetLeavesTheCurrentOneOnWhenLoaded()
    {
        TestGame.Fresh();
        SoundManager sound = SoundManager.instance;
        // SaveAudioListner and LoadAudioListner are called here with no listener set beforehand.
        // The one-second wait lets the boot scene run frames between save and load.
        sound.SaveAudioListner();
        TestGame.Do("wait 1");
        sound.LoadAudioListner();
        Assert.True(sound.AudioListenerTarget.GetComponent<AudioListener>().enabled);
    }

    [Fact]
    public void U4_LanguageButtonSwitchesSavesAndRelocalizes()
    {
        AtMenu();
        tk2dTextMesh label = At(Menu + "/AnchorLC/ButtonPlay/Text").GetComponent<tk2dTextMesh>();
        // The scale is kept because the German switch both swaps the font and shrinks the label to
        // 0.8 of it.
        Vector3 scale = label.scale;
        Assert.Equal("visitor data", label.font.name);
        Assert.Equal("Play", label.text);

        OpenSettings();
        // One tap from English (code 1) moves to DE, which is saved as 2. The expected strings
        // show this table's German text is the English text prefixed with [DE].
        TestGame.Do("tap " + Menu + "/AnchorLL/ButtonLanguage");
        Assert.Equal(LanguageCode.DE, Language.CurrentLanguage());
        Assert.Equal((int)LanguageCode.DE, PlayerData.instance.languageCode);
        Assert.Contains("LanguageCode\t2", Prefs());
        Assert.Equal("but_language_de", SpriteName(Menu + "/AnchorLL/ButtonLanguage"));
        Assert.Equal("uni_05 data", label.font.name);
        Assert.Equal(scale * 0.8f, label.scale);
        Assert.Equal("[DE] Play", label.text);

        // A hidden panel's fixed labels read the new table when it opens.
        TestGame.Do("tap " + Menu + "/AnchorLC/ButtonPlay", "wait 2");
        // The title joins two localized parts, episode and level, so both must carry the prefix.
        Assert.Equal("[DE] Episode 2 - [DE] Level 2", Text(Select + "/AnchorMC/LevelTitle"));
        Assert.Equal("[DE] Play", Text(Select + "/AnchorLC/ButtonPlay/Text"));
    }

    [Fact]
    public void U5_SettingsButtonSlidesItsButtonsOutAndBack()
    {
        AtMenu();
        string[] names = { "ButtonLanguage", "ButtonMusic", "ButtonSound", "ButtonCredits" };
        // The group's buttons rest at the settings button's position. When open, button i rises
        // 3.5 * (i + 1), so ButtonCredits (i = 3) ends 14 units above it.
        Vector3 group = At(Menu + "/AnchorLL/ButtonSettings").position;
        UI_ToggleButton[] buttons = names.Select(n => At(Menu + "/AnchorLL/" + n).GetComponent<UI_ToggleButton>()).ToArray();
        Assert.All(buttons, b => Assert.False(b.enabled));

        OpenSettings();
        for (int i = 0; i < buttons.Length; i++)
        {
            Assert.Equal(group + new Vector3(0f, 3.5f * (i + 1), 0f), buttons[i].transform.position);
            Assert.True(buttons[i].enabled);
            Assert.Equal(1f, buttons[i].GetComponent<tk2dSprite>().color.a, 2);
        }

        OpenSettings();
        Assert.All(buttons, b =>
        {
            Assert.Equal(group, b.transform.position);
            Assert.False(b.enabled);
            Assert.Equal(0f, b.GetComponent<tk2dSprite>().color.a, 2);
        });
    }

    [Fact]
    public void U6_CreditsFromTheMenuScrollTheirLinesThenReturnToTheMenu()
    {
        AtMenu();
        OpenSettings();
        // Credits replace the menu, and the first scrolled line is read from its Text child.
        TestGame.Do("tap " + Menu + "/AnchorLL/ButtonCredits", "wait 3");
        Assert.True(Active("UI_Manager/Panels/CreditsPanel"));
        Assert.False(Active(Menu));
        Transform lines = At("UI_Manager/Panels/CreditsPanel/AnchorMC/Credits");
        Assert.Equal("Credits line 1", lines.GetChild(0).Find("Text").GetComponent<tk2dTextMesh>().text);

        // After 25 s the scroll is over: its line objects are gone (childCount 0) and the menu is
        // back.
        TestGame.Do("wait 25");
        Assert.False(Active("UI_Manager/Panels/CreditsPanel"));
        Assert.Equal(0, lines.childCount);
        Assert.True(Active(Menu));
    }

    [Fact]
    public void U7_BackOnTheMenuAsksBeforeQuitting()
    {
        AtMenu();
        // The first back also logs the game's NullReferenceException in SetBackground (the panel
        // has not woken yet); the panel opens all the same.
        TestGame.Do("key Escape", "wait 2");
        Assert.True(Active(Exit));
        Assert.False(Active(Menu));

        // A second Escape on the exit panel acts as cancel, just like ButtonCancel below.
        TestGame.Do("key Escape", "wait 2");
        Assert.True(Active(Menu));
        Assert.False(Active(Exit));

        TestGame.Do("key Escape", "wait 2", "tap " + Exit + "/AnchorLL/ButtonCancel", "wait 2");
        Assert.True(Active(Menu));
        Assert.False(HostGame.Done);

        TestGame.Do("key Escape", "wait 2");
        // The exit panel copies whatever image the menu background is showing at that moment.
        Assert.Equal(SpriteName(Menu + "/AnchorMC/Background/Background"), SpriteName(Exit + "/AnchorMC/Background/Background"));
        // ButtonExit quits the host at once, with no wait.
        TestGame.Do("tap " + Exit + "/AnchorLR/ButtonExit");
        Assert.True(HostGame.Done);
    }

    [Fact]
    public void U8_DebugButtonsHideTheHudGetAllAndDeletePrefs()
    {
        // No LanguageCode here, and two stones already counted, so get-all must overwrite the
        // counts. The achievement is submitted so that delete-prefs can be shown to clear it.
        AtMenu("LevelCompleted\t3\nstoneCount\t2\n");
        GameCenterExample.instance.SubmitAchievment("id1");

        TestGame.Do("tap " + Menu + "/AnchorLL/ButtonDebugHUD");
        Assert.False(At(Hud + "/AnchorUR/textMeshFPS").gameObject.activeSelf);

        // Get all clears, then unlocks all but the last two scenes with all nine stones found.
        StringWriter log = new StringWriter();
        TextWriter stdout = System.Console.Out;
        System.Console.SetOut(log);
        try
        {
            TestGame.Do("tap " + Menu + "/AnchorLL/ButtonDebugGetAll");
        }
        finally
        {
            System.Console.SetOut(stdout);
        }
        Assert.DoesNotContain("Exception", log.ToString());
        Assert.Contains("LevelCompleted\t7", Prefs());
        Assert.Contains("stoneCount\t9", Prefs());
        Assert.Contains("StoneFound\tTrue|True|True|True|True|True|True|True|True", Prefs());

        // The logo, then the menu again, whose level select now reaches scene 7.
        TestGame.Do("wait 14");
        Assert.True(Active(Menu));
        TestGame.Do("tap " + Menu + "/AnchorLC/ButtonPlay", "wait 2");
        // Levels[SelectedLevel].LevelId checks that the selection opens on the last unlocked
        // scene, 7, not merely on an index.
        Assert.Equal(7, LevelSelect.Levels[LevelSelect.SelectedLevel].LevelId);
        TestGame.Do("tap " + Select + "/AnchorLL/ButtonExit", "wait 2");

        TestGame.Do("tap " + Menu + "/AnchorLL/ButtonDebugDeletePrefs");
        // After deletion the file holds only the fresh default line.
        Assert.Equal("LevelCompleted\t1", Prefs().Trim());
        Assert.Empty(GameCenterManager.Achievements);

        // Cleared progress restarts as a new player: logo, then the first level, HUD hidden.
        TestGame.Do("wait 16");
        // Scene 1 is the first level. The HUD is up but its FPS text is hidden and its left button
        // fully transparent, as the debug HUD toggle leaves them.
        Assert.Equal(1, Application.loadedLevel);
        Assert.True(Active(Hud));
        Assert.False(Active(Hud + "/AnchorUR/textMeshFPS"));
        Assert.Equal(0f, At(Hud + "/AnchorLL/ButtonLeft").GetComponent<tk2dSprite>().color.a, 2);
    }

    [Fact]
    public void U9_LevelSelectMovesByArrowsAndDragsExitsAndPlaysTheChosenLevel()
    {
        // With 5 completed the selection opens on index 4, the last unlocked.
        AtLevelSelect("LevelCompleted\t5\nLanguageCode\t1\n");
        Assert.Equal(4, LevelSelect.SelectedLevel);
        Assert.Equal("Episode 4 - Level 4", Text(Select + "/AnchorMC/LevelTitle"));

        TestGame.Do("tap " + Select + "/AnchorLL/ButtonExit", "wait 2");
        Assert.True(Active(Menu));
        Assert.False(Active(Select));

        TestGame.Do("tap " + Menu + "/AnchorLC/ButtonPlay", "wait 2", "tap " + Select + "/AnchorML/ButtonLeft", "wait 2");
        Assert.Equal(3, LevelSelect.SelectedLevel);
        // A positive drag of 200 moves one level back. The icon strip sits at -33 per index, so
        // index 2 gives -66.
        TestGame.Do("drag 200", "wait 2");
        Assert.Equal(2, LevelSelect.SelectedLevel);
        Assert.Equal(-66f, At(Select + "/AnchorMC/LevelIcons").localPosition.x, 3);
        Assert.Equal("Episode 2 - Level 2", Text(Select + "/AnchorMC/LevelTitle"));

        // Index 2 plays level 3: both currentLevel and the loaded scene are the index plus one,
        // and the choice is saved.
        TestGame.Do("tap " + Select + "/AnchorLC/ButtonPlay", "wait 4");
        Assert.Equal(3, PlayerData.instance.currentLevel);
        Assert.Contains("currentLevel\t3", Prefs());
        Assert.Equal(3, Application.loadedLevel);
    }

    [Fact]
    public void U10_EpisodePanelShowsTheLevelWhileItLoadsThenPlayStarts()
    {
        AtLevelSelect("LevelCompleted\t3\nLanguageCode\t1\n");
        // 0.5 s fade to the panel, 0.5 s on it before the load, at least 2 s of loading.
        TestGame.Do("tap " + Select + "/AnchorLC/ButtonPlay", "wait 0.7");
        string episode = "UI_Manager/Panels/EpisodePanel/AnchorMC";
        Assert.True(Active(episode));
        Assert.Equal("level2", SpriteName(episode + "/Background/Sprite"));
        Assert.Equal("Episode 2 - Level 2", Text(episode + "/TitleText"));
        Assert.Equal(0, Application.loadedLevel);

        // By 1.7 s scene 3 is loaded, yet the panel stays and time stays frozen until the loading
        // minimum runs out.
        TestGame.Do("wait 1");
        Assert.Equal(3, Application.loadedLevel);
        Assert.True(Active(episode));
        Assert.Equal(0f, Time.timeScale);

        // At 4.0 s the 2 s minimum from 1.0 s has passed, so play runs and the level has its
        // player.
        TestGame.Do("wait 2.3");
        Assert.False(Active(episode));
        Assert.Equal(1f, Time.timeScale);
        Assert.NotNull(LevelLogic.instance.player);
    }

    [Fact]
    public void U11_PauseByButtonBackOrSystemResumesOrExitsToTheMenu()
    {
        TestGame.Fresh();
        // Fresh prefs make a new player, who goes straight from the logo to scene 1.
        TestGame.Do("wait 16");
        Assert.Equal(1, Application.loadedLevel);
        AudioSource music = SoundManager.instance.backgroundAudio;
        string levelMusic = music.clip.name;

        // Pausing freezes time, pauses the listener and hides the HUD. The title for scene 1 reads
        // Episode 0 - Level 0.
        TestGame.Do("tap " + Hud + "/AnchorUL/ButtonPause", "wait 1.5");
        Assert.True(Active(Pause));
        Assert.Equal(0f, Time.timeScale);
        Assert.True(AudioListener.pause);
        Assert.False(Active(Hud));
        Assert.Equal("Episode 0 - Level 0", Text(Pause + "/AnchorUC/TitleText"));

        // Resuming keeps the level's clip, so the pause does not switch to menu music.
        TestGame.Do("tap " + Pause + "/AnchorLC/ButtonPlay", "wait 2");
        Assert.False(Active(Pause));
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(levelMusic, music.clip.name);
        Assert.True(music.isPlaying);
        Assert.False(AudioListener.pause);
        Assert.True(Active(Hud));

        // Escape both opens and closes the pause panel.
        TestGame.Do("key Escape", "wait 1.5");
        Assert.True(Active(Pause));
        TestGame.Do("key Escape", "wait 2");
        Assert.False(Active(Pause));
        Assert.Equal(1f, Time.timeScale);

        // Sending OnApplicationPause(true) to every object stands in for the system suspending the
        // app, which opens the same panel.
        Engine.SendToAll("OnApplicationPause", true);
        TestGame.Do("wait 1.5");
        Assert.True(Active(Pause));
        Assert.Equal(0f, Time.timeScale);

        // The first Exit only swaps Play for a confirming Exit, and Cancel swaps them back.
        TestGame.Do("tap " + Pause + "/AnchorLL/ButtonExit", "wait 1.5");
        Assert.True(Active(Pause + "/AnchorLR/ButtonExit"));
        Assert.False(Active(Pause + "/AnchorLC/ButtonPlay"));
        TestGame.Do("tap " + Pause + "/AnchorLL/ButtonCancel", "wait 1.5");
        Assert.True(Active(Pause + "/AnchorLC/ButtonPlay"));
        Assert.False(Active(Pause + "/AnchorLR/ButtonExit"));

        TestGame.Do("tap " + Pause + "/AnchorLL/ButtonExit", "wait 1.5", "tap " + Pause + "/AnchorLR/ButtonExit", "wait 2");
        Assert.False(Active(Pause));
        Assert.True(Active(Menu));
    }

    // ----- the rules -----

    [Fact]
    public void LanguageButtonWrapsFromTheLastLanguageToTheFirstAndKeepsTheMenuOrder()
    {
        // Starting on code 5, six taps visit six distinct languages. The sixth is back at the
        // start, so 5 is ES and RU follows it before wrapping to EN.
        AtMenu("LevelCompleted\t3\nLanguageCode\t5\n");
        OpenSettings();
        List<LanguageCode> seen = new List<LanguageCode>();
        for (int i = 0; i < 6; i++)
        {
            TestGame.Do("tap " + Menu + "/AnchorLL/ButtonLanguage");
            seen.Add((LanguageCode)PlayerData.instance.languageCode);
        }
        Assert.Equal(new[] { LanguageCode.RU, LanguageCode.EN, LanguageCode.DE, LanguageCode.FR, LanguageCode.IT, LanguageCode.ES }, seen);
        // The button sprite is checked too, because it follows the selected language.
        Assert.Equal("but_language_es", SpriteName(Menu + "/AnchorLL/ButtonLanguage"));
    }

    [Fact]
    public void LevelWordsFollowALanguageSwitchTheSpriteAtOnceTheOthersOnTheirNextEnable()
    {
        // Scene 2 with English, so every localized component first reads the English value.
        StartLevel(2, "LanguageCode\t1\n");
        // A localized sprite's table value names its sprite.
        tk2dSpriteCollectionData.Register("Level 2", "[DE] Level 2");
        GameObject words = null;
        Engine.Build(() =>
        {
            words = Node("Words", 5f, 5f);
            Child<LocalizedTk2dSprite>(words.transform, "Sprite").keyValue = "LVL2_NAME";
            Child<LocalizedTextMesh>(words.transform, "TextMesh").keyValue = "LVL2_NAME";
            Child<LocalizedMessageTrigger>(words.transform, "MessageTrigger").keyValue = "LVL2_NAME";
            Child<LocalizedMessageAction>(words.transform, "MessageAction").keyValue = "LVL2_NAME";
            Child<LocalizedInventoryThing>(words.transform, "InventoryThing").keyValue = "LVL2_NAME";
        });
        System.Func<string[]> read = () => new[]
        {
            words.transform.GetComponentInChildren<tk2dSprite>().CurrentSprite.name,
            words.transform.GetComponentInChildren<TextMesh>().text,
            words.transform.GetComponentInChildren<MessageTrigger>().MessageString,
            words.transform.GetComponentInChildren<MessageAction>().MessageString,
            words.transform.GetComponentInChildren<InventoryThing>().pickupMessage
        };
        Assert.All(read(), w => Assert.Equal("Level 2", w));

        // The menu's language button sets this; only the sprite is a LocalizedAsset.
        PlayerData.instance.languageCode = (int)LanguageCode.DE;
        Assert.Equal(new[] { "[DE] Level 2", "Level 2", "Level 2", "Level 2", "Level 2" }, read());
        words.SetActive(false);
        // The disable and enable cycle makes each component read its key again, after which all
        // five follow German.
        words.SetActive(true);
        Assert.All(read(), w => Assert.Equal("[DE] Level 2", w));
    }

    [Fact]
    public void LevelSelectReachesOnlyTheUnlockedLevels()
    {
        // Opens on the last unlocked level with the first locked one covered; no way further.
        AtLevelSelect("LevelCompleted\t5\n");
        Assert.Equal(4, LevelSelect.SelectedLevel);
        Assert.False(Active(Select + "/AnchorMR/ButtonRight"));
        Assert.Equal(165f, At(Select + "/AnchorMC/LevelIcons/BlackSprite").localPosition.x, 3);
        // A drag the other way past the last unlocked level leaves the selection and the strip (4
        // × -33 = -132) where they were.
        TestGame.Do("drag -300", "wait 2");
        Assert.Equal(4, LevelSelect.SelectedLevel);
        Assert.Equal(-132f, At(Select + "/AnchorMC/LevelIcons").localPosition.x, 3);

        // More completed than there are levels: the last level.
        AtLevelSelect("LevelCompleted\t12\n");
        Assert.Equal(LevelSelect.Levels.Length - 1, LevelSelect.SelectedLevel);
        Assert.False(Active(Select + "/AnchorMR/ButtonRight"));

        // The first level is the lower bound.
        AtLevelSelect("LevelCompleted\t2\n");
        TestGame.Do("tap " + Select + "/AnchorML/ButtonLeft", "wait 2");
        Assert.Equal(0, LevelSelect.SelectedLevel);
        Assert.False(Active(Select + "/AnchorML/ButtonLeft"));
        TestGame.Do("drag 300", "wait 2");
        Assert.Equal(0, LevelSelect.SelectedLevel);
        Assert.Equal(0f, At(Select + "/AnchorMC/LevelIcons").localPosition.x, 3);
    }

    [Fact]
    public void ButtonClicksOnFirstTouchDownsWhileHeldAndUpsWhenTheTouchLeaves()
    {
        AtMenu();
        OpenSettings();
        UI_ToggleButton music = At(Menu + "/AnchorLL/ButtonMusic").GetComponent<UI_ToggleButton>();
        List<string> events = new List<string>();
        // The expected event list shows which events fire on each frame. Frame 1 gives click and
        // press, frame 2 press, frame 3 (touch moved off) up and release, and frame 4 release.
        music.OnClick += b => events.Add("click");
        music.OnPress += b => events.Add("press");
        music.OnUp += b => events.Add("up");
        music.OnRelease += b => events.Add("release");
        Camera camera = UI_Manager.instance.uiCamera.camera;
        // The touch point comes from the UI camera so that it lands on the button. The +300 in y
        // later puts the same finger off it.
        Vector3 screen = camera.WorldToScreenPoint(music.transform.position);
        Vector2 on = new Vector2(screen.x, screen.y);

        Input.SetTouch(0, on);
        Engine.Frame();
        Assert.True(music.isClicked);
        Assert.Equal("but_press", music.GetComponent<tk2dSprite>().CurrentSprite.name);
        Engine.Frame();
        Assert.True(music.isPressed);
        Assert.False(music.isClicked);
        // Nothing is acted on before the button goes up.
        Assert.True(PlayerData.instance.EnableMusic);

        Input.SetTouch(0, on + new Vector2(0f, 300f));
        Engine.Frame();
        // Moving off the button counts as up, and that is when the toggle acts: music turns off
        // and the sprite shows but_music again.
        Assert.True(music.isUped);
        Assert.False(PlayerData.instance.EnableMusic);
        Assert.Equal("but_music", music.GetComponent<tk2dSprite>().CurrentSprite.name);
        Engine.Frame();
        Assert.True(music.isReleased);
        Assert.False(music.isUped);
        Assert.Equal(new[] { "click", "press", "press", "up", "release", "release" }, events);

        // Disabling forgets the press: the held touch clicks again once the button is back.
        Input.SetTouch(0, on);
        Engine.Frame();
        // Disabling and re-enabling clears the press state, so the still-held touch is taken as a
        // new first touch.
        music.enabled = false;
        music.enabled = true;
        Engine.Frame();
        Assert.True(music.isClicked);

        // A lifted finger releases on the frame it ends.
        Input.ReleaseTouch(0);
        // Ending the touch gives up on that same frame, not one frame later.
        Engine.Frame();
        Assert.True(music.isUped);
    }
}

/*
 * Drives the running game through xUnit tests of the in-level UI: captions, dialogs, floating
 * messages, the easter egg panel, tooltips, screen effects, level and game endings, and analytics
 * and achievement calls. Each test starts a fresh game from a written prefs file, mostly through
 * Play, and then places trigger objects on the player's spot with Place or OnEnter so they fire as
 * frames run. TestGame.Run, TestGame.Do and Engine.Frame advance time. State is read back by
 * hierarchy path through HostGame.Find with Shown, Text, Alpha and Sprite. Watch records how a
 * text mesh changes frame by frame, and Until polls for a condition.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using GameAction = global::Action;

/// <summary>U12-U18 and U21: the in-level UI and the endings, each from its start in a level.</summary>
public class EndingTests
{
    /// <summary>
    /// Every UI path in the tests starts under this prefix; Dialog is the subtree holding both the
    /// bottom caption and the centered dialog text.
    /// </summary>
    private const string Panels = "UI_Manager/Panels/";
    private const string Dialog = Panels + "DialogPanel/";

    // ----- U12 level-start caption -----

    [Fact]
    public void LevelStartCaptionIsTypedThenFadedOut()
    {
        // The prefs file is written before the game starts, so it boots straight into scene 3,
        // which the next asserts check.
        TestGame.Fresh(prefs => File.WriteAllText(prefs, "currentLevel\t3\n"));
        string caption = Dialog + "AnchorLL/BottomTextMesh";
        // Waits up to 20 seconds for a visible, non-empty caption; Until asserts afterwards, so a
        // timeout fails here instead of at a later check.
        Until(() => Shown(caption) && Text(caption) != "", 20f);
        Assert.Equal(3, Application.loadedLevel);
        // xUnit takes the expected start first, so this checks that the current text is a prefix
        // of "Level 2": typing is in progress and the caption is not yet whole.
        Assert.StartsWith(Text(caption), "Level 2");
        Assert.NotEqual("Level 2", Text(caption));

        // Full text appears within a second while still fully opaque; 1.3 s later it is
        // part-faded, and 0.5 s after that the whole panel is inactive.
        Until(() => Text(caption) == "Level 2", 1f);
        Assert.Equal(1f, Alpha(caption));
        TestGame.Run(1.3f);
        Assert.InRange(Alpha(caption), 0.01f, 0.99f);
        TestGame.Run(0.5f);
        Assert.False(Shown(Panels + "DialogPanel"));

        // Left for the menu mid-caption, the caption stops: the next level types only its own.
        UI_Manager.instance.ShowBottomTextMessage("Deep below the old mine");
        // Pause, exit twice to the menu, then Play and the level-select Play start another level
        // while the earlier caption is still typing.
        TestGame.Do("key Escape", "wait 1.5", "tap " + Panels + "PausePanel/AnchorLL/ButtonExit", "wait 1.5",
            "tap " + Panels + "PausePanel/AnchorLR/ButtonExit", "wait 2", "tap " + Panels + "MenuPanel/AnchorLC/ButtonPlay",
            "wait 2", "tap " + Panels + "LevelSelectPanel/AnchorLC/ButtonPlay");
        // Every recorded state must be a prefix of "Level 0" and the last must be whole, so no
        // characters from the abandoned message reach the new caption.
        List<string> seen = Watch(caption, 8f);
        Assert.All(seen, text => Assert.StartsWith(text, "Level 0"));
        Assert.Equal("Level 0", seen.Last());
    }

    // ----- U13 in-level dialog -----

    [Fact]
    public void DialogActionStunsThePlayerTypesItsMessagesAndNextAdvances()
    {
        Play(3);
        // The playback position is taken before the dialog; at the end it must lie between this
        // value and 2 s later, showing the music resumed instead of restarting.
        AudioSource music = SoundManager.instance.backgroundAudio;
        float played = music.time;
        // The EventTrigger on the player's spot calls ShowDialogPrint on the player's first frame
        // inside it; setup puts a 0.1 s per-character delay into the private characterDelay field.
        OnEnter<ShowDialogAction>("ShowDialogPrint", d =>
        {
            d.BottomText = "Radio";
            d.Messages = new[] { "Hello there", "Bye" };
            LevelScene.Set(d, "characterDelay", 0.1f);
        });
        // After 1.4 s the dialog has stunned the player and frozen time, and the center text is a
        // proper prefix of "Hello there" at 1 to 10 of its 11 characters.
        TestGame.Run(1.4f);
        Assert.True(Stunned());
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("Radio", Text(Dialog + "AnchorLL/BottomTextMesh"));
        string typed = Text(Dialog + "AnchorMC/CenterTextMesh");
        Assert.StartsWith(typed, "Hello there");
        Assert.InRange(typed.Length, 1, 10);

        // Next cuts the typing short; the message then waits for Next again.
        TestGame.Do("tap " + Dialog + "AnchorLR/ButtonNext", "wait 3");
        string cut = Text(Dialog + "AnchorMC/CenterTextMesh");
        Assert.StartsWith(cut, "Hello there");
        Assert.InRange(cut.Length, typed.Length, 10);
        // The second Next moves on to "Bye" and the player stays stunned, because the dialog still
        // has a message showing.
        TestGame.Do("tap " + Dialog + "AnchorLR/ButtonNext", "wait 1.5");
        Assert.Equal("Bye", Text(Dialog + "AnchorMC/CenterTextMesh"));
        Assert.True(Stunned());

        // The third Next has no message left, so it closes the panel, clears the stun and the
        // dialog flag, and restores timeScale to 1.
        TestGame.Do("tap " + Dialog + "AnchorLR/ButtonNext", "wait 2");
        Assert.False(Shown(Panels + "DialogPanel"));
        Assert.False(Stunned());
        Assert.False(UI_Manager.instance.InLevelDialogShowing);
        Assert.Equal(1f, Time.timeScale);
        // The level's music goes on from where the dialog stopped it.
        Assert.Equal("lvl3_music", music.clip.name);
        Assert.True(music.isPlaying);
        Assert.InRange(music.time, played, played + 2f);
    }

    [Fact]
    public void StyleCodesAreTypedInOneStepInCaptionsAndDialogs()
    {
        // Level 3 is started so both the caption path and the dialog path can be exercised in the
        // same game.
        Play(3);
        // A '^' and a code letter the panel knows come out in one step with the letter and the
        // digits its table gives (c 4, C 8, G 16); after any other letter the '^' is plain text.
        UI_Manager.instance.ShowBottomTextMessage("^G0123456789abcdefOK");
        // The first recorded state already holds '^', 'G' and all 16 digits, so the code arrives
        // in a single frame; the last state is the full message with "OK".
        List<string> seen = Watch(Dialog + "AnchorLL/BottomTextMesh", 1f);
        Assert.Equal("^G0123456789abcdef", seen[0]);
        Assert.Equal("^G0123456789abcdefOK", seen.Last());
        // Lets the caption finish before a dialog is triggered.
        TestGame.Run(2f);

        // Traced: "^c" plus 4 digits, then A, then "^C" plus 8 digits, then B, then '^' alone
        // because 'x' is not a known code, then x; the expected array below shows these six steps.
        const string message = "^c0f0fA^CFF0000FFB^x";
        OnEnter<ShowDialogAction>("ShowDialogPrint", d => d.Messages = new[] { message });
        seen = Watch(Dialog + "AnchorMC/CenterTextMesh", 3f);
        Assert.Equal(new[] { "^c0f0f", "^c0f0fA", "^c0f0fA^CFF0000FF", "^c0f0fA^CFF0000FFB",
            "^c0f0fA^CFF0000FFB^", message }, seen);
    }

    // ----- U14 messages -----

    [Fact]
    public void MessageTriggerShowsAMessageOverThePlayerThatFadesAway()
    {
        // The trigger covers the player, so the message fires as soon as the player is inside it;
        // saidByPlayer is set through its private field.
        Play(3);
        Place<MessageTrigger>(t =>
        {
            t.MessageString = "Where am I?";
            LevelScene.Set(t, "saidByPlayer", true);
        });
        TestGame.Run(0.6f);
        // The message is a clone under MessageSystem, not a fixed panel, so it is looked up by its
        // "(Clone)" name.
        tk2dTextMesh message = HostGame.Find("UI_Manager/MessageSystem/Message(Clone)").GetComponent<tk2dTextMesh>();
        Assert.Equal("Where am I?", message.text);
        Assert.Equal(1f, message.color.a);
        // The position is matched to 3 decimals against the player's message anchor projected onto
        // the UI, the same mapping OnUi uses.
        Vector3 expected = OnUi(LevelLogic.instance.player.messageTargetTransform.position);
        Assert.Equal(expected.x, message.transform.position.x, 3);
        Assert.Equal(expected.y, message.transform.position.y, 3);

        // Still visible but fading at 2.8 s, and deactivated by 3.3 s.
        TestGame.Run(2.2f);
        Assert.InRange(message.color.a, 0.01f, 0.99f);
        TestGame.Run(0.5f);
        Assert.False(message.gameObject.activeSelf);
    }

    [Fact]
    public void CheckpointShowsARisingMessageThatFades()
    {
        Play(3);
        // The player's UI-space position, taken before the checkpoint exists, is the baseline for
        // measuring the message's rise.
        Vector3 start = OnUi(LevelLogic.instance.player.transform.position);
        Place<CheckPoint>(c =>
        {
            // The checkpoint gets its base sprite and an AnimatedSprite child with a sprite and an
            // animator before it wakes.
            c.gameObject.AddComponent<tk2dSprite>().SetSprite("item_save_off");
            GameObject animated = Child(c.transform, "AnimatedSprite");
            animated.AddComponent<tk2dSprite>();
            animated.AddComponent<tk2dSpriteAnimator>();
        });
        TestGame.Run(0.3f);
        tk2dTextMesh message = HostGame.Find("UI_Manager/MessageSystem/Message(Clone)").GetComponent<tk2dTextMesh>();
        Assert.Equal("Checkpoint message", message.text);
        Assert.InRange(message.color.a, 0.01f, 0.99f);
        // At 0.3 s the message is part-faded and has risen strictly between 0 and 2 units.
        Assert.InRange(message.transform.position.y, start.y + 0.01f, start.y + 1.99f);
        TestGame.Run(0.9f);
        // At 1.2 s it sits exactly 2 units above the start at the same x, still fading; 2 s later
        // it is deactivated.
        Assert.Equal(start.x, message.transform.position.x, 3);
        Assert.Equal(start.y + 2f, message.transform.position.y, 3);
        Assert.InRange(message.color.a, 0.01f, 0.99f);
        TestGame.Run(2f);
        Assert.False(message.gameObject.activeSelf);
    }

    [Fact]
    public void StoneCounterShowsTheLevelsStonesOrTheTotalThenHides()
    {
        // Scene 2 is used here; the trigger's private type field selects the stone counter instead
        // of a text message.
        Play(2);
        const string count = "UI_Manager/MessageSystem/AnchorUR/StoneCount/";
        Place<MessageTrigger>(t => LevelScene.Set(t, "type", GameMessageType.LevelStoneCount));
        TestGame.Run(0.7f);
        // With a fresh save the counter shows "0 / 3" with full-alpha text and icon, and both hide
        // within 3.5 s.
        Assert.Equal("0 / 3", Text(count + "Text"));
        Assert.Equal(1f, Alpha(count + "Text"));
        Assert.Equal(1f, Alpha(count + "Sprite"));
        TestGame.Run(3.5f);
        Assert.False(Shown(count + "Text"));
        Assert.False(Shown(count + "Sprite"));

        // After the PlayerData counts change, the counter shows again as "4 / 9" without any new
        // trigger being placed.
        PlayerData.instance.stoneCount = 4;
        PlayerData.instance.insertedStoneCount = 1;
        TestGame.Run(0.7f);
        Assert.Equal("4 / 9", Text(count + "Text"));
        Assert.True(Shown(count + "Sprite"));
    }

    // ----- U15 easter eggs -----

    [Fact]
    public void EasterEggPanelOpensOnItsTriggerAndNextClosesIt()
    {
        Play(3);
        // A SpriteHider child with a sprite is added so the panel's trigger has a renderer to turn
        // off.
        SecretHider secret = Place<SecretHider>(s =>
        {
            Child(s.transform, "SpriteHider").AddComponent<tk2dSprite>();
        });
        OnEnter<ShowEasterEggsPanel>("Do");
        TestGame.Run(1f);
        // After a second the hider's renderer is off, the panel is up with time frozen, and
        // exactly one analytics event has been sent.
        Assert.False(secret.transform.Find("SpriteHider").renderer.enabled);
        Assert.True(Shown(Panels + "EasterEggsPanel/AnchorMC/Sprite"));
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(new[] { "Easter_egg_found!" }, FlurryAnalytics.Events);

        // Next closes the panel and restores time, and the hider stays off.
        TestGame.Do("tap " + Panels + "EasterEggsPanel/AnchorMC/ButtonNext", "wait 1.5");
        Assert.False(Shown(Panels + "EasterEggsPanel"));
        Assert.Equal(1f, Time.timeScale);
        Assert.False(secret.transform.Find("SpriteHider").renderer.enabled);
    }

    [Fact]
    public void EasterEggEventIsSentOnceAndBackClosesThePanel()
    {
        Play(3);
        // OnEnter returns the ShowEasterEggsPanel, so the test can call Do again itself after
        // Escape closes the panel.
        ShowEasterEggsPanel egg = OnEnter<ShowEasterEggsPanel>("Do");
        TestGame.Do("wait 1", "key Escape", "wait 1.5");
        Assert.False(Shown(Panels + "EasterEggsPanel"));
        // Calling Do a second time reopens the panel, but the events list still holds only one
        // entry, so the event is not sent again.
        egg.Do();
        TestGame.Run(1f);
        Assert.True(Shown(Panels + "EasterEggsPanel"));
        Assert.Equal(new[] { "Easter_egg_found!" }, FlurryAnalytics.Events);
    }

    // ----- U16 tooltip -----

    [Fact]
    public void TooltipFadesItsSpriteAndTextIn()
    {
        Play(3);
        tk2dSprite sprite = null;
        tk2dTextMesh text = null;
        // The sprite and text start transparent and the sprite starts inactive; the private fields
        // set a 1 s fade towards alpha 0.8.
        OnEnter<ShowTooltip>("Do", t =>
        {
            sprite = Child(t.transform, "Sprite").AddComponent<tk2dSprite>();
            sprite.color = new Color(1f, 1f, 1f, 0f);
            sprite.gameObject.SetActive(false);
            text = Child(t.transform, "Tooltip").AddComponent<tk2dTextMesh>();
            text.color = new Color(1f, 1f, 1f, 0f);
            LevelScene.Set(t, "_sprite", sprite);
            LevelScene.Set(t, "_tooltip", text);
            LevelScene.Set(t, "_duration", 1f);
            LevelScene.Set(t, "_alphaTargetValue", 0.8f);
        });
        // Halfway through, the sprite has been activated and both alphas lie strictly between 0
        // and the 0.8 target.
        TestGame.Run(0.5f);
        Assert.True(sprite.gameObject.activeSelf);
        Assert.InRange(sprite.color.a, 0.01f, 0.79f);
        Assert.InRange(text.color.a, 0.01f, 0.79f);
        // At 1.5 s both have reached 0.8, to 3 decimals.
        TestGame.Run(1f);
        Assert.Equal(0.8f, sprite.color.a, 3);
        Assert.Equal(0.8f, text.color.a, 3);
    }

    // ----- U17 screen effects -----

    [Fact]
    public void LinesTriggerAndEffectsManagerShowAndHideTheEffects()
    {
        Play(3);
        const string lines = "UI_Manager/Effects/Lines/TiledSprite";
        // Placing the trigger alone starts the lines effect; it is part-faded at 0.5 s and fully
        // opaque by 1.2 s.
        Place<ShowLinesEffect>();
        TestGame.Run(0.5f);
        Assert.InRange(Alpha(lines), 0.01f, 0.99f);
        TestGame.Run(0.7f);
        Assert.Equal(1f, Alpha(lines));

        // The returned UI_EffectsManager is reused below to hide the effects and run the fades
        // directly.
        UI_EffectsManager effects = OnEnter<UI_EffectsManager>("ShowEarthParticles");
        TestGame.Run(1.2f);
        Transform earth = HostGame.Find("UI_Manager/Effects/EarthParticles");
        Assert.True(earth.gameObject.activeSelf);
        // The earth particle effect is judged by three signs: its object is active, it is
        // emitting, and its audio is at volume 1.
        Assert.True(earth.GetComponent<ParticleSystem>().enableEmission);
        Assert.Equal(1f, earth.GetComponent<AudioSource>().volume);

        effects.HideLinesEffect();
        effects.HideEarthParticles();
        // A 1 s fade-in ends with an opaque background; a 0.5 s fade-out then deactivates the
        // FadeInOut object.
        effects.ShowFadeIn(1f);
        TestGame.Run(1.2f);
        Assert.False(Shown(lines));
        Assert.False(earth.gameObject.activeSelf);
        Assert.Equal(1f, Alpha("UI_Manager/Effects/FadeInOut/Background"));
        effects.ShowFadeOut(0.5f);
        TestGame.Run(0.6f);
        Assert.False(Shown("UI_Manager/Effects/FadeInOut"));
    }

    [Fact]
    public void CheckpointRestoreBringsBackTheSavedEffectsUnderAFade()
    {
        Play(3);
        UI_Effects effects = UI_Manager.instance.uiEffects;
        effects.ShowLines();
        TestGame.Run(1.2f);
        // The checkpoint is saved while lines are on and particles are off; the next steps invert
        // that state so a restore can be detected.
        LevelLogic.instance.SaveCheckpoint();
        effects.HideLines();
        effects.ShowEarthParticles();
        TestGame.Run(1.2f);
        Assert.False(Shown("UI_Manager/Effects/Lines"));

        // At 0.9 s the lines have not restarted yet. They start within the next 0.3 s while the
        // fade background is nearly opaque, and particles stay off, matching the saved state.
        LevelLogic.instance.LoadCheckPointWithFade();
        TestGame.Run(0.9f);
        Assert.False(effects.uiLinesEffect.isPlaying);
        Until(() => effects.uiLinesEffect.isPlaying, 0.3f);
        Assert.InRange(Alpha("UI_Manager/Effects/FadeInOut/Background"), 0.95f, 1f);
        Assert.False(effects.uiParticleEffect.isPlaying);
        // After another 1.5 s the fade is gone and the restored lines are visible at full alpha.
        TestGame.Run(1.5f);
        Assert.False(Shown("UI_Manager/Effects/FadeInOut"));
        Assert.True(Shown("UI_Manager/Effects/Lines/TiledSprite"));
        Assert.Equal(1f, Alpha("UI_Manager/Effects/Lines/TiledSprite"));
    }

    // ----- U18 level complete and the endings -----

    [Fact]
    public void FinishingALevelSavesAndGoesThroughTheEpisodePanelToTheNext()
    {
        Play(3);
        // Holding right for 8 s reaches the level's finish; the prefs file is already written at
        // that point.
        TestGame.Do("hold " + Arrange.Right + " 8");
        string saved = File.ReadAllText(PlayerPrefs.FilePath);
        Assert.Contains("currentLevel\t4", saved);
        Assert.Contains("LevelCompleted\t4", saved);
        Assert.Contains("Inventory3\t2|0|0|0|0", saved);
        // The HUD hides as soon as the level ends.
        Assert.False(UI_Manager.instance.uiHUD.Visible);

        // At 4 s the episode panel shows the title and background for level 3; 4 s later scene 4
        // is loaded with time, HUD and the inventory all restored.
        TestGame.Run(4f);
        Assert.True(Shown(Panels + "EpisodePanel"));
        Assert.Equal("Episode 3 - Level 3", Text(Panels + "EpisodePanel/AnchorMC/TitleText"));
        Assert.Equal("level3", HostGame.Find(Panels + "EpisodePanel/AnchorMC/Background/Sprite").GetComponent<tk2dSprite>().CurrentSprite.name);
        TestGame.Run(4f);
        Assert.Equal(4, Application.loadedLevel);
        Assert.False(Shown(Panels + "EpisodePanel"));
        Assert.Equal(1f, Time.timeScale);
        Assert.True(UI_Manager.instance.uiHUD.Visible);
        Assert.Equal(InventoryType.JetPack, LevelLogic.instance.player.Inventory[0].itemType);
    }

    [Fact]
    public void TutorialEndsThroughTheIntroPanelIntoLevelTwo()
    {
        // In scene 1 a FinishLevelTrigger on the player ends the level, and it goes to the
        // IntroPanel instead of the episode panel.
        Play(1);
        Place<FinishLevelTrigger>();
        TestGame.Run(1f);
        Assert.True(Shown(Panels + "IntroPanel"));
        TestGame.Run(6f);
        Assert.Equal("Level 0 preview text", Text(Panels + "IntroPanel/AnchorMC/CenterTextMesh"));
        Assert.Equal(1f, Alpha(Panels + "IntroPanel/AnchorMC/CenterTextMesh"));
        // Next moves the intro from its text to the logo, whose AudioSource plays within 2.5 s;
        // the logo is fully opaque 4.5 s later.
        TestGame.Do("tap " + Panels + "IntroPanel/AnchorMC/ButtonNext", "wait 2.5");
        Assert.True(HostGame.Find(Panels + "IntroPanel/AnchorMC/Logo").GetComponent<AudioSource>().isPlaying);
        TestGame.Run(4.5f);
        Assert.Equal(1f, Alpha(Panels + "IntroPanel/AnchorMC/Logo"));

        // After another 9 s scene 2 is loaded, the panel is gone and time runs normally.
        TestGame.Run(9f);
        Assert.Equal(2, Application.loadedLevel);
        Assert.False(Shown(Panels + "IntroPanel"));
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void LastSceneEndsWithCongratulationCompleteAndCreditsOnTheMenu()
    {
        // The prefs supply 3 stones, which select the ending text, and 2 deaths, which appear
        // later as the complete panel's death value.
        Play(9, "stoneCount\t3\nTotalDeathCount\t2\n");
        // Held up under the ceiling past the rock pillar, the ship flies over the outro into the finish.
        ShipTests.FlyOverThePillar();
        // Holds B in half-second steps, at most 40 times (20 s), until the HUD hides to mark the
        // end; the assert after the loop fails if that never happened.
        for (int i = 0; i < 40 && UI_Manager.instance.uiHUD.Visible; i++) TestGame.Do("hold " + Arrange.B + " 0.5");
        Assert.False(UI_Manager.instance.uiHUD.Visible);
        // The congratulation panel shows part 1 with the idle sprite, part 2 five seconds later,
        // and the run sprite five seconds after that.
        TestGame.Run(9.5f);
        const string congratulation = Panels + "CongratulationPanel/";
        Assert.Equal("Ending message for 3 stones, part 1", Text(congratulation + "TextMesh"));
        Assert.Equal("anon_idle", Sprite(congratulation + "BoxManSprite"));
        TestGame.Run(5f);
        Assert.Equal("Ending message for 3 stones, part 2", Text(congratulation + "TextMesh"));
        TestGame.Run(5f);
        Assert.Equal("anon_run", Sprite(congratulation + "BoxManSprite"));

        // Next on the complete panel opens the credits, which return to the menu within 25 s; on
        // this path no ship-level event is sent.
        TestGame.Run(16f);
        Assert.False(Shown(congratulation));
        Assert.True(Shown(Panels + "CompletePanel/Statistics"));
        Assert.Equal("2", Text(Panels + "CompletePanel/Statistics/AnchorMR/DeathValue"));
        TestGame.Do("tap " + Panels + "CompletePanel/ButtonNext", "wait 3");
        Assert.True(Shown(Panels + "CreditsPanel"));
        TestGame.Run(25f);
        Assert.True(Shown(Panels + "MenuPanel"));
        Assert.False(Shown(Panels + "CreditsPanel"));
        Assert.DoesNotContain("SpecialLevel_Ship_level_ completed", FlurryAnalytics.Events);
    }

    [Fact]
    public void ShipLevelEndsWithTheShipFlyingThenTheCompletePanel()
    {
        Play(9);
        // Here the player flies over the pillar and then holds right instead of B, which sends the
        // ship event and achievement id4.
        ShipTests.FlyOverThePillar();
        TestGame.Do("hold " + Arrange.Right + " 8");
        Assert.Contains("SpecialLevel_Ship_level_ completed", FlurryAnalytics.Events);
        Assert.Contains("expedition.achievment.id4", GameCenterManager.Achievements);
        // The ship panel plays its sound for about 4 s and then gives way to the complete panel.
        TestGame.Run(4f);
        Assert.True(Shown(Panels + "ShipFlyPanel/AnchorMC/Ship"));
        Assert.True(HostGame.Find(Panels + "ShipFlyPanel/AnchorMC/Ship/AudioSource").GetComponent<AudioSource>().isPlaying);
        TestGame.Run(4f);
        Assert.False(Shown(Panels + "ShipFlyPanel"));
        Assert.True(Shown(Panels + "CompletePanel"));
    }

    [Fact]
    public void CompletePanelShowsTotalTimeAsHoursMinutesSeconds()
    {
        // 5025 s is 1 h (3600) plus 1425 s, and 1425 is 23 min 45 s, giving "01:23:45". Hours are
        // not capped at two digits: 360000 s gives "100:00:00". A saved total of 1800 grants id5,
        // while 5025 does not.
        Assert.Equal("01:23:45", CompleteTime(5025));
        Assert.DoesNotContain("expedition.achievment.id5", GameCenterManager.Achievements);
        Assert.Equal("00:30:00", CompleteTime(1800));
        Assert.Contains("expedition.achievment.id5", GameCenterManager.Achievements);
        Assert.Equal("100:00:00", CompleteTime(360000));
    }

    // ----- U21 analytics and achievements -----

    [Fact]
    public void EnteringLevelThreeAndFinishingTheLastLevelReachGameCenterAndFlurry()
    {
        // Starting scene 3 is enough to record exactly achievement id1.
        Play(3);
        Assert.Equal(new[] { "expedition.achievment.id1" }, GameCenterManager.Achievements);
        Place<FinishLastLevelTrigger>();
        TestGame.Run(0.5f);
        Assert.Equal(new[] { "SpecialLevel_Last_level_ completed" }, FlurryAnalytics.Events);
    }

    [Fact]
    public void LevelCompleteEventNumbersLevelsFromZeroStopsAtSevenAndCountsAllStones()
    {
        // Scene 1 with 4 stones reports "Level0_stones_4", so the event numbers scenes from one
        // less.
        Play(1, "stoneCount\t4\n");
        Place<FinishLevelTrigger>();
        TestGame.Run(0.5f);
        Assert.Equal(new[] { "Level0_stones_4" }, FlurryAnalytics.Events);

        // By that offset scene 9 would be 8, but the event says 7. Play starts a fresh game
        // without stone prefs, so the count is 0 and only this event is listed.
        Play(9);
        Place<FinishLevelTrigger>();
        TestGame.Run(0.5f);
        Assert.Equal(new[] { "Level7_stones_0" }, FlurryAnalytics.Events);
    }

    // ----- helpers -----

    /// <summary>A fresh game that starts in scene `scene` and plays it, its caption gone.</summary>
    private static void Play(int scene, string prefs = "")
    {
        // For example, Play(9, "stoneCount\t3\n") writes "currentLevel\t9\n" followed by
        // "stoneCount\t3\n". The 15 s wait lets the level-start caption finish before the test
        // acts.
        TestGame.Fresh(file => File.WriteAllText(file, "currentLevel\t" + scene + "\n" + prefs));
        TestGame.Do("wait 15");
        Assert.Equal(scene, Application.loadedLevel);
    }

    /// <summary>A trigger box on the player's spot holding a T, set up before it wakes.</summary>
    private static T Place<T>(System.Action<T> setup = null) where T : MonoBehaviour
    {
        T component = null;
        // Everything happens inside Engine.Build, so setup runs on the new component before the
        // trigger's first frame.
        Engine.Build(() =>
        {
            GameObject go = new GameObject(typeof(T).Name);
            // A 2 by 3 trigger box is placed on the player's current position, so the player
            // starts inside it and enters on the next physics step.
            go.layer = LayerMask.NameToLayer("Ignore Raycast");
            go.transform.position = LevelLogic.instance.player.transform.position;
            BoxCollider2D box = go.AddComponent<BoxCollider2D>();
            box.size = new Vector2(2f, 3f);
            box.isTrigger = true;
            component = go.AddComponent<T>();
            // BaseTrigger types get a tag mask of only "Player", so no other collider sets them
            // off.
            if (component is BaseTrigger trigger)
            {
                LevelScene.Set(trigger, "_tagMask", new BaseTrigger.Tags { tags = new List<string> { "Player" } });
            }
            setup?.Invoke(component);
        });
        return component;
    }

    /// <summary>An EventTrigger on the player's spot whose Enter action calls method on a T beside it.</summary>
    private static T OnEnter<T>(string method, System.Action<T> setup = null) where T : MonoBehaviour
    {
        T target = null;
        // The EventTrigger and the target T share one object. The single Enter action names the
        // method as a string, and the target is returned so tests can call it again themselves.
        Place<EventTrigger>(trigger =>
        {
            target = trigger.gameObject.AddComponent<T>();
            setup?.Invoke(target);
            LevelScene.Set(trigger, "_triggerType", EventTrigger.TriggerTypeEnum.Enter);
            LevelScene.Set(trigger, "_actions", new[] { new GameAction { type = DelegateType.Method, target = target, method = method } });
        });
        return target;
    }

    /// <summary>The CompletePanel's time for a saved total, shown while the logo holds game time near 0.</summary>
    private static string CompleteTime(int total)
    {
        // Each call starts a fresh game with the given TotalGameTime, runs one second, and then
        // activates the complete panel directly instead of playing to the end.
        TestGame.Fresh(prefs => File.WriteAllText(prefs, "TotalGameTime\t" + total + "\n"));
        TestGame.Run(1f);
        UI_Manager.instance.uiComplete.gameObject.SetActive(true);
        return Text(Panels + "CompletePanel/Statistics/AnchorMR/TimeValue");
    }

    /// <summary>Each text the mesh shows, frame by frame, for that long, repeats dropped.</summary>
    private static List<string> Watch(string path, float seconds)
    {
        List<string> seen = new List<string>();
        // Steps in 1/60 s frames, so 1 s is about 60 frames. Hidden or empty text is skipped and
        // only changes are kept, so "Le", "Le", "Lev" is recorded as "Le", "Lev".
        for (float t = 0f; t < seconds; t += 1f / 60f)
        {
            Engine.Frame();
            string text = Shown(path) ? Text(path) : "";
            if (text != "" && (seen.Count == 0 || seen[seen.Count - 1] != text)) seen.Add(text);
        }
        return seen;
    }

    /// <summary>
    /// Runs frames until the condition holds or the time runs out; the condition is checked once
    /// more so a timeout fails the test.
    /// </summary>
    private static void Until(System.Func<bool> condition, float seconds)
    {
        for (float t = 0f; t < seconds && !condition(); t += 1f / 60f) Engine.Frame();
        Assert.True(condition());
    }

    /// <summary>A level position where the UI camera shows it, as the message system places messages.</summary>
    private static Vector3 OnUi(Vector3 world)
    {
        // Projects a world point to the screen with the main camera, then back into the world with
        // the UI camera, giving the point in UI space.
        return UI_Manager.instance.uiCamera.camera.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(world));
    }

    /// <summary>
    /// Creates a named child at the parent's origin, ready for tests to add components to.
    /// </summary>
    private static GameObject Child(Transform parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.localPosition = Vector3.zero;
        return go;
    }

    private static bool Stunned()
    {
        // Reads the private PlayerControl field "isStuned" by reflection, under that exact name.
        FieldInfo field = typeof(PlayerControl).GetField("isStuned", BindingFlags.Instance | BindingFlags.NonPublic);
        return (bool)field.GetValue(LevelLogic.instance.player);
    }

    private static bool Shown(string path)
    {
        // A missing path counts as not shown, and activeInHierarchy means an inactive parent panel
        // also hides everything under it.
        Transform t = HostGame.Find(path);
        return t != null && t.gameObject.activeInHierarchy;
    }

    private static string Text(string path)
    {
        // The path must exist and carry a tk2dTextMesh.
        return HostGame.Find(path).GetComponent<tk2dTextMesh>().text;
    }

    private static string Sprite(string path)
    {
        return HostGame.Find(path).GetComponent<tk2dBaseSprite>().CurrentSprite.name;
    }

    private static float Alpha(string path)
    {
        // A text mesh's alpha is used when there is one; otherwise the path must hold a
        // tk2dBaseSprite.
        Transform t = HostGame.Find(path);
        tk2dTextMesh text = t.GetComponent<tk2dTextMesh>();
        return text != null ? text.color.a : t.GetComponent<tk2dBaseSprite>().color.a;
    }
}

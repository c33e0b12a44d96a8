// The boot scene (build index 0): UI_Manager with its camera, EasyTouch, HUD, messages, effects and
// panels, and the SoundManager, FlurryAnalyticsListener and InventoryFactory objects.
using UnityEngine;

/// <summary>
/// Builds the boot scene as a designer laid it out: the child names the scripts look up, the
/// components they get, and the inspector fields they expect set. The UI camera shows 30 x 20 world
/// units (orthographic size 10 on the 960 x 640 screen); anchors sit at its edges and corners.
/// Sprites are one unit square times their scale, and each button's BoxCollider is its sprite's size.
/// </summary>
public static class BootScene
{
    private const int UiLayer = 5;
    private const float HalfWidth = 15f, HalfHeight = 10f;
    /// <summary>Away from the levels, so the UI camera never sees level objects.</summary>
    private static readonly Vector3 UiOrigin = new Vector3(-1000f, 0f, 0f);

    /// <summary>
    /// Builds the UI tree under a root moved to UiOrigin first; every Child call sets a local
    /// position, so all UI offsets below are relative to that root. The panels are all deactivated
    /// at the end. SoundManager, FlurryAnalyticsListener and InventoryFactory are separate root
    /// objects outside the UI tree.
    /// </summary>
    public static void Build()
    {
        GameObject root = new GameObject("UI_Manager");
        root.layer = UiLayer;
        root.transform.position = UiOrigin;
        Transform ui = root.transform;
        UI_Manager manager = root.AddComponent<UI_Manager>();
        // Menu and intro music go on the manager itself; the panels further down get their own
        // clips through their clip fields.
        LevelScene.Set(manager, "_backgroundMusic", Assets.MenuMusic);
        LevelScene.Set(manager, "_introMusic", Assets.IntroMusic);

        // The camera sits 10 units in front of the UI plane at z 0, and the far plane is 100.
        // Backdrops at local z 1 and the effects at z -4 and -5 all fall inside that range.
        Transform cameraNode = Child(ui, "UI_Camera", 0f, 0f, -10f);
        Camera camera = cameraNode.gameObject.AddComponent<Camera>();
        camera.orthographicSize = HalfHeight;
        // Sizing the view to HalfHeight makes the anchors at plus or minus HalfHeight land on the
        // top and bottom edges of the screen.
        camera.farClipPlane = 100f;
        cameraNode.gameObject.AddComponent<tk2dCamera>();
        // Under UI_Manager, so it lives as long as the menus it serves.
        Child(ui, "EasyTouch").gameObject.AddComponent<EasyTouch>();

        // Built before Panels, so HUD, MessageSystem and Effects come first among UI_Manager's
        // children.
        BuildHud(Child(ui, "HUD"));
        BuildMessageSystem(Child(ui, "MessageSystem"));
        BuildEffects(Child(ui, "Effects"));
        Transform panels = Child(ui, "Panels");
        BuildDialog(panels);
        BuildLogo(panels);
        BuildComplete(panels);
        BuildIntro(panels);
        BuildShipFly(panels);
        BuildCongratulation(panels);
        BuildLevelSelect(panels);
        BuildEpisode(panels);
        BuildCredits(panels);
        BuildMenu(panels);
        BuildEasterEggs(panels);
        BuildPause(panels);
        BuildExitConfirm(panels);
        // Every panel starts inactive after being built with its children. Nothing in Build shows
        // a panel, so the panel scripts decide which one appears.
        foreach (Transform panel in panels)
        {
            panel.gameObject.SetActive(false);
        }

        GameObject sound = new GameObject("SoundManager");
        // The looped AudioSource is added before SoundManager, so the source is already on the
        // object when that component is added.
        sound.AddComponent<AudioSource>().loop = true;
        sound.AddComponent<SoundManager>();
        new GameObject("FlurryAnalyticsListener").AddComponent<FlurryAnalyticsListener>();
        GameObject factory = new GameObject("InventoryFactory");
        // ItemPrefabs is filled by LevelScene.RegisterPrefabs, which HostGame.Start calls before
        // it loads scene 0.
        LevelScene.Set(factory.AddComponent<InventoryFactory>(), "ThingPrefabs", LevelScene.ItemPrefabs);
    }

    // ----- UI_Manager's children -----

    private static void BuildHud(Transform hud)
    {
        hud.gameObject.AddComponent<UI_HUD>();
        // LL sits at (-15, -10) and LR at (15, -10). For example, ButtonLeft at (2.5, 2.5) from LL
        // ends up centred at (-12.5, -7.5) in UI space.
        Transform ll = Anchor(hud, "LL"), lr = Anchor(hud, "LR");
        Button<UI_HighlightButton>(ll, "ButtonLeft", "but_left", 2.5f, 2.5f);
        Button<UI_HighlightButton>(ll, "ButtonRight", "but_right", 6f, 2.5f);
        Button<UI_HighlightButton>(lr, "ButtonA", "but_a", -6f, 2.5f);
        Button<UI_HighlightButton>(lr, "ButtonB", "but_b", -2.5f, 2.5f);
        // The pause button is 2.5 units square instead of the default 3. Its centre at (2, -2)
        // from UL keeps it inside the top-left corner.
        Button<UI_ToggleButton>(Anchor(hud, "UL"), "ButtonPause", "but_pause", 2f, -2f, 2.5f, 2.5f);
        Text(Anchor(hud, "UR"), "textMeshFPS", "", -2f, -1f);
        Transform inventory = Child(Anchor(hud, "LC"), "Inventory", 0f, 2.5f);
        // The slots are centred on index 2, 3 units apart. Slot 0 sits at x -6 and slot 2 at x 0.
        // The names count from 1 while Index counts from 0.
        for (int i = 0; i < PlayerData.inventoryLength; i++)
        {
            UI_InventoryButton slot = Button<UI_InventoryButton>(inventory, "InventoryButton" + (i + 1), "but_inventory", (i - 2) * 3f, 0f, 2.6f, 2.6f);
            slot.Index = i;
            Sprite(slot.transform, "Icon", "icon_empty", 0f, 0f, 2f, 2f);
            Text(slot.transform, "Text", "", 0f, -1.6f);
        }
        // Shown by LevelLogic.StartLevel.
        hud.gameObject.SetActive(false);
    }

    private static void BuildMessageSystem(Transform node)
    {
        node.gameObject.AddComponent<UI_MessageSystem>().messagePrefab = Assets.MessagePrefab;
        Transform count = Child(Anchor(node, "UR"), "StoneCount", -3f, -2f);
        // The stone counter's text and icon start transparent and inactive.
        Text(count, "Text", "", 1f, 0f, 0f).gameObject.SetActive(false);
        Sprite(count, "Sprite", "stone_icon", -1.5f, 0f, 1.5f, 1.5f, 0f).gameObject.SetActive(false);
    }

    private static void BuildEffects(Transform effects)
    {
        effects.gameObject.AddComponent<UI_Effects>();
        // The fade sits at z -5, in front of the lines effect at z -4, so a full fade covers the
        // lines too. Its black backdrop starts at alpha 0.
        Transform fade = Child(effects, "FadeInOut", 0f, 0f, -5f);
        fade.gameObject.AddComponent<UI_Fading>();
        Backdrop(fade, "Background", "background_black", 0f);
        fade.gameObject.SetActive(false);

        Transform lines = Child(effects, "Lines", 0f, 0f, -4f);
        lines.gameObject.AddComponent<UI_LinesEffect>();
        tk2dTiledSprite tiled = Child(lines, "TiledSprite").gameObject.AddComponent<tk2dTiledSprite>();
        tiled.SetSprite("lines");
        // Tiled across the whole 30 x 20 view and starting invisible.
        tiled.scale = new Vector3(2f * HalfWidth, 2f * HalfHeight, 1f);
        tiled.color = new Color(1f, 1f, 1f, 0f);
        lines.gameObject.SetActive(false);

        Transform earth = Child(effects, "EarthParticles");
        ParticleSystem particles = earth.gameObject.AddComponent<ParticleSystem>();
        // Emission is off and the looped rumble is at volume 0. Both start silent and empty until
        // something turns them up.
        particles.enableEmission = false;
        AudioSource rumble = earth.gameObject.AddComponent<AudioSource>();
        rumble.clip = Assets.EarthRumble;
        rumble.loop = true;
        rumble.volume = 0f;
        earth.gameObject.AddComponent<UI_ParticleEffect>();
        earth.gameObject.SetActive(false);
    }

    // ----- panels -----

    private static void BuildDialog(Transform panels)
    {
        UI_DialogPanel dialog = Panel<UI_DialogPanel>(panels, "DialogPanel");
        // The typing sound is set as the dialog's _backgroundMusic.
        LevelScene.Set(dialog, "_backgroundMusic", Assets.Typing);
        Text(Anchor(dialog.transform, "LL"), "BottomTextMesh", "", 9f, 1.5f);
        Transform mc = Anchor(dialog.transform, "MC");
        Backdrop(Child(mc, "Background"), "Background", "background_black", 0.75f);
        Text(mc, "CenterTextMesh", "", 0f, 0f);
        Transform lr = Anchor(dialog.transform, "LR");
        // Both buttons are 2.5 units tall. With centres at y 5.5 and 2.5 they leave a 0.5-unit
        // gap, with Skip above Next.
        DialogButton(lr, "ButtonSkip", "UI_BUTTON_SKIP", -5f, 5.5f);
        DialogButton(lr, "ButtonNext", "UI_BUTTON_NEXT", -5f, 2.5f);
    }

    private static void BuildLogo(Transform panels)
    {
        Transform logo = Panel<UI_LogoPanel>(panels, "LogoPanel").transform;
        Sprite(logo, "Logo", "logo", 0f, 1f, 12f, 6f);
        // Headphones icon and caption start at alpha 0.
        Sprite(logo, "HeadphonesSprite", "headphones", 0f, 2f, 4f, 4f, 0f);
        Caption(logo, "Text", "UI_LOGO_HEADPHONES", 0f, -3f, 0f);
    }

    private static void BuildComplete(Transform panels)
    {
        UI_CompletePanel complete = Panel<UI_CompletePanel>(panels, "CompletePanel");
        complete.clip = Assets.EndingMusic;
        Backdrop(complete.transform, "Background", "background_black", 1f);
        Caption(complete.transform, "Text", "UI_COMPLETE_PANEL_TEXT", 0f, 2f);
        // Both values hang off the right-hand middle anchor, 5 units in from the edge and 1.5
        // units above and below centre.
        Transform mr = Anchor(Child(complete.transform, "Statistics"), "MR");
        Text(mr, "TimeValue", "", -5f, 1.5f);
        Text(mr, "DeathValue", "", -5f, -1.5f);
        // A 7 x 2.5 button centred at (10, -7.5) spans x 6.5 to 13.5 and y -8.75 to -6.25, inside
        // the 15 x 10 half-extents.
        DialogButton(complete.transform, "ButtonNext", "UI_BUTTON_NEXT", 10f, -7.5f);
    }

    private static void BuildIntro(Transform panels)
    {
        UI_IntroPanel intro = Panel<UI_IntroPanel>(panels, "IntroPanel");
        intro.clip = Assets.IntroMusic;
        // The intro clip does not play automatically, unlike the congratulation clip.
        Animated(intro.gameObject, Assets.IntroShip, false);
        Backdrop(intro.transform, "Background", "background_intro", 1f);
        Transform mc = Anchor(intro.transform, "MC");
        Sprite(mc, "Ship", "ship", -8f, 4f, 4f, 2f);
        // The logo sprite carries its own AudioSource holding the logo sound.
        AudioSource logoSound = Sprite(mc, "Logo", "logo", 0f, 4f, 12f, 6f).gameObject.AddComponent<AudioSource>();
        logoSound.clip = Assets.LogoSound;
        Text(mc, "CenterTextMesh", "", 0f, 0f);
        DialogButton(mc, "ButtonNext", "UI_BUTTON_NEXT", 10f, -7.5f);
        Text(Anchor(intro.transform, "LL"), "BottomTextMesh", "", 9f, 1.5f);
    }

    private static void BuildShipFly(Transform panels)
    {
        UI_ShipFlyPanel fly = Panel<UI_ShipFlyPanel>(panels, "ShipFlyPanel");
        fly.clip = Assets.EndingMusic;
        Animated(fly.gameObject, Assets.ShipFly, false);
        Backdrop(fly.transform, "Background", "background_black", 1f);
        Transform ship = Sprite(Anchor(fly.transform, "MC"), "Ship", "ship", 0f, 0f, 6f, 3f).transform;
        // The engine sound lives on a child of the ship, so it follows the ship's transform.
        Child(ship, "AudioSource").gameObject.AddComponent<AudioSource>().clip = Assets.ShipEngine;
    }

    private static void BuildCongratulation(Transform panels)
    {
        UI_CongratulationPanel congratulation = Panel<UI_CongratulationPanel>(panels, "CongratulationPanel");
        congratulation.clip = Assets.EndingMusic;
        // Nothing calls Play on this clip: it plays when the panel is enabled.
        Animated(congratulation.gameObject, Assets.Congratulation, true);
        Backdrop(congratulation.transform, "Background", "background_black", 1f);
        tk2dSprite boxMan = Sprite(congratulation.transform, "BoxManSprite", "anon_idle", 0f, 2f, 3f, 3f);
        tk2dSpriteAnimator animator = boxMan.gameObject.AddComponent<tk2dSpriteAnimator>();
        // The animator library gets an idle and a run clip, each named after the sprite it shows.
        animator.Library.clips.Add(new tk2dSpriteAnimationClip("anon_idle", 8f, tk2dSpriteAnimationClip.WrapMode.Loop, "anon_idle"));
        animator.Library.clips.Add(new tk2dSpriteAnimationClip("anon_run", 8f, tk2dSpriteAnimationClip.WrapMode.Loop, "anon_run"));
        LevelScene.Set(congratulation, "spriteAnimator", animator);
        // The message text starts transparent.
        Text(congratulation.transform, "TextMesh", "", 0f, -4f, 0f);
    }

    private static void BuildLevelSelect(Transform panels)
    {
        UI_LevelSelectPanel select = Panel<UI_LevelSelectPanel>(panels, "LevelSelectPanel");
        select.clip = Assets.MenuMusic;
        Button<UI_HighlightButton>(Anchor(select.transform, "ML"), "ButtonLeft", "arrow_left", 2.5f, 0f);
        Button<UI_HighlightButton>(Anchor(select.transform, "MR"), "ButtonRight", "arrow_right", -2.5f, 0f);
        DialogButton(Anchor(select.transform, "LC"), "ButtonPlay", "UI_BUTTON_PLAY", 0f, 2.5f);
        Button<UI_ToggleButton>(Anchor(select.transform, "LL"), "ButtonExit", "icon_exit", 2.5f, 2.5f);
        Transform mc = Anchor(select.transform, "MC");
        Label(mc, "LevelTitle", "", 0f, 7.5f);
        // Icons 33 units apart; the panel slides the strip and puts BlackSprite over the first
        // locked level.
        Transform icons = Child(mc, "LevelIcons");
        // HostGame.Start registers ten scenes (boot plus lvl1 to lvl9), so this makes Level0 to
        // Level8 at x 0, 33, ..., 264. Each icon is 24 wide, leaving a 9-unit gap.
        for (int i = 0; i < Application.levelCount - 1; i++)
        {
            Sprite(icons, "Level" + i, "level" + i, 33f * i, 0f, 24f, 13f);
        }
        // BlackSprite starts over Level1 at x 33. Its name does not begin with "Level", so
        // Assets.Levels skips it.
        Sprite(icons, "BlackSprite", "background_black", 33f, 0f, 24f, 13f);
        // Assets.Levels numbers icons in child order, so Level0 gets LevelId 1 and key LVL0_NAME.
        // The icons must stay in that order under LevelIcons.
        select.Levels = Assets.Levels(icons);
    }

    private static void BuildEpisode(Transform panels)
    {
        Transform mc = Anchor(Panel<UI_EpisodePanel>(panels, "EpisodePanel").transform, "MC");
        // The episode backdrop shows the level1 art by default.
        Backdrop(Child(mc, "Background"), "Sprite", "level1", 1f);
        Label(mc, "TitleText", "", 0f, 7f);
        Caption(mc, "CenterText", "UI_EPISODE_PANEL_LOADING", 0f, -7f);
    }

    private static void BuildCredits(Transform panels)
    {
        UI_CreditsPanel credits = Panel<UI_CreditsPanel>(panels, "CreditsPanel");
        credits.clip = Assets.MenuMusic;
        credits.linePrefab = Assets.CreditLinePrefab;
        Backdrop(credits.transform, "Background", "background_black", 1f);
        // An empty container under the centre anchor, for the lines made from linePrefab.
        Child(Anchor(credits.transform, "MC"), "Credits");
    }

    private static void BuildMenu(Transform panels)
    {
        UI_MenuPanel menu = Panel<UI_MenuPanel>(panels, "MenuPanel");
        menu.clip = Assets.MenuMusic;
        Transform ll = Anchor(menu.transform, "LL");
        // The settings group slides its buttons out upwards, delta apart; they start on it.
        UI_ToggleButtonGroup settings = Button<UI_ToggleButtonGroup>(ll, "ButtonSettings", "but_settings", 2.5f, 2.5f);
        LevelScene.Set(settings, "_buttons", new UI_HighlightButton[]
        {
            Button<UI_ToggleButton>(ll, "ButtonLanguage", "but_language_rus", 2.5f, 2.5f),
            Button<UI_ToggleButton>(ll, "ButtonMusic", "but_music", 2.5f, 2.5f),
            Button<UI_ToggleButton>(ll, "ButtonSound", "but_sound", 2.5f, 2.5f),
            Button<UI_ToggleButton>(ll, "ButtonCredits", "but_credits", 2.5f, 2.5f)
        });
        // With delta 3.5 and four buttons, offsets of 3.5, 7, 10.5 and 14 would put the top one at
        // y 16.5. The debug row at y 17.5 sits above that.
        LevelScene.Set(settings, "delta", new Vector3(0f, 3.5f, 0f));
        // Clear of the settings column.
        Button<UI_ToggleButton>(ll, "ButtonDebugDeletePrefs", "but_debug", 6.5f, 17.5f);
        // The three debug buttons are also 3.5 apart, at x 6.5, 10 and 13.5.
        Button<UI_ToggleButton>(ll, "ButtonDebugGetAll", "but_debug", 10f, 17.5f);
        Button<UI_ToggleButton>(ll, "ButtonDebugHUD", "but_debug", 13.5f, 17.5f);
        DialogButton(Anchor(menu.transform, "LC"), "ButtonPlay", "UI_BUTTON_PLAY", 0f, 2.5f);
        Transform background = Child(Anchor(menu.transform, "MC"), "Background");
        Backdrop(background, "Background", "menu_background", 1f);
        // Backdrop puts its sprite at z 1, so the menu art sits at z 1. Moving the black sprite to
        // z 0.5 puts it in front of the art. It starts at alpha 0.
        Backdrop(background, "BlackSprite", "background_black", 0f).transform.localPosition = new Vector3(0f, 0f, 0.5f);
    }

    private static void BuildEasterEggs(Transform panels)
    {
        Transform mc = Anchor(Panel<UI_EasterEggsPanel>(panels, "EasterEggsPanel").transform, "MC");
        Backdrop(mc, "Background", "background_black", 0.75f);
        Sprite(mc, "Sprite", "easter_egg", 0f, 2f, 6f, 6f);
        DialogButton(mc, "ButtonNext", "UI_BUTTON_NEXT", 0f, -7f);
    }

    private static void BuildPause(Transform panels)
    {
        UI_PausePanel pause = Panel<UI_PausePanel>(panels, "PausePanel");
        Transform t = pause.transform;
        // The panel fades this to half its alpha.
        Backdrop(t, "Background", "background_black", 0f);
        Transform mc = Anchor(t, "MC");
        // The confirmation frame is 20 x 12 and starts transparent.
        Sprite(Child(mc, "Background"), "Frame", "background_black", 0f, 0f, 20f, 12f, 0f);
        // Control groups: 0 = Resume, Exit and the titles; 1 = the exit confirmation. The panel
        // activates and enables a group when it shows it.
        Component[] controls =
        {
            DialogButton(Anchor(t, "LC"), "ButtonPlay", "UI_BUTTON_RESUME", 0f, 2.5f),
            Button<UI_HighlightButton>(Anchor(t, "LL"), "ButtonExit", "icon_exit", 2.5f, 2.5f),
            DialogButton(Anchor(t, "LR"), "ButtonExit", "UI_BUTTON_EXIT", -5f, 2.5f),
            DialogButton(t.Find("AnchorLL"), "ButtonCancel", "UI_BUTTON_CANCEL", 6f, 2.5f),
            Caption(mc, "Text", "UI_PAUSE_PANEL_EXIT_QUESTION", 0f, 0f),
            Label(Anchor(t, "UC"), "TitleText", "", 0f, -2f),
            Caption(t.Find("AnchorUC"), "PauseText", "UI_PAUSE_PANEL_TITLE", 0f, -4f)
        };
        // Every Behaviour in the list is disabled, and every control's object is deactivated. Both
        // groups stay hidden until the panel turns one back on.
        foreach (Component control in controls)
        {
            if (control is Behaviour button)
            {
                button.enabled = false;
            }
            control.gameObject.SetActive(false);
        }
    }

    private static void BuildExitConfirm(Transform panels)
    {
        UI_ExitConfirmPanel exit = Panel<UI_ExitConfirmPanel>(panels, "ExitConfirmPanel");
        exit.clip = Assets.MenuMusic;
        Transform mc = Anchor(exit.transform, "MC");
        // Uses the menu art as its backdrop, like the menu itself.
        Backdrop(Child(mc, "Background"), "Background", "menu_background", 1f);
        Caption(mc, "Text", "UI_EXIT_CONFIRM_QUESTION", 0f, 2f);
        // Exit goes on the right and Cancel on the left, 5 units in from their corners.
        DialogButton(Anchor(exit.transform, "LR"), "ButtonExit", "UI_BUTTON_EXIT", -5f, 2.5f);
        DialogButton(Anchor(exit.transform, "LL"), "ButtonCancel", "UI_BUTTON_CANCEL", 5f, 2.5f);
    }

    // ----- helpers -----

    /// <summary>A new object on the UI layer under parent at a local position.</summary>
    internal static Transform Child(Transform parent, string name, float x = 0f, float y = 0f, float z = 0f)
    {
        // Each object made here is on layer 5, the same layer as the Assets prefabs.
        GameObject go = new GameObject(name);
        go.layer = UiLayer;
        // The parent is set before the position, so the coordinates are local to the parent.
        go.transform.parent = parent;
        go.transform.localPosition = new Vector3(x, y, z);
        return go.transform;
    }

    /// <summary>Anchor{code} at the camera edge the code names: rows L(ower), M(iddle), U(pper),
    /// columns L(eft), C(entre), R(ight).</summary>
    private static Transform Anchor(Transform parent, string code)
    {
        // Any letter other than L or U in the first place, or L or R in the second, gives 0. For
        // example, "LR" gives (15, -10) and "MC" gives (0, 0). Every code needs at least two
        // characters.
        float y = code[0] == 'L' ? -HalfHeight : code[0] == 'U' ? HalfHeight : 0f;
        float x = code[1] == 'L' ? -HalfWidth : code[1] == 'R' ? HalfWidth : 0f;
        return Child(parent, "Anchor" + code, x, y);
    }

    private static T Panel<T>(Transform panels, string name) where T : BasePanel
    {
        // The panel component goes on a fresh child of Panels, and the component is returned, not
        // the transform.
        return Child(panels, name).gameObject.AddComponent<T>();
    }

    /// <summary>A sprite w x h units (the unit sprite scaled).</summary>
    internal static tk2dSprite Sprite(Transform parent, string name, string spriteName, float x, float y, float w = 1f, float h = 1f, float alpha = 1f)
    {
        tk2dSprite sprite = Child(parent, name, x, y).gameObject.AddComponent<tk2dSprite>();
        sprite.SetSprite(spriteName);
        // The size comes only from scale, on the unit sprite. Colour is white with only alpha
        // varied.
        sprite.scale = new Vector3(w, h, 1f);
        sprite.color = new Color(1f, 1f, 1f, alpha);
        return sprite;
    }

    /// <summary>A full-screen sprite just behind its parent's plane.</summary>
    private static tk2dSprite Backdrop(Transform parent, string name, string spriteName, float alpha)
    {
        // Backdrops always span the full 30 x 20 view, whatever the parent anchor.
        tk2dSprite sprite = Sprite(parent, name, spriteName, 0f, 0f, 2f * HalfWidth, 2f * HalfHeight, alpha);
        // This replaces the position Sprite set, so a backdrop is always centred on its parent at
        // local z 1.
        sprite.transform.localPosition = new Vector3(0f, 0f, 1f);
        return sprite;
    }

    internal static tk2dTextMesh Text(Transform parent, string name, string text, float x, float y, float alpha = 1f)
    {
        tk2dTextMesh mesh = Child(parent, name, x, y).gameObject.AddComponent<tk2dTextMesh>();
        mesh.text = text;
        // Alpha defaults to 1; callers pass 0 for texts that fade in.
        mesh.color = new Color(1f, 1f, 1f, alpha);
        return mesh;
    }

    /// <summary>A text its panel fills in words of the current language: its localizer picks the
    /// language's font and scale again on each language switch.</summary>
    private static tk2dTextMesh Label(Transform parent, string name, string text, float x, float y)
    {
        tk2dTextMesh mesh = Text(parent, name, text, x, y);
        // Only the font localizer is added; the words come from the owning panel.
        mesh.gameObject.AddComponent<LocalizedTk2dTextMeshFontOnly>();
        return mesh;
    }

    /// <summary>A fixed text: its localizer also reads its words under key from the language's table,
    /// when it wakes, on each enable and on each language switch.</summary>
    private static tk2dTextMesh Caption(Transform parent, string name, string key, float x, float y, float alpha = 1f)
    {
        // Starts with an empty text; the localizer fills it from keyValue.
        tk2dTextMesh mesh = Text(parent, name, "", x, y, alpha);
        mesh.gameObject.AddComponent<LocalizedTk2dTextMesh>().keyValue = key;
        return mesh;
    }

    /// <summary>A button: its sprite and a BoxCollider of the sprite's size for UI_Manager's ray test.</summary>
    private static T Button<T>(Transform parent, string name, string spriteName, float x, float y, float w = 3f, float h = 3f) where T : UI_BaseButton
    {
        tk2dSprite sprite = Sprite(parent, name, spriteName, x, y, w, h);
        // The collider is measured from the sprite after scaling. A default 3 x 3 button gets a 3
        // x 3 x 1 box.
        Vector3 size = sprite.GetBounds().size;
        BoxCollider box = sprite.gameObject.AddComponent<BoxCollider>();
        box.size = new Vector3(size.x, size.y, 1f);
        // The button script is added last, after its sprite and collider are in place.
        return sprite.gameObject.AddComponent<T>();
    }

    /// <summary>A dialog button whose Text shows the words under key.</summary>
    private static UI_DialogButton DialogButton(Transform parent, string name, string key, float x, float y)
    {
        // Every dialog button shares the same 7 x 2.5 but_off sprite and differs only in its
        // caption key.
        UI_DialogButton button = Button<UI_DialogButton>(parent, name, "but_off", x, y, 7f, 2.5f);
        // The caption is named "Text" and sits centred on the button.
        Caption(button.transform, "Text", key, 0f, 0f);
        return button;
    }

    /// <summary>A legacy Animation with one default clip, advanced in real time by UI_Animation
    /// while the panel holds time at 0.</summary>
    private static void Animated(GameObject go, AnimationClip clip, bool playAutomatically)
    {
        // The clip is added as the default, so Play with no name refers to it.
        Animation animation = go.AddComponent<Animation>();
        animation.AddClip(clip, true);
        animation.playAutomatically = playAutomatically;
        // UI_Animation goes on the same object as the Animation component.
        go.AddComponent<UI_Animation>();
    }
}


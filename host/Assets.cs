// The boot scene's asset data: sprite names, audio and animation clips, UI prefabs, level list.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Asset data a designer would have imported: blank art (sprites are names only), clips with a
/// length and events, and the UI prefabs the scripts instantiate. Register() makes them again after
/// each Engine.Reset, which destroys every asset.
/// </summary>
public static class Assets
{
    /// <summary>Sprite names the code asks for; "blank" comes first, so it has id 0, the id
    /// GetSpriteIdByName gives for an unknown name.</summary>
    public static readonly string[] SpriteNames =
    {
        "blank", "logo", "headphones", "background_black", "background_intro", "menu_background",
        "level0", "level1", "level2", "level3", "level4", "level5", "level6", "level7", "level8",
        "but_off", "but_on", "but_press", "but_settings", "but_music", "but_sound", "but_credits",
        "but_debug", "but_language_rus", "but_language_eng", "but_language_de", "but_language_fr",
        "but_language_it", "but_language_es", "icon_exit", "arrow_left", "arrow_right",
        "but_left", "but_right", "but_a", "but_b", "but_pause", "but_inventory", "icon_empty",
        "stone_icon", "lines", "panel_light", "ship", "anon_idle", "anon_run", "easter_egg",
        "item_button_on", "item_button_off", "icon_ok", "item_save_off", "item_save_on",
        "turret_with_hero", "turret_no", "comp_on", "comp_off", "slot_on", "slot_off",
        "item_jetpack_on", "item_super_jetpack_on"
    };

    public static AudioClip MenuMusic, IntroMusic, EndingMusic, Typing, LogoSound, ShipEngine, EarthRumble;
    public static AnimationClip IntroShip, ShipFly, Congratulation;
    public static tk2dTextMesh MessagePrefab;
    public static GameObject CreditLinePrefab;

    public static void Register()
    {
        MenuMusic = new AudioClip("menu_music", 120f);
        IntroMusic = new AudioClip("intro_music", 90f);
        EndingMusic = new AudioClip("ending_music", 90f);
        Typing = new AudioClip("typing", 0.05f);
        LogoSound = new AudioClip("logo_sound", 3f);
        ShipEngine = new AudioClip("ship_engine", 8f);
        EarthRumble = new AudioClip("earth_rumble", 6f);

        IntroShip = new AnimationClip("IntroShip", 3f);
        ShipFly = new AnimationClip("ShipFly", 4f);
        // The two messages take 2 x (0.5 + 4 + 0.5) s, so the panel closes after them.
        Congratulation = new AnimationClip("Congratulation", 13f);
        Congratulation.events.Add(new AnimationClip.Event { time = 1f, functionName = "ShowMessages" });
        Congratulation.events.Add(new AnimationClip.Event { time = 12f, functionName = "DisablePanel" });

        GameObject message = Engine.NewAsset("Message");
        message.layer = 5;
        MessagePrefab = message.AddComponent<tk2dTextMesh>();
        MessagePrefab.color = new Color(1f, 1f, 1f, 0f);

        CreditLinePrefab = Engine.NewAsset("CreditLine");
        CreditLinePrefab.layer = 5;
        CreditLinePrefab.AddComponent<UI_CreditLine>();
        BootScene.Text(CreditLinePrefab.transform, "Text", "", 0, 0);
        BootScene.Sprite(CreditLinePrefab.transform, "PanelLight", "panel_light", 0, 0, 24, 2, 0f);

        // The fonts the localized text meshes switch between (no glyph data).
        foreach (string font in new[] { "visitor data", "uni_05 data" })
        {
            GameObject fontData = Engine.NewAsset(font);
            fontData.AddComponent<tk2dFontData>();
            Resources.Register("Fonts/VisitorSpriteCollection Data/" + font, fontData);
        }
    }

    /// <summary>The level select's list: level i is scene i + 1, shown by icon Level{i}.</summary>
    public static LevelInfo[] Levels(Transform icons)
    {
        List<LevelInfo> levels = new List<LevelInfo>();
        for (int i = 0; i < icons.childCount; i++)
        {
            tk2dSprite icon = icons.GetChild(i).GetComponent<tk2dSprite>();
            if (icon.name.StartsWith("Level"))
            {
                levels.Add(new LevelInfo { LevelId = levels.Count + 1, LevelKey = "LVL" + levels.Count + "_NAME", Sprite = icon });
            }
        }
        return levels.ToArray();
    }
}

// The level scenes (lvl1..lvl9) and the prefabs the game instantiates or loads for them.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using GameAction = global::Action;

/// <summary>
/// What a designer would have made in the editor for the levels: the player prefab, one inventory
/// item prefab per item type, the InventoryFactory prefab (Resources "Prefabs/InventoryFactory"),
/// and the least a level needs to start, be played and be finished. Layout of every level: ground
/// top at y 0, walls at x -13 and 43, spawn at (0, 1) inside the start teleporter, finish at x 30, the
/// camera following the player inside the background's bounds. RegisterPrefabs() makes the assets
/// again after each Engine.Reset, which destroys every asset.
/// </summary>
public static class LevelScene
{
    public const float FinishX = 30f;

    public static PlayerControl PlayerPrefab;
    public static InventoryFactory InventoryFactoryPrefab;
    public static InventoryThing[] ItemPrefabs;

    private const float LevelLeft = -17f, LevelRight = 47f, LevelBottom = -7f, LevelTop = 9f;
    private static readonly int IgnoreRaycast = LayerMask.NameToLayer("Ignore Raycast");

    private static readonly string[] SpriteNames =
    {
        "item_jetpack", "item_jetpack_on", "item_super_jetpack", "item_super_jetpack_on", "super_jetpack_lights",
        "item_drill", "item_drill_on", "drill_explosion", "item_lamp", "item_lamp_on",
        "item_card_blue", "item_card_blue_glow", "item_card_red", "item_card_red_glow", "item_box",
        "teleporter", "finish", "ground", "letterbox", "background_black", "ship_level_rock",
        "block_beton_0", "block_beton_1", "block_beton_2", "block_beton_3",
        "cocoon_0", "cocoon_1", "gidnora_tongue",
        "item_button_on", "item_button_off", "icon_ok", "comp_on", "comp_off", "turret_with_hero", "turret_no",
        "ship", "ship_engine", "ship_part", "ship_explosion_0", "ship_explosion_1"
    };

    #region Prefabs

    public static void RegisterPrefabs()
    {
        tk2dSpriteCollectionData.Register(SpriteNames);
        // Gidnora's tongue hangs from its top: its scale stretches it down from the jaws.
        tk2dSpriteCollectionData.TryGetId("gidnora_tongue", out int tongue);
        tk2dSpriteCollectionData.Get(tongue).untrimmedBoundsData[0] = new Vector3(0f, -0.5f, 0f);
        for (int i = 1; i <= 9; i++) tk2dSpriteCollectionData.Register("lvl" + i + "_background");
        PlayerPrefab = Player();
        ItemPrefabs = new InventoryThing[]
        {
            Jetpack(), SuperJetpack(), Drill(), Lamp(),
            Card(InventoryType.BlueCard, "item_card_blue"), Card(InventoryType.RedCard, "item_card_red"), Box()
        };
        GameObject factory = Engine.NewAsset("InventoryFactory");
        InventoryFactoryPrefab = factory.AddComponent<InventoryFactory>();
        Set(InventoryFactoryPrefab, "ThingPrefabs", ItemPrefabs);
        Resources.Register("Prefabs/InventoryFactory", factory);
    }

    /// <summary>The player: body, box, audio, the probes PlayerControl looks up, the animated sprite
    /// with its clips and attach points, and the light.</summary>
    private static PlayerControl Player()
    {
        GameObject root = Engine.NewAsset("Player");
        root.tag = "Player";
        root.layer = LayerMask.NameToLayer("Player");
        Rigidbody2D body = root.AddComponent<Rigidbody2D>();
        body.mass = 2f;
        body.drag = 2f;
        body.gravityScale = 2f;
        root.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 1.6f);
        root.AddComponent<AudioSource>();
        PlayerControl player = root.AddComponent<PlayerControl>();
        player.jetpackUpForceMultiplier = 20f;
        player.footstepAudioClip = new AudioClip("player_step", 0.2f);
        player.jumpAudioClip = new AudioClip("player_jump", 0.3f);
        player.landingAudioClip = new AudioClip("player_land", 0.2f);
        player.dieAudioClip = new AudioClip("player_die", 1f);
        player.jetpackAudioClip = new AudioClip("player_jetpack", 1f);

        Transform t = root.transform;
        foreach (string name in new[] { "LandingParticles", "JumpParticlesUp", "FootStepParticles" })
            Particles(t, name, 0f, -0.8f).gameObject.SetActive(false);
        Child(t, "groundCheckLeft", -0.3f, -1f);
        Child(t, "groundCheckRight", 0.3f, -1f);
        Child(t, "groundCheckMiddle", 0f, -1f);
        Child(t, "WallCheckLeftUp", -0.55f, 0.6f);
        Child(t, "WallCheckLeftDown", -0.55f, -0.6f);
        Child(t, "WallCheckRightUp", 0.55f, 0.6f);
        Child(t, "WallCheckRightDown", 0.55f, -0.6f);
        Child(t, "MessageTargetTransform", 0f, 1.4f);

        GameObject animated = Child(t, "AnimatedSprite", 0f, 0f);
        tk2dSpriteAnimator animator = animated.AddComponent<tk2dSpriteAnimator>();
        animator.Library.clips.Add(Clip("Player_idle", "player_idle_", 4, 6f, tk2dSpriteAnimationClip.WrapMode.Loop));
        animator.Library.clips.Add(Clip("Player_run", "player_run_", 8, 12f, tk2dSpriteAnimationClip.WrapMode.Loop, 2, 6));
        animator.Library.clips.Add(Clip("Player_jump", "player_jump_", 3, 12f, tk2dSpriteAnimationClip.WrapMode.Once));
        animator.Library.clips.Add(Clip("Player_fall", "player_fall_", 2, 8f, tk2dSpriteAnimationClip.WrapMode.Loop));
        animator.Library.clips.Add(Clip("Player_die", "player_die_", 6, 10f, tk2dSpriteAnimationClip.WrapMode.Once));
        animator.playAutomatically = true;
        Sprite(animated, "player_idle_0").scale = new Vector3(1f, 1.6f, 1f);
        // The art faces left (facingRight starts false), so the back, where the jetpack hangs, is at +x.
        tk2dSpriteAttachPoint attach = animated.AddComponent<tk2dSpriteAttachPoint>();
        attach.attachPoints.Add(Child(animated.transform, "jetpack", 0.35f, 0.1f).transform);
        attach.attachPoints.Add(Child(animated.transform, "drill", 0f, -0.5f).transform);
        attach.attachPoints.ForEach(p => p.gameObject.SetActive(false));

        GameObject light = Child(t, "PlayerLight", 0f, 0f);
        light.AddComponent<Light2D>().LightRadius = 6f;
        light.SetActive(false);
        Set(player, "PlayerLight", light);
        return player;
    }

    /// <summary>A clip of count frames named prefix0..; the frames listed in steps carry the "Step" event.</summary>
    private static tk2dSpriteAnimationClip Clip(string name, string prefix, int count, float fps,
        tk2dSpriteAnimationClip.WrapMode wrap, params int[] steps)
    {
        string[] sprites = new string[count];
        for (int i = 0; i < count; i++) sprites[i] = prefix + i;
        tk2dSpriteCollectionData.Register(sprites);
        tk2dSpriteAnimationClip clip = new tk2dSpriteAnimationClip(name, fps, wrap, sprites);
        foreach (int step in steps) clip.frames[step].eventInfo = "Step";
        return clip;
    }

    private static InventoryThing Jetpack()
    {
        GameObject root = Item("JetPack", "item_jetpack", true);
        StandardJetpack jetpack = root.AddComponent<StandardJetpack>();
        jetpack.jetpackAudioClip = Loop(root.GetComponent<AudioSource>(), "jetpack_loop");
        jetpack.jetpackStartClip = new AudioClip("jetpack_start", 0.3f);
        jetpack.jetPackEndClip = new AudioClip("jetpack_end", 0.3f);
        RelatedParts(root, "item_jetpack_on", "item_jetpack");
        JetpackParts(root);
        return Thing(jetpack, InventoryType.JetPack, true, true);
    }

    private static InventoryThing SuperJetpack()
    {
        GameObject root = Item("SuperJetPack", "item_super_jetpack", true);
        AudioSource audio = root.AddComponent<AudioSource>();
        SuperJetpack jetpack = root.AddComponent<SuperJetpack>();
        jetpack.MaxJumpCount = 3;
        jetpack.jetpackAudioClip = Loop(audio, "super_jetpack_loop");
        jetpack.superJumpClip = new AudioClip("super_jump", 0.5f);
        jetpack.jetpackStartClip = new AudioClip("jetpack_start", 0.3f);
        jetpack.jetPackEndClip = new AudioClip("jetpack_end", 0.3f);
        GameObject onPlayer = RelatedParts(root, "item_super_jetpack_on", "item_super_jetpack");
        GameObject super = Child(onPlayer.transform, "SuperParticles", 0f, -0.5f);
        Sprite(Child(super.transform, "sprite", 0f, 0f), "super_jetpack_lights").gameObject.SetActive(false);
        Particles(super.transform, "SuperParticles", 0f, 0f).enableEmission = false;
        JetpackParts(root);
        return Thing(jetpack, InventoryType.SuperJetPack, true, true);
    }

    /// <summary>What both jetpacks share: the idle animation Jetpack stops and starts, and the thrust particles.</summary>
    private static void JetpackParts(GameObject root)
    {
        AnimationClip idle = new AnimationClip("Jetpack_idle", 1f);
        idle.wrapMode = WrapMode.Loop;
        root.AddComponent<Animation>().AddClip(idle, true);
        Particles(root.transform, "JetPackParticles", 0f, -0.5f).enableEmission = false;
    }

    private static InventoryThing Drill()
    {
        GameObject root = Item("Drill", "item_drill", true);
        Drill drill = root.AddComponent<Drill>();
        Set(drill, "_rockClip", new AudioClip("drill_rock", 0.3f));
        GameObject onPlayer = RelatedParts(root, "item_drill_on", "item_drill");
        AnimationClip work = new AnimationClip("Drill_work", 0.5f);
        work.wrapMode = WrapMode.Loop;
        onPlayer.AddComponent<Animation>().AddClip(work, true);
        Loop(onPlayer.AddComponent<AudioSource>(), "drill_loop");
        Sprite(Child(onPlayer.transform, "ExplosionSprite", 0f, -0.4f), "drill_explosion").gameObject.SetActive(false);
        Transform t = root.transform;
        Child(t, "groundCheckLeft", -0.3f, -0.5f);
        Child(t, "groundCheckRight", 0.3f, -0.5f);
        Child(t, "AudioSource", 0f, 0f).AddComponent<AudioSource>();
        Particles(t, "SparkParticleLeft", -0.3f, -0.4f);
        Particles(t, "SparkParticleRight", 0.3f, -0.4f);
        return Thing(drill, InventoryType.Drill, true, true);
    }

    /// <summary>The lamp is not related to the player: TakeThing gives only jetpacks and the drill a
    /// parent, so a related lamp would have none to snap to. It waits inactive under the player until
    /// selected, then its OnPlayer light shows.</summary>
    private static InventoryThing Lamp()
    {
        GameObject root = Item("Lamp", "item_lamp", true);
        Lamp lamp = root.AddComponent<Lamp>();
        GameObject onPlayer = RelatedParts(root, "item_lamp_on", "item_lamp");
        onPlayer.AddComponent<Light2D>().LightRadius = 8f;
        return Thing(lamp, InventoryType.Lamp, false, true);
    }

    /// <summary>A key card: its sprite blinks (Key plays and stops the animator) and it fills the
    /// inventory from the right.</summary>
    private static InventoryThing Card(InventoryType type, string sprite)
    {
        GameObject root = Item(type.ToString(), sprite, false);
        tk2dSpriteAnimator animator = root.AddComponent<tk2dSpriteAnimator>();
        animator.Library.clips.Add(new tk2dSpriteAnimationClip(type + "_idle", 2f, tk2dSpriteAnimationClip.WrapMode.Loop,
            sprite, sprite + "_glow"));
        animator.playAutomatically = true;
        Key key = root.AddComponent<Key>();
        Set(key, "_attactPosition", InventoryAttachPosition.RightSide);
        return Thing(key, type, false, false);
    }

    /// <summary>A box with a body, solid so it can be stood on; dropped from the inventory it lands
    /// where the player is.</summary>
    private static InventoryThing Box()
    {
        GameObject root = Engine.NewAsset("FixedBox");
        root.tag = "Thing";
        Sprite(root, "item_box");
        root.AddComponent<Rigidbody2D>();
        root.AddComponent<BoxCollider2D>();
        return Thing(root.AddComponent<InventoryThing>(), InventoryType.FixedBox, false, false);
    }

    /// <summary>An item root tagged Thing with its icon sprite (hidden when child sprites show the art)
    /// and a trigger box the player's overlap finds.</summary>
    private static GameObject Item(string name, string icon, bool hideIcon)
    {
        GameObject root = Engine.NewAsset(name);
        root.tag = "Thing";
        Sprite(root, icon).renderer.enabled = !hideIcon;
        root.AddComponent<BoxCollider2D>().isTrigger = true;
        return root;
    }

    /// <summary>InventoryRelatedThing's children: OnPlayer (shown when carried) and Sprite2 (shown on the ground).</summary>
    private static GameObject RelatedParts(GameObject root, string onPlayerSprite, string groundSprite)
    {
        GameObject onPlayer = Child(root.transform, "OnPlayer", 0f, 0f);
        Sprite(onPlayer, onPlayerSprite);
        onPlayer.SetActive(false);
        Sprite(Child(root.transform, "Sprite2", 0f, 0f), groundSprite);
        return onPlayer;
    }

    private static InventoryThing Thing(InventoryThing thing, InventoryType type, bool relateToPlayer, bool unique)
    {
        Set(thing, "_itemType", type);
        thing.relateToPlayer = relateToPlayer;
        thing.unique = unique;
        return thing;
    }

    private static AudioClip Loop(AudioSource source, string clipName)
    {
        source.clip = new AudioClip(clipName, 1f);
        source.loop = true;
        return source.clip;
    }

    #endregion

    #region Levels

    /// <summary>Builds scene sceneIndex (1..9, named "lvl" + sceneIndex); run inside the engine's scene load.</summary>
    public static void Build(int sceneIndex)
    {
        if (PlayerPrefab == null) RegisterPrefabs();
        int levelNum = sceneIndex - 1;

        GameObject background = Node("Background", (LevelLeft + LevelRight) / 2, (LevelBottom + LevelTop) / 2, 10f);
        tk2dSprite backgroundSprite = Sprite(background, "lvl" + sceneIndex + "_background");
        backgroundSprite.scale = new Vector3(LevelRight - LevelLeft, LevelTop - LevelBottom, 1f);
        GameChunk chunk = Node("Chunk_0_0", background.transform.position.x, background.transform.position.y, 0f).AddComponent<GameChunk>();
        chunk.solidColor = Color.black;

        GameObject logicObject = Node("LevelLogic", 0f, 0f, 0f);
        LevelLogic logic = logicObject.AddComponent<LevelLogic>();
        LocalizedLevelLogic localized = logicObject.AddComponent<LocalizedLevelLogic>();
        Set(localized, "startBottomTextKey", "LVL" + levelNum + "_NAME");
        Set(localized, "bottomTextKey", "LVL" + levelNum + "_PREVIEW_TEXT");
        Set(localized, "messageKeys", new[] { "LVL" + levelNum + "_PREVIEW_TEXT" });
        Set(logic, "backgroundMusic", new AudioClip("lvl" + sceneIndex + "_music", 120f));
        Set(logic, "playerPrefab", PlayerPrefab);
        Set(logic, "_background", backgroundSprite);
        logic.rows = 1;
        logic.cols = 1;
        logic.chunks = new[] { chunk };
        // The ship level has no start teleporter: the ship turns the player's collider off, so none could see it.
        logic.playerSpawnPoint = sceneIndex == 9 ? Node("SpawnPoint", 0f, 1f, 0f).transform : StartTeleporter(0f, 1f);

        MainCamera(0f, 1f);
        Block("Ground", (LevelLeft + LevelRight) / 2, -0.5f, LevelRight - LevelLeft, 1f);
        // The camera keeps 16 units inside the bounds but sees 12 to each side, so the walls stand 4 inside.
        Block("WallLeft", LevelLeft + 3.5f, 4f, 1f, 8f);
        Block("WallRight", LevelRight - 3.5f, 4f, 1f, 8f);

        if (sceneIndex == 9)
        {
            ShipControl ship = ShipLevel(logic);
            // Flown low: the ship level's own end (the outro). Held up under the ceiling: past the
            // outro, the last scene's FinishLevel (the final scene); the ship then falls on to the right.
            EventTrigger finish = Trigger<EventTrigger>("ShipOutro", FinishX, 1.5f, 1f, 3f, "finish");
            Set(finish, "_triggerType", EventTrigger.TriggerTypeEnum.Enter);
            Set(finish, "_once", true);
            Set(finish, "_actions", new[] { Call(ship, "PlayOutroAnimation") });
            Block("Ceiling", (LevelLeft + LevelRight) / 2, LevelTop + 0.5f, LevelRight - LevelLeft, 1f);
            Trigger<FinishLevelTrigger>("FinishLevelTrigger", FinishX + 6f, (7f + LevelTop) / 2, 1f, LevelTop - 7f, "finish");
        }
        else
        {
            Trigger<FinishLevelTrigger>("FinishLevelTrigger", FinishX, 1.5f, 1f, 3f, "finish");
        }
        if (sceneIndex == 1) TutorialControls();
    }

    /// <summary>The start teleporter around the spawn; it calls LevelLogic.StartLevel once it has
    /// received the player. Returns its SpawnPoint, which is the level's spawn point.</summary>
    private static Transform StartTeleporter(float x, float y)
    {
        Teleporter teleporter = Trigger<Teleporter>("StartTeleporter", x, y + 0.5f, 2f, 3f, "teleporter");
        Set(teleporter, "startLevel", true);
        AudioSource sound = teleporter.gameObject.AddComponent<AudioSource>();
        sound.clip = new AudioClip("teleport", 1.5f);
        Set(teleporter, "teleportClipSource", sound);
        Particles(teleporter.transform, "TeleportParticles", 0f, -1f).gameObject.SetActive(false);
        return Child(teleporter.transform, "SpawnPoint", 0f, -0.5f).transform;
    }

    /// <summary>The main camera with the manager and its three controllers (disabled; the manager
    /// enables FocusPlayer, which follows the player inside the level bounds) and the letterboxes.</summary>
    private static void MainCamera(float x, float y)
    {
        GameObject go = Node("Main Camera", x, y, -10f);
        go.tag = "MainCamera";
        Camera camera = go.AddComponent<Camera>();
        camera.orthographicSize = 8f;
        camera.backgroundColor = Color.black;
        go.AddComponent<StepCameraController>().enabled = false;
        go.AddComponent<FocusCameraController>().enabled = false;
        go.AddComponent<FollowPlayerYAxisCameraController>().enabled = false;
        go.AddComponent<CameraShakeEffect>();
        Set(go.AddComponent<GameCameraManager>(), "step", CameraTypeEnum.FocusPlayer);
        float half = camera.orthographicSize - 0.5f;
        Sprite(Child(go.transform, "TopLetterBox", 0f, half, 10f), "letterbox").scale = new Vector3(24f, 1f, 1f);
        Sprite(Child(go.transform, "BottomLetterBox", 0f, -half, 10f), "letterbox").scale = new Vector3(24f, 1f, 1f);
    }

    /// <summary>The tutorial starts with the HUD buttons hidden (StartLevel); a cutscene started with
    /// the level shows Left, Right, A and B two seconds after StartLevel has hidden them.</summary>
    private static void TutorialControls()
    {
        GameObject go = Node("TutorialControls", 0f, 0f, 0f);
        Cutscene cutscene = go.AddComponent<Cutscene>();
        AnimationClip clip = new AnimationClip("Tutorial_controls", 3.5f);
        UI_HUD.HUDButtonTypeEnum[] buttons =
        {
            UI_HUD.HUDButtonTypeEnum.ButtonLeft, UI_HUD.HUDButtonTypeEnum.ButtonRight,
            UI_HUD.HUDButtonTypeEnum.ButtonA, UI_HUD.HUDButtonTypeEnum.ButtonB
        };
        cutscene.actions = new GameAction[buttons.Length];
        for (int i = 0; i < buttons.Length; i++)
        {
            ActivateButton show = go.AddComponent<ActivateButton>();
            Set(show, "buttonType", buttons[i]);
            cutscene.actions[i] = Call(show, "Do");
            clip.events.Add(new AnimationClip.Event { time = 3f, functionName = "DoAction", parameter = i });
        }
        go.GetComponent<Animation>().AddClip(clip, true);
        Set(go.AddComponent<EventStart>(), "_actions", new[] { Call(cutscene, "Play") });
    }

    /// <summary>The ship level: ShipLevelLogic with its black background and one phase (a mover
    /// scrolling two rocks leftward for ten minutes), the generator with one sector, a rock pillar that
    /// wrecks the ship at x 15, and the ship on the spawn point. The ship takes the player aboard; an
    /// EventStart cutscene then starts the level and hands over control, half a second in.</summary>
    private static ShipControl ShipLevel(LevelLogic logic)
    {
        GameObject go = Node("ShipLevelLogic", 0f, 0f, 0f);
        ShipLevelLogic shipLogic = go.AddComponent<ShipLevelLogic>();
        tk2dSprite black = Sprite(Child(go.transform, "BackgroundSpriteBlack", (LevelLeft + LevelRight) / 2, 1f, 5f), "background_black");
        black.scale = new Vector3(LevelRight - LevelLeft, LevelTop - LevelBottom, 1f);
        black.color = new Color(0f, 0f, 0f, 0f);

        GameObject moverObject = Child(go.transform, "Rocks", 0f, 0f, 5f);
        ObjectMover mover = moverObject.AddComponent<ObjectMover>();
        mover.objects = new Transform[2];
        for (int i = 0; i < mover.objects.Length; i++)
        {
            GameObject rock = Child(moverObject.transform, "Rock" + i, 40f, 4f);
            Sprite(rock, "ship_level_rock");
            rock.SetActive(false);
            mover.objects[i] = rock.transform;
        }
        mover.spawnPoint = new Vector3(40f, 4f, 0f);
        mover.createNewPoint = new Vector3(0f, 4f, 0f);
        mover.removePoint = new Vector3(-40f, 4f, 0f);
        mover.speed = mover.toSpeed = new Vector3(-5f, 0f, 0f);
        mover.speedChangeTime = 1f;
        moverObject.SetActive(false);
        shipLogic.movers = new[] { new MoverInfo { movers = new[] { mover }, timeForMover = 600f } };

        Trigger<PlayerDeathTrigger>("RockPillar", 15f, 1f, 1f, 2f, "ship_level_rock");
        ShipControl ship = Ship(black);
        SectorMover sector = Node("Sector0", 0f, 0f, 0f).AddComponent<SectorMover>();
        sector.speed = ship.speed;
        SpaceShipLevelGenerator generator = Node("SpaceShipLevelGenerator", 0f, 0f, 0f).AddComponent<SpaceShipLevelGenerator>();
        Set(generator, "spaceShip", ship);
        generator.movers = new[] { sector };

        GameObject start = Node("ShipLevelStart", 0f, 0f, 0f);
        Cutscene cutscene = start.AddComponent<Cutscene>();
        Set(cutscene, "_revertible", false);
        DelegateParameter force = new DelegateParameter { type = DelegateParameter.DelegateParameterTypeEnum.Float, serializedValue = "10" };
        GameAction accelerate = Call(ship, "EnableAcceleration");
        accelerate.parameters.Add(force);
        cutscene.actions = new[] { Call(logic, "StartLevel"), Call(ship, "EnableShipControl"), accelerate };
        AnimationClip clip = new AnimationClip("ShipLevel_start", 0.5f);
        for (int i = 0; i < cutscene.actions.Length; i++)
            clip.events.Add(new AnimationClip.Event { time = 0.5f, functionName = "DoAction", parameter = i });
        start.GetComponent<Animation>().AddClip(clip, true);
        Set(start.AddComponent<EventStart>(), "_actions", new[] { Call(cutscene, "Play") });
        return ship;
    }

    /// <summary>The ship, tagged Player, resting on the ground at the spawn point: a light body that
    /// UpSpeed lifts, the engines, ground probe and sparks ShipControl looks up, its sprite, two parts
    /// and two explosions for the crash, and the outro clip whose end calls FinishLastLevel.</summary>
    private static ShipControl Ship(tk2dSprite black)
    {
        GameObject go = Node("Ship", 0f, 1f, 0f);
        go.tag = "Player";
        go.layer = LayerMask.NameToLayer("Player");
        Rigidbody2D body = go.AddComponent<Rigidbody2D>();
        body.gravityScale = 0.4f;
        body.drag = 1f;
        go.AddComponent<BoxCollider2D>().size = new Vector2(2.4f, 1.2f);
        Loop(go.AddComponent<AudioSource>(), "ship_fly");
        Transform t = go.transform;
        Sprite(Child(t, "EngineLeft", -1f, -0.7f), "ship_engine").gameObject.SetActive(false);
        Sprite(Child(t, "EngineRight", 1f, -0.7f), "ship_engine").gameObject.SetActive(false);
        Sprite(Child(t, "EngineMain", -1.3f, 0f), "ship_engine");
        Child(t, "groundCheckMiddle", 0f, -0.8f);
        Particles(Child(t, "SparkParticles", 0f, -0.6f).transform, "Sparks", 0f, 0f);
        ShipControl ship = go.AddComponent<ShipControl>();
        ship.speed = 2f;
        Set(ship, "_backgroundBlack", black);
        Set(ship, "shipSprite", Sprite(Child(t, "Sprite", 0f, 0f), "ship"));

        RandomExplodedParts[] parts = new RandomExplodedParts[2];
        tk2dSpriteAnimator[] explosions = new tk2dSpriteAnimator[2];
        for (int i = 0; i < 2; i++)
        {
            GameObject part = Child(t, "Part" + i, i - 0.5f, 0f);
            Sprite(part, "ship_part").renderer.enabled = false;
            part.AddComponent<Rigidbody2D>().isKinematic = true;
            Particles(part.transform, "PartParticle", 0f, 0f).enableEmission = false;
            parts[i] = part.AddComponent<RandomExplodedParts>();

            GameObject explosion = Child(t, "Explosion" + i, 0.5f - i, 0f);
            Sprite(explosion, "ship_explosion_0").renderer.enabled = false;
            explosions[i] = explosion.AddComponent<tk2dSpriteAnimator>();
            explosions[i].Library.clips.Add(new tk2dSpriteAnimationClip("Ship_explosion", 15f, tk2dSpriteAnimationClip.WrapMode.Once,
                "ship_explosion_0", "ship_explosion_1"));
        }
        Set(ship, "partsObjects", parts);
        Set(ship, "spriteAnimators", explosions);
        Set(ship, "hyperJumpClip", new AudioClip("ship_hyper_jump", 2f));
        Set(ship, "flyStartClip", new AudioClip("ship_fly_start", 0.3f));
        Set(ship, "flyEndClip", new AudioClip("ship_fly_end", 0.3f));
        ship.finishAnimationPoint = Node("FinishAnimationPoint", FinishX + 12f, LevelTop, 0f).transform;

        AnimationClip outro = new AnimationClip("SpaceShipOutro", 2f);
        outro.events.Add(new AnimationClip.Event { time = 2f, functionName = "FinishLastLevel" });
        go.AddComponent<Animation>().AddClip(outro, true);
        return ship;
    }

    /// <summary>A static box on the Ground layer, shown by a stretched sprite.</summary>
    private static void Block(string name, float x, float y, float width, float height)
    {
        GameObject go = Node(name, x, y, 0f);
        go.layer = LayerMask.NameToLayer("Ground");
        go.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
        Sprite(go, "ground").scale = new Vector3(width, height, 1f);
    }

    /// <summary>A trigger of type T that reacts to the player: a trigger box on Ignore Raycast (so the
    /// player's ground probes pass through it) and a sprite.</summary>
    private static T Trigger<T>(string name, float x, float y, float width, float height, string sprite) where T : BaseTrigger
    {
        GameObject go = Node(name, x, y, 0f);
        go.layer = IgnoreRaycast;
        Sprite(go, sprite).scale = new Vector3(width, height, 1f);
        T trigger = go.AddComponent<T>();
        BoxCollider2D box = go.GetComponent<BoxCollider2D>() ?? go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = true;
        Set(trigger, "_tagMask", new BaseTrigger.Tags { tags = new List<string> { "Player" } });
        return trigger;
    }

    private static GameAction Call(MonoBehaviour target, string method)
    {
        return new GameAction { type = DelegateType.Method, target = target, method = method };
    }

    #endregion

    #region Helpers

    /// <summary>Sets an inspector field, private [SerializeField] ones included, declared on the type or a base.</summary>
    public static void Set(object component, string field, object value)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (System.Type t = component.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(field, flags);
            if (f == null) continue;
            f.SetValue(component, value);
            return;
        }
        throw new System.MissingFieldException(component.GetType().Name, field);
    }

    private static GameObject Node(string name, float x, float y, float z)
    {
        GameObject go = new GameObject(name);
        go.transform.position = new Vector3(x, y, z);
        return go;
    }

    /// <summary>A child at a local position; parented before any component is added, so under a prefab
    /// root it is an asset from the start.</summary>
    private static GameObject Child(Transform parent, string name, float x, float y, float z = 0f)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        go.layer = parent.gameObject.layer;
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    private static tk2dSprite Sprite(GameObject go, string spriteName)
    {
        tk2dSprite sprite = go.AddComponent<tk2dSprite>();
        sprite.SetSprite(spriteName);
        return sprite;
    }

    private static ParticleSystem Particles(Transform parent, string name, float x, float y)
    {
        return Child(parent, name, x, y).AddComponent<ParticleSystem>();
    }

    #endregion
}

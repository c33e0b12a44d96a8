/*
 * Tests for what a designer places in the host's level 2. Each test starts the level, builds its
 * objects inside Engine.Build with the Arrange helpers, and drives the player with TestGame.Do
 * strings such as "hold Right 1" or "tap A". It then asserts on scene state. Spawn actions are
 * counted by the "(Clone)" objects they leave in the scene. Revert checks take the same steps each
 * time: SaveCheckpoint, then the walk, then LoadCheckPointWithFade and enough run time for the
 * fade to finish. The camera test swaps in its own builder for scene 2 so that its chunks exist
 * before the level logic starts.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using GameAction = global::Action;
using static Arrange;
using Type = EventTrigger.TriggerTypeEnum;

/// <summary>G28-G30 played in the host's scene 2: what a designer places (event triggers and starts,
/// conditions, actions and one-purpose triggers), the camera controllers and the lights; and the
/// rules they rest on: how conditions join, what each action and trigger does, revert included.</summary>
public class DesignerTests
{
    [Fact]
    public void G28_EventTriggersEventStartAndActiveTriggerActWhenThePlayerComes()
    {
        StartLevel(2);
        GameObject wall = null;
        Engine.Build(() =>
        {
            // The EventStart acts once the level has run, so one "Started" clone is already there
            // after the first 0.1 s.
            Set(new GameObject("Start").AddComponent<EventStart>(), "_actions", new[] { Spawn("Started") });
            // All five zones sit at x = 4 with width 4, so they overlap and one walk to the right
            // enters every one of them together.
            Set(On(Type.Enter, 4f, 4f, Spawn("Entered")), "_once", true);
            On(Type.ButtonAClicked, 4f, 4f, Spawn("A"));
            On(Type.FirstIn, 4f, 4f, Spawn("FirstIn"));
            On(Type.LastOut, 4f, 4f, Spawn("LastOut"));
            wall = Node("Wall", 8f, 1f);
            Set(Trigger<ActiveTrigger>("Hide", 4f, 4f), "objectTransform", wall.transform);
        });
        TestGame.Run(0.1f);
        Assert.Equal(1, Count("Started"));

        TestGame.Do("hold " + Right + " 1");
        // The counts follow the order of the names: Entered, FirstIn, A, LastOut. The A zone
        // counts nothing until the button is tapped inside it.
        Assert.Equal(new[] { 1, 1, 0, 0 }, Counts("Entered", "FirstIn", "A", "LastOut"));
        Assert.False(wall.activeSelf);
        TestGame.Do("tap " + A);
        Assert.Equal(1, Count("A"));

        // The wall is shown again by hand so the last assertion can tell whether the ActiveTrigger
        // acted a second time.
        wall.SetActive(true);
        TestGame.Do("hold " + Left + " 1");
        Assert.Equal(1, Count("LastOut"));
        // Back in: the one-shot Enter and the ActiveTrigger stay spent, FirstIn fires again.
        TestGame.Do("hold " + Right + " 1");
        Assert.Equal(new[] { 1, 2, 1, 1 }, Counts("Entered", "FirstIn", "A", "LastOut"));
        Assert.True(wall.activeSelf);
    }

    [Fact]
    public void MethodConditionJoinsAndTheItemAndLiftConditionsReadThePlayerAndTheLift()
    {
        StartLevel(2);
        Lift lift = null;
        // The lift stands at x = 20, away from the player, so only DoUpDown can change its level.
        Engine.Build(() => lift = Lift());
        GameObject go = new GameObject("Conditions");
        PlayerHasItemCondition jetpack = Has(go, InventoryType.JetPack), drill = Has(go, InventoryType.Drill);
        LiftLevelCondition atTop = go.AddComponent<LiftLevelCondition>();
        atTop.lift = lift;
        atTop.requiredLevel = 1;

        // The player starts with a jetpack and no drill; the joins below rest on this.
        Assert.True(jetpack.IsTrue());
        Assert.False(drill.IsTrue());
        // An AND join with no conditions counts as true.
        Assert.True(Join(go, ConditionJoinType.AND).IsTrue());
        Assert.False(Join(go, ConditionJoinType.AND, jetpack, drill).IsTrue());
        Assert.True(Join(go, ConditionJoinType.AND, jetpack, Not(drill)).IsTrue());
        Assert.False(Join(go, ConditionJoinType.OR, drill, drill).IsTrue());
        Assert.True(Join(go, ConditionJoinType.OR, drill, jetpack).IsTrue());
        Assert.False(Join(go, ConditionJoinType.OR, Not(jetpack)).IsTrue());
        Assert.True(Join(go, ConditionJoinType.XOR, drill, jetpack).IsTrue());
        Assert.False(Join(go, ConditionJoinType.XOR, jetpack, jetpack).IsTrue());
        // XOR holds for three trues but not for two, so it acts as parity: an odd number of true
        // conditions.
        Assert.True(Join(go, ConditionJoinType.XOR, jetpack, jetpack, jetpack).IsTrue());

        Assert.False(atTop.IsTrue());
        lift.DoUpDown();
        // The lift reaches level 1 right after DoUpDown, with no frames run, so the condition
        // reads the new level at once.
        Assert.True(atTop.IsTrue());
        // An EventTrigger acts only when every one of its conditions holds.
        EventTrigger trigger = go.AddComponent<EventTrigger>();
        Set(trigger, "_conditions", new BaseCondition[] { atTop, jetpack });
        Assert.True(trigger.ConditionsIsTrue());
        Set(trigger, "_conditions", new BaseCondition[] { atTop, drill });
        Assert.False(trigger.ConditionsIsTrue());
    }

    [Fact]
    public void ActionsActivateSpawnAdoptRemoveItemsAndPlayClipsAndARevertRestoresTheRevertible()
    {
        PlayerControl player = StartLevel(2);
        GameObject door = null, a = null, b = null, bridge = null, platform = null, point = null;
        // Kept's asset sits at (9, 9), so a spawn without a transform shows up at that point.
        GameObject spawned = Engine.NewAsset("Spawned"), kept = Engine.NewAsset("Kept");
        kept.transform.position = new Vector3(9f, 9f, 0f);
        AudioClip music = new AudioClip("music", 60f), bang = new AudioClip("bang", 1f), theme = new AudioClip("theme", 60f);
        Engine.Build(() =>
        {
            GameObject go = Node("Actions", 0f, 0f);
            door = Inactive("Door");
            a = Node("A", 0f, 5f);
            b = Node("B", 0f, 5f);
            bridge = Inactive("Bridge");
            platform = Node("Platform", 3f, 0f);
            point = Node("Point", 5f, 5f);
            // The normal clip becomes the background clip. The OneShot clip only shows up in the
            // source's oneShots list.
            PlayClipAction normal = go.AddComponent<PlayClipAction>(), once = go.AddComponent<PlayClipAction>();
            normal._clip = music;
            once._clip = bang;
            once.playType = PlayType.OneShot;
            // First zone at x = 2, width 1, entered by a 0.9 s walk. The ActivateObjects list
            // holds a null between a and b, and both still end up inactive.
            On(Type.Enter, 2f, 1f,
                Call(Set(Set(go.AddComponent<ActivateObject>(), "_gameObject", door), "_activate", true), "Do"),
                Call(Set(go.AddComponent<ActivateObjects>(), "_gameObjects", new[] { a, null, b }), "Do"),
                Call(Set(Set(go.AddComponent<ActivateObjectRevertible>(), "_gameObject", bridge), "_activate", true), "Do"),
                Call(Set(Set(go.AddComponent<SpawnObject>(), "_prefab", spawned), "_transform", point.transform), "DoSpawn"),
                Call(Set(go.AddComponent<SpawnObject>(), "_prefab", kept), "DoSpawn"),
                Call(Set(Set(go.AddComponent<SpawnPrefab>(), "_spawnedPrefab", spawned.transform), "_transform", point.transform), "Do"),
                Call(Set(platform.AddComponent<AdoptPlayer>(), "_adopt", true), "DoApopt"),
                Call(Remove(go, InventoryType.JetPack, false), "Do"),
                Call(normal, "PlayCip"), Call(once, "PlayCip"));
            // Second zone at x = 5.5. An AdoptPlayer with no "_adopt" set unparents the player,
            // and the hard removals empty inventory slot 0.
            On(Type.Enter, 5.5f, 1f, Call(go.AddComponent<AdoptPlayer>(), "DoApopt"),
                Call(Remove(go, InventoryType.Lamp, true), "Do"), Call(Remove(go, InventoryType.JetPack, true), "Do"));
            // Past both zones, at x = 7, the StartClipTrigger puts the theme on the background
            // audio.
            Set(Trigger<StartClipTrigger>("Theme", 7f, 1f), "_clip", theme);
        });
        TestGame.Run(0.1f);
        // The checkpoint is saved before any zone is entered, so the revert goes back to this
        // state.
        LevelLogic.instance.SaveCheckpoint();
        AudioSource background = SoundManager.instance.backgroundAudio;

        TestGame.Do("hold " + Right + " 0.9");
        Assert.True(door.activeSelf && bridge.activeSelf);
        Assert.False(a.activeSelf || b.activeSelf);
        // Two "Spawned" clones stand at the point, one from SpawnObject with a transform and one
        // from SpawnPrefab. "Kept" has no transform and keeps its asset's position. Clones lists
        // them in that order.
        Assert.Equal(new[] { point.transform.position, point.transform.position, kept.transform.position },
            Clones("Spawned", "Kept").Select(t => t.position));
        Assert.Same(platform.transform, player.transform.parent);
        // A soft removal takes the jetpack off the back but keeps it in the inventory.
        Assert.Null(player.relatedItem);
        Assert.Equal(InventoryType.JetPack, player.Inventory[0].itemType);
        Assert.Same(music, background.clip);
        Assert.True(background.isPlaying);
        Assert.Contains(bang, background.oneShots);

        TestGame.Do("hold " + Right + " 1");
        Assert.Null(player.transform.parent);
        Assert.Null(player.Inventory[0]);
        Assert.Same(theme, background.clip);

        // After the revert, only the revertible activation is undone: the bridge is hidden again
        // but the door stays shown.
        LevelLogic.instance.LoadCheckPointWithFade();
        TestGame.Run(1.5f);
        Assert.False(bridge.activeSelf);
        Assert.True(door.activeSelf);
    }

    [Fact]
    public void OnePurposeTriggersMoveAnimateChangeClipAndLayerAndHideTheLiftArrow()
    {
        PlayerControl player = StartLevel(2);
        GameObject rock = null;
        Animation gate = null;
        PlayAnimationTrigger play = null;
        ChangeSpriteClipTrigger clip = null;
        tk2dSpriteAnimator sprite = null;
        ChangeLayerTrigger layer = null;
        HideLiftArrowScript arrow = null;
        Engine.Build(() =>
        {
            // The rock starts hidden at (4, 5), the spot the revert checks rewind it to.
            rock = Inactive("Rock");
            MoveObjectTrigger move = Trigger<MoveObjectTrigger>("Move", 4f, 4f);
            Set(Set(Set(move, "target", rock.transform), "to_position", new Vector3(4f, 8f, 0f)), "duration", 0.5f);
            gate = Node("Gate", 0f, 5f).AddComponent<Animation>();
            gate.AddClip(new AnimationClip("open", 5f), true);
            play = Trigger<PlayAnimationTrigger>("Play", 4f, 4f);
            play.target = gate;
            play.play = true;
            sprite = Node("Sprite", 0f, 5f).AddComponent<tk2dSpriteAnimator>();
            sprite.Library.clips.Add(new tk2dSpriteAnimationClip("glow", 4f, tk2dSpriteAnimationClip.WrapMode.Loop, "ground"));
            clip = Trigger<ChangeSpriteClipTrigger>("Clip", 4f, 4f);
            clip.target = sprite;
            clip.play = true;
            clip.newClip = "glow";
            // The layer becomes 0 on entry and 1 on exit.
            layer = Set(Set(Trigger<ChangeLayerTrigger>("Layer", 4f, 4f), "_enter", 0), "_exit", 1);
            arrow = Trigger<HideLiftArrowScript>("Arrow", 4f, 4f);
            // HideLiftArrowScript looks for these two children by name.
            Child<tk2dSprite>(arrow.transform, "AnimatedSprite");
            Child<tk2dTextMesh>(arrow.transform, "TextMesh");
        });
        TestGame.Run(0.1f);
        // Saved before the walk, so the later revert finds the rock hidden and unmoved.
        LevelLogic.instance.SaveCheckpoint();

        TestGame.Do("hold " + Right + " 1");
        Assert.True(rock.activeSelf);
        Assert.Equal(new Vector3(4f, 8f, 0f), rock.transform.position);
        Assert.True(gate.isPlaying);
        Assert.Equal("glow", sprite.CurrentClip.name);
        Assert.Equal(0, layer.gameObject.layer);
        Assert.NotNull(arrow.transform.Find("AnimatedSprite"));
        // Play and clip fire once: their colliders are off.
        Assert.False(play.collider2D.enabled || clip.collider2D.enabled);

        TestGame.Do("tap " + A);
        // After the A tap and 1.1 s, the arrow has dropped its AnimatedSprite child, faded its
        // text to alpha 0 and turned off its collider.
        TestGame.Run(1.1f);
        Assert.Null(arrow.transform.Find("AnimatedSprite"));
        Assert.Equal(0f, arrow.transform.Find("TextMesh").GetComponent<tk2dTextMesh>().color.a);
        Assert.False(arrow.collider2D.enabled);
        // Walking one more second to the right leaves the layer zone, which sets the exit layer.
        TestGame.Do("hold " + Right + " 1");
        Assert.Equal(1, layer.gameObject.layer);

        // The revert hides the rock again and re-arms the move.
        LevelLogic.instance.LoadCheckPointWithFade();
        TestGame.Run(2.5f);
        Assert.False(rock.activeSelf);
        // Rewound, the move waits for the trigger, through a save and a second revert too.
        Assert.Equal(new Vector3(4f, 5f, 0f), rock.transform.position);
        LevelLogic.instance.SaveCheckpoint();
        LevelLogic.instance.LoadCheckPointWithFade();
        TestGame.Run(2f);
        Assert.Equal(new Vector3(4f, 5f, 0f), rock.transform.position);
        // A 0.4 s walk enters the zone again, which shows the rock and restarts the move. The move
        // then stands part way to y = 8.
        TestGame.Do("hold " + Right + " 0.4");
        Assert.True(rock.activeSelf);
        // Saved halfway, the move goes on from there after a revert.
        float y = rock.transform.position.y;
        LevelLogic.instance.SaveCheckpoint();
        LevelLogic.instance.LoadCheckPointWithFade();
        // Over 150 frames the rock never drops below the saved y (0.001 tolerance). So the revert
        // goes on from the saved point rather than from y = 5, and the move ends at 8.
        for (int i = 0; i < 150; i++, Engine.Frame()) Assert.True(rock.transform.position.y > y - 0.001f);
        Assert.Equal(8f, rock.transform.position.y);
    }

    [Fact]
    public void G29_CameraFollowsInsideTheLevelAndSetCameraActionsSwitchToStepAndYAxisFollowAndItShakes()
    {
        // The fresh save names level 2 as the current level, so the normal start-up path loads it.
        TestGame.Fresh(file => File.WriteAllText(file, "currentLevel\t2\n"));
        // The scene builder runs TwoChunks after LevelScene.Build, so the chunks are in place
        // before the level logic starts.
        Application.Scenes[2] = new KeyValuePair<string, System.Action>("lvl2", () => { LevelScene.Build(2); TwoChunks(); });
        TestGame.Run(14f);
        PlayerControl player = LevelLogic.instance.player;
        GameCameraManager manager = GameCameraManager.instance;
        Camera camera = Camera.main;
        Transform cam = camera.transform, top = cam.Find("TopLetterBox"), bottom = cam.Find("BottomLetterBox");
        // The level's two chunks are set before LevelLogic wakes; the y-axis follow's ease time as a designer
        // tunes it (at the default 5 each frame's ease from rest moves it about 2e-5 of the way).
        manager.GetComponent<FollowPlayerYAxisCameraController>().speed2 = 0.1f;
        Engine.Build(() =>
        {
            // Zones: Step at x = 8; shaking while inside x = 22, width 2; y-axis follow on A
            // inside x = 19, width 2.
            On(Type.Enter, 8f, 1f, SetCamera(manager, CameraTypeEnum.Step));
            On(Type.Enter, 22f, 2f, Call(manager, "ShakeCamera"));
            On(Type.Exit, 22f, 2f, Call(manager, "StopShakeCamera"));
            On(Type.ButtonAClicked, 19f, 2f, SetCamera(manager, CameraTypeEnum.FollowPlayerYAxis));
        });
        // The order is Step, Focus, FollowPlayerYAxis, as in Controllers; the level starts on
        // Focus.
        Assert.Equal(new[] { false, true, false }, Controllers(manager));

        WalkTo(player, 4f);
        Assert.Equal(player.transform.position.x, cam.position.x, 1);
        WalkTo(player, -4f);
        // Walking to -4, the camera stops at -1, the left chunk's centre from TwoChunks, instead
        // of following the player out.
        Assert.Equal(-1f, cam.position.x, 2);
        Assert.Equal(1f, cam.position.y, 2);

        // Step: the camera stands on the chunk the player is in, with its colour and letterboxes.
        WalkTo(player, 10f);
        Assert.Equal(new[] { true, false, false }, Controllers(manager));
        // The chunk centres are -1 and 31, 32 apart, half the 64-wide level. At x = 10 the player
        // is in the left chunk, at 18 in the right one. The camera takes each chunk's centre with
        // z = -10.
        Assert.Equal(new Vector3(-1f, 1f, -10f), cam.position);
        Assert.Equal(Color.black, camera.backgroundColor);
        Assert.True(top.renderer.enabled && bottom.renderer.enabled);
        WalkTo(player, 18f);
        Assert.Equal(new Vector3(31f, 1f, -10f), cam.position);
        Assert.Equal(Color.red, camera.backgroundColor);
        // The right chunk has ShowTopLetterBox false, so only its top letterbox goes dark.
        Assert.False(top.renderer.enabled);
        Assert.True(bottom.renderer.enabled);

        WalkTo(player, 22f);
        float swing = 0f;
        for (int i = 0; i < 30; i++)
        {
            TestGame.Run(1f / 60f);
            // The largest x distance from the chunk centre over 30 frames at 60 fps shows the
            // shake.
            swing = Mathf.Max(swing, Mathf.Abs(cam.position.x - 31f));
        }
        Assert.True(swing > 0.1f);
        WalkTo(player, 19f);
        // At x = 19 the player is outside the shake zone. After 0.3 s the camera is back at 31.
        TestGame.Run(0.3f);
        Assert.Equal(31f, cam.position.x, 3);

        // Y-axis follow keeps the offset it found and eases after the player.
        TestGame.Do("tap " + A);
        Assert.Equal(new[] { false, false, true }, Controllers(manager));
        WalkTo(player, 16f);
        // At the switch the camera is at 31 with the player near 19, an offset of about 12. At 16
        // the target is about 28, and easing has taken the camera only part way from 31.
        Assert.InRange(cam.position.x, 28f, 30.5f);
        Assert.Equal(1f, cam.position.y, 2);
    }

    [Fact]
    public void G30_LightsLightSpritesInTheirRadiusLaserWakesAndFlickersLightFollowsAndParticlesStayInTheirRect()
    {
        PlayerControl player = StartLevel(2);
        Light2D lamp = null, laser = null;
        tk2dSprite lit = null, unlit = null;
        Transform follow = null;
        ParticleSystem dust = null;
        Engine.Build(() =>
        {
            // Light gives radius 3, so the sprite at (4, 5) is 2 units away and the one at (10, 5)
            // is outside the radius.
            lamp = Light("Lamp", 4f, 3f);
            lamp.LightColor = new Color(1f, 0.5f, 0f, 0f);
            lamp.gameObject.AddComponent<Light2DCollider>();
            lit = Node("Lit", 4f, 5f).AddComponent<SpriteEvent_VLS>().GetComponent<tk2dSprite>();
            unlit = Node("Unlit", 10f, 5f).AddComponent<SpriteEvent_VLS>().GetComponent<tk2dSprite>();
            laser = Light("Laser", -6f, 2f);
            laser.gameObject.AddComponent<LaserFlicker>().disabledLight = true;
            On(Type.Enter, 4f, 1f, Call(laser.GetComponent<LaserFlicker>(), "AwakeLaser"));
            // The light starts as a child of the player, 2 units up. After walking it has no
            // parent and sits on the player with scale one.
            follow = Child(player.transform, "PlayerLight", 0f, 2f).transform;
            Set(follow.gameObject.AddComponent<PLayerLightFollow>(), "playerTransform", player.transform);
            dust = Node("Dust", 3f, 6f).AddComponent<ParticleSystem>();
            // The rect is a 2 by 2 box centred on the emitter's start at (3, 6).
            Set(dust.gameObject.AddComponent<DestroyParticlesWithoutRect>(), "_rect", Box(Node("Rect", 3f, 6f), 2f, 2f, true));
        });
        TestGame.Run(0.1f);
        Assert.Same(lamp, Light2DCollider.GetLight2D(lamp.GetComponent<Collider2D>()));
        // Two units from a light of radius 3: five ninths of its colour.
        Assert.Equal(5f / 9f, lit.color.r, 2);
        Assert.Equal(0f, unlit.color.r + unlit.color.g + unlit.color.b);
        Assert.Equal(Color.black, laser.LightColor);

        // Emitted inside the rect, then outside it: only the three inside stay.
        dust.Emit(3);
        // Moved 2 units right, the emitter is outside the rect's half-width of 1, so the two
        // particles emitted there are removed.
        dust.transform.position = new Vector3(5f, 6f, 0f);
        dust.Emit(2);
        TestGame.Run(0.1f);
        Assert.Equal(3, dust.GetParticles(new ParticleSystem.Particle[10]));

        WalkTo(player, 6f);
        Assert.Null(follow.parent);
        Assert.Equal(player.transform.position, follow.position);
        Assert.Equal(Vector3.one, follow.localScale);

        // Woken, the laser fades back to its colour in two seconds, then flickers red to yellow.
        TestGame.Run(2.2f);
        Color before = laser.LightColor;
        TestGame.Run(0.2f);
        Assert.NotEqual(before, laser.LightColor);
        Assert.True(laser.LightColor.r > 0.95f && laser.LightColor.b < 0.1f);
        // The flicker keeps the radius within 0.25 of the 3 set by Light.
        Assert.InRange(laser.LightRadius, 2.75f, 3.25f);
    }

    #region Helpers

    /// <summary>Splits the host's level (64 x 16) into two chunks as a designer would before it wakes:
    /// the left one black, the right one red without the top letterbox.</summary>
    private static void TwoChunks()
    {
        LevelLogic logic = Object.FindObjectOfType<LevelLogic>();
        // The right chunk stands at (31, 1), one chunk width right of the left chunk placed at
        // (-1, 1).
        GameChunk left = logic.chunks[0], right = Node("Chunk_1_0", 31f, 1f).AddComponent<GameChunk>();
        left.transform.position = new Vector3(-1f, 1f, 0f);
        right.col = 1;
        right.solidColor = Color.red;
        right.ShowTopLetterBox = false;
        // cols and chunks are both replaced so the logic knows both chunks when it starts.
        logic.cols = 2;
        logic.chunks = new[] { left, right };
    }

    private static bool[] Controllers(GameCameraManager manager)
    {
        // The order here (Step, Focus, FollowPlayerYAxis) matches the bool arrays the camera test
        // asserts.
        return new BaseCameraController[] { manager.GetComponent<StepCameraController>(), manager.GetComponent<FocusCameraController>(),
            manager.GetComponent<FollowPlayerYAxisCameraController>() }.Select(c => c.enabled).ToArray();
    }

    private static GameAction SetCamera(GameCameraManager manager, CameraTypeEnum type)
    {
        // SetCamera takes the camera type as one integer parameter, so the enum is cast and
        // serialized as an int.
        GameAction action = Call(manager, "SetCamera");
        action.parameters.Add(new DelegateParameter
        {
            type = DelegateParameter.DelegateParameterTypeEnum.Integer,
            serializedValue = DelegateParameter.SerializeIntValue((int)type)
        });
        return action;
    }

    /// <summary>Holds Left or Right until the player has passed x.</summary>
    private static void WalkTo(PlayerControl player, float x)
    {
        // The sign picks the direction. If the player already stands at x, side is 0, the loop
        // test is 0 > 0, and no step is taken.
        float side = Mathf.Sign(x - player.transform.position.x);
        while ((x - player.transform.position.x) * side > 0f) TestGame.Do("hold " + (side > 0f ? Right : Left) + " 0.1");
    }

    private static Light2D Light(string name, float x, float y)
    {
        GameObject go = Node(name, x, y);
        // Lights are put on the "2dvls" layer, and every light gets radius 3, which the lighting
        // numbers in G30 rely on.
        go.layer = LayerMask.NameToLayer("2dvls");
        Light2D light = go.AddComponent<Light2D>();
        light.LightRadius = 3f;
        return light;
    }

    /// <summary>An EventTrigger at x, of the given type, running the actions.</summary>
    private static EventTrigger On(Type type, float x, float width, params GameAction[] actions)
    {
        // The name joins the type and the x, for example "Enter at 4", so zones of different types
        // or places get different names.
        EventTrigger trigger = Trigger<EventTrigger>(type + " at " + x, x, width);
        Set(trigger, "_triggerType", type);
        return Set(trigger, "_actions", actions);
    }

    /// <summary>An action spawning a marker whose clones Count finds.</summary>
    private static GameAction Spawn(string name)
    {
        // The holder and the asset share the name, and Count looks for clones called name +
        // "(Clone)".
        return Call(Set(new GameObject(name).AddComponent<SpawnObject>(), "_prefab", Engine.NewAsset(name)), "DoSpawn");
    }

    private static Transform[] Clones(params string[] names)
    {
        // Results are grouped by name in the order the names are given, which the position
        // assertions rely on.
        return names.SelectMany(n => Engine.Live<Transform>().Where(t => t.name == n + "(Clone)")).ToArray();
    }

    private static int Count(string name)
    {
        return Clones(name).Length;
    }

    private static int[] Counts(params string[] names)
    {
        return names.Select(Count).ToArray();
    }

    private static GameObject Inactive(string name)
    {
        // Every Inactive object starts hidden at (4, 5).
        GameObject go = Node(name, 4f, 5f);
        go.SetActive(false);
        return go;
    }

    private static RemoveInventoryThing Remove(GameObject go, InventoryType type, bool hard)
    {
        // The hard flag sets "hardRemove". A soft removal only takes the jetpack off the player,
        // while a hard one empties the inventory slot.
        return Set(Set(go.AddComponent<RemoveInventoryThing>(), "_type", type), "hardRemove", hard);
    }

    private static PlayerHasItemCondition Has(GameObject go, InventoryType type)
    {
        PlayerHasItemCondition condition = go.AddComponent<PlayerHasItemCondition>();
        condition.thingType = type;
        return condition;
    }

    private static Condition Not(BaseCondition condition)
    {
        // The condition asks the target's IsTrue and negates the answer.
        return new Condition { type = DelegateType.Method, target = condition, method = "IsTrue", negation = true };
    }

    /// <summary>A MethodCondition joining conditions (BaseConditions asked IsTrue, or Conditions as they are).</summary>
    private static MethodCondition Join(GameObject go, ConditionJoinType join, params object[] conditions)
    {
        // Arguments that are already Conditions are kept as they are. Any other argument is cast
        // to BaseCondition, so an argument of another type throws here.
        Condition[] list = conditions.Select(c => c as Condition ??
            new Condition { type = DelegateType.Method, target = (BaseCondition)c, method = "IsTrue" }).ToArray();
        return Set(Set(go.AddComponent<MethodCondition>(), "_conditions", list), "_joinType", join);
    }

    /// <summary>A two-level lift away from the player, at level 0.</summary>
    private static Lift Lift()
    {
        GameObject go = Node("Lift", 20f, 0f);
        Lift lift = go.AddComponent<Lift>();
        // The lift gets child particle systems and audio sources named as these strings.
        foreach (string name in new[] { "LiftParticles", "FallParticlesUp" }) Child<ParticleSystem>(go.transform, name);
        foreach (string name in new[] { "AudioSource", "AudioSourceFall" }) Child<AudioSource>(go.transform, name);
        // Level 0 is at the lift's origin and level 1 is 4 units up. The lift starts at level 0,
        // where LiftLevelCondition with requiredLevel 1 reads false.
        return Set(lift, "_levels", new[]
        {
            new Lift.LiftLevel { transform = Child(go.transform, "Level0").transform },
            new Lift.LiftLevel { transform = Child(go.transform, "Level1", 0f, 4f).transform }
        });
    }

    #endregion
}

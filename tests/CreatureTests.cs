/*
 * Plays creature, hazard, stone, ship and cutscene scenes in host levels and checks the outcome by
 * reading animators' current clips, sprites, text meshes, transforms, physics flags and saved
 * prefs. Each test starts a level with StartLevel, places its objects inside Engine.Build with the
 * private builders below, then drives the player through the HUD with TestGame.Do or lets play run
 * with TestGame.Run, Max and Until. The builders give each object the children, tags, layers and
 * inspector fields that the game's components look up by name, so a renamed child or field here
 * must match the component. The assert timings follow the clip lengths and event spacing these
 * builders choose, so changing a length or an event list moves every later check in that test.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Arrange;

/// <summary>G19-G21, G23, G24, G26 and G27 played in the host's levels: spiders, Gidnora, hazards,
/// stones and slots, the final level, the giant worm and the cutscenes, each built as a designer
/// would have placed it and driven through the HUD, its triggers or its clips' events; and the fuel
/// button's revert when a wave kills the player.</summary>
public class CreatureTests
{
    /// <summary>A spider on the ground at x with the clips, children and layers SpiderControl looks up,
    /// steered by an AI of type T (none when T is SpiderControl).</summary>
    private static T Spider<T>(float x, float y = 0.4f, GameObject go = null) where T : Component
    {
        // When a GameObject is passed in, as the lava cutscene does with an asset, it is used as
        // it is and x and y are ignored.
        go = go ?? Node("Spider", x, y);
        go.tag = "Spider";
        go.layer = LayerMask.NameToLayer("IgnorePlayerCollision");
        go.AddComponent<Rigidbody2D>();
        Box(go, 1f, 0.8f, false);
        // The four one-frame clips are the names the spider's states are checked against;
        // Player_die is the clip the tests read as burning.
        Animator(go, "Spider_idle", "Spider_run", "Spider_die", "Player_die");
        Child<AudioSource>(go.transform, "AudioSource");
        // The child trigger, not the root, kills the player: it sits on Ignore Raycast with a
        // PlayerDeathTrigger masked to the Player tag, while the root's solid box is on
        // IgnorePlayerCollision.
        GameObject trigger = Child(go.transform, "Trigger");
        trigger.layer = LayerMask.NameToLayer("Ignore Raycast");
        Box(trigger, 1f, 0.8f, true);
        Tags(trigger.AddComponent<PlayerDeathTrigger>(), "Player");
        Child<ParticleSystem>(go.transform, "SpiderBloodParticle");
        Set(go.AddComponent<SpiderControl>(), "_bulletDamageClips", new[] { new AudioClip("spider_hit", 0.2f) });
        // For T = SpiderControl the component just added is returned; any other T adds that AI
        // beside it.
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    /// <summary>A sprite with an animator holding one-frame looping clips of those names.</summary>
    private static tk2dSpriteAnimator Animator(GameObject go, params string[] clips)
    {
        // Each clip has one frame, "blank", looping at 10 fps, so only the clip's name changes as
        // the game plays different clips.
        go.AddComponent<tk2dSprite>();
        tk2dSpriteAnimator animator = go.AddComponent<tk2dSpriteAnimator>();
        foreach (string clip in clips)
            animator.Library.clips.Add(new tk2dSpriteAnimationClip(clip, 10f, tk2dSpriteAnimationClip.WrapMode.Loop, "blank"));
        return animator;
    }

    private static Transform[] Points(params float[] xs)
    {
        // The waypoints share the spider's default height of 0.4, so a spider walks to them along
        // the ground.
        return xs.Select(x => Node("Waypoint", x, 0.4f).transform).ToArray();
    }

    /// <summary>The most f reaches over that much play.</summary>
    private static float Max(System.Func<float> f, float seconds)
    {
        // Samples f once before any play and again after each of seconds * 60 frames, counting 60
        // frames to a second; a 1-second call takes 61 samples. The minimum of a value is taken as
        // -Max(-value).
        float max = f();
        for (int i = 0; i < seconds * 60; i++)
        {
            Engine.Frame();
            max = Mathf.Max(max, f());
        }
        return max;
    }

    private static string Clip(Component c)
    {
        // Needs an animator on c that has already played something: CurrentClip is null until Play
        // or SetFrame sets it.
        return c.GetComponent<tk2dSpriteAnimator>().CurrentClip.name;
    }

    [Fact]
    public void G19_SpidersWalkTheirWaypointsKillThePlayerAndDieInADeathTrigger()
    {
        PlayerControl player = StartLevel(2);
        SimpleSpiderAI walker = null, victim = null;
        Engine.Build(() =>
        {
            // The walker starts at 9 and goes to 15, then back to 6; the victim starts at 17
            // heading for 26, so it crosses the fire trigger that spans 19 to 20.
            walker = Set(Spider<SimpleSpiderAI>(9f), "_target", Points(15f, 6f));
            victim = Set(Spider<SimpleSpiderAI>(17f), "_target", Points(26f));
            // The fire is masked to the Spider tag, so only spiders die in it.
            Tags(Trigger<SpiderDeathTrigger>("Fire", 19.5f, 1f), "Spider");
        });

        TestGame.Run(1.5f);
        Assert.Equal(1f, walker.transform.localScale.x);
        Assert.Equal("Spider_run", Clip(walker));
        // The other one has run into the fire: it burns and is gone two seconds later.
        Assert.Equal("Player_die", Clip(victim));
        Assert.Equal(LayerMask.NameToLayer("OnlyGround"), victim.gameObject.layer);
        // Over the next two seconds the walker's furthest x is expected just short of or at its
        // first waypoint, 15, before it turns back.
        Assert.InRange(Max(() => walker.transform.position.x, 2f), 13.5f, 15f);
        // Unity's == reports a destroyed object as null, which is how the burnt victim is seen to
        // be gone.
        Assert.True(victim == null);
        TestGame.Run(5f);
        Assert.InRange(walker.transform.position.x, 6f, 7.5f);
        // After its last waypoint at 6 the walker faces left (scale x -1) and idles.
        Assert.Equal(-1f, walker.transform.localScale.x);
        Assert.Equal("Spider_idle", Clip(walker));

        // The player walking into the spider dies.
        TestGame.Do("hold " + Right + " 1.5");
        Assert.Equal(PlayerControl.playerState.Death, player.state);
    }

    [Fact]
    public void G19_DodgingSpiderJumpsABulletsLine()
    {
        StartLevel(2);
        DodgingSpiderAI spider = null;
        Engine.Build(() =>
        {
            // The turret at x 3 faces right, so its bullets fly along the ground toward the
            // spider, which starts at 12 and runs toward 40.
            Turret(3f);
            spider = Set(Spider<DodgingSpiderAI>(12f), "_target", Points(40f));
        });

        // Into the turret with A; B fires along the ground at the running spider.
        TestGame.Do("hold " + Right + " 0.6", "tap " + A, "hold " + B + " 0.1");
        // A dodge counts as a jump above y 2 within one second of the shot; the spider stands at
        // 0.4.
        Assert.True(Max(() => spider.transform.position.y, 1f) > 2f);
    }

    [Fact]
    public void G19_HuntingSpiderRoamsItsSpanAndBurnsWhenItsLaserWakes()
    {
        StartLevel(2);
        HuntingSpiderAI spider = null;
        LaserFlicker laser = null;
        Engine.Build(() =>
        {
            laser = Node("Laser", 20f, 4f).AddComponent<LaserFlicker>();
            laser.disabledLight = true;
            // The spider is built with no AI of its own (T is SpiderControl) and the hunting AI is
            // added after, so its span and laser fields are set on it by name.
            spider = Spider<SpiderControl>(20f).gameObject.AddComponent<HuntingSpiderAI>();
            Set(spider, "targetMin", Node("Min", 8f, 0f).transform);
            Set(spider, "targetMax", Node("Max", 32f, 0f).transform);
            Set(spider, "_laser", laser);
            // The switch at x 3 is an Enter trigger whose single action calls AwakeLaser, so the
            // player walking into it wakes the laser.
            EventTrigger sw = Set(Trigger<EventTrigger>("Switch", 3f, 1f), "_actions", new[] { Call(laser, "AwakeLaser") });
            Set(sw, "_triggerType", EventTrigger.TriggerTypeEnum.Enter);
        });

        // The minimum x over eight seconds; the next line takes the maximum over a further eight
        // seconds, and a spread of more than 8 means the spider roams much of its 8-to-32 span.
        float left = -Max(() => -spider.transform.position.x, 8f);
        Assert.True(Max(() => spider.transform.position.x, 8f) - left > 8f);

        // The switch wakes the laser; it burns the spider once its two-second fade is done.
        TestGame.Do("hold " + Right + " 0.8", "wait 1.5");
        Assert.NotEqual("Player_die", Clip(spider));
        TestGame.Run(0.5f);
        Assert.Equal("Player_die", Clip(spider));
        TestGame.Run(2f);
        Assert.True(spider == null);

        // A span with no point 5 away from the spider still gives it a goal instead of hanging its Awake.
        Assert.True(System.Threading.Tasks.Task.Run(() => Engine.Build(() => Set(Set(Set(Spider<HuntingSpiderAI>(20f),
            "targetMin", Node("Min", 18f, 0f).transform), "targetMax", Node("Max", 22f, 0f).transform), "_laser", laser))).Wait(20000));
    }

    [Fact]
    public void G19_CocoonBurstsOnceAndIsWholeAgainAfterARevert()
    {
        PlayerControl player = StartLevel(2);
        Cocoon cocoon = null;
        Engine.Build(() =>
        {
            // The checkpoint at 2 lies before the cocoon at 5 and the spikes at 9, so a death on
            // the spikes reverts to a state saved before the burst.
            CheckPoint(2f);
            cocoon = Trigger<Cocoon>("Cocoon", 5f, 1f);
            Child<tk2dSprite>(cocoon.transform, "Sprite").SetSprite("cocoon_0");
            Child<AudioSource>(cocoon.transform, "AudioSource").clip = new AudioClip("burst", 1f);
            Set(cocoon, "_exploreParticlePrefab", Engine.NewAsset("Burst").AddComponent<ParticleSystem>());
            Trigger<PlayerDeathTrigger>("Spikes", 9f, 1f);
        });
        tk2dSprite sprite = cocoon.transform.Find("Sprite").GetComponent<tk2dSprite>();

        TestGame.Do("hold " + Right + " 1.2");
        // Walking into the cocoon switches its sprite from cocoon_0 to cocoon_1, plays its sound
        // and spawns one copy of the Burst prefab, named "Burst(Clone)" by Unity's instantiation.
        Assert.Equal("cocoon_1", sprite.CurrentSprite.name);
        Assert.True(cocoon.transform.Find("AudioSource").audio.isPlaying);
        Assert.Single(Engine.Live<ParticleSystem>(), p => p.name == "Burst(Clone)");
        // A disabled trigger is what keeps the cocoon from bursting a second time.
        Assert.False(cocoon.triggerEnabled);

        // Killed on the spikes, the player is back at the checkpoint and the cocoon whole again.
        TestGame.Do("hold " + Right + " 1", "wait 3.5");
        // After the revert the sprite, the trigger and the player's place near the checkpoint all
        // match what they were before the burst.
        Assert.Equal("cocoon_0", sprite.CurrentSprite.name);
        Assert.True(cocoon.triggerEnabled);
        Assert.InRange(player.transform.position.x, 1f, 3f);
    }

    /// <summary>A jetpack dropped at x: a falling body that burns in lava.</summary>
    private static CollideWithLavaTrigger Jetpack(float x)
    {
        // Dropped from y 4 so it falls onto a pool; the box is solid so it lands on the pool's
        // trigger rather than passing through.
        GameObject go = Node("Jetpack", x, 4f);
        Animator(go, "Bullet_hit");
        go.AddComponent<AudioSource>().clip = new AudioClip("burn", 0.5f);
        go.AddComponent<Rigidbody2D>();
        Box(go, 0.5f, 0.5f, false);
        CollideWithLavaTrigger burn = go.AddComponent<CollideWithLavaTrigger>();
        // The mask holds both Lava and Water, so telling them apart is left to the component; the
        // test expects only lava to burn.
        Tags(burn, "Lava", "Water");
        return burn;
    }

    [Fact]
    public void G21_FountainLiftsThePlayerAndLavaBurnsAJetpackWaterDoesNot()
    {
        PlayerControl player = StartLevel(2);
        CollideWithLavaTrigger inLava = null, inWater = null;
        Engine.Build(() =>
        {
            Set(Trigger<Fountain>("Fountain", 3f, 1f), "fountainPower", 60f);
            foreach (string pool in new[] { "Lava", "Water" })
                Box(Node(pool, pool == "Lava" ? 10f : 14f, 0.5f), 2f, 1f, true).tag = pool;
            inLava = Jetpack(10f);
            inWater = Jetpack(14f);
        });

        TestGame.Run(0.8f);
        // 0.8 seconds in, the jetpack in the lava is burning, shown by its Bullet_hit clip and a
        // single "burn" one-shot, but is still active.
        Assert.True(inLava.gameObject.activeSelf);
        Assert.Equal("Bullet_hit", Clip(inLava));
        Assert.Equal("burn", inLava.audio.oneShots.Single().name);

        TestGame.Do("hold " + Right + " 0.6");
        // StandY + 2 is 2.8: the fountain at x 3 with power 60 must lift the player at least two
        // units above standing height.
        Assert.True(Max(() => player.transform.position.y, 1f) > StandY + 2f);
        Assert.False(inLava.gameObject.activeSelf);
        Assert.True(inWater.gameObject.activeSelf);
        // The jetpack in the water stays active, and its animator never started a clip.
        Assert.Null(inWater.GetComponent<tk2dSpriteAnimator>().CurrentClip);
    }

    private static Stone Stone(float x, int id)
    {
        GameObject go = Node("Stone", x, 0.5f);
        go.tag = "Stone";
        Box(go, 0.5f, 0.5f, true);
        go.AddComponent<AudioSource>().clip = new AudioClip("stone", 1f);
        Stone stone = go.AddComponent<Stone>();
        // The id is the stone's index in the saved StoneFound list; id 4 is the fifth entry.
        stone.StoneID = id;
        Set(stone, "_pickUpParticlesPrefab", Engine.NewAsset("Sparkle").AddComponent<ParticleSystem>());
        return stone;
    }

    private static StoneSlot Slot(float x, int index, SlotsController controller)
    {
        // The slot is 3 wide, so the player standing anywhere near it can use it with A.
        StoneSlot slot = Trigger<StoneSlot>("Slot" + index, x, 3f);
        Transform t = slot.transform;
        Child<tk2dSprite>(t, "Sprite").gameObject.SetActive(false);
        Child<AudioSource>(t, "AudioSource").clip = new AudioClip("insert", 1f);
        Child<ParticleSystem>(t, "SplashParticle").gameObject.SetActive(false);
        Child(t, "Arrow");
        Light2D light = Child<Light2D>(t, "Light");
        light.gameObject.SetActive(false);
        Set(slot, "light2D", light);
        Set(slot, "_slotController", controller);
        slot.index = index;
        return slot;
    }

    [Fact]
    public void G23_StonesAreCountedAndSavedAndASlotTakesASpareOneAndUnlocksItsStage()
    {
        // The saved progress already counts three stones found and three inserted, so the player
        // holds no spare until a stone is picked up.
        PlayerControl player = StartLevel(2, "stoneCount\t3\ninsertedStoneCount\t3\n");
        SlotsController slots = null;
        StoneSlot first = null, second = null;
        GameObject water = null;
        Computer computer = null;
        Animation anim = null;
        Engine.Build(() =>
        {
            Stone(3f, 4);
            slots = Node("Slots", 0f, 0f).AddComponent<SlotsController>();
            GameObject lights = Node("Lights", 0f, 5f);
            anim = lights.AddComponent<Animation>();
            // Ten clips, slot0Anim to slot9Anim; slotNAnim playing is how the test reads how many
            // stones are in.
            for (int i = 0; i <= 9; i++) anim.AddClip(new AnimationClip("slot" + i + "Anim", 1f), i == 0);
            computer = Trigger<Computer>("Computer", -8f, 1f);
            Child<tk2dSprite>(computer.transform, "Sprite");
            Child<AudioSource>(computer.transform, "AudioSource");
            water = Node("Water", 0f, -5f);
            water.SetActive(false);
            first = Slot(7f, 3, slots);
            second = Slot(13f, 4, slots);
            GameChunk room = LevelLogic.instance.chunks[0];
            // SlotsController's fields are set by name; both room chunks are the level's first
            // chunk, and the nine-slot array is left empty.
            foreach (var f in new (string, object)[] { ("slots", new StoneSlot[9]), ("lightsRoot", lights), ("myComputer", computer),
                ("water", water), ("fuel", new GameObject("Fuel")), ("room1Chunk", room), ("room2Chunk", room) })
                Set(slots, f.Item1, f.Item2);
        });
        // Three stones in at the start: the computer is on.
        TestGame.Run(0.1f);
        Assert.True(computer.triggerEnabled);
        // Three stones in at the start plays slot3Anim and turns the computer's sprite to comp_on.
        Assert.True(anim["slot3Anim"].playing);
        Assert.Equal("comp_on", computer.transform.Find("Sprite").GetComponent<tk2dSprite>().CurrentSprite.name);

        TestGame.Do("hold " + Right + " 1.4");
        Assert.Equal(4, PlayerData.instance.stoneCount);
        Assert.Equal(4, PlayerPrefs.GetInt("stoneCount", 0));
        // Nine entries, one per stone id, with only id 4 found.
        Assert.Equal("False|False|False|False|True|False|False|False|False", PlayerPrefs.GetString("StoneFound"));
        Assert.Empty(Engine.Live<Stone>());
        // A found stone does not come back.
        Stone again = null;
        Engine.Build(() => again = Stone(3f, 4));
        // A stone rebuilt with an id already found starts inactive.
        Assert.False(again.gameObject.activeSelf);

        // At the slot at x 7 with index 3, A inserts the spare stone: the count goes from 3 to 4,
        // stoneInstered[3] is set, the water appears and slot4Anim plays.
        TestGame.Do("tap " + A);
        Assert.Equal(4, PlayerData.instance.insertedStoneCount);
        Assert.True(first.transform.Find("Sprite").gameObject.activeSelf);
        Assert.False(first.triggerEnabled);
        Assert.True(PlayerData.instance.stoneInstered[3]);
        Assert.True(water.activeSelf);
        Assert.True(anim["slot4Anim"].playing);

        // No spare stone: A at the next slot inserts nothing.
        TestGame.Do("hold " + Right + " 1.2", "tap " + A);
        Assert.InRange(player.transform.position.x, 11.5f, 14.5f);
        Assert.Equal(4, PlayerData.instance.insertedStoneCount);
        Assert.False(second.transform.Find("Sprite").gameObject.activeSelf);
        Assert.True(second.triggerEnabled);
    }

    /// <summary>A legacy clip of that length whose events call the named methods evenly spread over it
    /// (the first clip added is the default one); "Name=p" passes p, a number as an int.</summary>
    private static Animation Clip(GameObject go, string name, float length, params string[] events)
    {
        // Events are spaced evenly with the ends left free: for n events in a clip of length L,
        // event i fires at (i + 1) * L / (n + 1); five events in 6 seconds fall at 1, 2, 3, 4 and
        // 5.
        AnimationClip clip = new AnimationClip(name, length);
        for (int i = 0; i < events.Length; i++)
        {
            string[] e = events[i].Split('=');
            // "ChangeCamera=1" passes the int 1, "PlayerSay=LVL_FNL_SPIDER_RUN" passes that
            // string, and a name without "=" passes null.
            object p = e.Length < 2 ? null : int.TryParse(e[1], out int n) ? n : (object)e[1];
            clip.events.Add(new AnimationClip.Event { time = (i + 1) * length / (events.Length + 1), functionName = e[0], parameter = p });
        }
        // Every clip of a GameObject goes into one Animation component, so several calls on the
        // same object add clips side by side.
        Animation animation = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
        animation.AddClip(clip, false);
        return animation;
    }

    private static SpaceShipController Ship(float x)
    {
        GameObject go = Node("SpaceShip", x, 3f);
        Animator(Child(go.transform, "AnimatedSpriteGate"), "Gate");
        foreach (string engine in new[] { "EngineRight", "EngineLeft", "EngineMain" })
            Child<ParticleSystem>(Child(go.transform, engine).transform, "Particle System");
        SpaceShipController ship = go.AddComponent<SpaceShipController>();
        foreach (string source in new[] { "gateClipSource", "engineClipSource", "hyperJumpClipSource" })
        {
            AudioSource audio = Child<AudioSource>(go.transform, source);
            audio.clip = new AudioClip(source, 10f);
            // Each AudioSource is both a named child and the ship field of the same name, with a
            // 10-second clip so it is still playing when checked.
            Set(ship, source, audio);
        }
        // SpaceShipStart lasts 6 seconds, so its five events fall one second apart from 1 to 5
        // seconds.
        Clip(go, "SpaceShipStart", 6f, "OpenGate", "StartEngine", "SpaceShipFunc", "HyperJump", "CompleteLevel0");
        return ship;
    }

    /// <summary>The final level's fuel button at x 4 with two spider prefabs at spiderX (walking to
    /// those waypoints), filling fuelDelta of the fuel a second.</summary>
    private static ButtonFuel FuelButton(SpaceShipController ship, float spiderX, float fuelDelta, params Transform[] waypoints)
    {
        GameObject go = Node("ButtonFuel", 4f, 0.5f);
        go.layer = LayerMask.NameToLayer("Ignore Raycast");
        Box(go, 2f, 1f, true);
        ButtonFuel button = go.AddComponent<ButtonFuel>();
        Transform t = go.transform;
        Child<tk2dSprite>(t, "ButtonSprite");
        Child<tk2dTextMesh>(t, "FuelText").gameObject.SetActive(false);
        // The fuel line is a sliced sprite 1 wide and 8 high; setting dimensions rebuilds it at
        // once.
        Child<tk2dSlicedSprite>(t, "FuelLine").dimensions = new Vector2(1f, 8f);
        Transform prefabs = Child(t, "SpiderPrefabs").transform;
        // Two spider templates are built at spiderX, each walking to the waypoints given, and
        // moved under SpiderPrefabs, which is then made inactive so only copies take part in the
        // waves.
        for (int i = 0; i < 2; i++) Set(Spider<SimpleSpiderAI>(spiderX), "_target", waypoints).transform.parent = prefabs;
        prefabs.gameObject.SetActive(false);
        Child(t, "Spiders");
        // A 10-second CameraFinal clip with no events on the CameraPosition child.
        Clip(Child(t, "CameraPosition"), "CameraFinal", 10f);
        Child(t, "FinalSpiderTarget", 36f, 0f);
        // The restart trigger is an EventTrigger with no actions set.
        Box(Child(t, "RestartTrigger"), 1f, 1f, true).gameObject.AddComponent<EventTrigger>();
        Set(button, "_spaceShip", ship);
        Set(button, "_fuelDelta", fuelDelta);
        Set(button, "battleClip", new AudioClip("battle", 60f));
        Set(button, "endBattleClip", new AudioClip("end_battle", 60f));
        return button;
    }

    [Fact]
    public void G24_FuelFromTheButtonBringsSpiderWavesThenTheShipLeavesForTheShipLevel()
    {
        PlayerControl player = StartLevel(8);
        SpaceShipController ship = null;
        Transform spiders = null;
        Engine.Build(() =>
        {
            ship = Ship(20f);
            spiders = FuelButton(ship, 30f, 0.25f).transform.Find("Spiders");
        });

        // At 0.25 of the fuel a second, about 2.5 seconds on the button gives roughly 62%, inside
        // the 50 to 90 expected, with the battle music on and at least one spider spawned.
        TestGame.Do("hold " + Right + " 0.8", "wait 2.5");
        string fuel = HostGame.Find("ButtonFuel/FuelText").GetComponent<tk2dTextMesh>().text;
        Assert.InRange(int.Parse(fuel.TrimEnd('%')), 50, 90);
        Assert.Equal("battle", SoundManager.instance.backgroundAudio.clip.name);
        Assert.True(spiders.childCount >= 1);
        Assert.False(ship.animation.isPlaying);

        // 1.5 seconds more fills the tank: the music ends, the ship's clip starts and every
        // spider's death trigger is turned off.
        TestGame.Run(1.5f);
        Assert.Equal("end_battle", SoundManager.instance.backgroundAudio.clip.name);
        Assert.True(ship.animation.isPlaying);
        Assert.All(spiders.GetComponentsInChildren<PlayerDeathTrigger>(), d => Assert.False(d.triggerEnabled));
        // Three seconds into the ship's clip its OpenGate and StartEngine events, at 1 and 2
        // seconds, have started the gate and engine sounds.
        TestGame.Run(3f);
        Assert.True(ship.transform.Find("gateClipSource").audio.isPlaying);
        Assert.True(ship.transform.Find("engineClipSource").audio.isPlaying);
        Assert.False(player.GetComponentInChildren<tk2dSpriteAnimator>().renderer.enabled);
        Assert.False(HostGame.Find(Hud.TrimEnd('/')).gameObject.activeSelf);
        // Waits at most 600 frames, 10 seconds at 60 a second, for the ship's last event to load
        // level 9.
        for (int i = 0; i < 600 && Application.loadedLevel != 9; i++) Engine.Frame();
        Assert.Equal(9, Application.loadedLevel);
    }

    /// <summary>A once-clip of four frames at 10 fps, the second raising that event.</summary>
    private static tk2dSpriteAnimationClip Once(string name, string frameEvent = "")
    {
        // At 10 fps each of the four frames lasts 0.1 seconds: the second frame's event fires 0.1
        // seconds after Play, and after 0.4 seconds the clip stops and raises AnimationCompleted.
        tk2dSpriteAnimationClip clip = new tk2dSpriteAnimationClip(name, 10f, tk2dSpriteAnimationClip.WrapMode.Once, "blank", "blank", "blank", "blank");
        clip.frames[1].eventInfo = frameEvent;
        return clip;
    }

    private static Rigidbody2D Crate(string tag, float x, float y = 0.5f)
    {
        GameObject go = Node("Crate", x, y);
        go.tag = tag;
        // A new physics material on the box.
        Box(go, 1f, 1f, false).sharedMaterial = new PhysicsMaterial2D();
        return go.AddComponent<Rigidbody2D>();
    }

    [Fact]
    public void G20_GidnoraTonguesFoodUpSwallowsAndSpitsItAndEatsThePlayer()
    {
        PlayerControl player = StartLevel(2);
        Rigidbody2D food = null, other = null;
        Transform tongue = null;
        Engine.Build(() =>
        {
            // The tongue hangs from the jaws at y 5 down to the ground; the mouth is the root's trigger above.
            GameObject go = Node("Gidnora", 6f, 6f);
            // The mouth is this 3 by 2 trigger, spanning x 4.5 to 7.5 and y 5 to 7 around the root
            // at (6, 6).
            Box(go, 3f, 2f, true);
            tongue = Child<tk2dSprite>(Child(go.transform, "Jaws", 0f, -1f).transform, "Sprite").transform;
            tongue.GetComponent<tk2dSprite>().SetSprite("gidnora_tongue");
            tongue.GetComponent<tk2dSprite>().scale = new Vector3(1f, 5f, 1f);
            // Jaws sits at y 5 and JawsEnd five units under it, at y 0, so the tongue's tip
            // reaches the ground where StickObjectsRoot waits for food.
            Child(Child(tongue.parent, "JawsEnd", 0f, -5f).transform, "StickObjectsRoot");
            Transform body = Child(go.transform, "Body").transform;
            tk2dSpriteAnimator eat = Animator(Child(body, "Sprite"));
            eat.Sprite.scale = new Vector3(2f, 2f, 1f);
            // The eat and spit clips raise Swallow and Spit 0.1 seconds in and end at 0.4; the
            // open clip raises nothing.
            eat.Library.clips.AddRange(new[] { Once("gidnora_eat", "Swallow"), Once("gidnora_spit", "Spit"), Once("gidnora_open") });
            Child(body, "FoodObjectsRoot");
            Child<ParticleSystem>(body, "DrollingParticle");
            Child<AudioSource>(go.transform, "AudioSource2D");
            Child<AudioSource>(go.transform, "AudioSource3D");
            GidnoraControl gidnora = go.AddComponent<GidnoraControl>();
            Tags(gidnora, "Player", "Food");
            Set(gidnora, "_pushCurve", AnimationCurve.Linear(0f, 0f, 0.25f, 1f));
            Set(gidnora, "_eatClips", new[] { new AudioClip("slurp", 1f) });
            // The food crate at 5.8 lies under the tongue; the untagged one at 6.9 does not match
            // the Player/Food mask.
            food = Crate("Food", 5.8f);
            other = Crate("Untagged", 6.9f);
        });

        // The food crate under the tongue sticks to it and rides up; the untagged one is left.
        TestGame.Run(1f);
        Assert.True(food.isKinematic);
        Assert.Equal("StickObjectsRoot", food.transform.parent.name);
        Assert.True(food.transform.position.y > 2f);
        Assert.False(other.isKinematic);
        // The untagged crate is still on the ground at y 0.5, to one decimal place.
        Assert.Equal(0.5f, other.transform.position.y, 1);
        TestGame.Run(1.25f);
        Assert.Equal("FoodObjectsRoot", food.transform.parent.name);
        TestGame.Run(0.5f);
        Assert.Null(food.transform.parent);
        Assert.False(food.isKinematic);
        // A crate falling by the mouth's edge is bitten at and missed; the mouth opens and the tongue comes back out.
        Engine.Build(() => Crate("Food", 7.9f, 7.6f));
        TestGame.Run(1f);
        TestGame.Run(3.5f);
        Assert.Equal(0.5f, food.transform.position.y, 1);
        // The tongue's transform scale, not the sprite's scale of 5, is read: above 0.8 means it
        // has come back out.
        Assert.True(tongue.localScale.y > 0.8f);

        // The player under the tongue is swallowed and dies inside.
        TestGame.Do("hold " + Right + " 1.2", "wait 2");
        Assert.Equal(PlayerControl.playerState.Death, player.state);
        Assert.Equal("FoodObjectsRoot", player.transform.parent.name);
    }

    [Fact]
    public void G26_GiantWormStrikesScreamsQuakesShakesAndIdlesWhileItsSegmentsFollow()
    {
        PlayerControl player = StartLevel(2);
        GiantWormController worm = null;
        GiantWormFollower segment = null;
        Transform head = null, leg = null;
        Engine.Build(() =>
        {
            // The generator gets a single sector mover; during a strike the worm is expected under
            // the generator's transform.
            Node("Generator", 0f, 0f).AddComponent<SpaceShipLevelGenerator>().movers = new[] { Node("Sector", 0f, 0f).AddComponent<SectorMover>() };
            // The worm is a child of the main camera, 8 units to its left, which is why its x
            // follows the camera's.
            GameObject go = Child(Camera.main.transform, "GiantWorm", -8f, 2f);
            go.AddComponent<AudioSource>();
            head = Child(go.transform, "WormTarget").transform;
            foreach (string clip in new[] { "WormRoot_Idle", "WormRoot_Attack", "WormRoot_AttackUp", "WormRoot_AttackDown" }) Clip(head.gameObject, clip, 30f);
            GameObject tooth = Child(Child(go.transform, "Head").transform, "Tooth");
            foreach (string clip in new[] { "WormTooth_idle", "WormTooth_bite", "WormTooth_scream" }) Clip(tooth, clip, 30f);
            segment = Node("Segment", -10f, 2f).AddComponent<GiantWormFollower>();
            Set(segment, "followTarget", head);
            leg = Child(segment.transform, "Leg").AddComponent<WormLeg>().transform;
            worm = go.AddComponent<GiantWormController>();
            Set(worm, "followers", new[] { segment });
            Set(worm, "earthQuakeParticles", Child<ParticleSystem>(go.transform, "Quake"));
            Set(worm, "wormAttackClips", new[] { new AudioClip("roar", 1f) });
            Set(worm, "screamClip", new AudioClip("scream", 1f));
            // WormAttacks lasts 28 seconds and plays on its own, calling Strike, StrikeUp and
            // StrikeDown at 7, 14 and 21 seconds; the loop below waits up to 8 seconds for each.
            Clip(go, "WormAttacks", 28f, "Strike", "StrikeUp", "StrikeDown").playAutomatically = true;
        });
        Animation root = head.GetComponent<Animation>(), teeth = worm.transform.Find("Head/Tooth").animation;
        ParticleSystem quake = worm.transform.Find("Quake").GetComponent<ParticleSystem>();
        CameraShakeEffect shake = Camera.main.GetComponent<CameraShakeEffect>();

        // The worm rides with the camera; its segment follows the head, its leg swings.
        TestGame.Do("hold " + Right + " 1", "wait 1");
        Assert.Equal(Camera.main.transform.position.x - 8f, worm.transform.position.x, 1);
        Assert.True(segment.transform.position.x > -9f);
        // The leg's largest z rotation over half a second must lie between 2 and 11 degrees,
        // showing it swings.
        Assert.InRange(Max(() => leg.localRotation.eulerAngles.z, 0.5f), 2f, 11f);
        Assert.True(root["WormRoot_Idle"].playing);

        foreach (string attack in new[] { "WormRoot_Attack", "WormRoot_AttackUp", "WormRoot_AttackDown" })
        {
            Until(() => root[attack].playing, 8f);
            Assert.Same(SpaceShipLevelGenerator.instance.transform, worm.transform.parent);
            TestGame.Run(0.6f);
            Assert.True(teeth["WormTooth_scream"].playing);
            // The segment keeps up with the lunge at once.
            Assert.Equal(-2f, segment.transform.position.x - head.position.x, 1);
            TestGame.Run(1f);
            // A second after the scream, about 1.6 seconds into the strike, the quake particles
            // and the camera shake are on; two seconds later both are off again.
            Assert.True(quake.enableEmission);
            Assert.True(shake.isPlaying);
            TestGame.Run(2f);
            Assert.False(quake.enableEmission);
            Assert.False(shake.isPlaying);
            Until(() => root["WormRoot_Idle"].playing, 3f);
        }

        // An attack called again before its impact starts over: the first one's quake does not end the second's.
        foreach (System.Action attack in new System.Action[] { worm.Strike, worm.StrikeUp, worm.StrikeDown })
        {
            attack();
            TestGame.Run(1f);
            attack();
            TestGame.Run(2.9f);
            // 3.9 seconds after the first call the first strike's quake would be over, but the
            // second call, one second later, is only 2.9 seconds in, so its quake must still be
            // on.
            Assert.True(quake.enableEmission);
            Until(() => root["WormRoot_Idle"].playing, 4f);
        }

        // A revert puts the segment back where the save found it, before the worm's later strike.
        LevelLogic.instance.SaveCheckpoint();
        // The segment's x at the moment of the save, checked after the revert.
        float saved = segment.transform.position.x;
        TestGame.Do("hold " + Right + " 1");
        worm.Strike();
        Until(() => root["WormRoot_Idle"].playing, 7f);
        LevelLogic.instance.LoadCheckPointWithFade();
        // 1.05 seconds lets the fade and the revert behind it finish; the segment must be within
        // half a unit of its saved x.
        TestGame.Run(1.05f);
        Assert.InRange(segment.transform.position.x, saved - 0.5f, saved + 0.5f);
    }

    /// <summary>Plays until the condition holds, failing after that much play.</summary>
    private static void Until(System.Func<bool> done, float seconds)
    {
        // Checks done before each frame and fails once seconds * 60 frames have passed without it
        // holding; 8 seconds allows 480 frames.
        for (int i = 0; !done(); i++)
        {
            Assert.True(i < seconds * 60);
            Engine.Frame();
        }
    }

    private static bool Said(string key)
    {
        // Compares with the localized text of the key, so a message counts as shown when any live
        // text mesh holds it.
        return Engine.Live<tk2dTextMesh>().Any(t => t.text == Language.Get(key));
    }

    private static bool HudShown()
    {
        return HostGame.Find(Hud.TrimEnd('/')).gameObject.activeSelf;
    }

    /// <summary>A trigger cutscene of type T at x whose clip's events call those methods a second apart.</summary>
    private static T Scene<T>(float x, string clip, params string[] events) where T : BaseTrigger
    {
        T scene = Trigger<T>(typeof(T).Name, x, 1f);
        // A clip of length n + 1 for n events puts them exactly one second apart, at 1, 2, ... n
        // seconds after the clip starts.
        Clip(scene.gameObject, clip, events.Length + 1f, events);
        return scene;
    }

    [Fact]
    public void G27_CutscenesStunThePlayerAndRunTheirClipsEvents()
    {
        PlayerControl player = StartLevel(2);
        tk2dSpriteAnimator runner = null;
        BigSpiderCutScene big = null;
        GameObject crack = null;
        tk2dTextMesh tips = null;
        Engine.Build(() =>
        {
            runner = Animator(Node("Runner", 5f, 0.4f), "Spider_run");
            // The runner at x 5 is the animator the spider cutscene at x 3 drives; its events fall
            // at 1 s stun, 2 s run, 3 s message, 4 s release.
            Set(Scene<CutsceneSpider>(3f, "SpiderRun", "StunPlayer", "SpiderRun", "ShowMessage", "UnStunPlayer"), "spriteAnimator", runner);
            // Nine events in a 10-second clip, one a second: music at 2 s, quake at 3, adopt at 4,
            // run at 5, camera at 6, release at 7, speech at 8, HUD back at 9.
            big = Scene<BigSpiderCutScene>(8f, "BigSpiderCutSceneAnimation", "StunPlayer", "StartMusic", "EarthQuake", "AdoptPlayer",
                "StartSpiderRun", "ChangeCamera=1", "FreePlayer", "PlayerSay=LVL_FNL_SPIDER_RUN", "UnStunPlayer");
            Animator(Child(big.transform, "BigSpider"), "Spider_run");
            // The scene's Player child sits at (12, 0.8) in the world, 4 right of the trigger at 8
            // and 0.7 below its height of 1.5, which matches StandY and the x of 12 checked after
            // release.
            Child(big.transform, "Player", 4f, -0.7f);
            // The crack starts with its renderer and collider off; the quake event is what shows
            // both.
            crack = Block("Crack", 12f, 3f, 1f, 1f);
            crack.AddComponent<tk2dSprite>();
            Set(big, "_earthQuakeShowCracks", new[] { crack });
            Set(big, "_clip", new AudioClip("quake", 60f));
            tips = Node("Tips", 0f, 4f).AddComponent<tk2dTextMesh>();
            GameObject ship = Node("ShipTips", 0f, 0f);
            Set(ship.AddComponent<FinalShipCutsceneStart>(), "textMesh", tips);
            // The tips clip lasts 2 seconds and calls HideTips at 1 second, so the tips text has
            // faded before the HUD check.
            Clip(ship, "Tips", 2f, "HideTips").playAutomatically = true;
        });

        TestGame.Do("hold " + Right + " 0.6", "wait 1.2");
        Assert.False(HudShown());
        Assert.False(crack.renderer.enabled || crack.collider2D.enabled);
        // Each one-second step below lines up with the next event of the spider cutscene's clip.
        TestGame.Run(1f);
        Assert.Equal("Spider_run", runner.CurrentClip.name);
        TestGame.Run(1f);
        Assert.True(Said("LVL2_SPIDER_RUN_MESSAGE"));
        TestGame.Run(1f);
        Assert.True(HudShown());
        Assert.True(tips.color.a < 0.05f);

        // Walking from about x 3 to the big scene's trigger at 8; the waits after it step through
        // that clip's events in turn.
        TestGame.Do("hold " + Right + " 1", "wait 2.2");
        Assert.False(HudShown());
        Assert.Equal("quake", SoundManager.instance.backgroundAudio.clip.name);
        TestGame.Run(1f);
        Assert.True(crack.renderer.enabled && crack.collider2D.enabled);
        TestGame.Run(1f);
        Assert.Equal("Player", player.transform.parent.name);
        TestGame.Run(1f);
        Assert.Equal("Spider_run", Clip(big.transform.Find("BigSpider")));
        TestGame.Run(2f);
        Assert.Null(player.transform.parent);
        // At release the player is left where the scene's Player child was, x 12, to the nearest
        // unit.
        Assert.Equal(12f, player.transform.position.x, 0);
        TestGame.Run(2f);
        Assert.True(Said("LVL_FNL_SPIDER_RUN"));
        Assert.True(HudShown());
    }

    [Fact]
    public void G27_FinalLevelCutscenesCarryThePlayerPastADyingSpiderAndHoldADialog()
    {
        PlayerControl player = StartLevel(8);
        FinalSpiderPlayerCutscene shot = null;
        SpiderControl spider = null;
        tk2dSprite man = null;
        Engine.Build(() =>
        {
            // Six seconds, five events: spider run at 1, bullet at 2, message at 3, BulletHit with
            // 1 at 4, spider death at 5.
            shot = Scene<FinalSpiderPlayerCutscene>(3f, "FinalSpider", "SpiderRun", "BulletStart", "ShowMessage", "BulletHit=1", "SpiderDie");
            // The player rides this child 2 to the right of the trigger and 0.7 below it.
            Child(shot.transform, "AnimatedSprite1", 2f, -0.7f);
            Set(shot, "spriteBulletAnimator", new[] { "BulletAnimatedSprite", "BulletAnimatedSprite2" }
                .Select(b => Animator(Child(shot.transform, b), "Bullet_hit")).ToArray());
            // The spider is kinematic so it stays where the cutscene moves it instead of falling
            // or being pushed.
            Set(shot, "spider", spider = Spider<SpiderControl>(9f));
            spider.rigidbody2D.isKinematic = true;
            // The dialog's clip lasts 2 seconds with one event at 1 second, which swaps the man's
            // sprite to anon_run.
            FinalDialogCutscene dialog = Scene<FinalDialogCutscene>(10f, "Dialog", "ChangeManSprite=anon_run");
            man = Child<tk2dSprite>(dialog.transform, "Man");
            dialog.OpponentMessageTransform = man.transform;
        });

        TestGame.Do("hold " + Right + " 0.6", "wait 1");
        Assert.Equal("AnimatedSprite1", player.transform.parent.name);
        Assert.False(HudShown());
        Assert.Equal("Spider_run", Clip(spider));
        TestGame.Run(2f);
        Assert.True(Said("LVL_FNL_SPIDER_RUN"));
        TestGame.Run(1f);
        // BulletHit with 1 plays Bullet_hit on the second of the two bullet animators,
        // BulletAnimatedSprite2.
        Assert.Equal("Bullet_hit", Clip(shot.transform.Find("BulletAnimatedSprite2")));
        Assert.Equal("Spider_die", Clip(spider));
        TestGame.Run(1f);
        // A second later the first bullet is gone: Find returns null for a destroyed child.
        Assert.Null(shot.transform.Find("BulletAnimatedSprite"));
        Assert.Null(player.transform.parent);
        Assert.True(HudShown());

        // The dialog stuns the player through its nine lines, then its clip changes the man's sprite.
        TestGame.Do("hold " + Right + " 1", "wait 1");
        Assert.False(HudShown());
        Assert.True(Said("LVL_FNL_DIALOG_1"));
        // 24 seconds covers the nine dialog lines, after which the HUD is back and the clip has
        // changed the sprite.
        TestGame.Run(24f);
        Assert.True(HudShown());
        Assert.Equal("anon_run", man.CurrentSprite.name);
    }

    [Fact]
    public void G27_StartCutsceneJetpackFallAndLavaSpidersPlayTheirParts()
    {
        PlayerControl player = StartLevel(2);
        JetpackFallCutscene fall = null;
        LavaSpidersCutscene lava = null;
        Engine.Build(() =>
        {
            GameObject go = Node("Intro", 0f, 0f);
            // The intro clip lasts 4 seconds: stun at 1 s, the fuel-button message at 2, release
            // at 3.
            Clip(go, "Intro", 4f, "StunPlayer", "ShowMessage=LVL_FNL_ON_FUEL_BUTTON", "UnStunPlayer");
            // EventStart calls Cutscene.Play on the same object, so the intro plays with the
            // level.
            Set(go.AddComponent<EventStart>(), "_actions", new[] { Call(go.AddComponent<Cutscene>(), "Play") });
            fall = Trigger<JetpackFallCutscene>("JetpackFall", 3f, 1f);
            Child<tk2dSprite>(fall.transform, "JetpackSprite").gameObject.SetActive(false);
            lava = Trigger<LavaSpidersCutscene>("LavaSpiders", 8f, 2f);
            // The prefab is an asset built as a spider, so the lava cutscene spawns copies of it;
            // x and y are ignored for a passed GameObject.
            Set(lava, "_spiderPrefab", Spider<SpiderControl>(0f, 0f, Engine.NewAsset("LavaSpider")));
            // The wall's 1 by 6 box at (20, 4) spans y 1 to 7, which is why the climbers are
            // checked at x 20 between those heights.
            Set(lava, "_area", Box(Node("Wall", 20f, 4f), 1f, 6f, true));
            Set(lava, "_fallSpiderSpawnPoint", Node("Drop", 14f, 10f).transform);
        });

        // The cutscene started with the level stuns the player while it speaks.
        TestGame.Run(1.5f);
        SpiderControl[] climbers = lava.GetComponentsInChildren<SpiderControl>();
        // Three or four climbers are expected to exist, kinematic and running, before the player
        // reaches the lava room.
        Assert.InRange(climbers.Length, 3, 4);
        Assert.All(climbers, c => Assert.True(c.rigidbody2D.isKinematic && c.transform.position.x == 20f && Clip(c) == "Spider_run"));
        Assert.All(climbers, c => Assert.InRange(c.transform.position.y, 1f, 7f));
        Assert.False(HudShown());
        // Stunned, the player is kinematic and the HUD hidden until the intro's release event.
        Assert.True(player.rigidbody2D.isKinematic);
        TestGame.Run(1f);
        Assert.True(Said("LVL_FNL_ON_FUEL_BUTTON"));
        TestGame.Run(1f);
        Assert.True(HudShown());
        Assert.False(player.rigidbody2D.isKinematic);

        // The jetpack is lost: it leaves the inventory and falls out of sight.
        TestGame.Do("hold " + Right + " 0.6");
        Assert.Equal(-1, player.ItemTypeFirstIndex(InventoryType.JetPack));
        Assert.True(Said("LVL4_JETPACK_LOST"));
        Transform jetpack = fall.transform.Find("JetpackSprite");
        Assert.Equal("item_jetpack_on", jetpack.GetComponent<tk2dSprite>().CurrentSprite.name);
        TestGame.Run(1f);
        // One second after the loss the jetpack sprite lies 13 below the player's standing height,
        // at about y -12.2.
        Assert.Equal(StandY - 13f, jetpack.position.y, 1);

        // In the lava room the spiders climb the wall and others drop from above.
        TestGame.Do("hold " + Right + " 1", "wait 8");
        // Eight seconds on, every climber is above 10, past the wall's top at 7, and a spider
        // dropped at x 14 is below the drop point's height of 10.
        Assert.All(climbers, c => Assert.True(c.transform.position.y > 10f));
        Assert.Contains(lava.GetComponentsInChildren<SpiderControl>(), c => c.transform.position.x == 14f && c.transform.position.y < 10f);

        // A revert passes by the cutscene, built after the last save; replayed, saved halfway and reverted, it plays on from there.
        LevelLogic.instance.LoadCheckPointWithFade();
        TestGame.Run(2.5f);
        Assert.False(HostGame.Find("UI_Manager/Effects/FadeInOut").gameObject.activeSelf);
        // Replays the intro from its start, saves 1.5 seconds in, between the stun and the
        // message, and reverts; 2.8 seconds later its release must have brought the HUD back.
        Object.FindObjectOfType<Cutscene>().PlayFromTime(0f);
        TestGame.Run(1.5f);
        LevelLogic.instance.SaveCheckpoint();
        LevelLogic.instance.LoadCheckPointWithFade();
        TestGame.Run(2.8f);
        Assert.True(HudShown());
    }

    [Fact]
    public void ButtonFuelRevertClearsTheWaveThatKilledThePlayerAndEmptiesTheFuel()
    {
        PlayerControl player = StartLevel(8);
        ButtonFuel button = null;
        // Spiders start at 7 and walk to x 0, across the button at 4, and the fuel fills slowly at
        // 0.1 a second so the wave arrives before the tank is full.
        Engine.Build(() => button = FuelButton(Ship(20f), 7f, 0.1f, Points(0f)));
        Transform spiders = button.transform.Find("Spiders");

        // A spider of the first wave reaches the player on the button.
        TestGame.Do("hold " + Right + " 0.8");
        Until(() => player.state == PlayerControl.playerState.Death, 8f);
        // The wave is copied to an array before the revert, which destroys these children; Unity's
        // == then reports each destroyed one as null.
        Transform[] wave = spiders.Cast<Transform>().ToArray();
        Assert.NotEmpty(wave);
        // The revert behind the fade clears them and empties the fuel; the battle music goes on.
        Until(() => wave.All(w => w == null), 4f);
        // The revert empties the fuel to 0% and brings the player back to life, while the battle
        // music keeps playing.
        Assert.Equal("0%", button.transform.Find("FuelText").GetComponent<tk2dTextMesh>().text);
        Assert.Equal("battle", SoundManager.instance.backgroundAudio.clip.name);
        Assert.NotEqual(PlayerControl.playerState.Death, player.state);
    }
}

using System.Globalization;
using UnityEngine;
using Xunit;
using GameAction = global::Action;
using static Arrange;

/// <summary>G3-G9 played in the host's levels through the HUD: water, items and the inventory, both
/// jetpacks, the drill and the cracks, the lamp, boxes; and the rules they rest on (slot placement,
/// the super jetpack's jump count).</summary>
public class ItemTests
{
    /// <summary>A dry pool from x to x + width on the ground that floods to the given height.</summary>
    private static Water Pool(float x, float width, float height)
    {
        GameObject go = Node("Water", x, 0f);
        go.layer = LayerMask.NameToLayer("Water");
        Child<AudioSource>(go.transform, "AudioSource");
        Water water = go.AddComponent<Water>();
        Box(go, width, 0f, true);
        Tags(water, "Player");
        Set(water, "_density", 2f);
        Set(water, "_resistance", 0.75f);
        Set(water, "_floodDuration", 2f);
        Set(water, "_oozeDuration", 2f);
        Set(water, "_waterSplashClip", new AudioClip("splash", 0.5f));
        tk2dSprite mask = Child<tk2dSprite>(go.transform, "Mask");
        mask.scale = new Vector3(width, height, 1f);
        mask.transform.localScale = new Vector3(1f, 0f, 1f);
        Child<tk2dClippedSprite>(go.transform, "Background").scale = new Vector3(width, height, 1f);
        Transform particles = Child(go.transform, "Particles").transform;
        Child(Child(particles, "Bubble").transform, "Bubble").SetActive(false);
        Child(Child(particles, "Splash").transform, "Splash").SetActive(false);
        Child(particles, "StaticBubble");
        Child<BoxCollider>(particles, "CollisionCollider3D");
        return water;
    }

    [Fact]
    public void G3_WaterFloatsThePlayerSlowsItLetsItJumpOutAndSinkAndFloodsAndDrains()
    {
        PlayerControl player = StartLevel(2);
        Transform p = player.transform;
        Water water = null;
        Engine.Build(() =>
        {
            water = Pool(2f, 14f, 3f);
            Action(Trigger<EventTrigger>("Flood", 4f, 1f), Call(water, "StartFlood", "0"));
            Action(Trigger<EventTrigger>("Ooze", 10f, 1f), Call(water, "StartOoze", "0"));
        });
        // Into the dry pool onto the flood trigger: the water rises and lifts the player off the bottom.
        TestGame.Do("hold " + Right + " 1");
        TestGame.Run(2.5f);
        Assert.Equal(1f, water.transform.Find("Mask").localScale.y);
        Assert.False(player.IsGrounded);
        Assert.InRange(p.position.y, 2f, 3f);
        float x = p.position.x;
        TestGame.Do("hold " + Right + " 0.5");
        float swim = p.position.x - x;

        // B jumps from the water until the feet are clear of the surface (3 high).
        TestGame.Do("tap " + B);
        Assert.True(Peak(1f, p) > 3f + StandY);
        // Holding A pushes the player down to the bottom; let go, it floats up again.
        TestGame.Do("hold " + A + " 2");
        Assert.Equal(StandY, p.position.y, 1);
        TestGame.Run(2f);
        Assert.InRange(p.position.y, 2f, 3f);

        // On to the ooze trigger: the water drains and the player stands on the bottom, running faster.
        TestGame.Do("hold " + Right + " 1");
        TestGame.Run(2.5f);
        Assert.Equal(0f, water.transform.Find("Mask").localScale.y);
        Assert.True(player.IsGrounded);
        Assert.Equal(StandY, p.position.y, 1);
        x = p.position.x;
        TestGame.Do("hold " + Right + " 0.5");
        Assert.True(p.position.x - x > swim + 0.15f);

        // A flood started 1.5 s into its 2, that time saved where the decimal mark is a comma.
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        string elapsed = DelegateParameter.SerializeFloatValue(1.5f);
        CultureInfo.CurrentCulture = culture;
        Engine.Build(() => Action(Trigger<EventTrigger>("Flood", p.position.x, 1f), Call(water, "StartFlood", elapsed)));
        TestGame.Run(0.1f);
        Assert.InRange(water.transform.Find("Mask").localScale.y, 0.5f, 0.95f);
    }

    [Fact]
    public void G4_ItemsArePickedUpByAOrOnTouchPlacedInTheirSlotsSelectedDroppedAndRemoved()
    {
        PlayerControl player = StartLevel(2);
        InventoryThing jetpack = player.Inventory[0], card = null, super = null, box = null;
        Engine.Build(() =>
        {
            card = Thing(InventoryType.BlueCard, 0f);
            super = Thing(InventoryType.SuperJetPack, 3f);
            super.autoСollect = true;
        });
        TestGame.Run(0.1f);
        // A picks up the card under the player; cards fill the inventory from the right.
        TestGame.Do("tap " + A);
        Assert.Same(card, player.Inventory[4]);
        Assert.False(card.gameObject.activeSelf);
        Assert.Equal("item_card_blue", HostGame.Find(Slot + "5/Icon").GetComponent<tk2dSprite>().CurrentSprite.name);
        // The super jetpack is collected by walking into it and replaces the jetpack in slot 0.
        TestGame.Do("hold " + Right + " 1");
        Assert.Same(super, player.Inventory[0]);
        Assert.Same(super, player.relatedItem);
        Assert.False(jetpack.gameObject.activeSelf);
        Assert.Null(player.Inventory[1]);
        // Its slot takes it off the back and puts it on again.
        Transform back = player.transform.Find("AnimatedSprite/jetpack");
        TestGame.Do("tap " + Slot + "1");
        Assert.Null(player.relatedItem);
        Assert.False(back.gameObject.activeSelf);
        TestGame.Do("tap " + Slot + "1");
        Assert.Same(super, player.relatedItem);
        Assert.True(back.gameObject.activeSelf);

        // A box is picked up, dropped by its slot where the player stands, and picked up again.
        float x = player.transform.position.x;
        Engine.Build(() => box = Thing(InventoryType.FixedBox, x + 0.8f));
        TestGame.Run(0.1f);
        TestGame.Do("tap " + A);
        Assert.Same(box, player.Inventory[1]);
        Assert.False(box.gameObject.activeSelf);
        TestGame.Do("tap " + Slot + "2");
        TestGame.Run(0.5f);
        Assert.Null(player.Inventory[1]);
        Assert.True(box.gameObject.activeSelf);
        Assert.Null(box.transform.parent);
        Assert.Equal(x, box.transform.position.x, 1);
        Assert.Equal(0.5f, box.transform.position.y, 1);
        TestGame.Do("tap " + A);
        Assert.Same(box, player.Inventory[1]);

        // A RemoveInventoryThing action takes the super jetpack away for good; the box moves up to slot 0,
        // the card stays at the right end.
        Engine.Build(() =>
        {
            EventTrigger trigger = Trigger<EventTrigger>("Remove", x + 2f, 1f);
            RemoveInventoryThing remove = Set(trigger.gameObject.AddComponent<RemoveInventoryThing>(), "_type", InventoryType.SuperJetPack);
            Action(trigger, Arrange.Call(remove, "Do"));
        });
        TestGame.Do("hold " + Right + " 0.5");
        Assert.Equal(new[] { box, null, null, null, card }, player.Inventory);
        Assert.False(super.gameObject.activeSelf);
        Assert.Null(player.relatedItem);
        Assert.False(back.gameObject.activeSelf);
    }

    [Fact]
    public void G5_TheJetpackSlowsTheFallWhileBIsHeld()
    {
        PlayerControl player = StartLevel(2);
        // B jumps and, held on the way down, the jetpack brakes the fall to a hover.
        TestGame.Do("hold " + B + " 0.9");
        Assert.False(player.IsGrounded);
        Assert.InRange(player.yVelocity, -2.5f, -0.2f);
        Assert.True(player.Inventory[0].transform.Find("JetPackParticles").GetComponent<ParticleSystem>().enableEmission);
        TestGame.Run(1f);
        Assert.True(player.IsGrounded);
    }

    [Fact]
    public void G6_TheSuperJetpackBoostsAirTapsAtEveryFramePhaseUpToMaxJumpCountUntilLanding()
    {
        PlayerControl player = StartLevel(5);
        int max = Assert.IsType<SuperJetpack>(player.relatedItem).MaxJumpCount;
        for (int phase = 0; phase < 6; phase++)
        {
            TestGame.Do("tap " + B);
            TestGame.Run(0.1f + phase / 60f);
            // The ground jump's count is reset while the feet still touch, so the first air tap
            // counts 1 and each further one, up to MaxJumpCount, boosts.
            for (int tap = 1; tap <= (phase == 0 ? max + 1 : 2); tap++)
            {
                float before = player.yVelocity;
                TestGame.Do("tap " + B);
                TestGame.Run(0.05f);
                Assert.True((player.yVelocity > before + 5f) == (tap > 1 && tap <= max), "phase " + phase + ", tap " + tap);
                TestGame.Run(0.25f);
            }
            // Landing starts the count again.
            for (int i = 0; i < 100 && !player.IsGrounded; i++) TestGame.Run(0.1f);
            TestGame.Run(0.1f);
        }
    }

    [Fact]
    public void G7_TheDrillBreaksADrillCrackAStepCrackCrumblesUnderfootABulletCrackFallsToTurretHits()
    {
        PlayerControl player = StartLevel(2);
        Transform p = player.transform;
        DrillCrack step = null, drill = null;
        BulletCrack wall = null;
        Engine.Build(() =>
        {
            Thing(InventoryType.Drill, 0f);
            step = Crack<StepCrack>(3f);
            drill = Crack<DrillCrack>(7f);
        });
        TestGame.Run(0.1f);
        TestGame.Do("tap " + A);
        Assert.IsType<Drill>(player.relatedItem);
        tk2dSprite sprite = step.transform.Find("Sprite").GetComponent<tk2dSprite>();
        Assert.Equal("block_beton_0", sprite.CurrentSprite.name);

        // Onto the step crack: it crumbles under the player, who drops to the ground.
        TestGame.Do("tap " + B, "hold " + Right + " 0.4");
        TestGame.Run(1.5f);
        Assert.False(sprite.renderer.enabled);
        Assert.Equal(StandY, p.position.y, 1);

        // Onto the drill crack: drilling breaks it and the player drops to the ground.
        TestGame.Do("hold " + Right + " 0.5", "tap " + B, "hold " + Right + " 0.4");
        TestGame.Run(0.3f);
        Assert.Equal(1f + StandY, p.position.y, 1);
        TestGame.Do("hold " + A + " 0.3");
        TestGame.Run(0.5f);
        Assert.False(drill.collider2D.enabled);
        Assert.Equal(StandY, p.position.y, 1);

        // Back in a turret: B fires at a bullet crack until its life of hits is spent and it falls.
        Engine.Build(() => wall = Wall(Turret(p.position.x - 3f, 3).transform.position.x + 8f));
        TestGame.Do("hold " + Left + " 0.6", "tap " + A);
        Assert.False(player.transform.Find("AnimatedSprite").renderer.enabled);
        TestGame.Do("hold " + B + " 0.5");
        Assert.True(wall.collider2D.enabled);
        TestGame.Do("hold " + B + " 0.5");
        TestGame.Run(1f);
        Assert.False(wall.collider2D.enabled);
        Assert.False(wall.transform.Find("Sprite").renderer.enabled);
    }

    /// <summary>A bullet crack 1 wide and 3 high on the ground at x, with its life of 3 hits.</summary>
    private static BulletCrack Wall(float x)
    {
        GameObject go = Node("BulletCrack", x, 1.5f);
        go.tag = "BulletCrack";
        go.layer = LayerMask.NameToLayer("Ground");
        go.AddComponent<AudioSource>();
        Child<tk2dSprite>(go.transform, "Sprite");
        Box(go, 1f, 3f, false);
        BulletCrack crack = go.AddComponent<BulletCrack>();
        Set(crack, "crackClips", new[] { new AudioClip("crack", 0.5f) });
        Set(crack, "crackParticlesPrefab", Engine.NewAsset("CrackParticles").AddComponent<ParticleSystem>());
        return crack;
    }

    /// <summary>A crack block 2 wide and 1 high on the ground at x; a StepCrack's solid part is its
    /// Collider child, the root a trigger over it that feels the player's step.</summary>
    private static T Crack<T>(float x) where T : DrillCrack
    {
        GameObject go = Node(typeof(T).Name, x, 0.5f);
        go.AddComponent<AudioSource>();
        Child<tk2dSprite>(go.transform, "Sprite");
        if (typeof(T) == typeof(StepCrack))
        {
            go.layer = LayerMask.NameToLayer("Ignore Raycast");
            Box(go, 2f, 1.4f, true);
            Box(Child(go.transform, "Collider"), 2f, 1f, false).gameObject.layer = LayerMask.NameToLayer("Ground");
        }
        else
        {
            go.tag = "DrillCrack";
            go.layer = LayerMask.NameToLayer("Ground");
            Box(go, 2f, 1f, false);
        }
        T crack = go.AddComponent<T>();
        Set(crack, "crackClips", new[] { new AudioClip("crack", 0.5f) });
        Set(crack, "crackParticlesUp", Child(go.transform, "Up"));
        Set(crack, "crackParticlesDown", Child(go.transform, "Down"));
        crack.transform.Find("Up").gameObject.SetActive(false);
        return crack;
    }

    [Fact]
    public void G8_TheLampsLightFollowsThePlayerGoesOutAtDeathAndIsOnAgainAfterTheRevert()
    {
        PlayerControl player = StartLevel(2);
        Transform p = player.transform;
        InventoryThing lamp = null;
        Engine.Build(() => lamp = Thing(InventoryType.Lamp, 0f));
        TestGame.Run(0.1f);
        TestGame.Do("tap " + A, "tap " + Slot + "2");
        GameObject light = lamp.transform.Find("OnPlayer").gameObject;
        Assert.True(light.activeInHierarchy);
        // Its slot puts it out and lights it again.
        TestGame.Do("tap " + Slot + "2");
        Assert.False(light.activeInHierarchy);
        TestGame.Do("tap " + Slot + "2");
        Assert.True(light.activeInHierarchy);

        Engine.Build(() => CheckPoint(4f));
        TestGame.Do("hold " + Right + " 1");
        Assert.Equal(p.position.x, light.transform.position.x, 0);
        Engine.Build(() => Trigger<PlayerDeathTrigger>("Spikes", p.position.x + 2f, 1f));
        TestGame.Do("hold " + Right + " 0.5");
        Assert.Equal(PlayerControl.playerState.Death, player.state);
        Assert.False(light.activeInHierarchy);
        TestGame.Run(3.5f);
        Assert.InRange(p.position.x, 3f, 5f);
        Assert.True(light.activeInHierarchy);
        Assert.Equal(p.position.x, light.transform.position.x, 0);
    }

    [Fact]
    public void G9_APushedPhysicObjectAndATakenBoxAreBackInTheirCheckpointPlacesAfterADeath()
    {
        PlayerControl player = StartLevel(2);
        InventoryThing box = null;
        GameObject crate = null;
        Engine.Build(() =>
        {
            CheckPoint(2f);
            box = Thing(InventoryType.FixedBox, 4f);
            crate = Node("Crate", 7f, 0.5f);
            crate.AddComponent<Rigidbody2D>();
            Box(crate, 1f, 1f, false);
            crate.AddComponent<PhysicObject>();
            Trigger<PlayerDeathTrigger>("Spikes", 13f, 1f);
        });
        TestGame.Do("hold " + Right + " 0.8", "tap " + A);
        Assert.Same(box, player.Inventory[1]);
        TestGame.Do("hold " + Right + " 2");
        Assert.Equal(PlayerControl.playerState.Death, player.state);
        Assert.True(crate.transform.position.x > 10f);

        TestGame.Run(3.5f);
        Assert.Null(player.Inventory[1]);
        Assert.True(box.gameObject.activeSelf);
        Assert.Null(box.transform.parent);
        Assert.Equal(4f, box.transform.position.x, 1);
        Assert.Equal(7f, crate.transform.position.x, 1);
        // The box can be taken again.
        TestGame.Do("hold " + Right + " 0.5", "tap " + A);
        Assert.Same(box, player.Inventory[1]);
    }

    [Fact]
    public void InventoryFillsLeftItemsFromTheFrontCardsFromTheBackPutsAJetpackFirstAndRefusesWhenFull()
    {
        PlayerControl player = StartLevel(2);
        InventoryThing jetpack = player.Inventory[0];
        InventoryThing[] things = null;
        Engine.Build(() => things = new[]
        {
            Thing(InventoryType.BlueCard, 20f), Thing(InventoryType.Lamp, 20f), Thing(InventoryType.RedCard, 20f),
            Thing(InventoryType.SuperJetPack, 20f), Thing(InventoryType.Drill, 20f), Thing(InventoryType.FixedBox, 20f)
        });
        InventoryThing blue = things[0], lamp = things[1], red = things[2], super = things[3], drill = things[4], box = things[5];
        foreach (InventoryThing thing in new[] { blue, lamp, red }) Assert.True(player.AddThingToInventory(thing));
        Assert.Equal(new[] { jetpack, lamp, null, red, blue }, player.Inventory);

        // With no jetpack left in front, a new one takes the first free slot and is then swapped to the front.
        player.HardRemoveThing(0);
        Assert.Equal(new[] { lamp, null, null, red, blue }, player.Inventory);
        Assert.True(player.AddThingToInventory(super));
        Assert.True(player.AddThingToInventory(drill));
        Assert.Equal(new[] { super, lamp, drill, red, blue }, player.Inventory);
        Assert.False(player.AddThingToInventory(box));
        Assert.True(box.canPickup);
    }

    /// <summary>An item of the host's InventoryFactory lying on the ground at x.</summary>
    private static InventoryThing Thing(InventoryType type, float x)
    {
        return InventoryFactory.instance.InstantiateThing(type, new Vector3(x, 0.5f, 0f));
    }

    /// <summary>The highest the transform gets over the next seconds.</summary>
    private static float Peak(float seconds, Transform t)
    {
        float top = t.position.y;
        for (float s = 0f; s < seconds; s += 0.05f)
        {
            TestGame.Run(0.05f);
            top = Mathf.Max(top, t.position.y);
        }
        return top;
    }

    /// <summary>The trigger runs the action when the player enters.</summary>
    private static void Action(EventTrigger trigger, GameAction action)
    {
        Set(trigger, "_triggerType", EventTrigger.TriggerTypeEnum.Enter);
        Set(trigger, "_actions", new[] { action });
    }

    /// <summary>An EventTrigger action calling method on target with one Float argument.</summary>
    private static GameAction Call(MonoBehaviour target, string method, string value)
    {
        GameAction action = Arrange.Call(target, method);
        action.parameters.Add(new DelegateParameter { type = DelegateParameter.DelegateParameterTypeEnum.Float, serializedValue = value });
        return action;
    }
}

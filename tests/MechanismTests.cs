using System.Linq;
using UnityEngine;
using Xunit;
using GameAction = global::Action;
using static Arrange;

/// <summary>G10-G18 played in the host's scene 2 through the HUD: key card readers, doors, buttons,
/// computers, lifts, the trolley, teleporters, the turret and crumbling floors, each built as a
/// designer would place it from the game's own components, and the rules they rest on.</summary>
public class MechanismTests
{
    private static readonly int Ground = LayerMask.NameToLayer("Ground");
    private static readonly int IgnoreRaycast = LayerMask.NameToLayer("Ignore Raycast");

    private static float X(PlayerControl player)
    {
        return player.transform.position.x;
    }

    private static AudioClip Clip(string name)
    {
        return new AudioClip(name, 0.3f);
    }

    /// <summary>A solid w x h child on Ground at local (0, y).</summary>
    private static GameObject Solid(Transform parent, string name, float w, float h, float y = 0f)
    {
        GameObject go = Child(parent, name, 0f, y);
        go.layer = Ground;
        Box(go, w, h, false);
        return go;
    }

    /// <summary>A Door at x: its Sprite a solid slab 1 x 4 standing on the ground, and its sound.</summary>
    private static Door Door(float x)
    {
        GameObject go = Node("Door", x, 2f);
        GameObject sprite = Solid(go.transform, "Sprite", 1f, 1f);
        sprite.transform.localScale = new Vector3(1f, 4f, 1f);
        sprite.AddComponent<tk2dStaticSpriteBatcher>();
        Child<AudioSource>(go.transform, "AudioSource");
        return go.AddComponent<Door>();
    }

    private static float DoorY(Component door, string child)
    {
        return door.transform.Find(child).localPosition.y;
    }

    /// <summary>A trigger at x whose EventTrigger runs the action when the player enters.</summary>
    private static void OnEnter(string name, float x, GameAction action)
    {
        EventTrigger trigger = Trigger<EventTrigger>(name, x, 1f);
        Set(trigger, "_triggerType", EventTrigger.TriggerTypeEnum.Enter);
        Set(trigger, "_actions", new[] { action });
    }

    /// <summary>An inactive object and, on host, an ActivateObject that shows it; returns its Do.</summary>
    private static GameAction Shows(GameObject host, out GameObject marker)
    {
        marker = new GameObject("Marker");
        marker.SetActive(false);
        ActivateObject activate = host.AddComponent<ActivateObject>();
        Set(activate, "_gameObject", marker);
        Set(activate, "_activate", true);
        return Call(activate, "Do");
    }

    /// <summary>An item from the host's InventoryFactory where the player stands, a physics step
    /// before the player looks for it.</summary>
    private static void ItemAt(PlayerControl player, InventoryType type)
    {
        Engine.Build(() => InventoryFactory.instance.InstantiateThing(type, player.transform.position));
        TestGame.Run(0.05f);
    }

    private static string SpriteName(Component go)
    {
        return go.GetComponent<tk2dSprite>().CurrentSprite.name;
    }

    // ----- G10 -----

    private static CardIndicator Reader(float x, Door door, bool returnKey)
    {
        CardIndicator reader = Trigger<CardIndicator>("CardIndicator", x, 2f);
        GameObject card = Child(reader.transform, "CardSprite");
        card.AddComponent<tk2dSprite>();
        card.AddComponent<tk2dSpriteAnimator>();
        Child<AudioSource>(reader.transform, "AudioSource");
        Set(reader, "door", door);
        Set(reader, "key", InventoryType.BlueCard);
        Set(reader, "returnKey", returnKey);
        Set(reader, "keyMissedLanguageKey", "NO_BLUE_CARD");
        Set(reader, "doorLockedClip", Clip("door_locked"));
        return Set(reader, "doorOpenedClip", Clip("door_opened"));
    }

    [Fact]
    public void G10_CardReaderOpensItsDoorOnlyForTheCardAndKeepsTheCardUnlessNotReturned()
    {
        PlayerControl player = StartLevel(2);
        Door door1 = null, door2 = null;
        CardIndicator reader1 = null;
        Engine.Build(() =>
        {
            door1 = Door(7f);
            reader1 = Reader(4f, door1, true);
            door2 = Door(13f);
            Reader(10f, door2, false);
        });

        // No card: the door stays shut, and a second A within the cooldown shows no second message.
        TestGame.Do("hold " + Right + " 0.8", "tap " + A, "tap " + A);
        Assert.False(door1.DoorIsOpened());
        Assert.Equal(1, Engine.Live<tk2dTextMesh>().Count(m => m.text == "NO_BLUE_CARD" && m.gameObject.activeSelf));
        TestGame.Do("hold " + Right + " 1");
        Assert.InRange(X(player), 5.5f, 6.2f);

        // Picked up by the door, the card opens it at the reader and stays in the inventory.
        ItemAt(player, InventoryType.BlueCard);
        TestGame.Do("tap " + A, "hold " + Left + " 0.4", "tap " + A);
        Assert.True(door1.DoorIsOpened());
        Assert.Equal("icon_ok", SpriteName(reader1.transform.Find("CardSprite")));
        TestGame.Do("hold " + Right + " 1.5");
        Assert.InRange(X(player), 11f, 12.2f);
        Assert.True(player.HasThing(InventoryType.BlueCard));

        // The second reader does not return the card.
        TestGame.Do("hold " + Left + " 0.3", "tap " + A);
        Assert.True(door2.DoorIsOpened());
        Assert.False(player.HasThing(InventoryType.BlueCard));
    }

    // ----- G11 -----

    [Fact]
    public void G11_DoorOpenedAndShutByTriggerActionsIsShutAgainByARevert()
    {
        PlayerControl player = StartLevel(2);
        Door door = null;
        Engine.Build(() =>
        {
            door = Door(6f);
            OnEnter("Opener", 3f, Call(door, "OpenDoor"));
            OnEnter("Closer", 9f, Call(door, "CloseDoor"));
        });
        TestGame.Run(0.1f);
        LevelLogic.instance.SaveCheckpoint();

        TestGame.Do("hold " + Right + " 1.5");
        Assert.True(door.DoorIsOpened());
        Assert.Equal(3f, DoorY(door, "Sprite"), 2);
        Assert.InRange(X(player), 6.6f, 8f);

        // Back to the checkpoint, saved while it was shut.
        LevelLogic.instance.LoadCheckPointWithFade();
        TestGame.Run(2.5f);
        Assert.False(door.DoorIsOpened());
        Assert.Equal(0f, DoorY(door, "Sprite"), 2);

        // Through it again and on to the closer: it shuts behind the player.
        TestGame.Do("hold " + Right + " 2.2");
        Assert.True(X(player) > 9f);
        TestGame.Run(0.4f);
        Assert.False(door.DoorIsOpened());
        Assert.Equal(0f, DoorY(door, "Sprite"), 2);
    }

    /// <summary>A FloorButton plate at x on the ground, its collider on Ignore Raycast, outside its own mask.</summary>
    private static FloorButton Plate(float x)
    {
        GameObject go = Node("FloorButton", x, 0.25f);
        go.layer = IgnoreRaycast;
        Box(go, 1.5f, 0.5f, true);
        Child<tk2dSprite>(go.transform, "ButtonSprite");
        return go.AddComponent<FloorButton>();
    }

    [Fact]
    public void G11_DoorWithButtonOpensUnderThePlayerOrADroppedBoxAndDoorWithTriggerOnEntry()
    {
        PlayerControl player = StartLevel(2);
        DoorWithButton door = null;
        DoorWithTrigger entry = null;
        Engine.Build(() =>
        {
            GameObject go = Node("DoorWithButton", 8f, 2f);
            go.AddComponent<AudioSource>();
            Solid(go.transform, "Door", 1f, 4f);
            door = go.AddComponent<DoorWithButton>();
            door.myButton = Plate(4f);

            entry = Trigger<DoorWithTrigger>("DoorWithTrigger", -5f, 4f);
            entry.gameObject.AddComponent<AudioSource>();
            Solid(entry.transform, "Door", 1f, 3f);
        });
        // The ground under the plate does not press it; the player on it does, until stepping off.
        TestGame.Run(0.1f);
        Assert.False(door.DoorIsOpened());
        TestGame.Do("hold " + Right + " 0.8");
        Assert.True(door.DoorIsOpened());
        TestGame.Do("hold " + Right + " 0.4");
        Assert.False(door.DoorIsOpened());
        TestGame.Run(0.4f);
        Assert.Equal(0f, DoorY(door, "Door"), 2);

        // A box dropped on the plate keeps the door open alone, until picked up again.
        ItemAt(player, InventoryType.FixedBox);
        TestGame.Do("tap " + A, "hold " + Left + " 0.4", "tap " + Slot + "2", "hold " + Right + " 0.4");
        TestGame.Run(0.5f);
        Assert.True(door.DoorIsOpened());
        Assert.Equal(3f, DoorY(door, "Door"), 2);
        TestGame.Do("hold " + Left + " 0.4", "tap " + A, "hold " + Left + " 0.6");
        Assert.Equal(InventoryType.FixedBox, player.Inventory[1].itemType);
        Assert.False(door.DoorIsOpened());

        // Walking into the DoorWithTrigger's zone lifts its door out of the way.
        TestGame.Do("hold " + Left + " 1.5");
        Assert.True(entry.DoorIsOpened());
        Assert.True(X(player) < -5.5f);
    }

    // ----- G12 -----

    [Fact]
    public void G12_ButtonRunsItsActionsAsThePlayerStepsOnAndOffAndAFloorButtonLightsUnderThePlayer()
    {
        PlayerControl player = StartLevel(2);
        Button button = null;
        FloorButton plate = null;
        GameObject clicked = null, down = null, up = null;
        Engine.Build(() =>
        {
            button = Trigger<Button>("Button", 4f, 1f);
            Child<tk2dSprite>(button.transform, "ButtonSprite");
            Set(button, "_onClick", new[] { Shows(button.gameObject, out clicked) });
            Set(button, "_onDown", new[] { Shows(button.gameObject, out down) });
            Set(button, "_onUp", new[] { Shows(button.gameObject, out up) });
            plate = Plate(8f);
        });

        TestGame.Do("hold " + Right + " 0.8");
        Assert.True(clicked.activeSelf);
        Assert.True(down.activeSelf);
        Assert.False(up.activeSelf);
        Assert.Equal("item_button_on", SpriteName(button.transform.Find("ButtonSprite")));
        TestGame.Do("hold " + Right + " 0.8");
        Assert.True(up.activeSelf);
        Assert.Equal("item_button_off", SpriteName(button.transform.Find("ButtonSprite")));

        Assert.InRange(X(player), 7.5f, 8.5f);
        Assert.Equal("item_button_on", SpriteName(plate.transform.Find("ButtonSprite")));
        TestGame.Do("hold " + Right + " 0.5");
        Assert.Equal("item_button_off", SpriteName(plate.transform.Find("ButtonSprite")));
    }

    // ----- G13 -----

    [Fact]
    public void G13_ComputerRunsItsActionsOnAOnlyWhenItsConditionHoldsAndThenTurnsOff()
    {
        PlayerControl player = StartLevel(2);
        Computer computer = null;
        GameObject done = null;
        Engine.Build(() =>
        {
            computer = Trigger<Computer>("Computer", 4f, 2f);
            Child<tk2dSprite>(computer.transform, "Sprite");
            Child<AudioSource>(computer.transform, "AudioSource");
            PlayerHasItemCondition hasLamp = computer.gameObject.AddComponent<PlayerHasItemCondition>();
            hasLamp.thingType = InventoryType.Lamp;
            Set(computer, "_condtions", new[] { new Condition { type = DelegateType.Method, target = hasLamp, method = "IsTrue" } });
            Set(computer, "_actions", new[] { Shows(computer.gameObject, out done) });
            InventoryFactory.instance.InstantiateThing(InventoryType.Lamp, new Vector3(7f, StandY, 0f));
        });
        UI_HighlightButton buttonA = UI_Manager.instance.uiHUD.ButtonA;

        TestGame.Do("hold " + Right + " 0.8", "tap " + A);
        Assert.False(buttonA.HighlightEnabled);
        Assert.False(done.activeSelf);
        Assert.True(computer.triggerEnabled);

        // With the lamp picked up the condition holds: A lights, and A runs the actions once.
        TestGame.Do("hold " + Right + " 0.6", "tap " + A, "hold " + Left + " 0.6");
        Assert.Equal(InventoryType.Lamp, player.Inventory[1].itemType);
        Assert.True(buttonA.HighlightEnabled);
        TestGame.Do("tap " + A);
        Assert.True(done.activeSelf);
        Assert.False(computer.triggerEnabled);
        Assert.Equal("comp_off", SpriteName(computer.transform.Find("Sprite")));
        done.SetActive(false);
        TestGame.Do("tap " + A);
        Assert.False(done.activeSelf);
    }

    // ----- G14 -----

    /// <summary>A lift at its level 0: a 2 wide platform whose top is the level's height, a rider
    /// trigger 1 high above it (lower than a jump), particles and sounds.</summary>
    private static T Lift<T>(float x, params (float y, LiftLevelType type)[] levels) where T : Lift
    {
        GameObject go = Node(typeof(T).Name, x, levels[0].y);
        go.layer = IgnoreRaycast;
        Box(go, 2f, 1f, true).center = new Vector2(0f, 0.5f);
        Solid(go.transform, "Platform", 2f, 0.4f, -0.2f);
        Child<ParticleSystem>(go.transform, "LiftParticles").gameObject.SetActive(false);
        Child<ParticleSystem>(go.transform, "FallParticlesUp").gameObject.SetActive(false);
        Child<AudioSource>(go.transform, "AudioSource");
        Child<AudioSource>(go.transform, "AudioSourceFall");
        T lift = go.AddComponent<T>();
        Tags(lift, "Player");
        Set(lift, "_speed", 4f);
        return Set(lift, "_levels", levels.Select((l, i) => new Lift.LiftLevel
        {
            transform = Node("Level" + i, x, l.y).transform,
            levelType = l.type
        }).ToArray());
    }

    [Fact]
    public void G14_LiftSkipsWaitsBrokenUntilJumpedOnFallsAndStopsForGoodAtABlockedLevel()
    {
        PlayerControl player = StartLevel(2);
        Lift lift = null;
        CyclicLift cyclic = null;
        Engine.Build(() =>
        {
            lift = Lift<Lift>(4f, (0f, LiftLevelType.Normal), (2f, LiftLevelType.Skip), (4f, LiftLevelType.Break),
                (6f, LiftLevelType.Fall), (0f, LiftLevelType.Blocked));
            cyclic = Lift<CyclicLift>(20f, (0f, LiftLevelType.Normal), (2f, LiftLevelType.Normal));
            Set(cyclic.gameObject.AddComponent<EventStart>(), "_actions", new[] { Call(cyclic, "DoUpDown") });
        });
        Transform l = lift.transform;

        // On the lift, A takes it up past the Skip level to the Break level, where A does nothing.
        TestGame.Do("hold " + Right + " 0.8", "tap " + A);
        TestGame.Run(1.5f);
        Assert.Equal(2, lift.LevelIndex);
        Assert.Equal(4f, l.position.y, 2);
        Assert.Equal(4.8f, player.transform.position.y, 1);
        TestGame.Do("tap " + A);
        TestGame.Run(0.5f);
        Assert.Equal(4f, l.position.y, 2);

        // Three landings from above repair it and it goes on up.
        TestGame.Do("tap " + B);
        TestGame.Run(1.2f);
        Assert.Equal(3.95f, l.position.y, 2);
        TestGame.Do("tap " + B);
        TestGame.Run(1.2f);
        TestGame.Do("tap " + B);
        TestGame.Run(1.5f);
        Assert.Equal(3, lift.LevelIndex);
        Assert.Equal(6f, l.position.y, 2);

        // Leaving the Fall level it falls, to a Blocked level that drops the rider and turns it off.
        TestGame.Do("tap " + A);
        TestGame.Run(0.5f);
        Assert.True(lift.LiftFalling);
        Assert.Null(player.transform.parent);
        TestGame.Run(2f);
        Assert.Equal(0f, l.position.y, 2);
        Assert.Equal(StandY, player.transform.position.y, 1);
        Assert.False(lift.CanMove());
        TestGame.Do("tap " + A);
        TestGame.Run(0.5f);
        Assert.Equal(0f, l.position.y, 2);

        // The cyclic lift only goes up, jumping back to its level 0 at the top: a trip each 0.5 s.
        int wraps = 0;
        float last = cyclic.transform.position.y;
        for (int i = 0; i < 90; i++)
        {
            TestGame.Run(1f / 60f);
            float y = cyclic.transform.position.y;
            Assert.InRange(y, 0f, 2f);
            if (y < last - 1f) wraps++;
            last = y;
        }
        Assert.Equal(3, wraps);

        // A lift reverted while it falls stops the fall's quake and sound with it.
        Lift high = null;
        Engine.Build(() => high = Lift<Lift>(30f, (20f, LiftLevelType.Normal), (0f, LiftLevelType.Normal)));
        TestGame.Run(0.1f);
        LevelLogic.instance.SaveCheckpoint();
        high.FallToNextLevel();
        LevelLogic.instance.LoadCheckPointWithFade();
        TestGame.Run(2.5f);
        Assert.Equal(20f, high.transform.position.y, 2);
        Assert.False(Camera.main.GetComponent<CameraShakeEffect>().isPlaying);
        Assert.False(high.transform.Find("AudioSourceFall").audio.isPlaying);
    }

    // ----- G15 -----

    [Fact]
    public void G15_TrolleyCarriesThePlayerAlongItsWaypointsReversesAndPutsThePlayerOffAtADeadEnd()
    {
        PlayerControl player = StartLevel(2);
        Trolley trolley = null;
        Transform seat = null;
        Engine.Build(() =>
        {
            Waypoint[] w = new[] { 4f, 10f, 16f }.Select(x => Node("Waypoint", x, StandY).AddComponent<Waypoint>()).ToArray();
            w[0].links = new[] { new Waypoint.Link { waypoint = w[1] } };
            w[1].links = new[] { new Waypoint.Link { waypoint = w[0] }, new Waypoint.Link { waypoint = w[2] } };
            GameObject cart = Node("Trolley", 4f, StandY);
            cart.layer = IgnoreRaycast;
            Box(cart, 2f, 1.6f, true);
            cart.AddComponent<Rigidbody2D>().isKinematic = true;
            Child<AudioSource>(cart.transform, "AudioSource");
            Child<ParticleSystem>(cart.transform, "StopParticlesLeft");
            Child<ParticleSystem>(cart.transform, "StopParticlesRight");
            seat = Child(cart.transform, "Seat").transform;
            trolley = cart.AddComponent<Trolley>();
            Tags(trolley, "Player");
            Set(trolley, "_start", w[0]);
            Set(trolley, "_current", w[0]);
            Set(trolley, "_speed", 4f);
            Set(trolley, "_enteredTransform", seat);
            Set(trolley, "_stopClip", Clip("trolley_stop"));
        });
        Transform cartT = trolley.transform;
        TestGame.Run(0.1f);
        LevelLogic.instance.SaveCheckpoint();

        // Walking in seats the player; the HUD then drives the cart, and the player rides along.
        TestGame.Do("hold " + Right + " 0.7");
        Assert.Same(seat, player.transform.parent);
        TestGame.Do("hold " + Right + " 0.5");
        float x1 = cartT.position.x;
        Assert.InRange(x1, 5.5f, 8f);
        Assert.Equal(x1, X(player), 1);
        TestGame.Do("hold " + Left + " 0.25");
        Assert.Equal(x1 - 1f, cartT.position.x, 1);

        // Back to the checkpoint, saved with the cart empty: the player is put off and walks in again.
        LevelLogic.instance.LoadCheckPointWithFade();
        TestGame.Run(2.5f);
        TestGame.Do("hold " + Right + " 0.7");
        Assert.Same(seat, player.transform.parent);

        // On past the middle waypoint to the end, where the player gets off and walks again.
        TestGame.Do("hold " + Right + " 4");
        Assert.Equal(16f, cartT.position.x, 2);
        Assert.Null(player.transform.parent);
        TestGame.Do("hold " + Right + " 0.4");
        Assert.True(X(player) > 17f);
        Assert.Equal(16f, cartT.position.x, 2);
    }

    // ----- G16 -----

    private static Teleporter Teleporter(float x, bool finishLevel = false)
    {
        Teleporter teleporter = Trigger<Teleporter>("Teleporter", x, 2f);
        AudioSource sound = teleporter.gameObject.AddComponent<AudioSource>();
        sound.clip = new AudioClip("teleport", 1.5f);
        Set(teleporter, "teleportClipSource", sound);
        Set(teleporter, "finishLevel", finishLevel);
        Child<ParticleSystem>(teleporter.transform, "TeleportParticles").gameObject.SetActive(false);
        Child(teleporter.transform, "SpawnPoint", 0f, -0.5f);
        return teleporter;
    }

    [Fact]
    public void G16_TeleporterPairTakesThePlayerBothWaysAndTheFinishTeleporterFinishesTheLevel()
    {
        PlayerControl player = StartLevel(2);
        Engine.Build(() =>
        {
            Teleporter a = Teleporter(4f), b = Teleporter(14f);
            a.link = b;
            b.link = a;
            Teleporter(-4f, true);
        });

        TestGame.Do("hold " + Right + " 0.7");
        TestGame.Run(3.2f);
        Assert.Equal(14f, X(player), 1);
        // Received inside the far one, the player must walk out and in again to go back.
        TestGame.Do("hold " + Right + " 0.5", "hold " + Left + " 0.5");
        TestGame.Run(3.2f);
        Assert.Equal(4f, X(player), 1);

        TestGame.Do("hold " + Left + " 1.6");
        TestGame.Run(2.5f);
        Assert.Equal(3, PlayerData.instance.currentLevel);
        Assert.False(HostGame.Find(Hud.TrimEnd('/')).gameObject.activeSelf);
    }

    // ----- G17 -----

    [Fact]
    public void G17_PlayerEntersTheTurretWithAAimsFiresWithBAndABulletBreaksACrack()
    {
        PlayerControl player = StartLevel(2);
        Transform body = null;
        GameObject bullet = null, target = null;
        Engine.Build(() =>
        {
            Turret turret = Turret(4f);
            body = turret.transform.Find("turret");
            bullet = turret.bulletsArray[0].gameObject;
            Set(turret, "servoClip1", Clip("servo1"));
            Set(turret, "servoClip2", Clip("servo2"));

            target = Node("BulletCrack", 11f, 3f);
            target.tag = "BulletCrack";
            target.layer = Ground;
            Box(target, 1f, 6f, false);
            Child<tk2dSprite>(target.transform, "Sprite");
            target.AddComponent<AudioSource>();
            BulletCrack crack = target.AddComponent<BulletCrack>();
            Set(crack, "_life", 1);
            Set(crack, "crackClips", new[] { Clip("crack") });
            Set(crack, "crackParticlesPrefab", Engine.NewAsset("CrackParticles").AddComponent<ParticleSystem>());
        });
        Renderer look = player.transform.Find("AnimatedSprite").GetComponent<MeshRenderer>();

        TestGame.Do("hold " + Right + " 0.7", "tap " + A);
        Assert.False(look.enabled);
        Assert.Equal(4f, X(player), 2);
        // Left turns the barrel (it faces right) up; the player stays put.
        TestGame.Do("hold " + Left + " 0.2");
        Assert.InRange(body.localRotation.eulerAngles.z, 15f, 25f);
        Assert.Equal(4f, X(player), 2);

        TestGame.Do("tap " + B);
        Assert.True(bullet.activeSelf);
        TestGame.Run(1f);
        Assert.False(bullet.activeSelf);
        Assert.False(target.GetComponent<BoxCollider2D>().enabled);
        Assert.False(target.transform.Find("Sprite").GetComponent<MeshRenderer>().enabled);

        TestGame.Do("tap " + A, "hold " + Right + " 0.5");
        Assert.True(look.enabled);
        Assert.True(X(player) > 5.5f);
    }

    // ----- G18 -----

    [Fact]
    public void G18_StepCrackCrumblesUnderThePlayerNotUnderABoxAndACrackTileCracksAsThePlayerPasses()
    {
        PlayerControl player = StartLevel(2);
        GameObject step = null, tileDust = null;
        CrackTile tile = null;
        InventoryThing box = null;
        Engine.Build(() =>
        {
            step = Node("StepCrack", 3.5f, 1.5f);
            step.layer = IgnoreRaycast;
            Box(step, 3f, 1f, true);
            step.AddComponent<AudioSource>();
            Child<tk2dSprite>(step.transform, "Sprite");
            Solid(step.transform, "Collider", 3f, 0.5f, -0.75f);
            StepCrack crack = step.AddComponent<StepCrack>();
            Set(crack, "crackClips", new[] { Clip("crack") });
            Set(crack, "crackParticlesUp", Child(step.transform, "ParticlesUp"));
            Set(crack, "crackParticlesDown", Child(step.transform, "ParticlesDown"));
            box = InventoryFactory.instance.InstantiateThing(InventoryType.FixedBox, new Vector3(4.5f, 3f, 0f));

            tile = Trigger<CrackTile>("CrackTile", 9f, 1f);
            tileDust = Child(tile.transform, "CrackParticles");
            tileDust.SetActive(false);
            Set(tile, "crackParticles", tileDust);
            Set(tile, "crackClips", new[] { Clip("crack") });
        });
        Collider2D floor = step.transform.Find("Collider").GetComponent<Collider2D>();

        // A box resting on the step leaves it whole; the player jumping onto it brings it down.
        TestGame.Run(1f);
        Assert.Equal(1.5f, box.transform.position.y, 1);
        Assert.True(floor.enabled);
        TestGame.Do("tap " + B, "hold " + Right + " 0.6");
        Assert.Equal(1.8f, player.transform.position.y, 1);
        TestGame.Run(1f);
        Assert.False(floor.enabled);
        Assert.False(step.transform.Find("Sprite").GetComponent<MeshRenderer>().enabled);
        Assert.Equal(StandY, player.transform.position.y, 1);
        Assert.Equal(0.5f, box.transform.position.y, 1);

        TestGame.Do("hold " + Right + " 1.5");
        Assert.False(tile.GetComponent<MeshRenderer>().enabled);
        Assert.True(tileDust.activeSelf);
    }
}

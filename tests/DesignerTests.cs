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
            Set(new GameObject("Start").AddComponent<EventStart>(), "_actions", new[] { Spawn("Started") });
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
        Assert.Equal(new[] { 1, 1, 0, 0 }, Counts("Entered", "FirstIn", "A", "LastOut"));
        Assert.False(wall.activeSelf);
        TestGame.Do("tap " + A);
        Assert.Equal(1, Count("A"));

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
        PlayerControl player = StartLevel(2);
        Lift lift = null;
        Engine.Build(() => lift = Lift());
        GameObject go = new GameObject("Conditions");
        PlayerHasItemCondition jetpack = Has(go, InventoryType.JetPack), drill = Has(go, InventoryType.Drill);
        LiftLevelCondition atTop = go.AddComponent<LiftLevelCondition>();
        atTop.lift = lift;
        atTop.requiredLevel = 1;

        Assert.True(jetpack.IsTrue());
        Assert.False(drill.IsTrue());
        Assert.True(Join(go, ConditionJoinType.AND).IsTrue());
        Assert.False(Join(go, ConditionJoinType.AND, jetpack, drill).IsTrue());
        Assert.True(Join(go, ConditionJoinType.AND, jetpack, Not(drill)).IsTrue());
        Assert.False(Join(go, ConditionJoinType.OR, drill, drill).IsTrue());
        Assert.True(Join(go, ConditionJoinType.OR, drill, jetpack).IsTrue());
        Assert.False(Join(go, ConditionJoinType.OR, Not(jetpack)).IsTrue());
        Assert.True(Join(go, ConditionJoinType.XOR, drill, jetpack).IsTrue());
        Assert.False(Join(go, ConditionJoinType.XOR, jetpack, jetpack).IsTrue());
        Assert.True(Join(go, ConditionJoinType.XOR, jetpack, jetpack, jetpack).IsTrue());

        Assert.False(atTop.IsTrue());
        lift.DoUpDown();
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
            PlayClipAction normal = go.AddComponent<PlayClipAction>(), once = go.AddComponent<PlayClipAction>();
            normal._clip = music;
            once._clip = bang;
            once.playType = PlayType.OneShot;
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
            On(Type.Enter, 5.5f, 1f, Call(go.AddComponent<AdoptPlayer>(), "DoApopt"),
                Call(Remove(go, InventoryType.Lamp, true), "Do"), Call(Remove(go, InventoryType.JetPack, true), "Do"));
            Set(Trigger<StartClipTrigger>("Theme", 7f, 1f), "_clip", theme);
        });
        TestGame.Run(0.1f);
        LevelLogic.instance.SaveCheckpoint();
        AudioSource background = SoundManager.instance.backgroundAudio;

        TestGame.Do("hold " + Right + " 0.9");
        Assert.True(door.activeSelf && bridge.activeSelf);
        Assert.False(a.activeSelf || b.activeSelf);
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
            layer = Set(Set(Trigger<ChangeLayerTrigger>("Layer", 4f, 4f), "_enter", 0), "_exit", 1);
            arrow = Trigger<HideLiftArrowScript>("Arrow", 4f, 4f);
            Child<tk2dSprite>(arrow.transform, "AnimatedSprite");
            Child<tk2dTextMesh>(arrow.transform, "TextMesh");
        });
        TestGame.Run(0.1f);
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
        TestGame.Run(1.1f);
        Assert.Null(arrow.transform.Find("AnimatedSprite"));
        Assert.Equal(0f, arrow.transform.Find("TextMesh").GetComponent<tk2dTextMesh>().color.a);
        Assert.False(arrow.collider2D.enabled);
        TestGame.Do("hold " + Right + " 1");
        Assert.Equal(1, layer.gameObject.layer);

        // The revert hides the rock again and re-arms the move.
        LevelLogic.instance.LoadCheckPointWithFade();
        TestGame.Run(2f);
        Assert.False(rock.activeSelf);
        TestGame.Do("hold " + Right + " 1");
        Assert.True(rock.activeSelf);
    }

    #region Helpers

    /// <summary>An EventTrigger at x, of the given type, running the actions.</summary>
    private static EventTrigger On(Type type, float x, float width, params GameAction[] actions)
    {
        EventTrigger trigger = Trigger<EventTrigger>(type + " at " + x, x, width);
        Set(trigger, "_triggerType", type);
        return Set(trigger, "_actions", actions);
    }

    /// <summary>An action spawning a marker whose clones Count finds.</summary>
    private static GameAction Spawn(string name)
    {
        return Call(Set(new GameObject(name).AddComponent<SpawnObject>(), "_prefab", Engine.NewAsset(name)), "DoSpawn");
    }

    private static Transform[] Clones(params string[] names)
    {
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
        GameObject go = Node(name, 4f, 5f);
        go.SetActive(false);
        return go;
    }

    private static RemoveInventoryThing Remove(GameObject go, InventoryType type, bool hard)
    {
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
        return new Condition { type = DelegateType.Method, target = condition, method = "IsTrue", negation = true };
    }

    /// <summary>A MethodCondition joining conditions (BaseConditions asked IsTrue, or Conditions as they are).</summary>
    private static MethodCondition Join(GameObject go, ConditionJoinType join, params object[] conditions)
    {
        Condition[] list = conditions.Select(c => c as Condition ??
            new Condition { type = DelegateType.Method, target = (BaseCondition)c, method = "IsTrue" }).ToArray();
        return Set(Set(go.AddComponent<MethodCondition>(), "_conditions", list), "_joinType", join);
    }

    /// <summary>A two-level lift away from the player, at level 0.</summary>
    private static Lift Lift()
    {
        GameObject go = Node("Lift", 20f, 0f);
        Lift lift = go.AddComponent<Lift>();
        foreach (string name in new[] { "LiftParticles", "FallParticlesUp" }) Child<ParticleSystem>(go.transform, name);
        foreach (string name in new[] { "AudioSource", "AudioSourceFall" }) Child<AudioSource>(go.transform, name);
        return Set(lift, "_levels", new[]
        {
            new Lift.LiftLevel { transform = Child(go.transform, "Level0").transform },
            new Lift.LiftLevel { transform = Child(go.transform, "Level1", 0f, 4f).transform }
        });
    }

    #endregion
}

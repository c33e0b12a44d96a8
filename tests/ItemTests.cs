using System.Collections.Generic;
using UnityEngine;
using Xunit;
using GameAction = global::Action;
using static Arrange;

/// <summary>G3-G9 played in the host's levels through the HUD: water, items and the inventory, both
/// jetpacks, the drill and the cracks, the lamp, boxes; and the rules they rest on (slot placement,
/// the super jetpack's jump count).</summary>
public class ItemTests
{
    /// <summary>Water from x to x + width on the ground, as deep as height times level (0..1).</summary>
    private static Water Pool(float x, float width, float height, float level)
    {
        GameObject go = Node("Water", x, 0f);
        go.layer = LayerMask.NameToLayer("Water");
        Child<AudioSource>(go.transform, "AudioSource");
        Water water = go.AddComponent<Water>();
        BoxCollider2D box = Box(go, width, height * level, true);
        box.center = box.size / 2f;
        Tags(water, "Player");
        Set(water, "_density", 2f);
        Set(water, "_resistance", 0.75f);
        Set(water, "_floodDuration", 2f);
        Set(water, "_oozeDuration", 2f);
        Set(water, "_waterSplashClip", new AudioClip("splash", 0.5f));
        tk2dSprite mask = Child<tk2dSprite>(go.transform, "Mask");
        mask.scale = new Vector3(width, height, 1f);
        mask.transform.localScale = new Vector3(1f, level, 1f);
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
            water = Pool(2f, 14f, 3f, 0f);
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

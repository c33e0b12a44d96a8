using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Arrange;

/// <summary>G19-G21, G23, G24, G26 and G27 played in the host's levels: spiders, Gidnora, hazards,
/// stones and slots, the final level, the giant worm and the cutscenes, each built as a designer
/// would have placed it and driven through the HUD, its triggers or its clips' events.</summary>
public class CreatureTests
{
    /// <summary>A spider on the ground at x with the clips, children and layers SpiderControl looks up,
    /// steered by an AI of type T (none when T is SpiderControl).</summary>
    private static T Spider<T>(float x, float y = 0.4f) where T : Component
    {
        GameObject go = Node("Spider", x, y);
        go.tag = "Spider";
        go.layer = LayerMask.NameToLayer("IgnorePlayerCollision");
        go.AddComponent<Rigidbody2D>();
        Box(go, 1f, 0.8f, false);
        Animator(go, "Spider_idle", "Spider_run", "Spider_die", "Player_die");
        Child<AudioSource>(go.transform, "AudioSource");
        GameObject trigger = Child(go.transform, "Trigger");
        trigger.layer = LayerMask.NameToLayer("Ignore Raycast");
        Box(trigger, 1f, 0.8f, true);
        Tags(trigger.AddComponent<PlayerDeathTrigger>(), "Player");
        Child<ParticleSystem>(go.transform, "SpiderBloodParticle");
        Set(go.AddComponent<SpiderControl>(), "_bulletDamageClips", new[] { new AudioClip("spider_hit", 0.2f) });
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    /// <summary>A sprite with an animator holding one-frame looping clips of those names.</summary>
    private static tk2dSpriteAnimator Animator(GameObject go, params string[] clips)
    {
        go.AddComponent<tk2dSprite>();
        tk2dSpriteAnimator animator = go.AddComponent<tk2dSpriteAnimator>();
        foreach (string clip in clips)
            animator.Library.clips.Add(new tk2dSpriteAnimationClip(clip, 10f, tk2dSpriteAnimationClip.WrapMode.Loop, "blank"));
        return animator;
    }

    private static Transform[] Points(params float[] xs)
    {
        return xs.Select(x => Node("Waypoint", x, 0.4f).transform).ToArray();
    }

    /// <summary>The most f reaches over that much play.</summary>
    private static float Max(System.Func<float> f, float seconds)
    {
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
        return c.GetComponent<tk2dSpriteAnimator>().CurrentClip.name;
    }

    [Fact]
    public void G19_SpidersWalkTheirWaypointsKillThePlayerAndDieInADeathTrigger()
    {
        PlayerControl player = StartLevel(2);
        SimpleSpiderAI walker = null, victim = null;
        Engine.Build(() =>
        {
            walker = Set(Spider<SimpleSpiderAI>(9f), "_target", Points(15f, 6f));
            victim = Set(Spider<SimpleSpiderAI>(17f), "_target", Points(26f));
            Tags(Trigger<SpiderDeathTrigger>("Fire", 19.5f, 1f), "Spider");
        });

        TestGame.Run(1.5f);
        Assert.Equal(1f, walker.transform.localScale.x);
        Assert.Equal("Spider_run", Clip(walker));
        // The other one has run into the fire: it burns and is gone two seconds later.
        Assert.Equal("Player_die", Clip(victim));
        Assert.Equal(LayerMask.NameToLayer("OnlyGround"), victim.gameObject.layer);
        Assert.InRange(Max(() => walker.transform.position.x, 2f), 13.5f, 15f);
        Assert.True(victim == null);
        TestGame.Run(5f);
        Assert.InRange(walker.transform.position.x, 6f, 7.5f);
        Assert.Equal(-1f, walker.transform.localScale.x);
        Assert.Equal("Spider_idle", Clip(walker));

        // The player walking into the spider dies.
        TestGame.Do("hold " + Right + " 1.5");
        Assert.Equal(PlayerControl.playerState.Death, player.state);
    }
}

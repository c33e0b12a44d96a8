using System.Linq;
using UnityEngine;
using Xunit;
using static Arrange;

/// <summary>G25 played in the host's scene 9: the ship takes the player aboard, B lifts it, Right
/// steers it on, a crash reverts the level to its checkpoint and the outro ends the game; and the
/// rules the level rests on: the movers' placing and recycling, ShipLevelLogic's phases and
/// SpaceShipLevelGenerator's sectors.</summary>
public class ShipTests
{
    [Fact]
    public void G25_ShipIsFlownCrashesBackToItsCheckpointAndFliesOnThroughTheOutroToTheMenu()
    {
        PlayerControl player = StartLevel(9);
        ShipControl ship = Object.FindObjectOfType<ShipControl>();
        Transform s = ship.transform;
        Assert.Same(s, player.transform.parent);
        Assert.False(player.collider2D.enabled);
        Assert.True(UI_Manager.instance.uiHUD.Visible);

        // B lifts the ship; its fly sound ends once, on the release frame, not on every frame B is up.
        float y0 = s.position.y;
        TestGame.Run(0.3f);
        TestGame.Do("hold " + B + " 1");
        Assert.True(s.position.y > y0 + 1.2f);
        TestGame.Run(0.1f);
        Assert.Equal(new[] { "ship_fly_end" }, ship.audio.oneShots.Select(c => c.name));
        Assert.False(ship.audio.isPlaying);
        Assert.Equal(s.position.x, player.transform.position.x, 3);
        Assert.Equal(s.position.y, player.transform.position.y, 3);

        // In the air Right steers it on faster than it drifts by itself.
        float x0 = s.position.x;
        TestGame.Do("hold " + Right + " 1");
        Assert.InRange(s.position.x - x0, 1.8f, 2.2f);

        // Flown low into the rock pillar, the ship bursts into its parts; the checkpoint brings it back whole.
        RandomExplodedParts[] parts = s.GetComponentsInChildren<RandomExplodedParts>();
        TestGame.Run(4f);
        Assert.Equal(PlayerControl.playerState.Death, player.state);
        Assert.False(s.Find("Sprite").gameObject.activeSelf);
        Assert.All(parts, p => Assert.Same(SpaceShipLevelGenerator.currentMover.transform, p.transform.parent));
        Assert.All(parts, p => Assert.True(p.renderer.enabled));
        TestGame.Run(2.5f);
        Assert.Equal(LevelLogic.instance.playerSpawnPoint.position.x, s.position.x, 1);
        Assert.True(s.Find("Sprite").gameObject.activeSelf);
        Assert.All(parts, p => Assert.Same(s, p.transform.parent));
        Assert.All(parts, p => Assert.False(p.renderer.enabled));
        Assert.All(parts, p => Assert.True(p.rigidbody2D.isKinematic));

        TestGame.Run(1f);
        FlyOverThePillar();
        TestGame.Do("hold " + Right + " 8");
        Assert.Equal(ship.finishAnimationPoint.position, s.position);
        TestGame.Run(20f);
        TestGame.Do("tap UI_Manager/Panels/CompletePanel/ButtonNext", "wait 30");
        Assert.True(HostGame.Find("UI_Manager/Panels/MenuPanel").gameObject.activeSelf);
    }

    [Fact]
    public void G25_EachMoverPlacesItsObjectsAndRecyclesThemPastTheRemovePoint()
    {
        StartLevel(2);
        Assert.Equal(7, Scroll(Mover<ObjectMover>(3), 2.5f));
        // Two objects for three places: the one taken again while still shown comes back once.
        Assert.Equal(7, Scroll(Mover<ObjectMover>(2), 2.5f));
        Assert.Equal(7, Scroll(Mover<RandomizedObjectMover>(4), 2.5f));
        Assert.Equal(7, Scroll(Mover<FadingObjectMover>(3, m => m.fadeDistance = 2f), 2.5f));
        tk2dSprite sprite = null;
        SpriteFadingObjectMover spriteFading = Mover<SpriteFadingObjectMover>(3, m =>
        {
            m.fadeDistance = 4f;
            sprite = m.gameObject.AddComponent<tk2dSprite>();
            Set(m, "_sprite", sprite);
        });
        Scroll(spriteFading, 0.5f);
        // The one sprite takes the alpha of the newest object, by its distance from the spawn point.
        float newest = spriteFading.objects.Where(o => o.gameObject.activeSelf).Max(o => o.localPosition.x);
        Assert.True(newest < 9.9f);
        Assert.Equal((10f - newest) / 4f, sprite.color.a, 3);

        // A tilemap chains its screens delta apart and swaps the leftmost for a free one as it passes.
        TilemapMover tilemap = Mover<TilemapMover>(4, m =>
        {
            m.delta = new Vector3(10f, 0f, 0f);
            m.removePoint = new Vector3(-10f, 0f, 0f);
            m.createNewPoint = new Vector3(5f, 0f, 0f);
        });
        int shown = 0;
        for (int frame = 0; frame < 180; frame++)
        {
            Engine.Frame();
            float[] xs = tilemap.objects.Where(o => o.gameObject.activeSelf).Select(o => o.position.x).OrderBy(x => x).ToArray();
            Assert.InRange(xs.Length, 2, 3);
            for (int i = 1; i < xs.Length; i++) Assert.Equal(10f, xs[i] - xs[i - 1], 3);
            shown += tilemap.objects.Count(o => o.gameObject.activeSelf && o.position.x > 10f);
        }
        Assert.True(shown > 0);

        // A parallax sprite slides right and jumps back by twice its width past it; a death stops it until the revert.
        GameObject strip = Node("Parallax", 1f, 0f);
        Engine.Build(() =>
        {
            strip.AddComponent<tk2dSprite>().scale = new Vector3(4f, 1f, 1f);
            strip.AddComponent<ParallaxMover>();
        });
        TestGame.Run(0.25f);
        Assert.Equal(3.5f, strip.transform.position.x, 1);
        TestGame.Run(0.1f);
        Assert.Equal(-3.5f, strip.transform.position.x, 1);
        LevelLogic.instance.player.PlayerDie();
        TestGame.Run(1.5f);
        float x = strip.transform.position.x;
        TestGame.Run(0.3f);
        Assert.Equal(x, strip.transform.position.x);
        TestGame.Run(0.5f);
        Assert.NotEqual(x, strip.transform.position.x);
    }

    [Fact]
    public void G25_ShipLevelLogicSwitchesPhasesAfterTheirTimeAndTheGeneratorSwitchesSectors()
    {
        StartLevel(9);
        ObjectMover first = null, second = null;
        Engine.Build(() =>
        {
            GameObject go = Node("Phases", 0f, 0f);
            Child<tk2dSprite>(go.transform, "BackgroundSpriteBlack");
            first = Mover<ObjectMover>(2);
            second = Mover<ObjectMover>(2);
            first.gameObject.SetActive(false);
            second.gameObject.SetActive(false);
            go.AddComponent<ShipLevelLogic>().movers = new[]
            {
                new MoverInfo { movers = new[] { first }, timeForMover = 1f },
                new MoverInfo { movers = new[] { second }, timeForMover = 2f }
            };
        });
        TestGame.Run(0.5f);
        Assert.True(first.gameObject.activeSelf);
        Assert.False(second.gameObject.activeSelf);
        LevelLogic.instance.SaveCheckpoint();
        TestGame.Run(1f);
        Assert.False(first.gameObject.activeSelf);
        Assert.True(second.gameObject.activeSelf);
        TestGame.Run(2f);
        Assert.False(second.gameObject.activeSelf);
        // Back to the checkpoint, saved in the first phase, the first phase runs again (the level's own
        // phase is stopped first, or its restart saves over the checkpoint).
        HostGame.Find("ShipLevelLogic/Rocks").gameObject.SetActive(false);
        LevelLogic.instance.LoadCheckPointWithFade();
        TestGame.Run(1.5f);
        Assert.True(first.gameObject.activeSelf);
        Assert.False(second.gameObject.activeSelf);

        // The next sector takes over at the last one's speed, then the ship takes the new sector's own speed.
        SpaceShipLevelGenerator generator = SpaceShipLevelGenerator.instance;
        ShipControl ship = Object.FindObjectOfType<ShipControl>();
        SectorMover next = Node("Sector1", 0f, 0f).AddComponent<SectorMover>();
        next.speed = 5f;
        next.gameObject.SetActive(false);
        generator.movers = new[] { generator.movers[0], next };
        generator.SetActiveMover(1);
        Assert.Same(next, SpaceShipLevelGenerator.currentMover);
        Assert.True(next.gameObject.activeSelf);
        Assert.Equal(generator.movers[0].speed, next.speed);
        Assert.Equal(generator.movers[0].speed, ship.speed);
        Engine.Frame();
        Assert.Equal(5f, ship.speed);
    }

    /// <summary>A mover of T with count inactive sprite objects, scrolling left at 10 from x 10, a new one
    /// once the newest passes x 6, each removed past x 0.</summary>
    private static T Mover<T>(int count, System.Action<T> setup = null) where T : ObjectMover
    {
        T mover = null;
        Engine.Build(() =>
        {
            mover = Node(typeof(T).Name, 0f, 0f).AddComponent<T>();
            mover.objects = new Transform[count];
            for (int i = 0; i < count; i++)
            {
                mover.objects[i] = Child<tk2dSprite>(mover.transform, "Object" + i).transform;
                mover.objects[i].gameObject.SetActive(false);
            }
            mover.spawnPoint = new Vector3(10f, 0f, 0f);
            mover.createNewPoint = new Vector3(6f, 0f, 0f);
            mover.speed = mover.toSpeed = new Vector3(-10f, 0f, 0f);
            mover.speedChangeTime = 1f;
            setup?.Invoke(mover);
        });
        return mover;
    }

    /// <summary>Runs the mover that long, checking each frame that every object shown either goes on
    /// at its speed or has just come in at the spawn point, is taken away only past the remove point,
    /// and (for a FadingObjectMover) fades by its distance to the ends. Returns how many came in.</summary>
    private static int Scroll(ObjectMover mover, float seconds)
    {
        Transform[] objects = mover.objects;
        float?[] last = new float?[objects.Length];
        int shown = 0;
        for (int frame = 0; frame < seconds * 60f; frame++)
        {
            Engine.Frame();
            for (int i = 0; i < objects.Length; i++)
            {
                float? x = objects[i].gameObject.activeSelf ? objects[i].localPosition.x : (float?)null;
                if (x == null && last[i] != null) Assert.True(last[i] - 10f / 60f < 0f);
                else if (x != null && (last[i] == null || x > last[i])) { shown++; Assert.InRange(x.Value, 9.8f, 10f); }
                else if (x != null) Assert.Equal(-10f / 60f, x.Value - last[i].Value, 3);
                if (x != null && mover is FadingObjectMover fading)
                    Assert.Equal(Mathf.Min(1f, Mathf.Min(x.Value, 10f - x.Value) / fading.fadeDistance), objects[i].GetComponent<tk2dSprite>().color.a, 3);
                last[i] = x;
            }
        }
        return shown;
    }

    /// <summary>Lifts the ship whenever it sinks below 5 until it is past the rock pillar at x 15.</summary>
    internal static void FlyOverThePillar()
    {
        Transform s = Object.FindObjectOfType<ShipControl>().transform;
        for (int i = 0; i < 100 && s.position.x < 18f; i++) TestGame.Do(s.position.y < 5f ? "hold " + B + " 0.3" : "wait 0.3");
    }
}

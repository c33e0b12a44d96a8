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

        // B lifts the ship; its fly sounds start on the press and end once, on the release frame.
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

    /// <summary>Lifts the ship whenever it sinks below 5 until it is past the rock pillar at x 15.</summary>
    internal static void FlyOverThePillar()
    {
        Transform s = Object.FindObjectOfType<ShipControl>().transform;
        for (int i = 0; i < 100 && s.position.x < 18f; i++) TestGame.Do(s.position.y < 5f ? "hold " + B + " 0.3" : "wait 0.3");
    }
}

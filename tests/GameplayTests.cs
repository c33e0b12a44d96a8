/*
 * Tests that start a level through the host game, drive the player by holding or tapping HUD
 * buttons with TestGame.Do, advance time with TestGame.Run, and then check the player's position,
 * state, inventory and HUD objects. Scene objects such as spikes and checkpoints are added inside
 * Engine.Build callbacks before the input that reaches them. The two BaseTrigger tests skip
 * booting the game and build their own plate and kinematic bodies. Every trigger type on the plate
 * spawns a marker clone when it fires, so Count turns "how often did it fire" into a count of live
 * clones.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using GameAction = global::Action;
using static Arrange;

/// <summary>G1, G2, U19's HUD controls and G22 played in the host's scene 2 through the HUD, and the
/// rules they rest on: BaseTrigger's masks and counting, the player's facing flip.</summary>
public class GameplayTests
{
    [Fact]
    public void G1_LevelStartSpawnsThePlayerAtTheSpawnPointWithHudAndInventory()
    {
        PlayerControl player = StartLevel(2);

        Assert.Equal(2, Application.loadedLevel);
        // x is compared to 2 decimal places and y only to 1, and y is checked against StandY
        // rather than the spawn point's own y.
        Assert.Equal(LevelLogic.instance.playerSpawnPoint.position.x, player.transform.position.x, 2);
        Assert.Equal(StandY, player.transform.position.y, 1);
        Assert.Equal(LayerMask.NameToLayer("Player"), player.gameObject.layer);
        Assert.True(player.GetComponent<AudioListener>().enabled);
        // Hud is used as a path prefix elsewhere, so trimming its trailing slash names the HUD
        // object itself.
        Assert.True(HostGame.Find(Hud.TrimEnd('/')).gameObject.activeSelf);
        Assert.True(HostGame.Find(Right).gameObject.activeSelf);
        // Level 2 starts with the jetpack PlayerData gives it, in slot 0 and on the player's back.
        Assert.Equal(InventoryType.JetPack, player.Inventory[0].itemType);
        Assert.Same(player.Inventory[0], player.relatedItem);
        // HUD slots are numbered from 1 while Inventory is 0-based, so slot "1" shows
        // Inventory[0].
        Assert.Equal("item_jetpack", HostGame.Find(Slot + "1/Icon").GetComponent<tk2dSprite>().CurrentSprite.name);
        // Slot 2 stays hidden while Inventory[1] is empty; U19 shows it appearing once the lamp
        // fills that index.
        Assert.False(HostGame.Find(Slot + "2").gameObject.activeSelf);

        // The level's first checkpoint is the start: killed before any CheckPoint, the player is back there.
        float spawnX = player.transform.position.x;
        // The 1 s hold right below carries the player onto these spikes; G2 measures such a hold
        // at 4 to 5.5 units.
        Engine.Build(() => Trigger<PlayerDeathTrigger>("Spikes", 3f, 1f));
        TestGame.Do("hold " + Right + " 1");
        Assert.Equal(PlayerControl.playerState.Death, player.state);
        // 3.5 s covers the time spent dead, the fade and the revert; G22 shows the player still at
        // the death spot after 1.5 s.
        TestGame.Run(3.5f);
        Assert.Equal(spawnX, player.transform.position.x, 1);
    }

    [Fact]
    public void G2_RightWalksAlongTheGroundAndBJumpsOffItAndLandsAgain()
    {
        PlayerControl player = StartLevel(2);
        Transform p = player.transform;
        float x0 = p.position.x;

        TestGame.Do("hold " + Right + " 1");
        // One second of holding Right moves the player 4 to 5.5 units while keeping it on the
        // ground.
        Assert.InRange(p.position.x - x0, 4f, 5.5f);
        Assert.Equal(StandY, p.position.y, 1);
        Assert.True(player.IsGrounded);
        // The run clip's "Step" frames raised the footstep dust; the camera follows.
        Assert.True(p.Find("FootStepParticles").gameObject.activeSelf);
        // The camera must sit within 0.1 of the player's x after the walk.
        Assert.InRange(Camera.main.transform.position.x, p.position.x - 0.1f, p.position.x + 0.1f);

        TestGame.Do("tap " + B);
        // 0.1 s after the tap, the player is already more than 0.5 above standing height and in
        // the Jump state.
        TestGame.Run(0.1f);
        Assert.False(player.IsGrounded);
        Assert.True(p.position.y > StandY + 0.5f);
        Assert.Equal(PlayerControl.playerState.Jump, player.state);
        // Another 0.5 s is past the peak, so the state is Fall and no landing dust has been raised
        // yet.
        TestGame.Run(0.5f);
        Assert.Equal(PlayerControl.playerState.Fall, player.state);
        Assert.False(p.Find("LandingParticles").gameObject.activeSelf);

        TestGame.Run(1f);
        Assert.True(player.IsGrounded);
        Assert.Equal(StandY, p.position.y, 1);
        Assert.Equal(PlayerControl.playerState.Idle, player.state);
        Assert.True(p.Find("LandingParticles").gameObject.activeSelf);
        // Standing, the idle clip goes on through its frames.
        tk2dSpriteAnimator animator = p.Find("AnimatedSprite").GetComponent<tk2dSpriteAnimator>();
        // The frame is read before the 0.2 s run, so a different frame afterwards proves the idle
        // clip is playing.
        int frame = animator.CurrentFrame;
        TestGame.Run(0.2f);
        Assert.NotEqual(frame, animator.CurrentFrame);
    }

    [Fact]
    public void U19_HudLeftMovesAPicksUpAndInventorySlotsShowAndSelectItems()
    {
        PlayerControl player = StartLevel(2);
        float x0 = player.transform.position.x;
        TestGame.Do("hold " + Left + " 0.5");
        // Half a second left must cover more than 1.5 units, in line with G2's 4 to 5.5 units for
        // a full second.
        Assert.True(player.transform.position.x < x0 - 1.5f);

        // The lamp is placed at the player's own position, so A picks it up without moving; it
        // lands in Inventory[1] because the jetpack holds index 0.
        Engine.Build(() => InventoryFactory.instance.InstantiateThing(InventoryType.Lamp, player.transform.position));
        TestGame.Do("tap " + A);
        Assert.Equal(InventoryType.Lamp, player.Inventory[1].itemType);
        Assert.True(HostGame.Find(Slot + "2").gameObject.activeSelf);
        Assert.Equal("item_lamp", HostGame.Find(Slot + "2/Icon").GetComponent<tk2dSprite>().CurrentSprite.name);

        // Selecting the lamp's slot takes the jetpack off the back and lights the lamp.
        TestGame.Do("tap " + Slot + "2");
        // relatedItem is the item in use; selecting slot 2 switches it from the jetpack to the
        // lamp.
        Assert.Same(player.Inventory[1], player.relatedItem);
        Assert.False(player.Inventory[0].transform.Find("OnPlayer").gameObject.activeInHierarchy);
        Assert.True(player.Inventory[1].transform.Find("OnPlayer").gameObject.activeInHierarchy);
        // Tapping the selected slot again puts the lamp away.
        TestGame.Do("tap " + Slot + "2");
        // Tapping the slot that is already selected clears relatedItem instead of re-selecting it.
        Assert.Null(player.relatedItem);
        Assert.False(player.Inventory[1].transform.Find("OnPlayer").gameObject.activeInHierarchy);

        // A tutorial reveal set for the left button hides that one, not the right.
        UI_ActivateHudButton hide = null;
        Engine.Build(() =>
        {
            hide = Node("HideLeft", 0f, 0f).AddComponent<UI_ActivateHudButton>();
            // The button type and _activate are set by field name; with _activate false,
            // DoActivate hides the chosen button instead of showing it.
            LevelScene.Set(hide, "_hudButtonType", UI_ActivateHudButton.HudButtonsTypeEnum.ButtonLeft);
            LevelScene.Set(hide, "_activate", false);
        });
        // DoActivate is called directly after Build, so the component already exists when it runs.
        hide.DoActivate();
        Assert.False(HostGame.Find(Left).gameObject.activeSelf);
        Assert.True(HostGame.Find(Right).gameObject.activeSelf);
    }

    [Fact]
    public void G22_PlayerKilledByADeathTriggerStandsAgainAtTheLastCheckpoint()
    {
        PlayerControl player = StartLevel(2);
        Engine.Build(() =>
        {
            // A checkpoint at x = 4 lies inside the first 1 s hold. The spikes at 9 with width 2
            // are reached only after the second hold.
            CheckPoint(4f);
            Trigger<PlayerDeathTrigger>("Spikes", 9f, 2f);
        });

        // Past the checkpoint with the jetpack on, takes it off, then runs onto the spikes.
        TestGame.Do("hold " + Right + " 1", "tap " + Slot + "1", "hold " + Right + " 1");
        Assert.Equal(PlayerControl.playerState.Death, player.state);
        float deathX = player.transform.position.x;
        // The player dies between 7 and 8.5, short of the spikes' stated x, when the trigger is
        // first touched.
        Assert.InRange(deathX, 7f, 8.5f);

        // Dead for a second, then the fade to black; the revert comes behind it.
        TestGame.Run(1.5f);
        Assert.Equal(deathX, player.transform.position.x, 2);
        TestGame.Run(2f);
        // After 3.5 s in total, the player stands between 3 and 4, at the checkpoint at x = 4.
        Assert.InRange(player.transform.position.x, 3f, 4f);
        Assert.Equal(StandY, player.transform.position.y, 1);
        Assert.NotEqual(PlayerControl.playerState.Death, player.state);
        Assert.Same(player.Inventory[0], player.relatedItem);
        Assert.True(player.Inventory[0].transform.Find("OnPlayer").gameObject.activeInHierarchy);

        // Alive again: the HUD moves the player.
        TestGame.Do("hold " + Left + " 0.5");
        // Starting from 3 to 4, half a second left (more than 1.5 units, as in U19) takes x below
        // 2.5.
        Assert.True(player.transform.position.x < 2.5f);
    }

    /// <summary>A 2 x 2 trigger at the origin with one EventTrigger per type, each spawning a marker
    /// named after its type, so Count(type) tells how often each fired.</summary>
    private static void Plate(int layerMask, params EventTrigger.TriggerTypeEnum[] types)
    {
        GameObject go = new GameObject("Plate");
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(2f, 2f);
        box.isTrigger = true;
        foreach (EventTrigger.TriggerTypeEnum type in types)
        {
            // Each type gets its own EventTrigger and SpawnObject pair, and the action below links
            // the two.
            EventTrigger trigger = go.AddComponent<EventTrigger>();
            SpawnObject spawn = go.AddComponent<SpawnObject>();
            // The prefab is named after the trigger type, so its clones are named like
            // "Enter(Clone)", which is what Count looks for.
            LevelScene.Set(spawn, "_prefab", Engine.NewAsset(type.ToString()));
            LevelScene.Set(trigger, "_triggerType", type);
            // The int mask is cast to LayerMask; -1 sets every bit, so all layers pass.
            LevelScene.Set(trigger, "_layerMask", (LayerMask)layerMask);
            LevelScene.Set(trigger, "_tagMask", new BaseTrigger.Tags { tags = new List<string> { "Player" } });
            LevelScene.Set(trigger, "_actions", new[] { new GameAction { type = DelegateType.Method, target = spawn, method = "DoSpawn" } });
        }
    }

    private static int Count(EventTrigger.TriggerTypeEnum type)
    {
        // Clones are matched by the name Unity gives instantiated copies, the prefab name plus
        // "(Clone)".
        return Engine.Live<Transform>().Count(t => t.name == type + "(Clone)");
    }

    /// <summary>A kinematic box away from the plate.</summary>
    private static GameObject Body(string tag, string layer)
    {
        GameObject go = new GameObject(tag + " on " + layer);
        go.tag = tag;
        go.layer = LayerMask.NameToLayer(layer);
        // At x = 10 the body starts outside the 2 x 2 plate, which spans -1 to 1 around the
        // origin.
        go.transform.position = new Vector3(10f, 0f, 0f);
        // Being kinematic, the body stays wherever MoveTo puts it instead of falling.
        go.AddComponent<Rigidbody2D>().isKinematic = true;
        go.AddComponent<BoxCollider2D>();
        return go;
    }

    private static void MoveTo(GameObject go, float x)
    {
        go.transform.position = new Vector3(x, 0f, 0f);
        // The 0.1 s run lets physics report the overlap before the caller asserts.
        TestGame.Run(0.1f);
    }

    [Fact]
    public void BaseTriggerIgnoresObjectsOutsideItsLayerMaskOrTagMask()
    {
        TestGame.Fresh(boot: false);
        GameObject wrongLayer = null, wrongTag = null, both = null;
        Engine.Build(() =>
        {
            // Only the Player layer is in the mask and only the Player tag is in the tag mask.
            // wrongLayer fails the first check, wrongTag the second, and only both passes.
            Plate(1 << LayerMask.NameToLayer("Player"), EventTrigger.TriggerTypeEnum.Enter);
            wrongLayer = Body("Player", "Default");
            wrongTag = Body("Untagged", "Player");
            both = Body("Player", "Player");
        });

        MoveTo(wrongLayer, 0f);
        MoveTo(wrongTag, 0f);
        Assert.Equal(0, Count(EventTrigger.TriggerTypeEnum.Enter));
        MoveTo(both, 0f);
        Assert.Equal(1, Count(EventTrigger.TriggerTypeEnum.Enter));
    }

    [Fact]
    public void BaseTriggerCountsEveryEnterButOnlyTheFirstInAndTheLastOut()
    {
        TestGame.Fresh(boot: false);
        GameObject a = null, b = null;
        Engine.Build(() =>
        {
            // A mask of -1 admits the Default layer, so only the Player tag decides here.
            Plate(-1, EventTrigger.TriggerTypeEnum.Enter, EventTrigger.TriggerTypeEnum.Exit,
                EventTrigger.TriggerTypeEnum.FirstIn, EventTrigger.TriggerTypeEnum.LastOut);
            a = Body("Player", "Default");
            b = Body("Player", "Default");
        });

        MoveTo(a, 0f);
        // b overlaps the plate while a is still inside. That makes Enter 2 but leaves FirstIn at
        // 1.
        MoveTo(b, 0.5f);
        Assert.Equal(2, Count(EventTrigger.TriggerTypeEnum.Enter));
        Assert.Equal(1, Count(EventTrigger.TriggerTypeEnum.FirstIn));
        // a leaves while b remains, so Exit becomes 1 and LastOut stays 0.
        MoveTo(a, 10f);
        Assert.Equal(1, Count(EventTrigger.TriggerTypeEnum.Exit));
        Assert.Equal(0, Count(EventTrigger.TriggerTypeEnum.LastOut));
        // A collider switched off inside (a dead player's) leaves too.
        b.GetComponent<BoxCollider2D>().enabled = false;
        TestGame.Run(0.1f);
        // Disabling b's collider counts as an exit, making Exit 2 and LastOut 1 now that the plate
        // is empty.
        Assert.Equal(2, Count(EventTrigger.TriggerTypeEnum.Exit));
        Assert.Equal(1, Count(EventTrigger.TriggerTypeEnum.LastOut));
        MoveTo(a, 0f);
        // a re-enters an empty plate, so FirstIn fires a second time.
        Assert.Equal(2, Count(EventTrigger.TriggerTypeEnum.FirstIn));
    }

    [Fact]
    public void PlayerFacesTheWayItRunsAndARevertFlipsBackToTheSavedFacing()
    {
        PlayerControl player = StartLevel(2);
        Transform p = player.transform;
        Transform jetpack = player.Inventory[0].transform.Find("OnPlayer");
        Assert.False(player.facingRight);
        // Facing left at the start, the jetpack sits on the +x side, behind the player.
        Assert.True(jetpack.position.x > p.position.x);

        TestGame.Do("hold " + Right + " 0.2");
        Assert.True(player.facingRight);
        // Facing right is shown as localScale.x = -1, and facing left as 1.
        Assert.Equal(-1f, p.localScale.x);
        // The jetpack hangs on the back.
        Assert.True(jetpack.position.x < p.position.x);
        // The checkpoint records the player facing right; Revert below restores that after the
        // turn left.
        LevelLogic.instance.SaveCheckpoint();

        TestGame.Do("hold " + Left + " 0.2");
        Assert.False(player.facingRight);
        Assert.Equal(1f, p.localScale.x);
        Assert.True(jetpack.position.x > p.position.x);

        player.Revert();
        Assert.True(player.facingRight);
        Assert.Equal(-1f, p.localScale.x);
    }
}

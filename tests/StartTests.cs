/*
 * These tests run the game's start the way the host runs it and cover both branches after the
 * logo. With no saved progress, the player goes straight into level 1. With a saved
 * LevelCompleted, the player lands on the menu in scene 0, where Play opens level select.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>U1: the start, both branches, driven as the host drives the game.</summary>
public class StartTests
{
    /// <summary>
    /// A path that is not found counts as inactive, and so does an object with an inactive parent.
    /// </summary>
    private static bool Active(string path)
    {
        Transform t = HostGame.Find(path);
        return t != null && t.gameObject.activeInHierarchy;
    }

    [Fact]
    public void NewPlayerSeesTheLogoThenPlaysTheCurrentLevel()
    {
        TestGame.Fresh();
        TestGame.Do("wait 3");
        Assert.True(Active("UI_Manager/Panels/LogoPanel"));
        Assert.Equal(0, Application.loadedLevel);

        // Three seconds plus twelve have passed by now, so the logo is gone and level 1 is
        // playing.
        TestGame.Do("wait 12");
        Assert.False(Active("UI_Manager/Panels/LogoPanel"));
        Assert.Equal(1, Application.loadedLevel);
        Assert.NotNull(LevelLogic.instance.player);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(UI_Manager.instance.uiHUD.Visible);
    }

    [Fact]
    public void ReturningPlayerSeesTheLogoThenTheMenuAndPlayOpensLevelSelect()
    {
        // A saved LevelCompleted is what sends the player to the menu instead of a level.
        TestGame.Fresh(prefs => File.WriteAllText(prefs, "LevelCompleted\t3\n"));
        TestGame.Do("wait 3");
        Assert.True(Active("UI_Manager/Panels/LogoPanel"));

        TestGame.Do("wait 10");
        Assert.True(Active("UI_Manager/Panels/MenuPanel"));
        Assert.Equal(0, Application.loadedLevel);

        TestGame.Do("tap UI_Manager/Panels/MenuPanel/AnchorLC/ButtonPlay", "wait 3");
        Assert.False(Active("UI_Manager/Panels/MenuPanel"));
        Assert.True(Active("UI_Manager/Panels/LevelSelectPanel"));
    }
}

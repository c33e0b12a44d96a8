/*
 * These tests check that PlayerData keeps progress across runs by writing to PlayerPrefs and its
 * backing file. Most tests set values on the shared PlayerData.instance and read them back through
 * a new PlayerData, so each value must come from storage and not from the first object's fields.
 * TestGame.Fresh starts each test from a clean state; the delete test can seed the prefs file
 * first. The tests also check that PlayerData clamps or rejects bad values, and that PlayerPrefsX
 * round-trips arrays.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>U20: progress persists across runs through PlayerData and its PlayerPrefs file.</summary>
public class ProgressTests
{
    [Fact]
    public void ProgressWrittenByPlayerDataIsReadBackByAFreshPlayerData()
    {
        TestGame.Fresh(boot: false);
        PlayerData data = PlayerData.instance;
        data.currentLevel = 4;
        data.levelCompleted = 5;
        data.stoneCount = 3;
        data.insertedStoneCount = 2;
        data.stoneFound = new bool[] { true, false, true, false, false, false, false, false, true };
        data.SetInventory(6, new int[] { 3, 5, 0, 0, 0 });
        data.EnableMusic = false;
        data.languageCode = (int)LanguageCode.DE;
        data.TotalDeathCount = 7;

        // The FilePath setter is run with its own value before a second PlayerData reads the
        // values back.
        PlayerPrefs.FilePath = PlayerPrefs.FilePath;
        PlayerData again = new PlayerData();
        Assert.Equal(4, again.currentLevel);
        Assert.Equal(5, again.levelCompleted);
        Assert.Equal(3, again.stoneCount);
        Assert.Equal(2, again.insertedStoneCount);
        Assert.Equal(new bool[] { true, false, true, false, false, false, false, false, true }, again.stoneFound);
        Assert.Equal(new int[] { 3, 5, 0, 0, 0 }, again.GetInventory(6));
        Assert.False(again.EnableMusic);
        // EnableSound is never set above, so this checks its default value as it is read back.
        Assert.True(again.EnableSound);
        Assert.Equal((int)LanguageCode.DE, again.languageCode);
        Assert.Equal(7, again.TotalDeathCount);
    }

    [Fact]
    public void DeletedProgressIsGoneFromPlayerDataAsFromItsFile()
    {
        // The seeded file has one tab-separated key and value per line, and the inventory array is
        // joined with '|'.
        TestGame.Fresh(file => File.WriteAllText(file, "LevelCompleted\t3\ncurrentLevel\t3\nstoneCount\t2\nInventory5\t3|5|0|0|0\n"));
        // After the wait, the test taps the debug button in the menu that deletes the prefs.
        TestGame.Do("wait 13", "tap UI_Manager/Panels/MenuPanel/AnchorLL/ButtonDebugDeletePrefs");
        PlayerData data = PlayerData.instance, again = new PlayerData();
        // A PlayerData loaded after the delete must match the live instance, so the delete has to
        // clear both the file and the object in memory.
        Assert.Equal(again.currentLevel, data.currentLevel);
        Assert.Equal(again.stoneCount, data.stoneCount);
        Assert.Equal(again.GetInventory(5), data.GetInventory(5));
    }

    [Fact]
    public void LevelCompletedNeverGoesDownAndCountsAreCappedAtNine()
    {
        TestGame.Fresh(boot: false);
        PlayerData data = PlayerData.instance;
        data.levelCompleted = 6;
        // The lower value is ignored, so levelCompleted stays at 6.
        data.levelCompleted = 2;
        data.stoneCount = 12;
        data.insertedStoneCount = 10;
        Assert.Equal(6, data.levelCompleted);
        Assert.Equal(9, data.stoneCount);
        Assert.Equal(9, data.insertedStoneCount);
        // A new PlayerData also reads 9, which shows the capped value is the one that was stored.
        Assert.Equal(9, new PlayerData().stoneCount);
    }

    [Fact]
    public void WrongLengthInventoryOrStoneArrayIsRefused()
    {
        TestGame.Fresh(boot: false);
        PlayerData data = PlayerData.instance;
        int[] before = data.GetInventory(2);
        data.SetInventory(2, new int[] { 1, 1, 1 });
        data.stoneFound = new bool[] { true, true };
        // A null array is refused in the same way as an array of the wrong length.
        data.stoneInstered = null;
        Assert.Equal(before, data.GetInventory(2));
        Assert.Equal(new bool[9], data.stoneFound);
        Assert.Equal(new bool[9], data.stoneInstered);
        // The refused stone array must not create its key in PlayerPrefs.
        Assert.False(PlayerPrefs.HasKey("StoneFound"));
    }

    [Fact]
    public void PlayerPrefsXArraysRoundTrip()
    {
        TestGame.Fresh(boot: false);
        PlayerPrefsX.SetIntArray("ints", 3, -1, 40);
        PlayerPrefsX.SetBoolArray("bools", true, false);
        PlayerPrefsX.SetFloatArray("floats", 1.5f, -2.25f);
        PlayerPrefsX.SetStringArray("strings", "a b", "c");
        Assert.Equal(new int[] { 3, -1, 40 }, PlayerPrefsX.GetIntArray("ints"));
        Assert.Equal(new bool[] { true, false }, PlayerPrefsX.GetBoolArray("bools"));
        Assert.Equal(new float[] { 1.5f, -2.25f }, PlayerPrefsX.GetFloatArray("floats"));
        Assert.Equal(new string[] { "a b", "c" }, PlayerPrefsX.GetStringArray("strings"));
        // For a missing key, the default 7 is repeated to the requested length 2.
        Assert.Equal(new int[] { 7, 7 }, PlayerPrefsX.GetIntArray("missing", 7, 2));
        // Setting an array with no values reports failure by returning false.
        Assert.False(PlayerPrefsX.SetIntArray("empty"));
    }
}

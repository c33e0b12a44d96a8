// Stand-in for the Game Center plug-in: achievements are recorded and logged; nothing is sent.
using System.Collections.Generic;
using UnityEngine;

public class GameCenterExample
{
    private static GameCenterExample _instance;

    private GameCenterExample()
    {
    }

    public static GameCenterExample instance
    {
        get
        {
            if (_instance == null) _instance = new GameCenterExample();
            return _instance;
        }
    }

    public void SubmitAchievment(string id)
    {
        GameCenterManager.Achievements.Add(id);
        Debug.Log("Game Center achievement: " + id);
    }
}

public class GameCenterManager
{
    /// <summary>Achievements submitted since the last reset, in order.</summary>
    internal static readonly List<string> Achievements = new List<string>();

    private GameCenterManager()
    {
    }

    public static void resetAchievements()
    {
        Achievements.Clear();
        Debug.Log("Game Center achievements reset");
    }

    internal static void Reset()
    {
        Achievements.Clear();
    }
}

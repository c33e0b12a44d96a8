// Stand-in for the Flurry analytics plug-in: events are recorded and logged; nothing is sent.
using System.Collections.Generic;
using UnityEngine;

public class FlurryAnalytics
{
    private static FlurryAnalytics instance;

    /// <summary>Every event logged since the last Reset, in order.</summary>
    internal static readonly List<string> Events = new List<string>();

    private FlurryAnalytics()
    {
    }

    public static FlurryAnalytics Instance()
    {
        if (instance == null) instance = new FlurryAnalytics();
        return instance;
    }

    public void LogEvent(string eventName)
    {
        Events.Add(eventName);
        Debug.Log("Flurry event: " + eventName);
    }

    internal static void Reset()
    {
        Events.Clear();
        instance = null;
    }
}

public static class FlurryAnalyticsAgent
{
    /// <summary>Keeps the first listener object across scene loads and destroys any later one.</summary>
    public static void RetainGameObject(ref bool instanceFound, GameObject gameObject)
    {
        if (!instanceFound)
        {
            Object.DontDestroyOnLoad(gameObject);
            instanceFound = true;
        }
        else
        {
            Object.Destroy(gameObject);
        }
    }
}

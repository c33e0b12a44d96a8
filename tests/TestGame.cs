using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts each test from a fresh game, as Unity's play mode does: the engine's reset, the
/// game's static fields back at their values at load, and a PlayerPrefs file of its own.</summary>
public static class TestGame
{
    private static Dictionary<FieldInfo, object> statics;

    /// <summary>A fresh game on its own PlayerPrefs file; without boot, only the build's scene list is
    /// set and nothing is loaded.</summary>
    public static void Fresh(Action<string> prefs = null, bool boot = true)
    {
        RestoreStatics();
        string file = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");
        PlayerPrefs.FilePath = file;
        prefs?.Invoke(file);
        HostGame.Start(file);
        if (boot) return;
        Engine.Reset();
        RestoreStatics();
    }

    private static void RestoreStatics()
    {
        Assembly game = typeof(PlayerData).Assembly;
        if (statics == null)
        {
            statics = new Dictionary<FieldInfo, object>();
            foreach (Type t in game.GetTypes())
            {
                if (t.IsGenericTypeDefinition) continue;
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsLiteral && !f.IsInitOnly) statics[f] = Copy(f.GetValue(null));
            }
        }
        foreach (KeyValuePair<FieldInfo, object> kv in statics) kv.Key.SetValue(null, Copy(kv.Value));
    }

    private static object Copy(object value)
    {
        return value is Array a ? a.Clone() : value;
    }

    public static void Run(float seconds)
    {
        Engine.Run(seconds);
    }

    public static void Do(params string[] commands)
    {
        foreach (string c in commands) HostGame.Execute(c);
    }
}

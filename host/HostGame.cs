// The host's game: starts the build (scene list, assets, boot scene) and plays the device's part.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Does Unity's part around the game: a fresh play mode with the build's ten scenes, and the device
/// commands (touches, keys, time, the screen readout) the program and the tests drive it with.
/// </summary>
public static class HostGame
{
    private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;
    private const float FrameTime = 1f / 60f;
    private static bool quitCommand;

    /// <summary>True after the quit command or Application.Quit.</summary>
    public static bool Done
    {
        get { return quitCommand || Engine.QuitRequested; }
    }

    /// <summary>A fresh play mode: assets, scene list, then scene 0 loaded.</summary>
    public static void Start(string prefsFile = null)
    {
        Engine.Reset();
        quitCommand = false;
        if (prefsFile != null)
        {
            PlayerPrefs.FilePath = prefsFile;
        }
        // Register keeps known names' ids, so the collection stays the same across starts.
        tk2dSpriteCollectionData.Register(Assets.SpriteNames);
        Assets.Register();
        LevelScene.RegisterPrefabs();
        Application.Scenes = new List<KeyValuePair<string, System.Action>>
        {
            new KeyValuePair<string, System.Action>("boot", BootScene.Build)
        };
        for (int i = 1; i <= 9; i++)
        {
            int index = i;
            Application.Scenes.Add(new KeyValuePair<string, System.Action>("lvl" + i, () => LevelScene.Build(index)));
        }
        Application.LoadLevel(0);
        Engine.Frame();
    }

    /// <summary>Runs one device command: tap, hold, key, drag, wait, screen or quit.</summary>
    public static void Execute(string line)
    {
        string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return;
        }
        string rest = string.Join(" ", words.Skip(1));
        float number;
        switch (words[0])
        {
            case "tap":
                Touch(rest, 0f);
                break;
            case "hold":
                if (words.Length < 3 || !TryNumber(words[words.Length - 1], out number))
                {
                    Error("usage: hold <path> <seconds>");
                    break;
                }
                Touch(string.Join(" ", words.Skip(1).Take(words.Length - 2)), number);
                break;
            case "key":
                KeyCode key;
                if (!Enum.TryParse(rest, true, out key))
                {
                    Error("unknown key: " + rest);
                    break;
                }
                Input.PressKey(key);
                Engine.Frame();
                break;
            case "drag":
                if (!TryNumber(rest, out number))
                {
                    Error("usage: drag <dx>");
                    break;
                }
                Drag(number);
                break;
            case "wait":
                if (!TryNumber(rest, out number))
                {
                    Error("usage: wait <seconds>");
                    break;
                }
                Engine.Run(number);
                break;
            case "screen":
                Screen();
                break;
            case "quit":
                quitCommand = true;
                break;
            default:
                Error("unknown command: " + line.Trim());
                break;
        }
    }

    /// <summary>The object at a full hierarchy path from a root ("UI_Manager/Panels/MenuPanel"), or null.</summary>
    public static Transform Find(string path)
    {
        int slash = path.IndexOf('/');
        string rootName = slash < 0 ? path : path.Substring(0, slash);
        foreach (Transform root in Roots())
        {
            if (root.name != rootName)
            {
                continue;
            }
            Transform found = slash < 0 ? root : root.Find(path.Substring(slash + 1));
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    /// <summary>A finger on the object's collider centre (or its position) for the given time (at
    /// least one frame), then lifted for a frame.</summary>
    private static void Touch(string path, float seconds)
    {
        Transform target = Find(path);
        if (target == null)
        {
            Error("no object at " + path);
            return;
        }
        BoxCollider box = target.GetComponent<BoxCollider>();
        Vector3 world = box != null ? box.WorldBounds.center : target.position;
        Vector3 screen = CameraFor(target).WorldToScreenPoint(world);
        Input.SetTouch(0, new Vector2(screen.x, screen.y));
        Engine.Frame();
        if (seconds > FrameTime)
        {
            Engine.Run(seconds - FrameTime);
        }
        Input.ReleaseTouch(0);
        Engine.Frame();
    }

    /// <summary>The UI camera for the UI, the main camera for the level.</summary>
    private static Camera CameraFor(Transform target)
    {
        Transform uiCamera = Find("UI_Manager/UI_Camera");
        Camera ui = uiCamera != null ? uiCamera.GetComponent<Camera>() : null;
        if (target.root.name == "UI_Manager" && ui != null)
        {
            return ui;
        }
        return Camera.main ?? ui;
    }

    /// <summary>A finger down in the middle of the screen, moved dx pixels over ten frames, lifted.</summary>
    private static void Drag(float dx)
    {
        const int steps = 10;
        Vector2 start = new Vector2(Camera.ScreenWidth / 2f, Camera.ScreenHeight / 2f);
        Input.SetTouch(0, start);
        Engine.Frame();
        for (int i = 1; i <= steps; i++)
        {
            Input.SetTouch(0, start + new Vector2(dx * i / steps, 0f));
            Engine.Frame();
        }
        Input.ReleaseTouch(0);
        Engine.Frame();
    }

    /// <summary>The renderer's stand-in: one line per shown sprite or text.</summary>
    private static void Screen()
    {
        Console.WriteLine(string.Format(Invariant, "screen: scene {0} ({1}), time {2:0.00}", Application.loadedLevel, Application.loadedLevelName, Time.realtimeSinceStartup));
        foreach (Transform root in Roots())
        {
            PrintShown(root);
        }
    }

    private static void PrintShown(Transform t)
    {
        if (!t.gameObject.activeInHierarchy)
        {
            return;
        }
        MeshRenderer meshRenderer = t.GetComponent<MeshRenderer>();
        if (meshRenderer != null && meshRenderer.enabled)
        {
            tk2dBaseSprite sprite = t.GetComponent<tk2dBaseSprite>();
            if (sprite != null)
            {
                string name = sprite.CurrentSprite != null ? sprite.CurrentSprite.name : "#" + sprite.spriteId;
                PrintLine(t, "sprite " + name, sprite.color.a);
            }
            tk2dTextMesh text = t.GetComponent<tk2dTextMesh>();
            if (text != null)
            {
                PrintLine(t, "text \"" + text.text.Replace("\n", "\\n") + "\"", text.color.a);
            }
        }
        foreach (Transform child in t)
        {
            PrintShown(child);
        }
    }

    private static void PrintLine(Transform t, string shown, float alpha)
    {
        Vector3 p = t.position;
        Console.WriteLine(string.Format(Invariant, "{0} ({1:0.##}, {2:0.##}, {3:0.##}) {4} alpha {5:0.##}", t.path, p.x, p.y, p.z, shown, alpha));
    }

    private static IEnumerable<Transform> Roots()
    {
        return Engine.Live<Transform>().Where(t => t.parent == null).ToList();
    }

    private static bool TryNumber(string text, out float value)
    {
        return float.TryParse(text, NumberStyles.Float, Invariant, out value);
    }

    private static void Error(string message)
    {
        Console.WriteLine("error: " + message);
    }
}

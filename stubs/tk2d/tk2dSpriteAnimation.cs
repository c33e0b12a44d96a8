// Stand-in for 2D Toolkit (tk2d): the animation library, its clips and their frames, data the host supplies.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>The clips an animator can play, looked up by name.</summary>
[Serializable]
internal class tk2dSpriteAnimation
{
    [SerializeField] internal List<tk2dSpriteAnimationClip> clips = new List<tk2dSpriteAnimationClip>();

    internal tk2dSpriteAnimationClip GetClipByName(string name)
    {
        foreach (tk2dSpriteAnimationClip clip in clips)
            if (clip != null && clip.name == name) return clip;
        return null;
    }
}

/// <summary>A named run of frames played at fps, once or looping.</summary>
[Serializable]
public class tk2dSpriteAnimationClip
{
    internal enum WrapMode
    {
        Loop,
        Once
    }

    public string name = "";
    [SerializeField] internal float fps = 30f;
    [SerializeField] internal List<tk2dSpriteAnimationFrame> frames = new List<tk2dSpriteAnimationFrame>();
    [SerializeField] internal WrapMode wrapMode = WrapMode.Loop;

    public tk2dSpriteAnimationClip()
    {
    }

    /// <summary>A clip with one frame per sprite name, without events.</summary>
    internal tk2dSpriteAnimationClip(string name, float fps, WrapMode wrapMode, params string[] spriteNames)
    {
        this.name = name;
        this.fps = fps;
        this.wrapMode = wrapMode;
        foreach (string spriteName in spriteNames) frames.Add(new tk2dSpriteAnimationFrame(spriteName));
    }

    public tk2dSpriteAnimationFrame GetFrame(int n)
    {
        return frames[n];
    }
}

/// <summary>One frame: the sprite shown (by name, or by id when no name is given) and an optional event.</summary>
[Serializable]
public class tk2dSpriteAnimationFrame
{
    public string eventInfo = "";
    [SerializeField] internal string spriteName;
    [SerializeField] internal int spriteId;

    public tk2dSpriteAnimationFrame()
    {
    }

    internal tk2dSpriteAnimationFrame(string spriteName, string eventInfo = "")
    {
        this.spriteName = spriteName;
        this.eventInfo = eventInfo;
    }
}

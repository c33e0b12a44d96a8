// Stand-in for 2D Toolkit (tk2d): tk2dSpriteAnimator, plays the library's clips on the sprite beside it.
using System;
using UnityEngine;

/// <summary>Plays a clip at its fps on the tk2dBaseSprite of the same GameObject, advancing in Update
/// by Time.deltaTime. Each frame that becomes current sets the sprite and, if it has eventInfo, raises
/// AnimationEventTriggered; a once-clip stops after its last frame's time and raises AnimationCompleted.</summary>
public class tk2dSpriteAnimator : MonoBehaviour
{
    [SerializeField] internal tk2dSpriteAnimation Library = new tk2dSpriteAnimation();
    [SerializeField] internal int DefaultClipId;
    [SerializeField] internal bool playAutomatically;

    [NonSerialized] public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;
    [NonSerialized] public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int> AnimationEventTriggered;

    [NonSerialized] private tk2dSpriteAnimationClip _clip;
    [NonSerialized] private bool _playing;
    [NonSerialized] private int _frame;
    [NonSerialized] private float _frameTime;
    [NonSerialized] private int _startFrame = -1;
    [NonSerialized] private int _version;
    [NonSerialized] private tk2dBaseSprite _sprite;

    public tk2dSpriteAnimationClip CurrentClip { get { return _clip; } }
    public int CurrentFrame { get { return _frame; } }
    public bool Playing { get { return _playing; } }

    public tk2dSpriteAnimationClip DefaultClip
    {
        get
        {
            if (Library == null || DefaultClipId < 0 || DefaultClipId >= Library.clips.Count) return null;
            return Library.clips[DefaultClipId];
        }
    }

    public tk2dBaseSprite Sprite
    {
        get
        {
            if (_sprite == null) _sprite = GetComponent<tk2dBaseSprite>();
            return _sprite;
        }
    }

    /// <summary>Plays the current clip, or the default clip when none has been played.</summary>
    public void Play()
    {
        Play(_clip ?? DefaultClip);
    }

    public void Play(string name)
    {
        tk2dSpriteAnimationClip clip = Library != null ? Library.GetClipByName(name) : null;
        if (clip == null)
        {
            Debug.LogError("tk2dSpriteAnimator " + this.name + ": no clip named \"" + name + "\"");
            return;
        }
        Play(clip);
    }

    /// <summary>Starts the clip from its first frame, or from the frame given to SetFrame while stopped.
    /// The clip already playing goes on undisturbed.</summary>
    public void Play(tk2dSpriteAnimationClip clip)
    {
        if (clip == null || (clip == _clip && _playing)) return;
        _version++;
        _clip = clip;
        _frameTime = 0f;
        _frame = _startFrame >= 0 ? Math.Min(_startFrame, Math.Max(clip.frames.Count - 1, 0)) : 0;
        _startFrame = -1;
        _playing = clip.frames.Count > 0;
        if (_playing) EnterFrame(true);
    }

    /// <summary>Stops on the frame shown; the next Play starts the clip over (or at the SetFrame frame).</summary>
    public void Stop()
    {
        _version++;
        _playing = false;
    }

    /// <summary>Shows that frame of the current (else the default) clip. While playing, play goes on from
    /// it; while stopped, the next Play starts there.</summary>
    public void SetFrame(int currFrame)
    {
        tk2dSpriteAnimationClip clip = _clip ?? DefaultClip;
        if (clip == null || clip.frames.Count == 0) return;
        _version++;
        _clip = clip;
        _frame = Mathf.Clamp(currFrame, 0, clip.frames.Count - 1);
        _frameTime = 0f;
        if (!_playing) _startFrame = _frame;
        EnterFrame(_playing);
    }

    private void Start()
    {
        if (playAutomatically && _clip == null) Play(DefaultClip);
    }

    private void Update()
    {
        if (!_playing || _clip == null || _clip.fps <= 0f) return;
        tk2dSpriteAnimationClip clip = _clip;
        int version = _version;
        float frameDuration = 1f / clip.fps;
        _frameTime += Time.deltaTime;
        while (_frameTime >= frameDuration && _version == version)
        {
            _frameTime -= frameDuration;
            int next = _frame + 1;
            if (next >= clip.frames.Count)
            {
                if (clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once)
                {
                    _version++;
                    _playing = false;
                    _frameTime = 0f;
                    if (AnimationCompleted != null) AnimationCompleted(this, clip);
                    return;
                }
                next = 0;
            }
            _frame = next;
            EnterFrame(true);
        }
    }

    /// <summary>Puts the current frame's sprite on the sprite and raises its event if asked.</summary>
    private void EnterFrame(bool raiseEvent)
    {
        tk2dSpriteAnimationClip clip = _clip;
        int index = _frame;
        tk2dSpriteAnimationFrame frame = clip.frames[index];
        tk2dBaseSprite sprite = Sprite;
        if (sprite != null && frame != null)
        {
            if (!string.IsNullOrEmpty(frame.spriteName)) sprite.SetSprite(frame.spriteName);
            else sprite.SetSprite(frame.spriteId);
        }
        if (raiseEvent && frame != null && !string.IsNullOrEmpty(frame.eventInfo) && AnimationEventTriggered != null)
            AnimationEventTriggered(this, clip, index);
    }
}

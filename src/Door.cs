/*
 * A door that slides its sprite along a reusable HOTween tweener. OpenDoor plays the tween forward
 * and CloseDoor plays it backwards, and both play the sound and notify OnDoorStateChanged
 * listeners. It is revertible through LevelLogic: Save keeps the tween's elapsed time and the open
 * flag, so Revert can resume the slide from the same point in the saved direction.
 */
using UnityEngine;
using System;

using Holoville.HOTween;

public class Door : CacheBehaviour, IRevertible {

    public System.Action OnDoorStateChanged;

    bool _isOpened;
    [SerializeField]
    private float duration = 0.3f;
    Tweener _tweener;
    tk2dStaticSpriteBatcher _sprite;
    AudioSource _audioSource;

    object[] _data;

    private void Awake()
    {
        _sprite = cachedTransform.FindChild("Sprite").GetComponent<tk2dStaticSpriteBatcher>();
        _audioSource = cachedTransform.FindChild("AudioSource").GetComponent<AudioSource>();
        // The tweener is built here because it needs the sprite bounds found just above.
        CreateTweener();
    }

    private void Start()
    {
        if (LevelLogic.instance != null)
        {
            LevelLogic.instance.RegisterRevertibleObject(this);
        }
    }

    private void OnDestroy()
    {
        if (LevelLogic.instance != null)
        {
            LevelLogic.instance.UnregisterRevertibleObject(this);
        }
    }

    #region IRevertible implementation

    public void Save()
    {
        if (_data == null)
        {
            _data = new object[2];
        }

        _data[0] = _tweener.elapsed;
        _data[1] = _isOpened;
    }

    public void Revert()
    {
        if (_data == null)
        {
            return;
        }

        _tweener.GoTo((float)_data[0]);
        _isOpened = (bool)_data[1];

        if (_isOpened)
        {
            _tweener.PlayForward();
        }
        else
        {
            _tweener.PlayBackwards();
        }

        DoDoorStateChanged();
    }

    #endregion

    public bool DoorIsOpened()
    {
        return _isOpened;
    }

    public void OpenDoor()
    {
        _tweener.PlayForward();
        _audioSource.Play();
        _isOpened = true;
        DoDoorStateChanged();
    }

    public void CloseDoor()
    {
        _tweener.PlayBackwards();
        _audioSource.Play();
        _isOpened = false;
        DoDoorStateChanged();
    }

    private void CreateTweener()
    {
        // The offset is the sprite's height after rotation minus one unit. A 4 by 2 sprite rotated
        // 90 degrees becomes (-2, 4), so it moves up 3 units in local space.
        Vector3 finish = Vector3.up * (Mathf.Abs((transform.rotation * _sprite.renderer.bounds.size).y) - 1f);
        var parms = new TweenParms()
            .Prop("localPosition", finish)
            .Ease(EaseType.EaseOutQuad)
            .AutoKill(false);
        _tweener = HOTween.To(_sprite.transform, duration, parms);
        // Paused at the start so the door stays closed until OpenDoor plays it; AutoKill(false)
        // keeps the tween alive for reuse in both directions.
        _tweener.Pause();
    }

    private void DoDoorStateChanged()
    {
        if (OnDoorStateChanged != null)
        {
            OnDoorStateChanged();
        }
    }
}

/*
 * Moves a lift between level transforms, stepping its index back and forth between the first and
 * last level when a rider in its trigger presses button A. The level being left picks the motion:
 * a constant-speed glide, an accelerating fall, or none. Skip levels continue on arrival, and a
 * Blocked destination shuts the lift down. Break levels hold the lift until it is landed on three
 * times. Moves run as coroutines that share _levelIndex, _direction and the moving and falling
 * flags, which Save and Revert snapshot for LevelLogic.
 */
using UnityEngine;
using System;
using System.Collections;

using Holoville.HOTween;

public class Lift : ButtonHighlightTrigger, IRevertible
{
    /// <summary>
    /// Number of landings from above that repair a Break level.
    /// </summary>
    const int _jumpToRepair = 3;

    [Serializable]
    public class LiftLevel
    {
        public Transform transform;
        public LiftLevelType levelType;
        public bool onGround;

        /// <summary>
        /// Break levels hold the lift: CanMove and button A refuse to move it until TriggerEnter2D
        /// repairs the level.
        /// </summary>
        public bool isBreak
        {
            get { return levelType == LiftLevelType.Break; }
        }
    }

    [SerializeField]
    private bool isRevertible = true;

    [SerializeField]
    AudioClip _completeLiftingClip;
    [SerializeField]
    protected float _speed = 0.5f;
    [SerializeField]
    protected LiftLevel[] _levels;
    [SerializeField]
    protected bool _isOneWayLift;

    protected int _levelIndex;
    /// <summary>
    /// Normally +1 or -1, and nextLevelIndex flips it at either end. MoveLiftToLevel sets it to a
    /// wider step only for the length of one StartLiftMoving call.
    /// </summary>
    protected int _direction = 1;
    protected int _remainingJumpToRepair = _jumpToRepair;

    public int LevelIndex
    {
        get { return _levelIndex; }
    }

    protected bool _liftMoving;
    protected bool _falling;
    protected bool _active = true;

    protected AudioSource _audioSource;
    protected AudioSource _audioSourceFall;

    GameObject _liftParticles;
    GameObject _fallParticles;
    GameObject _fallParticlesUp;
    Transform _crackDestroyerObject;

    /// <summary>
    /// The setter acts only on a change and mirrors the value on the optional fall particles.
    /// </summary>
    public bool LiftFalling
    {
        get { return _falling; }
        set
        {
            if (value != _falling)
            {
                _falling = value;

                if (_fallParticles != null)
                {
                    _fallParticles.SetActive(_falling);
                }
            }
        }
    }

    object[] _data;

    /// <summary>
    /// Calling OnLiftStoped on activation lets a lift parked on a Skip level move on at once.
    /// </summary>
    public void Activate()
    {
        _active = true;
        OnLiftStoped();
    }

    public void DeActivate()
    {
        _active = false;
    }

    /// <summary>
    /// True only when the lift is active, idle, not falling and not on a Break level; the base
    /// class reads it through conditionIsTrue.
    /// </summary>
    public bool CanMove()
    {
        return _active && !_liftMoving && !_falling && !_levels[_levelIndex].isBreak;
    }


    private void Awake()
    {
        _liftParticles = cachedTransform.FindChild("LiftParticles").gameObject;
        var fallParticles = cachedTransform.FindChild("FallParticles");
        // FallParticles is optional; the other children are looked up without a null check, so
        // each must exist.
        _fallParticles = fallParticles == null ? null : fallParticles.gameObject;
        _fallParticlesUp = cachedTransform.FindChild("FallParticlesUp").gameObject;
        _audioSource = cachedTransform.FindChild("AudioSource").GetComponent<AudioSource>();
        _audioSourceFall = cachedTransform.FindChild("AudioSourceFall").GetComponent<AudioSource>();
        _crackDestroyerObject = cachedTransform.FindChild("CrackDestroyer");
    }

    private void Start()
    {
        // Lifts with isRevertible off are never registered, so LevelLogic never saves or reverts
        // them.
        if (LevelLogic.instance != null && isRevertible)
        {
            LevelLogic.instance.RegisterRevertibleObject(this);
        }
    }

    private void OnDestroy()
    {
        if (LevelLogic.instance != null && isRevertible)
        {
            LevelLogic.instance.UnregisterRevertibleObject(this);
        }
    }

    public override bool conditionIsTrue()
    {
        return CanMove();
    }

    protected override void TriggerEnter2D(Collider2D other)
    {
        base.TriggerEnter2D(other);
        // Parenting the entering collider to the lift makes it ride along; TriggerExit2D clears
        // the parent again.
        other.transform.parent = cachedTransform;

        if (!_liftMoving && _levels[_levelIndex].isBreak)
        {
            Vector2 playerDirection = other.transform.position - cachedTransform.position;
            playerDirection.Normalize();

            // Only a landing from above counts. The normalized offset must point more than 30
            // degrees above horizontal, since sin 30° is 0.5.
            if (playerDirection.y > 0.5f)
            {
                // Each counted landing sinks the lift 0.05 units and replays the stop effects. As
                // the counter goes 3, 2, 1, 0, the third landing turns the level Normal and the
                // lift moves on.
                cachedTransform.position -= Vector3.up * 0.05f;
                _remainingJumpToRepair--;
                OnLiftStoped();

                if (_remainingJumpToRepair <= 0)
                {
                    _levels[_levelIndex].levelType = LiftLevelType.Normal;
                    DoUpDown();
                    _remainingJumpToRepair = _jumpToRepair;
                }
            }
        }
    }

    protected override void TriggerExit2D(Collider2D other)
    {
        base.TriggerExit2D(other);
        other.transform.parent = null;
    }

    protected override void UpdateTriggered2D(Collider2D other)
    {
        base.UpdateTriggered2D(other);

        if (!_active)
        {
            return;
        }

        // Button A starts the next step only while the lift is idle and not on a Break level.
        if (UI_Manager.instance.uiHUD.ButtonAClicked() && !_liftMoving && !_levels[_levelIndex].isBreak)
        {
            DoUpDown();
        }
    }

    #region IRevertible implementation

    /// <summary>
    /// Snapshot of position, index, direction and the moving, active and falling flags, replaced on
    /// each Save.
    /// </summary>
    public void Save()
    {
        _data = new object[6];
        _data[0] = cachedTransform.position;
        _data[1] = _levelIndex;
        _data[2] = _direction;
        _data[3] = _liftMoving;
        _data[4] = _active;
        _data[5] = LiftFalling;
    }

    public void Revert()
    {
        if (_data == null)
        {
            return;
        }

        if (_crackDestroyerObject)
        {
            _crackDestroyerObject.gameObject.SetActive(false);
        }

        // A fall that the revert stops below ends its camera shake and sound here.
        if (LiftFalling)
        {
            GameCameraManager.instance.StopShakeCamera();
            StopSound(_audioSourceFall);
        }

        cachedTransform.position = (Vector3)_data[0];
        _levelIndex = (int)_data[1];
        _direction = (int)_data[2];
        _liftMoving = (bool)_data[3];
        _active = (bool)_data[4];
        LiftFalling = (bool)_data[5];

        // Every running move is stopped, so a saved move restarts from the saved position toward
        // the saved level index.
        StopAllCoroutines();

        if (_liftMoving)
        {
            StartCoroutine(IEUpDown());
            PlaySound(_audioSource);
        }
        else
        {
            StopSound(_audioSource);
        }
    }

    #endregion

    /// <summary>
    /// Advances the index one step in the current direction, then starts the motion chosen by the
    /// level being left.
    /// </summary>
    public void DoUpDown()
    {
        nextLevelIndex();
        StartLiftMoving();
    }

    public void MoveLiftToLevel(int targetLevelIndex)
    {
        var saveDirection = _direction;

        // Setting _direction to the whole step keeps _levelIndex - _direction equal to the
        // starting level in StartLiftMoving. Going from 1 to 3 gives a step of 2, so level 1's
        // type picks the motion.
        _direction = targetLevelIndex - _levelIndex;

        _levelIndex = targetLevelIndex;

        StartLiftMoving();

        // The previous direction comes back and is then forced inward if the lift now stands at an
        // end.
        _direction = saveDirection;
        checkDirection();
    }

    void StartLiftMoving()
    {
        StopAllCoroutines();

        // Indexes the level being left; Blocked starts no coroutine, so the lift stays where it
        // is.
        switch (_levels[_levelIndex - _direction].levelType)
        {
            case LiftLevelType.Normal:
            case LiftLevelType.Skip: StartCoroutine(IEUpDown()); break;
            case LiftLevelType.Fall: StartCoroutine(IELiftFall()); break;
            case LiftLevelType.Blocked: break;
        }

        // A Blocked destination shuts the lift down and unparents the player through
        // TriggerExit2D.
        if (_levels[_levelIndex].levelType == LiftLevelType.Blocked)
        {
            _active = false;
            triggerEnabled = false;
            TriggerExit2D(LevelLogic.instance.player.collider2D);
        }
    }

    public void ReturnToPreviousLevel()
    {
        // Reversing first makes nextLevelIndex step back the way the lift came, unless it stands
        // at an end, where checkDirection overrides the direction.
        _direction *= -1;
        DoUpDown();
    }

    /// <summary>
    /// Steps the index and always falls, whatever the type of the level being left.
    /// </summary>
    public void FallToNextLevel()
    {
        nextLevelIndex();
        StopAllCoroutines();
        StartCoroutine(IELiftFall());
    }

    protected virtual void OnLiftStoped()
    {
        _liftParticles.SetActive(true);
        _audioSource.PlayOneShot(_completeLiftingClip);

        // Skip levels are passed through: arriving on one starts the next step at once.
        if (_levels[_levelIndex].levelType == LiftLevelType.Skip)
        {
            DoUpDown();
        }
    }

    void checkDirection()
    {
        // With 3 levels, index 2 turns the direction to -1 and index 0 turns it to 1, so the index
        // runs 0, 1, 2, 1, 0.
        if (_levelIndex == _levels.Length - 1)
        {
            _direction = -1;
        }
        else if (_levelIndex == 0)
        {
            _direction = 1;
        }
    }

    void nextLevelIndex()
    {
        checkDirection();
        _levelIndex += _direction;
    }

    IEnumerator IEUpDown()
    {
        if (_crackDestroyerObject)
        {
            _crackDestroyerObject.gameObject.SetActive(true);
        }

        // Waiting on the nested coroutine keeps the crack destroyer active for the whole move.
        yield return StartCoroutine(IEMoveLift(_speed));

        if (_crackDestroyerObject)
        {
            _crackDestroyerObject.gameObject.SetActive(false);
        }

        OnLiftStoped();

        // A one-way lift switches itself off after one move, except on a Break level, which still
        // needs repairing.
        if (_isOneWayLift && !_levels[_levelIndex].isBreak)
        {
            _active = false;
        }
    }

    IEnumerator IELiftFall()
    {
        GameCameraManager.instance.ShakeCamera();

        _audioSourceFall.volume = 1;
        PlaySound(_audioSourceFall);

        if (_crackDestroyerObject)
        {
            _crackDestroyerObject.gameObject.SetActive(true);
        }

        LiftFalling = true;
        // The acceleration is gravity's magnitude, so the fall speeds up like a free-falling body.
        yield return StartCoroutine(IEMoveLiftWithAcceleration(Mathf.Abs(Physics2D.gravity.y)));
        LiftFalling = false;

        if (_crackDestroyerObject)
        {
            _crackDestroyerObject.gameObject.SetActive(false);
        }

        _liftParticles.SetActive(true);

        if (_levels[_levelIndex].onGround)
        {
            // Deactivating and then reactivating restarts the ground particles, and the camera
            // keeps shaking until their lifetime has passed.
            _fallParticlesUp.SetActive(false);
            _fallParticlesUp.SetActive(true);
            float particleLifeTime = _fallParticlesUp.GetComponent<ParticleSystem>().startLifetime;

            yield return new WaitForSeconds(particleLifeTime);
        }
        else
        {
            // A fall that ends off the ground plays the normal arrival clip instead.
            _audioSource.PlayOneShot(_completeLiftingClip);
        }

        GameCameraManager.instance.StopShakeCamera();
    }

    protected IEnumerator IEMoveLift(float speed)
    {
        _liftMoving = true;

        // Vector3.MoveTowards returns the target exactly once it lies within the step, so the loop
        // ends on arrival. When Time.deltaTime is 0 the step is 0 and the moving sound stops.
        while (cachedTransform.position != _levels[_levelIndex].transform.position)
        {
            var distance = speed * Time.deltaTime;

            if (distance <= 0.0f)
            {
                if (_audioSource.isPlaying)
                {
                    _audioSource.Stop();
                }
            }
            else if(!_audioSource.isPlaying)
            {
                _audioSource.Play();
            }

            cachedTransform.position = Vector3.MoveTowards(cachedTransform.position , _levels[_levelIndex].transform.position ,distance);
            yield return new WaitForEndOfFrame();
        }

        _audioSource.Stop();
        _liftMoving = false;
    }

    protected IEnumerator IEMoveLiftWithAcceleration(float acceleration)
    {
        var speed = 0.0f;

        _liftMoving = true;

        while (cachedTransform.position != _levels[_levelIndex].transform.position)
        {
            var distance = speed * Time.deltaTime;

            if (distance <= 0.0f)
            {
                if (_audioSourceFall.isPlaying)
                {
                    _audioSourceFall.Stop();
                }
            }
            else if (!_audioSourceFall.isPlaying)
            {
                _audioSourceFall.Play();
            }

            // Speed starts at 0 and grows by the acceleration each second. With gravity at 9.81,
            // it reaches about 9.81 units per second after one second of falling.
            cachedTransform.position = Vector3.MoveTowards(cachedTransform.position, _levels[_levelIndex].transform.position, speed * Time.deltaTime);
            speed += acceleration * Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        // The fall sound fades in its own coroutine, so _liftMoving clears before the fade ends.
        StartCoroutine(IEMuteAudioSource(_audioSourceFall));
        _liftMoving = false;
    }

    protected void PlaySound(AudioSource source)
    {
        if (source != null)
        {
            source.Play();
        }
    }

    protected void StopSound(AudioSource source)
    {
        if (source != null)
        {
            source.Stop();
        }
    }

    protected IEnumerator IEMuteAudioSource(AudioSource source)
    {
        // Waits for the volume tween to reach 0 before stopping; IELiftFall sets the volume back
        // to 1 before the next fall.
        yield return StartCoroutine(
            AnimationUtils.WaitForComplete(
            AnimationUtils.animateVolume(source, source.volume, 0, UpdateType.Update)));

        source.Stop();
    }
}

/*
 * Drives a creature whose jaws sprite catches objects, pulls them in by tweening its y-scale, then
 * eats them or spits them out. Each physics step, FixedUpdate moves food that overlaps the jaws
 * under StickObjectsRoot. When no body clip is playing, it starts the push tween, which shrinks
 * the jaws. Reshape keeps JawsEnd, and with it the caught objects, at the jaws' lower edge.
 * Entering the trigger plays the eat clip. Its "Swallow" and "Spit" frame events move food into or
 * out of FoodObjectsRoot. When a clip finishes, the handler picks the next clip or tween. Save and
 * Revert snapshot the animator, the tweens and the swallowed materials.
 */
using System.Linq;
using Holoville.HOTween;
using UnityEngine;
using System.Collections.Generic;

public class GidnoraControl : BaseTrigger, IRevertible
{
    private const string EAT_CLIP_NAME = "gidnora_eat";
    private const string SPIT_CLIP_NAME = "gidnora_spit";
    private const string OPEN_CLIP_NAME = "gidnora_open";

    [SerializeField] private AnimationCurve _pushCurve;
    [SerializeField] private AudioClip _biteClip;
    [SerializeField] private AudioClip _spitClip;
    [SerializeField] private AudioClip[] _eatClips;

    private tk2dSprite _jawsSprite;
    private Transform _jawsEnd;

    private Transform _stickObjectsRoot;
    private Transform _foodObjectsRoot;
    private AudioSource _audioSource2D;
    private AudioSource _audioSource3D;
    private ParticleSystem _droolingParticles;

    private Tweener _twPush;
    private Tweener _twPull;
    /// <summary>
    /// Holds the physics materials of swallowed objects. IsFood rejects any collider whose shared
    /// material is in this list, so once one object with a material is swallowed, every object with
    /// that material is ignored.
    /// </summary>
    private List<PhysicsMaterial2D> _triedMaterials = new List<PhysicsMaterial2D>();

    private tk2dSpriteAnimator _bodySpriteAnimator;

    private object[] _data;

    private bool isPushTorgue
    {
        get { return _twPush != null && !_twPush.isPaused && !_twPush.isEmpty; }
    }

    private bool isPullTorgue
    {
        get { return _twPull != null && !_twPull.isPaused && !_twPull.isEmpty; }
    }

    /// <summary>
    /// These three checks read the name of the clip that is playing, so each is false whenever the
    /// animator is stopped.
    /// </summary>
    private bool isEat
    {
        get { return _bodySpriteAnimator.Playing && _bodySpriteAnimator.CurrentClip.name == EAT_CLIP_NAME; }
    }

    private bool isSpit
    {
        get { return _bodySpriteAnimator.Playing && _bodySpriteAnimator.CurrentClip.name == SPIT_CLIP_NAME; }
    }

    private bool isOpen
    {
        get { return _bodySpriteAnimator.Playing && _bodySpriteAnimator.CurrentClip.name == OPEN_CLIP_NAME; }
    }

    void Awake()
    {
        _jawsSprite = cachedTransform.FindChild("Jaws/Sprite").GetComponent<tk2dSprite>();
        _jawsEnd = cachedTransform.FindChild("Jaws/JawsEnd");
        _stickObjectsRoot = cachedTransform.FindChild("Jaws/JawsEnd/StickObjectsRoot");
        _foodObjectsRoot = cachedTransform.FindChild("Body/FoodObjectsRoot");
        _audioSource2D = cachedTransform.FindChild("AudioSource2D").GetComponent<AudioSource>();
        _audioSource3D = cachedTransform.FindChild("AudioSource3D").GetComponent<AudioSource>();
        _droolingParticles = cachedTransform.FindChild("Body/DrollingParticle").GetComponent<ParticleSystem>();

        _bodySpriteAnimator = cachedTransform.FindChild("Body/Sprite").GetComponent<tk2dSpriteAnimator>();
    }

    void Start()
    {
        if (LevelLogic.instance != null)
            LevelLogic.instance.RegisterRevertibleObject(this);
    }

    void OnEnable()
    {
        _bodySpriteAnimator.AnimationEventTriggered += HandleAnimationEvent;
        _bodySpriteAnimator.AnimationCompleted += HandleAnimationCompleted;

        _bodySpriteAnimator.Sprite.SpriteChanged += OnSpriteChanged;
    }


    void OnDisable()
    {
        _bodySpriteAnimator.AnimationEventTriggered -= HandleAnimationEvent;
        _bodySpriteAnimator.AnimationCompleted -= HandleAnimationCompleted;

        _bodySpriteAnimator.Sprite.SpriteChanged -= OnSpriteChanged;
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        // Scans the jaws sprite's rendered bounds on _layerMask every physics step. Food found
        // there becomes a child of the stick root and follows JawsEnd.
        var bounds = _jawsSprite.renderer.bounds;
        var overlaps = Physics2D.OverlapAreaAll(bounds.min, bounds.max, _layerMask);

        foreach (var overlap in overlaps)
        {
            if (IsFood(overlap))
                AddStickObject(overlap.rigidbody2D);
        }

        // While pushing, eat sounds play back to back. A new random clip is picked only once the
        // previous one has finished, and the int Random.Range excludes its upper bound, so any
        // index from 0 to Length-1 can come up.
        if (isPushTorgue)
        {
            if (!_audioSource2D.isPlaying)
            {
                _audioSource2D.clip = _eatClips[Random.Range(0, _eatClips.Length)];
                _audioSource2D.Play();
            }
            _droolingParticles.enableEmission = true;
        }
        else
        {
            _audioSource2D.Stop();
            _droolingParticles.enableEmission = false;
        }

        // While a body clip plays, HandleAnimationCompleted decides the next tween itself, so this
        // step doesn't push.
        if (_bodySpriteAnimator.Playing)
            return;

        if (_stickObjectsRoot.childCount > 0 && !isPushTorgue)
            PushTorgue();
    }

    void OnDestroy()
    {
        if (LevelLogic.instance != null)
            LevelLogic.instance.UnregisterRevertibleObject(this);
    }

    protected override void TriggerEnter2D(Collider2D other)
    {
        // A new entry restarts the eat clip only if it isn't already playing. It also freezes the
        // jaws at their current scale by killing both tweens.
        if (!isEat)
        {
            Eat();

            if (_twPush != null)
                _twPush.Kill();

            if (_twPull != null)
                _twPull.Kill();
        }
    }

    public void Save()
    {
        if (_data == null)
            _data = new object[9];

        // ToList copies the list, so materials added later don't change the snapshot. Revert
        // copies it again, so the same snapshot can be restored more than once.
        _data[0] = _triedMaterials.ToList();
        _data[1] = _jawsSprite.transform.localScale;
        _data[2] = _droolingParticles.enableEmission;
        _data[3] = _bodySpriteAnimator.Sprite.spriteId;
        // With no current clip, the frame is stored as 0 and the default clip is stored in slot 5.
        _data[4] = _bodySpriteAnimator.CurrentClip != null ? _bodySpriteAnimator.CurrentFrame : 0;
        _data[5] = _bodySpriteAnimator.CurrentClip ?? _bodySpriteAnimator.DefaultClip;
        _data[6] = _bodySpriteAnimator.Playing;
        _data[7] = isPushTorgue;
        _data[8] = isPullTorgue;
    }

    public void Revert()
    {
        if ( _data == null )
            return;

        // Tweens, sound and animation are stopped before restoring, so that only the saved state
        // restarts.
        KillAllTweener();
        _audioSource2D.Stop();
        _bodySpriteAnimator.Stop();

        _triedMaterials =  (_data[0] as List<PhysicsMaterial2D>).ToList();
        _jawsSprite.transform.localScale = (Vector3)  _data[1];

        _droolingParticles.enableEmission = (bool) _data[2];
        _bodySpriteAnimator.Sprite.SetSprite((int) _data[3]);
        if ((bool) _data[6])
        {
            // The frame is set after Play so playback resumes from the saved frame.
            _bodySpriteAnimator.Play((tk2dSpriteAnimationClip) _data[5]);
            _bodySpriteAnimator.SetFrame((int) _data[4]);
        }
        // PushTorgue and PullTorgue each kill both tweens first, so only one can end up running.
        // Its duration comes from the scale restored just above.
        if ((bool) _data[7])
            PushTorgue();
        if( (bool) _data[8])
            PullTorgue();

        // Places JawsEnd for the restored scale right away, without waiting for a tween update.
        Reshape();
    }

    private void Eat()
    {
        _bodySpriteAnimator.Play(EAT_CLIP_NAME);
    }

    private void Spit()
    {
        _bodySpriteAnimator.Play(SPIT_CLIP_NAME);
    }

    private void Open()
    {
        _bodySpriteAnimator.Play(OPEN_CLIP_NAME);
    }

    private void PushTorgue()
    {
        KillAllTweener();

        var tp = new TweenParms()
                    .Prop("localScale", new Vector3(1f, 0f, 1f))
                    .Ease(_pushCurve)
                    .AutoKill(true)
                    .OnUpdate(Reshape);

        // The duration is proportional to the current y-scale. A scale of 1 takes 10 s and 0.4
        // takes 4 s, so the jaws close at the same average rate from any start toward y = 0,
        // shaped by _pushCurve.
        _twPush = HOTween.To(_jawsSprite.transform, 10f *  _jawsSprite.transform.localScale.y, tp);
    }

    private void PullTorgue()
    {
        KillAllTweener();

         var tp = new TweenParms()
                    .Prop("localScale", Vector3.one)
                    .Ease(EaseType.Linear)
                    .AutoKill(true)
                    .OnUpdate(Reshape);

        // Pulls back to full scale at 5 s per unit still missing. From y = 0.4 this takes 5 × 0.6
        // = 3 s, and from y = 1 the duration is 0.
        _twPull = HOTween.To(_jawsSprite.transform, 5f * (1f - _jawsSprite.transform.localScale.y), tp);
    }

    private bool IsFood(Collider2D c)
    {
        // Food must be a non-trigger collider with a tag in _tagMask, a material not yet
        // swallowed, and a Rigidbody2D.
        if (c.isTrigger)
            return false;

        if (!_tagMask.tags.Contains(c.tag))
            return false;

        if (_triedMaterials.Contains(c.sharedMaterial))
            return false;

        if (!c.rigidbody2D)
            return false;

        return true;
    }

    private void AddStickObject(Rigidbody2D rgdb)
    {
        // Making the body kinematic stops physics from pulling it off the jaws. Its x is snapped
        // to the stick root, and its y is clamped into the jaws sprite's vertical bounds.
        rgdb.isKinematic = true;
        rgdb.transform.parent = _stickObjectsRoot;
        rgdb.transform.SetPositionX(_stickObjectsRoot.position.x);
        rgdb.transform.SetPositionY(Mathf.Clamp(rgdb.transform.position.y, _jawsSprite.renderer.bounds.min.y,
            _jawsSprite.renderer.bounds.max.y));
    }

    private void RemoveStickObject(Rigidbody2D rgdb)
    {
        // Undoes the sticking: physics takes over again and the object is detached to the scene
        // root.
        rgdb.isKinematic = false;
        rgdb.transform.parent = null;
    }

    private void HandleAnimationEvent(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNo)
    {
        var frame = clip.GetFrame(frameNo);

        // On "Swallow", food within 1.5 units of the food root is recorded by material and moved
        // under that root. If the swallowed body is the player's, the player dies.
        if (frame.eventInfo == "Swallow")
        {
            var overlaps = Physics2D.OverlapCircleAll(_foodObjectsRoot.position, 1.5f, _layerMask);
            foreach (var overlap in overlaps)
            {
                if (IsFood(overlap))
                {
                    _triedMaterials.Add(overlap.sharedMaterial);
                    overlap.transform.SetPositionXY(_foodObjectsRoot.position);
                    overlap.transform.parent = _foodObjectsRoot;

                    if( overlap.rigidbody2D == LevelLogic.instance.player.rigidbody2D)
                    {
                        LevelLogic.instance.player.PlayerDie();
                    }
                }
            }

            _audioSource3D.PlayOneShot(_biteClip);
        }

        // On "Spit", every Rigidbody2D found under the food root is released back to physics.
        if (frame.eventInfo == "Spit")
        {
            var rgdbs = _foodObjectsRoot.GetComponentsInChildren<Rigidbody2D>();
            foreach (var rgdb in rgdbs)
            {
                RemoveStickObject(rgdb);
            }

            _audioSource3D.PlayOneShot(_spitClip);
        }
    }

    private void HandleAnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
    {
        // After eating, the creature spits if it holds food and opens if it holds nothing. If the
        // player is among the food, no clip follows, so no tween starts from here either.
        if (clip.name == EAT_CLIP_NAME)
        {
            if (_foodObjectsRoot.childCount > 0)
            {
                if( !_foodObjectsRoot.GetComponentInChildren<PlayerControl>()) 
                    Spit();
            }
            else
                Open();
        }

        // After spitting or opening, the jaws shrink again if something is stuck to them;
        // otherwise they extend back to full scale.
        if (clip.name == SPIT_CLIP_NAME || clip.name == OPEN_CLIP_NAME)
        {
            if (_stickObjectsRoot.childCount > 0)
                PushTorgue();
            else
                PullTorgue();
        }
    }

    private void OnSpriteChanged(tk2dBaseSprite obj)
    {
        var bounds = _bodySpriteAnimator.renderer.bounds;

        // Puts the food root 0.5 units above the bottom of the body sprite's bounds, recomputed on
        // each sprite change. For example, a center y of 2 with an extent of 1.5 gives y = 2 − 1.0
        // = 1.0.
        _foodObjectsRoot.SetPositionXY((Vector2)bounds.center - (Vector2)Vector3.up * (bounds.extents.y - 0.5f));
    }

    private void KillAllTweener()
    {
        if (_twPush != null)
            _twPush.Kill();

        if (_twPull != null)
            _twPull.Kill();
    }

    private void Reshape()
    {
        // Keeps JawsEnd's z and sets its x and y to the jaws sprite position minus the sprite's
        // rendered height. A sprite at (3, 5) with height 2 puts JawsEnd at (3, 3).
        _jawsEnd.position = Vector3.Scale(_jawsEnd.position, Vector3.forward);
        _jawsEnd.position += (Vector3)((Vector2)_jawsSprite.transform.position - Vector2.up * _jawsSprite.renderer.bounds.size.y);
    }

}

/*
 * Physics-driven spider that moves in a direction set through Accelerate. Each physics step
 * applies the force needed to reach its target speed, stops pushing when ground blocks the way,
 * jumps when standing on ground, faces its heading and picks the idle or run animation. Damage
 * lowers its life; at zero or below it moves to a ground-only layer, disables its trigger and its
 * own updates, plays the bullet or fire death and destroys itself.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class SpiderControl : CacheBehaviour {


    public enum DamageTypeEnum{
        Bullet = 0,
        Fire = 1
    };

    public enum SpiderStateEnum {
        Idle = 0,
        Run = 1,
        DieWithBullet = 2,
        DieWithFire = 3
    }
    
    [SerializeField] private float _maxSpeed = 2;
    [SerializeField] private float _jumpForce = 1000;
    [SerializeField] private float _life = 1f;
    [SerializeField] private AudioClip _diedBulletClip;
    [SerializeField] private AudioClip _diedFireClip;
    [SerializeField] private AudioClip _spiderRoar;
    [SerializeField] private AudioClip[] _bulletDamageClips;
    
    private const float DieWithBulletDuration = 3;
    private const float DieWithFireDuration = 2;
    
    private float _currentLife;
    private SpiderStateEnum _state;
    private ParticleSystem _particles;
    private tk2dSpriteAnimator _spriteAnimator;
    private tk2dSprite _sprite;
    private AudioSource _audioSource;
    private Collider2D _trigger;
    private int _accelerationX;
    private int _accelerationY;

    /// <summary>
    /// Setting State always plays the matching clip before storing it. While the body is
    /// non-kinematic, FixedUpdate overwrites any state set from outside on the next step.
    /// </summary>
    public SpiderStateEnum State
    {
        get { return _state; }
        set
        {
            switch (value)
            {
                case SpiderStateEnum.Idle:
                    _spriteAnimator.Play("Spider_idle");
                    break;
                case SpiderStateEnum.Run:
                    _spriteAnimator.Play("Spider_run");
                    break;
                case SpiderStateEnum.DieWithBullet:
                    _spriteAnimator.Play("Spider_die");
                    break;
                case SpiderStateEnum.DieWithFire:
                    _spriteAnimator.Play("Player_die");
                    break;
            }
            _state = value;
        }
    }
    private void Awake() {
        _spriteAnimator = GetComponent<tk2dSpriteAnimator>();
        _sprite = GetComponent<tk2dSprite>();
        _audioSource = cachedTransform.FindChild("AudioSource").GetComponent<AudioSource>();
        _trigger = cachedTransform.FindChild("Trigger").GetComponent<Collider2D>();
        var particleTransform = cachedTransform.FindChild("SpiderBloodParticle");
        _particles = particleTransform == null ? null : particleTransform.GetComponent<ParticleSystem>();
    }

    private void Start() {
        _currentLife = _life;
    }


    private void FixedUpdate() {

        // A kinematic body gets no forces, no facing change and no state change.
        if (cachedRigidbody2D.isKinematic) {
            return;
        }

        var velocity = cachedRigidbody2D.velocity;
        var maxVelocityX = _accelerationX * _maxSpeed;       
        
        var bounds = cachedCollider2D.bounds;
        
        // Force to close the gap to the target speed in one step. With direction 1, _maxSpeed 2,
        // velocity.x 0.5, mass 1 and a 0.02 s step, (2 - 0.5) * 1 / 0.02 = 75 to the right.
        var relVelocity = (maxVelocityX - velocity.x) * Vector2.right * cachedRigidbody2D.mass / Time.fixedDeltaTime;        
        
        var frontPoint = bounds.center + Vector3.right * _accelerationX * (bounds.extents.x + 1);        
             
        // Ground within half-width plus 1 unit ahead cancels the horizontal push, so the spider
        // does not drive into walls.
        var hitResult = Physics2D.Linecast(bounds.center, frontPoint, 1 << LayerMask.NameToLayer("Ground"));
        if (hitResult.collider != null) {            
            relVelocity.x = 0;                        
        }     
        
        // It jumps only when ground lies within half-height plus 1 unit below, vertical speed is
        // exactly 0, and Accelerate set y to 1.
        var jumpResult = Physics2D.Linecast(bounds.center, bounds.center - Vector3.up * (bounds.extents.y + 1), 1 << LayerMask.NameToLayer("Ground"));
        if (jumpResult.collider != null && velocity.y == 0) {
            relVelocity += _accelerationY * Vector2.up* _jumpForce;
        }
        
        cachedRigidbody2D.AddForce(relVelocity);

        // Facing follows the last non-zero direction; with x at 0 the scale is left as is.
        if (_accelerationX != 0) {
            cachedTransform.localScale = new Vector3(Mathf.Sign(_accelerationX), 1, 1);
        }

        // A falling spider shows idle; otherwise, more than 0.5 horizontal speed shows run.
        if (velocity.y < 0)
        {
            State = SpiderStateEnum.Idle;
        }
        else if (Mathf.Abs(velocity.x) > 0.5f)
        {
            State = SpiderStateEnum.Run;
        }
        else
        {
            State = SpiderStateEnum.Idle;
        }
    }

    public void Accelerate(int x, int y)
    {
        // x is clamped to -1..1 and y to 0 or 1. Accelerate(5, 3) gives 1 and 1; Accelerate(-2,
        // -1) gives -1 and 0.
        _accelerationX = Mathf.Clamp(x, -1, 1);
        _accelerationY = (int)Mathf.Clamp01(y);
    }

    public void ReceiveDamage(DamageTypeEnum damageType, float damage)
    {
        _currentLife -= damage;

        switch (damageType)
        {
            case DamageTypeEnum.Bullet :
                var clipInx = Random.Range(0, _bulletDamageClips.Length);
                // Bullet hits play a random clip at 0.1 to 0.5 volume; fire damage plays no sound
                // here.
                _audioSource.PlayOneShot(_bulletDamageClips[clipInx], Random.Range(0.1f, 0.5f));
                break;
            case DamageTypeEnum.Fire :
                break;
        }

        if (_currentLife <= 0)
        {
            StartCoroutine(IEDie(damageType));
        }
    }

    public void BulletHit(Collider2D collider)
    {        
        if(_particles != null)
            _particles.Play();
    }

    private IEnumerator IEDie(DamageTypeEnum damageType)
    {
        // Moving to the OnlyGround layer and disabling both the trigger and this component stop
        // further contact and FixedUpdate during the death, which ends in Destroy.
        gameObject.layer = LayerMask.NameToLayer("OnlyGround");
        _trigger.enabled = false;
        enabled = false;                 
        switch (damageType)
        {
            case DamageTypeEnum.Bullet:
                yield return StartCoroutine(IEDieWithBullet());
                break;
            case DamageTypeEnum.Fire:
                yield return StartCoroutine(IEDieWithFire());
                break;
        }
        Destroy(gameObject);
    }

    private IEnumerator IEDieWithBullet()
    {
        State = SpiderStateEnum.DieWithBullet;
        Color toColor = _sprite.color;
        toColor.a = 0;
        _audioSource.PlayOneShot(_diedBulletClip);
        // Fades the sprite alpha to 0 over 3 s and waits for the tween to finish.
        Tweener tweener = HOTween.To(_sprite, DieWithBulletDuration, new TweenParms().Prop("color", toColor));
        yield return StartCoroutine(tweener.WaitForCompletion());          
    }

    private IEnumerator IEDieWithFire()
    {
        State = SpiderStateEnum.DieWithFire;
        _audioSource.PlayOneShot(_diedFireClip);
        yield return new WaitForSeconds(DieWithFireDuration);      
    }

    public void SpiderRoar()
    {
        _audioSource.PlayOneShot(_spiderRoar);
    }

    public void SetDeathTriggerEnable(bool enable)
    {
        // Takes the first PlayerDeathTrigger found on this object or its children; if none is
        // found, nothing changes.
        var deathTrigger = transform.GetComponentInChildren<PlayerDeathTrigger>();
        if (deathTrigger != null)
        {
            deathTrigger.triggerEnabled = enable;
        }
    }
}

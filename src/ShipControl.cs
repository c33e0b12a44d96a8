/*
 * Flies a ship that carries the stunned, collider-less player, who is reparented to it and kept at
 * its position each frame. Holding button B pushes the ship up. While accelerating, the x velocity
 * is forced to speed every physics step. When control is allowed, Run first adds steering or a
 * minimum push. A player death triggers DestroyShip, which hides the ship and plays explosion
 * parts and animations. Revert waits one second at the initial point, then tweens speed back and
 * restores physics and control. PlayOutroAnimation moves the ship to a finish point.
 */
using System.Collections.Generic;
using System.Linq;
using Holoville.HOTween;
using UnityEngine;
using System.Collections;

public class ShipControl : MonoBehaviour, IRevertible
{

    /// <summary>
    /// The speed that IERevert tweens back to. SetMoveSpeed sets it, and DestroyShip stores the
    /// speed at the time of death.
    /// </summary>
    private float _newSpeed;
    private float _newTimeToChange;

    [SerializeField]
    private tk2dSprite _backgroundBlack;

    [SerializeField]
    private RandomExplodedParts[] partsObjects;
    [SerializeField]
    private bool accelerate;
    [SerializeField]
    private tk2dSprite shipSprite;
    [SerializeField]
    private tk2dSpriteAnimator[] spriteAnimators;
    [SerializeField]
    private AudioClip hyperJumpClip; 
    [SerializeField]
    private AudioClip flyStartClip;
    [SerializeField]
    private AudioClip flyEndClip;
	
	public Transform initialPositionTransform;
	
    private static System.Random rnd = new System.Random();

    public float speed = -10f;
    [SerializeField]
    private float moveForce = 10f;
    [SerializeField]
    private float boomRange = 10f;
    public float UpSpeed = 8f;
    public int UpdatesBeforeKinematic = 20;

    public float maxSpeed = 2f;
    public AudioClip[] collideClips;

    protected Transform _engineLeft;
    protected Transform _engineRight;
    protected tk2dSprite _engineMain;
	private Transform groundCheckMiddle;
    private ParticleSystem SparkParticles;

    private Rigidbody2D cachedRigidbody2d;

    protected bool _engineActive;
    private int _updateCount;

    private bool isFlying; //fly up

    private bool grounded;
    [SerializeField]
    private bool allowContol;
    private bool stunned;

    private object[] data;
    public Transform finishAnimationPoint;

    /// <summary>
    /// The engine objects are toggled only when the value actually changes.
    /// </summary>
    protected bool EngineActive
    {
        get { return _engineActive; }
        set
        {
            if (value != _engineActive)
            {
                _engineActive = value;
                _engineLeft.gameObject.SetActive(_engineActive);
                _engineRight.gameObject.SetActive(_engineActive);
            }
        }
    }

    private void SetShipVelocity() 
    {
	    // Keeps the vertical velocity and replaces the horizontal one with speed, so the default
	    // of −10 moves the ship toward negative x.
	    cachedRigidbody2d.velocity = new Vector2(speed, cachedRigidbody2d.velocity.y); //update velocity regarding move speed
    }

    /// <summary>
    /// speed changes at once here. The same value is remembered as the target for a later revert.
    /// </summary>
    public void SetMoveSpeed(int newSpeed, float TimeToChange)
    {
        _newSpeed = newSpeed;
        _newTimeToChange = TimeToChange;

        speed = newSpeed;
    }

    public void SetInitialPoint(Transform initTransform)
    {
        initialPositionTransform = initTransform;
    }

    public void EnableMoving(bool enabled)
    {
        accelerate = enabled;
    }

    void Awake()
    {
        cachedRigidbody2d = this.rigidbody2D;

        var tr = transform;
        _engineLeft = tr.FindChild("EngineLeft");
        _engineRight = tr.FindChild("EngineRight");
        _engineMain = tr.FindChild("EngineMain").GetComponent<tk2dSprite>();
		groundCheckMiddle = tr.FindChild("groundCheckMiddle");
        SparkParticles = tr.FindChild("SparkParticles/Sparks").GetComponent<ParticleSystem>();
		// Awake reads LevelLogic.instance without a null check, so the instance must exist by
		// then.
		initialPositionTransform = LevelLogic.instance.playerSpawnPoint;
    }

    void Start()
    {
        // StunPlayer waits frame by frame until the player exists.
        StartCoroutine(StunPlayer());
        LevelLogic.instance.RegisterRevertibleObject(this);
    }

    void OnDestroy()
    {
        if( LevelLogic.instance != null )
            LevelLogic.instance.UnregisterRevertibleObject(this);
    }

    public void EnableAcceleration(float MoveForce)
    {
        moveForce = MoveForce;
        accelerate = true;
    }

    public void EnableShipControl()
    {
        allowContol = true;
    }

    void Update()
    {
        ++_updateCount;
		
		followShip();
		
        if (UI_Manager.instance.uiHUD.ButtonB.isClicked)
        {
            audio.PlayOneShot(flyStartClip,0.6f);
        }

        if (UI_Manager.instance.uiHUD.ButtonB.isUped)
        {
            audio.Stop();
            audio.PlayOneShot(flyEndClip,0.6f);
        }

        // Flying holds only while control is allowed and B is pressed. Any other frame clears it
        // and stops the looping engine sound.
        if (allowContol && UI_Manager.instance.uiHUD.ButtonB.isPressed)
        {
            isFlying = true;
            if (!audio.isPlaying)
            {
                audio.Play();
            }
        }
        else
        {          
            isFlying = false;
            audio.Stop();
        }

        // Side engines show only while the ship moves upward.
        EngineActive = rigidbody2D.velocity.y > 0;

        // Emits five sparks every frame the ship touches ground.
        if (grounded)
        {
            CollideEarth();
        }
    }

    private void CollideEarth()
    {
        SparkParticles.Emit(5);
    }

    void FixedUpdate()
    {
        // The ship counts as grounded when a line from its position to groundCheckMiddle hits the
        // Ground layer.
        grounded = Physics2D.Linecast(transform.position, groundCheckMiddle.position, 1 << LayerMask.NameToLayer("Ground"));

        if (isFlying)
        {
            rigidbody2D.AddForce(new Vector2(0, UpSpeed), ForceMode2D.Force);
        }

        // Run is applied first. SetShipVelocity then sets the x velocity to speed in the same
        // step.
        if( allowContol && accelerate )
        {
            Run();
        }

        if (accelerate)
        {
            SetShipVelocity();
        }
    }

	private void followShip()
	{
		if(LevelLogic.instance.player != null)
		{
			// The player sits 10 units behind the ship on z, matched every frame.
			LevelLogic.instance.player.transform.position = transform.position + new Vector3(0, 0, 10);
		}
	}

    IEnumerator StunPlayer()
    {
        while (LevelLogic.instance.player == null)
        {
            yield return null;
        }

        var player = LevelLogic.instance.player;

        // The stunned player has no collider and rides as a child of the ship.
        player.Stun(true);
        player.collider2D.enabled = false;
        player.transform.parent = transform;
    }

    private void Run()
    {
        float h = UI_Manager.instance.uiHUD.GetAxisX();
        // Near the start (x < 3) or on the ground, x velocity is held at 0.35 or more. Elsewhere
        // the force aims at h × maxSpeed × (1 + drag × dt). With h = 1, maxSpeed = 2 and drag 0,
        // the target is 2 and the force is (2 − vx) × mass / dt, which closes the gap in one step.
        if (transform.position.x < 3f || grounded)
        {
            cachedRigidbody2d.velocity = new Vector2(Mathf.Max(0.35f, cachedRigidbody2d.velocity.x), cachedRigidbody2d.velocity.y);
        }
        else
        {
            Vector2 v = cachedRigidbody2d.velocity;
            float targetVelocity = h * (maxSpeed + maxSpeed * cachedRigidbody2d.drag * Time.fixedDeltaTime);
            cachedRigidbody2d.AddForce((targetVelocity - v.x) * Vector2.right * cachedRigidbody2d.mass / Time.fixedDeltaTime);
        }
    }

    public void Save()
    {
        if (data == null)
            data = new object[2];

        data[0] = transform.position;
        data[1] = cachedRigidbody2d.velocity.x;
    }

    public void Revert()
    {
        Debug.Log("Spaceship reverted");
        StartCoroutine(IERevert());
    }

    IEnumerator IERevert()
    {

		AnimationUtils.animateAlpha(_backgroundBlack, 1f, 0f); 

        HOTween.Kill("speedChange");
        _engineMain.renderer.enabled = true;
        shipSprite.gameObject.SetActive(true);
        // The saved position is overwritten on the next line, so the ship ends up at
        // initialPositionTransform.
        transform.position = (Vector3) data[0];
        transform.position = initialPositionTransform.position;

        _updateCount = 0;
        stunned = false;
        // The one-second pause leaves the ship still and uncontrolled before speed is tweened from
        // its current value to _newSpeed over 3 s.
        yield return new WaitForSeconds(1f);

        HOTween.To(this, 3f, new TweenParms().Prop("speed", _newSpeed));

        allowContol = true;
        EnableMoving(true);
        rigidbody2D.isKinematic = false;
        collider2D.enabled = true;
    }

    void OnEnable()
    {
        PlayerControl.OnPlayerDie += DestroyShip;
    }

    void OnDisable()
    {
        PlayerControl.OnPlayerDie -= DestroyShip;
    }

    IEnumerator PlayAnimationDelayed()
    {
        foreach (var anim in spriteAnimators)
        {
            // Each explosion animator gets a random rotation, shows for 0.13 s, then hides before
            // the next starts. The camera shake stops after the last one.
            anim.transform.rotation = Quaternion.Euler(new Vector3(0, 0, Random.Range(-360, 360)));
            anim.renderer.enabled = true;
            anim.Play();
            yield return new WaitForSeconds(0.13f);
            anim.renderer.enabled = false;
        }

        GameCameraManager.instance.StopShakeCamera();
    }

    private void DestroyShip()
    {	
        GameCameraManager.instance.ShakeCamera();
        EnableMoving(false);
        _newSpeed = speed;
        allowContol = false;
        _engineMain.renderer.enabled = false;
        rigidbody2D.isKinematic = true;
        collider2D.enabled = false;
        shipSprite.gameObject.SetActive(false);

        for (int i = 0; i < partsObjects.Length; i++)
        {
            partsObjects[i].Boom();

        }

        StartCoroutine(PlayAnimationDelayed());

        Debug.Log("Boom!");
    }

    public void PlayOutroAnimation()
    {
        
        // The body becomes kinematic so the 2-second ease-in tween alone moves the ship to
        // finishAnimationPoint.
        AudioSource.PlayClipAtPoint(hyperJumpClip, transform.position, 0.6f);
        cachedRigidbody2d.isKinematic = true;
        allowContol = false;
        HOTween.To(transform, 2f, new TweenParms().Prop("position", finishAnimationPoint.position).Ease(EaseType.EaseInCubic));
        animation.Play("SpaceShipOutro");
    }

    public void FinishLastLevel()
    {
        LevelLogic.instance.FinishShipLevel();
    }

}

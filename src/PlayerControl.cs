/*
 * Controls a 2D player character. Update reads HUD input (pickup button A, jump button B,
 * horizontal axis) and acts on the items and stones that FindThings found during the last physics
 * step. FixedUpdate does the ground and water checks, the run force, facing, animation state,
 * jumping and the active item's per-step process. The inventory is a fixed-length array in which
 * null means an empty slot. Left-side items fill from index 0 and right-side items fill from the
 * end. relatedItem is the single item mounted on the jetpack or drill attach point. As an
 * IRevertible registered with LevelLogic, Save takes a snapshot of transform, facing, state,
 * physics flags and an inventory copy, and Revert restores it.
 */
using System;
using System.Linq;
using UnityEngine;

public class PlayerControl : MonoBehaviour, IRevertible
{
	[SerializeField] public float moveForce = 365f;

	/// <summary>
	/// Target horizontal speed at full axis input. Run raises it slightly to make up for drag.
	/// </summary>
	public float maxSpeed = 5f;

	public float jumpForce = 1000f;

	public float jetpackUpForceMultiplier = 1f;

	/// <summary>
	/// Scales the sideways push that OnCollisionEnter2D gives a rigidbody resting on top of the
	/// player.
	/// </summary>
	public float collisionForce = 125f;

	/// <summary>
	/// Downward force added each physics step while button A is held in water.
	/// </summary>
	public float waterDownForce = 15f;

	[SerializeField] private GameObject PlayerLight;
	private ParticleSystem landingParticles;
	private ParticleSystem footStepParticles;
	private ParticleSystem JumpParticlesUp;

	public AudioClip footstepAudioClip;
	public AudioClip jumpAudioClip;
	public AudioClip landingAudioClip;
    public AudioClip dieAudioClip;
    public AudioClip jetpackAudioClip;

    private OnPlayerLandedDelegate OnPlayerLanded;
    public float xPos;
    public float yPos;
    /// <summary>
    /// Copied from the rigidbody at the start of every FixedUpdate. DoJump cancels this yVelocity,
    /// so a call from outside FixedUpdate uses the last step's value.
    /// </summary>
    public float xVelocity;
    public float yVelocity;

    /// <summary>
    /// Mirrors the sign of the local x scale. Flip toggles both together, so change it only through
    /// Flip.
    /// </summary>
    [HideInInspector]
    public bool facingRight;

    /// <summary>
    /// Set by Update on a B click and cleared at the end of FixedUpdate. A click is therefore used
    /// up by the next physics step, whether or not a jump was possible.
    /// </summary>
    [HideInInspector]
    public bool jump;
	private Transform _jetPackAP;
	private Transform _drillAP;

	/// <summary>
	/// инвентарь жетских предметов, рюкзак то-есть.
	/// </summary>
	[HideInInspector] public InventoryThing[] Inventory = new InventoryThing[PlayerData.inventoryLength];

	/// <summary>
	/// текущий активный внешний предмет
	/// </summary>
	[HideInInspector] public InventoryRelatedThing relatedItem;

    public Transform cachedTransform;

	public Transform messageTargetTransform;

	/// <summary>
	/// Static event, so handlers subscribe on the class rather than on an instance. IEPlayerDie
	/// raises it before the death state is applied.
	/// </summary>
	public static event PlayerControl.DieAction OnPlayerDie;

    public bool IsGrounded
    {
        get
        {
            return this.grounded;
        }
    }

	/// <summary>
	/// Uses the same jetpack test as RefreshPlayerView, so it is true exactly when the jetpack
	/// attach point is shown for the active item.
	/// </summary>
	public bool HasJetPack {
		get {
			return relatedItem != null && (relatedItem.itemType == InventoryType.JetPack || relatedItem.itemType == InventoryType.SuperJetPack);
		}
	}


    private Transform groundCheckLeft;
    private Transform groundCheckRight;
    private Transform groundCheckMiddle;
    private Transform leftUpCollCheck;
    private Transform rightUpCollCheck;
    private Transform leftDownCollCheck;
    private Transform rightDownCollCheck;
    /// <summary>
    /// Recomputed only in FixedUpdate, and not while dead or stunned, so it keeps its last value
    /// then. ChechkLanding polls it.
    /// </summary>
    private bool grounded;

    /// <summary>
    /// While true, both Update and FixedUpdate return at once: no input, pickup or movement.
    /// </summary>
    private bool isStuned;

    private tk2dSpriteAnimator spriteAnimator;

    private Rigidbody2D cachedRigidbody2d;

    private playerState _state;

    /// <summary>
    /// True if a linecast from the player origin to either left wall-check child hits the Ground
    /// layer.
    /// </summary>
    private bool leftCollided
    {
        get
        {
            return Physics2D.Linecast(this.transform.position, leftDownCollCheck.transform.position, 1 << LayerMask.NameToLayer("Ground")) || Physics2D.Linecast(this.transform.position, leftUpCollCheck.transform.position, 1 << LayerMask.NameToLayer("Ground"));
        }
    }

    private bool rightCollided
    {
        get
        {
            return Physics2D.Linecast(this.transform.position, rightDownCollCheck.transform.position, 1 << LayerMask.NameToLayer("Ground")) || Physics2D.Linecast(this.transform.position, rightUpCollCheck.transform.position, 1 << LayerMask.NameToLayer("Ground"));
        }
    }

    /// <summary>
    /// Each set plays the matching tk2d clip. A value outside the five enum members, such as
    /// (playerState)7, throws ArgumentOutOfRangeException after _state has already been stored.
    /// </summary>
    public playerState state
    {
        get
        {
            return this._state;
        }
        set
        {
            this._state = value;
            switch (this._state)
            {
                case playerState.Run:
                    this.spriteAnimator.Play("Player_run");
                    break;
                case playerState.Idle:
                    this.spriteAnimator.Play("Player_idle");
                    break;
                case playerState.Jump:
                    this.spriteAnimator.Play("Player_jump");
                    break;
                case playerState.Fall:
                    this.spriteAnimator.Play("Player_fall");
                    break;
                case playerState.Death:
                    this.spriteAnimator.Play("Player_die");
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    public enum playerState
    {
        Run,
        Idle,
        Jump,
        Fall,
        Death
    }

	/// <summary>
	/// Turns the PlayerLight child object on or off.
	/// </summary>
	public void SwithPlayerLight(bool lightState)
	{
		PlayerLight.SetActive(lightState);
	}

	/// <summary>
	/// Sets the Light2D colour to a dark grey with zero alpha.
	/// </summary>
	public void SetLightColor()
	{
		PlayerLight.GetComponent<Light2D>().LightColor = new Color32(70, 70, 70,0);
	}

    /// <summary>
    /// Событие срабатывает, когда игрок приземляется
    /// </summary>
    private void playerLanded()
    {
        // Re-activating the particle object lets its effect start again on each landing.
        landingParticles.gameObject.SetActive(true);
        audio.PlayOneShot(landingAudioClip);
    }

    /// <summary>
    /// Registered in Awake as the animator's event callback. Only frames tagged "Step" do anything.
    /// </summary>
    private void HandleAnimationEvent(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNo)
    {
        // assuming only one event is trigerred at a time
        tk2dSpriteAnimationFrame frame = clip.GetFrame(frameNo);

        if (frame.eventInfo == "Step")
        {
			// Particles restart (Stop then Play, so the burst replays) only when runDirection is
			// exactly 1 or -1. The step sound below plays for any direction.
			if(runDirection == 1)
			{
				footStepParticles.gameObject.SetActive(true);
				footStepParticles.Stop();
				footStepParticles.Play();
			}
			else if(runDirection == -1)
			{
				footStepParticles.gameObject.SetActive(true);
				footStepParticles.Stop();
				footStepParticles.Play();
			}
			audio.PlayOneShot(footstepAudioClip);
        }
    }

    /// <summary>
    /// Every lookup depends on exact child names.
    /// </summary>
    private void Awake()
    {
        this.landingParticles = this.transform.FindChild("LandingParticles").GetComponent<ParticleSystem>();
		this.JumpParticlesUp = this.transform.FindChild("JumpParticlesUp").GetComponent<ParticleSystem>();
        this.footStepParticles = this.transform.FindChild("FootStepParticles").GetComponent<ParticleSystem>();
        this.groundCheckLeft = this.transform.FindChild("groundCheckLeft");
        this.groundCheckRight = this.transform.FindChild("groundCheckRight");
        this.groundCheckMiddle = this.transform.FindChild("groundCheckMiddle");
        this.leftUpCollCheck = this.transform.Find("WallCheckLeftUp");
        this.rightUpCollCheck = this.transform.Find("WallCheckRightUp");
        this.leftDownCollCheck = this.transform.Find("WallCheckLeftDown");
        this.rightDownCollCheck = this.transform.Find("WallCheckRightDown");

        this.spriteAnimator = this.transform.FindChild("AnimatedSprite").GetComponent<tk2dSpriteAnimator>();
        this.cachedRigidbody2d = this.GetComponent<Rigidbody2D>();
        this.cachedTransform = this.transform;

        // Hooked here, before any clip is played through the state setter.
        this.spriteAnimator.AnimationEventTriggered = this.HandleAnimationEvent;
		this.messageTargetTransform = this.cachedTransform.FindChild("MessageTargetTransform");

		// attach points
		var attachp = this.cachedTransform.FindChild("AnimatedSprite").GetComponent<tk2dSpriteAttachPoint>();
		// Attach point 0 holds the jetpack and attach point 1 holds the drill. TakeThing and
		// RefreshPlayerView rely on this order.
		this._jetPackAP = attachp.attachPoints[0];
		this._drillAP = attachp.attachPoints[1];
    }

    /// <summary>
    /// Registration lets LevelLogic include this player in Save/Revert. The null check covers
    /// scenes without LevelLogic.
    /// </summary>
    private void Start()
    {
		if (LevelLogic.instance != null) 
		{
			LevelLogic.instance.RegisterRevertibleObject(this);
		}
    }

	private void OnEnable()
	{
		// Assumes UI_Manager.instance exists here, while OnDisable checks for null before
		// unsubscribing.
		OnPlayerLanded += playerLanded;
		UI_Manager.instance.uiHUD.OnInventoryItemClick += OnUIInventoryItemClick;
	}

	private void OnDisable()
	{
		OnPlayerLanded -= playerLanded;
		if (UI_Manager.instance != null) {
			UI_Manager.instance.uiHUD.OnInventoryItemClick -= OnUIInventoryItemClick;
		}
	}

	private void OnDestroy()
	{
		if (LevelLogic.instance != null) 
		{
			LevelLogic.instance.UnregisterRevertibleObject(this);
		}
	}

    // Update is called once per frame
    private void Update()
    {            
        // Dead or stunned players ignore all input and pickups.
        if (state == playerState.Death || isStuned)
            return;

		//обработка взаимодействия с физическими вещами (камни, ключи и карты)
		if (this._nearThings != null && this._nearThings.Length > 0)
        {
            // _nearThings was filled by FindThings in the previous FixedUpdate. Each pickable
            // thing is added on an A click or when it auto-collects. The HUD and mounts are
            // refreshed whenever any thing is near, even if none was added.
            foreach (InventoryThing t in this._nearThings)
            {
				if (t.canPickup)
				{
					if (UI_Manager.instance.uiHUD.ButtonAClicked() || t.autoСollect)
						this.AddThing(t);
				}
            }
			UI_Manager.instance.uiHUD.RefreshInventory();
			this.RefreshPlayerView();
        }
		//обработка камней
		if (this._nearStones != null && this._nearStones.Length > 0)
		{
			// Each stone's pickupItem runs once and the count grows by the array length, for
			// example 3 stones add 3. The array is then cleared, so further Update frames before
			// the next FixedUpdate do not count them again.
			foreach (GameObject closeStone in this._nearStones) {
				closeStone.GetComponent<Stone>().pickupItem();
			}
			PlayerData.instance.stoneCount += this._nearStones.Length;
			this._nearStones = null;
			GameCenterExample.instance.SubmitAchievment("expedition.achievment.id2");
		}
		//обработка кнопок на экране
		if (UI_Manager.instance.uiHUD.ButtonBClicked())
		{
			jump = true;
		}

		// Read every frame; Run and Flip use it in the next physics step.
		this.runDirection = UI_Manager.instance.uiHUD.GetAxisX();

    }


    /// <summary>
    /// The sign picks facing and the magnitude scales the target run speed.
    /// </summary>
    private float runDirection;
	private InventoryThing[] _nearThings;
	private GameObject[] _nearStones;

    /// <summary>
    /// Главная функция инициализирующая все перемещения игрока
    /// </summary>
    private void FixedUpdate()
    {        
        // Same early exit as Update, so no physics input is applied while dead or stunned.
        if (state == playerState.Death || isStuned)
            return;

		// Grounded if a linecast from the origin to the left or right ground-check child hits the
		// Ground layer or the Default layer.
		this.grounded =
            Physics2D.Linecast(this.transform.position, this.groundCheckLeft.transform.position, 1 << LayerMask.NameToLayer("Ground")) ||
            Physics2D.Linecast(this.transform.position, this.groundCheckRight.transform.position, 1 << LayerMask.NameToLayer("Ground")) ||
		    Physics2D.Linecast(this.transform.position, this.groundCheckLeft.transform.position, 1 << LayerMask.NameToLayer("Default")) ||
		    Physics2D.Linecast(this.transform.position, this.groundCheckRight.transform.position, 1 << LayerMask.NameToLayer("Default"));
			
		// In water when the player's origin lies inside a Water-layer collider. This also allows
		// jumping while not grounded.
		bool waterfoot  = Physics2D.OverlapPoint(cachedTransform.position, 1 << LayerMask.NameToLayer("Water")) != null;

        // Taken before Run adds force, so state selection and DoJump use this step's starting
        // velocity.
        this.xVelocity = this.cachedRigidbody2d.velocity.x;
        this.yVelocity = this.cachedRigidbody2d.velocity.y;

        this.Run();

		// Facing changes only when the input sign disagrees with it. Zero input keeps the current
		// facing.
		if (this.runDirection > 0 && !this.facingRight) {
			this.Flip ();
		} else if (this.runDirection < 0 && this.facingRight) {
			this.Flip ();
		}

        // One state per step, so the clip playing is not restarted; grounded movement above 0.5
        // is Run.
        if (Mathf.Abs(this.yVelocity) <= 0.5 && Mathf.Abs(this.xVelocity) <= 0.5)
            this.state = playerState.Idle;
        else if (!this.grounded && this.yVelocity > 0.0)
            this.state = playerState.Jump;
        else if (!this.grounded && this.yVelocity < 0.0)
            this.state = playerState.Fall;
        else
            this.state = playerState.Run;

        // A jump request that arrives while airborne and out of water is simply dropped when jump
        // is cleared below.
        if (this.jump)
        {
            if (this.grounded || waterfoot)
            {                
                 DoJump();

                // Stopping by name first leaves only one landing watcher running after each jump.
                StopCoroutine("ChechkLanding");
                StartCoroutine("ChechkLanding");
            }
        }

        // если игрок в воде
        if (UI_Manager.instance.uiHUD.ButtonAPressed() && waterfoot )
        {
            // Holding A while in water sinks the player.
            cachedRigidbody2d.AddForce (-Vector2.up * waterDownForce);
        }

		// Проверка на взаимодействие с предметами
		FindThings();

		// The active mounted item gets its per-step update after movement and item lookup.
		if(relatedItem != null)
		{
			relatedItem.process(this);
		}


        // Cleared every step so a single click never produces two jumps.
        this.jump = false;
    }


    /// <summary>
    /// Matches horizontal velocity to the input in one step. With zero input it brakes to a stop.
    /// </summary>
    private void Run()
    {
        Vector2 cachedVelocity = this.cachedRigidbody2d.velocity;
		// Drag is compensated: for maxSpeed 5, drag 10 and dt 0.02, the target is 5 + 5*10*0.02 =
		// 6 at full input.
		float desireVel = this.runDirection * (this.maxSpeed + this.maxSpeed * this.cachedRigidbody2d.drag * Time.fixedDeltaTime);
        // Force = (target - vx) * mass / dt gives Δv = target - vx in one step. For example,
        // target 5, vx 2, mass 1 and dt 0.02 give force 150, so vx becomes 5.
        this.cachedRigidbody2d.AddForce((desireVel - cachedVelocity.x) * Vector2.right * this.cachedRigidbody2d.mass / Time.fixedDeltaTime);
    }

    /// <summary>
    /// Only contacts with bodies that have a Rigidbody2D are handled.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D coll)
    {
        if (null != coll.rigidbody)
        {
            Vector2 point = Vector2.zero;
            foreach (ContactPoint2D contact in coll.contacts)
                point += contact.point;

            point /= coll.contacts.Length;

            // Direction from the other collider's bounds centre to the mean contact point.
            Vector2 handDir = (point - (Vector2)coll.collider.bounds.center).normalized;
            float cosDownHand = Vector2.Dot(-Vector2.up, handDir);
            // A cosine above 0.5 means the contact lies within 60° of straight below the other
            // object's centre, so that object is resting on the player.
            if (cosDownHand > 0.5f)
            {
                // (cos - 1) lies in (-0.5, 0), so the push is opposite to handDir.x and at most
                // half of collisionForce. For example, cos 0.8 with handDir.x > 0 gives x =
                // -0.2*125 = -25, sliding the object off.
                Vector2 force = Vector2.right * (cosDownHand - 1) * Mathf.Sign(handDir.x) * this.collisionForce;
                coll.rigidbody.AddForce(force);
            }
        }
    }

    /// <summary>
    /// Snapshot slots, in order: position, parent, facingRight, state, isKinematic, collider
    /// enabled, inventory copy, relatedItem.
    /// </summary>
    private object[] _data;

    /// <summary>
    /// The array is allocated once and overwritten on every save.
    /// </summary>
    public void Save()
    {
        if (this._data == null)
        {
            this._data = new object[8];
        }

        this._data[0] = this.transform.position;
        this._data[1] = this.transform.parent;
        this._data[2] = this.facingRight;
        this._data[3] = this.state;
        this._data[4] = this.cachedRigidbody2d.isKinematic;
        this._data[5] = this.collider2D.enabled;
        // Copied, so later pickups or removals do not change the snapshot. The InventoryThing
        // objects themselves are shared.
        this._data[6] = this.Inventory.ToArray();
        this._data[7] = this.relatedItem;
    }

    /// <summary>
    /// Does nothing if Save has never run.
    /// </summary>
    public void Revert()
    {
        if (this._data == null)
            return;

        this.transform.position = (Vector3)this._data[0];
        this.transform.parent = (Transform)this._data[1];
        // Flips only on a mismatch, so the scale sign stays in step with facingRight.
        if ((bool)this._data[2] != this.facingRight)
            this.Flip();
        this.state = (playerState)this._data[3];
        this.cachedRigidbody2d.isKinematic = (bool)this._data[4];
        this.collider2D.enabled = (bool)this._data[5];
        // Copied again, so the snapshot survives any number of reverts.
        this.Inventory = (this._data[6] as InventoryThing[]).ToArray();
        this.relatedItem = (InventoryRelatedThing)this._data[7];

		UI_Manager.instance.uiHUD.RefreshInventory ();
		RefreshPlayerView();
    }

    /// <summary>
    /// Runs on PlayerDie. It counts the death, notifies subscribers, freezes the body and hides the
    /// mounts, then after one second asks LevelLogic to load the checkpoint.
    /// </summary>
    private System.Collections.IEnumerator IEPlayerDie()
    {
		PlayerData.instance.TotalDeathCount++;
		GameCenterExample.instance.SubmitAchievment("expedition.achievment.id3");

        if (OnPlayerDie != null)
        {
            OnPlayerDie();
        }

        // Setting Death first makes Update and FixedUpdate stop at once.
        this.state = playerState.Death;
        this.cachedRigidbody2d.isKinematic = true;
        this.collider2D.enabled = false;
        this.runDirection = 0.0f;
        this.jump = false;
		this._jetPackAP.gameObject.SetActive (false);
		this._drillAP.gameObject.SetActive (false);

        if (this.relatedItem != null)
            this.relatedItem.DisableThing();

        AudioSource.PlayClipAtPoint(dieAudioClip, this.transform.position);
		UI_Manager.instance.uiMessageSystem.ClearAllMessages();
        // Gives the death animation and sound one second before the checkpoint reload.
        yield return new WaitForSeconds(1f);

		LevelLogic.instance.LoadCheckPointWithFade();
    }

	/// <summary>
	/// Also called from outside FixedUpdate, with forceMultiplier scaling jumpForce.
	/// </summary>
	public void DoJump(bool ignogeStartSpeed = false, float forceMultiplier = 1f)
	{
		float velY = jumpForce * forceMultiplier;
		// Cancels the current vertical velocity in one step. For example, vy -3, mass 1 and dt
		// 0.02 give an upward force of 150. The next force of 1000 then yields +20 units/s.
		cachedRigidbody2d.AddForce (-yVelocity * Vector2.up * cachedRigidbody2d.mass / Time.fixedDeltaTime); //обнуляем существующую скорость
		cachedRigidbody2d.AddForce (new Vector2 (0f, velY));

		JumpParticlesUp.gameObject.SetActive (true);
		audio.PlayOneShot(jumpAudioClip);
	}

	/// <summary>
	/// Проверка на приземление
	/// </summary>
    private System.Collections.IEnumerator ChechkLanding()
    {
        // Waits first while still grounded after takeoff, then until the ground is reached again,
        // then plays the landing effect.
        while (this.grounded)
            yield return null;

        while (!this.grounded)
            yield return null;

        playerLanded();
    }

    /// <summary>
    /// Negates the x scale so that children such as mounted items mirror with the player.
    /// </summary>
    public void Flip()
    {
        this.facingRight = !this.facingRight;
        Vector3 localScale = this.cachedTransform.localScale;
        localScale.x *= -1f;
        this.cachedTransform.localScale = localScale;
    }

    /// <summary>
    /// Both stunning and un-stunning zero the velocity, set Idle and disable any active item.
    /// </summary>
    public void Stun(bool stun)
    {
        this.isStuned = stun;
        this.cachedRigidbody2d.velocity = Vector2.zero;
        this.runDirection = 0.0f;
        this.state = playerState.Idle;
        if (this.relatedItem != null)
            this.relatedItem.DisableThing();
    }

    public void PlayerDie()
    {
        this.StartCoroutine(IEPlayerDie());
    }

	//перерисовка всех внешних предметов в соответсвии с инвентарем
	private void RefreshPlayerView()
	{
		// Mount visibility follows the active item type, and the item itself is re-enabled.
		this._jetPackAP.gameObject.SetActive((relatedItem != null && (relatedItem.itemType == InventoryType.JetPack || relatedItem.itemType == InventoryType.SuperJetPack)));
		this._drillAP.gameObject.SetActive((relatedItem != null && relatedItem.itemType == InventoryType.Drill));	
		if(relatedItem != null)
		{
			relatedItem.gameObject.SetActive(true);
			relatedItem.EnableThing();
		}
	}

	/// <summary>
	/// Поиск взаимодействующих с игроком предметов
	/// </summary>
	private void FindThings()
	{
		// Rebuilt every physics step from everything overlapping the player's collider bounding
		// box, split by the "Thing" and "Stone" tags.
		var things =
			Physics2D.OverlapAreaAll(this.collider2D.bounds.min,
			                         this.collider2D.bounds.max);
		var thingColliders = things.Where(x => x.CompareTag("Thing"));
		this._nearThings = thingColliders.Select(x => x.GetComponent<InventoryThing>()).ToArray();

		var stoneColliders = things.Where(x => x.CompareTag("Stone"));
		this._nearStones = stoneColliders.Select(x => x.gameObject).ToArray();

	}

	/// <summary>
	/// Разрешение на добавление предмета в инвентарь и его взаимодействия с системой
	/// </summary>
	//если предмет нашли, то обработка действий, которые надо сделать перед его добавлениием в инвентарь или взаимодействия с ним
	private void AddThing(InventoryThing thing)
	{
		// The pickup message shows only if a slot was found and the text is not empty.
		if (AddThingToInventory(thing) && !string.IsNullOrEmpty(thing.pickupMessage))
		{
			UI_Manager.instance.uiMessageSystem.ShowExtinctionMessage(thing.pickupMessage, transform.position);
		}
	}

	/// <summary>
	/// Обработка добавления предмета в инвентарь.
	/// </summary>
	public bool AddThingToInventory (InventoryThing thing)
	{
		// Returns false when every slot is full.
		int i = 0;
		int lastIndex = Inventory.Length - 1;
		int step = 1;
		// Right-side items scan from the last index down, so i starts at Length-1 with step -1.
		// For example, with 4 slots and slot 3 filled, a right-side item goes to 2.
		if(thing.attachPosition == InventoryAttachPosition.RightSide){
			Utils.Swap(ref i, ref lastIndex);
			step = -1;
		}
		
		// The first empty slot in scan direction wins. The bounds test ends the loop in either
		// direction.
		for (; i >= 0 && i <= Inventory.Length-1; i+=step) //цикл по всем ячейкам инвентаря
		{
			if (Inventory[i] != null)
				continue;
			
			// Cleared so the item is not added again while the player still overlaps it.
			thing.canPickup = false;
			Inventory[i] = thing;
			
			// A mounted item replaces any previous relatedItem. Other items are hidden and
			// parented to the player so they travel with it.
			if (thing.relateToPlayer) //если предмет внешний
			{
				relatedItem = thing as InventoryRelatedThing;
				TakeThing(thing); //отправляем его в инвентарь игрока
			}else
			{
				thing.gameObject.SetActive(false);
				thing.transform.parent = transform;
			}
			
			//другие обработки для предметов в инвентаре
			switch(thing.itemType)
			{
			// Keeps one jetpack-type item and moves it to slot 0. Assuming left-side items,
			// [JetPack, Lamp, -, -] plus a new SuperJetPack at 2: HardRemoveThing(0) shifts to
			// [Lamp, SuperJetPack, -, -], then the swap gives [SuperJetPack, Lamp, -, -].
			case InventoryType.JetPack:
			case InventoryType.SuperJetPack:
				var item = Inventory[0];
				if(i > 0 && item != null) //если рюкзак не на первом месте
				{
					if(item!=null)
						if(item.itemType == InventoryType.JetPack || item.itemType == InventoryType.SuperJetPack)
						{
							this.HardRemoveThing(0); //удаляем
						}
				}
				
				// ItemTypeFirstIndex finds the first slot holding this item type, which is then
				// swapped with slot 0.
				if(Inventory[0] != thing)
				{
					Utils.Swap(ref Inventory[ItemTypeFirstIndex(thing.itemType)], ref Inventory[0]); //если предмет первый, то ставим на первое место
				}
				break;
			}
			
			//обработка уже готовых предметов
			thing.pickupThing();
			return true;
		}
		return false;
	}

	//отправка в инвентарь внешнего предмета
	public void TakeThing (InventoryThing thing)
	{
		// Mounts a player-related item on its attach point.
		switch (thing.itemType) 
		{
		case InventoryType.JetPack:
		case InventoryType.SuperJetPack:
			if(facingRight)
			{
				// Mirrors the jetpack when the player faces right.
				thing.transform.localScale = new Vector3(thing.transform.localScale.x * -1, thing.transform.localScale.y, thing.transform.localScale.z);
			}
			thing.transform.parent = _jetPackAP.transform;
			break;
			
		case InventoryType.Drill:
			thing.transform.parent = _drillAP.transform;
			break;
		}
		
		// Snaps the item onto its parent's position. Types other than jetpack and drill keep their
		// current parent.
		thing.transform.position = thing.transform.parent.position;
	}


    /// <summary>
    /// функция вынимает предмет из рюкзака и выводит его наружу в текущую позицию игрока.
    /// index - индекс вынимаемого предмета
    /// </summary>
    private void RemoveThing(int index)
    {
        // Handles a HUD slot click. Empty slots are ignored and cards stay in place.
        InventoryThing thing = this.Inventory[index];
        if (thing == null)
            return;

        switch (thing.itemType)
        {
            case InventoryType.RedCard:
            case InventoryType.BlueCard:
                break;
            case InventoryType.FixedBox:
                thing.gameObject.SetActive(true);
                thing.gameObject.layer = LayerMask.NameToLayer("IgnorePlayerCollision");
                // Keeps only z of the local position, so the box drops at the player's spot before
                // being unparented. Its new layer avoids colliding with the player, and it becomes
                // pickable again.
                thing.transform.localPosition = Vector3.Scale(Vector3.forward, thing.transform.localPosition);
                thing.transform.parent = null;
                this.Inventory[index] = null;
                thing.canPickup = true;
                break;
            case InventoryType.Drill:
            case InventoryType.JetPack:
            case InventoryType.Lamp:
            case InventoryType.SuperJetPack:
                // Toggles: clicking the active item deactivates it, and clicking another one makes
                // it active. The slot is not cleared.
                this.relatedItem = this.relatedItem != thing ? (InventoryRelatedThing)thing : null;
                if (this.relatedItem == null)
                {
                    (thing as InventoryRelatedThing).DisableThing();
                }
                break;
        }
    }

	/// <summary>
	/// Содержит ли текущий инвентарь предмет такого типа. true/false
	/// </summary>
	public bool HasThing(InventoryType inventoryType)
	{
		// True if any non-empty slot holds an item of this type.
		return (Inventory.ToList().FindIndex(x => x!=null && x.itemType==inventoryType) != -1);
	}

    /// <summary>
    /// Clears the slot even when it is empty. Mount items are hidden, and relatedItem is cleared if
    /// it was the active one.
    /// </summary>
    public void HardRemoveThing(int index)
    {
        InventoryThing thing = this.Inventory[index];
        if (thing != null)
        {
            switch (thing.itemType)
            {
                case InventoryType.Drill:
                case InventoryType.JetPack:
                case InventoryType.SuperJetPack:
                    thing.gameObject.SetActive(false);
                    if (thing == this.relatedItem)
                    {
                        this.relatedItem = null;
                    }
                    break;
            }
        }
        this.Inventory[index] = null;
        // Shifts following items left until a right-side item is next, so right-side items keep
        // their end slots. For example, removing 0 from [A, B, -, R] gives [B, -, -, R].
        for (int i = index; i < this.Inventory.Length - 1; ++i)
        {
            if (this.Inventory[i + 1] != null && this.Inventory[i + 1].attachPosition == InventoryAttachPosition.RightSide)
                break;
            this.Inventory[i] = this.Inventory[i + 1];
            this.Inventory[i + 1] = null;
        }

		UI_Manager.instance.uiHUD.RefreshInventory ();
		RefreshPlayerView();
    }

    /// <summary>
    /// Subscribed to the HUD slot-click event in OnEnable.
    /// </summary>
    public void OnUIInventoryItemClick(int index)
    {
        RemoveThing(index);        
		UI_Manager.instance.uiHUD.RefreshInventory();
        RefreshPlayerView();
    }

    /// <summary>
    /// Hides the sprite and both mounts without changing inventory or relatedItem.
    /// </summary>
    public void HidePlayer()
    {
        this.spriteAnimator.enabled = false;
        this.spriteAnimator.renderer.enabled = false;
		this._jetPackAP.gameObject.SetActive(false);
		this._drillAP.gameObject.SetActive (false);
    }

	/// <summary>
	/// Mount visibility recorded by savePlayerState and restored by loadPlayerState.
	/// </summary>
	private bool _jetPackActive;
	private bool _drillActive;

    private void savePlayerState()
	{
		_jetPackActive = _jetPackAP.gameObject.activeSelf;
		_drillActive = _drillAP.gameObject.activeSelf;
	}

	private void loadPlayerState()
	{
		_jetPackAP.gameObject.SetActive(_jetPackActive);
		_drillAP.gameObject.SetActive(_drillActive);
	}

    /// <summary>
    /// RefreshPlayerView runs after loadPlayerState, so final mount visibility follows relatedItem.
    /// </summary>
    public void ShowPlayer()
    {
		this.spriteAnimator.enabled = true;
        this.spriteAnimator.renderer.enabled = true;
		loadPlayerState();
		RefreshPlayerView();
    }	


	/// <summary>
	/// Возвращает индекс вещи в инвентаре игрока. Если вещи с таким типом нет, то вернется -1;
	/// </summary>
	public int ItemTypeFirstIndex(InventoryType type)
	{
		// Linear scan from slot 0, skipping empty slots.
		for(int i=0;i<Inventory.Length;i++)
		{
			if(Inventory[i]!=null)
				if(Inventory[i].itemType == type) return i;
		}
		return -1;
	}

    /// <summary>
    /// Signature of OnPlayerDie handlers.
    /// </summary>
    public delegate void DieAction();

    private delegate void OnPlayerLandedDelegate();
}

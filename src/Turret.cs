/*
 * A gun turret the player can mount. While isTriggered is set, pressing A toggles between mounting
 * (player hidden, stunned, made kinematic and placed on the turret) and dismounting. While
 * mounted, the horizontal axis turns the barrel within ±35 degrees with servo sounds. Holding B
 * fires at most shootRate times a second from a pool of bullet objects. The turret registers with
 * LevelLogic; Save stores nothing, and Revert always dismounts.
 */
using Holoville.HOTween;
using UnityEngine;
using System.Collections;

public class Turret : BaseTrigger, IRevertible {

	private Transform turretBody;
	private Transform bulletSpawnPoint;
	
	/// <summary>
	/// A pool of bullets: a shot reuses the first inactive one; if all are active, no bullet spawns
	/// but the shot effects still play.
	/// </summary>
	[SerializeField] public TurretBullet[] bulletsArray;
	
	[SerializeField] private float rotationSpeed = 100;
	[SerializeField] private float shootRate = 3;
	/// <summary>
	/// Set in Awake from the body's x scale sign: a positive scale gives -1.
	/// </summary>
	[HideInInspector] public int lookDirection = 1;
	
	private GameObject arrowGObject;
	
	private tk2dSprite turretSprite;
	private tk2dSpriteAnimator fireSpriteAnimator;
	[SerializeField] private AudioClip servoClip1;
	[SerializeField] private AudioClip servoClip2;
	[SerializeField] private AudioClip shootClip;
	private tk2dSprite duloSprite;
	
	private bool isEntered;
	private bool shootAvailable = true;
	/// <summary>
	/// -1 for left, 1 for right, 0 for no input; a servo clip plays only on a change, so holding
	/// left plays servoClip1 once.
	/// </summary>
	private int lastDirection;
	
	public bool CameraShakeEnabled = true;
	
	private float turretAngle;
	
	private ParticleSystem shellParticles;
	
	private bool	isTriggered;
	
	void Awake(){
		turretBody = cachedTransform.FindChild("turret");
		
		arrowGObject = cachedTransform.FindChild("AnimatedSprite").gameObject;
		
		turretSprite = turretBody.FindChild("TurretSprite").GetComponent<tk2dSprite>();
		
		shellParticles = turretBody.FindChild("ShellParticles").GetComponent<ParticleSystem>();
		
		duloSprite = turretBody.FindChild("DuloSprite").GetComponent<tk2dSprite>();
		
		bulletSpawnPoint = turretBody.FindChild("BulletSpawnPoint");
		fireSpriteAnimator = turretBody.FindChild("FireSprite").GetComponent<tk2dSpriteAnimator>();
		
		if(turretBody.localScale.x>0)
		{
			lookDirection = -1;
		}
		else
		{
			lookDirection = 1;
		}
	}
	
	void Start(){
		// eulerAngles gives 0..360, so values above 180 are taken as negative before the clamp.
		turretAngle = turretBody.localRotation.eulerAngles.z;
		if (turretAngle > 180)
			turretAngle -= 360;
		if (LevelLogic.instance != null) {
			LevelLogic.instance.RegisterRevertibleObject(this);
		}
	}
	
	private void OnDestroy() {
		if (LevelLogic.instance != null) {
			LevelLogic.instance.UnregisterRevertibleObject(this);
		}
	}
	
	void Update () {
		// isTriggered is set on trigger enter and cleared on exit, so A toggles mounting only
		// while the player is inside the trigger.
		if(UI_Manager.instance.uiHUD.ButtonAClicked() && isTriggered)
		{
			if(!isEntered)
			{
				isEntered = true;
				arrowGObject.SetActive(false);
				turretSprite.SetSprite("turret_with_hero");
				
				LevelLogic.instance.player.HidePlayer();
				LevelLogic.instance.player.Stun(true);
				
				LevelLogic.instance.player.rigidbody2D.isKinematic = true;
				
				// The player's z is kept while x and y move onto the turret sprite.
				LevelLogic.instance.player.cachedTransform.position = new Vector3(turretSprite.transform.position.x, turretSprite.transform.position.y, LevelLogic.instance.player.cachedTransform.position.z);
				
			}
			else
			{
				
				isEntered = false;
				arrowGObject.SetActive(true);
				turretSprite.SetSprite("turret_no");
				
				LevelLogic.instance.player.ShowPlayer();
				LevelLogic.instance.player.Stun(false);
				
				LevelLogic.instance.player.rigidbody2D.isKinematic = false;
				
				shellParticles.enableEmission = false;
			}
		}
		
		if(!isEntered)
			return;
		
		if(UI_Manager.instance.uiHUD.GetAxisX() < 0)
		{
			// Left input raises the angle. For example, at rotationSpeed 100, holding left for 0.5
			// s adds 50 degrees, which the clamp then cuts to 35.
			turretAngle+= rotationSpeed*Time.deltaTime;
			if(lastDirection != -1)
			{
				lastDirection = -1;
				audio.PlayOneShot(servoClip1, audio.volume*0.7f);
			}
		}
		else if(UI_Manager.instance.uiHUD.GetAxisX() > 0)
		{
			turretAngle-= rotationSpeed*Time.deltaTime;		
			// The right-turn clip plays only when the audio source is idle; the left-turn clip has
			// no such check.
			if(!audio.isPlaying)
			{
				if(lastDirection != 1)
				{
					lastDirection = 1;
					audio.PlayOneShot(servoClip2, audio.volume*0.7f);
				}
			}
		}
		else if(UI_Manager.instance.uiHUD.GetAxisX() == 0)
		{
			lastDirection = 0;
		}

		
		turretAngle = Mathf.Clamp(turretAngle, -35, 35);
		// Only z is driven: y is carried over from the current rotation and x is set to 0.
		turretBody.localRotation = Quaternion.Euler(0, turretBody.localRotation.eulerAngles.y, turretAngle);
		
		if(UI_Manager.instance.uiHUD.ButtonBPressed() && isEntered)
		{
			// shootAvailable stays false through IEShoot's wait, so with shootRate 3 a held B
			// fires every 0.333 s. 1/shootRate is float division, so a shootRate of 0 gives an
			// infinite wait.
			if(shootAvailable)
				StartCoroutine(IEShoot());
		}
		else
		{
			// Releasing B, or holding it while dismounted, stops the shell emission.
			shellParticles.enableEmission = false;
		}
	}
	
	protected override void TriggerEnter2D(Collider2D other)
	{
		isTriggered = true;
	}
	
	protected override void TriggerExit2D(Collider2D other)
	{
		isTriggered = false;
	}
	
	public void Save(){
		
	}
	
	/// <summary>
	/// Revert does not check isEntered; it always shows, unstuns and un-kinematises the player.
	/// </summary>
	public void Revert(){
		isEntered = false;
		arrowGObject.SetActive(true);
		turretSprite.SetSprite("turret_no");
		
		LevelLogic.instance.player.ShowPlayer();
		LevelLogic.instance.player.Stun(false);
		
		LevelLogic.instance.player.rigidbody2D.isKinematic = false;
		
		shellParticles.enableEmission = false;
	}

    private void ShootBullet()
    {
        for (int i = 0; i < bulletsArray.Length; i++)
        {
            if (!bulletsArray[i].gameObject.activeSelf)
            {
                // Each bullet is offset by up to 0.2 units along the spawn point's up axis.
                bulletsArray[i].transform.position = bulletSpawnPoint.position + bulletSpawnPoint.up * Random.Range(-0.2f, 0.2f);
                bulletsArray[i].gameObject.SetActive(true);
                bulletsArray[i].transform.rotation = bulletSpawnPoint.rotation;

                if (CameraShakeEnabled)
                    HOTween.Shake(Camera.main.transform, .1f, new TweenParms().Prop("position", Camera.main.transform.position + new Vector3(Random.Range(-2f, 2f), 0f, 0f)).UpdateType(UpdateType.LateUpdate), 0.2f, 1f);

                // Only one pooled bullet is launched per shot.
                break;
            }
        }
    }
	
	private IEnumerator IEShoot()
	{
		shootAvailable = false;
		shellParticles.enableEmission = true;
        audio.PlayOneShot (shootClip);
        ShootBullet();
		// The muzzle flash stays visible for the whole cooldown.
		fireSpriteAnimator.renderer.enabled = true;
		fireSpriteAnimator.Play();
        yield return new WaitForSeconds(1/shootRate);
        shootAvailable = true;
		fireSpriteAnimator.renderer.enabled = false;
	}
}

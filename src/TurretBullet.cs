/*
 * Moves a pooled turret bullet and handles its impact. Enabling the object resets its collider and
 * physics and starts a two-second lifetime; a hit freezes the bullet, plays a 0.2-second hit
 * animation, then deactivates it. On impact it passes the hit to crack blocks, spiders or the
 * spaceship, chosen by tag.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class TurretBullet : MonoBehaviour
{
	private Transform cachedTransform;
	
	private Rigidbody2D cachedRigidbody2d;
	private Collider2D cachedCollider;
	private tk2dSpriteAnimator spriteAnimator;
	private tk2dSprite bulletSprite;

	[SerializeField]
	private float bulletSpeed = 1;
	
	private bool isHitted;
	private int lookDirection = 1;
	
	private void Awake ()
	{
		cachedTransform = transform;
		cachedCollider = collider2D;
		bulletSprite = GetComponent<tk2dSprite>();
		spriteAnimator = cachedTransform.FindChild ("HitAnimation").GetComponent<tk2dSpriteAnimator> ();
		cachedRigidbody2d = rigidbody2D;
	}
	
	void OnEnable ()
	{
		// Started by name so that OnDisable and a collision can stop it with
		// StopCoroutine(string).
		StartCoroutine("AutoDisable");
		cachedCollider.enabled = true;
		cachedRigidbody2d.isKinematic = false;
	}

	void OnDisable ()
	{
		StopCoroutine("AutoDisable");
	}
	
	private void Start(){

		// The direction comes from the Turret two levels up, so the bullet must sit under a child
		// of the turret.
		lookDirection = cachedTransform.parent.parent.GetComponent<Turret>().lookDirection; 
	}
	
	private void FixedUpdate ()
	{
		if (!isHitted)
			cachedRigidbody2d.velocity = cachedTransform.right * lookDirection * 10 * bulletSpeed;
	}
	
	private void OnCollisionEnter2D (Collision2D other)
	{
		if (other.gameObject.tag != "Bullet")
			StartCoroutine (IEBulletHit ());

        if (other.collider.CompareTag("BulletCrack"))
        {
            other.collider.GetComponent<BulletCrack>().DoBullet();
        }

        if (other.collider.CompareTag("Spider"))
		{
			SpiderControl spider = other.collider.GetComponent<SpiderControl>();
			spider.ReceiveDamage(SpiderControl.DamageTypeEnum.Bullet, 0.35f);
			spider.BulletHit(collider2D);
		}

		if (other.collider.CompareTag("SpaceShip"))
			other.collider.GetComponent<SpaceShipController>().DoBullet(collider2D);

		if (other.gameObject.tag != "Bullet")
			StopCoroutine("AutoDisable");
	}


    public Ray GetRay()
    {
        return new Ray(transform.position,cachedTransform.right * lookDirection);
    }

    private IEnumerator IEBulletHit ()
	{
		isHitted = true;
		cachedCollider.enabled = false;
		cachedRigidbody2d.isKinematic = true;
		spriteAnimator.Stop();
		spriteAnimator.Play ();
		spriteAnimator.gameObject.SetActive (true);
		bulletSprite.renderer.enabled = false;

		// The hit sprite shows for 0.2 s; then the visuals are reset for the next reuse and the
		// bullet is deactivated.
		yield return new WaitForSeconds (0.2f);
		isHitted = false;
		spriteAnimator.gameObject.SetActive (false);
		bulletSprite.renderer.enabled = true;

		gameObject.SetActive (false);
	}
	
	private IEnumerator AutoDisable(){
		yield return new WaitForSeconds(2.0f);
        gameObject.SetActive(false);
	}
}

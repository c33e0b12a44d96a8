/*
 * On touching a collider tagged Lava, plays a hit animation and sound; after 0.37 s it stops the
 * animation and deactivates this object.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class CollideWithLavaTrigger : BaseTrigger
{
    tk2dSpriteAnimator spriteAnimator;

    protected override void TriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Lava"))
        {
            Debug.Log("Jetpack in lava");
            StartCoroutine(  IEExplosion());
        }
    }

	IEnumerator IEExplosion()
	{
		spriteAnimator = transform.GetComponent<tk2dSpriteAnimator>();
		AudioSource audioSource = transform.GetComponent<AudioSource>();
		
		// The animator is on this same object, so each SetActive call on its gameObject acts on
		// this object itself.
		spriteAnimator.gameObject.SetActive(true);
		
		spriteAnimator.Play("Bullet_hit");
		audio.PlayOneShot(audioSource.clip);
		
		yield return new WaitForSeconds(0.37f);
		
		spriteAnimator.Stop();
		spriteAnimator.gameObject.SetActive(false);
		
		transform.gameObject.SetActive(false);
	}
}

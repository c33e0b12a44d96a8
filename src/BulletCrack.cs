/*
 * Breakable crack that absorbs bullet hits. Each DoBullet call costs one life, plays a random
 * crack sound at random volume and spawns a particle copy; sprite and collider turn off once life
 * reaches zero.
 */
using UnityEngine;

public class BulletCrack : MonoBehaviour
{
    
    [SerializeField]private int _life = 3;
    [SerializeField]private AudioClip[] crackClips;
    [SerializeField]private ParticleSystem crackParticlesPrefab;

    private int _currentLife;

    private tk2dSprite _crackSprite;
    
    private void Awake()
    {
        _crackSprite = transform.FindChild("Sprite").GetComponent<tk2dSprite>();
    }

    private void Start()
    {
        _currentLife = _life;
    }

    public void DoBullet()
    {
        // With _life 3, the third call hides the crack; later calls keep counting down and still
        // play sound and particles.
        _currentLife--;
        if (_currentLife <= 0)
        {
            _crackSprite.renderer.enabled = false;
            collider2D.enabled = false;
        }
       
        audio.PlayOneShot(crackClips[Random.Range(0, crackClips.Length)], Random.Range(0.5f, 1f));
        Instantiate(crackParticlesPrefab, transform.position, Quaternion.identity);
    }
}

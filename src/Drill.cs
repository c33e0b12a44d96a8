/*
 * Drill carried by the player: while button A is held it loops its animation and sound and, if the
 * player is grounded, pushes the player up by the recoil force and probes the ground with two
 * linecasts. Each probe drills a DrillCrack, plays a rock sound and sparks on plain ground, or
 * stops its sparks when nothing is hit. The explosion sprite shows while either side sparks, and
 * releasing A stops all effects. Children are looked up by name in Awake.
 */
using UnityEngine;

public class Drill : InventoryRelatedThing
{
    [SerializeField]
    AudioClip _rockClip;

    protected Transform _groundCheckLeft;
    protected Transform _groundCheckRight;
    protected Animation _drillAnimation;
    protected AudioSource _drillAudioSource;
    private ParticleSystem _sparkParticleLeft;
    private ParticleSystem _sparkParticleRight;
    private tk2dSprite _explosionSprite;
    private AudioSource _audioSource;

    [SerializeField]
    float _recoilForce = 2;

    protected override void Awake()
    {
        base.Awake();
        Transform tParent = this.transform;

        _drillAnimation = tParent.FindChild("OnPlayer").GetComponent<Animation>();
        _drillAudioSource = tParent.FindChild("OnPlayer").GetComponent<AudioSource>();
        _groundCheckLeft = tParent.FindChild("groundCheckLeft");
        _groundCheckRight = tParent.FindChild("groundCheckRight");
        _audioSource = tParent.FindChild("AudioSource").GetComponent<AudioSource>();
        _sparkParticleLeft = tParent.FindChild("SparkParticleLeft").GetComponent<ParticleSystem>();
        _sparkParticleRight = tParent.FindChild("SparkParticleRight").GetComponent<ParticleSystem>();
        _explosionSprite = tParent.FindChild("OnPlayer/ExplosionSprite").GetComponent<tk2dSprite>();
    }

    public virtual void HandleAKeyPresses()
    {

    }

    public override void process(PlayerControl player)
    {
        base.process(player);
        // When a parent flip makes the world x-scale negative, the local x-scale is negated so the
        // drill's world scale stays positive: a parent at -1 with local 1 gives local -1 and world
        // 1.
        if (cachedTransform.lossyScale.x < 0)
        {
            cachedTransform.localScale = new Vector3(cachedTransform.localScale.x * -1,
                                                             cachedTransform.localScale.y,
                                                             cachedTransform.localScale.z);
        }

        if (UI_Manager.instance.uiHUD.ButtonAPressed())
        {
                if (!_drillAnimation.isPlaying)
                    _drillAnimation.Play();

                if (!_drillAudioSource.isPlaying)
                    _drillAudioSource.Play();

                if (player.IsGrounded)
                {
                    // Applied on every call while A is held and the player is grounded.
                    player.rigidbody2D.AddForce(Vector2.up * _recoilForce);

                    // The mask limits the linecast to the Ground layer, and it runs from the drill
                    // to the left check point.
                    RaycastHit2D hit = Physics2D.Linecast(transform.position, _groundCheckLeft.position, 1 << LayerMask.NameToLayer("Ground"));

                        if (hit.collider == null)
                        {
                            _sparkParticleLeft.Stop();
                        }
                        else if (hit.collider.CompareTag("DrillCrack"))
                        {
                            hit.collider.GetComponent<DrillCrack>().DoDrill();
                            _sparkParticleLeft.Stop();
                        }
                        else
                        {
                            //Ground hit
                            _audioSource.PlayOneShot(_rockClip);
                            if (!_sparkParticleLeft.isPlaying)
                                _sparkParticleLeft.Play();
                        }

                        hit = Physics2D.Linecast(transform.position, _groundCheckRight.position, 1 << LayerMask.NameToLayer("Ground"));

                        if (hit.collider == null)
                        {
                            _sparkParticleRight.Stop();
                        }
                        else if (hit.collider.CompareTag("DrillCrack"))
                        {
                            hit.collider.GetComponent<DrillCrack>().DoDrill();
                            _sparkParticleRight.Stop();
                        }
                        else
                        {
                            // PlayOneShot layers a new rock clip on each call, so when both sides
                            // hit ground, two clips play.
                            _audioSource.PlayOneShot(_rockClip);
                            if (!_sparkParticleRight.isPlaying)
                                _sparkParticleRight.Play();
                        }

                        // Explosion visibility follows the sparks. A crack or an empty probe stops
                        // that side's sparks, so only plain-ground contact shows the explosion.
                        if (_sparkParticleLeft.isPlaying || _sparkParticleRight.isPlaying)
                        {
                            _explosionSprite.gameObject.SetActive(true);
                        }
                        else
                        {
                            _explosionSprite.gameObject.SetActive(false);
                        }
                }
        }
        else
        {
            // While A is held but the player is airborne, none of the ground effects are changed;
            // they are reset only here.
            _explosionSprite.gameObject.SetActive(false);
            _sparkParticleLeft.Stop();
            _sparkParticleRight.Stop();
            
            if (_drillAnimation.isPlaying)
                _drillAnimation.Stop();

            if (_drillAudioSource.isPlaying)
                _drillAudioSource.Stop();
        }
    }
}

/*
 * Drives the spaceship finale: on trigger entry it plays the ship's animation, and public methods
 * open the gate, hide and stun the player, run engine sounds and particles, focus the camera and
 * finish the level. Engine transforms and particle systems are found by child name in Awake, so
 * those children must exist before any other method runs. Turret bullets report their hits through
 * DoBullet.
 */
using UnityEngine;

public class SpaceShipController : BaseTrigger
{
    [SerializeField]
    private AudioSource gateClipSource;
    [SerializeField]
    private AudioSource engineClipSource;
    [SerializeField]
    private AudioSource hyperJumpClipSource;
    [SerializeField]
    AudioClip[] bulletHitClips;

    [SerializeField]
    Collider2D gateCollider;

    private tk2dSpriteAnimator spriteAnimator;
    private bool isCompleted = false;

    private Transform _engineRight;
    private Transform _engineLeft;
    private Transform _engineMain;

    private ParticleSystem _engineRightParticle;
    private ParticleSystem _engineLeftParticle;
    private ParticleSystem _engineMainParticle;

    private void Awake()
    {
        spriteAnimator = cachedTransform.FindChild("AnimatedSpriteGate").GetComponent<tk2dSpriteAnimator>();
        _engineRight = cachedTransform.FindChild("EngineRight");
        _engineRightParticle = _engineRight.FindChild("Particle System").GetComponent<ParticleSystem>();
        _engineLeft = cachedTransform.FindChild("EngineLeft");
        _engineLeftParticle = _engineLeft.FindChild("Particle System").GetComponent<ParticleSystem>();
        _engineMain = cachedTransform.FindChild("EngineMain");
        _engineMainParticle = _engineMain.FindChild("Particle System").GetComponent<ParticleSystem>();
    }

    public void SpaceShipFunc()
    {
        HidePlayer();
        spriteAnimator.Play();
    }

    public void CompleteLevel0()
    {
        LevelLogic.instance.FinishLevel();
    }

    protected override void TriggerEnter2D(Collider2D other)
    {
        animation.Play();
        isCompleted = true;
    }

    protected override void TriggerExit2D(Collider2D other)
    {
        if (gateCollider != null)
            gateCollider.enabled = false;
    }

    public void OpenGate()
    {
        gateClipSource.Play();
        spriteAnimator.Play();
    }

    public void StartEngine()
    {
        engineClipSource.Play();
    }

    public void StopEngine()
    {
        engineClipSource.Stop();
    }

    public void HyperJump()
    {
        hyperJumpClipSource.Play();
    }

    public void HidePlayer()
    {
        isCompleted = true;
        // Hides and stuns the player and hides the HUD; SpaceShipFunc calls this before it starts
        // the gate animation.
        LevelLogic.instance.player.HidePlayer();
        LevelLogic.instance.player.Stun(true);
        UI_Manager.instance.uiHUD.ShowHUD(false);
    }

    public void SpawnPlayerInSpaceShip()
    {
        LevelLogic.instance.SpawnPlayer();
        LevelLogic.instance.StartLevel();
        triggerEnabled = false;
    }

    public void SetTakeoffEnginePower(float power)
    {
        // One clamped value drives both engine volume and side-engine particle lifetime, so a
        // power of 1.5 becomes 1, giving full volume and one-second particles.
        power = Mathf.Clamp01(power);
        engineClipSource.volume = power;
        _engineRightParticle.startLifetime = power;
        _engineLeftParticle.startLifetime = power;
    }

    public void EnableTakeoffEngine(bool enable)
    {
        // The two side engines share this toggle, and the main engine has its own in
        // EnableMainEngine.
        _engineRight.gameObject.SetActive(enable);
        _engineLeft.gameObject.SetActive(enable);
    }

    public void EnableMainEngine(bool enable)
    {
        _engineMain.gameObject.SetActive(enable);
    }

    public void FocusCamera()
    {
        GameCameraManager.instance.SetTarget(cachedTransform);
        GameCameraManager.instance.SetCamera(CameraTypeEnum.FocusPlayer);
    }

    public void DoBullet(Collider2D bulletCollider)
    {
        // The integer Random.Range excludes its upper bound, so the index runs from 0 to Length-1,
        // and bulletHitClips needs at least one clip.
        AudioSource.PlayClipAtPoint(bulletHitClips[UnityEngine.Random.Range(0,bulletHitClips.Length)],transform.position);
    }
}

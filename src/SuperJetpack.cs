/*
 * A jetpack mode run each tick through process. Clicking button B gives extra mid-air jumps with a
 * glow effect, and holding B while descending pushes the player up against the fall with looping
 * sound and particles. Update only collects B clicks, so process sees any click made since its
 * last call. Start and end clips mark each powered burst.
 */
using UnityEngine;

public class SuperJetpack : Jetpack
{


    private bool jetStarted = false;
    public AudioClip jetpackAudioClip;
    public AudioClip superJumpClip;
    public AudioClip jetpackStartClip;
    public AudioClip jetPackEndClip;
    ParticleSystem jetPackParticles;
    ParticleSystem superParticles;
    tk2dSprite jetpackLights;
    private bool _superJetpackEmission;
    public int MaxJumpCount;
    private int jumpCount;
    private bool buttonBClicked;
    /// <summary>
    /// Extra jumps are refused once the player falls faster than this, -8 by default.
    /// </summary>
    public float MIN_Y_VELOCITY = -8;
    private float _previousYVelocity;

    /// <summary>
    /// Keeps the super particles and the lights sprite in step with one flag.
    /// </summary>
    private bool SuperJetpackEmission
    {
        get { return _superJetpackEmission; }
        set
        {
            superParticles.enableEmission = value;

            if (value)
            {
                superParticles.Play();
            }
            else
            {
                superParticles.Stop();
            }

            _superJetpackEmission = value;
            jetpackLights.gameObject.SetActive(value);
        }
    }

    protected override void Awake()
    {
        base.Awake();
        jetPackParticles = transform.FindChild("JetPackParticles").GetComponent<ParticleSystem>();
        jetpackLights = transform.FindChild("OnPlayer/SuperParticles/sprite").GetComponent<tk2dSprite>();
        superParticles = transform.FindChild("OnPlayer/SuperParticles/SuperParticles").GetComponent<ParticleSystem>();
    }

    public void Update()
    {
        if (!onPlayer)
        {
            return;
        }

        // OR-ing keeps a click until process consumes it, even if several frames pass.
        buttonBClicked |= UI_Manager.instance.uiHUD.ButtonBClicked();
    }

    public override void process(PlayerControl player)
    {
        var yVelocity = LevelLogic.instance.player.yVelocity;
        // Counts as falling only when vertical velocity has dropped since the previous call and is
        // below -2; falling ends the glow.
        var isFallDown = (yVelocity < _previousYVelocity) && (yVelocity < -2f);

        _previousYVelocity = LevelLogic.instance.player.yVelocity;

        if (LevelLogic.instance.player.IsGrounded || isFallDown)
        {
            SuperJetpackEmission = false;
        }

        if (player.IsGrounded)
        {
            jumpCount = 0;
        }

        if (buttonBClicked)
        {
            buttonBClicked = false;

            // The first click after landing only counts. With MaxJumpCount 3, clicks two and three
            // super-jump at jumpCount 1 and 2, and later clicks do nothing until the player is
            // grounded.
            if (jumpCount > 0 && jumpCount < MaxJumpCount && player.yVelocity > MIN_Y_VELOCITY)
            {
                player.DoJump(true, 2.5f);
                AudioSource.PlayClipAtPoint(superJumpClip, transform.position);

                SuperJetpackEmission = true;
            }

            ++jumpCount;
        }

        bool particlesEnabled = false;

        if (UI_Manager.instance.uiHUD.ButtonBPressed())
        {
            // Thrust applies only in the air while descending faster than 0.2; rising or landing
            // ends the burst.
            if (!player.IsGrounded && player.rigidbody2D.velocity.y < -0.2f)
            {
                if (!jetStarted)
                {
                    AudioSource.PlayClipAtPoint(jetpackStartClip, transform.position, audio.volume - 0.2f);
                    jetStarted = true;
                }

                if (!audio.isPlaying)
                {
                    audio.Play();
                }

                // Force scales with fall speed, so braking weakens as the descent slows. At -5
                // with a multiplier of 10, the force is 50 upward.
                Vector3 newForce = Vector3.up * Mathf.Abs(player.rigidbody2D.velocity.y) * player.jetpackUpForceMultiplier;
                player.rigidbody2D.AddForce(newForce);

                particlesEnabled = true;
            }
            else
            {
                audio.Stop();

                if (jetStarted)
                {
                    AudioSource.PlayClipAtPoint(jetPackEndClip, transform.position, audio.volume);
                    jetStarted = false;
                }
            }
        }
        else
        {
            audio.Stop();

            if (jetStarted)
            {
                AudioSource.PlayClipAtPoint(jetPackEndClip, transform.position, audio.volume);
                jetStarted = false;
            }
        }

        // Emission is only written when it changes.
        if (jetPackParticles.enableEmission != particlesEnabled)
        {
            jetPackParticles.enableEmission = particlesEnabled;
        }
    }

    public override void DisableThing()
    {
        audio.Stop();
        SuperJetpackEmission = false;
        jetPackParticles.enableEmission = false;
    }

}

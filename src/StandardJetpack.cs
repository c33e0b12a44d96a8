/*
 * Jetpack that gives thrust while button B is held and the player is airborne and falling. It
 * plays a start clip once per burst, loops the jet sound and emits particles; on release or
 * landing it stops the loop and plays an end clip.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class StandardJetpack : Jetpack
{
    public AudioClip jetpackAudioClip;

    public AudioClip jetpackStartClip;
    public AudioClip jetPackEndClip;

    private ParticleSystem jetPackParticles;

    bool jetStarted = false;

    protected override void Awake()
    {
        base.Awake();
        jetPackParticles = transform.FindChild("JetPackParticles").GetComponent<ParticleSystem>();
    }

    public override void process(PlayerControl player)
    {
        bool jetPackParticlesEmmit = false;
        if (UI_Manager.instance.uiHUD.ButtonBPressed ())
        {
            // Thrust needs a vertical velocity below -0.2, so holding B while rising or nearly
            // still does nothing.
            if (!player.IsGrounded && player.rigidbody2D.velocity.y < -0.2f)
            {
                if (!jetStarted)
                {
                    //play clip on emit
                    AudioSource.PlayClipAtPoint(jetpackStartClip, transform.position,
                        audio.volume - 0.2f);
                    jetStarted = true;
                }
                if (!audio.isPlaying)
                    audio.Play();
                // Upward force scales with fall speed: falling at 3 with a multiplier of 5 gives a
                // force of 15, so thrust weakens as the fall slows.
                Vector3 v = Vector3.up * Mathf.Abs(player.rigidbody2D.velocity.y) 
                    * player.jetpackUpForceMultiplier;
                player.rigidbody2D.AddForce(v);

                jetPackParticlesEmmit = true;
            }
            else
            {
                audio.Stop();
                if (jetStarted)
                {
                    //play back clip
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
				//play back clip
                AudioSource.PlayClipAtPoint(jetPackEndClip, transform.position, audio.volume);

                jetStarted = false;
            }
        }

        // Emission is written only when it changes.
        if (jetPackParticles.enableEmission != jetPackParticlesEmmit)
            jetPackParticles.enableEmission = jetPackParticlesEmmit;
    }

    public override void DisableThing()
    {
        audio.Stop();
        jetPackParticles.enableEmission = false;
    }
}

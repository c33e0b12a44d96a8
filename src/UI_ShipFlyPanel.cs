/*
 * Plays a ship fly-by. OnShow restarts the ship's audio 1.23 seconds into its clip and runs a
 * coroutine that plays the object's Animation and waits until it stops, keeping _isShowing true in
 * the meantime.
 */
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;

public class UI_ShipFlyPanel : BasePanel
{
    private AudioSource _shipAudioSource;

#region Mono

    void Awake()
    {
        Transform myTransform = transform;
        _shipAudioSource = myTransform.FindChild("AnchorMC/Ship/AudioSource").GetComponent<AudioSource>();
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
        // Unity stops coroutines when the object is deactivated, so the flag is cleared here in
        // case the animation was cut short.
        _isShowing = false;
    }

#endregion

#region Public Method

    public override void OnShow()
    {
        _shipAudioSource.Stop();
        _shipAudioSource.time = 1.23f;
        _shipAudioSource.Play();

        StartCoroutine(IEShowPanel());
    }

#endregion

#region Private Methods

    IEnumerator IEShowPanel()
    {
        _isShowing = true;

        yield return StartCoroutine(IEShowShipAnimation());

        _isShowing = false;
    }

    IEnumerator IEShowShipAnimation()
    {
        animation.Play();

        while (animation.isPlaying)
        {
            yield return 0;
        }
    }

#endregion
}

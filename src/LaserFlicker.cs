/*
 * Makes a 2D light flicker by easing its color and radius toward random targets that are re-picked
 * every few hundredths of a second. Start records the light's base radius and color and picks the
 * first target. Update does the easing each frame. A light marked disabled is held black and skips
 * Update until AwakeLaser tweens it back to its starting color and then clears the flag, which
 * resumes flickering.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

[RequireComponent(typeof(Light2D))]
public class LaserFlicker : MonoBehaviour
{
    /// <summary>
    /// When set, Update returns early and Start forces the color to black; only AwakeLaser's
    /// coroutine clears it.
    /// </summary>
    [SerializeField]
    public bool disabledLight;

    public bool useMeshScaling = true;
    public float sizeVariance = 0.25f;
    public Color color1 = Color.red;
    public Color color2 = Color.yellow;

    public float updateMin = 0.05f;
    public float updateMax = 0.1f;
    /// <summary>
    /// Used as Lerp's t multiplier: at 60 fps, 25 × 0.0167 ≈ 0.42, so each frame closes about 42%
    /// of the remaining gap; Lerp clamps t at 1.
    /// </summary>
    public float transitionSpeed = 25f;

    private Light2D l2D;
    private float kSize;
    private Color kColor;
    private float targetSize;
    private Color targetColor;
    private float nextUpdate;

    private Color StartColor;

    void Awake()
    {
        l2D = gameObject.GetComponent<Light2D>();
    }

    void Start()
    {
        // Base radius that every random size target is offset from.
        kSize = l2D.LightRadius;
        kColor = l2D.LightColor;

        UpdateTargets();

        // Captured after Start reads the light, so this is the color AwakeLaser tweens back to
        // after the light was blacked out below.
        StartColor = l2D.LightColor;

        if (disabledLight)
        {
            l2D.LightColor = Color.black;
        }
    }

    void Update()
    {
        if (disabledLight)
        {
            return;
        }

        l2D.LightColor = Color.Lerp(l2D.LightColor, targetColor, Time.deltaTime * transitionSpeed);
        if (useMeshScaling)
        {
            // Only the radius easing is switchable; color always eases.
            l2D.LightRadius = Mathf.Lerp(l2D.LightRadius, targetSize, Time.deltaTime * transitionSpeed);
        }

        if (Time.time >= nextUpdate)
        {
            UpdateTargets();
        }
    }

    private void UpdateTargets()
    {
        // With kSize 2 and variance 0.25 the target falls in [1.75, 2.25].
        targetSize = kSize + Random.Range(-sizeVariance, sizeVariance);
        // Picks a random blend point between the two configured colors.
        float colorSelector = Random.Range(0f, 1f);
        targetColor = Color.Lerp(color1, color2, colorSelector);

        // Schedules the next retarget 0.05 to 0.1 seconds ahead with the defaults.
        nextUpdate = Time.time + Random.Range(updateMin, updateMax);
    }

    //method to tween to the start color setting it back on,  
    public void AwakeLaser()
    {
        StartCoroutine(_AwakeLaser());
    }

    private IEnumerator _AwakeLaser()
    {
        // Tweens the light's color property over two seconds and waits for the tween to complete,
        // so flickering stays off until the color is fully restored.
        yield return StartCoroutine(HOTween.To(l2D, 2, new TweenParms().Prop("LightColor", StartColor).Ease(EaseType.EaseInOutBack))
                                            .WaitForCompletion());
        disabledLight = false;
    }
}

/*
 * Runs screen fades by tweening the Background sprite's color and AudioListener.volume together
 * over the same time, with an update type that ignores Time.timeScale. ShowFadeIn drives the
 * sprite toward alpha 1 and the volume to 0. ShowFadeOut drives alpha to 0 and the volume to 1,
 * then deactivates the object at the end. Callers yield the returned enumerator to wait for
 * completion.
 */
using System.Collections;
using Holoville.HOTween;
using UnityEngine;

public class UI_Fading : MonoBehaviour
{
    private const string FADE_TWEENER_ID = "UI_Fading.TweenerID";

    private tk2dSprite _background;

    private IEnumerator routine;

    void Awake()
    {
        _background = transform.FindChild("Background").GetComponent<tk2dSprite>();
    }

    public IEnumerator ShowFadeIn(float time)
    {
        return Fade(time, 1.0f, 0.0f).WaitForCompletion();
    }

    public IEnumerator ShowFadeOut(float time)
    {
        return Fade(time, 0.0f, 1.0f, true).WaitForCompletion();
    }

    private Tweener Fade(float time, float to_a, float to_v, bool disableOnComplete = false)
    {

        gameObject.SetActive(true);
        // Killing by the shared id leaves at most one fade running, so a new fade replaces any
        // unfinished one.
        HOTween.Kill(FADE_TWEENER_ID);
        TweenVar tweenVolume = new TweenVar(AudioListener.volume, to_v, time);
        TweenParms tweenParams = new TweenParms().
                Prop("color", _background.color.ChangeTransparent(to_a)).
                Ease(EaseType.Linear).
                UpdateType(UpdateType.TimeScaleIndependentUpdate).
                OnUpdate(x =>
                    {
                        AudioListener.volume = tweenVolume.Update(x.tween.elapsed);
                    }).
                OnComplete(() =>
                    {
                        gameObject.SetActive(!disableOnComplete);
                    }).
                Id(FADE_TWEENER_ID);

        return HOTween.To(_background, time, tweenParams);
    }
}

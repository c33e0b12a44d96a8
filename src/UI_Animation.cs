/*
 * Keeps the default clip of the legacy Animation playing while Time.timeScale is zero by adding
 * real elapsed time to its state each frame. lastTime is updated on every unpaused frame, so each
 * delta covers one frame. Setting lastTime to float.MaxValue, on enable or on application pause,
 * makes the next delta negative, so that frame is skipped instead of adding the gap.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class UI_Animation : CacheBehaviour 
{
    private bool applicationPaused = false;
    private float lastTime = float.MaxValue;

    void OnEnable() 
    {
        lastTime = float.MaxValue;
    }

    void Update() 
    {
        if(!applicationPaused)
        {
            if(Time.timeScale == 0f && cachedAnimation.isPlaying)
            {
                AnimationState clipState = cachedAnimation[cachedAnimation.clip.name];

                float delta = Time.realtimeSinceStartup-lastTime;

                if(delta > 0f)
                {
                    clipState.time += delta;

                    // Past its length the clip restarts at 0, and a clip that does not loop is
                    // also stopped.
                    if(clipState.time > clipState.length)
                    {
                        clipState.time = 0f;

                        if(clipState.wrapMode != WrapMode.Loop) 
                        {
                            cachedAnimation.Stop();
                        }
                    }
                }
            }

            lastTime = Time.realtimeSinceStartup;
        }
    }

    void OnApplicationPause(bool pause)
    {
        applicationPaused = pause;

        if(pause)
        {
            lastTime = float.MaxValue;
        }
    }
}

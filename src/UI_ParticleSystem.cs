/*
 * Steps the attached particle system by real time each frame, so effects keep running while game
 * time is paused.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class UI_ParticleSystem : CacheBehaviour
{
    private float lastTime = float.MaxValue;

    void OnEnable()
    {
        // Makes the first frame's delta negative, so time spent disabled is never simulated.
        lastTime = float.MaxValue;
    }

    private void Update()
    {
        float deltaTime = Time.realtimeSinceStartup - lastTime;
        if (deltaTime > 0)
        {
            particleSystem.Play();
            particleSystem.Simulate(deltaTime, true, false);
        }
        lastTime = Time.realtimeSinceStartup;
    }

}

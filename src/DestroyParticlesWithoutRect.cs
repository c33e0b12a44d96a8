/*
 * Removes particles of the attached ParticleSystem once they leave the x/y bounds of an assigned
 * BoxCollider2D. The component disables itself on Awake and is switched on and off with renderer
 * visibility, so the per-frame scan in LateUpdate runs only while the object is seen.
 */
using UnityEngine;

/// <summary>
/// Destroys the particles without BoxCollider2D.
/// </summary>
[RequireComponent(typeof(ParticleSystem))]
public class DestroyParticlesWithoutRect : CacheBehaviour {

    [SerializeField] private BoxCollider2D _rect;

    private ParticleSystem.Particle[] _particles;
    private ParticleSystem _particleSystem;


    void Awake() {
        _particleSystem = GetComponent<ParticleSystem>();
        // Buffer sized once to the system's particle cap so GetParticles can copy every live
        // particle.
        _particles = new ParticleSystem.Particle[_particleSystem.maxParticles];
        enabled = false;
    }

    void OnBecameVisible() {
        enabled = true;
    }

    void OnBecameInvisible() {
        enabled = false;
    }

    void LateUpdate() {
        Bounds bounds = _rect.bounds;

        Vector3 max = bounds.max;
        Vector3 min = bounds.min;

        int liveParticles = _particleSystem.GetParticles(_particles);

        for(int i = 0; i < liveParticles; i++) {
            Vector3 pos = _particles[i].position;

            // Minimum edges count as inside and maximum edges as outside, and z is ignored: with
            // min.x 0 and max.x 10, a particle at x 10 is culled.
            bool isInside = pos.x >= min.x && pos.x < max.x
                            && pos.y >= min.y && pos.y < max.y;

            // A zero lifetime ends the particle once the array is written back.
            if(!isInside) _particles[i].lifetime = 0;
        }

        // Only the first liveParticles entries are written back, the ones GetParticles filled this
        // frame.
        _particleSystem.SetParticles(_particles, liveParticles);
    }

}

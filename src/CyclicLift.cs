/*
 * A lift that, on stopping at its last level, jumps back to level 0's position and starts moving
 * again, looping in one direction.
 */
using UnityEngine;

public class CyclicLift: Lift
{
    private void Awake()
    {
        _audioSource = cachedTransform.FindChild("AudioSource").GetComponent<AudioSource>();
        _active = false;
    }

    protected override void OnLiftStoped()
    {
        if (_levelIndex == _levels.Length - 1)
        {
            cachedTransform.position = _levels[0].transform.position;
            _levelIndex = 0;
            DoUpDown();
        }
    }
}

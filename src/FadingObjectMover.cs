/*
 * Fades each moving object in near the spawn point and out near the remove point, on top of
 * ObjectMover's motion.
 */
using UnityEngine;
using Holoville.HOTween;

public class FadingObjectMover : ObjectMover 
{
    public float fadeDistance = 1.0f;
    protected override void Update()
    {
        base.Update();

        if (fadeDistance <= 0)
            return;

        foreach (Transform t in lObjects)
        {
            float minDist = Mathf.Min(Vector3.Distance(t.localPosition, removePoint), Vector3.Distance(t.localPosition, spawnPoint));
            // Alpha is the distance to the nearer end divided by fadeDistance, capped at 1:
            // fadeDistance 2 at 0.5 away gives 0.25.
            float alpha = Mathf.Min(1.0f, minDist / fadeDistance);
            AnimationUtils.animateAlphaGroup(t, 0, alpha, UpdateType.TimeScaleIndependentUpdate);
        }
    }
}

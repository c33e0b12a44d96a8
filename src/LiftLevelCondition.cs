/*
 * True while the assigned lift's LevelIndex equals requiredLevel.
 */
using UnityEngine;

public class LiftLevelCondition : BaseCondition
{
	public Lift lift;
	public int requiredLevel;

    public override bool IsTrue()
    {
        return lift.LevelIndex == requiredLevel;
    }
}

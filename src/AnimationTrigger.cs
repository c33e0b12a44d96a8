/*
 * Abstract conditional trigger that only adds a duration field for subclasses.
 */
using UnityEngine;

public abstract class AnimationTrigger : ConditionalTrigger 
{
	[SerializeField]
	protected float duration;
}

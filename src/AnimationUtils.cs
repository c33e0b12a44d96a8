/*
 * Helpers that build HOTween tweens on a named property (position, volume or color) of any object,
 * with an optional id and a chosen update loop. animateAlphaGroup fades every tk2dSprite and
 * tk2dTextMesh in a hierarchy, and WaitForComplete lets a coroutine wait for a tween to end.
 */
using System;
using System.Collections;
using UnityEngine;
using Holoville.HOTween;

public static class AnimationUtils
{
	/// <summary>
	/// Types faded by animateAlphaGroup. Each must expose a Color property named color, because
	/// animateAlpha reads it by reflection.
	/// </summary>
	private static Type[] _typesWithAlpha = new Type[]{ typeof(tk2dSprite), typeof(tk2dTextMesh) };

	/// <summary>
	/// Yields one frame at a time until the tweener is complete, and stops at once if it is empty.
	/// </summary>
	public static IEnumerator WaitForComplete(Tweener tweener)
	{
		while(!tweener.isEmpty && !tweener.isComplete)
		{
			yield return 0;
		}
	}

	public static Tweener animatePosition(object obj, float duration, Vector3 targetPosition, UpdateType updateType = UpdateType.Update, String id = null)
	{
		TweenParms tweenParams = new TweenParms().Prop("position", targetPosition);
		return animate(obj, duration, tweenParams, updateType, id);
	}

	public static Tweener animateVolume(object obj, float duration, float targetVolume, UpdateType updateType = UpdateType.Update, String id = null)
	{
		TweenParms tweenParams = new TweenParms().Prop("volume", targetVolume);
		return animate(obj, duration, tweenParams, updateType, id);
	}
	
	public static void animateAlphaGroup(this Transform obj, float duration, float targetAlpha, UpdateType updateType = UpdateType.Update){
		// An inactive object is skipped together with its whole subtree, since the recursion into
		// children only happens after this check.
		if (!obj.gameObject.activeInHierarchy) return;
		
		foreach (Type type in _typesWithAlpha) {
			foreach(Component component in obj.GetComponents(type))
			{
				animateAlpha(component, duration, targetAlpha, updateType);
			}
		}
		
		foreach (Transform child in obj){
			animateAlphaGroup(child, duration, targetAlpha, updateType);
		}
	}

	public static Tweener animateAlpha(this object obj, float duration, float targetAlpha, UpdateType updateType = UpdateType.Update, String id = null)
	{
		// The target color is the current color passed through Utils.ChangeTransparent with
		// targetAlpha, so only transparency is meant to change.
		TweenParms tweenParams = new TweenParms().Prop("color", Utils.ChangeTransparent((Color)obj.GetType().GetProperty("color").GetValue(obj, null), targetAlpha));
		return animate(obj, duration, tweenParams, updateType, id);
	}

	private static Tweener animate(object obj, float duration, TweenParms parms, UpdateType updateType = UpdateType.Update, String id = null){
		// With a null or empty id the tween gets no id.
		if (!String.IsNullOrEmpty(id)){
			parms = parms.Id(id);
		}

		parms = parms.UpdateType(updateType);

		return HOTween.To(obj, duration, parms);
	}
}

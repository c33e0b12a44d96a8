// Stand-in for HOTween: the HOTween entry points and the engine that updates every tween each frame.
using System;
using System.Collections.Generic;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween
{
    public static class HOTween
    {
        // Independently updated tweeners and sequences, in creation order.
        private static readonly List<ABSTweenComponent> _tweens = new List<ABSTweenComponent>();

        // Tweens p_target's members to the end values of p_parms; it plays from the next engine update.
        public static Tweener To(object p_target, float p_duration, TweenParms p_parms)
        {
            return Create(p_target, p_duration, p_parms ?? new TweenParms(), false, 0f, 0f);
        }

        public static Tweener To(object p_target, float p_duration, string p_propName, object p_endVal)
        {
            return To(p_target, p_duration, new TweenParms().Prop(p_propName, p_endVal));
        }

        // Shakes each member around its start value toward its Prop value (a swing of at least p_amplitude),
        // p_period times over the duration, the swing decaying to nothing; it ends on the start value.
        public static Tweener Shake(object p_target, float p_duration, TweenParms p_parms, float p_amplitude, float p_period)
        {
            return Create(p_target, p_duration, p_parms ?? new TweenParms(), true, p_amplitude, p_period);
        }

        // Kills every independently updated tween with this id; returns how many.
        public static int Kill(string p_id)
        {
            if (p_id == null)
            {
                return 0;
            }
            int count = 0;
            foreach (ABSTweenComponent tween in _tweens.ToArray())
            {
                if (!tween.killed && tween.id == p_id)
                {
                    tween.Kill();
                    count++;
                }
            }
            return count;
        }

        private static Tweener Create(object target, float duration, TweenParms parms, bool shake, float amplitude, float period)
        {
            var tweener = new Tweener(target, duration, parms, shake, amplitude, period);
            if (tweener.isEmpty)
            {
                // Nothing to tween: it counts as killed at once.
                tweener.killed = true;
                tweener.target = null;
            }
            else
            {
                Add(tweener);
            }
            return tweener;
        }

        internal static void Add(ABSTweenComponent tween)
        {
            _tweens.Add(tween);
        }

        internal static void Remove(ABSTweenComponent tween)
        {
            _tweens.Remove(tween);
        }

        // Number of independently updated tweens that are alive.
        internal static int Count { get { return _tweens.Count; } }

        // Advances by this frame's time every live tween of the given update type. Tweens created during
        // the call wait for the next one.
        internal static void Tick(UpdateType type)
        {
            if (_tweens.Count == 0)
            {
                return;
            }
            float dt = type == UpdateType.TimeScaleIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime;
            foreach (ABSTweenComponent tween in _tweens.ToArray())
            {
                if (tween.killed || tween.parent != null || tween.updateType != type)
                {
                    continue;
                }
                try
                {
                    tween.Step(dt);
                }
                catch (Exception e)
                {
                    // As in Unity, a failing callback is logged and the other tweens still update.
                    Debug.LogError(e.ToString());
                }
            }
        }

        // Drops every tween without callbacks (a fresh play mode).
        internal static void ResetAll()
        {
            foreach (ABSTweenComponent tween in _tweens)
            {
                tween.killed = true;
            }
            _tweens.Clear();
        }
    }
}

// Stand-in for HOTween: Tweener, which tweens members of one target over time.
using System;
using System.Collections.Generic;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween
{
    public class Tweener : ABSTweenComponent
    {
        internal object target;
        internal readonly List<PropTween> props = new List<PropTween>();
        internal EaseType easeType;
        internal AnimationCurve easeCurve;
        internal bool shake;
        internal float shakeAmplitude;
        internal float shakePeriod;
        internal float delayElapsed;
        private float _delay;
        private TweenDelegate.TweenCallback _onStart;
        private TweenDelegate.TweenCallback _onUpdate;
        private TweenDelegate.TweenCallbackWParms _onUpdateWParms;
        private object[] _onUpdateParms;
        private TweenDelegate.TweenCallback _onComplete;

        internal Tweener(object target, float duration, TweenParms parms, bool shake, float amplitude, float period)
        {
            this.target = target;
            this.duration = duration > 0f ? duration : 0f;
            this.shake = shake;
            shakeAmplitude = amplitude;
            shakePeriod = period;
            id = parms.id;
            autoKill = parms.autoKill;
            updateType = parms.updateType;
            easeType = parms.easeType;
            easeCurve = parms.easeCurve;
            _onStart = parms.onStart;
            _onUpdate = parms.onUpdate;
            _onUpdateWParms = parms.onUpdateWParms;
            _onUpdateParms = parms.onUpdateParms;
            _onComplete = parms.onComplete;
            foreach (KeyValuePair<string, object> p in parms.props)
            {
                PropTween prop = PropTween.Create(target, p.Key, p.Value, shake);
                if (prop == null)
                {
                    Debug.LogWarning("HOTween: \"" + p.Key + "\" of " + (target == null ? "null" : target.GetType().Name) + " can't be tweened to " + (p.Value == null ? "null" : p.Value.ToString()));
                }
                else
                {
                    props.Add(prop);
                }
            }
        }

        // Seconds waited before the tween starts (0 by default).
        public float delay
        {
            get { return _delay; }
            set { _delay = value; }
        }

        internal override bool Empty { get { return props.Count == 0; } }

        internal override float FullDuration { get { return _delay + duration; } }

        // True when the target is a UnityEngine.Object that has been destroyed.
        internal bool TargetGone()
        {
            var unityObject = target as UnityEngine.Object;
            return target == null || (unityObject is object && unityObject == null);
        }

        internal override void Advance(float dt)
        {
            if (TargetGone())
            {
                Kill();
                return;
            }
            if (reversed)
            {
                SetTime(Math.Max(time - dt, 0f));
                return;
            }
            if (!started)
            {
                if (delayElapsed < _delay)
                {
                    delayElapsed += dt;
                    if (delayElapsed < _delay)
                    {
                        return;
                    }
                    dt = delayElapsed - _delay;
                    delayElapsed = _delay;
                }
                Startup();
                if (killed)
                {
                    return;
                }
            }
            SetTime(Math.Min(time + dt, duration));
        }

        internal override void Jump(float t)
        {
            if (TargetGone())
            {
                Kill();
                return;
            }
            if (!started)
            {
                delayElapsed = _delay;
                Startup();
                if (killed)
                {
                    return;
                }
            }
            SetTime(t);
        }

        internal override void DriveTo(float local)
        {
            if (killed)
            {
                return;
            }
            if (TargetGone())
            {
                Kill();
                return;
            }
            bool justStarted = false;
            if (!started)
            {
                if (local < _delay)
                {
                    return;
                }
                delayElapsed = _delay;
                Startup();
                if (killed)
                {
                    return;
                }
                justStarted = true;
            }
            float t = Clamp(local - _delay);
            if (justStarted || t != time)
            {
                SetTime(t);
            }
        }

        internal override void OnKill()
        {
            props.Clear();
            target = null;
        }

        // Reads the start values and calls OnStart.
        private void Startup()
        {
            started = true;
            for (int i = 0; i < props.Count; i++)
            {
                props[i].Startup(target, shake, shakeAmplitude);
            }
            if (_onStart != null)
            {
                _onStart();
            }
        }

        private void SetTime(float t)
        {
            time = t;
            float factor = Factor();
            for (int i = 0; i < props.Count; i++)
            {
                props[i].Apply(target, factor);
            }
            if (_onUpdate != null)
            {
                _onUpdate();
            }
            if (_onUpdateWParms != null && !killed)
            {
                _onUpdateWParms(new TweenEvent(this, _onUpdateParms));
            }
            if (!killed)
            {
                CheckComplete(_onComplete);
            }
        }

        private float Factor()
        {
            float p = duration > 0f ? time / duration : (reversed ? 0f : 1f);
            if (shake)
            {
                // Swings period times around the start value, the swing shrinking linearly to nothing at the end.
                return (1f - p) * (float)Math.Sin(2.0 * Math.PI * shakePeriod * p);
            }
            if (easeCurve != null)
            {
                return easeCurve.Evaluate(p);
            }
            return Easing.Evaluate(easeType, p);
        }
    }
}

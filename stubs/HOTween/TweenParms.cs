// Stand-in for HOTween: TweenParms, the fluent description of a tween.
using System.Collections.Generic;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween
{
    public class TweenParms
    {
        internal readonly List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();
        internal string id;
        internal bool autoKill = true;
        internal Holoville.HOTween.UpdateType updateType = Holoville.HOTween.UpdateType.Update;
        internal EaseType easeType = EaseType.EaseOutQuad;
        internal AnimationCurve easeCurve;
        internal TweenDelegate.TweenCallback onStart;
        internal TweenDelegate.TweenCallback onUpdate;
        internal TweenDelegate.TweenCallbackWParms onUpdateWParms;
        internal object[] onUpdateParms;
        internal TweenDelegate.TweenCallback onComplete;

        // Tweens the field or property p_propName to the given end value.
        public TweenParms Prop(string p_propName, object p_endValOrPlugin)
        {
            props.Add(new KeyValuePair<string, object>(p_propName, p_endValOrPlugin));
            return this;
        }

        public TweenParms Id(string p_id)
        {
            id = p_id;
            return this;
        }

        public TweenParms AutoKill(bool p_active)
        {
            autoKill = p_active;
            return this;
        }

        public TweenParms UpdateType(Holoville.HOTween.UpdateType p_updateType)
        {
            updateType = p_updateType;
            return this;
        }

        public TweenParms Ease(EaseType p_easeType)
        {
            easeType = p_easeType;
            easeCurve = null;
            return this;
        }

        public TweenParms Ease(AnimationCurve p_animationCurve)
        {
            easeCurve = p_animationCurve;
            return this;
        }

        public TweenParms OnStart(TweenDelegate.TweenCallback p_function)
        {
            onStart = p_function;
            return this;
        }

        public TweenParms OnUpdate(TweenDelegate.TweenCallback p_function)
        {
            onUpdate = p_function;
            return this;
        }

        public TweenParms OnUpdate(TweenDelegate.TweenCallbackWParms p_function, params object[] p_funcParms)
        {
            onUpdateWParms = p_function;
            onUpdateParms = p_funcParms;
            return this;
        }

        public TweenParms OnComplete(TweenDelegate.TweenCallback p_function)
        {
            onComplete = p_function;
            return this;
        }
    }
}

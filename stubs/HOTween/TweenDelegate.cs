// Stand-in for HOTween: callback delegates and the event data handed to them.
namespace Holoville.HOTween.Core
{
    public static class TweenDelegate
    {
        public delegate void TweenCallback();
        public delegate void TweenCallbackWParms(TweenEvent p_callbackData);
    }

    public class TweenEvent
    {
        private readonly IHOTweenComponent _tween;
        internal readonly object[] parms;

        internal TweenEvent(IHOTweenComponent tween, object[] parms)
        {
            _tween = tween;
            this.parms = parms;
        }

        public IHOTweenComponent tween { get { return _tween; } }
    }
}

// Stand-in for HOTween: TweenVar, a float tweened linearly by elapsed time.
namespace Holoville.HOTween
{
    public class TweenVar
    {
        private readonly float _from;
        private readonly float _to;
        private readonly float _duration;

        public TweenVar(float from, float to, float duration)
        {
            _from = from;
            _to = to;
            _duration = duration;
        }

        // Value at the given elapsed time, clamped to [0, duration]; a duration of 0 or less gives the end value.
        public float Update(float elapsed)
        {
            if (_duration <= 0f || elapsed >= _duration)
            {
                return _to;
            }
            if (elapsed <= 0f)
            {
                return _from;
            }
            return _from + (_to - _from) * (elapsed / _duration);
        }
    }
}

// Stand-in for HOTween: the ease equations (Penner's published formulas) on normalized time.
using System;

namespace Holoville.HOTween.Core
{
    /// <summary>
    /// Turns a tween's normalized time p into the eased fraction of its change by switching on the
    /// ease type; any value not listed returns p unchanged, as Linear does.
    /// </summary>
    internal static class Easing
    {
        private const float BackOvershoot = 1.70158f;

        // p is elapsed / duration in [0, 1]; the result is the fraction of the change applied.
        internal static float Evaluate(EaseType type, float p)
        {
            switch (type)
            {
                case EaseType.Linear:
                    return p;
                case EaseType.EaseInSine:
                    return 1f - (float)Math.Cos(p * (Math.PI / 2));
                case EaseType.EaseOutSine:
                    return (float)Math.Sin(p * (Math.PI / 2));
                case EaseType.EaseInQuad:
                    return p * p;
                case EaseType.EaseOutQuad:
                    return -p * (p - 2f);
                case EaseType.EaseInCubic:
                    return p * p * p;
                case EaseType.EaseInOutBack:
                {
                    float s = BackOvershoot * 1.525f;
                    float q = p * 2f;
                    if (q < 1f)
                    {
                        return 0.5f * (q * q * ((s + 1f) * q - s));
                    }
                    q -= 2f;
                    return 0.5f * (q * q * ((s + 1f) * q + s) + 2f);
                }
                default:
                    return p;
            }
        }
    }
}

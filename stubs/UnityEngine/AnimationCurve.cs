// Stand-in for UnityEngine: AnimationCurve as linear keys, clamped outside them.
namespace UnityEngine
{
    public class AnimationCurve
    {
        internal float[] times;
        internal float[] values;

        internal AnimationCurve(float[] times, float[] values)
        {
            this.times = times;
            this.values = values;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new float[] { timeStart, timeEnd }, new float[] { valueStart, valueEnd });
        }

        /// <summary>
        /// Evaluate is internal here but public in Unity, and keys are joined by straight lines
        /// rather than by their tangents.
        /// </summary>
        internal float Evaluate(float time)
        {
            int n = times.Length;
            if (n == 0)
            {
                return 0f;
            }
            if (time <= times[0])
            {
                return values[0];
            }
            if (time >= times[n - 1])
            {
                return values[n - 1];
            }
            for (int i = 1; i < n; i++)
            {
                if (time < times[i])
                {
                    float span = times[i] - times[i - 1];
                    float t = span > 0f ? (time - times[i - 1]) / span : 1f;
                    return values[i - 1] + (values[i] - values[i - 1]) * t;
                }
            }
            return values[n - 1];
        }
    }
}

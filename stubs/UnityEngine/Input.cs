// Stand-in for UnityEngine: Input, touches and keys fed by the host's device part.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    /// <summary>
    /// Only these two key codes exist here. Unity's KeyCode lists every key, and its Escape is also
    /// 27.
    /// </summary>
    public enum KeyCode { None = 0, Escape = 27 }

    public struct Touch
    {
        /// <summary>
        /// fingerId and deltaPosition are internal here, so scripts cannot read them. Unity's Touch
        /// exposes both publicly.
        /// </summary>
        internal int fingerId;
        internal Vector2 _position;
        internal TouchPhase _phase;
        internal Vector2 deltaPosition;

        public Vector2 position { get { return _position; } }
        public TouchPhase phase { get { return _phase; } }
    }

    public static class Input
    {
        private sealed class Finger
        {
            internal int id;
            internal Vector2 position, reported;
            internal bool down = true, begun, ended;
        }

        private static readonly List<Finger> fingers = new List<Finger>();
        private static readonly HashSet<KeyCode> keysPending = new HashSet<KeyCode>();
        private static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        private static Touch[] current = new Touch[0];

        public static Touch[] touches { get { return (Touch[])current.Clone(); } }
        public static int touchCount { get { return current.Length; } }
        public static bool anyKey { get { return keysDown.Count > 0 || current.Length > 0; } }

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }

        /// <summary>A finger goes down at, or moves to, a screen position.</summary>
        internal static void SetTouch(int fingerId, Vector2 screenPos)
        {
            Finger f = fingers.FirstOrDefault(x => x.id == fingerId && x.down);
            if (f == null) fingers.Add(f = new Finger { id = fingerId, position = screenPos, reported = screenPos });
            f.position = screenPos;
        }

        /// <summary>The finger lifts; the next frame reports it Ended.</summary>
        internal static void ReleaseTouch(int fingerId)
        {
            foreach (Finger f in fingers) if (f.id == fingerId) f.down = false;
        }

        internal static void PressKey(KeyCode key)
        {
            keysPending.Add(key);
        }

        internal static void Reset()
        {
            fingers.Clear();
            keysPending.Clear();
            keysDown.Clear();
            current = new Touch[0];
        }

        /// <summary>Works out this frame's touch phases and key presses.</summary>
        internal static void BeginFrame()
        {
            fingers.RemoveAll(f => f.ended);
            keysDown = new HashSet<KeyCode>(keysPending);
            keysPending.Clear();
            List<Touch> list = new List<Touch>();
            foreach (Finger f in fingers)
            {
                TouchPhase phase;
                if (!f.begun) phase = TouchPhase.Began;
                else if (!f.down) phase = TouchPhase.Ended;
                else phase = f.position.Equals(f.reported) ? TouchPhase.Stationary : TouchPhase.Moved;
                if (!f.down && f.begun) f.ended = true;
                list.Add(new Touch { fingerId = f.id, _position = f.position, _phase = phase, deltaPosition = f.position - f.reported });
                f.begun = true;
                f.reported = f.position;
            }
            current = list.ToArray();
        }
    }
}

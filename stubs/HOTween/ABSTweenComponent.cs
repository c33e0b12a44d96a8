// Stand-in for HOTween: ABSTweenComponent, the play state shared by tweeners and sequences.
using System.Collections;

namespace Holoville.HOTween.Core
{
    public abstract class ABSTweenComponent : IHOTweenComponent
    {
        internal string id;
        internal bool autoKill = true;
        internal UpdateType updateType = UpdateType.Update;
        internal float duration;
        internal float time;
        internal bool paused;
        internal bool reversed;
        internal bool complete;
        internal bool killed;
        internal bool started;
        internal Sequence parent;

        internal ABSTweenComponent()
        {
        }

        public bool autoKillOnComplete
        {
            get { return autoKill; }
            set { autoKill = value; }
        }

        public float elapsed { get { return time; } }

        public bool isEmpty { get { return Empty; } }

        public bool isPaused { get { return paused; } }

        public bool isComplete { get { return complete; } }

        // Stops the component for good and drops what it tweens.
        public void Kill()
        {
            if (killed)
            {
                return;
            }
            killed = true;
            OnKill();
            HOTween.Remove(this);
        }

        public void Play()
        {
            paused = false;
        }

        public void Pause()
        {
            paused = true;
        }

        public void PlayForward()
        {
            reversed = false;
            paused = false;
        }

        public void PlayBackwards()
        {
            reversed = true;
            paused = false;
        }

        // Jumps to p_time (clamped to the duration) keeping the play state; returns whether it is complete.
        public bool GoTo(float p_time)
        {
            if (!killed)
            {
                Jump(Clamp(p_time));
            }
            return complete;
        }

        public bool GoToAndPlay(float p_time)
        {
            GoTo(p_time);
            if (!killed && !complete)
            {
                paused = false;
            }
            return complete;
        }

        // Yields every frame until the component completes or is killed.
        public IEnumerator WaitForCompletion()
        {
            while (!complete && !killed)
            {
                yield return null;
            }
        }

        internal abstract bool Empty { get; }

        // Length this component takes inside a sequence.
        internal virtual float FullDuration { get { return duration; } }

        internal abstract void Advance(float dt);

        internal abstract void Jump(float t);

        // Brings the component to local time t of its slot in a parent sequence.
        internal abstract void DriveTo(float local);

        internal abstract void OnKill();

        // One engine step of an independently updated component.
        internal void Step(float dt)
        {
            if (killed || paused)
            {
                return;
            }
            if (reversed ? time <= 0f : complete)
            {
                return;
            }
            Advance(dt);
        }

        internal float Clamp(float t)
        {
            if (t < 0f || float.IsNaN(t))
            {
                return 0f;
            }
            return t > duration ? duration : t;
        }

        // Marks completion when the end is reached; a component with AutoKill outside a sequence is then killed.
        internal void CheckComplete(TweenDelegate.TweenCallback onComplete)
        {
            bool was = complete;
            complete = time >= duration;
            if (complete && !was && !killed)
            {
                if (onComplete != null)
                {
                    onComplete();
                }
                if (autoKill && parent == null)
                {
                    Kill();
                }
            }
        }
    }
}

// Stand-in for UnityEngine: legacy Animation plays clips by name for their length and fires their
// events by method name at their times; clips carry no curves, so nothing else moves.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public enum AnimationPlayMode { Stop = 0, Queue = 1, Mix = 2 }

    public class AnimationClip : Object
    {
        internal sealed class Event
        {
            internal float time;
            internal string functionName;
            internal object parameter;
        }

        internal readonly float length;
        internal WrapMode wrapMode = WrapMode.Once;
        internal readonly List<Event> events = new List<Event>();

        internal AnimationClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }
    }

    public class AnimationState
    {
        internal AnimationClip clip;
        internal bool playing;
        internal float lastTime;

        public float time { get; set; }
        public float length { get { return clip.length; } }
        public WrapMode wrapMode { get; set; }
    }

    public class Animation : Behaviour
    {
        internal List<AnimationState> states = new List<AnimationState>();
        private readonly Queue<string> queued = new Queue<string>();

        /// <summary>The inspector's "Play Automatically": the default clip plays when the component is enabled.</summary>
        internal bool playAutomatically;

        public AnimationClip clip { get; set; }

        public bool isPlaying { get { return states.Any(s => s.playing); } }

        public AnimationState this[string name]
        {
            get { return states.FirstOrDefault(s => s.clip.name == name); }
        }

        internal void AddClip(AnimationClip clip, bool isDefault)
        {
            states.Add(new AnimationState { clip = clip, wrapMode = clip.wrapMode });
            if (isDefault || this.clip == null) this.clip = clip;
        }

        public bool Play()
        {
            return clip != null && Play(clip.name);
        }

        /// <summary>Stops the other clips and plays this one from its state's time, as Unity does: a clip
        /// already playing goes on without rewinding, a time set before Play is where it starts (Stop and
        /// a clip's end rewind to 0).</summary>
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null) return false;
            // Unity by default stops only clips on the same layer; here every other clip stops.
            foreach (AnimationState s in states)
                if (s != state) s.playing = false;
            queued.Clear();
            if (state.playing) return true;
            state.playing = true;
            state.lastTime = state.time;
            if (state.time <= 0f) Fire(state, -1f, 0f);
            return true;
        }

        public bool Play(string animation, AnimationPlayMode mode)
        {
            if (mode == AnimationPlayMode.Queue && isPlaying)
            {
                if (this[animation] == null) return false;
                queued.Enqueue(animation);
                return true;
            }
            return Play(animation);
        }

        public void Stop()
        {
            foreach (AnimationState s in states)
            {
                s.playing = false;
                s.time = 0;
            }
            queued.Clear();
        }

        private void Fire(AnimationState state, float from, float to)
        {
            foreach (AnimationClip.Event e in state.clip.events)
                if (e.time > from && e.time <= to && !destroyed) gameObject.Broadcast(e.functionName, e.parameter, false);
        }

        /// <summary>Playing states move on by scaled time (or by whoever sets their time) and fire events passed.</summary>
        internal static void Advance()
        {
            foreach (Animation a in Engine.Live<Animation>().ToList())
            {
                if (!a.enabled || !a.gameObject.activeInHierarchy) continue;
                foreach (AnimationState s in a.states.ToArray())
                {
                    if (!s.playing) continue;
                    s.time += Time.deltaTime;
                    if (s.time < s.lastTime) s.lastTime = -1f;
                    a.Fire(s, s.lastTime, System.Math.Min(s.time, s.length));
                    s.lastTime = s.time;
                    if (s.time < s.length) continue;
                    // Unity plays a PingPong clip back and forth for ever and lets a looping
                    // state's time run past its length; here PingPong stops at the end like Once,
                    // and Loop wraps time back below the length.
                    if (s.wrapMode == WrapMode.Loop && s.length > 0)
                    {
                        s.time %= s.length;
                        s.lastTime = -1f;
                        a.Fire(s, -1f, s.time);
                        s.lastTime = s.time;
                    }
                    else if (s.wrapMode != WrapMode.ClampForever)
                    {
                        s.playing = false;
                        s.time = 0;
                        s.lastTime = 0;
                        if (a.queued.Count > 0) a.Play(a.queued.Dequeue());
                    }
                }
            }
        }
    }

    /// <summary>The renderer that always comes with a particle system.</summary>
    internal sealed class ParticleSystemRenderer : Renderer
    {
    }

    [RequireComponent(typeof(ParticleSystemRenderer))]
    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position { get; set; }
            public float lifetime { get; set; }
        }

        private readonly List<Particle> particles = new List<Particle>();
        private bool _playing;

        public int maxParticles { get; set; } = 1000;
        public bool enableEmission { get; set; } = true;
        /// <summary>
        /// Unity's default start lifetime is 5 seconds; here it is 1.
        /// </summary>
        public float startLifetime { get; set; } = 1f;
        public bool isPlaying { get { return _playing; } }

        /// <summary>
        /// Play and Stop only set the flag; unlike Unity, nothing is emitted or aged each frame
        /// while playing.
        /// </summary>
        public void Play()
        {
            _playing = true;
        }

        public void Stop()
        {
            _playing = false;
        }

        public void Emit(int count)
        {
            for (int i = 0; i < count && particles.Count < maxParticles; i++)
                particles.Add(new Particle { position = transform.position, lifetime = startLifetime });
        }

        public int GetParticles(Particle[] particles)
        {
            int n = System.Math.Min(particles.Length, this.particles.Count);
            for (int i = 0; i < n; i++) particles[i] = this.particles[i];
            return n;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            this.particles.Clear();
            for (int i = 0; i < size && i < particles.Length; i++)
                if (particles[i].lifetime > 0) this.particles.Add(particles[i]);
        }

        /// <summary>Ages the particles by t seconds (from a fresh start when restart).</summary>
        public void Simulate(float t, bool withChildren, bool restart)
        {
            // Unity's Simulate also emits new particles over the simulated time; here it only ages
            // and removes existing ones, so a restart leaves none.
            if (restart) particles.Clear();
            for (int i = particles.Count - 1; i >= 0; i--)
            {
                Particle p = particles[i];
                p.lifetime -= t;
                if (p.lifetime <= 0) particles.RemoveAt(i);
                else particles[i] = p;
            }
            if (withChildren)
                foreach (Transform child in transform.children)
                    foreach (ParticleSystem ps in child.gameObject.components.OfType<ParticleSystem>()) ps.Simulate(t, true, restart);
        }
    }
}

// Stand-in for UnityEngine: the player loop that Unity runs (objects, messages, frames, destroys, loads).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal static class Engine
    {
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly List<GameObject> pendingActivation = new List<GameObject>();
        private static int serials;
        private static int building;
        internal static bool QuitRequested;

        internal static int Register(GameObject go)
        {
            objects.Add(go);
            if (building > 0) pendingActivation.Add(go);
            return ++serials;
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            return objects.Where(o => !o.destroyed && !o.isAsset).ToList();
        }

        internal static IEnumerable<T> Live<T>() where T : Component
        {
            foreach (GameObject go in SceneObjects())
                foreach (Component c in go.components.ToArray())
                    if (c is T t && !c.destroyed) yield return t;
        }

        internal static GameObject NewAsset(string name)
        {
            GameObject go = new GameObject(name);
            go.assetRoot = true;
            return go;
        }

        /// <summary>Runs scene-building code; Awake and OnEnable wait until it returns, as in a scene load.</summary>
        internal static void Build(Action builder)
        {
            building++;
            try
            {
                builder();
            }
            finally
            {
                building--;
            }
            if (building == 0)
            {
                GameObject[] pending = pendingActivation.ToArray();
                pendingActivation.Clear();
                foreach (GameObject go in pending)
                    if (!go.destroyed && !go.isAsset && go.activeInHierarchy) ActivateOwn(go);
            }
        }

        internal static void Reset()
        {
            foreach (GameObject go in objects) MarkDestroyed(go);
            objects.Clear();
            destroyQueue.Clear();
            pendingActivation.Clear();
            building = 0;
            QuitRequested = false;
            Coroutines.Clear();
            Time.Reset();
            Input.Reset();
            AudioListener.Reset();
            Random.Reset();
            Application.Reset();
            Resources.Reset();
            Holoville.HOTween.HOTween.ResetAll();
            Physics2D.ResetWorld();
            EasyTouch.Reset();
            FlurryAnalytics.Reset();
            GameCenterManager.Reset();
            Language.Reset();
        }

        private static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components) c.destroyed = true;
        }

        // ----- activation -----

        internal static void ComponentAdded(Component c)
        {
            GameObject go = c.gameObject;
            if (building > 0 && !pendingActivation.Contains(go)) pendingActivation.Add(go);
            if (building > 0 || go.isAsset || !go.activeInHierarchy) return;
            if (c is Behaviour b) Activate(b);
        }

        private static void Activate(Behaviour b)
        {
            if (!b.awakened)
            {
                b.awakened = true;
                if (b is MonoBehaviour mb) Messages.Send(mb, "Awake", null);
            }
            if (b.enabled && !b.onEnableCalled && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                b.onEnableCalled = true;
                if (b is MonoBehaviour mb) Messages.Send(mb, "OnEnable", null);
                else if (b is Animation a && a.playAutomatically) a.Play();
            }
        }

        private static void Deactivate(Behaviour b)
        {
            if (b.onEnableCalled)
            {
                b.onEnableCalled = false;
                if (b is MonoBehaviour mb) Messages.Send(mb, "OnDisable", null);
            }
        }

        private static void ActivateOwn(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is Behaviour b && !c.destroyed && go.activeInHierarchy) Activate(b);
        }

        /// <summary>The object (and its subtree) has just become active or inactive in the hierarchy.</summary>
        internal static void HierarchyActivation(GameObject go, bool active)
        {
            if (go.isAsset) return;
            if (building > 0)
            {
                if (active) foreach (GameObject g in Subtree(go)) pendingActivation.Add(g);
                return;
            }
            foreach (GameObject g in Subtree(go))
            {
                if (active)
                {
                    if (g.activeInHierarchy) ActivateOwn(g);
                }
                else
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
                        if (c is Behaviour b) Deactivate(b);
                    }
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            GameObject go = b.gameObject;
            if (go == null || go.isAsset || building > 0 || !go.activeInHierarchy) return;
            if (b.enabled) Activate(b);
            else Deactivate(b);
        }

        private static List<GameObject> Subtree(GameObject go)
        {
            List<GameObject> list = new List<GameObject>();
            Collect(go.transform, list);
            return list;
        }

        private static void Collect(Transform t, List<GameObject> list)
        {
            list.Add(t.gameObject);
            foreach (Transform c in t.children.ToArray()) Collect(c, list);
        }

        // ----- frames -----

        private static List<MonoBehaviour> Running()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
            {
                if (go.destroyed || go.isAsset || !go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                    if (c is MonoBehaviour mb && mb.enabled && mb.awakened && !mb.destroyed) list.Add(mb);
            }
            return list;
        }

        private static void Call(List<MonoBehaviour> list, string message)
        {
            foreach (MonoBehaviour mb in list)
            {
                if (mb.destroyed || !mb.enabled || !mb.gameObject.activeInHierarchy) continue;
                if (!mb.started) StartBehaviour(mb);
                Messages.Send(mb, message, null);
            }
        }

        private static void StartBehaviour(MonoBehaviour mb)
        {
            mb.started = true;
            object result = Messages.Invoke(mb, "Start", null, false);
            if (result is System.Collections.IEnumerator e) mb.StartCoroutine(e);
        }

        /// <summary>Runs one frame of 1/60 s of unscaled time.</summary>
        internal static void Frame()
        {
            Time.BeginFrame();
            Input.BeginFrame();

            foreach (MonoBehaviour mb in Running())
                if (!mb.started && !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy) StartBehaviour(mb);

            while (Time.TakeFixedStep())
            {
                Call(Running(), "FixedUpdate");
                Physics2D.Step(Time.fixedDeltaTime);
                Coroutines.Resume(Phase.Fixed);
            }
            Time.EndFixed();

            Call(Running(), "Update");
            Coroutines.Resume(Phase.Frame);
            Call(Running(), "LateUpdate");
            Holoville.HOTween.HOTween.Tick(Holoville.HOTween.UpdateType.Update);
            Holoville.HOTween.HOTween.Tick(Holoville.HOTween.UpdateType.LateUpdate);
            Holoville.HOTween.HOTween.Tick(Holoville.HOTween.UpdateType.TimeScaleIndependentUpdate);
            AudioSource.Advance();
            // Animations advance here, after LateUpdate, so changes a script makes in LateUpdate
            // can be overwritten by the animation. In Unity, legacy animation is evaluated between
            // Update and LateUpdate, so LateUpdate sees the animated pose and has the last word.
            Animation.Advance();
            Renderer.UpdateVisibility();
            Coroutines.Resume(Phase.EndOfFrame);
            // Destroys queued during the frame only take effect here, after the end-of-frame
            // coroutines have run. Unity completes pending destroys before rendering, so its
            // WaitForEndOfFrame coroutines no longer see objects destroyed earlier in that frame.
            ProcessDestroys();
            Application.ProcessLoad();
        }

        /// <summary>Runs frames until that much unscaled time has passed.</summary>
        internal static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / Time.FrameStep);
            for (int i = 0; i < frames && !QuitRequested; i++) Frame();
        }

        // ----- destroys and loads -----

        internal static void QueueDestroy(Object obj)
        {
            if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj);
        }

        private static void ProcessDestroys()
        {
            while (destroyQueue.Count > 0)
            {
                Object[] queue = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object obj in queue) DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                List<GameObject> tree = Subtree(go);
                bool active = go.activeInHierarchy;
                foreach (GameObject g in tree)
                    foreach (Component c in g.components.ToArray()) EndComponent(c, active);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                foreach (GameObject g in tree)
                {
                    MarkDestroyed(g);
                    objects.Remove(g);
                }
            }
            else if (obj is Component c && !(obj is Transform))
            {
                EndComponent(c, c.gameObject.activeInHierarchy);
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
        }

        private static void EndComponent(Component c, bool active)
        {
            if (c is MonoBehaviour mb)
            {
                Coroutines.StopAll(mb);
                if (active) Deactivate(mb);
                if (mb.awakened) Messages.Send(mb, "OnDestroy", null);
            }
        }

        /// <summary>Destroys every root not kept by DontDestroyOnLoad, as a scene load does.</summary>
        internal static void UnloadScene()
        {
            foreach (GameObject go in SceneObjects())
                if (go.transform.parent == null && !go.keepOnLoad && !go.destroyed) DestroyNow(go);
        }

        internal static void SendToAll(string message, object arg)
        {
            foreach (MonoBehaviour mb in Running()) Messages.Send(mb, message, arg);
        }
    }
}

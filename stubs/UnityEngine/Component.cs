// Stand-in for UnityEngine: Component and Behaviour, the parts a GameObject is made of.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject _gameObject;

        public GameObject gameObject
        {
            get { return _gameObject; }
            internal set { _gameObject = value; }
        }

        public Transform transform { get { return _gameObject.transform; } }

        public override string name
        {
            get { return _gameObject.name; }
            set { _gameObject.name = value; }
        }

        public string tag
        {
            get { return _gameObject.tag; }
            set { _gameObject.tag = value; }
        }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
        public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }

        public T GetComponent<T>()
        {
            return _gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            T[] all = Collect<T>(transform, false);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return Collect<T>(transform, false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return Collect<T>(transform, includeInactive);
        }

        public Component[] GetComponents(Type type)
        {
            List<Component> found = new List<Component>();
            foreach (Component c in _gameObject.components)
                if (type.IsInstanceOfType(c) && !c.destroyed) found.Add(c);
            return found.ToArray();
        }

        /// <summary>
        /// Any string is compared as it stands here; Unity reports an error when the tag is not
        /// defined in the project.
        /// </summary>
        public bool CompareTag(string tag)
        {
            return _gameObject.tag == tag;
        }

        private static T[] Collect<T>(Transform root, bool includeInactive)
        {
            List<T> found = new List<T>();
            Walk(root, includeInactive, found);
            return found.ToArray();
        }

        private static void Walk<T>(Transform t, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            foreach (Component c in t.gameObject.components)
                if (c is T item && !c.destroyed) found.Add(item);
            foreach (Transform child in t.children.ToArray()) Walk(child, includeInactive, found);
        }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;
        [NonSerialized] internal bool awakened;
        [NonSerialized] internal bool onEnableCalled;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                Engine.EnabledChanged(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool started;

        public Coroutine StartCoroutine(System.Collections.IEnumerator routine)
        {
            return Coroutines.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            object routine = Messages.Invoke(this, methodName, value, true);
            return routine is System.Collections.IEnumerator e ? Coroutines.Start(this, e, methodName) : null;
        }

        public void StopCoroutine(string methodName)
        {
            Coroutines.Stop(this, r => r.methodName == methodName);
        }

        public void StopCoroutine(System.Collections.IEnumerator routine)
        {
            Coroutines.Stop(this, r => r.root == routine);
        }

        public void StopAllCoroutines()
        {
            Coroutines.Stop(this, r => true);
        }
    }
}

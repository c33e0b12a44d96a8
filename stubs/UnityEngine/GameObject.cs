// Stand-in for UnityEngine: GameObject, a node of the scene that holds components.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keepOnLoad;
        internal bool assetRoot;
        internal readonly int serial;
        private bool _activeSelf = true;
        private readonly Transform _transform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            serial = Engine.Register(this);
            _transform = new Transform();
            Attach(_transform);
        }

        public Transform transform { get { return _transform; } }
        /// <summary>
        /// Any int is stored here, while Unity accepts only layers 0 to 31 and logs an error for
        /// any other value.
        /// </summary>
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get { return _activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = _transform; t != null; t = t.parent)
                    if (!t.gameObject._activeSelf) return false;
                return !destroyed;
            }
        }

        internal bool isAsset { get { return _transform.root.gameObject.assetRoot; } }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool parentActive = _transform.parent == null || _transform.parent.gameObject.activeInHierarchy;
            _activeSelf = value;
            if (parentActive) Engine.HierarchyActivation(this, value);
        }

        /// <summary>Poses the object at the clip's time: clips carry events only, no curves, so no
        /// property changes.</summary>
        public void SampleAnimation(AnimationClip clip, float time)
        {
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t && !c.destroyed) return t;
            return default(T);
        }

        internal Component GetComponent(Type type)
        {
            return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.type) == null && !req.type.IsAbstract) AddComponent(req.type);
            Component c = (Component)Activator.CreateInstance(type);
            Cloner.FillEmptySerialized(c);
            Attach(c);
            Engine.ComponentAdded(c);
            return c;
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        /// <summary>Calls a message on every behaviour of this object by name.</summary>
        internal void Broadcast(string method, object arg, bool includeDisabled)
        {
            foreach (Component c in components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed) continue;
                if (!includeDisabled && !mb.enabled) continue;
                Messages.Send(mb, method, arg);
            }
        }
    }
}

// A plain stand-in for the Unity engine, which can't run here: the objects, components, frame loop,
// coroutines and trigger messages that the game's scripts use, and no more.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
#pragma warning disable CS0660, CS0661
    public class Object
    {
        public string name;
        internal bool _destroyed;

        // As in Unity, a destroyed object equals null.
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (a is null ? b._destroyed : b is null && a._destroyed);
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static GameObject Instantiate(GameObject original) => Instantiate(original, original.transform.position, Quaternion.identity);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copy = Copy(original);
            copy.transform.position = position;
            if (copy.activeInHierarchy)
                foreach (var behaviour in copy._components.OfType<MonoBehaviour>()) Engine.Awaken(behaviour);
            return copy;
        }

        static GameObject Copy(GameObject original)
        {
            var copy = new GameObject(original.name) { tag = original.tag, layer = original.layer };
            copy.SetActive(original.activeSelf);
            // Each component is a shallow MemberwiseClone. Unlike Unity's Instantiate, references
            // to objects inside the copied hierarchy are not remapped to the copies.
            foreach (var component in original._components.Skip(1)) copy.Attach((Component)component.MemberwiseClone());
            foreach (var child in original.transform._children) Copy(child.gameObject).transform.parent = copy.transform;
            return copy;
        }

        /// <summary>
        /// Only GameObjects are queued for destruction in this stub. Destroying a component does
        /// nothing here, while Unity would remove it.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject o) Engine._doomed.Add(o);
        }

        public static T[] FindObjectsOfType<T>() => Engine._objects.Where(o => o.activeInHierarchy).SelectMany(o => o._components.OfType<T>()).ToArray();
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public Transform transform;
        public bool activeSelf { get; private set; } = true;
        internal readonly List<Component> _components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)Attach(new Transform());
            Engine._objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// This stub sends no OnEnable or OnDisable when the active flag changes, as Unity does.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;
        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();
        /// <summary>
        /// Unity calls Awake during AddComponent on an active object. This stub only attaches the
        /// component and leaves Awake to the next Frame.
        /// </summary>
        public T AddComponent<T>() where T : Component, new() => (T)Attach(new T());

        internal Component Attach(Component component)
        {
            component.gameObject = this;
            _components.Add(component);
            return component;
        }

        public static GameObject FindWithTag(string tag) => Engine._objects.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        public Vector3 position;
        internal readonly List<Transform> _children = new List<Transform>();
        Transform _parent;

        public Transform parent
        {
            get => _parent;
            set
            {
                _parent?._children.Remove(this);
                _parent = value;
                value?._children.Add(this);
            }
        }

        public Transform Find(string childName) => _children.FirstOrDefault(c => c.gameObject.name == childName);
    }

    public class MonoBehaviour : Component
    {
        internal bool _awoken, _started;
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour _owner;
        internal IEnumerator _routine;
        internal double _resumeAt;
    }

    /// <summary>
    /// The frame loop that Unity's player runs; here the start drives it.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> _objects = new List<GameObject>();
        internal static readonly List<GameObject> _doomed = new List<GameObject>();
        static readonly List<Coroutine> _routines = new List<Coroutine>();
        static HashSet<(Collider, Collider)> _touching = new HashSet<(Collider, Collider)>();

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / Time.deltaTime); i++) Frame();
        }

        public static void Click(Vector3 screenPoint)
        {
            Input.mousePosition = screenPoint;
            Input._down = true;
            Frame();
        }

        public static void Frame()
        {
            Time.frameCount++;
            var behaviours = Object.FindObjectsOfType<MonoBehaviour>();
            foreach (var b in behaviours.Where(b => !b._awoken)) Awaken(b);
            foreach (var b in behaviours.Where(b => !b._started && Running(b)))
            {
                b._started = true;
                Send(b, "Start");
            }
            Triggers();
            foreach (var b in behaviours.Where(Running)) Send(b, "Update");
            foreach (var c in _routines.Where(c => c._resumeAt <= Time._now + 1e-4).ToList()) Step(c);
            foreach (var b in behaviours.Where(Running)) Send(b, "LateUpdate");
            foreach (var o in _doomed) Kill(o);
            _doomed.Clear();
            Input._down = false;
            SceneManagement.SceneManager.LoadPending();
            // Here coroutines stop only when their owner is destroyed. Unity also stops them when
            // the owner's GameObject is deactivated.
            _routines.RemoveAll(c => c._owner.gameObject._destroyed);
        }

        static bool Running(MonoBehaviour b) => !b.gameObject._destroyed && b.gameObject.activeInHierarchy;

        internal static void Awaken(MonoBehaviour behaviour)
        {
            behaviour._awoken = true;
            Send(behaviour, "Awake");
        }

        /// <summary>
        /// Calls a script's method by name, as Unity sends its messages; an exception is printed in
        /// one line and the frame goes on.
        /// </summary>
        public static void Send(object target, string method, params object[] args)
        {
            var m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                m?.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Log(e.InnerException);
            }
        }

        internal static void Log(Exception e) => Console.WriteLine($"exception: {e.GetType().Name}: {e.Message}");

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { _owner = owner, _routine = routine };
            _routines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            bool more = false;
            try
            {
                more = c._routine.MoveNext();
            }
            catch (Exception e)
            {
                Log(e);
            }
            if (!more) _routines.Remove(c);
            else c._resumeAt = Time._now + (c._routine.Current is WaitForSeconds w ? w._seconds : Time.deltaTime);
        }

        // Colliders are upright cylinders: a CharacterController and a trigger touch while their
        // circles on the ground overlap.
        static void Triggers()
        {
            var colliders = Object.FindObjectsOfType<Collider>();
            var now = new HashSet<(Collider, Collider)>();
            foreach (var a in colliders.OfType<CharacterController>())
                foreach (var b in colliders.Where(b => b.isTrigger && Physics.Flat(a.transform.position - b.transform.position) < a.radius + b.radius))
                    now.Add((a, b));
            foreach (var pair in _touching.Where(p => !now.Contains(p))) Message(pair, "OnTriggerExit");
            foreach (var pair in now) Message(pair, _touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
            _touching = now;
        }

        static void Message((Collider a, Collider b) pair, string method)
        {
            foreach (var (to, other) in new[] { (pair.a, pair.b), (pair.b, pair.a) })
                if (!to._destroyed)
                    foreach (var b in to.gameObject._components.OfType<MonoBehaviour>().ToList()) Send(b, method, other);
        }

        internal static void Kill(GameObject o)
        {
            foreach (var child in o.transform._children.ToList()) Kill(child.gameObject);
            o._destroyed = true;
            o._components.ForEach(c => c._destroyed = true);
            o.transform.parent = null;
            _objects.Remove(o);
        }
    }
}

// Stand-in for Unity's engine (UnityEngine): Object, GameObject, Component, Behaviour and
// MonoBehaviour, with the lifecycle that Unity's player runs (see Host for the frame loop).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string _name;
        internal bool destroyed;

        public string name
        {
            get => this is Component c ? c.gameObject._name : _name;
            set { if (this is Component c) c.gameObject._name = value; else _name = value; }
        }

        /// <summary>
        /// The runtime hash code is not guaranteed unique, unlike Unity's instance IDs, which
        /// differ for every live object.
        /// </summary>
        public int GetInstanceID() => RuntimeHelpers.GetHashCode(this);

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        /// <summary>
        /// Only the name is returned here, unlike Unity, which appends the type in parentheses.
        /// </summary>
        public override string ToString() => name;

        internal Object ShallowCopy() => (Object)MemberwiseClone();

        public static T Instantiate<T>(T original) where T : Object => Host.Clone(original, null);

        /// <summary>
        /// The rotation is ignored here, unlike Unity, which gives the copy that rotation.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => Host.Clone(original, position);

        /// <summary>Marks the object for removal at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (obj) Host.destroyQueue.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : (GameObject)target;
            go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] found = FindObjectsOfType<T>();
            return found.Length > 0 ? found[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (GameObject go in Host.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (go is T t) found.Add(t);
                foreach (Component comp in go.components)
                    if (comp is T ct && comp) found.Add(ct);
            }
            return found.ToArray();
        }
    }

    static class RuntimeHelpers
    {
        public static int GetHashCode(object o) => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, isAsset, dontDestroyOnLoad;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.go = this;
            components.Add(transform);
            Host.objects.Add(this);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>True while the object belongs to the loaded scene (not a prefab).</summary>
        internal bool InScene => !destroyed && !transform.root.gameObject.isAsset;

        public void SetActive(bool value)
        {
            active = value;
            if (activeInHierarchy) Host.Wake(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var comp = (Component)Activator.CreateInstance(type);
            comp.go = this;
            components.Add(comp);
            if (activeInHierarchy) Host.Wake(this);
            return comp;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t && c) return t;
            return default;
        }

        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            Collect(this, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> found)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.components)
                if (c is T t && c) found.Add(t);
            foreach (Transform child in go.transform) Collect(child.gameObject, found);
        }

        /// <summary>Calls the named method, private ones included, on every script of the object.</summary>
        public void SendMessage(string methodName)
        {
            if (!activeInHierarchy) return;
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour mb && mb) Host.Call(mb, methodName);
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();

        /// <summary>Called on the copy after Instantiate, for state that must not be shared.</summary>
        internal virtual void OnCloned() { }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Setting it only stores the flag, unlike Unity, where a change calls OnEnable or
        /// OnDisable on an active object.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class Coroutine
    {
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal float waitUntil;
        internal int frame;
        internal bool done;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { root = routine, owner = this };
            co.stack.Push(routine);
            Host.routines.Add(co);
            Host.Advance(co);
            return co;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine co in Host.routines)
                if (co.owner == this && co.root == routine) co.done = true;
        }

        public void Invoke(string methodName, float time) => Host.invokes.Add((this, methodName, Time.time + time));

        public void CancelInvoke(string methodName) => Host.invokes.RemoveAll(i => i.owner == this && i.method == methodName);
    }
}

// Stand-in for Unity's player: the frame loop that runs Awake, Start, Update, coroutines, Invoke
// timers and frame-end destroys over a game time. The host (the example, the tests) builds each
// scene's objects in SceneManager.sceneLoaded, steps frames and sends the mouse messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour owner, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static double time;

        const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>A prefab: an object outside the scene that Instantiate copies into it.</summary>
        public static GameObject Prefab(string name) => new GameObject(name) { isAsset = true };

        /// <summary>One frame of deltaTime seconds.</summary>
        public static void Step(float deltaTime = 1f / 30)
        {
            Time.frameCount++;
            Time.deltaTime = deltaTime;
            time += deltaTime;

            // Each frame calls only Start and Update; unlike Unity, no FixedUpdate or LateUpdate
            // is ever sent.
            MonoBehaviour[] scripts = SceneObjects().SelectMany(go => go.components).OfType<MonoBehaviour>().ToArray();
            foreach (MonoBehaviour mb in scripts)
            {
                if (Runs(mb) && mb.awoken && !mb.started)
                {
                    mb.started = true;
                    if (Call(mb, "Start") is IEnumerator routine) mb.StartCoroutine(routine);
                }
            }
            foreach (MonoBehaviour mb in scripts)
                if (Runs(mb) && mb.started) Call(mb, "Update");

            foreach (var invoke in invokes.ToArray())
            {
                if (invoke.time > Time.time || !invokes.Remove(invoke)) continue;
                if (invoke.owner) Call(invoke.owner, invoke.method);
            }

            foreach (Coroutine co in routines.ToArray())
            {
                if (!co.owner || !co.owner.gameObject.activeInHierarchy) co.done = true;
                if (!co.done && co.frame < Time.frameCount && Time.time >= co.waitUntil) Advance(co);
            }
            routines.RemoveAll(co => co.done);

            foreach (Object obj in destroyQueue.ToArray())
            {
                if (!obj) continue;
                if (obj is GameObject go) DestroyTree(go);
                else
                {
                    obj.destroyed = true;
                    ((Component)obj).gameObject.components.Remove((Component)obj);
                }
            }
            destroyQueue.Clear();
            Input.EndFrame();
        }

        /// <summary>Steps frames until the given seconds of game time have passed.</summary>
        public static void Run(float seconds, float deltaTime = 1f / 30)
        {
            double end = time + seconds - deltaTime / 2;
            while (time < end) Step(deltaTime);
        }

        /// <summary>A mouse click on the object: the messages Unity sends for a press and release.</summary>
        public static void Click(GameObject target)
        {
            // Unlike Unity, no collider or raycast is needed and a covered object still gets both
            // messages; OnMouseUp, which Unity also sends, is not sent.
            target.SendMessage("OnMouseDown");
            target.SendMessage("OnMouseUpAsButton");
        }

        /// <summary>Ends every object, timer and scene: a new player.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray()) DestroyTree(go);
            objects.Clear();
            routines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            time = 0;
            Time.frameCount = 0;
            Time.deltaTime = 0;
            SceneManager.Reset();
            Input.Reset();
        }

        static bool Runs(MonoBehaviour mb) => mb && mb.enabled && mb.gameObject.activeInHierarchy && mb.gameObject.InScene;

        internal static GameObject[] SceneObjects() => objects.Where(go => go.InScene).ToArray();

        internal static void UnloadScene()
        {
            foreach (GameObject go in SceneObjects())
                if (go.transform.parent == null && !go.dontDestroyOnLoad) DestroyTree(go);
        }

        /// <summary>
        /// Marks the tree destroyed without calling OnDisable or OnDestroy, which Unity sends.
        /// </summary>
        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform) DestroyTree(child.gameObject);
            go.transform.parent?.children.Remove(go.transform);
            go.destroyed = true;
            foreach (Component c in go.components) c.destroyed = true;
            objects.Remove(go);
        }

        /// <summary>Runs Awake once on every script of the object and its active children.</summary>
        internal static void Wake(GameObject go)
        {
            if (!go.InScene || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && mb && !mb.awoken)
                {
                    mb.awoken = true;
                    Call(mb, "Awake");
                }
            }
            foreach (Transform child in go.transform) Wake(child.gameObject);
        }

        /// <summary>Calls a parameterless method by name, private and inherited ones included.</summary>
        internal static object Call(MonoBehaviour target, string methodName)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(methodName, AnyInstance, null, Type.EmptyTypes, null);
                if (m != null)
                {
                    try { return m.Invoke(target, null); }
                    catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
                }
            }
            return null;
        }

        /// <summary>Runs a coroutine to its next yield: null waits a frame, WaitForSeconds game time.</summary>
        internal static void Advance(Coroutine co)
        {
            co.frame = Time.frameCount;
            while (co.stack.Count > 0 && !co.done)
            {
                IEnumerator top = co.stack.Peek();
                if (!top.MoveNext())
                {
                    co.stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                // Any other yield, such as WaitUntil or WaitForEndOfFrame, waits only one frame
                // here, unlike Unity.
                co.waitUntil = top.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
                return;
            }
            co.done = true;
        }

        /// <summary>Copies the object with its components and children; references inside the copy
        /// point at the copy, as Unity's Instantiate does.</summary>
        internal static T Clone<T>(T original, Vector3? position) where T : Object
        {
            GameObject source = original is Component c ? c.gameObject : (GameObject)(Object)original;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, null, map);
            copy.name = source.name + "(Clone)";
            if (position.HasValue) copy.transform.position = position.Value;
            foreach (Object o in map.Values)
                if (o is MonoBehaviour mb) Remap(mb, map);
            Wake(copy);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { active = source.active };
            copy.transform.parent = parent;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localScale = source.transform.localScale;
            copy.transform.rotation = source.transform.rotation;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                // Every field is copied, private unserialized ones too, where Unity's Instantiate
                // copies only serialized fields.
                var cc = (Component)c.ShallowCopy();
                cc.go = copy;
                if (cc is MonoBehaviour mb) mb.awoken = mb.started = false;
                cc.OnCloned();
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform) CopyTree(child.gameObject, copy.transform, map);
            return copy;
        }

        static void Remap(MonoBehaviour mb, Dictionary<Object, Object> map)
        {
            // Only fields holding an Object or an Object array are redirected to the copy; Unity
            // also remaps references inside lists and serializable classes.
            for (Type t = mb.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(AnyInstance))
                {
                    object value = f.GetValue(mb);
                    if (value is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(mb, mapped);
                    else if (value is Object[] array && f.FieldType.IsArray)
                    {
                        var copy = Array.CreateInstance(f.FieldType.GetElementType(), array.Length);
                        for (int i = 0; i < array.Length; i++)
                            copy.SetValue(array[i] != null && map.TryGetValue(array[i], out Object m) ? m : array[i], i);
                        f.SetValue(mb, copy);
                    }
                }
            }
        }
    }

    public static class Time
    {
        public static float time => (float)Host.time;
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }
}

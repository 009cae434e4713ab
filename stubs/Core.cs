// The engine's stand-in (not the engine): objects, components and behaviours, with only the members
// that src/ and example/ call. Nothing is drawn; the life cycle is run by EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        /// <summary>A missing or destroyed object tests false, as the engine's objects do.</summary>
        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        /// <summary>Marks the object destroyed at once; EngineLoop drops it at the end of the frame.</summary>
        public static void Destroy(Object o)
        {
            // Here the object tests false and drops out of GetComponent at once, unlike Unity,
            // where a destroyed object still tests true until it is actually destroyed after the
            // current frame's updates.
            if (!o) return;
            if (o is GameObject go) go.MarkDestroyed();
            else if (o is Component c) c.MarkDestroyed();
            else o.destroyed = true;
        }

        /// <summary>
        /// An empty body in this stub, unlike Unity, which keeps the object alive across scene
        /// loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object o) { }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        public Transform transform { get; private set; }

        /// <summary>A RectTransform among the types takes the Transform's place.</summary>
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            transform = Array.IndexOf(types, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            transform.go = this;
            components.Add(transform);
            EngineLoop.objects.Add(this);
            foreach (var t in types)
                if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
        }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (!was && activeInHierarchy) EngineLoop.Activate(this);
            else if (was && !activeInHierarchy) EngineLoop.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour b)
            {
                EngineLoop.behaviours.Add(b);
                // Only Awake runs here; Unity also calls OnEnable when a component is added to an
                // active object.
                if (activeInHierarchy) EngineLoop.Awake(b);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
                if (!c.destroyed && c is T t) return t;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in components)
                if (!c.destroyed && c is T t) list.Add(t);
            return list.ToArray();
        }

        internal void MarkDestroyed()
        {
            if (destroyed) return;
            if (activeInHierarchy) EngineLoop.Deactivate(this);
            foreach (var c in components) c.MarkDestroyed();
            foreach (var child in transform.children) child.gameObject.MarkDestroyed();
            destroyed = true;
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go.name; } set { go.name = value; } }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }

        internal void MarkDestroyed()
        {
            if (destroyed) return;
            destroyed = true;
            if (this is MonoBehaviour b) EngineLoop.StopRoutines(b);
        }
    }

    public class Behaviour : Component
    {
        bool on = true;

        public bool enabled
        {
            get { return on; }
            set
            {
                // Turning a behaviour back on calls nothing in this stub, unlike Unity, which
                // calls OnEnable.
                if (on == value) return;
                on = value;
                if (!value && this is MonoBehaviour b && b.awoken && gameObject.activeInHierarchy)
                    EngineLoop.Call(b, "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine(this, routine);
            EngineLoop.routines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void StopAllCoroutines() { EngineLoop.StopRoutines(this); }
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        internal bool done;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waiting;
        int yieldFrame;
        double resumeAt;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        /// <summary>Runs to the next yield. A yielded IEnumerator runs nested and the outer routine goes on when it ends.</summary>
        internal void Step()
        {
            while (stack.Count > 0 && !done)
            {
                var top = stack.Peek();
                if (!top.MoveNext()) { stack.Pop(); continue; }
                if (done) return;
                if (top.Current is IEnumerator nested) { stack.Push(nested); continue; }
                waiting = top.Current;
                yieldFrame = Time.frameCount;
                if (waiting is WaitForSeconds w) resumeAt = Time.timeExact + w.seconds;
                else if (waiting is WaitForSecondsRealtime r) resumeAt = Time.unscaledTimeExact + r.seconds;
                return;
            }
            done = true;
        }

        internal bool Ready()
        {
            if (Time.frameCount <= yieldFrame) return false;
            if (waiting is WaitForSeconds) return Time.timeExact >= resumeAt;
            if (waiting is WaitForSecondsRealtime) return Time.unscaledTimeExact >= resumeAt;
            return true;
        }
    }

    /// <summary>Waits scaled time, so it never ends while the time scale is 0.</summary>
    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForSecondsRealtime
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// The player loop that the host (example/) calls in the engine's place: one Frame runs pending
    /// Awake and Start, the Updates, then the coroutines, then drops destroyed objects.
    /// </summary>
    public static class EngineLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), System.Reflection.MethodInfo> messages =
            new Dictionary<(Type, string), System.Reflection.MethodInfo>();

        public static void Frame(float unscaledDeltaTime)
        {
            Time.Advance(unscaledDeltaTime);
            foreach (var b in behaviours.ToArray())
                if (b.awoken && !b.started && Live(b)) { b.started = true; Call(b, "Start"); }
            // Only Start and Update are called; Unity also runs FixedUpdate and LateUpdate each
            // frame.
            foreach (var b in behaviours.ToArray())
                if (b.started && Live(b)) Call(b, "Update");
            // Coroutines step here even when their owner's object is inactive, unlike Unity, which
            // stops a behaviour's coroutines when its GameObject is deactivated.
            foreach (var r in routines.ToArray())
                if (!r.done && r.Ready()) r.Step();
            routines.RemoveAll(r => r.done);
            behaviours.RemoveAll(b => b.destroyed);
            foreach (var go in objects)
            {
                go.components.RemoveAll(c => c.destroyed);
                go.transform.children.RemoveAll(t => t.destroyed);
            }
            objects.RemoveAll(go => go.destroyed);
        }

        /// <summary>A fresh start, as a new run of the program: every object gone, time, screen, keys and saved preferences read anew.</summary>
        public static void Reset()
        {
            foreach (var go in objects.ToArray()) Object.Destroy(go);
            objects.Clear();
            behaviours.Clear();
            routines.Clear();
            Time.Reset();
            Screen.Reset();
            Application.Reset();
            AudioListener.volume = 1f;
            QualitySettings.vSyncCount = 1;
            PlayerPrefs.Forget();
            InputSystem.Keyboard.current = new InputSystem.Keyboard();
        }

        static bool Live(MonoBehaviour b) { return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy; }

        internal static void Awake(MonoBehaviour b)
        {
            if (b.awoken) return;
            b.awoken = true;
            Call(b, "Awake");
        }

        /// <summary>Wakes, in hierarchy order, the behaviours of an object that has just become active in the hierarchy.</summary>
        internal static void Activate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour b && !b.destroyed) Awake(b);
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour b && b.awoken && b.enabled && !b.destroyed) Call(b, "OnDisable");
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        internal static void StopRoutines(MonoBehaviour owner)
        {
            foreach (var r in routines)
                if (r.owner == (object)owner) r.done = true;
        }

        internal static void Call(MonoBehaviour b, string message)
        {
            var key = (b.GetType(), message);
            if (!messages.TryGetValue(key, out var m))
            {
                for (var t = b.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(message, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public |
                        System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[key] = m;
            }
            if (m == null) return;
            // The exception is rethrown and ends the frame, unlike Unity, which logs it and goes
            // on with the other behaviours.
            try { m.Invoke(b, null); }
            catch (System.Reflection.TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }
    }
}

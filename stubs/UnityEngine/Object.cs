// Stand-in for Unity's object model (UnityEngine): objects, game objects, components, behaviours and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string objectName;
        public virtual string name { get => objectName; set => objectName = value; }
        [NonSerialized] internal bool destroyedSelf;
        internal virtual bool IsDestroyed => destroyedSelf;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.IsDestroyed, bNull = b is null || b.IsDestroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        /// <summary>
        /// A destroyed object is not Equals(null) here, though == treats it as null; Unity's Equals
        /// treats it as null too.
        /// </summary>
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject clone = Cloner.Clone(SourceOf(original), parent, null);
            return Counterpart(original, clone);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent = null) where T : Object
        {
            // Only the position is passed on: the rotation argument is ignored here, whereas Unity
            // gives the clone that rotation.
            GameObject clone = Cloner.Clone(SourceOf(original), parent, position);
            return Counterpart(original, clone);
        }
        private static GameObject SourceOf(Object o) => o as GameObject ?? ((Component)o).gameObject;
        private static T Counterpart<T>(T original, GameObject clone) where T : Object =>
            (T)(original is Component c ? clone.components[c.gameObject.components.IndexOf(c)] : (Object)clone);

        /// <summary>Done at the end of the frame, or after t seconds of scaled time.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj is null) return;
            EngineHost.pendingDestroys.Add((obj, EngineHost.time + t));
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            if (typeof(T) == typeof(GameObject))
                return EngineHost.objects.Where(g => g.InScene && g.activeInHierarchy).Cast<T>().ToArray();
            return EngineHost.objects.Where(g => g.InScene && g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
        }
        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool isPrefab;
        private bool active = true;
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name = "New Game Object", params Type[] componentTypes)
        {
            this.name = name;
            var tr = componentTypes.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            Attach(tr);
            EngineHost.objects.Add(this);
            foreach (var t in componentTypes.Where(t => t != typeof(RectTransform))) AddComponent(t);
        }

        internal GameObject(string name, bool rect)
        {
            this.name = name;
            Attach(rect ? new RectTransform() : new Transform());
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        internal bool InScene => !IsDestroyed && !Root.isPrefab;
        private GameObject Root => transform.parent is null ? this : transform.parent.gameObject.Root;

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb) EngineHost.behaviours.Add(mb);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            // Only Awake runs when a behaviour is added to an active object in the scene; Unity
            // also calls OnEnable at that point.
            if (c is MonoBehaviour mb && EngineHost.building == 0 && InScene && activeInHierarchy) mb.DoAwake();
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>(false).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            Collect(result, includeInactive);
            return result.ToArray();
        }
        private void Collect<T>(List<T> result, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            result.AddRange(components.OfType<T>());
            foreach (var child in transform.children) child.gameObject.Collect(result, includeInactive);
        }

        /// <summary>
        /// A tag that is not defined just gives false here; Unity reports an error for it.
        /// </summary>
        public bool CompareTag(string t) => tag == t;

        /// <summary>
        /// Switching an object on or off calls no OnEnable or OnDisable here, unlike Unity; only a
        /// first Awake or the dropping of coroutines follows.
        /// </summary>
        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            if (!InScene) return;
            var below = GetComponentsInChildren<MonoBehaviour>(true);
            if (value && EngineHost.building == 0)
                foreach (var mb in below.Where(b => b.gameObject.activeInHierarchy)) mb.DoAwake();
            if (!value)
                EngineHost.coroutines.RemoveAll(c => below.Contains(c.owner));
        }

        /// <summary>
        /// Unity's rule: every MonoBehaviour of an active object with a method of that name gets it;
        /// a parameterless method is called without the value, a one-parameter one with it.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            // A message that no behaviour can receive is silently ignored here; Unity's default
            // SendMessage logs an error that it had no receiver.
            if (IsDestroyed || !activeInHierarchy) return;
            foreach (var mb in components.OfType<MonoBehaviour>().ToArray())
            {
                var methods = EngineHost.MethodsNamed(mb.GetType(), methodName);
                var withValue = methods.FirstOrDefault(m => m.GetParameters().Length == 1 && value != null && m.GetParameters()[0].ParameterType.IsInstanceOfType(value));
                var without = methods.FirstOrDefault(m => m.GetParameters().Length == 0);
                if (withValue != null) EngineHost.Call(mb, withValue, value);
                else if (without != null) EngineHost.Call(mb, without);
                else if (methods.Length > 0) Debug.LogError($"Failed to call function {methodName} of class {mb.GetType().Name}: wrong argument {value ?? "null"}");
            }
        }

        /// <summary>
        /// Only a plain name is matched; Unity also accepts a path with slashes to reach a child.
        /// </summary>
        public static GameObject Find(string name) =>
            EngineHost.objects.FirstOrDefault(g => g.InScene && g.activeInHierarchy && g.name == name);

        internal void MarkDestroyed()
        {
            destroyedSelf = true;
            foreach (var c in components) c.destroyedSelf = true;
            foreach (var child in transform.children) child.gameObject.MarkDestroyed();
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject gameObjectRef;
        public GameObject gameObject { get => gameObjectRef; internal set => gameObjectRef = value; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        internal override bool IsDestroyed => destroyedSelf || gameObject.IsDestroyed;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public bool CompareTag(string t) => gameObject.CompareTag(t);
        public void SendMessage(string methodName, object value = null) => gameObject.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;

        internal void DoAwake()
        {
            if (awoken) return;
            awoken = true;
            EngineHost.Invoke(this, "Awake");
        }

        /// <summary>
        /// Nothing checks for an inactive object: Unity refuses to start a coroutine there and logs
        /// an error, while this stub runs it to its first yield.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { owner = this, routine = routine, frame = EngineHost.frameCount };
            if (c.Advance()) EngineHost.coroutines.Add(c);
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) { routine.stopped = true; EngineHost.coroutines.Remove(routine); }
        }

        /// <summary>Calls the named method after time seconds, then every repeatRate seconds (scaled time).</summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            EngineHost.timers.Add(new EngineHost.Timer { owner = this, method = methodName, due = EngineHost.time + time, rate = repeatRate });

        public static void print(object message) => Debug.Log(message);
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitUntil : YieldInstruction
    {
        internal readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int frame;
        internal double resumeAt = double.NegativeInfinity;
        internal Func<bool> until;
        internal bool stopped;

        /// <summary>Runs the body up to its next yield; false once it has ended.</summary>
        internal bool Advance()
        {
            if (stopped || !routine.MoveNext()) return false;
            resumeAt = double.NegativeInfinity;
            until = null;
            // Only WaitForSeconds and WaitUntil hold the routine back here; a yielded Coroutine is
            // not waited on, as Unity would wait for it to finish.
            if (routine.Current is WaitForSeconds w) resumeAt = EngineHost.time + w.seconds;
            else if (routine.Current is WaitUntil u) until = u.predicate;
            return !stopped;
        }

        internal bool Ready => frame < EngineHost.frameCount && EngineHost.time >= resumeAt - 1e-5 && (until == null || until());
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class MultilineAttribute : Attribute { }
    /// <summary>
    /// The type argument is ignored, so AddComponent adds no required component here, as Unity
    /// would.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)] public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }

    /// <summary>Instantiate: copies a hierarchy, its components and their fields, remapping inner references.</summary>
    internal static class Cloner
    {
        internal static GameObject Clone(GameObject original, Transform parent, Vector3? position)
        {
            var map = new Dictionary<Object, Object>();
            EngineHost.building++;
            GameObject clone;
            try
            {
                clone = CopyTree(original, map);
                foreach (var pair in map)
                    if (pair.Key is Component from) CopyFields(from, (Component)pair.Value, map);
                clone.name = original.name + "(Clone)";
                if (parent != null) clone.transform.Reparent(parent, false);
                if (position.HasValue) clone.transform.position = position.Value;
            }
            finally { EngineHost.building--; }
            if (EngineHost.building == 0 && clone.InScene && clone.activeInHierarchy)
                foreach (var mb in clone.GetComponentsInChildren<MonoBehaviour>()) mb.DoAwake();
            return clone;
        }

        private static GameObject CopyTree(GameObject from, Dictionary<Object, Object> map)
        {
            var to = new GameObject(from.name, from.transform is RectTransform) { tag = from.tag, layer = from.layer };
            EngineHost.objects.Add(to);
            if (!from.activeSelf) to.SetActive(false);
            map[from] = to;
            map[from.transform] = to.transform;
            // Only local position and scale are carried over; a clone in Unity also keeps the
            // local rotation.
            to.transform.localPosition = from.transform.localPosition;
            to.transform.localScale = from.transform.localScale;
            foreach (var c in from.components.Skip(1))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                to.Attach(copy);
                map[c] = copy;
            }
            foreach (var child in from.transform.children)
                CopyTree(child.gameObject, map).transform.Reparent(to.transform, false);
            return to;
        }

        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            // Every instance field not marked NonSerialized is copied, including private fields
            // without SerializeField, which Unity's clone would not copy.
            for (var t = from.GetType(); t != typeof(Component) && t != typeof(Transform); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.Attributes & FieldAttributes.NotSerialized) == 0) f.SetValue(to, Remap(f.GetValue(from), map));
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (value is Array a)
            {
                var copy = (Array)a.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            // A List field still points at the original's list here, whereas Unity gives the clone
            // its own copy.
            return value;
        }
    }
}

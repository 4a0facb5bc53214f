// Stand-in for the Unity engine's object model: objects, components, scripts, coroutines, time and
// random numbers. Unity cannot run here; this is only what the game's scripts and the example call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object {
        private string objectName;
        internal bool destroyed;

        public virtual string name {
            get { return objectName; }
            set { objectName = value; }
        }

        internal virtual bool IsDestroyed {
            get { return destroyed; }
        }

        static bool IsNull(Object o) {
            return ReferenceEquals(o, null) || o.IsDestroyed;
        }

        public static bool operator ==(Object a, Object b) {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) {
            return !(a == b);
        }

        public static implicit operator bool(Object o) {
            return !IsNull(o);
        }

        public override bool Equals(object other) {
            return other is Object o ? this == o : other == null && IsNull(this);
        }

        public override int GetHashCode() {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString() {
            return name;
        }

        /// <summary>Clones the whole object with its children; returns the clone of what it was given.</summary>
        public static T Instantiate<T>(T original) where T : Object {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            GameObject clone = Cloner.Clone(source);
            if (original is GameObject) return (T)(Object)clone;
            return (T)(Object)clone.components[source.components.IndexOf((Component)(Object)original)];
        }
    }

    public sealed class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal bool asset;
        private bool active = true;
        public int layer;

        public GameObject(string name = "New Game Object") {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            Host.objects.Add(this);
        }

        public Transform transform { get; private set; }
        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        internal bool IsAsset { get { return transform.root.gameObject.asset; } }
        internal bool Live { get { return !destroyed && activeInHierarchy && !IsAsset; } }

        internal void Attach(Component c) {
            c.gameObject = this;
            components.Add(c);
            if (c is Collider collider) Host.colliders.Add(collider);
        }

        public void SetActive(bool value) {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy && !IsAsset) Host.Activation(this, activeInHierarchy);
        }

        public T AddComponent<T>() where T : Component {
            T c = (T)Activator.CreateInstance(typeof(T), true);
            Attach(c);
            if (Live && c is MonoBehaviour mb) Host.Wake(mb);
            return c;
        }

        public T GetComponent<T>() {
            foreach (Component c in components)
                if (c is T t) return t;
            return default(T);
        }

        public T[] GetComponents<T>() {
            return components.OfType<T>().ToArray();
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options) {
            foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
                Host.Send(mb, methodName, value);
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public override string name {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        internal override bool IsDestroyed {
            get { return destroyed || gameObject.destroyed; }
        }

        public T GetComponent<T>() {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponents<T>() {
            return gameObject.GetComponents<T>();
        }
    }

    public class Behaviour : Component {
        [SerializeField] private bool isEnabled = true;

        public bool enabled {
            get { return isEnabled; }
            set {
                if (isEnabled == value) return;
                isEnabled = value;
                if (this is MonoBehaviour mb && mb.awoken && gameObject.Live) Host.Send(mb, value ? "OnEnable" : "OnDisable");
            }
        }

        public bool isActiveAndEnabled {
            get { return isEnabled && gameObject.Live; }
        }
    }

    public class Coroutine {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal double resumeAt;
        internal bool done;
    }

    public class WaitForSeconds {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) {
            this.seconds = seconds;
        }
    }

    public class MonoBehaviour : Behaviour {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) {
            Coroutine c = new Coroutine { owner = this, routine = routine };
            Host.Resume(c);
            if (!c.done) Host.routines.Add(c);
            return c;
        }

        public void StopCoroutine(Coroutine routine) {
            if (routine != null) routine.done = true;
        }

        /// <summary>Stops the coroutines started by that name; nothing starts one by name here.</summary>
        public void StopCoroutine(string methodName) {
        }

        public void StopAllCoroutines() {
            foreach (Coroutine c in Host.routines)
                if (c.owner == (object)this) c.done = true;
        }
    }

    public class Transform : Component {
        private Vector3 localPos;
        private Quaternion localRot = Quaternion.identity;
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localScale = Vector3.one;

        public Transform parent {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public Transform root {
            get { return parentTransform == null ? this : parentTransform.root; }
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true) {
            Vector3 pos = position;
            Quaternion rot = rotation;
            bool was = gameObject.activeInHierarchy;
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
            if (worldPositionStays) {
                position = pos;
                rotation = rot;
            }
            if (was != gameObject.activeInHierarchy && !gameObject.IsAsset) Host.Activation(gameObject, !was);
        }

        public Vector3 localPosition {
            get { return localPos; }
            set { localPos = value; }
        }

        public Vector3 position {
            get { return parentTransform == null ? localPos : parentTransform.position + parentTransform.rotation * localPos; }
            set { localPos = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position); }
        }

        public Quaternion localRotation {
            get { return localRot; }
            set { localRot = value; }
        }

        public Quaternion rotation {
            get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
            set { localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 localEulerAngles {
            set { localRot = Quaternion.Euler(value); }
        }

        public Vector3 forward {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }
    }

    /// <summary>Instantiate's copy: new script instances with their serialized fields copied.</summary>
    static class Cloner {
        public static GameObject Clone(GameObject original) {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject root = Copy(original, null, map);
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            if (root.activeInHierarchy) Host.Activation(root, true);
            return root;
        }

        static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> map) {
            GameObject go = new GameObject(original.name) { layer = original.layer, asset = true };
            map[original] = go;
            map[original.transform] = go.transform;
            go.transform.SetParent(parent, false);
            go.transform.localPosition = original.transform.localPosition;
            go.transform.localRotation = original.transform.localRotation;
            go.transform.localScale = original.transform.localScale;
            go.SetActive(original.activeSelf);
            foreach (Component c in original.components.Skip(1)) {
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in original.transform.children)
                Copy(child.gameObject, go.transform, map);
            go.asset = false;
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map) {
            for (Type t = from.GetType(); t != typeof(Object); t = t.BaseType) {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField));
                    if (serialized && !f.IsInitOnly && !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        f.SetValue(to, Map(f.GetValue(from), map));
                }
            }
        }

        static object Map(object value, Dictionary<Object, Object> map) {
            if (value is Object o && map.TryGetValue(o, out Object mapped)) return mapped;
            if (value is Array array) {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Map(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType) {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Map(item, map));
                return copy;
            }
            return value;
        }
    }

    public static class Time {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
    }

    public static class Random {
        private static System.Random random = new System.Random(1);

        public static void InitState(int seed) {
            random = new System.Random(seed);
        }

        public static int Range(int min, int max) {
            return max <= min ? min : random.Next(min, max);
        }

        public static float Range(float min, float max) {
            return min + (max - min) * (float)(random.Next(0, 1 << 24) / (double)((1 << 24) - 1));
        }

        public static float value {
            get { return Range(0f, 1f); }
        }

        public static Vector3 insideUnitSphere {
            get {
                while (true) {
                    Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f) return v;
                }
            }
        }
    }

    public static class Debug {
        public static void Log(object message) {
            Console.WriteLine(message);
        }

        public static void DrawLine(Vector3 start, Vector3 end) {
        }
    }

    public static class Gizmos {
        public static Color color { get; set; }

        public static void DrawWireSphere(Vector3 center, float radius) {
        }
    }

    public static class Application {
        public static void Quit() {
            Host.quitRequested = true;
        }
    }
}
